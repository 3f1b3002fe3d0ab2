/*
 * A countdown window that offers to continue a run for gold or by watching a video ad. Init sets
 * the counter and shows only the strips the player can use. It then waits for the view's actual
 * size before starting a coroutine that decrements the counter once a second. When the counter
 * reaches zero, the window closes. A gold or ad choice stops the timer and logs analytics. On
 * success it sets resultContinuePlay before closing, so whoever reads the window sees the outcome.
 * A failed ad restarts the countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DevToDev;
using Random = UnityEngine.Random;

/// <summary>
/// Class ContinuePlayView.
/// </summary>
public class ContinuePlayView : ViewController
{
	/// <summary>
	/// Starting count: at 10, the window closes about ten seconds after the timer starts, unless
	/// taps count it down sooner.
	/// </summary>
	public int secondsToClose = 10; 
	[NonSerialized]
	public bool resultContinuePlay = false;

	public UILabel goldCountLabel;
	public UILabel continuePlayGoldCost;
	public UILabel timerLabel;
	public UIGrid stripsGrid;
	public GameObject continuePlayGoldStrip;
	public GameObject continuePlayAdStrip;
	[NonSerialized]
	public bool activeStrips = false;

	private int timerCounter;
	private Coroutine timerCoroutine;

	/// <summary>
	/// Every write refreshes the label and restarts its scale tween. Any value at or below zero
	/// closes the window and logs a timer close, so decrements from the coroutine and from taps
	/// both end it the same way.
	/// </summary>
	private int TimerCounter {
		get {
			return timerCounter;
		}
		set {
			timerCounter = value;
			timerLabel.text = timerCounter.ToString ();
			AnimateTimer ();
			if (timerCounter <= 0) {
				Close ();
				var eventParams = new CustomEventParams ();
				eventParams.AddParam ("Reason", "Timer");
				eventParams.AddParam ("Action", "Close");
				Analytics.CustomEvent ("Continue", eventParams);
			}
		}
	}

	public override void Init ()
	{
		base.Init ();
		TimerCounter = this.secondsToClose;
		PlayerInfo_OnGoldChanged (true);
		PlayerController.Instance.PlayerInfo.OnGoldChanged += PlayerInfo_OnGoldChanged; 
		var cost = PlayerController.Instance.PlayerInfo.Settings.ContinuePlayCost;
		continuePlayGoldCost.text = cost.ToString ();
		continuePlayGoldStrip.SetActive (PlayerController.Instance.PlayerInfo.Gold >= cost);
		continuePlayAdStrip.SetActive (InstancesManager.AdsManager.IsVideoAdsAvailable);
		activeStrips = continuePlayGoldStrip.activeSelf || continuePlayAdStrip.activeSelf;
		stripsGrid.Reposition ();
		OnActualSizeInit += ContinuePlayView_OnActualSizeInit;
	}

	protected override void ShowAnimation ()
	{
		// Both strips start one ad-strip width to the left and slide in over 0.33 s. When the gold
		// strip is visible, the ad strip waits 0.33 s so they arrive in turn. Only the ad strip's
		// tween calls OnShown.
		continuePlayGoldStrip.transform.localPosition = new Vector3 (-continuePlayAdStrip.UIWidget ().width, continuePlayGoldStrip.transform.localPosition.y, 0);
		continuePlayAdStrip.transform.localPosition = new Vector3 (-continuePlayAdStrip.UIWidget ().width, continuePlayAdStrip.transform.localPosition.y, 0);
		LeanTween.moveLocalX (continuePlayGoldStrip, 0f, 0.33f);
		var tween = LeanTween.moveLocalX (continuePlayAdStrip, 0f, 0.33f).setOnComplete (OnShown);
		if (continuePlayGoldStrip.activeSelf) {
			tween.setDelay (0.33f);
		}
	}

	void AnimateTimer ()
	{
		LeanTween.cancel (this.timerLabel.gameObject);
		this.timerLabel.transform.localScale = Vector3.one;
		LeanTween.scale (this.timerLabel.gameObject, Vector3.one * 2, 2);
	}

	private void ContinuePlayView_OnActualSizeInit (ViewController obj)
	{
		// Unsubscribes first so that only the first size notification starts the countdown.
		OnActualSizeInit -= ContinuePlayView_OnActualSizeInit;
		StartTimer ();
	}

	private void StartTimer ()
	{
		// A second start is ignored while a coroutine runs, so the count never speeds up.
		if (timerCoroutine != null) {
			return;
		}
		timerCoroutine = StartCoroutine (TimerCoroutine ());
	}

	private void StopTimer ()
	{
		if (timerCoroutine == null) {
			return;
		}
		StopCoroutine (timerCoroutine);
		timerCoroutine = null;
	}

	private IEnumerator TimerCoroutine ()
	{
		while (true) {
			yield return new WaitForSeconds (1);
			--TimerCounter;
			InstancesManager.AudioManager.PlaySoundInGroup ("Sounds", "continue_number_counter_down");
		}
	}

	/// <summary>
	/// Raises the gold changed event.
	/// </summary>
	/// <param name="increased">If set to <c>true</c> increased.</param>
	void PlayerInfo_OnGoldChanged (bool increased)
	{
		goldCountLabel.text = PlayerController.Instance.PlayerInfo.Gold.ToString ();
	}

	void OnAdCompleted (bool res)
	{
		// Detaches on every outcome so that a later ad cannot call back into this window.
		AdsManager.OnInterstitialAdEnded -= OnAdCompleted;
		var eventParams = new CustomEventParams ();
		eventParams.AddParam ("Wave", ControllersContainer.Instance.Game.WavesController.CurrentWave);
		eventParams.AddParam ("Action", "AdComplete");
		Analytics.CustomEvent ("Continue", eventParams);
		if (res) {
			ContinuePlay ();
		} else {
			// A failed ad resumes the countdown from where the click stopped it.
			StartTimer ();
		}
	}

	/// <summary>
	/// Raises the add click event.
	/// </summary>
	public void OnContinueAdClick ()
	{
		StopTimer ();
		var eventParams = ControllersContainer.Instance.Game.GenerateDeathStatistics (new CustomEventParams ());
		eventParams.AddParam ("Timer", TimerCounter);
		eventParams.AddParam ("Action", "AdsClick");
		Analytics.CustomEvent ("Continue", eventParams);
		if (InstancesManager.AdsManager.IsVideoAdsAvailable) {
			AdsManager.OnInterstitialAdEnded += OnAdCompleted;
			InstancesManager.AdsManager.ShowAvailableVideoAd (true, string.Empty);
		} else {
			// With no ad available, the player continues anyway, going through the same completion
			// path and logging.
			OnAdCompleted(true);
		}
	}

	/// <summary>
	/// Raises the gold click event.
	/// </summary>
	public void OnContinueGoldClick ()
	{
		// Returns early without stopping the timer when the player lacks the continue cost.
		if (!PlayerController.Instance.PlayerInfo.IsEnoughtGoldFor(PlayerController.Instance.PlayerInfo.Settings.ContinuePlayCost, "Continue")) {
			return;
		}
		StopTimer ();
		PlayerController.Instance.PlayerInfo.Gold -= PlayerController.Instance.PlayerInfo.Settings.ContinuePlayCost;
		var eventParams = ControllersContainer.Instance.Game.GenerateDeathStatistics (new CustomEventParams ());
		eventParams.AddParam ("Timer", TimerCounter);
		eventParams.AddParam ("Action", "CoinsClick");
		eventParams.AddParam ("Wave", ControllersContainer.Instance.Game.WavesController.CurrentWave);
		Analytics.CustomEvent ("Continue", eventParams);
		ContinuePlay ();
	}

	private void ContinuePlay ()
	{
		resultContinuePlay = true;
		Close ();
	}

	public void OnTimerClick ()
	{
		// Tapping the timer skips a second, so repeated taps close the window early through the
		// TimerCounter setter.
		--TimerCounter;
		InstancesManager.AudioManager.PlaySoundInGroup ("Sounds", "continue_number_counter_down");
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		PlayerController.Instance.PlayerInfo.OnGoldChanged -= PlayerInfo_OnGoldChanged;
	}
}
