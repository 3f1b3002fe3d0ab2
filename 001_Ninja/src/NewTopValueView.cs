/*
 * Shows the end-of-run results screen: it fills a new RecordScore and the labels from the score
 * calculator, works out the final score, raises the player's max score and experience, and plays a
 * staged reveal. Init schedules every step with LeanTween on this GameObject. A running revealTime
 * offset lines the bonus counters up one after another, followed by the total, the experience gain
 * and the coins. The first tap calls StopAnim, which cancels those tweens and sets every label and
 * value to its end state. A tap after animEnd is set closes the view, and DeInit and RestoreBlur
 * undo the hooks Init added.
 */
using UnityEngine;

public class NewTopValueView : ViewController
{
	public UISprite NewTopImage;

	public UILabel scoresValueLabel;
	public UILabel accuracyLabel;
	public UILabel accuracyValueLabel;
	public UILabel comboLabel;
	public UILabel comboValueLabel;
	public UILabel bossLabel;
	public UILabel bossValueLabel;
	public UILabel scoreValueLabel;
	public UILabel xpValueLabel;
	public UILabel goldValueLabel;
	public Transform goldImage;
	public PlayerInfoWidget playerInfoWidget;
	public CurrenciesInfoWidget currenciesInfoWidget;
	public LobbyChooseSkin chooseSkin;
	public UISprite tapSprite;
	public UILabel xpBonusValueLabel;
	public GameObject skillDoubleComboGO;

	public FullNinjaScoresCalculate scoreCalculate;

	/// <summary>
	/// Experience before this screen added anything; OnClick restores it on close and StopAnim adds
	/// xpAdd to it.
	/// </summary>
	private int startExp;
	/// <summary>
	/// Set when the reveal finishes or is skipped; it decides whether a tap closes the view or
	/// skips the animation.
	/// </summary>
	private bool animEnd = false;
	/// <summary>
	/// Set by the coin reveal callback so StopAnim does not show the coins a second time.
	/// </summary>
	private bool coinsShowed = false;

	public override void Init()
	{
		base.Init();
		Tweeners.TweenUIWidgetAlpha(tapSprite, 0, 1, 0.5f).setLoopPingPong().setIgnoreTimeScale(true);
		chooseSkin.Init();
		currenciesInfoWidget.Init(this);
		playerInfoWidget.Init(1);

		RecordScore lastScore = new RecordScore();

		// Only a new record replaces the player's RecordScore with lastScore.
		if (scoreCalculate.IsNewRecord)
		{
			PlayerController.Instance.PlayerInfo.RecordScore = lastScore;
		}

		scoresValueLabel.text = scoreCalculate.Score.ToString();
		lastScore.ScoresValue = scoreCalculate.Score;

		// Accuracy is a fraction shown as a rounded percentage, e.g. 0.876 becomes 88.
		accuracyLabel.text = string.Format(LocalizationManager.GetLocalizedString("ID_Text_Elo_Accuracy"), Mathf.RoundToInt(scoreCalculate.FinalAccuracy * 100).ToString());
		lastScore.Accuracy = Mathf.RoundToInt(scoreCalculate.FinalAccuracy * 100);
		float tweenTime = 0.5f;

		int accBonus = scoreCalculate.AccBonus;
		lastScore.AccuracyValue = accBonus;
		accuracyValueLabel.text = string.Empty;
		// revealTime is when the next stage starts: the accuracy counter runs from 0 to 0.5 s, so
		// later stages begin at 0.5 s or later.
		float revealTime = tweenTime;
		LeanTween.value(gameObject, acc =>
		{
			accuracyValueLabel.text = "+" + ((int)acc).ToString();
		}, 0, accBonus, tweenTime);

		int comboBonus = scoreCalculate.ComboBonus;
		comboLabel.text = string.Format(InstancesManager.LocalizationManager.GetLocalizedStringUseID("ID_Text_Elo_MaxCombo"), scoreCalculate.MaxCombo);
		lastScore.Combo = scoreCalculate.MaxCombo;
		lastScore.ComboValue = comboBonus;
		comboValueLabel.text = string.Empty;
		// The combo counter starts after the accuracy counter; it is scheduled even when
		// comboBonus is zero, but then the offset is not advanced, so the next stage overlaps it.
		LeanTween.delayedCall(gameObject, revealTime, () =>
		{
			LeanTween.value(gameObject, comb =>
			{
				comboValueLabel.text = "+" + ((int)comb).ToString();
			}, 0, comboBonus, tweenTime);
		});
		if (comboBonus != 0)
		{
			revealTime += tweenTime;
		}

		// Boss label, value and counter appear only when at least one boss was counted; with none,
		// no time is added to revealTime.
		bossLabel.gameObject.SetActive(scoreCalculate.BossCount != 0);
		lastScore.Boss = scoreCalculate.BossCount;
		bossValueLabel.gameObject.SetActive(scoreCalculate.BossCount != 0);
		int bossBonus = scoreCalculate.BossBonus;
		lastScore.BossValue = bossBonus;
		if (scoreCalculate.BossCount != 0)
		{
			bossValueLabel.text = string.Empty;
			LeanTween.delayedCall(gameObject, revealTime, () =>
			{
				LeanTween.value(gameObject, bb =>
				{
					bossValueLabel.text = "+" + ((int)bb).ToString();
				}, 0, bossBonus, tweenTime);
			});

			revealTime += tweenTime;
		}
		NewTopImage.gameObject.SetActive(false);

		// Worked timing: with both combo and boss bonuses, revealTime reaches 0.5 + 0.5 + 0.5 =
		// 1.5 s, so the new-record badge, experience gain and coins start at 1.5 s and animEnd is
		// set at 2.0 s.
		LeanTween.delayedCall(gameObject, revealTime, () =>
		{
			NewTopImage.gameObject.SetActive(scoreCalculate.IsNewRecord);
		});

		// Worked total: a score of 1000 with bonuses of 50, 30 and 0 gives 1080.
		int scoreValue = scoreCalculate.Score + accBonus + comboBonus + bossBonus;
		lastScore.ScoreValue = scoreValue;

		PlayerController.Instance.PlayerInfo.MaxScore = Mathf.Max(PlayerController.Instance.PlayerInfo.MaxScore, scoreValue);

		// The total counts up from the base score over the whole revealTime, so it ends as the
		// last bonus counter ends.
		LeanTween.value(gameObject, sc =>
		{
			scoreValueLabel.text = ((int)sc).ToString();
		}, scoreCalculate.Score, scoreValue, revealTime);

		// Integer division drops the remainder: a total of 1085 gives 108 experience.
		int xpToAdd = scoreValue / 10;
		lastScore.XpValue = xpToAdd;
		xpValueLabel.text = xpToAdd.ToString();
		goldValueLabel.text = scoreCalculate.GoldCollected.ToString();
		lastScore.GoldValue = scoreCalculate.GoldCollected;

		var doubleComboBonus = ControllersContainer.Instance.Game.GetBonus(BonusTypes.DoubleCombo);
		bool skillDoubleComboActive = doubleComboBonus != null && doubleComboBonus.IsActive;
		lastScore.SkillDoubleCombo = skillDoubleComboActive;
		skillDoubleComboGO.SetActive(skillDoubleComboActive);
		if (skillDoubleComboActive)
		{
			// Only the extra part is the bonus: with 108 experience and a power of 1.5, (int)162
			// minus 108 gives 54, so xpToAdd becomes 162.
			int xpBonusValue = (int)(xpToAdd * (doubleComboBonus as BonusDoubleCombo).GetPower(doubleComboBonus.Lvl)) - xpToAdd;
			xpToAdd += xpBonusValue;
			xpBonusValueLabel.text = "+" + xpBonusValue.ToString();
			lastScore.XpBonusValue = xpBonusValue;
		}

		// Added onto xpAdd rather than assigned, so experience the calculator already holds is
		// kept; the tween and StopAnim both use this sum.
		scoreCalculate.xpAdd += xpToAdd;

		startExp = PlayerController.Instance.PlayerInfo.Experience;

		LeanTween.delayedCall(gameObject, revealTime, () =>
		{
			// Start and end values are read when the delayed call fires, from Experience at that
			// moment plus xpAdd.
			LeanTween.value(gameObject, x =>
			{
				PlayerController.Instance.PlayerInfo.Experience = (int)x;
			}, PlayerController.Instance.PlayerInfo.Experience, PlayerController.Instance.PlayerInfo.Experience + scoreCalculate.xpAdd, tweenTime);
		});

		LeanTween.delayedCall(gameObject, revealTime, () =>
		{
			coinsShowed = true;
			currenciesInfoWidget.ShowCoins(goldImage, scoreCalculate.GoldCollected);
		});

		LeanTween.delayedCall(gameObject, revealTime + tweenTime, () =>
		{
			animEnd = true;
		});

		// Keeps this panel above tutorial blockers; the handler is removed in DeInit.
		TutorialArrowWindow.OnBlockerUsed += MakeOnTopOfTutorials;
		// The blur is hidden while this view is open and shown again on close through RestoreBlur.
		if (BlurController.IsEnabled)
		{
			BlurController.HideBlur();
			OnWindowClosed += RestoreBlur;
		}
	}

