/*
 * Defines an iceball projectile that freezes the enemies it hits. After its flight ends, it drops
 * 400 units and returns through Push.
 */
using UnityEngine;
using DG.Tweening;
using Spine;
using Spine.Unity;

public class IceballShell : Shell {

    private float speed;

    public SkeletonAnimation skeleton;

    public override void Shoot(float speed, float damage, Vector3 target, System.Action<Shell> onPushCallBack, bool slowMode = false)
    {
        base.Shoot(speed, damage, target, onPushCallBack,slowMode);
        this.speed = speed;
        skeleton.AnimationState.SetAnimation(0, "fly", true);
    }

    /// <summary>
    /// Freezes every hit enemy that is not Blowing, without calling the base Execute.
    /// </summary>
    public override void Execute(Enemy enemy)
    {
        if (enemy != null && enemy.State != EnemyState.Blowing)
        {
            enemy.Freeze();
        }
    }

    protected override void OnShootComplete()
    {
        // The drop takes 200 / speed: speed 100 gives 2. It ignores time scale, so it still
        // finishes while the game is slowed.
        LeanTween.moveY(gameObject, transform.position.y - 400, 200f / speed).setOnComplete(Push).setIgnoreTimeScale(true);
    }
}
