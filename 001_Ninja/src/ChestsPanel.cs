/*
 * A scrolling shop panel that lists, according to the ShowItems flags, the player's incubator
 * item, the chests they own and the shop chests they do not yet own, and picks which item to
 * focus. UpdateView rebuilds the model list in that order and remembers the added shop chests in
 * missingShopItems. InitCurrentItem uses that list to offer a buy button with its price for those
 * chests and an OK button for owned ones. Incubator items use their own template and get One and
 * All buttons. An item's presentation is its list index, so focus targets are passed as index
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChestsPanel : ScrollShopPanel<ItemModel>
{
    public UILabel DescriptionLabel;

    public GameObject OkButton;

    public GameObject ItemTemplateIncubator;
    public GameObject OneButton;
    public GameObject AllButton;

    public GameObject BuyChestButton;
    public UILabel BuyChestPriceLabel;
    public UISprite BuyChestPriceIcon;
    public UILabel BuyChestCurrencyLabel;

    public Spine.Unity.SkeletonDataAsset simpleChestDataAsset;
    public Spine.Unity.SkeletonDataAsset rareChestDataAsset;
    public Spine.Unity.SkeletonDataAsset legendaryChestDataAsset;

    /// <summary>
    /// Flags passed in by the choose-chest window: which groups of models to list, and whether to
    /// focus the last one.
    /// </summary>
    public struct ShowItems
    {
        public bool Incubator;
        public bool Chests;
        public bool ChestsToBuy;
        public bool FocusOnLast;

        public ShowItems(bool incubator, bool chests, bool chestsToBuy, bool focusOnLast = false)
        {
            Incubator = incubator;
            Chests = chests;
            ChestsToBuy = chestsToBuy;
            FocusOnLast = focusOnLast;
        }
    }

    private bool showIncubator;
    private bool showChests;
    private bool showChestsToBuy;
    private ShowItems showItems;
    private int slotIndex = -1;

    /// <summary>
    /// Shop chests missing from the player's inventory that UpdateView appended; a new list is made
    /// in Init.
    /// </summary>
    private List<ProductShopModel.Item> missingShopItems;

    //==============METHODS_SECTION==============
    public void Init(ViewController wnd, int slotIndex, ShowItems showItems)
    {
        this.slotIndex = slotIndex;
        this.showItems = showItems;

        // Swipe sounds stay off until OnActualSizeInit's delayed call with a delay of 1 turns them
        // on.
        SwipeWithSounds = false;
        
        // Has to exist before UpdateView and InitCurrentItem run, since both use it.
        missingShopItems = new List<ProductShopModel.Item>();
        
        base.Init(wnd);
        // The template itself stays inactive; list items are built from it.
        itemTemplate.gameObject.SetActive(false);
        BuyChestButton.gameObject.SetActive(false);
    }

    public override void OnActualSizeInit()
    {
        base.OnActualSizeInit();

        LeanTween.delayedCall(() =>
        {
            SwipeWithSounds = true;
        }, 1);
    }

    protected override void UpdateView()
    {
        base.UpdateView();

        // The list is rebuilt on each call: the incubator first, then owned chests, then missing
        // shop chests.
        models = new List<ItemModel>();

        if (showItems.Incubator)
        {
            AddIncubatorModel();
        }

        if (showItems.Chests)
        {
            AddChestsModel();
        }

        // The focus target is an index string that matches GetModelPresentation, and empty means
        // no specific item. Later rules override earlier ones: FocusOnLast wins over the
        // crystal-priced chest, which wins over index 1.
        var focusToItemWithModelPresentation = string.Empty;
        if (showItems.Chests || showItems.ChestsToBuy)
        {
            AddMissingChestsFromShop();
            // Focus goes to index 1, the entry that follows the incubator when one was added.
            if (showItems.Incubator)
            {
                focusToItemWithModelPresentation = 1.ToString();
                specificItemCall = true;
            }
        }
        if (showItems.ChestsToBuy)
        {
            // Finds the first missing shop chest priced in crystals and focuses on its index in
            // the model list.
            var productShopItemModel = missingShopItems.Find(e => e.Type == ProductShopModel.ProductTypes.Crystals);
            for (int i = 0; i < models.Count; i++)
            {
                if (models[i] == productShopItemModel.AssignedItemModel.Model)
                {
                    focusToItemWithModelPresentation = i.ToString();
                    specificItemCall = true;
                    break;
                }
            }
        }

        // e.g. with three models, focus goes to "2".
        if (showItems.FocusOnLast)
        {
            focusToItemWithModelPresentation = (models.Count - 1).ToString();
            specificItemCall = true;
        }

        UpdateItemsImages(focusToItemWithModelPresentation);
    }

    void AddIncubatorModel()
    {
        // Added only when the player holds at least one of the any-slot incubator items.
        var inventoryItem = PlayerController.Instance.Inventory.ChestSlotAny;
        if (inventoryItem != null && inventoryItem.Count > 0)
        {
            models.Add(inventoryItem.Model);
        }
    }

    void AddChestsModel()
    {
        var chestItems = PlayerController.Instance.Inventory.Chests;
        for (int i = 0; i < chestItems.Count; i++)
        {
            models.Add(chestItems[i].Model);
        }
    }

    void AddMissingChestsFromShop()
    {
        // Takes the first shop category whose first item is a chest, and treats all of its items
        // as chest products.
        var chestProductModels =
            PlayerController.Instance.ProductsShop.Categories.Find(
                e => e.Items.Count > 0 && e.Items[0].AssignedItemModel.Model.Type == ItemModel.ItemType.Chest).Items;

        for (int i = 0; i < chestProductModels.Count; i++)
        {
            // Shop chests whose model is already listed are skipped; the rest are appended and
            // recorded as missing.
            if (!models.Contains(chestProductModels[i].AssignedItemModel.Model))
            {
                models.Add(chestProductModels[i].AssignedItemModel.Model);
                missingShopItems.Add(chestProductModels[i]);
            }
        }
    }

    /// <summary>
    /// Chests use the normal template. Anything else is built from the incubator template by
    /// swapping itemTemplate in for the base call and restoring it right after.
    /// </summary>
    protected override GameObject InstantiateItem(ItemModel itemModel, string modelPresentation)
    {
        if (itemModel.Type.Equals(ItemModel.ItemType.Chest))
        {
            return base.InstantiateItem(itemModel, modelPresentation);
        }
        var normalTemplate = itemTemplate;
        itemTemplate = ItemTemplateIncubator;
        var incubatorItem = base.InstantiateItem(itemModel, modelPresentation);
        itemTemplate = normalTemplate;
        return incubatorItem;
    }

    /// <summary>
    /// Using the index means two entries with the same model still get different keys.
    /// </summary>
    protected override string GetModelPresentation(ItemModel itemModel, int index)
    {
        return index.ToString();
    }

    protected override void InitCurrentItem(bool withFullInit)
    {
        // With no current item, the description is hidden and the buttons are left as they are.
        if (currentModelIndex == -1 || currentModel == null)
        {
            DescriptionLabel.gameObject.SetActive(false);
            return;
        }

        // Settings are looked up by the model's name under the chest settings path; a null result
        // leaves the description as it was.
        var chestSettings = CurrentGameState.Instance.GetModel<ChestSettingsModel>(ChestSettingsModel.Path + "." + currentModel.Name);
        if (chestSettings != null)
        {
            // The localized text is filled with the chest's localized name and its hours.
            DescriptionLabel.text = string.Format(LocalizationManager.GetLocalizedString("ID_Text_ChooseChest_ChestDescription"), LocalizationManager.GetLocalizedString(chestSettings.GetDefaultLocalizationID()), chestSettings.Hours);
            DescriptionLabel.gameObject.SetActive(true);
        }

        if (currentModel.Type.Equals(ItemModel.ItemType.ChestIncubator))
        {
            DescriptionLabel.gameObject.SetActive(true);
            DescriptionLabel.text = LocalizationManager.GetLocalizedString("ID_Text_Items.ChestIncubator");

            // The buttons are switched only when the One button is not already on, so repeated
            // calls change nothing more.
            if (!OneButton.activeSelf)
            {
                OkButton.SetActive(false);
                OneButton.SetActive(true);
                AllButton.SetActive(true);
                BuyChestButton.SetActive(false);
            }
        }
        else
        {
            // A current chest found among the missing shop items is for sale and gets the buy
            // button, info button and price; otherwise it is owned and gets OK.
            var shopItem = missingShopItems.Find(e => e.AssignedItemModel.Model == currentModel);
            if(shopItem != null)
            {
                ShowButton(BuyChestButton);
                // items is indexed by CurrentModelIndex, the same index the models list uses.
                items[CurrentModelIndex].GetComponent<ChestPanelItem>().ShowInformationButton(true);
                UpdateBuyChestPrice(shopItem);
            }
            else
            {
                ShowButton(OkButton);
                items[CurrentModelIndex].GetComponent<ChestPanelItem>().ShowInformationButton(false);
            }
        }
    }

    /// <summary>
    /// Hides all four action buttons and shows the given one; it does nothing when that button is
    /// already active.
    /// </summary>
    private void ShowButton(GameObject buttonObject)
    {
        if (!buttonObject.activeSelf)
        {
            OkButton.SetActive(false);
            OneButton.SetActive(false);
            AllButton.SetActive(false);
            BuyChestButton.SetActive(false);
            buttonObject.SetActive(true);
        }
    }

    private void UpdateBuyChestPrice(ProductShopModel.Item shopItem)
    {
        BuyChestPriceLabel.text = shopItem.GetPriceString();
        // Real-money prices show a currency symbol in place of the coin icon and shift the label 8
        // units right at once; other prices show the icon and put the label back.
        if (shopItem.Type == ProductShopModel.ProductTypes.RealMoney)
        {
            BuyChestPriceIcon.gameObject.SetActive(false);
            BuyChestCurrencyLabel.gameObject.SetActive(true);
            BuyChestCurrencyLabel.text = shopItem.GetCurrencySymbol();
            LeanTween.moveLocalX(BuyChestPriceLabel.gameObject, 8, 0);
        }
        else
        {
            BuyChestCurrencyLabel.gameObject.SetActive(false);
            BuyChestPriceIcon.gameObject.SetActive(true);
            LeanTween.moveLocalX(BuyChestPriceLabel.gameObject, 0, 0);
            BuyChestPriceIcon.spriteName = shopItem.GetPriceSpriteName();
            BuyChestPriceIcon.UpdateAnchors();
        }
    }

    protected override void InitItem(ItemModel itemModel, GameObject go)
    {

    }
}
