/*
 * Runs the skin selection window, wiring its skin panel, bonus panel and currency widget to the
 * player's data in Init. It tracks the centered skin and stores it as the player's current skin on
 * close. It also hides the scene camera while shown, refreshes the skin panel when a skin enters
 * the inventory, and starts the buy-all-skins purchase.
 */
using System;
using DevToDev;
using UnityEngine;

public class ChooseSkinView : ViewController, ICoverScreenWindow
{
	public CurrenciesInfoWidget currenciesInfoWidget;

	public SkinShopPanel skinShopPanel;

	public BonusShopPanel bonusShopPanel;

	public ToolTip toolTip;

	public GameObject BackButton;

	protected string currentSkinID = string.Empty;

	protected PlayerInfoModel playerInfo;

	protected InventoryModel inventory;

	public BonusTypes FocusOnBonusType;

	public override void Init()
	{
		base.Init();
		this.playerInfo = PlayerController.Instance.PlayerInfo;
		this.inventory = PlayerController.Instance.Inventory;
		this.skinShopPanel.Init(this);
		// FocusOnBonusType is read here, so it has an effect only if it is set before Init.
		this.bonusShopPanel.Init(this, this.FocusOnBonusType);
		this.currenciesInfoWidget.Init(this);
		this.UpdateBuyAllPaidButton();
		this.inventory.OnInventoryItemAdded += Inventory_OnInventoryItemAdded;
		OnActualSizeInit += ChooseSkinView_OnActualSizeInit;
		this.skinShopPanel.OnItemCentered += SkinShopPanel_OnItemCentered;
	}

	private void Inventory_OnInventoryItemAdded(ItemModel item)
	{
		if (item.Type == ItemModel.ItemType.Skin)
		{
			this.skinShopPanel.OnNewSkinOpened();
			// Each new skin adds one to the UnlockHero achievement counter and notifies quests.
			AchievementsController.Instance.DoForAchieve(AchievementTypes.UnlockHero, delegate(AchieveCounterData d)
			{
				d.AddValue(1);
			});
			QuestController.Instance.Notify("UnlockHero");
			this.UpdateBuyAllPaidButton();
		}
	}

	private void ChooseSkinView_OnActualSizeInit(ViewController obj)
	{
		// The handler detaches itself, so the size-dependent setup and the UI_Show analytics event
		// run once.
		OnActualSizeInit -= ChooseSkinView_OnActualSizeInit;
		this.skinShopPanel.OnActualSizeInit();
		this.bonusShopPanel.OnActualSizeInit();
		this.toolTip.gameObject.SetActive(false);
		CustomEventParams customEventParams = new CustomEventParams();
		customEventParams.AddParam("Name", "SkinWindow");
		Analytics.CustomEvent("UI_Show", customEventParams);
	}

	private void SkinShopPanel_OnItemCentered()
	{
		if (this.skinShopPanel.CurrentItemObj != null)
		{
			string name = this.skinShopPanel.name;
			// The name is stored only when the inventory reports that skin as opened.
			if (PlayerController.Instance.Inventory.IsSkinOpened(name))
			{
				this.currentSkinID = name;
			}
		}
	}

	public override void Show()
	{
		base.Show();
		InstancesManager.SceneLayersManager.SceneCamera.gameObject.SetActive(false);
	}

	protected override void CloseSingle()
	{
		base.CloseSingle();
		this.skinShopPanel.OnItemCentered -= SkinShopPanel_OnItemCentered;
		// An empty ID means no opened skin was recorded, so the player's current skin is left
		// unchanged.
		if (this.currentSkinID != string.Empty)
		{
			PlayerController.Instance.PlayerInfo.CurrentSkinID = this.currentSkinID;
		}
		// Restores the scene camera that Show turned off.
		InstancesManager.SceneLayersManager.SceneCamera.gameObject.SetActive(true);
	}

	public void OnBuyAllPaidClicked()
	{
		ProductsManager.ProductIdentity product = InstancesManager.ProductsManager.GetProduct(PlayerController.BuyAllSkinsSKU);
		if (product != null)
		{
			// The static completion handler is attached just before buying and detaches itself on
			// the first completion, whatever its status.
			ProductsManager.OnTransactionComplete += OnAllSkinsBought;
			InstancesManager.ProductsManager.Buy(product);
		}
	}

	private void OnAllSkinsBought(string status, string transaction, ProductsManager.ProductIdentity prod, bool restored)
	{
		ProductsManager.OnTransactionComplete -= OnAllSkinsBought;
		this.UpdateBuyAllPaidButton();
	}

	protected void UpdateBuyAllPaidButton()
	{
	}

	protected override void DeInit(bool fromDestroy)
	{
		base.DeInit(fromDestroy);
		// Only the inventory handler is detached here; the item-centered handler is removed in
		// CloseSingle.
		this.inventory.OnInventoryItemAdded -= Inventory_OnInventoryItemAdded;
		this.currenciesInfoWidget.DeInit(fromDestroy);
	}
}
