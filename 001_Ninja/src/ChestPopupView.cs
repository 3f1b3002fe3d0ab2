/*
 * A popup for one incubator slot holding a chest. It shows the time left and lets the player cut
 * that time with gold or a video ad, skip it with crystals, or open the chest once it is ready.
 * Init looks up the slot's incubator data and chest settings, then UpdateView picks which buttons
 * show from the hours left. While time remains, UpdateTimer runs on each InstancesManager update
 * to refresh the countdown and the open price, and it hands back to UpdateView when the time
 * reaches zero. Speed-ups move the slot's LastTime back, and the remaining time is re-read from
 * GetHoursForReady on each use rather than kept here.
 */
using System;
using DevToDev;
using Spine.Unity;
using UnityEngine;
using Random = System.Random;

public class ChestPopupView : ViewController
{
    public SkeletonDataAsset simpleChestDataAsset;
    public SkeletonDataAsset rareChestDataAsset;
    public SkeletonDataAsset legendaryChestDataAsset;

    public GameObject readyButton;
    public GameObject fasterButton;
    public GameObject openButton;
    public GameObject fasterAdsButton;

    public GameObject clockObject;
    public UISpineWidget chestAnimation;
    public UILabel timeLabel;
    public UILabel fasterLabelTime;
    public UILabel fasterVideoLabelTime;
    public UILabel fasterLabelPrice;
    public UILabel openLabel;
    public UILabel readyLabel;

    public UITable clockTable;

    public CurrenciesInfoWidget currenciesInfoWidget;

    /// <summary>
    /// Set by ChestPopupStarter and read by Init to fetch the slot's data, so it has to be in place
    /// before Init runs.
    /// </summary>
    public int slotNumber;

    private ChestIncubatorData data;
    private ChestSettingsModel chest;
    private PricesModel prices;

    /// <summary>
    /// Once this many gold speed-ups are counted, UpdateView swaps the gold button for the ad
    /// button, but only while a video ad is available.
    /// </summary>
    private const int maxFasterClicksWithoutAds = 4;

    //==============METHODS_SECTION==============
    public override void Init()
    {
        base.Init();

        currenciesInfoWidget.Init(this);

        // The blur is hidden while this popup is open and restored by RestoreBlur when the window
        // closes, but only if it was on to begin with.
        if (BlurController.IsEnabled)
        {
            BlurController.HideBlur();
            OnWindowClosed += RestoreBlur;
        }

        data = PlayerController.Instance.PlayerInfo.GetIncubatorDataBySlotNumber(slotNumber);
        // The incubator data's Chest value serves as the model path for the chest settings.
        chest = CurrentGameState.Instance.GetModel<ChestSettingsModel>(data.Chest);

        ItemQualityTypes chestType = chest.QualityType;
        ChestPanelItem.InitSpineWidget(chestAnimation, chest, simpleChestDataAsset, rareChestDataAsset, legendaryChestDataAsset);

        prices = CurrentGameState.Instance.GetModel<PricesModel>(PricesModel.Path);

        fasterLabelPrice.text = prices.FasterChestPrice.ToString();
        // The open price is the per-hour crystal price times the hours left, rounded; e.g. 10 per
        // hour with 2.3 hours left shows 23.
        openLabel.text =
            Mathf.RoundToInt(prices.OpenChestPricePerHour*ChestIncubatorWidget.GetHoursForReady(chest, data))
                .ToString();

        // Both speed-up labels show the same minute reduction, followed by the localized minute
        // suffix.
        fasterVideoLabelTime.text = fasterLabelTime.text =
            prices.FasterMinutesReduce + LocalizationManager.GetLocalizedString("ID_Text_M");

        UpdateView();
    }

    private void RestoreBlur(ViewController vc)
    {
        // The handler removes itself first, so the blur is restored once for each subscription.
        OnWindowClosed -= RestoreBlur;
        BlurController.ShowBlur();
    }

