/*
 * Runs the scrollable carousel of all skins on top of ScrollShopPanel. Init caches the inventory
 * and the skin equipped when the panel opened. OnActualSizeInit scrolls to that skin and sets item
 * scales. Each centred skin passes through InitCurrentItem, which refreshes SkinInfo and equips
 * the skin if it is opened. The bonus add, remove and swap methods, called by the bonus slots,
 * write into the current skin's SkinData. Clicking the centred unlocked skin, when it has
 * modifications, hides this panel and opens the modifications window until that window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkinShopPanel : ScrollShopPanel<SkinModel>
{
    public UILabel currentItemPos;

    protected InventoryModel inventory;

    string startSkin;

    public SkinInfo skinInfo;

    private bool firstCentered = true;

    public override void Init(ViewController wnd)
    {
        inventory = PlayerController.Instance.Inventory;

        base.Init(wnd);

        // Captured once because InitCurrentItem overwrites CurrentSkinID while the player scrolls.
        startSkin = PlayerController.Instance.PlayerInfo.CurrentSkinID;
    }

    public override void OnActualSizeInit()
    {
        // Zeroes the scroll position and clip offset so the move below is measured from the first
        // item.
        itemsScroll.transform.localPosition = itemsScroll.transform.localPosition.X(0);
        itemsScroll.GetComponent<UIPanel>().clipOffset = Vector2.zero;
        ScrollSubscribe();

        // If the start skin is not found, the first item stays focused and no scroll happens.
        int focusOnStart = 0;

        for (int i = 0; i < models.Count; i++)
        {
            string presentation = GetModelPresentation(models[i], i);
            if (presentation == startSkin)
            {
                // For a skin at index 3 with cellWidth 200, the content moves by -600.
                itemsScroll.MoveRelative(new Vector3(-i * scrollGrid.cellWidth, 0, 0));
                OnScrollPositionChanged();
                focusOnStart = i;
                break;
            }
        }
        SwipeWithSounds = true;
        UpdateScalesOnOpen(focusOnStart);
    }

    private void UpdateScalesOnOpen(int focusIndex)
    {
        List<Transform> childList = scrollGrid.GetChildList();

        for (int i = 0, length = childList.Count; i < length; i++)
        {
            var child = childList[i];
            if (!child.gameObject.activeInHierarchy)
                continue;

            SkinShopItem skinItem = child.gameObject.GetComponent<SkinShopItem>();

            // Cancels any running scale tween before setting the final values directly. The
            // focused item gets maxScale and is raised by yFocusPos.
            LeanTween.cancel(skinItem.GetScaleObject());
            skinItem.spineWidget.gameObject.SetActive(true);
            if (focusIndex == i)
            {
                skinItem.GetScaleObject().transform.localScale = Vector3.one * maxScale;
                skinItem.GetScaleObject().transform.localPosition = skinItem.GetScaleObject().transform.localPosition.Y(startYPos + yFocusPos);
                skinItem.SetFocused();
            }
            else
            {
                skinItem.GetScaleObject().transform.localScale = Vector3.one * baseScale;
                skinItem.GetScaleObject().transform.localPosition = skinItem.GetScaleObject().transform.localPosition.Y(startYPos);
                skinItem.SetUnfocused();
            }
        }
    }

    protected override void UpdateView()
    {
        base.UpdateView();
        models = CurrentGameState.Instance.GetAllModelsInGroup<SkinModel>(SkinModel.Path);
        UpdateItemsImages(PlayerController.Instance.PlayerInfo.CurrentSkinID);

        OnItemCentered += SkinShopPanel_OnItemCentered;
    }

    private void SkinShopPanel_OnItemCentered()
    {
        // The first centering after opening plays no sound.
        if (firstCentered)
        {
            firstCentered = false;
            return;
        }

        if (currentModelIndex != -1 && currentModel != null)
        {
            var sound = InstancesManager.AudioManager.PlaySoundInGroup("Sounds", currentModel.GetSkinSound());
            // The sound still plays; this only logs a warning when the skin's sound is not marked
            // as a singleton.
            if (sound != null && sound.IsAlive && !sound.Reference.Sound.singleton)
            {
                Debug.LogWarningFormat("Sound <{0}> for skin <{1}> should be singleton", currentModel.GetSkinSound(), currentModel.Name);
            }
        }
    }

    protected override void InitItem(SkinModel item, GameObject go)
    {

    }

    protected override string GetModelPresentation(SkinModel item, int index)
    {
        return item.Name;
    }

    /// <summary>
    /// SkinInfo is refreshed for locked skins as well; only equipping depends on the skin being
    /// opened.
    /// </summary>
    protected override void InitCurrentItem(bool withFullInit)
    {
        if (CurrentModelIndex == -1 || currentModel == null)
            return;

        // Only an opened skin becomes the current skin.
        bool opened = PlayerController.Instance.Inventory.IsSkinOpened(currentModel.Name);

        skinInfo.InitCurrentModel(currentModel);

        if (opened)
        {
            PlayerController.Instance.PlayerInfo.CurrentSkinID = currentModel.Name;
        }
    }

    public bool AddBonus(BonusInventoryItem bonus, int slotIndex)
    {
        if (CurrentModelIndex == -1 || currentModel == null)
            return false;

        SkinData data = currentModel.GetData();

        // Slot indices at or beyond the bonus count are rejected. For example, with 3 bonuses,
        // index 3 returns false without a change.
        if (data.Bonuses.Count <= slotIndex)
            return false;

        data.AddBonus(bonus, slotIndex);

        skinInfo.UpdateBonuses();

        return true;
    }

    public void RemoveBonus(int slotIndex)
    {
        if (CurrentModelIndex == -1 || currentModel == null)
            return;

        SkinData data = currentModel.GetData();

        if (data.Bonuses.Count <= slotIndex)
            return;

        data.RemoveBonus(slotIndex);
        skinInfo.UpdateBonuses();
    }

    /// <summary>
    /// Unlike AddBonus and RemoveBonus, this does not check the current model or refresh skinInfo.
    /// </summary>
    public void SwapBonuses(int slotIndex1, int slotIndex2)
    {
        SkinData skinData = currentModel.GetData();
        skinData.SwapBonuses(slotIndex1, slotIndex2);
    }



    private void UpdateCommonInfo()
    {
        // Shows owned skins over all skins, for example "4 / 12".
        currentItemPos.text = inventory.Skins.Count + " / " + models.Count;
    }

    public void OnPlayClick()
    {
        // Sets the hook so the main menu starts a game once the closing window chain finishes.
        MainMenuView.StartGameAfterWndCloseHook = true;
        wnd.CloseAllChain();
    }

    public void OnNewSkinOpened()
    {
        // Redraws the images, then the current skin's info, then the counter, then the
        // scroll-dependent state.
        UpdateItemsImages(models[currentModelIndex].Name);
        InitCurrentItem(true);
        UpdateCommonInfo();
        OnScrollPositionChanged();
    }

    public void OnBuyClicked()
    {
        var ident = InstancesManager.ProductsManager.GetProduct(currentModel.PurchaseSKU);
        if (ident != null)
        {
            InstancesManager.ProductsManager.Buy(ident);
        }
    }

    public void OnShareButtonClick()
    {
        MainMenuView mainMenu = wnd.Parent as MainMenuView;

        // The main menu may be the direct parent or the grandparent of this window.
        if (mainMenu == null) mainMenu = wnd.Parent.Parent as MainMenuView;

        mainMenu.ShareNewSkin(currentModel);
    }

    public void OnSkinClicked(GameObject item)
    {
        // Proceeds only if the clicked object's name matches the centred skin, that skin is not
        // locked, and at least one modification model's SkinID equals the skin's full path.
        if (currentModel != null && item != null && currentModel.Name == item.name && !SkinShopItem.IsSkinLocked(CurrentModel) && CurrentGameState.Instance.GetAllModelsInGroup<SkinModificationModel>(SkinModificationModel.Path).FindAll(e => e.SkinID == currentModel.GetFullPath()).Count > 0)
        {
            // The panel stays hidden while the modifications window is open and is shown again by
            // the close handler below.
            this.gameObject.SetActive(false);
            DevToDev.CustomEventParams eventParams = new DevToDev.CustomEventParams();
            eventParams.AddParam("Name", "SkinWindow");
            eventParams.AddParam("Action", "SkinClick");
            eventParams.AddParam("Skin", currentModel.Name);
            DevToDev.Analytics.CustomEvent("UI", eventParams);
            var modificationsView = InstancesManager.WindowsManager.CreateWindow(wnd, new ChooseSkinModificationsStarter(currentModel)).View;
            modificationsView.Show();

            modificationsView.OnWindowClosed += (viewController) =>
            {
                this.gameObject.SetActive(true);
            };
        }
    }
}
