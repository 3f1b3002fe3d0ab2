/*
 * Shop window holding the product scroll panel and the currency bar. Init reads the non-serialized
 * fields filled by ShopWindowStarter.SetupModels and passes them to ShopPanel.Init. It also hides
 * an active blur while the window is open, reports the opening to analytics, and forwards the
 * first OnActualSizeInit to the panel.
 */
using UnityEngine;
using System;

public class ShopWindowView : ViewController, ICoverScreenWindow
{
	#region Variables

    public CurrenciesInfoWidget currenciesInfoWidget;
    public ShopPanel shopPanel;

	#endregion
	#region ViewController implementation

	[NonSerialized]
	public ItemModel.ItemType defaultItemType = ItemModel.ItemType.Other;
	[NonSerialized]
	public string defaultCategoryID;
	[NonSerialized]
	public ShopPanel.FocusOnItem FocusOn = ShopPanel.FocusOnItem.First;
	[NonSerialized]
	public string defaultShopItem;
    [NonSerialized]
    public int SlotIndex;
    [NonSerialized]
    public ShopPanel.CloseCondition CloseCondition = ShopPanel.CloseCondition.None;

    public override void Init()
	{
        base.Init();

        // Blur is hidden only if it was on, and the one-shot RestoreBlur handler turns it back on
        // when the window closes.
        if (BlurController.IsEnabled)
        {
            BlurController.HideBlur(true);
            OnWindowClosed += RestoreBlur;
        }
        DevToDev.CustomEventParams param = new DevToDev.CustomEventParams();
        param.AddParam("SessionTime", (double)PlayerController.Instance.SessionTimeInHours);
        // Referrer is the name of the sibling just before this window under the same parent.
        param.AddParam("Referrer", this.transform.parent.GetChild(this.transform.GetSiblingIndex() - 1).name);
        DevToDev.Analytics.CustomEvent("Shop_Show", param);
        
        shopPanel.Init(this, defaultItemType, defaultCategoryID, defaultShopItem, FocusOn, CloseCondition, SlotIndex);
        currenciesInfoWidget.Init(this);
        // One depth above the shop panel, so the currency bar draws over the cards.
        currenciesInfoWidget.UIPanel.depth = shopPanel.UIPanel.depth + 1;

        OnActualSizeInit += ShopWindowView_OnActualSizeInit;
    }

    /// <summary>
    /// Unsubscribes itself, so the panel's size setup runs once.
    /// </summary>
    void ShopWindowView_OnActualSizeInit(ViewController wnd)
    {
        OnActualSizeInit -= ShopWindowView_OnActualSizeInit;
        shopPanel.OnActualSizeInit();
    }


    private void RestoreBlur(ViewController vc)
    {
        OnWindowClosed -= RestoreBlur;
        BlurController.ShowBlur(true);
    }

    protected override void DeInit(bool fromDestroy)
	{
        base.DeInit(fromDestroy);
        currenciesInfoWidget.DeInit(fromDestroy);
    }
	#endregion
}