    public void OnFasterButtonClick()
    {
        // When the gold check fails, the method stops before anything is charged or logged.
        if (
            !PlayerController.Instance.PlayerInfo.IsEnoughtGoldFor(prices.FasterChestPrice, "OpenChestFaster"))
        {
            return;
        }

        CustomEventParams eventParams = new CustomEventParams();
        eventParams.AddParam("Name", chest.QualityType.ToString());
        // Progress is hours left divided by the chest's total hours, e.g. 3 of 12 hours gives
        // 0.25; the slot is reported one-based.
        eventParams.AddParam("Progress", (double)(ChestIncubatorWidget.GetHoursForReady(chest, data) / chest.Hours));
        eventParams.AddParam("Slot", slotNumber + 1);
        eventParams.AddParam("Coins", PlayerController.Instance.PlayerInfo.Gold);
        eventParams.AddParam("Platinum", PlayerController.Instance.PlayerInfo.Crystals);

        Analytics.CustomEvent("Chests_SpeedUp_Coins", eventParams);

        // This count drives the switch to the ad button in UpdateView, and AdsEnd resets it.
        PlayerController.Instance.PlayerInfo.NumFasterClicks++;

        PlayerController.Instance.PlayerInfo.Gold -= prices.FasterChestPrice;

        // Moving LastTime back by the reduction shortens the time left by that many minutes.
        data.LastTime -= TimeSpan.FromMinutes(prices.FasterMinutesReduce);

        UpdateView();
    }

    public void OnFasterAdsButtonClick()
    {
        if (InstancesManager.AdsManager.IsVideoAdsAvailable)
        {
            // AdsEnd is subscribed before the ad is shown so that the ad's end is caught; AdsEnd
            // unsubscribes itself.
            AdsManager.OnInterstitialAdEnded += AdsEnd;
            InstancesManager.AdsManager.ShowAvailableVideoAd();
            CustomEventParams eventParams = new CustomEventParams();
            eventParams.AddParam("Name", chest.QualityType.ToString());
            eventParams.AddParam("Progress", (double)(ChestIncubatorWidget.GetHoursForReady(chest, data) / chest.Hours));
            eventParams.AddParam("Slot", slotNumber + 1);
            eventParams.AddParam("Coins", PlayerController.Instance.PlayerInfo.Gold);
            eventParams.AddParam("Platinum", PlayerController.Instance.PlayerInfo.Crystals);
            Analytics.CustomEvent("Chests_SpeedUp_Ads", eventParams);
        }
    }

    private void AdsEnd(bool res)
    {
        AdsManager.OnInterstitialAdEnded -= AdsEnd;
        // A false result gives no reward, and the handler has already been removed either way.
        if (!res)
        {
            return;
        }

        // A watched ad resets the paid-click count, so the gold button comes back until the count
        // reaches maxFasterClicksWithoutAds again.
        PlayerController.Instance.PlayerInfo.NumFasterClicks = 0;
        data.LastTime -= TimeSpan.FromMinutes(prices.FasterMinutesReduce);

        UpdateView();
    }

