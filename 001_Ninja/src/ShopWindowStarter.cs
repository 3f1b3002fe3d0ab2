/*
 * Carries the shop's opening options to a ShopWindowView: GetGroup and GetName name the window to
 * create, and SetupModels copies the stored values onto the new view. Each constructor sets the
 * options of one way of opening, and the rest keep defaults that ShopPanel.Init treats as unset:
 * ItemType.Other, empty strings, slot -1, FocusOnItem.First and CloseCondition.None.
 */
using UnityEngine;

public class ShopWindowStarter : IWindowStarter
{
    #region Variables
    private ItemModel.ItemType defaultItemType = ItemModel.ItemType.Other;
    private string defaultCategoryID = string.Empty;
    private ShopPanel.FocusOnItem focusOn;
    private string defaultShopItem = string.Empty;
    private int slotIndex = -1;
    private ShopPanel.CloseCondition closeCondition;
    #endregion
    #region IWindowStarter implementation
    /// <summary>
    /// Opens focused on an item type or an item ID; the close condition stays None, so no purchase
    /// closes the window.
    /// </summary>
    public ShopWindowStarter(ItemModel.ItemType defaultItemType = ItemModel.ItemType.Other, string defaultShopItem = "")
    {
        this.defaultItemType = defaultItemType;
        this.defaultShopItem = defaultShopItem;
    }
    public ShopWindowStarter(string defaultShopItem, ShopPanel.CloseCondition closeCondition)
    {
        this.defaultShopItem = defaultShopItem;
        this.closeCondition = closeCondition;
    }
    public ShopWindowStarter(string defaultCategoryID, ShopPanel.FocusOnItem focusOn, ShopPanel.CloseCondition closeCondition)
    {
        this.defaultCategoryID = defaultCategoryID;
        this.focusOn = focusOn;
        this.closeCondition = closeCondition;
    }
    /// <summary>
    /// slotIndex names the incubator slot that bought chests or incubator packs are applied to.
    /// </summary>
    public ShopWindowStarter(string defaultCategoryID, ShopPanel.FocusOnItem focusOn, ShopPanel.CloseCondition closeCondition, int slotIndex)
    {
        this.defaultCategoryID = defaultCategoryID;
        this.focusOn = focusOn;
        this.closeCondition = closeCondition;
        this.slotIndex = slotIndex;
    }
    public string GetGroup()
	{
		return "Shop";
	}
	
	public string GetName()
	{
		return "ShopWindow";
	}
	
	/// <summary>
	/// Views of any other type are left untouched.
	/// </summary>
	public void SetupModels(ViewController viewController)
	{
        ShopWindowView newView = viewController as ShopWindowView;
        if (newView != null)
        {
            newView.defaultItemType = defaultItemType;
            newView.defaultShopItem = defaultShopItem;
            newView.defaultCategoryID = defaultCategoryID;
            newView.FocusOn = focusOn;
            newView.CloseCondition = closeCondition;
            newView.SlotIndex = slotIndex;
        }
	}
    #endregion
}
