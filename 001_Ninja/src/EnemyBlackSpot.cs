/*
 * Attaches a timed black-spot curse to an enemy: StartRun schedules the end animation from the
 * enemy's distance to the hero, and the curse drops itself when that animation finishes. A hit
 * while the enemy is past the tower's shield point either spends a ready shield bonus or fails the
 * game, unless the shell is a fireball or explosion or the enemy is iced. Every drop cancels the
 * pending timer, plays the hit animation, then calls the hero's black-spot death and pools the
 * component.
 */
using UnityEngine;
using Ninja;
using Spine;

public class EnemyBlackSpot : EnemyTimerComponent
{
    public Spine.Unity.SkeletonAnimation skeleton;

    private bool dropByShield;

    private Game gameController;

    public override void Init(RegularEnemy enemy)
    {
        base.Init(enemy);

        gameController = SceneLayerHelper.GameController(SceneLayer);
        skeleton.Skeleton.SetToSetupPose();
        skeleton.AnimationState.SetAnimation(0, "active", true);
        dropByShield = false;
    }

    public override void StartRun()
    {
        float timeToNextPhase = GetTimeToCancel();
        
        // The timer is keyed to this gameObject so Drop can cancel it with LeanTween.cancel.
        LeanTween.delayedCall(gameObject, timeToNextPhase, StartCancel);
    }

    private void StartCancel()
    {
        // The end animation loops, so Complete fires on every cycle; the handler detaches itself
        // on the first one.
        skeleton.AnimationState.SetAnimation(0, "end", true).Complete += EnemyEndAnimationComplete;
    }

    private void EnemyEndAnimationComplete(TrackEntry trackEntry)
    {
        trackEntry.Complete -= EnemyEndAnimationComplete;

        if (enemy != null)
        {
            enemy.DropEnemyComponent(EnemyComponents.BlackSpot, true);
        }
    }

    public override bool Hit(Weapon shell)
    {
        if (enemy.IsTransformOverTowerShieldPoint)
        {
            bool quietDrop = shell is FireballShell || shell is Explosion || enemy.HasEnemyComponent(EnemyComponents.Ice);
            
            if (!quietDrop)
            {
                Bonus shield = gameController.GetBonus(BonusTypes.Shield);
                if (shield != null && shield.IsActive && shield.IsReady)
                {
                    shield.Execute();
                    dropByShield = true;
                    enemy.DropEnemyComponent(EnemyComponents.BlackSpot, true);
                    enemy = null;
                    return false;
                }
                else
                {
                    gameController.Fail(DeathType.Zombie);
                }
            }

            enemy.DropEnemyComponent(EnemyComponents.BlackSpot, quietDrop);
            enemy = null;
            return true;
        }
        return false;
    }

    public override void Drop()
    {
        base.Drop();
        LeanTween.cancel(gameObject);
        skeleton.AnimationState.SetAnimation(0, "hit", false).Complete += EnemyBlackSpot_Complete;
    }

    private void EnemyBlackSpot_Complete(TrackEntry trackEntry)
    {
        trackEntry.Complete -= EnemyBlackSpot_Complete;
        gameController.hero.DeathFromBlackspot();
        Push();
    }
}
