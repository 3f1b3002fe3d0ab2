/*
 * Builds the scrolling product list from the player's shop catalog, picks which product gets focus
 * first, and decides whether a purchase closes the window. Init flattens every category into one
 * models list, skipping entries without an item model and consumables the inventory already holds,
 * and records for each category the global indexes of its kept entries. A start item is then
 * chosen by item ID, else by category with a focus rule, else by item type, and handed to the base
 * scroll panel as a string key. ShopItemWidget calls CheckToClose and, when it returns true,
 * AfterItemBought after each purchase. The close rule and the optional incubator slot come from
 * ShopWindowView through Init.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ShopPanel : ScrollShopPanel<ProductShopModel.Item>
{
    #region Variables
    /// <summary>
    /// SKU of the starter pack; ShopItemWidget compares both pack PurchaseSKU and item SKU against
    /// it.
    /// </summary>
    public static string StarterPack = "StartPack";

    public static class CategoryIDs
    {
        public static string Coins = "Coins";
        public static string Offers = "Offers";
        public static string Chests = "Chests";
        public static string ChestSlots = "ChestSlots";
        public static string PremiumCoins = "PremiumCoins";
        public static string SkillSlots = "SkillSlots";
        public static string None = "None";
    }

    /// <summary>
    /// How Init picks the start item inside the default category: its first entry, its second (the
    /// first if there is only one), or its first Crystals-priced entry (the first if there is
    /// none).
    /// </summary>
    public enum FocusOnItem
    {
        First = 0,
        Second,
        WithPremiumCoins
    }
    
    /// <summary>
    /// Rule applied by CheckToClose: None never closes the window on a purchase, SameCategoryBought
    /// closes on a buy from the default category, and ExactItemBought closes on buying the default
    /// skill slot item.
    /// </summary>
    public enum CloseCondition
    {
        None = 0,
        SameCategoryBought,
        ExactItemBought
    }

    public CloseCondition ConditionToClose = CloseCondition.None;
    public ShopCategoriesWidget CategoriesWidget;
    public GameObject SmallArrowL;
    public GameObject SmallArrowR;
    public ProductShopModel.Category CurrentCategory;
    public CurrenciesInfoWidget currenciesInfoWidget;

    /// <summary>
    /// Maps a category's position in the catalog to the global indexes, into models, of its kept
    /// entries; a category whose entries were all skipped maps to an empty list.
    /// </summary>
    protected Dictionary<int, List<int>> categories = new Dictionary<int, List<int>>();
    protected ItemModel.ItemType defaultItemType = ItemModel.ItemType.Other;
    protected string defaultShopItem = string.Empty;
    protected string defaultCategoryID = string.Empty;
    /// <summary>
    /// -1 means no incubator slot; it is set only on the category path of Init.
    /// </summary>
    protected int incubatorSlotIndex = -1;
    /// <summary>
    /// Set by the first purchase outside the default category that is not a SlotAny pack; after
    /// that, default-category purchases no longer close the window under SameCategoryBought.
    /// </summary>
    protected bool boughtInAnotherCategory = false;
    #endregion

    #region Methods
    public void Init(ViewController wnd, ItemModel.ItemType defaultItemType, string defaultCategoryID, string defaultShopItem, FocusOnItem focusOn, CloseCondition closeCondition, int incubatorSlotIndex)
    {
        base.Init(wnd);
        ConditionToClose = closeCondition;
        CategoriesWidget.Init(PlayerController.Instance.ProductsShop);

        // itemIndex is global across categories, which lets a category's indexes point straight
        // into models and items.
        models = new List<ProductShopModel.Item>();
        int categoryIndex = 0; 
        int itemIndex = 0;
        // Example: three kept items in the first category and two in the second give categories
        // {0: [0,1,2], 1: [3,4]} and five models.
        for (int i = 0; i < PlayerController.Instance.ProductsShop.Categories.Count; i++)
        {
            List<int> indexes = new List<int>();
            for (int j = 0; j < PlayerController.Instance.ProductsShop.Categories[i].Items.Count; j++)
            {
                if (PlayerController.Instance.ProductsShop.Categories[i].Items[j].AssignedItemModel != null)
                {
                    // Consumables the player already owns are left out of the list entirely.
                    if (PlayerController.Instance.ProductsShop.Categories[i].Items[j].AssignedItemModel.Model.IsConsumable && PlayerController.Instance.Inventory.ContainsItemByModel(PlayerController.Instance.ProductsShop.Categories[i].Items[j].AssignedItemModel.Model))
                    {
                        continue;
                    }
                    models.Add(PlayerController.Instance.ProductsShop.Categories[i].Items[j]);
                    indexes.Add(itemIndex);
                    itemIndex++;
                }
            }
            categories.Add(categoryIndex, indexes);
            categoryIndex++;
        }

        itemTemplate.SetActive(false);
        // The start key defaults to the first model; keys are global indexes as strings, matching
        // GetModelPresentation.
        string newSelectedItemKey = 0.ToString();
        // An item ID wins over a category ID, which wins over an item type; an ID that is not
        // found leaves the key at the first model and specificItemCall unchanged.
        if (defaultShopItem != string.Empty)
        {
            this.defaultShopItem = defaultShopItem;
            for (int i = 0; i < models.Count; i++)
            {
                if (models[i].ID == defaultShopItem)
                {
                    newSelectedItemKey = i.ToString();
                    specificItemCall = true;
                    break;
                }
            }
        }
        else if (!string.IsNullOrEmpty(defaultCategoryID))
        {
            this.defaultCategoryID = defaultCategoryID;
            ProductShopModel shopModel = CurrentGameState.Instance.GetModel<ProductShopModel>(ProductShopModel.Path);
            for (int i = 0; i < shopModel.Categories.Count; i++)
            {
                // Only a category with at least one kept entry is chosen, and categories is looked
                // up by the same catalog position i.
                if (shopModel.Categories[i].CategoryID.Equals(defaultCategoryID) && categories[i].Count > 0)
                {
                    switch (focusOn)
                    {
                        case FocusOnItem.Second:
                            if (categories[i].Count > 1)
                            {
                                newSelectedItemKey = categories[i][1].ToString();
                            }
                            else
                            {
                                newSelectedItemKey = categories[i][0].ToString();
                            }
                            break;
                        case FocusOnItem.WithPremiumCoins:
                            bool gemsFound = false;
                            for (int j = 0; j < categories[i].Count; j++)
                            {
                                if (shopModel.Categories[i].Items[j].Type == ProductShopModel.ProductTypes.Crystals)
                                {
                                    newSelectedItemKey = categories[i][j].ToString();
                                    gemsFound = true;
                                    break;
                                }
                            }
                            if (!gemsFound)
                            {
                                newSelectedItemKey = categories[i][0].ToString();
                            }
                            break;
                        default:
                            newSelectedItemKey = categories[i][0].ToString();
                            break;
                    }

                    specificItemCall = true;
                    break;
                }
            }
            // The incubator slot is kept only on this branch, so AfterItemBought and the SlotAny
            // close rule act only for category-based openings.
            if (incubatorSlotIndex >= 0)
            {
                this.incubatorSlotIndex = incubatorSlotIndex;
            }
        }
        else if (defaultItemType != ItemModel.ItemType.Other)
        {
            this.defaultItemType = defaultItemType;
            for (int i = 0; i < models.Count; i++)
            {
                // Matches either the item's own type or, for packs, the type of the pack's first
                // entry; the first match in list order wins.
                if (models[i].AssignedItemModel.Model.Type == defaultItemType)
                {
                    newSelectedItemKey = i.ToString();
                    specificItemCall = true;
                    break;
                }
                else if (models[i].AssignedItemModel.Model is ItemPackModel)
                {
                    ItemPackModel packModel = models[i].AssignedItemModel.Model as ItemPackModel;
                    if (packModel.ItemsList != null && packModel.ItemsList.Count > 0 && packModel.ItemsList[0].Model != null && packModel.ItemsList[0].Model.Type == defaultItemType)
                    {
                        newSelectedItemKey = i.ToString();
                        specificItemCall = true;
                        break;
                    }
                }
            }
        }

        // UpdateCategories runs last and reads items through the global indexes built above.
        UpdateItemsImages(newSelectedItemKey);

        UpdateCategories();
    }

    /// <summary>
    /// Each model's key is its global index, the same form Init uses for newSelectedItemKey.
    /// </summary>
    protected override string GetModelPresentation(ProductShopModel.Item item, int index)
    {
        return index.ToString();
    }

    /// <summary>
    /// Every spawned card is bound to this panel, which gives it access to the close rules and the
    /// currency widget.
    /// </summary>
    protected override void InitItem(ProductShopModel.Item item, GameObject go)
    {
        ShopItemWidget widget = go.GetComponent<ShopItemWidget>();
        widget.Init(this, item);
    }

    /// <summary>
    /// Gives each category tab the items at its first and last global index; tabs with no kept
    /// entries are hidden. Tabs and catalog categories are matched by position.
    /// </summary>
    private void UpdateCategories()
    {
        for (int i = 0; i < CategoriesWidget.Categories.Count; i++)
        {
            ShopCategory category = CategoriesWidget.Categories[i].GetComponent<ShopCategory>();
            if (categories[i].Count > 0)
            {
                category.AssignItems(items[categories[i][0]], items[categories[i][categories[i].Count - 1]]);
            }
            else
            {
                CategoriesWidget.Categories[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Tracks the focused item's category and the small arrows: index 0 hides the left arrow, the
    /// last index hides the right, and any index between shows both.
    /// </summary>
    protected override void InitCurrentItem(bool withFullInit)
    {
        base.InitCurrentItem(withFullInit);
        if (currentModelIndex >= 0)
        {
            CurrentCategory = models[currentModelIndex].AssignedCategoryModel;
            if (currentModelIndex == 0)
            {
                if (SmallArrowL.gameObject.activeSelf)
                {
                    SmallArrowL.gameObject.SetActive(false);
                }
            }
            else if (currentModelIndex == models.Count - 1)
            {
                if (SmallArrowR.gameObject.activeSelf)
                {
                    SmallArrowR.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!SmallArrowL.gameObject.activeSelf)
                {
                    SmallArrowL.gameObject.SetActive(true);
                }
                if (!SmallArrowR.gameObject.activeSelf)
                {
                    SmallArrowR.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Every category tab moves with each scroll change.
    /// </summary>
    public override void OnScrollPositionChanged()
    {
        base.OnScrollPositionChanged();
        for (int i = 0; i < CategoriesWidget.Categories.Count; i++)
        {
            CategoriesWidget.Categories[i].Move();
        }
    }

    /// <summary>
    /// Example under SameCategoryBought with default category Chests: a first purchase from Chests
    /// returns true; a first purchase from another category (not a SlotAny pack) returns false and
    /// sets boughtInAnotherCategory, after which a Chests purchase also returns false.
    /// </summary>
    public bool CheckToClose(ProductShopModel.Item item)
    {
        ItemPackModel itemPack = item.AssignedItemModel.Model as ItemPackModel;
        switch (ConditionToClose)
        {
            case CloseCondition.ExactItemBought:
                if (item.AssignedItemModel.Model.Type == ItemModel.ItemType.SkillSlot && item.ID == defaultShopItem)
                {
                    return true;
                }
                break;
            case CloseCondition.SameCategoryBought:
                if (!string.IsNullOrEmpty(defaultCategoryID) && item.AssignedCategoryModel == PlayerController.Instance.ProductsShop.Categories.Find(e => e.CategoryID == defaultCategoryID) && !boughtInAnotherCategory)
                {
                    return true;
                }
                else if (itemPack != null && itemPack.HasItem("SlotAny"))
                {
                    // A SlotAny pack closes the window only when a slot is targeted and that slot
                    // holds no incubator.
                    if (incubatorSlotIndex >= 0 && PlayerController.Instance.Inventory.GetIncubatorCountBySlot(incubatorSlotIndex) <= 0)
                    {
                        return true;
                    }
                }
                else
                {
                    boughtInAnotherCategory = true;
                }
                break;
            case CloseCondition.None:
            default:
                break;
        }
        return false;
    }

    /// <summary>
    /// Acts only when the window was opened for an incubator slot under SameCategoryBought: a chest
    /// is moved into that slot, a pack whose first entry is an incubator adds its count, and a
    /// SlotAny pack refills the slot by its SlotAny count. The refill is checked after the first
    /// step, so it happens only if the slot is still empty.
    /// </summary>
    public void AfterItemBought(ItemModel itemModel)
    {
        if (incubatorSlotIndex >= 0 && ConditionToClose == CloseCondition.SameCategoryBought)
        {
            ItemPackModel itemPack = itemModel as ItemPackModel;
            if (itemModel.Type == ItemModel.ItemType.Chest)
            {
                PlayerController.Instance.MoveLastBoughtChestIntoIncubator(incubatorSlotIndex);
            }
            else if (itemPack != null && itemPack.ItemsList[0].Model.Type == ItemModel.ItemType.ChestIncubator)
            {
                PlayerController.Instance.IncreaseIncubatorSlotCount(incubatorSlotIndex, itemPack.ItemsList[0].Count);
            }
            if (itemPack != null && itemPack.HasItem("SlotAny") && PlayerController.Instance.Inventory.GetIncubatorCountBySlot(incubatorSlotIndex) <= 0)
            {
                PlayerController.Instance.IncreaseIncubatorSlotCount(incubatorSlotIndex, itemPack.GetItemCount("SlotAny"));
            }
        }
        
    }
    #endregion
}
