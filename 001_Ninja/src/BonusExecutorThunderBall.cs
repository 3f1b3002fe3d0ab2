/*
 * Shows a thunderbolt bonus's charge as a fill that tracks the bonus counter against its current
 * minimum in 20% steps. Only a full fill enables the collider and full opacity. A click runs the
 * bonus when it is active and ready.
 */
using UnityEngine;

public class BonusExecutorThunderBall : BonusExecutor
{
	public UISprite sprite;
	public UISprite blackSprite;

	protected BonusThunderbolt bonusThunderbolt {
		get {
			return bonus as BonusThunderbolt;
		}
	}

	public override void Init (Ninja.Game gameController)
	{
		base.Init (gameController);
		if (bonusThunderbolt != null) {
			bonusThunderbolt.OnCounterChanged += Bonus_OnCounterChanged;
			Bonus_OnCounterChanged ();
		}
	}

	protected virtual void Bonus_OnCounterChanged ()
	{
		// The ratio is floored to whole steps: counter 2 of 4 gives 2.5 steps, floored to 2, so
		// the fill is 0.4.
		this.sprite.fillAmount = Mathf.Floor(((float)bonusThunderbolt.Counter / bonusThunderbolt.CurMinCounter) / 0.2f)  * 0.2f;
		this.blackSprite.fillAmount = 1 - this.sprite.fillAmount;
		GetComponent<BoxCollider> ().enabled = this.sprite.fillAmount == 1;
		this.sprite.alpha = this.sprite.fillAmount == 1 ? 1 : 0.5f;
	}

	public void OnBonusClick ()
	{
		if (bonus.IsActive && bonus.IsReady) {
			bonus.Execute ();
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		if (bonusThunderbolt != null) {
			bonusThunderbolt.OnCounterChanged -= Bonus_OnCounterChanged;
		}
	}
}
