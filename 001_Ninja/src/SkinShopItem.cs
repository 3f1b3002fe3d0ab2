/*
 * Draws one skin entry in the skin carousel. It plays the skin's Spine animation, shows locked
 * skins as a dark silhouette with a lock, and shows a badge counting unused modifications. Init
 * also runs again when an inventory item is added, so it removes each handler before adding it to
 * keep a single subscription, and OnDestroy removes both. The owning panel sets and reads the
 * focus flag.
 */
using System;
using UnityEngine;

public class SkinShopItem : MonoBehaviourEx, IScrollShopPanelItem<SkinModel>
{
    public UISpineWidget spineWidget;
    public GameObject newCount;
    public UILabel newCountLabel;
    public GameObject lockedGameobject;
    public UIEventTrigger EventTrigger;

    SkinShopPanel panel;
    SkinModel item;
    bool focused = false;

    public GameObject GetScaleObject()
    {
        return spineWidget.gameObject;
    }

    public void Init(ScrollShopPanel<SkinModel> panel, SkinModel item)
    {
        this.panel = panel as SkinShopPanel;
        this.item = item;

        spineWidget.skeletonDataAsset = ElementsFactory.Instance.GetHeroSkeletonAnimationDataAsset(item.HeroPrefab);

        var locked = IsSkinLocked(item);
        if (locked)
        {
            Color silhouetteColor;
            // Locked skins are drawn as a solid dark tint parsed from the hex colour.
            ColorUtility.TryParseHtmlString("#101622FF", out silhouetteColor);

            spineWidget.color = silhouetteColor;
        }
        else
        {
            spineWidget.color = Color.white;
        }


        spineWidget.Initialize(true);
        spineWidget.AnimationState.SetAnimation(0, "animation", true);
        spineWidget.Skeleton.SetToSetupPose();

        // Removing the handler before adding it keeps exactly one subscription across repeated
        // Init calls.
        PlayerController.Instance.PlayerInfo.OnSkinChanged -= PlayerInfo_OnSkinChanged;
        PlayerController.Instance.PlayerInfo.OnSkinChanged += PlayerInfo_OnSkinChanged;

        UpdateView();
        PlayerController.Instance.Inventory.OnInventoryItemAdded -= OnInventoryItemAdded;
        PlayerController.Instance.Inventory.OnInventoryItemAdded += OnInventoryItemAdded;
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

    private void PlayerInfo_OnSkinChanged()
    {
        UpdateView();
    }

    private void UpdateView()
    {
        HeroSkinerModification.SetModifications(spineWidget, item);
        UpdateNewCount(item);
        lockedGameobject.SetActive(IsSkinLocked(item));
    }

    public static bool IsSkinLocked(SkinModel skin)
    {
        // A skin counts as locked only when it is not opened and its quality is not Paid, so paid
        // skins never show as locked.
        return !PlayerController.Instance.Inventory.IsSkinOpened(skin.Name) && !(skin.QualityType == ItemQualityTypes.Paid);
    }

    private void UpdateNewCount(SkinModel skinModel)
    {
        // The badge counts owned modifications minus those in the used history. For example, 5
        // owned and 3 used gives "2", while a result of 0 or less hides the badge.
        int newCountInt = PlayerController.Instance.Inventory.GetSkinModifications(skinModel.GetFullPath()).Count - skinModel.GetData().UsedSkinModificationsHistory.Count;
        newCount.SetActive(newCountInt > 0);

        if (IsSkinLocked(skinModel))
        {
            // A locked skin shows "?" instead of the count.
            newCountLabel.text = "?";
        }
        else
        {
            newCountLabel.text = newCountInt.ToString();
        }
    }

    public void OnBuyClick()
    {
        var identity = InstancesManager.ProductsManager.GetProduct(item.Name);
        if (identity != null)
        {
            InstancesManager.WindowsManager.CreateWindow(new ShopWindowStarter(identity.ID, ShopPanel.CloseCondition.ExactItemBought)).View.Show();
        }
    }

    private void OnInventoryItemAdded(ItemModel item)
    {
        // The parameter hides the field, so this compares the added item's own PurchaseSKU with
        // its own Name. Only when they match does the entry re-initialise with its stored skin.
        if (!item.PurchaseSKU.Equals(item.Name))
            return;

        Init(panel, this.item);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        PlayerController.Instance.PlayerInfo.OnSkinChanged -= PlayerInfo_OnSkinChanged;
        PlayerController.Instance.Inventory.OnInventoryItemAdded -= OnInventoryItemAdded;
    }
}
