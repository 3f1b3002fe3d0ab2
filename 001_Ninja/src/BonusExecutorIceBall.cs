/*
 * Drives an ice-ball bonus button from two timers on the bonus. Each timer start hides the
 * countdown label and shows the delay timer's progress as a fill. When that timer finishes, the
 * button fills, becomes clickable and raises OnFilled. A click runs an active, ready bonus and
 * raises OnClick. Each execution then shows the execute timer's remaining whole seconds on the
 * counter label with a pulse.
 */
using UnityEngine;
using System;

public class BonusExecutorIceBall : BonusExecutor
{
	public UISprite sprite;
	public UILabel counter;
	public UISprite blackSprite;

	public event Action OnFilled;
	public event Action OnClick;

	public BonusIceball bonusIceball {
		get {
			return bonus as BonusIceball;
		}
	}

	public override void Init (Ninja.Game gameController)
	{
		base.Init (gameController);
		if (bonusIceball != null) {
			bonusIceball.OnStartTimer += BonusIceball_OnStartTimer;
			BonusIceball_OnStartTimer ();
		}
	}

	void BonusIceball_OnStartTimer ()
	{
		if (counter != null) {
			LeanTween.cancel (counter.gameObject);
			counter.alpha = 0f;
		}
		// The delay timer's events are subscribed on every start, and they are never unsubscribed.
		if (bonusIceball.executeDelayTimer != null) {
			bonusIceball.executeDelayTimer.OnTick += ExecuteDelayTimer_OnTick;
			bonusIceball.executeDelayTimer.OnTimerFinished += ExecuteDelayTimer_OnTimerFinished;
		}
		// Runs once at each start so the fill is set at once; a null delay timer gives an empty
		// fill.
		ExecuteDelayTimer_OnTick (bonusIceball.executeDelayTimer);
	}

	protected virtual void ExecuteDelayTimer_OnTimerFinished (Timer timer)
	{
		this.sprite.fillAmount = 1f;
		this.sprite.alpha = 1f;
		blackSprite.fillAmount = 0f;
		GetComponent<BoxCollider> ().enabled = true;
		RaiseOnFilled ();
	}

	protected void RaiseOnFilled ()
	{
		if (OnFilled != null) {
			OnFilled ();
		}
	}

	protected virtual void ExecuteDelayTimer_OnTick (Timer timer)
	{
		GetComponent<BoxCollider> ().enabled = false;
		if (timer != null) {
			// Fill rises in 20% steps as the delay runs down, rounding the remaining time up. For
			// example, 3.1 s left of a 5 s delay gives 3.1 steps, ceiled to 4, so the fill is 1 -
			// 0.8 = 0.2. The fill reaches 1 only when no time is left.
			this.sprite.fillAmount = 1 - Mathf.Ceil (timer.RemainingTimeSec / bonusIceball.ExecuteDelay / 0.2f) * 0.2f;
		} else {
			this.sprite.fillAmount = 0;
		}
		blackSprite.fillAmount = 1 - this.sprite.fillAmount;
		this.sprite.alpha = this.sprite.fillAmount == 1 ? 1 : 0.5f;
	}

	public void OnBonusClick ()
	{
		if (bonus.IsActive && bonus.IsReady) {
			bonus.Execute ();
			if (OnClick != null) {
				OnClick.Invoke ();
			}
		}
	}

	protected override void Bonus_onExecute (Bonus b, float coeff)
	{
		base.Bonus_onExecute (b, coeff);
		if (bonusIceball.executeTimer != null) {
			bonusIceball.executeTimer.OnTick += ExecuteTimer_OnTick;
			ExecuteTimer_OnTick (bonusIceball.executeTimer);
		}
	}

	protected virtual void ExecuteTimer_OnTick (Timer timer)
	{
		if (counter != null) {
			counter.text = Mathf.RoundToInt(timer.RemainingTimeSec).ToString ();
			Tweeners.TweenUIWidgetAlpha (counter, 1f, 0.5f).setLoopPingPong (1);
			counter.transform.localScale = Vector3.one * 0.5f;
			LeanTween.scale (counter.gameObject, Vector3.one * 1.5f, 0.5f);
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		if (bonusIceball != null) {
			bonusIceball.OnStartTimer -= BonusIceball_OnStartTimer;
		}
	}
}
