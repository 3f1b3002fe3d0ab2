/*
 * Runs the main menu that opens at start and after each round. Init wires the child widgets and
 * starts the menu music. After a round it plays a combo chain: ShowComboSum, the banner callbacks,
 * then the slider tween, which adds the round's combos to the master-combo achievement and ends in
 * the rate-me check. The level-change handler is subscribed before this round's XP is added, so a
 * level-up sets ShowNewLevel before ShowPopupAfterGame runs one second later. The play, lobby and
 * skin buttons close this menu, and DeInit removes every subscription Init and InitCoroutine made.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MainMenuView : ViewController {
	[NonSerialized]
	public Ninja.Game gameController;
	[NonSerialized]
	public ScoreCalculate scoreCalculate;

	protected int comboSum;
	public MainMenuScoreInfo scoreInfo;
	public PlayerInfoWidget playerInfoWidget;
	public ChestsWidget chestsWidget;
	public CurrenciesInfoWidget currenciesInfoWidget;
	public ChooseSkinButton chooseSkinButton;
	public DailyMissions dailyMissions;

	public GameObject StartNewGameButton;
	public GameObject pvpButton;
	public GameObject pvpLock;
	public GameObject PvpLabel;
	public GameObject LeaderboardButton;

	public UIWidget afterComboWidget;
	public Transform comboRotateAxis;
	public GameObject comboWidget;
	public UILabel comboSumValue;
	public UILabel masterComboValue;
	public UISlider masterComboSlider;
	public GameObject masterComboButton;
	public UIWidget orgSize;
	public UIWidget curSize;
	protected AchieveCounterData masterComboAchieve;

	protected ViewController allSkinsOpenedWnd;

	public static bool StartGameAfterWndCloseHook;

	public bool ShowNewLevel;
	private int levelsCount;

	private Vector3 comboSumValueOrgPos;
	private Transform comboSumValueOrgParent;

	public MainMenuView() {
	}

	protected static int showCounter = 0;
	public static int ShowCounter {
		get {
			return showCounter;
		}
	}

	public override void Init() {
		base.Init();
		// Multi-touch is turned off on the UI camera above this menu while the menu is
		// initialised.
		transform.parent.GetComponentInChildren<UICamera>().allowMultiTouch = false;
		chestsWidget.Init();
		afterComboWidget.alpha = 0;
		comboWidget.gameObject.SetActive(false);
		dailyMissions.Init();
		// The achievement data is fetched only once per instance and is then reused by the slider,
		// the button and the reward click.
		if(masterComboAchieve == null) {
			masterComboAchieve = AchievementsController.Instance.GetAchieveData<AchieveCounterData>(AchievementTypes.MasterCombo);
		}
		UpdateMasterComboButton();
		UpdateMasterComboSliderValue();
		// Only a menu opened after a round counts that round's combos up into the master combo.
		if(scoreCalculate is NinjaScoresCalculate) {
			comboSum = (scoreCalculate as NinjaScoresCalculate).ComboSum;
			ShowComboSum();
		}
		if(!mainMusicTheme.IsAlive) {
			var sound = InstancesManager.AudioManager.GetSound("Music", "Menu");
			mainMusicTheme = InstancesManager.AudioManager.PlayMusicInterruptive(sound, true);
		}
		// This must be subscribed before the XP is added below, or a level-up caused by this round
		// would not raise the popup flag.
		PlayerController.Instance.PlayerInfo.OnLevelChanged += PlayerInfo_OnLevelChanged;

		// With initImmediately true the coroutine never yields, so its whole body runs inside this
		// call, before the XP is added.
		StartCoroutine(InitCoroutine(true));

		if (scoreCalculate is FullNinjaScoresCalculate) {
			PlayerController.Instance.PlayerInfo.Experience += (scoreCalculate as FullNinjaScoresCalculate).xpAdd;
		}
		// ShowNewLevel is read here one second later, after the XP above has had its chance to
		// raise a level.
		LeanTween.delayedCall(ShowPopupAfterGame, 1);
	}

	void PlayerInfo_OnLevelChanged(int levelsCount) {
		ShowNewLevel = true;
		this.levelsCount = levelsCount;
	}

	/// <summary>
	/// The back button acts as the play button and starts a standalone round.
	/// </summary>
	public override void OnBackButton() {
		OnStartNewGameClick();
	}

	public override void Show() {
		base.Show();
		// The blur shown here is hidden again in CloseSingle.
		BlurController.ShowBlur();
	}

	protected SoundObject.SoundObjectReference mainMusicTheme = SoundObject.SoundObjectReference.Empty;

	void ShowComboSum() {
		comboSumValue.text = "0";
		comboSumValue.alpha = 1;
		comboSumValueOrgParent = comboSumValue.transform.parent;
		comboSumValueOrgPos = comboSumValue.transform.localPosition;
		comboWidget.SetActive(true);
		// The banner starts turned -179 degrees about z and rotates back to zero in 0.5 s before
		// the count-up starts.
		comboRotateAxis.transform.eulerAngles = Vector3.forward * -179;
		LeanTween.rotate(comboRotateAxis.gameObject, Vector3.zero, 0.5f).setOnComplete(ShowComboSumBannerComplete);
	}

	void ShowComboSumBannerComplete() {
		// The label counts up from 0 to comboSum over 0.5 s, rounding each tween value, for
		// example 7.6 shows as 8.
		LeanTween.value(masterComboSlider.gameObject, (v) => {
			comboSumValue.text = Mathf.RoundToInt(v).ToString();
		}, 
		0, comboSum, 0.5f).setOnComplete(ShowComboSumComplete);
	}

	void ShowComboSumComplete() {
		// The label is reparented under the slider thumb, so moving it to local zero flies it onto
		// the thumb.
		comboSumValue.transform.parent = masterComboSlider.thumb.transform;
		float animTime = 0.5f, alphaTime = 0.1f;
		LeanTween.moveLocal(comboSumValue.gameObject, Vector3.zero, animTime).setOnComplete(ShowComboSumMoveComplete);
		// The fade starts at 0.5 - 0.1 = 0.4 s, so the label vanishes during the last 0.1 s of its
		// flight.
		Tweeners.TweenUIWidgetAlpha(comboSumValue, 0, alphaTime).setDelay(animTime - alphaTime);
	}

	void ShowComboSumMoveComplete() {
		// The label is put back where ShowComboSum found it, so it can be shown again from its
		// usual spot.
		comboSumValue.transform.parent = comboSumValueOrgParent;
		comboSumValue.transform.localPosition = comboSumValueOrgPos;
		var countSound = InstancesManager.AudioManager.PlaySoundInGroup("Sounds", "combo_point_count_plus_1");
		LeanTween.rotate(comboRotateAxis.gameObject, Vector3.forward * -179, 0.5f).setOnComplete(() => {
			comboWidget.SetActive(false);
		});
		// The slider previews the stored value plus the tweened amount; the achievement itself is
		// only changed in ShowComboSumSliderComplete.
		LeanTween.value(masterComboSlider.gameObject, UpdateMasterComboSliderValue, 0, comboSum, 0.5f).setOnComplete(() => {
			if(countSound.IsAlive)
				countSound.Reference.Stop();

			ShowComboSumSliderComplete();
		});
	}

	void ShowComboSumSliderComplete() {
		// The combos are added only after the animation, so the button state below reflects the
		// new total.
		masterComboAchieve.AddValue(comboSum);
		UpdateMasterComboButton();
		AfterCombo();
	}

	public void OnGetMasterComboRewardClick() {
		var reward = masterComboAchieve.GetCurrentReward();
		// Coins or crystals fly from the button's position, depending on the achievement settings.
		currenciesInfoWidget.ShowCoins(masterComboButton.transform, reward, masterComboAchieve.Settings.IsCrystals);
		masterComboAchieve.InitValue();
		masterComboButton.SetActive(false);
	}

	void UpdateMasterComboButton() {
		// The reward button and the slider thumb are never shown at the same time; IsDone picks
		// one of them.
		masterComboButton.SetActive(masterComboAchieve.IsDone());
		masterComboSlider.thumb.gameObject.SetActive(!masterComboAchieve.IsDone());
	}

	/// <summary>
	/// Shows the stored value plus valAdd, with the fill clamped to 1; for example stored 30 and
	/// goal 50 give 0.8 with valAdd 10 and 1 with valAdd 30, while the label reads 60.
	/// </summary>
	public void UpdateMasterComboSliderValue(float valAdd = 0) {
		var val = masterComboAchieve.GetValue() + valAdd;
		masterComboValue.text = Mathf.RoundToInt(val).ToString();
		var maxVal = masterComboAchieve.GetSettingsValue();
		masterComboSlider.value = val > maxVal ? 1 : val / maxVal;
	}

	IEnumerator InitCoroutine(bool initImmediately) {
		// This waits a frame only when initImmediately is false; Init always passes true.
		if(!initImmediately) yield return new WaitForEndOfFrame();
		showCounter++;
		playerInfoWidget.Init(1);
		chooseSkinButton.Init();
		currenciesInfoWidget.Init(this);
		scoreInfo.UpdateInfo(this, scoreCalculate);
		if(scoreCalculate != null && scoreCalculate.IsNewRecord)
			LeanTween.scale(LeaderboardButton, 1.2f * Vector3.one, 0.3f).setLoopPingPong();
		CheckLobbyButtonEnableCondition();
		if(!PlayfabController.Instance.IsOnline)
			PlayfabController.Instance.OnLoginSuccess += CheckLobbyButtonEnableCondition;
		if(!initImmediately) {
			yield return new WaitForEndOfFrame();
		}
	}

	void CheckLobbyButtonEnableCondition() {
		// PvP unlocks once the level reaches PvpUnlockLvl, for example at level 5 when the setting
		// is 5.
		if(PlayerController.Instance.PlayerInfo.Level >= PlayerController.Instance.PlayerInfo.Settings.PvpUnlockLvl) {
			pvpLock.SetActive(false);
			PvpLabel.SetActive(true);
			pvpButton.GetComponent<BoxCollider>().enabled = true;
		} else {
			pvpButton.GetComponent<BoxCollider>().enabled = false;
			pvpLock.SetActive(true);
			PvpLabel.SetActive(false);
		}
	}

	void AfterCombo() {
		ShowAfterComboRoot();
	}

	void ShowAfterComboRoot() {
		Tweeners.TweenUIWidgetAlpha(afterComboWidget, 1, 0.1f).setOnComplete(ShowAfterComboRootCompleteAnimation);
	}

	void ShowAfterComboRootCompleteAnimation() {
		var skinsGroup = CurrentGameState.Instance.GetAllModelsInGroup<SkinModel>(SkinModel.Path);
		// Rate-me is checked only while some skin is still unowned, for example 10 of 12, or once
		// the all-skins view has been shown.
		if(PlayerController.Instance.Inventory.Skins.Count < skinsGroup.Count || PlayerController.Instance.PlayerInfo.AllSkinsOpenedViewShowed) {
			RateMeController.Instance.CheckRateMe();
		}
	}

	void AllSkinsOpenedWnd_OnHideWindow (ViewController wnd) {
		// Clearing the field keeps CloseSingle from closing a window that is already hidden.
		allSkinsOpenedWnd.OnHideWindow -= AllSkinsOpenedWnd_OnHideWindow;
		allSkinsOpenedWnd = null;
	}

	public void OnStartNewGameClick() {
		gameController.gameMode = Ninja.GameMode.Ninja;
		gameController.netMode = Ninja.NetMode.Standalone;
		gameController.StartNewGame();
		CloseWithMusic();
	}

	public void OnStartBot() {
		gameController.gameMode = Ninja.GameMode.Ninja;
		gameController.netMode = Ninja.NetMode.Standalone;
		gameController.StartNewGameWithBot();
		CloseWithMusic();
	}

	public void OnStartAbsoluteBot() {
		gameController.gameMode = Ninja.GameMode.Ninja;
		gameController.netMode = Ninja.NetMode.Standalone;
		gameController.StartNewGameWithAbsoluteBot();
		CloseWithMusic();
	}

	public void OnLobbyClick() {
		// While a login is in progress, this just waits for its result behind a loading window.
		if(PlayfabController.Instance.IsConnecting) {
			PlayfabController.Instance.OnLoginSuccess += OnLoginSuccess;
			PlayfabController.Instance.OnNetOperationFail += OnNetOperationFail;
			MessageWindowView.Show(MessageWindowView.MessageType.Loading);
			return;
		} else {
			if(!PlayfabController.Instance.IsOnline) {
				PlayfabController.Instance.OnLoginSuccess += OnLoginSuccess;
				PlayfabController.Instance.OnNetOperationFail += OnNetOperationFail;
				MessageWindowView.Show(MessageWindowView.MessageType.Loading);
				// When offline and not connecting, a login is started; OnLoginSuccess then calls
				// this method again, which opens the lobby once online.
				PlayfabController.Instance.Start();
				return;
			}
		}
		CloseWithMusic();
		// The menu and its music close before the lobby window is created.
		InstancesManager.WindowsManager.CreateWindow(this, new LobbyStarter(gameController)).View.Show();
	}

	void OnLoginSuccess() {
		// Each handler removes both, so only the first result of the login is handled.
		PlayfabController.Instance.OnLoginSuccess -= OnLoginSuccess;
		PlayfabController.Instance.OnNetOperationFail -= OnNetOperationFail;
		MessageWindowView.Hide();
		// Re-entering OnLobbyClick opens the lobby only if the controller now reports being
		// online.
		OnLobbyClick();
	}

	void OnNetOperationFail() {
		PlayfabController.Instance.OnLoginSuccess -= OnLoginSuccess;
		PlayfabController.Instance.OnNetOperationFail -= OnNetOperationFail;
		MessageWindowView.Hide();
		// The error window replaces the loading window that Hide just closed.
		MessageWindowView.Show(MessageWindowView.MessageType.Error);
	}

	public void OnSettingsClick() {
		InstancesManager.WindowsManager.CreateWindow(this, new SettingsWindowStarter()).View.Show();
	}

	/// <summary>
	/// The game object is deactivated and its tweens are paused while the skin window is open.
	/// ReOpen restores both and, unless Play started a game, builds a fresh main menu.
	/// </summary>
	public void OnChooseSkinClick() {
		Close();
		gameController.gameObject.SetActive(false);
		gameController.gameObject.PauseTweens();
		StartGameAfterWndCloseHook = false;
		var wnd = InstancesManager.WindowsManager.CreateWindow(this, new ChooseSkinStarter()).View;
		wnd.OnHideWindow += ChooseSkin_OnHideWindow;
		wnd.OnWindowClosed += ReOpen;
		wnd.Show();
		// An analytics event records the skin window opening and the player's current crystal
		// count.
		DevToDev.CustomEventParams eventParams = new DevToDev.CustomEventParams();
		eventParams.AddParam("Name", "SkinWindow");
		eventParams.AddParam("Platinum", PlayerController.Instance.PlayerInfo.Crystals);
		DevToDev.Analytics.CustomEvent("UI_Open", eventParams);
	}

	void ReOpen(ViewController vc) {
		vc.OnWindowClosed -= ReOpen;
		gameController.gameObject.SetActive(true);
		gameController.gameObject.ResumeTweens();

		// A new menu is created rather than reusing this one, which was closed above; none when Play
		// in the skin window started a game.
		if(!StartGameAfterWndCloseHook)
			InstancesManager.WindowsManager.CreateWindow<MainMenuView>(new MainMenuStarter(gameController)).View.Show();
	}

	void ChooseSkin_OnHideWindow (ViewController wnd) {
		wnd.OnHideWindow -= ChooseSkin_OnHideWindow;
		// This is set by the skin window's Play action, so closing that window goes straight into
		// a new round.
		if(StartGameAfterWndCloseHook)
			OnStartNewGameClick();
	}

	void OpenNewSkin_OnHideWindow (ViewController wnd) {
		wnd.OnHideWindow -= OpenNewSkin_OnHideWindow;
		if(StartGameAfterWndCloseHook)
			OnStartNewGameClick();
	}

	public void ShareNewSkin(SkinModel skinModel) {
		NewSkinScreenshotInfo.Create(gameController);
		// The screenshot is taken asynchronously, and the sharing window opens from the completion
		// event.
		NewSkinScreenshotInfo.Instance.OnMakeScreenshot += NewSkinScreenshotInfo_OnMakeScreenshot;
		NewSkinScreenshotInfo.Instance.MakeScreenshot(skinModel);
	}

	void NewSkinScreenshotInfo_OnMakeScreenshot () {
		// This handler unsubscribes itself first, so each ShareNewSkin call opens one sharing
		// window.
		NewSkinScreenshotInfo.Instance.OnMakeScreenshot -= NewSkinScreenshotInfo_OnMakeScreenshot;
		InstancesManager.WindowsManager.CreateWindow(this, new SharingStarter(NewSkinScreenshotInfo.Instance, "Skin")).View.Show();
	}

	protected override void CloseSingle() {
		base.CloseSingle();
		BlurController.HideBlur();
		// A tracked all-skins window is closed together with the menu.
		if (allSkinsOpenedWnd != null)
			allSkinsOpenedWnd.Close();
	}

	void CloseWithMusic() {
		Close();
		if(mainMusicTheme.IsAlive)
			mainMusicTheme.Reference.Stop();
	}

	public void OnCheatExperienceClick() {
	}

	void ShowPopupAfterGame() {
		if (ShowNewLevel) {
			// The popup receives how many levels the last OnLevelChanged reported, and the PvP
			// lock is checked again for the new level.
			InstancesManager.WindowsManager.CreateWindow(new GetNewLevelStarter(this.levelsCount)).View.Show();
			CheckLobbyButtonEnableCondition();
		}
		// The flag is cleared in both cases, so the popup shows at most once per level-up notice.
		ShowNewLevel = false;
	}

	public void OnLeaderboardClick() {
		InstancesManager.AchievementsManager.ShowLeaderboardUI();
		// This stops the new-record pulse started in InitCoroutine.
		LeanTween.cancel(LeaderboardButton);
	}

	protected override void DeInit(bool fromDestroy) {
		base.DeInit(fromDestroy);
		PlayerController.Instance.PlayerInfo.OnLevelChanged -= PlayerInfo_OnLevelChanged;
		// This removes the login handler that InitCoroutine adds when the game starts offline.
		PlayfabController.Instance.OnLoginSuccess -= CheckLobbyButtonEnableCondition;
		chooseSkinButton.DeInit();
		playerInfoWidget.DeInit(fromDestroy);
		currenciesInfoWidget.DeInit(fromDestroy);
		scoreInfo.DeInit(fromDestroy);
		chestsWidget.DeInit(fromDestroy);
		dailyMissions.DeInit();

		if (gameController != null && gameController.TutorialInterfaceWindow != null) {
			gameController.TutorialInterfaceWindow.Close();	
		}
	}
}
