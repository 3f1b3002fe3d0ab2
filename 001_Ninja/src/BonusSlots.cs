/*
 * Manages the row of bonus slots for one skin. Init clears old slots, builds one slot from the
 * template per bonus in the skin's data, sets the plus and lock buttons, and numbers the slots.
 * Buying the skin's extra-slot product, detected through the inventory's item-added event, adds an
 * empty slot. Highlighting moves slot containers under highlightTransform and unhighlighting moves
 * them back; the whole-row and single-slot variants share one highlighted flag, so only one mode
 * is active at a time. Slot children are told apart from other grid children by their
 * SkinBonusSlotItem component.
 */
using UnityEngine;

public class BonusSlots : MonoBehaviourEx 
{
	public UIGrid bonusSlotsGrid;

	public GameObject bonusSlotTemplate;
	public GameObject bonusSlotPlus;
	public GameObject bonusSlotPlusLock;

	public Transform highlightTransform;

	private SkinModel model;
	/// <summary>
	/// True while containers sit under a highlight parent, set by either highlight method.
	/// </summary>
	private bool highlighted;
	private bool isSkinOpened;

	/// <summary>
	/// The slot moved by HighlightBonusSlot; null when the whole row or nothing is highlighted.
	/// </summary>
	private SkinBonusSlotItem highlightedBonusSlot;

	public void Init(SkinModel model, bool isSkinOpened = true)
	{
		// Clearing first stops repeated Init calls from duplicating slots or event subscriptions.
		DeInit();
		this.model = model;
		this.isSkinOpened = isSkinOpened;
		var skinData = model.GetData() as SkinData;

		for (int i = 0; i < skinData.Bonuses.Count; i++)
		{
			CreateItem(skinData.Bonuses[i]);
		}

		// Passing true hides the plus button, so a skin that already has bonus slots does not
		// offer one.
		UpdateBonusSlotPlus(skinData.BonusSlotsCount > 0);

		bonusSlotsGrid.Reposition();
		UpdateSlots();
		// Paired with the unsubscribe in DeInit.
		PlayerController.Instance.Inventory.OnInventoryItemAdded += OnInventoryItemAdded;
	}

	private void CreateItem(BonusInventoryItem item)
	{
		// A null item gives an empty slot, as used after a slot purchase.
		GameObject child = Object.Instantiate(bonusSlotTemplate) as GameObject;
		child.transform.Reset(bonusSlotsGrid.transform);

		child.GetComponent<SkinBonusSlotItem>().Init(item);
		child.gameObject.SetActive(true);
	}

	public void UpdateSlots()
	{
		var skinData = model.GetData() as SkinData;
		int index = 0;
		// Children without SkinBonusSlotItem are skipped and not counted, so slot indices stay
		// consecutive; for example, children slot, other, slot get indices 0 and 1.
		for (int i = 0; i < bonusSlotsGrid.transform.childCount; i++)
		{
			var item = skinData.Bonuses.Count > i ? skinData.Bonuses[i] : null;
			var slotItem = bonusSlotsGrid.transform.GetChild(i).GetComponent<SkinBonusSlotItem>();

			if (slotItem != null)
			{
				slotItem.UpdateView(this,index, isSkinOpened);
				index++;
			}
		}
	}

	public void OnSlotPlusClick()
	{
		var customEventDic = new DevToDev.CustomEventParams();
		customEventDic.AddParam("Name", "SkinWindow");
		customEventDic.AddParam("Action", "AddSlot");
		customEventDic.AddParam("Slot", model.Name);
		customEventDic.AddParam("Coins", PlayerController.Instance.PlayerInfo.Gold);
		customEventDic.AddParam("Platinum", PlayerController.Instance.PlayerInfo.Crystals);
		DevToDev.Analytics.CustomEvent("UI", customEventDic);

		// The product ID is the skin name plus "Slot", the same key the purchase handlers match.
		var product = InstancesManager.ProductsManager.GetProduct(model.Name+"Slot");
		
		if (product != null)
		{
			InstancesManager.WindowsManager.CreateWindow(
				new ShopWindowStarter(product.ID, ShopPanel.CloseCondition.ExactItemBought), null).View.Show();
		}
	}

	private void OnTransactionComplete(string status, string id, ProductsManager.ProductIdentity product)
	{
		// Ignores purchases of any other product.
		if (!product.SKU.Equals(model.Name+"Slot"))
		{
			return;
		}
		// Only while the plus button is visible: adds an empty slot and hides the button.
		if (bonusSlotPlus != null && bonusSlotPlus.activeSelf)
		{
			CreateItem(null);
			UpdateBonusSlotPlus(true);
		}
	}


	private void OnInventoryItemAdded(ItemModel item)
	{
		// Same match as OnTransactionComplete, but made on the purchase SKU of the added item.
		if (!item.PurchaseSKU.Equals(model.Name + "Slot"))
		{
			return;
		}
		if (bonusSlotPlus != null && bonusSlotPlus.activeSelf)
		{
			CreateItem(null);
			UpdateBonusSlotPlus(true);
		}
	}

