/*
 * Freezes an enemy in ice by parking the ice animation at its first frame with zero time scale;
 * Drop plays it through at normal speed and pools the component when it completes.
 */
using UnityEngine;
using Ninja;
using Spine;

public class EnemyIce : EnemyComponent 
{
    public Spine.Unity.SkeletonAnimation skeleton;

    public override void Init(RegularEnemy enemy)
    {
        base.Init(enemy);
        skeleton.AnimationState.SetAnimation(0, "animation", false);
        skeleton.timeScale = 0;
    }

    public override void Drop()
    {
        base.Drop();
        skeleton.AnimationState.SetAnimation(0, "animation", false).Complete += State_Complete;
        skeleton.timeScale = 1;
    }

    void State_Complete(TrackEntry entry)
    {
        entry.Complete -= State_Complete;
        Push();
    }
}
