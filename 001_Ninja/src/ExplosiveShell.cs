/*
 * Shell variant with a Spine skeleton: it loops a fly animation in flight and plays explode on
 * breakdown. On a kill it takes an explosion from the pool, parents it to the tower and sets it
 * off at the shell's position.
 */
using Object = System.Object;
using System;
using Spine.Unity;
using UnityEngine;
using Spine;

public class ExplosiveShell : Shell
{
    public Explosion ExplosionPrefab;
    public SkeletonAnimation skeleton;

    public override void Shoot(float speed, float damage, Vector3 target, Action<Shell> onPushCallBack, bool slowMode = false)
    {
        base.Shoot(speed, damage, target, onPushCallBack, slowMode);
        skeleton.AnimationState.SetAnimation(0, "fly", true);
    }

    public override void OnKill()
    {
        Explosion explosion = ElementsFactory.Instance.poolManager.PopOrCreate<Explosion>(ExplosionPrefab);
        explosion.transform.parent = SceneLayerHelper.GameController(SceneLayer).tower.transform;
        explosion.transform.position = this.transform.position;
        explosion.MakeExplosion();
    }

    protected override void AnimateBreakDown(bool fail)
    {
        base.AnimateBreakDown(fail);
        skeleton.AnimationState.SetAnimation(0, "explode", false);
    }

}