	private void RestoreBlur(ViewController vc)
	{
		// Unsubscribes itself so the blur is restored only once per hook.
		OnWindowClosed -= RestoreBlur;
		BlurController.ShowBlur();
	}

	private void MakeOnTopOfTutorials(int depth)
	{
		// Puts this panel one depth above the depth the tutorial reports.
		UIPanel.depth = depth + 1;
		UIPanel.Update();
	}

	public void OnClick()
	{
		if (animEnd)
		{
			// Experience goes back to the pre-screen value before the view closes.
			PlayerController.Instance.PlayerInfo.Experience = startExp;
			Close();
		}
		else
		{
			StopAnim();
		}
	}

	private void StopAnim()
	{
		animEnd = true;
		// Cancels every tween and delayed call on this GameObject, including the ones that would
		// set coinsShowed and animEnd, so their effects are applied here by hand.
		LeanTween.cancel(gameObject);
		PlayerController.Instance.PlayerInfo.Experience = startExp + scoreCalculate.xpAdd;
		accuracyValueLabel.text = "+" + scoreCalculate.AccBonus.ToString();
		comboValueLabel.text = "+" + scoreCalculate.ComboBonus.ToString();
		bossValueLabel.text = "+" + scoreCalculate.BossBonus.ToString();
		NewTopImage.gameObject.SetActive(scoreCalculate.IsNewRecord);
		// Same sum as in Init, recomputed from the calculator.
		int scoreValue = scoreCalculate.Score + scoreCalculate.AccBonus + scoreCalculate.ComboBonus + scoreCalculate.BossBonus;
		scoreValueLabel.text = scoreValue.ToString();

		if (!coinsShowed)
		{
			currenciesInfoWidget.ShowCoins(goldImage, scoreCalculate.GoldCollected);
		}
	}

	protected override void DeInit(bool fromDestroy)
	{
		base.DeInit(fromDestroy);
		currenciesInfoWidget.DeInit(fromDestroy);
		chooseSkin.DeInit();
		playerInfoWidget.DeInit(fromDestroy);
		// The event is static, so the handler must be unhooked or it would keep calling this view
		// after it is torn down.
		TutorialArrowWindow.OnBlockerUsed -= MakeOnTopOfTutorials;
	}
}
