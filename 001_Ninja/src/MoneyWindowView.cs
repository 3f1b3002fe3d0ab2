/*
 * Popup offering two coin or crystal products. Init hides the blur if it is on and restores it on
 * close, picks two of the first three products of the matching category, and builds focused
 * widgets for them in the grid. Once the real size is known, the grid is scaled down to fit.
 * OnShopClick swaps the popup for the full shop, and OnItemBought reports the purchase to
 * analytics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoneyWindowView : ViewController, ICoverScreenWindow
{
	public CurrenciesInfoWidget currenciesInfoWidget;
	public UIGrid grid;
	public ShopItemWidget itemTemplate;
    public UIWidget orgSize;
    public UIWidget window;
	public bool isCrystals;
	public bool fromShop;
	public string goldFor;
	List<ProductShopModel.Item> productShopItems;
	string starterPack = "Items.ItemPacks.Pack2";

	public override void Init()
	{
		base.Init();
		if (BlurController.IsEnabled)
		{
			BlurController.HideBlur(true);
			OnWindowClosed += RestoreBlur;
		} 
		currenciesInfoWidget.Init(this);
		productShopItems = new List<ProductShopModel.Item>();
		// The category chosen here is also reused by OnShopClick, so the popup and the full shop
		// show the same currency.
		var category = isCrystals ? ShopPanel.CategoryIDs.PremiumCoins : ShopPanel.CategoryIDs.Coins;
		var shopCategory = PlayerController.Instance.ProductsShop.Categories.Find(cat => cat.CategoryID == category);
		// Cases 0–2 each pick a different pair from the first three items, so the category must
		// hold at least three items.
		switch (Randomizer.GetRandValue(0, 3))
		{
			case 0:
				productShopItems.Add(shopCategory.Items[0]);
				productShopItems.Add(shopCategory.Items[1]);
				break;
			case 1:
				productShopItems.Add(shopCategory.Items[0]);
				productShopItems.Add(shopCategory.Items[2]);
				break;
			case 2:
				productShopItems.Add(shopCategory.Items[1]);
				productShopItems.Add(shopCategory.Items[2]);
				break;
		}

		// For coins, before the starter pack is bought, the second slot is replaced by the starter
		// pack. For example, the pair (0, 2) becomes (0, starter pack).
		if (!isCrystals && !PlayerController.Instance.PlayerInfo.StartPackBought)
		{
			productShopItems.RemoveAt(1);
			productShopItems.Add(PlayerController.Instance.ProductsShop.GetProduct(ShopPanel.StarterPack));
		}

		// Caps the widgets at two, whatever the list holds.
		for (int i = 0; i < Math.Min(2, productShopItems.Count); i++)
		{
			var item = (GameObject)GameObject.Instantiate(itemTemplate.gameObject);
			item.SetActive(true);
			item.transform.parent = grid.transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
			item.GetComponent<ShopItemWidget>().Init(null, productShopItems[i]);
			item.GetComponent<ShopItemWidget>().SetFocused();
		}

		grid.Reposition();

		OnActualSizeInit += MoneyWindowView_OnActualSizeInit;
	}

	void MoneyWindowView_OnActualSizeInit(ViewController obj)
	{
		// Unsubscribes first, so the scaling runs once per window.
		OnActualSizeInit -= MoneyWindowView_OnActualSizeInit;
		if (window.width < orgSize.width)
		{
			// Shrinks the grid only, never enlarges it. For example, window 540 and orgSize 720
			// give scale 0.75.
			grid.transform.localScale = Vector3.one * (window.width / (float)orgSize.width);
		}
	}

	void RestoreBlur(ViewController vc)
	{
		// Removed on its first call, so the blur is restored once per close.
		OnWindowClosed -= RestoreBlur;
		BlurController.ShowBlur(true);
	}

	protected override void DeInit(bool fromDestroy)
	{
		base.DeInit(fromDestroy);
		currenciesInfoWidget.DeInit(fromDestroy);
	}

	public void OnShopClick()
	{
		Close();
		InstancesManager.WindowsManager.CreateWindow(new ShopWindowStarter(isCrystals ? ShopPanel.CategoryIDs.PremiumCoins : ShopPanel.CategoryIDs.Coins,
			ShopPanel.FocusOnItem.Second, ShopPanel.CloseCondition.SameCategoryBought), null).View.Show();
	}

	public void OnItemBought(ProductShopModel.Item item)
	{
		DevToDev.Analytics.InAppPurchase(item.SKU, item.AssignedItemModel.Model.Type.ToString(), 1, (int)item.Price, item.Type.ToString());

		DevToDev.CustomEventParams eventParams = new DevToDev.CustomEventParams();
		// Referrer is the name of the sibling transform just before this view under the same
		// parent.
		eventParams.AddParam("Referrer", this.ViewController.transform.parent.GetChild(this.ViewController.transform.GetSiblingIndex() - 1).name);
		eventParams.AddParam("Item", item.SKU);
		eventParams.AddParam("Currency", item.Type.ToString());
		eventParams.AddParam("RefItem", goldFor);
		eventParams.AddParam("Stock1", productShopItems[0].SKU);
		if (productShopItems.Count > 1)
			eventParams.AddParam("Stock2", productShopItems[1].SKU);
		eventParams.AddParam("Coins", PlayerController.Instance.PlayerInfo.Gold);
		eventParams.AddParam("Platinum", PlayerController.Instance.PlayerInfo.Crystals);
		eventParams.AddParam("Price", (double)item.Price);
		// Reads the player's balance in the product's currency at the moment this handler runs.
		eventParams.AddParam("PrevBalance", item.Type == ProductShopModel.ProductTypes.Coins ?
			PlayerController.Instance.PlayerInfo.Gold : PlayerController.Instance.PlayerInfo.Crystals);

		DevToDev.Analytics.CustomEvent("Puchase_Popup", eventParams);
	}
}
