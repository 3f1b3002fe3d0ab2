/*
 * A window for filling an incubator slot. It sets up a ChestsPanel with the slot index and list
 * flags from its starter, and its buttons act on the panel's current item. OK moves an owned chest
 * into the slot. One and All hand the slot to IncreaseIncubatorSlotCount, and All also passes the
 * any-slot incubator count. Buy purchases a shop chest and, for chests, moves it straight into the
 * slot. Blur and the currency widget are handled the same way as in the chest popup.
 */
using System;
using UnityEngine;

public class ChooseChestToSlotView : ViewController
{
    public UILabel TitleLabel;

    public CurrenciesInfoWidget currenciesInfoWidget;
    
    public GameObject chestsPanelRoot;
    public ChestsPanel chestsPanel;
    public GameObject noChestsRoot;

    /// <summary>
    /// Filled by ChooseChestToSlotStarter and read by Init; NonSerialized keeps these fields out of
    /// Unity serialization.
    /// </summary>
    [NonSerialized]
    public int SlotIndex;

    [NonSerialized]
    public ChestsPanel.ShowItems ShowItems;

    //==============METHODS_SECTION==============

    public override void Init()
    {
        base.Init();

        currenciesInfoWidget.Init(this);

        if (BlurController.IsEnabled)
        {
            BlurController.HideBlur();
            OnWindowClosed += RestoreBlur;
        }

        UpdatePanels();

        // The panel's size-ready step runs once, when this window reports its actual size, and
        // then the handler removes itself.
        OnActualSizeInit+=ChooseChestToSlotView_OnActualSizeInit;
    }

    private void RestoreBlur(ViewController vc)
    {
        OnWindowClosed -= RestoreBlur;
        BlurController.ShowBlur();
    }

    private void ChooseChestToSlotView_OnActualSizeInit(ViewController wnd)
    {
        OnActualSizeInit -= ChooseChestToSlotView_OnActualSizeInit;

        chestsPanel.OnActualSizeInit();
    }

    void UpdatePanels()
    {
        var inventoryItem = PlayerController.Instance.Inventory.ChestIncubators.Find(e => e.Model.Name.Equals("SlotAny"));
        int countAny = inventoryItem != null ? inventoryItem.Count : 0;

        int countChests = PlayerController.Instance.Inventory.Chests.Count;

        // Slot 0 always gets the plain title, and other slots with no incubator count get the
        // incubator title; both show the slot one-based.
        if (SlotIndex > 0 && PlayerController.Instance.Inventory.GetIncubatorCountBySlot(SlotIndex) <= 0)
        {
            TitleLabel.text = string.Format(LocalizationManager.GetLocalizedString("ID_Text_ChooseChest_Title_Incubator"), SlotIndex + 1);
        }
        else
        {
            TitleLabel.text = string.Format(LocalizationManager.GetLocalizedString("ID_Text_ChooseChest_Title"), SlotIndex + 1);
        }
        
        noChestsRoot.SetActive(false);
        chestsPanelRoot.SetActive(true);

        chestsPanel.Init(this, SlotIndex, ShowItems);
    }

    public void OnOKClick()
    {
        var inventoryItem = PlayerController.Instance.Inventory.ChestIncubators.Find(e => e.Model.Name.Equals("SlotAny"));
        // When an any-slot incubator item exists and the slot is above 0, one entry is taken to
        // sit ahead of the chests and is subtracted; e.g. panel index 2 becomes chest index 1.
        int chestIndex = chestsPanel.CurrentModelIndex - (inventoryItem != null && SlotIndex > 0 ? 1 : 0);
       
        // Read before the move so that the event names the chest that was placed.
        string chestType = PlayerController.Instance.Inventory.Chests[chestIndex].Model.QualityType.ToString();
      
        PlayerController.Instance.MoveChestIntoIncubator(chestIndex, SlotIndex);

        DevToDev.CustomEventParams eventParams = new DevToDev.CustomEventParams();
        eventParams.AddParam("Name", chestType);
        eventParams.AddParam("Slot", SlotIndex + 1);
        // Slot 0 reports 0 slots left; other slots report the incubator count after the move.
        eventParams.AddParam("SlotsLeft", SlotIndex == 0 ? 0 : PlayerController.Instance.Inventory.GetIncubatorCountBySlot(SlotIndex));

        DevToDev.Analytics.CustomEvent("Chests_Start", eventParams);

        Close();
    }

    public void OnOneClick()
    {
        PlayerController.Instance.IncreaseIncubatorSlotCount(SlotIndex);

        Close();
    }

    public void OnAllClick()
    {
        // Passes the full count of the any-slot incubator item, so that item has to be in the
        // inventory here.
        PlayerController.Instance.IncreaseIncubatorSlotCount(SlotIndex, PlayerController.Instance.Inventory.ChestIncubators.Find(e => e.Model.Name.Equals("SlotAny")).Count);

        Close();
    }

    public void OnBuyChestClick()
    {
        // Both the shop entry and the store product are looked up by the current model's purchase
        // SKU.
        ProductShopModel.Item productShop = PlayerController.Instance.ProductsShop.GetProduct(chestsPanel.CurrentModel.PurchaseSKU);
        ProductsManager.ProductIdentity product = InstancesManager.ProductsManager.GetProduct(chestsPanel.CurrentModel.PurchaseSKU);
        if (product != null)
        {
            // A product with store info goes to the store purchase flow; the in-game currency
            // payment below is tried either way.
            if (product.info != null)
            {
                InstancesManager.ProductsManager.Buy(product);
            }
            // Only a successful in-game payment logs the event, applies the item and closes the
            // window.
            if (PlayerController.Instance.PlayerInfo.PayIngameCurrencyForItem(productShop))
            {
                DevToDev.CustomEventParams eventParams = new DevToDev.CustomEventParams();
                eventParams.AddParam("Name", chestsPanel.CurrentModel.Name);

                DevToDev.Analytics.CustomEvent("Chests_Buy", eventParams);

                PlayerController.Instance.ApplyShopItem(productShop);
                // A bought chest is then moved into this slot through
                // MoveLastBoughtChestIntoIncubator.
                if (productShop.AssignedItemModel.Model.Type == ItemModel.ItemType.Chest)
                {
                    PlayerController.Instance.MoveLastBoughtChestIntoIncubator(SlotIndex);
                }

                Close();
            }
        }
    }

    protected override void DeInit(bool fromDestroy)
    {
        base.DeInit(fromDestroy);

        currenciesInfoWidget.DeInit(fromDestroy);
    }
}
