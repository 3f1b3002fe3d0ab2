/*
 * Opens a window where the player picks modifications for one skin. The starter hands the chosen
 * SkinModel to the view through SetupModels, so currentModel must be set before the view's Init
 * reads it. Init sets up the currency widget, the modifications panel and the localized
 * description, and subscribes to skin changes. The skin animation is built only once the window's
 * actual size is known. DeInit removes the skin-change subscription that Init added.
 */
using System;
using UnityEngine;

public class ChooseSkinModificationsStarter : IWindowStarter
{
    private SkinModel currentModel;

    public ChooseSkinModificationsStarter(SkinModel currentModel)
    {
        this.currentModel = currentModel;
    }

    public string GetGroup()
    {
        return "Shop";
    }

    public string GetName()
    {
        return "ChooseSkinModificationsWindow";
    }

    /// <summary>
    /// The cast assumes the view is a ChooseSkinModificationsView; this runs before Init, which
    /// reads currentModel.
    /// </summary>
    public void SetupModels(ViewController viewController)
    {
        (viewController as ChooseSkinModificationsView).currentModel = currentModel;
    }
}

public class ChooseSkinModificationsView : ViewController, ICoverScreenWindow
{

    public CurrenciesInfoWidget currenciesInfoWidget;

    /// <summary>
    /// The model is assigned at runtime by the starter, so Unity does not serialize it.
    /// </summary>
    [NonSerialized]
    public SkinModel currentModel;
    public UISpineWidget skinImage;
    public UILabel skinDescription;
    public SkinModificationsPanel modificationsPanel;

    public override void Init()
    {
        base.Init();

        currenciesInfoWidget.Init(this);
        modificationsPanel.Init(this, currentModel);

        skinDescription.text = LocalizationManager.GetLocalizedString(currentModel.GetDefaultLocalizationID());
        OnActualSizeInit += ChooseSkinModificationsView_OnActualSizeInit;

        PlayerController.Instance.PlayerInfo.OnSkinChanged += PlayerInfo_OnSkinChanged;
    }

    private void ChooseSkinModificationsView_OnActualSizeInit(ViewController wnd)
    {
        // The handler removes itself so the image setup runs once, on the first size notification
        // only.
        OnActualSizeInit -= ChooseSkinModificationsView_OnActualSizeInit;
        modificationsPanel.OnActualSizeInit();
        // InitSkinImage must run first because UpdateSkinImage works on the skeleton that
        // Initialize creates.
        InitSkinImage();
        UpdateSkinImage();
    }

    private void InitSkinImage()
    {
        skinImage.skeletonDataAsset = ElementsFactory.Instance.GetHeroSkeletonAnimationDataAsset(currentModel.HeroPrefab);
        skinImage.Initialize(true);
        skinImage.ReInit();
        skinImage.Skeleton.SetToSetupPose();
        skinImage.AnimationState.SetAnimation(0, "animation", true);
    }

    private void PlayerInfo_OnSkinChanged()
    {
        UpdateSkinImage();
    }

    public void UpdateSkinImage()
    {
        // Resets to the setup pose before applying modifications, so they are laid over the
        // default pose rather than over the previous state.
        skinImage.Skeleton.SetToSetupPose();
        HeroSkinerModification.SetModifications(skinImage, currentModel);
    }

    protected override void DeInit(bool fromDestroy)
    {
        base.DeInit(fromDestroy);
        // Removes the subscription made in Init, so a closed window no longer redraws on skin
        // changes.
        PlayerController.Instance.PlayerInfo.OnSkinChanged -= PlayerInfo_OnSkinChanged;
        currenciesInfoWidget.DeInit(fromDestroy);
    }
}
