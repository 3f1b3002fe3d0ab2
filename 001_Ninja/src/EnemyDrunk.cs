/*
 * Attaches a timed drunk effect to an enemy, using the same timer and end-animation flow as the
 * black spot. A hit while the enemy is past the tower's shield point drops the effect, and unless
 * the shell is an explosion or the enemy is iced the hero turns drunk; Hit always reports false.
 */
using UnityEngine;
using Ninja;
using Spine;

public class EnemyDrunk : EnemyTimerComponent
{
	public Spine.Unity.SkeletonAnimation skeleton;

	public override void Init(RegularEnemy enemy)
	{
		base.Init(enemy);

		skeleton.Skeleton.SetToSetupPose();
		skeleton.AnimationState.SetAnimation(0, "active", true);
	}

	public override void StartRun()
	{
		float timeToNextPhase = GetTimeToCancel();
		
		LeanTween.delayedCall(gameObject, timeToNextPhase, StartCancel);
	}

	private void StartCancel()
	{
		skeleton.AnimationState.SetAnimation(0, "end", true).Complete += EnemyEndAnimationComplete;
	}

	private void EnemyEndAnimationComplete(TrackEntry trackEntry)
	{
		trackEntry.Complete -= EnemyEndAnimationComplete;

		if (enemy != null)
		{
			enemy.DropEnemyComponent(EnemyComponents.Drunk, true);
		}
	}

	public override bool Hit(Weapon shell)
	{
		if (enemy.IsTransformOverTowerShieldPoint)
		{
			bool quietDrop = shell is Explosion || enemy.HasEnemyComponent(EnemyComponents.Ice);

			enemy.DropEnemyComponent(EnemyComponents.Drunk, quietDrop);

			if (!quietDrop)
			{
				SceneLayerHelper.GameController(SceneLayer).hero.Drunk();
			}
		}
		return false;
	}

	public override void Drop()
	{
		base.Drop();
		// Cancels the pending end timer that StartRun keyed to this gameObject.
		LeanTween.cancel(gameObject);
		skeleton.AnimationState.SetAnimation(0, "hit", false).Complete += EnemyDrunk_Complete;
	}

	private void EnemyDrunk_Complete(TrackEntry trackEntry)
	{
		trackEntry.Complete -= EnemyDrunk_Complete;
		Push();
	}
}
