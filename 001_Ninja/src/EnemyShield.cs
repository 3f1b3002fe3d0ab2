/*
 * Gives an enemy a shield that deflects shells: Hit knocks the shell away, pushes the enemy back
 * and plays a hit animation before returning to idle, reporting true only then. Explosions, an
 * inactive shield, or an enemy that is also iced or carrying a bomb bypass it. Drop plays the end
 * animation at triple speed, then pools the component.
 */
using UnityEngine;
using Ninja;
using Spine;

public class EnemyShield : EnemyComponent 
{
    public Spine.Unity.SkeletonAnimation skeleton;

    public override void Init(RegularEnemy enemy)
    {
        base.Init(enemy);
        skeleton.timeScale = 2;
        skeleton.AnimationState.SetAnimation(0, "idle", true);
    }

    public override bool Hit(Weapon shell)
    {
        if (!gameObject.activeSelf)
        {
            return false;
        }

        if (shell is Explosion)
        {
            return false;
        }

        if (enemy.HasEnemyComponent(EnemyComponents.Ice) || enemy.HasEnemyComponent(EnemyComponents.Bomb))
        {
            return false;
        }

        if (!SceneLayerHelper.GameController(SceneLayer).NetScene)
        {
            InstancesManager.AudioManager.PlaySoundInGroup("Sounds", "zomb_miss_" + Randomizer.GetRandValue(1, 3));
        }

        if (shell != null)
        {
            shell.BreakDown(true);
        }

        enemy.PushOut(shell);

        skeleton.AnimationState.SetAnimation(0, "hit", false);
        // Queued after the one-shot hit so the looping idle resumes once it ends.
        skeleton.AnimationState.AddAnimation(0, "idle", true, 0);

        return true;
    }

    public override void Drop()
    {
        base.Drop();
        skeleton.timeScale = 3;
        skeleton.AnimationState.SetAnimation(0, "end", false).Complete += EnemyShield_Complete;
    }

    private void EnemyShield_Complete(TrackEntry trackEntry)
    {
        trackEntry.Complete -= EnemyShield_Complete;
        Push();
    }
}
