/*
 * Scrolling list of the player's bonus items on the skin screen, built on ScrollShopPanel.
 * UpdateView rebuilds the model list from the inventory, picks an index to focus and passes it to
 * the base rendering; each item's presentation is its list index as text. InitCurrentItem fills in
 * the name, level and progress of the focused item, or shows an empty state. RemoveItem and
 * AddItem change models and items together, and renumber item object names so they keep matching
 * model indices. The highlight methods drive the skin panel's BonusSlots and move the grid and
 * labels under FuseToolTip while a bonus is in play.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using UnityEngine;

public class BonusShopPanel : ScrollShopPanel<BonusInventoryItem>
{
	public SellTooltip SellTooltip;
	public FuseToolTip FuseToolTip;
	public SkillTooltip SkillTooltip;
	public UnityEngine.GameObject[] bonusScrollDrags;
	public UILabel descriptionName;
	public UILabel descriptionLvl;
	public UIProgressBar progress;
	public UILabel emptyLabel;
	/// <summary>
	/// Localization key whose text is used as a format string, with the level as its argument.
	/// </summary>
	private string lvlString = "ID_Text_Items_Lvl";
	
	/// <summary>
	/// Bonus type to scroll to on the next UpdateView; BonusTypes.None keeps the default focus.
	/// </summary>
	private BonusTypes focusOnBonusType;

    public event Action<GameObject> OnItemCloned;

	/// <summary>
	/// Stores the focus type first, so it is already set during the base initialisation.
	/// </summary>
	public virtual void Init(ViewController vc, BonusTypes focusOnBonusType)
	{
		this.focusOnBonusType = focusOnBonusType;
		base.Init(vc);
	}

    public void RaiseOnItemCloned(GameObject go)
    {
        if (OnItemCloned != null)
        {
            OnItemCloned(go);
        }
    }

	protected override void UpdateView()
	{
		base.UpdateView();
		itemTemplate.SetActive(false);
		// Models are rebuilt from scratch; inventory entries that are not BonusInventoryItem
		// become null through the as cast.
		models = new List<BonusInventoryItem>();
		List<InventoryModel.Item> inventoryModelItems = PlayerController.Instance.Inventory.Bonuses;
		for (int i = 0; i < inventoryModelItems.Count; i++)
		{
            models.Add(inventoryModelItems[i] as BonusInventoryItem);
		}
		BonusItemData bonusItemData = CurrentGameState.Instance.GenericDataStorage.GetSafeData("BonusItemData", () => new BonusItemData());

		string focusOnModel = string.Empty;

		if (models.Count > 1)
		{
			// With two or more items, the focus is the stored new-item index, or index 1 when none
			// is stored (-1); for example, three items and no new item give focus "1".
			focusOnModel = GetModelPresentation(models[bonusItemData.NewBonusItemNum != -1 ? bonusItemData.NewBonusItemNum : 1], bonusItemData.NewBonusItemNum != -1 ? bonusItemData.NewBonusItemNum : 1);
			specificItemCall = true;
		}
		else if (models.Count == 1)
		{
			focusOnModel = GetModelPresentation(models[0],0);
			specificItemCall = true;
		}
		// Clears the stored new-item index so it affects only this one rebuild.
		bonusItemData.NewBonusItemNum = -1;

		// A requested bonus type overrides the earlier choice with the first model of that type;
		// if nothing matches, the earlier focus stands.
		if (focusOnBonusType != BonusTypes.None)
		{
			for (int i = 0; i < models.Count; i++)
			{
                var model = models[i].Model as BonusItemModel;
                if (model != null && model.BonusType == focusOnBonusType)
				{
					focusOnModel = GetModelPresentation(models[i],i);
					specificItemCall = true;
					break;
				}
			}
		}
		// Empty string when there are no models, so no specific item is requested.
		UpdateItemsImages(focusOnModel.ToString());
	}

	public override void OnScrollPositionChanged()
	{
		base.OnScrollPositionChanged();
		// The skill tooltip is hidden on scroll because it was placed at the item's earlier
		// position.
		SkillTooltip.Hide();
	}

	protected override void InitItem(BonusInventoryItem item, GameObject go)
	{
		go.GetComponent<BonusPanelItem>().SetStartingState(BonusPanelItem.State.Scroll);
	}

	protected override string GetModelPresentation(BonusInventoryItem item,int index)
	{
		// RemoveItem parses item object names as these index strings.
		return index.ToString();
	}

	protected override void InitCurrentItem(bool withFullInit)
	{
		// Index -1 means nothing is focused, so the descriptions are hidden; the empty label and
		// disabled drag areas appear only when the list has no models at all.
		if (currentModelIndex == -1)
		{
			descriptionName.gameObject.SetActive(false);
			descriptionLvl.gameObject.SetActive(false);
			progress.gameObject.SetActive(false);
			if (models.Count == 0)
			{
				emptyLabel.gameObject.SetActive(true);
				for (int i = 0; i < bonusScrollDrags.Length; i++)
				{
					bonusScrollDrags[i].SetActive(false);
				}
			}
			return;
		}
		for (int i = 0; i < bonusScrollDrags.Length; i++)
		{
			bonusScrollDrags[i].SetActive(true);
		}
		emptyLabel.gameObject.SetActive(false);
		descriptionName.gameObject.SetActive(true);
		descriptionLvl.gameObject.SetActive(true);
		progress.gameObject.SetActive(true);
		descriptionName.text = LocalizationManager.GetLocalizedString((currentModel.Model as BonusItemModel).GetDefaultLocalizationID(), true);
		// Level and progress both come from the item's value combined with its rarity.
		descriptionLvl.text = string.Format(LocalizationManager.GetLocalizedString(lvlString, true), BonusItemModel.GetLevel(currentModel.Value, (currentModel.Model as BonusItemModel).RareValue));
		progress.value = BonusItemModel.GetProgress(currentModel.Value, (currentModel.Model as BonusItemModel).RareValue);
	}
	
	public int RemoveItem(BonusPanelItem bonusPanelItem)
	{
		items.Remove(bonusPanelItem.gameObject);
		// The index is read before removal so it can drive the renumbering and be returned.
		int bonusIndex = IndexFinder.FindIndex(models, bonusPanelItem.BonusItem);
		models.Remove(bonusPanelItem.BonusItem);
		// Names above the removed index move down by one; for example, names 0,1,2,3 with item 1
		// removed become 0,1,2. Every item name must parse as an integer.
		for (int i = 0; i < items.Count; i++)
		{
			int itemIndex = int.Parse(items[i].name);
			if (itemIndex > bonusIndex)
			{
				items[i].name = (itemIndex - 1).ToString();
			}
		}
		// Destroyed immediately so the object is gone within this frame.
		DestroyImmediate(bonusPanelItem.gameObject);

		return bonusIndex;
	}

	/// <summary>
	/// Adds to the player's inventory as well as to the view, and renders the new model at the last
	/// index; pass false for withReposition to batch several adds before one grid reposition.
	/// </summary>
	public GameObject AddItem(BonusInventoryItem item, int pos = -1, bool withReposition = true)
	{
		PlayerController.Instance.Inventory.AddInventoryItem(item);
		models.Add(item);
		int index = models.Count - 1;
		GameObject newGO = UpdateItemImage(index, pos);

		if (withReposition)
		{
			scrollGrid.Reposition();
		}

		// Called for its side effects, which include hiding the skill tooltip.
		OnScrollPositionChanged();
		return newGO;
	}

	public void HighlightBonusSlots(SkinBonusSlotItem bonusSlot, BonusPanelItem.State prevState)
	{
		// Dragging from a slot highlights only that slot; otherwise all slots are highlighted. In
		// both branches, a slot already held by the fuse tooltip takes precedence.
		if (prevState == BonusPanelItem.State.BonusSlot)
		{
            if (FuseToolTip.curItem != null)
			{
                (ViewController as ChooseSkinView).skinShopPanel.skinInfo.bonusSlots.HighlightBonusSlot(FuseToolTip.curItem);
			}
			else
			{
                (ViewController as ChooseSkinView).skinShopPanel.skinInfo.bonusSlots.HighlightBonusSlot(bonusSlot);
			}
		}
		else
		{
            if (FuseToolTip.curItem != null)
			{
                (ViewController as ChooseSkinView).skinShopPanel.skinInfo.bonusSlots.HighlightBonusSlot(FuseToolTip.curItem);
			}
			else
			{
                (ViewController as ChooseSkinView).skinShopPanel.skinInfo.bonusSlots.HighlightBonusSlots();
			}
		}
		
		// When coming from the fuse state, the grid is left where it is.
		if (prevState != BonusPanelItem.State.Fuse)
		{			
			HighlightSkillGrid();
		}
	}

	public void UnhighlightBonusSlots()
	{
        (ViewController as ChooseSkinView).skinShopPanel.skinInfo.bonusSlots.UnhighlightBonusSlot();
        (ViewController as ChooseSkinView).skinShopPanel.skinInfo.bonusSlots.UnhighlightBonusSlots();

		UnhighlightSkillGrid();
	}

	public void HighlightSkillGrid()
	{
		// Reparents the grid and both description labels under the fuse tooltip;
		// UnhighlightSkillGrid puts them back under the scroll view and this panel.
		scrollGrid.transform.parent = FuseToolTip.transform;
		scrollGrid.transform.UpdateChildWidgetsParents();
		descriptionLvl.transform.parent = FuseToolTip.transform;
		descriptionLvl.ParentHasChangedWithChilds();
		descriptionName.transform.parent = FuseToolTip.transform;
		descriptionName.ParentHasChangedWithChilds();
	}

	public void UnhighlightSkillGrid()
	{
		// Restores the parents that HighlightSkillGrid changed, and follows each move with the
		// same widget parent refresh calls.
		scrollGrid.transform.parent = itemsScroll.transform;
		scrollGrid.transform.UpdateChildWidgetsParents();
		descriptionLvl.transform.parent = transform;
		descriptionLvl.ParentHasChangedWithChilds();
		descriptionName.transform.parent = transform;
		descriptionName.ParentHasChangedWithChilds();
	}
}
