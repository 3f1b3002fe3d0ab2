/*
 * Shows the player's current skin as an animated Spine figure on a menu button, with a badge
 * counting skin modifications not yet used. Init activates the object, subscribes to the
 * skin-change and inventory-added events and renders the skin once. DeInit removes the same
 * handlers and hides the object, so the two calls must be paired.
 */
using Engine.Source.Components.Gui;
using UnityEngine;

public class ChooseSkinButton : MonoBehaviourEx
{
    public UISpineWidget skeletonWidget;
    public GameObject newCount;
    public UILabel newCountLabel;

    public UIEventTrigger EventTrigger;

    public void Init()
    {
        gameObject.SetActive(true);

        PlayerController.Instance.PlayerInfo.OnSkinChanged += PlayerInfo_OnSkinChanged;
        PlayerController.Instance.Inventory.OnInventoryItemAdded += Inventory_OnInventoryItemAdded;
        // Called directly so the button shows the current skin without waiting for the first
        // change event.
        PlayerInfo_OnSkinChanged();
    }

    private void Inventory_OnInventoryItemAdded(ItemModel item)
    {
        var currentSkinModel = PlayerController.Instance.GetCurrentSkinModel();
        if (newCount != null)
        {
            UpdateNewCount(currentSkinModel);
        }
    }

    private void PlayerInfo_OnSkinChanged()
    {
        SkinModel currentSkinModel = PlayerController.Instance.GetCurrentSkinModel();
        skeletonWidget.skeletonDataAsset = ElementsFactory.Instance.GetHeroSkeletonAnimationDataAsset(currentSkinModel.HeroPrefab);
        skeletonWidget.Initialize();

        skeletonWidget.ReInit();
        skeletonWidget.Skeleton.SetToSetupPose();

        HeroSkinerModification.SetModifications(skeletonWidget, currentSkinModel);

        if (newCount != null)
        {
            UpdateNewCount(currentSkinModel);
        }
    }

    private void UpdateNewCount(SkinModel skinModel)
    {
        var data = skinModel.GetData();
        var inventoryItems = PlayerController.Instance.Inventory.GetSkinModifications(skinModel.GetFullPath());
        // Owned modifications minus used ones. For example, 5 in the inventory and 3 in the used
        // history gives 2 and shows the badge; 0 or less hides it.
        int count = inventoryItems.Count - data.UsedSkinModificationsHistory.Count;

        newCountLabel.text = count.ToString();
        newCount.SetActive(count > 0);
    }

    public void DeInit()
    {
        PlayerController.Instance.PlayerInfo.OnSkinChanged -= PlayerInfo_OnSkinChanged;
        PlayerController.Instance.Inventory.OnInventoryItemAdded -= Inventory_OnInventoryItemAdded;
        gameObject.SetActive(false);
    }
}
