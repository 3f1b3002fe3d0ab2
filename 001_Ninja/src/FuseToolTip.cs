/*
 * Popup over one bonus slot that describes its bonus and lets another bonus be dropped on it to
 * fuse for gold. Show attaches it to a slot, positions the box and arrow, fills in the text and
 * sets up the price area. Hide undoes this and lets the slot's item be dragged again. A temporary
 * show also closes itself when the fuse area is hidden or reset. Dragging over tooltipArea
 * previews the dragged item on the slot, and Fuse charges gold and adds the bonus at the
 * remembered slot index.
 */
using UnityEngine;

public class FuseToolTip : MonoBehaviourEx
{
	public Transform containerTransform;
	
	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public UILabel powerLabel;
	public UILabel priceLabel;

	public GameObject fuseWithPrice;
	public GameObject fuseWithoutPrice;

	public BonusSlots bonusSlots;
	public GameObject tooltipArea;
	public GameObject focus;
	public UISprite arrow;

	public UIWidget widthWidget;

    /// <summary>
    /// The slot being shown; null whenever IsActive is false.
    /// </summary>
    public SkinBonusSlotItem curItem;
    public bool IsActive;
	/// <summary>
	/// Slot index captured in Show and used by Fuse.
	/// </summary>
	private int slotIndex;
	private bool temporary;
	/// <summary>
	/// True when no fuse price is shown; set by ShowFuseArea and ResetFuseArea.
	/// </summary>
	private bool withoutPrice;

    protected override void Awake()
    {
        base.Awake();


        // Drags onto the tooltip area are routed to the preview handlers.
        tooltipArea.GetComponent<UIEventListener>().onDragOver += OnDragOver;
        tooltipArea.GetComponent<UIEventListener>().onDragOut += OnDragOut;
    }

	public void Show(SkinBonusSlotItem item, BonusInventoryItem fuseItem = null, bool temporary = false)
	{
		// An open tooltip is fully closed first, so the previous slot gets its drag and sprite
		// back.
		if (IsActive)
		{
			HideFuseArea();
			Hide();
		}
		this.temporary = temporary;
		containerTransform.gameObject.SetActive(true);
        if (curItem != null)
        {
            curItem.focus.gameObject.SetActive(false);
        }
		curItem = item;

		// The slot's item cannot be dragged while its tooltip is open, and Hide turns dragging
		// back on. The slot must hold an item.
		curItem.BonusPanelItem.dragDrop.enabled = false;
		curItem.focus.gameObject.SetActive(true);
        IsActive = true;
		slotIndex = item.SlotIndex;

		containerTransform.position = containerTransform.position.X(item.transform.position.x);
		// Centres the box on the slot, then clamps it so the focus stays within the width widget;
		// for example, width 800 and focus 200 allow x from -300 to 300.
		containerTransform.localPosition = containerTransform.localPosition.X(Mathf.Clamp(containerTransform.localPosition.x, -widthWidget.width / 2 + focus.GetComponent<UIWidget>().width / 2f, widthWidget.width / 2 - focus.GetComponent<UIWidget>().width / 2f));

		// If there is room for the arrow to the left of the slot's progress bar, it sits 10 units
		// left of the bar; otherwise it is flipped and placed 10 units to the right.
		if (gameObject.transform.InverseTransformPoint(item.progress.transform.position).x - item.progress.backgroundWidget.width / 2f - arrow.width > -widthWidget.width / 2)
		{
			arrow.flip = UIBasicSprite.Flip.Nothing;
			arrow.pivot = UIWidget.Pivot.TopRight;
			arrow.transform.position = arrow.transform.position.X(gameObject.transform.TransformPoint(new Vector3(gameObject.transform.InverseTransformPoint(item.progress.transform.position).x - item.progress.backgroundWidget.width / 2f - 10f, 0, 0)).x);
		}
		else
		{
			arrow.flip = UIBasicSprite.Flip.Horizontally;
			arrow.pivot = UIWidget.Pivot.TopLeft;
			arrow.transform.position = arrow.transform.position.X(gameObject.transform.TransformPoint(new Vector3(gameObject.transform.InverseTransformPoint(item.progress.transform.position).x + item.progress.backgroundWidget.width / 2f + 10f, 0, 0)).x);
		}
		UpdateTooltip();
		ShowFuseArea(fuseItem);
	}

