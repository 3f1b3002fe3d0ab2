using UnityEngine;

public class BonusExecutorFireBall : BonusExecutor
{
	public UISprite sprite;
	public UISprite blackSprite;

	protected BonusFireball bonusFireball {
		get {
			return bonus as BonusFireball;
		}
	}

	public override void Init (Ninja.Game gameController)
	{
		base.Init (gameController);
		if (bonusFireball != null) {
			bonusFireball.OnCounterChanged += Bonus_OnCounterChanged;
			Bonus_OnCounterChanged ();
		}
	}

	protected virtual void Bonus_OnCounterChanged ()
	{
		// Fill moves in 20% steps, e.g. counter 7 of 10 gives 0.6. It becomes clickable at 1; the
		// sprite clamps its fill, so a counter above the minimum also gives 1.
		this.sprite.fillAmount = Mathf.Floor(((float)bonusFireball.Counter / bonusFireball.CurMinCounter) / 0.2f)  * 0.2f;
		blackSprite.fillAmount = 1 - this.sprite.fillAmount;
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
		if (bonusFireball != null) {
			bonusFireball.OnCounterChanged -= Bonus_OnCounterChanged;
		}
	}
}
