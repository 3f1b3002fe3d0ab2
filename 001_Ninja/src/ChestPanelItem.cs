/*
 * A scroll-shop panel item that shows either an incubator item with its inventory count or a chest
 * with a Spine animation chosen by quality. Init reads the chest animation assets from the owning
 * ChestsPanel. The focus flag is only stored and reported back to the panel. The information
 * button starts hidden and the panel turns it on; its click averages the chest's prize quality
 * odds and opens a probabilities window with them.
 */
using System;

public class ChestPanelItem : MonoBehaviourEx, IScrollShopPanelItem<ItemModel>
{
    public UILabel IncubatorCountLabel;
    public UnityEngine.GameObject InformationButton;
    private bool focused = false;
    private ChestSettingsModel chest;

    //==============METHODS_SECTION==============
    public UnityEngine.GameObject GetScaleObject()
    {
        return gameObject;
    }

    public void Init(ScrollShopPanel<ItemModel> panel, ItemModel itemModel)
    {
        // Only the chest branch reads from this cast; any other panel type gives null here.
        ChestsPanel chestPanel = panel as ChestsPanel;

        InformationButton.SetActive(false);

        if (itemModel.Type.Equals(ItemModel.ItemType.ChestIncubator))
        {
            IncubatorCountLabel.text = PlayerController.Instance.Inventory.GetIncubatorItemByModel(itemModel).Count.ToString();
        }
        else
        {
            // Kept for OnInformationButtonClick; it stays null for incubator items and for models
            // that are not a ChestSettingsModel.
            chest = itemModel as ChestSettingsModel;
            UISpineWidget spineWidget = GetComponent<UISpineWidget>();
            InitSpineWidget(spineWidget, itemModel, chestPanel.simpleChestDataAsset, chestPanel.rareChestDataAsset, chestPanel.legendaryChestDataAsset);
        }
    }

    public void SetFocused()
    {
        focused = true;
    }

    public void SetUnfocused()
    {
        focused = false;
    }

    public bool IsFocused()
    {
        return focused;
    }

    /// <summary>
    /// Static so ChestPopupView can reuse it. It returns without touching the widget for any type
    /// other than Chest, and throws for a quality other than Normal, Rare or Legendary.
    /// </summary>
    public static void InitSpineWidget(UISpineWidget spineWidget, ItemModel itemModel, Spine.Unity.SkeletonDataAsset simpleChestDataAsset, Spine.Unity.SkeletonDataAsset rareChestDataAsset, Spine.Unity.SkeletonDataAsset legendaryChestDataAsset)
    {
        if (!itemModel.Type.Equals(ItemModel.ItemType.Chest))
        {
            return;
        }
    
        switch (itemModel.QualityType)
        {
            case ItemQualityTypes.Normal:
                spineWidget.skeletonDataAsset = simpleChestDataAsset;
                break;
            case ItemQualityTypes.Rare:
                spineWidget.skeletonDataAsset = rareChestDataAsset;
                break;
            case ItemQualityTypes.Legendary:
                spineWidget.skeletonDataAsset = legendaryChestDataAsset;
                break;
            default:
                throw new ArgumentOutOfRangeException("itemModel", itemModel, null);
        }

        // After the skeleton data is swapped, the widget is re-initialised and reset to its setup
        // pose, then the looping "passive" animation starts on track 0.
        spineWidget.Initialize(true);
        spineWidget.ReInit();
        spineWidget.Skeleton.SetToSetupPose();
        spineWidget.AnimationState.SetAnimation(0, "passive", true);
    }

    public void OnInformationButtonClick()
    {
        var prizes = chest.Prizes;

        // Every quality starts at zero so the loop below can add to existing keys.
        var systemProb = new System.Collections.Generic.Dictionary<ItemQualityTypes, float>()
        {
            { ItemQualityTypes.Normal, 0 },
            { ItemQualityTypes.Rare, 0 },
            { ItemQualityTypes.Legendary, 0 }
        };

        // Sums each prize's odds per quality, and the lines after divide by the prize count to get
        // a plain mean; e.g. two prizes with Rare 0.2 and 0.4 give Rare 0.3.
        for (int i = 0; i < prizes.Count; i++)
        {
            systemProb[ItemQualityTypes.Normal] = systemProb[ItemQualityTypes.Normal] + prizes[i].QualityPossibilities[ItemQualityTypes.Normal];
            systemProb[ItemQualityTypes.Rare] = systemProb[ItemQualityTypes.Rare] + prizes[i].QualityPossibilities[ItemQualityTypes.Rare];
            systemProb[ItemQualityTypes.Legendary] = systemProb[ItemQualityTypes.Legendary] + prizes[i].QualityPossibilities[ItemQualityTypes.Legendary];
        }

        systemProb[ItemQualityTypes.Normal] = systemProb[ItemQualityTypes.Normal] / prizes.Count;
        systemProb[ItemQualityTypes.Rare] = systemProb[ItemQualityTypes.Rare] / prizes.Count;
        systemProb[ItemQualityTypes.Legendary] = systemProb[ItemQualityTypes.Legendary] / prizes.Count;

        // The averaged odds go to the probabilities window, which is created and shown at once.
        InstancesManager.WindowsManager.CreateWindow(new ProbabilitiesWindowStarter(systemProb)).View.Show();
    }

    public void ShowInformationButton(bool show)
    {
        InformationButton.SetActive(show);
    }
}