	public void UpdateBonusSlotPlus(bool show)
	{
		// Keeps the plus button after every slot in grid order.
		bonusSlotPlus.transform.SetAsLastSibling();
		bonusSlotPlus.SetActive(!show);
		// The lock shows for a skin that is not opened, whatever the value of show.
		bonusSlotPlusLock.SetActive(!isSkinOpened);

		// The grid is laid out and the slots renumbered only when slots are shown.
		if (show)
		{
			bonusSlotsGrid.Reposition();
			UpdateSlots();
		}
	}

	public void DeInit()
	{
		// Expects this object to sit two levels below the ChooseSkinView; any open fuse tooltip is
		// closed before its slots are destroyed.
		transform.parent.parent.GetComponent<ChooseSkinView>().bonusShopPanel.FuseToolTip.Hide();
		PlayerController.Instance.Inventory.OnInventoryItemAdded -= OnInventoryItemAdded;
		model = null;
		var toRemove = bonusSlotsGrid.GetChildList();
		for (int i = 0; i < toRemove.Count; i++)
		{
			// Only slot items are destroyed; other grid children stay.
			if (toRemove[i].GetComponent<SkinBonusSlotItem>() != null)
			{
				DestroyImmediate(toRemove[i].gameObject);
			}
		}
	}

	/// <summary>
	/// Returns the first slot in grid order that has no bonus item attached, or null when every
	/// slot is filled.
	/// </summary>
	public SkinBonusSlotItem GetFreeBonusSlot()
	{
		for (int i = 0; i < bonusSlotsGrid.transform.childCount; i++)
		{
			var slotItem = bonusSlotsGrid.transform.GetChild(i).GetComponent<SkinBonusSlotItem>();
			if (slotItem != null)
			{
				if (slotItem.BonusPanelItem == null)
				{
					return slotItem;
				}
			}
		}
		return null;
	}

	public void ActivateSlotsColliders()
	{
        for (int i = 0; i < bonusSlotsGrid.transform.childCount; i++)
        {
            var slotItem = bonusSlotsGrid.transform.GetChild(i).GetComponent<SkinBonusSlotItem>();
            if (slotItem != null)
            {
                slotItem.ActivateSlotCollider();
            }
        }
	}

    public void DeactivateSlotColliders()
    {
        for (int i = 0; i < bonusSlotsGrid.transform.childCount; i++)
        {
            var slotItem = bonusSlotsGrid.transform.GetChild(i).GetComponent<SkinBonusSlotItem>();
            if (slotItem != null)
            {
                slotItem.DeactivateSlotCollider();
            }
        }
    }

	public void HighlightBonusSlots()
	{
		// The guard makes repeated calls harmless and also blocks this while a single slot is
		// highlighted.
		if (highlighted)
		{
			return;
		}
		for (int i = 0; i < bonusSlotsGrid.transform.childCount; i++)
		{
			var slotItem = bonusSlotsGrid.transform.GetChild(i).GetComponent<SkinBonusSlotItem>();
			if (slotItem != null)
			{
                slotItem.container.transform.parent = highlightTransform;
                slotItem.container.UIWidget.ParentHasChangedWithChilds();
			}
		}
		highlighted = true;
	}

	public void UnhighlightBonusSlots()
	{
		if (!highlighted)
		{
			return;
		}

		for (int i = 0; i < bonusSlotsGrid.transform.childCount; i++)
		{
			var bonusSlot = bonusSlotsGrid.transform.GetChild(i).GetComponent<SkinBonusSlotItem>();
			if (bonusSlot != null)
			{
                // Each container goes back under the grid child that holds its slot item.
                bonusSlot.container.transform.parent = bonusSlotsGrid.transform.GetChild(i);
                bonusSlot.container.UIWidget.ParentHasChangedWithChilds();
			}
		}
		highlighted = false;
		highlightedBonusSlot = null;
	}

	/// <summary>
	/// Only the first given slot is remembered. Later calls reuse it until UnhighlightBonusSlot
	/// clears it.
	/// </summary>
	public void HighlightBonusSlot(SkinBonusSlotItem bonusSlot)
	{
		if (highlighted)
		{
			return;
		}
        if (highlightedBonusSlot == null)
		{
			highlightedBonusSlot = bonusSlot;
		}
        // The target parent is looked up through the ChooseSkinView's skin panel, not this
        // instance's own field.
        highlightedBonusSlot.container.transform.parent = (ViewController as ChooseSkinView).skinShopPanel.skinInfo.bonusSlots.highlightTransform;
        highlightedBonusSlot.container.UIWidget.ParentHasChangedWithChilds();
		highlighted = true;
	}

	public void UnhighlightBonusSlot()
	{
		// Does nothing while the whole-row highlight is active; UnhighlightBonusSlots handles that
		// case.
		if (!highlighted || highlightedBonusSlot == null)
		{
			return;
		}

        // Moves the container back under the slot item's own transform.
        highlightedBonusSlot.container.transform.parent = highlightedBonusSlot.transform;
        highlightedBonusSlot.container.UIWidget.ParentHasChangedWithChilds();

		highlightedBonusSlot = null;
		highlighted = false;
	}
}
