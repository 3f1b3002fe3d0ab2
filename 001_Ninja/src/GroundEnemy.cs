/*
 * Drops an enemy a random distance below its spawn point, scales it by that drop and ping-pongs it
 * horizontally, flipping its facing at each turn.
 */
using Spine.Unity;
using UnityEngine;

public class GroundEnemy : PoolMonoBehaviourEx
{
    public SkeletonAnimation skeleton;

    public void Init()
    {
        LeanTween.cancel(gameObject);

        transform.localScale = Vector3.one;

        var moveTime = Randomizer.GetRandValue(8f, 12f);
            
        var y = Randomizer.GetRandValue(50f, 100f);

        // A drop of 100 gives scale 1.0, and a drop of 50 gives 0.75.
        skeleton.scale = Vector3.one * (0.5f + 0.5f * y / 100);

        transform.localPosition += Vector3.down * y + Vector3.back*y*0.001f;
        LeanTween.moveLocalX(gameObject, -transform.localPosition.x*1.1f, moveTime).setLoopPingPong().setOnComplete(UpdateFacing).setOnCompleteOnRepeat(true).setIgnoreTimeScale(true);

        UpdateFacing();
    }

    private void UpdateFacing()
    {
        skeleton.Skeleton.FlipX = transform.localPosition.x < 0;
    }
}
