/*
 * Drives the PvP lobby screen. Init logs a lobby event, sets up the child widgets and menu music,
 * and shows the weekly-chest banner. At week end, the chest popup opens first after a delay.
 * Buttons start a network game, reopen the main menu, or hand off to the skin chooser; ReOpen
 * later rebuilds a fresh lobby window. Tab selection waits until the view reports its actual size.
 * CloseSingle undoes the level-change subscription and stops the music.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Ninja;

public class LobbyView : ViewController
{
	#region Properties
	[NonSerialized]
	public Game GameController;
	public PlayerInfoWidget PlayerInfoWidget;
	public LobbyChooseSkin ChooseSkin;
	public LobbyDataWidget DataWidget;
	public WinStreakWidget WinStreakWidget;

	public UIButton BackButton;
	public UIButton NetGameButton;
	public UIButton ToTopButton;
	public UIInput botName;

	public UIWidget WeeklyChestWidget;
	public UISpineWidget WeeklyChestSpine;
	public UILabel WeeklyChestLeagueLabel;
	public UILabel WeeklyChestDaysLeftLabel;
	public GameObject OpenWeeklyChestButton;

	protected ViewController allSkinsOpenedWnd;

    /// <summary>
    /// Set to false before the skin chooser opens; it is read elsewhere.
    /// </summary>
    public static bool StartGameAfterWndCloseHook;

    /// <summary>
    /// Stays false until OnActualSizeInit fires; OnTabClick does nothing before then.
    /// </summary>
    protected bool initialized = false;
	protected SoundObject.SoundObjectReference mainMusicTheme = SoundObject.SoundObjectReference.Empty;
	#endregion

	#region Methods
	public override void Init()
	{
		base.Init();
		var eventParams = new DevToDev.CustomEventParams();
		eventParams.AddParam("SingleBattles", PlayerController.SingleBattlesNum);
		DevToDev.Analytics.CustomEvent("PVP_Lobby", eventParams);
		
		PlayerInfoWidget.Init(1);

		ChooseSkin.Init();

		// Anchors are cleared so the manual position set and the tween in ShowWeeklyChestWidget
		// are not overridden by anchor updates.
		WeeklyChestWidget.leftAnchor.target = null;
		WeeklyChestWidget.rightAnchor.target = null;
		WeeklyChestWidget.UpdateAnchors();

		WeeklyChestWidget.gameObject.SetActive(false);
		WeeklyChestSpine.Initialize(true);
		WeeklyChestSpine.ReInit();

		AudioManager.Sound mainTheme = InstancesManager.AudioManager.GetSound("Music", "Menu");
		mainMusicTheme = InstancesManager.AudioManager.PlayMusicInterruptive(mainTheme, true, 0.2f, 0.2f, true);

		WinStreakWidget.ShowWinStreak(PlayerController.Instance.PlayerInfo.NetWinStreake);
		PlayerController.Instance.PlayerInfo.OnLevelChanged += PlayerInfo_OnLevelChanged;

		// At week end, the chest popup opens after 2 seconds, and the banner appears only after
		// the popup closes. Otherwise the banner is shown at once.
		if (RewardController.Instance.IsWeekEnd())
		{
			LeanTween.delayedCall(() =>
			{
				ViewController wnd = InstancesManager.WindowsManager.CreateWindow(this,
				    new LobbyChestPopupStarter()).View;
				wnd.Show();
				wnd.OnWindowClosed += (ViewController v) =>
				{
					ShowWeeklyChestWidget();
				};
			}, 2);
		}
		else
		{
			ShowWeeklyChestWidget();
		}
		
		DataWidget.Init();

		OnActualSizeInit += LobbyView_OnActualSizeInit;
	}

	/// <summary>
	/// One-shot handler: it removes itself, marks the view ready, and selects the current tab.
	/// </summary>
	private void LobbyView_OnActualSizeInit(ViewController obj)
	{
		OnActualSizeInit -= LobbyView_OnActualSizeInit;
		initialized = true;
		OnTabClick();
	}

	void PlayerInfo_OnLevelChanged(int levelsCount)
	{
		InstancesManager.WindowsManager.CreateWindow(new GetNewLevelStarter(levelsCount)).View.Show();
	}

	/// <summary>
	/// When initImmediately is false, waits one end-of-frame before and after re-initialising the
	/// two widgets.
	/// </summary>
	System.Collections.IEnumerator InitCoroutine(bool initImmediately)
	{
		if (!initImmediately)
		{
			yield return new WaitForEndOfFrame();
		}

		PlayerInfoWidget.Init(1);

		ChooseSkin.Init();
		
		if (!initImmediately)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	void AllSkinsOpenedWnd_OnHideWindow(ViewController wnd)
	{
		allSkinsOpenedWnd.OnHideWindow -= AllSkinsOpenedWnd_OnHideWindow;
		allSkinsOpenedWnd = null;
	}

	public override void OnBackButton()
	{

		Close();
		InstancesManager.WindowsManager.CreateWindow(this, new MainMenuStarter(GameController, null)).View.Show();
	}

	/// <summary>
	/// Does nothing while the device reports no connection. The lobby closes before the analytics
	/// event is built.
	/// </summary>
	public void OnStartNewNetGameClick()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
        {
			GameController.gameMode = GameMode.Ninja;
			GameController.netMode = NetMode.Net;

			NinjaNetworkManager.Instance.ProcessNewNetGame(false, string.Empty);

			Close();

			var eventParams = new DevToDev.CustomEventParams();

			eventParams.AddParam("Skin", PlayerController.Instance.PlayerInfo.CurrentSkinID);
			var bonuses = GameController.Bonuses;
			int skillNumber = 1;
			// Active bonuses are numbered Skill1, Skill2 and so on in dictionary order; inactive
			// or null entries take no number.
			foreach (BonusTypes type in bonuses.Keys)
			{
				if (bonuses[type] != null && bonuses[type].IsActive)
				{
					eventParams.AddParam("Skill" + skillNumber++, bonuses[type].Type.ToString());
				}
			}
			eventParams.AddParam("SingleBattles", PlayerController.SingleBattlesNum);
			eventParams.AddParam("PvPBattles", PlayerController.PvpBattlesNum);
			eventParams.AddParam("Coins", PlayerController.Instance.PlayerInfo.Gold);
			eventParams.AddParam("XP", PlayerController.Instance.PlayerInfo.Experience);
			eventParams.AddParam("PvPRate", PlayerController.Instance.PlayerInfo.EloScore);
			
			DevToDev.Analytics.CustomEvent("PVP_Init", eventParams);
		}
	}

	public void OnStartNewNetGameWithBotClick()
	{
		GameController.gameMode = GameMode.Ninja;
		GameController.netMode = NetMode.Net;
		NinjaNetworkManager.Instance.ProcessNewNetGame(true, botName != null ? botName.value : "Bot");

        Close();
	}

	public void OnTabClick()
	{
		if (!initialized)
		{
			return;
		}
		DataWidget.TabSelector.TabSelect();
	}

	public void ToTopButtonClick(UIScrollView scrollView)
	{
		scrollView.ResetPosition();
		ToTopButton.gameObject.SetActive(false);
	}

	public void OnWeeklyChestCheatClick()
	{
	}

	/// <summary>
	/// The days-left count rounds up: 2.1 days to reset shows 3. The banner is placed just beyond
	/// the right edge of the UI camera (world corner 2). It then eases in to the same distance
	/// inside that edge over 0.5 seconds. Any running tween is cancelled first.
	/// </summary>
	public void ShowWeeklyChestWidget(bool forceChestReady = false)
	{
		WeeklyChestLeagueLabel.text =
			PlayfabController.Instance.NetSettings.Leagues[PlayfabController.Instance.LeagueNum()].GetLongName() + " #" + PlayfabController.Instance.SubLeagueNum();

		var settings = CurrentGameState.Instance.GetModel<NetSettingsModel>(NetSettingsModel.Path);
		var daysLeft = (int) Mathf.Ceil((float)(PlayfabController.Instance.NetSettings.WeeklyPvPRewardResetDayOfTime - System.DateTime.UtcNow).TotalDays);
		var text = LocalizationManager.GetLocalizedString(WeeklyChestDaysLeftLabel.GetComponent<GUILocalization>().ID, true);
		WeeklyChestDaysLeftLabel.text = string.Format(text, daysLeft);
		WeeklyChestWidget.gameObject.SetActive(true);

		// Ready swaps the league and days labels for the open button and plays "ready" instead of
		// "passive".
		var ready = forceChestReady || RewardController.Instance.IsWeekEnd();

		OpenWeeklyChestButton.SetActive(ready);
		WeeklyChestLeagueLabel.gameObject.SetActive(!ready);
		WeeklyChestDaysLeftLabel.gameObject.SetActive(!ready);
		WeeklyChestSpine.Skeleton.SetToSetupPose();
		WeeklyChestSpine.AnimationState.SetAnimation(0, ready ? "ready" : "passive", true);

		var anchor = PlayerInfoWidget.UIWidget.leftAnchor.absolute;
		var x = NGUITools.GetWorldCorners(UICamera.mainCamera)[2].x;
		var off = (WeeklyChestWidget.width * 0.5f + anchor) * WeeklyChestWidget.root.transform.localScale.x;
		
		WeeklyChestWidget.transform.position = WeeklyChestWidget.transform.position.X(x + off);
		LeanTween.cancel(WeeklyChestWidget.gameObject);
		LeanTween.moveX(WeeklyChestWidget.gameObject, x - off, 0.5f).setEase(LeanTweenType.easeOutBack);
	}

	public void OnWeeklyChestClick()
	{
		WeeklyChestWidget.gameObject.SetActive(false);
		var wnd = InstancesManager.WindowsManager.CreateWindow(this, 
			new LobbyChestPopupStarter()).View;
		wnd.Show();
		wnd.OnWindowClosed += (ViewController v) =>
		{
			ShowWeeklyChestWidget();
		};
	}

    /// <summary>
    /// Hides and pauses the game object while the skin chooser is open. ReOpen is attached to both
    /// hide and close.
    /// </summary>
    public void OnChooseSkinClick()
    {
        Close();
        GameController.gameObject.SetActive(false);
        Tweeners.PauseTweens(GameController.gameObject);
        StartGameAfterWndCloseHook = false;
        var wnd = InstancesManager.WindowsManager.CreateWindow(this, new ChooseSkinStarter()).View;

        wnd.OnHideWindow += ReOpen;
        wnd.OnWindowClosed += ReOpen;

        wnd.Show();
    }

    /// <summary>
    /// Detaches from both events, so only the first of hide or close rebuilds the lobby. It then
    /// restores the game object and opens a new LobbyView.
    /// </summary>
    void ReOpen(ViewController vc)
    {
        vc.OnHideWindow -= ReOpen;
        vc.OnWindowClosed -= ReOpen;
        GameController.gameObject.SetActive(true);
        Tweeners.ResumeTweens(GameController.gameObject);
		InstancesManager.WindowsManager.CreateWindow<LobbyView>(new LobbyStarter(GameController)).View.Show();
    }

    /// <summary>
    /// Variant for OnMatchMakerStop, which takes no argument; it restores the game and opens a
    /// fresh lobby in the same way.
    /// </summary>
    void ReOpen()
    {
        NinjaNetworkManager.Instance.OnMatchMakerStop -= ReOpen;
        GameController.gameObject.SetActive(true);
        Tweeners.ResumeTweens(GameController.gameObject);
        InstancesManager.WindowsManager.CreateWindow<LobbyView>(new LobbyStarter(GameController)).View.Show();
    }

	/// <summary>
	/// The share window opens only after the screenshot callback fires; the handler detaches itself
	/// first.
	/// </summary>
	public void ShareNewSkin(SkinModel skinModel)
	{
		NewSkinScreenshotInfo.Create(GameController);
		NewSkinScreenshotInfo.Instance.OnMakeScreenshot += NewSkinScreenshotInfo_OnMakeScreenshot;
		NewSkinScreenshotInfo.Instance.MakeScreenshot(skinModel);
	}

	void NewSkinScreenshotInfo_OnMakeScreenshot()
	{
		NewSkinScreenshotInfo.Instance.OnMakeScreenshot -= NewSkinScreenshotInfo_OnMakeScreenshot;
		InstancesManager.WindowsManager.CreateWindow(this,
			new SharingStarter(NewSkinScreenshotInfo.Instance, "Skin")).View.Show();
	}

	protected override void CloseSingle()
	{
		base.CloseSingle();
		ChooseSkin.DeInit();

		PlayerController.Instance.PlayerInfo.OnLevelChanged -= PlayerInfo_OnLevelChanged;
		if (mainMusicTheme.IsAlive)
		{
			mainMusicTheme.Reference.Stop();
		}
	}

	public void OnCheatExperienceClick()
	{
	}

	public void OnCheatEloClick()
	{
	}
	#endregion
}
