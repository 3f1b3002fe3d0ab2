/*
 * Reveals a new skin. OpenNewSkinStarter names the window and passes the skin name to
 * OpenNewSkinView. With no name, the view shows a cover; tapping open plays the cat animation and,
 * after tubeAnimationDelay, rolls a weighted random skin and unpauses the gold tube. When the tube
 * animation completes, gold is charged once and the skin is revealed. With a name, the view goes
 * straight to the reveal, with the animations jumped to their end. An already-owned rolled skin
 * can, while video ads are available, be re-rolled through an ad, which returns to the cover and
 * excludes owned skins.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Spine.Unity;

public class OpenNewSkinStarter : IWindowStarter
{
	/// <summary>
	/// An empty name means a random roll; any other value names the skin to reveal.
	/// </summary>
	protected string skinToOpen;
	public OpenNewSkinStarter(string skinToOpen = "")
	{
		this.skinToOpen = skinToOpen;
	}

	#region IWindowStarter implementation

	public string GetGroup ()
	{
		return "Game";
	}

	public string GetName ()
	{
		return "OpenNewSkinWindow";
	}

	/// <summary>
	/// The view must be an OpenNewSkinView.
	/// </summary>
	public void SetupModels(ViewController viewController)
	{
		(viewController as OpenNewSkinView).skinToOpen = skinToOpen;
	}
	
	#endregion
}

public class OpenNewSkinView : ViewController, ICoverScreenWindow
{
	#region Serialized
	public UIWidget coverWidget;
	public UIButton openButton;
	public GameObject shareButton;
	public GameObject openAgainForAdButton;
	public GameObject playButton;
	
	public UIWidget skinWidget;
	public UILabel description;
	public UISprite avatar;
	
	public GameObject openButtonStartContext;
	public GameObject openButtonContinueContext;
	
	public SkeletonAnimation nekoAnimation;
	public SkeletonAnimation goldTubeAnimation;
	/// <summary>
	/// Seconds between the start of the cat's "open" animation and the tube opening.
	/// </summary>
	public float tubeAnimationDelay;
	#endregion
	
	#region FreeVariables
	[NonSerialized]
	public string skinToOpen = string.Empty;
	
	protected SkinModel newSkin;
	/// <summary>
	/// Loaded on the first roll and reused afterwards.
	/// </summary>
	protected List<SkinModel> skins;
	/// <summary>
	/// Set by the ad re-roll; while true, skins the player already owns are excluded from rolls.
	/// </summary>
	protected bool notOpen;
	/// <summary>
	/// Captured in OpenTube so that the roll and isAvailableToChoose see the same ad state.
	/// </summary>
	protected bool cachedIsVideoAdsAvailable;
	
	protected SoundObject.SoundObjectReference magicCatSound = SoundObject.SoundObjectReference.Empty;
	
	/// <summary>
	/// Gold is charged only on the first tube completion after Init; re-rolls are free.
	/// </summary>
	protected bool firstOpen = true;
	
	protected SkinsSettingsModel settings;
	#endregion
	
	#region ViewController implementation
	
	public override void Init ()
	{
		base.Init();
		
		// Settings are loaded once and kept across showings.
		if (settings == null)
		{
			settings = CurrentGameState.Instance.GetModel<SkinsSettingsModel>("Settings.SkinsSettings");
		}
		openButtonStartContext.SetActive(true);
		openButtonContinueContext.SetActive(false);
		
		firstOpen = true;
		notOpen = false;
		
		// An empty name shows the cover; a given name reveals that skin directly.
		if (skinToOpen == string.Empty)
		{
			BeforeOpen();
		}
		else
		{
			skinWidget.gameObject.SetActive(true);
			coverWidget.gameObject.SetActive(false);
			
			nekoAnimation.Skeleton.SetToSetupPose();
			nekoAnimation.AnimationState.SetAnimation(0,"open",false);
			
			newSkin = CurrentGameState.Instance.GetModel<SkinModel>(SkinModel.Path + "." + skinToOpen);
			
			AfterOpenTube();
		}
		OnActualSizeInit += OpenNewSkinView_OnActualSizeInit;
	}

	/// <summary>
	/// The scene camera stays off while this window is shown, and CloseSingle turns it back on.
	/// </summary>
	public override void Show ()
	{
		base.Show();
		InstancesManager.SceneLayersManager.SceneCamera.gameObject.SetActive(false);
	}
	
	protected override void CloseSingle ()
	{
		base.CloseSingle();
		InstancesManager.SceneLayersManager.SceneCamera.gameObject.SetActive(true);
	}
	
	#endregion
	
	private void BeforeOpen()
	{
		nekoAnimation.Skeleton.SetToSetupPose();
		nekoAnimation.AnimationState.SetAnimation(0,"passive",true);
		
		skinWidget.gameObject.SetActive(false);
		coverWidget.gameObject.SetActive(true);
		
		openButton.GetComponent<Collider>().enabled = true;
		
		// The cover fades in only when it is partly transparent, as after a re-roll.
		if (coverWidget.alpha < 1.0f)
		{
			coverWidget.TweenUIWidgetAlpha(1,0.3f);
		}
		
		magicCatSound = InstancesManager.AudioManager.PlaySoundInGroup("Sounds","magic_cat");
	}
	
	/// <summary>
	/// A one-shot handler. It keeps the tube paused until OpenTube, or, for a named skin, sets both
	/// track times to 999 to jump to the end.
	/// </summary>
	private void OpenNewSkinView_OnActualSizeInit (ViewController view)
	{
		view.OnActualSizeInit -= OpenNewSkinView_OnActualSizeInit;
		
		if (skinToOpen == string.Empty)
		{
			goldTubeAnimation.paused = true;
		}
		else
		{
			goldTubeAnimation.AnimationState.GetCurrent(0).TrackTime = 999;
			nekoAnimation.AnimationState.GetCurrent(0).TrackTime = 999;
		}
	}
	
	#region Handlers
	
	public void OnOpenButtonClick()
	{
		if (magicCatSound.IsAlive)
		{
			magicCatSound.Reference.Stop();
		}
		
		openButton.GetComponent<Collider>().enabled = false;
		coverWidget.TweenUIWidgetAlpha(0,0.35f).setOnComplete(() => coverWidget.gameObject.SetActive(false));
		
		OpenSkinAnimation();
	}
	
	#endregion
		
	private void OpenSkinAnimation()
	{
		nekoAnimation.Skeleton.SetToSetupPose();
		nekoAnimation.AnimationState.SetAnimation(0,"open",false);
		LeanTween.delayedCall(tubeAnimationDelay, OpenTube);
		
		InstancesManager.AudioManager.PlaySoundInGroup("Sounds","cat_pre_open");
	}
	
	private void OpenTube()
	{
		InstancesManager.AudioManager.PlaySoundInGroup("Sounds","cat_open");
		
		cachedIsVideoAdsAvailable = InstancesManager.AdsManager.IsVideoAdsAvailable;
		
		newSkin = GetRandomSkin();
		
		// With no ad available, a rolled skin that is already owned is recorded as opened twice
		// without an ad. isAvailableToChoose then excludes it from later rolls made while ads stay
		// unavailable.
		if (!cachedIsVideoAdsAvailable)
		{
			if (PlayerController.Instance.Inventory.IsSkinOpened(newSkin.Name))
			{
				PlayerController.Instance.PlayerInfo.AddDoubleOpenedSkinsWithoutAd(newSkin.Name);
			}
		}
		
		goldTubeAnimation.paused = false;
			
		// Subscribes to Complete; OpenTubeAnimationComplete unsubscribes itself.
		goldTubeAnimation.AnimationState.Complete += OpenTubeAnimationComplete;
	}
	
	private void OpenTubeAnimationComplete(Spine.TrackEntry entry)
	{
		goldTubeAnimation.AnimationState.Complete -= OpenTubeAnimationComplete;
		
		if (firstOpen)
		{
			PlayerController.Instance.PlayerInfo.Gold -= PlayerController.Instance.PlayerInfo.Settings.OpenNewSkinCost;
			firstOpen = false;
		}
			
		AfterOpenTube();
		
	}
	
	private void AfterOpenTube()
	{
		goldTubeAnimation.AnimationState.SetAnimation(0,"tube_open_loop",true);
		
		// wasDouble holds only for random rolls of an owned skin, and it is checked before
		// OpenSkin marks the skin as owned. A double hides sharing and, if an ad is available,
		// offers a re-roll instead of Play.
		bool wasDouble = PlayerController.Instance.Inventory.IsSkinOpened(newSkin.Name) && skinToOpen == String.Empty;
		
		if (!wasDouble)
		{
			RateMeController.Instance.OpenSkin();
		}
		
		shareButton.SetActive(!wasDouble);
		
		PlayerController.Instance.OpenSkin(newSkin.Name);
		
		bool showAgain = wasDouble  && InstancesManager.AdsManager.IsVideoAdsAvailable;
		
		playButton.SetActive(!showAgain);
		openAgainForAdButton.SetActive(showAgain);
		
		if (openAgainForAdButton.activeSelf)
		{
			DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
		
			parameters.AddParam("Event","ShowButton");
			
			DevToDev.Analytics.CustomEvent("AdvertisingOpenSkin",parameters);
		}
		
		UpdateSkinInfo();
		
		skinWidget.alpha = 0;
		skinWidget.gameObject.SetActive(true);
		skinWidget.TweenUIWidgetAlpha(1,0.5f);
	}
	
	private void UpdateSkinInfo()
	{
		avatar.spriteName = newSkin.HeroPrefab;
		avatar.MakePixelPerfect();
			
		description.text = LocalizationManager.GetLocalizedString(newSkin.GetDefaultLocalizationID(), true);
		
		magicCatSound = InstancesManager.AudioManager.PlaySoundInGroup("Sounds",newSkin.GetSkinSound());
	}
	
	
	#region LogicHelpers
	/// <summary>
	/// Each quality with a positive setting and available skins gets a per-skin weight of its share
	/// divided by its skin count, and the shares are summed into prob. Normal skins then split the
	/// rest of 100, and prob becomes 100. A random value between 0 and prob is reduced by the
	/// weight of each eligible skin in list order, and the first skin that brings it to zero or
	/// below is returned. For example, Rare 20 with 2 rare skins gives 10 each, and 4 normal skins
	/// get 20 each; with the order N1,R1,N2 and a value of 35, the value goes to 15, then 5, then
	/// -15, returning N2. If no skin is reached, the last skin is the fallback.
	/// </summary>
	private SkinModel GetRandomSkin()
	{
		if(skins == null)
		{
			skins = CurrentGameState.Instance.GetAllModelsInGroup<SkinModel>(SkinModel.Path);
		}
		
		float prob = 0f;
		int typesCount;
		Dictionary<ItemQualityTypes,float> probabilities = new Dictionary<ItemQualityTypes, float>();
		
		foreach (ItemQualityTypes quality in settings.Probabilities.Keys)
		{
			if (settings.Probabilities[quality] > 0)
			{
				typesCount = GetTypeCount(quality);
				if (typesCount > 0)
				{
					float frac = settings.Probabilities[quality];
					prob += frac;
					probabilities[quality] = frac / typesCount;
				}
			}
		}
		typesCount = GetTypeCount(ItemQualityTypes.Normal);
		if (typesCount > 0)
		{
			probabilities[ItemQualityTypes.Normal] = (100.0f-prob) / typesCount;
			prob = 100.0f;
		}
		
		float rand = Randomizer.GetRandValue(0,prob);
		
		for (int i = 0; i < skins.Count; i++)
		{
			// Skins whose quality has no weight are skipped entirely.
			if (!probabilities.ContainsKey(skins[i].QualityType))
			{
				continue;
			}
			if (isAvailableToChoose(skins[i]))
			{
				rand -= probabilities[skins[i].QualityType];
				if (rand <= 0)
				{
					return skins[i];
				}
			}
		}
		
		return skins[skins.Count-1];
		
	}
	
	private int GetTypeCount(ItemQualityTypes type)
	{
		return skins.FindAll(s => s.QualityType == type && isAvailableToChoose(s)).Count;
	}
	
	/// <summary>
	/// Owned skins are excluded only while notOpen is set. Skins opened twice without an ad are
	/// excluded only while no ad is available.
	/// </summary>
	private bool isAvailableToChoose(SkinModel skin)
	{
		bool notOpenCheck = !notOpen || !PlayerController.Instance.Inventory.IsSkinOpened(skin.Name);
		bool adsCheck = cachedIsVideoAdsAvailable || !PlayerController.Instance.PlayerInfo.IsSkinDoubleOpenedWithoutAd(skin.Name);
		return notOpenCheck && adsCheck;
	}
	
	#endregion
	
	#region Handlers
	
	/// <summary>
	/// Equips the skin and opens the skin chooser; when the chooser hides, this window closes too.
	/// </summary>
	public void OnPlayButtonClick()
	{
		PlayerController.Instance.PlayerInfo.CurrentSkinID = newSkin.Name;
		
		ViewController wnd = InstancesManager.WindowsManager.CreateWindow(this,new ChooseSkinStarter(),null).View;
		wnd.OnHideWindow += Wnd_OnHideWindow;
		wnd.Show();
	}
	
	public void OnOpenAgainForAdClick()
	{
		// Set before the ad so the re-roll excludes owned skins. With no ad available, the re-roll
		// goes ahead as if an ad had been watched.
		notOpen = true;
		if (InstancesManager.AdsManager.IsVideoAdsAvailable)
		{
			AdsManager.OnInterstitialAdEnded += OnAdCompleted;
			InstancesManager.AdsManager.ShowAvailableVideoAd(true, string.Empty);
			
			DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
		
			parameters.AddParam("Event","PressButton");
			DevToDev.Analytics.CustomEvent("AdvertisingOpenSkin",parameters);
		}
		else
		{
			OnAdCompleted(true);
		}
	}
	
	/// <summary>
	/// On a failed ad, only the Play button is left.
	/// </summary>
	private void OnAdCompleted(bool res)
	{
		AdsManager.OnInterstitialAdEnded -= OnAdCompleted;
		if (res)
		{
			ShowOpenSkinAgain();
		}
		else
		{
			playButton.SetActive(true);
			openAgainForAdButton.SetActive(false);
		}
	}
	
	/// <summary>
	/// Rewinds the tube to its start, paused, then fades the skin out and returns to the cover
	/// through BeforeOpen.
	/// </summary>
	private void ShowOpenSkinAgain()
	{
		openButtonStartContext.SetActive(false);
		openButtonContinueContext.SetActive(true);
		
		goldTubeAnimation.AnimationState.SetAnimation(0,"tube_open",false);
		goldTubeAnimation.Initialize(true);
		goldTubeAnimation.paused = true;
		
		skinWidget.TweenUIWidgetAlpha(0,0.5f).setOnComplete(BeforeOpen);
	}
	
	public void OnShareButtonClick()
	{
		// Takes the MainMenuView from the sibling just before the window's transform.
		MainMenuView menu = ViewController.transform.parent.GetChild(ViewController.transform.GetSiblingIndex() - 1).GetComponent<MainMenuView>();
		menu.ShareNewSkin(newSkin);
	}
	
	void Wnd_OnHideWindow (ViewController wnd)
	{
		wnd.OnHideWindow -= Wnd_OnHideWindow;
		Close();
	}
	#endregion
	
	protected override void DeInit (bool fromDestroy)
	{
		base.DeInit (fromDestroy);
		
		// Unsubscribes in case the window is torn down while an ad is still playing.
		AdsManager.OnInterstitialAdEnded -= OnAdCompleted;
	}
}