    public void OnOpenClick()
    {
        // With time left, the player pays the rounded crystal price before opening; a chest that
        // is ready opens for free and logs a finish event instead.
        float time = ChestIncubatorWidget.GetHoursForReady(chest, data);

        if (time > 0)
        {
            int price = Mathf.RoundToInt(prices.OpenChestPricePerHour * time);

            if (!PlayerController.Instance.PlayerInfo.IsEnoughtCrystalsFor(price, "OpenChest"))
            {
                return;
            }
            PlayerController.Instance.PlayerInfo.Crystals -= price;
            
            CustomEventParams eventParams = new CustomEventParams();
            eventParams.AddParam("Name", chest.QualityType.ToString());
            eventParams.AddParam("Progress", (double)(ChestIncubatorWidget.GetHoursForReady(chest, data) / chest.Hours));
            eventParams.AddParam("Slot", slotNumber + 1);
            eventParams.AddParam("Coins", PlayerController.Instance.PlayerInfo.Gold);
            eventParams.AddParam("Platinum", PlayerController.Instance.PlayerInfo.Crystals);

            Analytics.CustomEvent("Chests_SpeedUp_Platinum", eventParams);
        }
        else
        {
            CustomEventParams eventParams = new CustomEventParams();
            eventParams.AddParam("Name", chest.QualityType.ToString());
            eventParams.AddParam("Slot", slotNumber + 1);
            
            Analytics.CustomEvent("Chests_Finish", eventParams);
        }

        // The open-chest window gets the slot, this popup's position, the current skeleton data
        // and the quality; closing it also closes this popup.
        var window = 
            InstancesManager.WindowsManager.CreateWindow(new OpenChestStarter(slotNumber, Position, chestAnimation.skeletonDataAsset, chest.QualityType), null).View;

        window.OnWindowClosed += (ViewController) => Close();

        window.Show();
    }

    /// <summary>
    /// Switches between the ready state and the waiting state; it is called from Init, after each
    /// speed-up, and by UpdateTimer once the time runs out.
    /// </summary>
    public void UpdateView()
    {
        float time = ChestIncubatorWidget.GetHoursForReady(chest, data);

        if (time <= 0)
        {
            readyButton.SetActive(true);
            fasterButton.SetActive(false);
            clockObject.SetActive(false);
            openButton.SetActive(false);
            readyLabel.gameObject.SetActive(true);
            fasterAdsButton.SetActive(false);

            chestAnimation.Skeleton.SetToSetupPose();
            chestAnimation.AnimationState.SetAnimation(0, "ready", true);

            // A ready chest needs no countdown, so the timer is dropped from the update event.
            InstancesManager.OnUpdate -= UpdateTimer;
        }
        else
        {
            readyButton.SetActive(false);
            // The ad button replaces the gold button only when the click limit is reached and an
            // ad can play; otherwise the gold button stays.
            if (PlayerController.Instance.PlayerInfo.NumFasterClicks >= maxFasterClicksWithoutAds && InstancesManager.AdsManager.IsVideoAdsAvailable)
            {
                fasterButton.SetActive(false);
                fasterAdsButton.SetActive(true);
            }
            else
            {
                fasterButton.SetActive(true);
                fasterAdsButton.SetActive(false);
            }

            openButton.SetActive(true);
            readyLabel.gameObject.SetActive(false);
            clockObject.SetActive(true);
            UpdateTimer();

            // Removing the handler before adding it keeps a single subscription however often
            // UpdateView runs.
            InstancesManager.OnUpdate -= UpdateTimer;
            InstancesManager.OnUpdate += UpdateTimer;
        }
    }

    private void UpdateTimer()
    {
        float time = ChestIncubatorWidget.GetHoursForReady(chest, data);

        // When time runs out, the timer hands over to UpdateView, which unsubscribes it.
        if (time <= 0)
        {
            UpdateView();
        }
        else
        {
            timeLabel.text = ChestIncubatorWidget.GetTimeString(time);
            // The open price follows the time left, as OnOpenClick charges it.
            openLabel.text = Mathf.RoundToInt(prices.OpenChestPricePerHour*time).ToString();
        }

        // The clock row is laid out again after the labels' text may have changed.
        clockTable.Reposition();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // This stops the timer from firing after the view is destroyed.
        InstancesManager.OnUpdate -= UpdateTimer;
        // Nor at the end of an ad it started.
        AdsManager.OnInterstitialAdEnded -= AdsEnd;
    }

    protected override void DeInit(bool fromDestroy)
    {
        base.DeInit(fromDestroy);

        // The timer is also dropped on DeInit, not only on destroy.
        InstancesManager.OnUpdate -= UpdateTimer;

        currenciesInfoWidget.DeInit(fromDestroy);
    }
}