	private void UpdateTooltip()
	{
		BonusInventoryItem item = curItem.Item;
		titleLabel.text = LocalizationManager.GetLocalizedString((item.Model as BonusItemModel).GetDefaultLocalizationID(), true);
		descriptionLabel.text = LocalizationManager.GetLocalizedString((item.Model as BonusItemModel).Description, true);
		powerLabel.text = (item.Model as BonusItemModel).GetPowerDescription(ControllersContainer.Instance.Game.Bonuses, item);
		fuseWithoutPrice.SetActive(withoutPrice);
		fuseWithPrice.SetActive(!withoutPrice);
	}

	private void ShowFuseArea(BonusInventoryItem item)
	{
		// There is no price when there is no item or its value is zero.
		withoutPrice = (item == null || item.Value == 0);
		fuseWithoutPrice.SetActive(withoutPrice);
		fuseWithPrice.SetActive(!withoutPrice);

		if (!withoutPrice)
		{
			// Shown as a negative amount: value 3.2 rounds to 3, costs 300 and shows as -300.
			priceLabel.text = (-1 * GetFusePrice(item.Value)).ToString();
		}

		curItem.progress.gameObject.UISprite().spriteName = "ui_skills_customisation_progress_pad_bright";
	}

	private void HideFuseArea()
	{
        curItem.progress.gameObject.UISprite().spriteName = "ui_skills_customisation_progress_pad";

		// A temporary tooltip closes completely here, not just the fuse area.
		if (temporary)
		{
			curItem.BonusPanelItem.dragDrop.enabled = true;
			curItem.focus.gameObject.SetActive(false);
			curItem = null;
			IsActive = false;
			containerTransform.gameObject.SetActive(false);
			OnDragOut(null);
			temporary = false;
		}

	}

	public void ResetFuseArea()
	{
		withoutPrice = true;
		fuseWithoutPrice.SetActive(withoutPrice);
		fuseWithPrice.SetActive(!withoutPrice);

		// Clears temporary first, so Hide takes its normal path.
		if (temporary)
		{
			temporary = false;
			Hide();
		}
	}

	private int GetFusePrice(float value)
	{
		// The fuse cost is the value rounded to an integer, times 100.
		return Mathf.RoundToInt(value) * 100;
	}

	public void Fuse(BonusInventoryItem item)
	{
		// Subtracts the price directly; CanFuse does the gold check with the same price.
		PlayerController.Instance.PlayerInfo.Gold -= GetFusePrice(item.Value);
		(ViewController as ChooseSkinView).skinShopPanel.AddBonus(item,slotIndex);
		OnDragOut(null);
		UpdateTooltip();
	}

	public void Hide()
	{
        if (!IsActive)
        {
            return;
        }
		curItem.BonusPanelItem.dragDrop.enabled = true;
		curItem.focus.gameObject.SetActive(false);
		HideFuseArea();
		curItem = null;
        IsActive = false;
		containerTransform.gameObject.SetActive(false);
		OnDragOut(null);
	}

	public bool CanFuse(BonusInventoryItem item)
	{
		// The gold check is keyed by "FuseFor" plus the item name.
		return PlayerController.Instance.PlayerInfo.IsEnoughtGoldFor(GetFusePrice(item.Value), "FuseFor"+item.ItemName);
	}

	public bool CanShow(SkinBonusSlotItem bonusSlot)
	{	
        // False only when this slot is the one already shown.
        return (!IsActive || bonusSlot != curItem);
	}

	public void OnDragOver(GameObject dragged)
	{
		// Ignores dragged objects that are not bonus items; expects the tooltip to be showing,
		// since curItem is used without a check.
		BonusPanelItem bonusItem = dragged.GetComponent<BonusPanelItem>();
		if (bonusItem == null)
			return;
		curItem.ShowPreview(bonusItem);
		focus.SetActive(true);
	}

	public void OnDragOut(GameObject dragged)
	{
        if (curItem != null)
        {
            curItem.HidePreview();
        }
		focus.SetActive(false);
	}
}
