/*
 * Drives one draggable bonus icon in the skin window, which sits either in the bonus scroll list
 * or in a skin bonus slot. Dragging makes the drag component clone the icon. OnClone puts the
 * clone in Dragging and hides the original as DraggingOriginal. When the drop ends,
 * OnStopDragDroping on the clone reads its new parent and then sells the bonus, fuses it, moves it
 * into a slot, returns it to the scroll or restores the original. The clone keeps a link to its
 * original and records in prevState where the drag began. OnDrag, OnPress and OnClick add pulsing,
 * the skill tooltip and tap-to-equip.
 */
using System;
using DevToDev;
using UnityEngine;

public class BonusPanelItem : MonoBehaviourEx, IScrollShopPanelItem<BonusInventoryItem>
{
	public enum State
	{
		Scroll,
		BonusSlot,
		Dragging,
		DraggingOriginal,
		Fuse
	}

	/// <summary>
	/// State the item had when a drag began; a clone gets it copied from the original's CurState in
	/// OnClone, and the drop handling branches on it.
	/// </summary>
	[SerializeField]
	private State prevState;

	[SerializeField]
	private State curState;

	/// <summary>
	/// Set only on clones, in OnClone; this is the item the drag started from, which each drop
	/// outcome restores, removes or hands back to PrevState.
	/// </summary>
	[SerializeField]
	private BonusPanelItem original;

	[SerializeField]
	public BonusShopPanel panel;

	/// <summary>
	/// The slot this item sits in; it is read from the parent's SkinBonusSlotContainer whenever
	/// CurState is set to BonusSlot.
	/// </summary>
	[SerializeField]
	private SkinBonusSlotItem bonusSlot;

	public UISprite sprite;

	public UIDragDropItemWithEvents dragDrop;

	public UIDragDropContainer dragDropContainer;

	public UIDragScrollView dragScroll;

	public UICenterOnClick centerOnClick;

	public GameObject backgroundInScroll;

	public Transform sellArea;

	public Transform fuseArea;

	public Transform scrollArea;

	public Transform bonusSlotsParentArea;

	public Transform dragDropContainerArea;

	private BonusInventoryItem bonusItem;

	private bool focused;

	private bool isPulsing;

	public bool BlockClick;

	/// <summary>
	/// When false, the next Remove skips recentering on the last scroll child; it is cleared when a
	/// clone is dropped on an occupied slot and set back to true at the end of Remove.
	/// </summary>
	private bool shift = true;

	public State PrevState
	{
		get
		{
			return prevState;
		}
	}

	public State CurState
	{
		get
		{
			return curState;
		}
		set
		{
			curState = value;
			// The drop container reparents onto whatever parent the item has at the moment the
			// state changes.
			dragDropContainer.reparentTarget = transform.parent;
			// Each case sets the drag, scroll and centering components for that state; Fuse has no
			// case and falls to the default, which throws.
			switch (value)
			{
			case State.Scroll:
				centerOnClick.enabled = true;
				dragDropContainer.enabled = false;
				backgroundInScroll.SetActive(true);
				sprite.gameObject.SetActive(true);
				dragScroll.enabled = true;
				dragDrop.restriction = UIDragDropItem.Restriction.Vertical;
				dragDrop.enabled = true;
				break;
			case State.BonusSlot:
				bonusSlot = transform.parent.GetComponent<SkinBonusSlotContainer>().SkinBonusSlot;
				gameObject.name = "BonusSlotPanelItem";
				centerOnClick.enabled = false;
				dragDropContainer.enabled = true;
				backgroundInScroll.SetActive(false);
				sprite.gameObject.SetActive(true);
				dragScroll.enabled = false;
				dragDrop.restriction = UIDragDropItem.Restriction.None;
				dragDrop.enabled = true;
				break;
			case State.Dragging:
				centerOnClick.enabled = false;
				dragDropContainer.enabled = false;
				backgroundInScroll.SetActive(false);
				sprite.gameObject.SetActive(true);
				dragScroll.enabled = false;
				// Only a clone taken from the scroll animates back to normal scale, which works
				// because OnClone sets clone.prevState before this setter runs.
				if (prevState == State.Scroll)
				{
					LeanTween.scale(gameObject, Vector3.one, 0.1f);
				}
				break;
			case State.DraggingOriginal:
				centerOnClick.enabled = false;
				// The original hides its icon while a copy is dragged, keeping its scroll
				// background only if it came from the scroll list.
				sprite.gameObject.SetActive(false);
				dragDropContainer.enabled = true;
				if (PrevState == State.Scroll)
				{
					backgroundInScroll.SetActive(true);
				}
				else if (PrevState == State.BonusSlot)
				{
					backgroundInScroll.SetActive(false);
				}
				dragScroll.enabled = false;
				break;
			default:
				throw new ArgumentOutOfRangeException("StartingState", value, null);
			}
		}
	}

	public BonusPanelItem Original
	{
		get
		{
			return original;
		}
	}

	public BonusInventoryItem BonusItem
	{
		get
		{
			return bonusItem;
		}
	}

	public event Action OnItemDropped;

	public event Action OnItemClicked;

	public GameObject GetScaleObject()
	{
		return gameObject;
	}

	public void Init(ScrollShopPanel<BonusInventoryItem> panel, BonusInventoryItem item)
	{
		this.panel = (BonusShopPanel)panel;
		bonusItem = item;
		// Clearing OnItemClicked keeps a reused item from firing handlers that were added for an
		// earlier item.
		OnItemClicked = null;
		BonusItemModel bonusItemModel = item.Model as BonusItemModel;
		UIAtlas atlas = bonusItemModel.SpriteCollection.UIAtlas();
		// The current atlas is kept when the model's sprite collection yields none.
		if (atlas != null)
		{
			sprite.atlas = atlas;
		}
		sprite.spriteName = bonusItemModel.SpriteName;
		sprite.MakePixelPerfect();
		Subscribe();
	}

	public void SetFocused()
	{
		if (!focused)
		{
			focused = true;
		}
	}

	public void SetUnfocused()
	{
		if (focused)
		{
			focused = false;
		}
	}

	public bool IsFocused()
	{
		return focused;
	}

	public void SetStartingState(State state)
	{
		// Both states start equal, so the first drag records this state as where it began.
		prevState = (CurState = state);
	}

	private void OnClone(GameObject cloneGO)
	{
		panel.SkillTooltip.Hide();
		BonusPanelItem clone = cloneGO.GetComponent<BonusPanelItem>();
		clone.bonusItem = bonusItem;
		clone.original = this;
		// The clone must not spawn further clones while it is dragged; OnStopDragDroping turns
		// this back on once it lands.
		cloneGO.GetComponent<UIDragDropItemWithEvents>().cloneOnDrag = false;
		clone.Subscribe();
		// The clone's prevState must be set before its CurState, because the Dragging case reads
		// it, and before the original turns DraggingOriginal, so it holds the state the drag began
		// in.
		clone.prevState = CurState;
		clone.CurState = State.Dragging;
		CurState = State.DraggingOriginal;
		panel.HighlightBonusSlots(bonusSlot, clone.prevState);
		panel.SellTooltip.Show(BonusItem);
		// An open fuse tooltip is refreshed with the dragged bonus as the candidate.
		if (panel.FuseToolTip.curItem != null)
		{
			panel.FuseToolTip.Show(panel.FuseToolTip.curItem, BonusItem, false);
		}
		panel.RaiseOnItemCloned(cloneGO);
	}

	protected void Subscribe()
	{
		// Removing before adding keeps each handler attached once, since Subscribe runs in Init
		// and again on every clone.
		dragDrop.OnCloneItem -= OnClone;
		dragDrop.OnCloneItem += OnClone;
		dragDrop.OnReparentAfterDrag -= OnStopDragDroping;
		dragDrop.OnReparentAfterDrag += OnStopDragDroping;
		dragDrop.OnNotReparentAfterDrag -= OnStopDragDroping;
		dragDrop.OnNotReparentAfterDrag += OnStopDragDroping;
	}

	private void OnStopDragDroping()
	{
		LeanTween.cancel(gameObject);
		transform.localScale = Vector3.one;
		GetComponent<UIDragDropItemWithEvents>().cloneOnDrag = true;
		// Hides the fuse tooltip when it shows this item's slot and the item landed neither in the
		// drop container area nor back in that same slot's container.
		if (panel.FuseToolTip.curItem == bonusSlot && ((transform.parent != dragDropContainerArea && transform.parent.name != "Container") || (transform.parent.name == "Container" && transform.parent.GetComponent<SkinBonusSlotContainer>().SkinBonusSlot != bonusSlot)))
		{
			panel.FuseToolTip.Hide();
		}
		// The checks below are separate ifs that each test the current parent, and all of them
		// reach the shared cleanup at the end unless the parent is null.
		if (transform.parent == sellArea)
		{
			panel.SellTooltip.Sell();
			UnityEngine.Object.Destroy(gameObject);
			Original.Remove();
		}
		if (transform.parent == scrollArea)
		{
			// A scroll item dropped back on the scroll simply reappears; a slot item dropped there
			// is moved into the list.
			if (PrevState == State.Scroll)
			{
				Original.CurState = State.Scroll;
				UnityEngine.Object.Destroy(gameObject);
			}
			if (PrevState == State.BonusSlot)
			{
				ReturnToScroll(0.3f);
			}
		}
		if (transform.parent == dragDropContainerArea)
		{
			if (PrevState == State.BonusSlot)
			{
				// From a slot: with the fuse tooltip open, the slot keeps its bonus; otherwise the
				// drop takes the bonus out of the slot into the scroll.
				if (panel.FuseToolTip.IsActive)
				{
					Original.CurState = State.BonusSlot;
					UnityEngine.Object.Destroy(gameObject);
				}
				else
				{
					ReturnToScroll(0.1f);
				}
			}
			else
			{
				Original.CurState = PrevState;
				UnityEngine.Object.Destroy(gameObject);
			}
		}
		if (transform.parent == fuseArea)
		{
			// The handler is attached only around this fuse attempt, so the analytics event is
			// sent only when this attempt runs short of gold.
			PlayerController.Instance.PlayerInfo.OnNotEnoughGold += OnNotEnoughGoldForFuse;
			if (panel.FuseToolTip.CanFuse(bonusItem))
			{
				panel.FuseToolTip.Fuse(BonusItem);
				panel.FuseToolTip.curItem.OnFuse();
				UnityEngine.Object.Destroy(gameObject);
				Original.Remove();
			}
			else
			{
				Original.CurState = Original.PrevState;
				UnityEngine.Object.Destroy(gameObject);
			}
			PlayerController.Instance.PlayerInfo.OnNotEnoughGold -= OnNotEnoughGoldForFuse;
			if (this.OnItemDropped != null)
			{
				this.OnItemDropped();
			}
		}
		// With no parent left, the slot handling and the shared cleanup below are skipped.
		if (transform.parent == null)
		{
			return;
		}
		if (transform.parent.name == "Container")
		{
			if (PrevState == State.BonusSlot)
			{
				Original.CurState = State.BonusSlot;
				UnityEngine.Object.Destroy(gameObject);
			}
			else if (PrevState == State.Scroll)
			{
				// A scroll item dropped on a slot: the clone itself becomes the slot's item,
				// switches to BonusSlot in both states, and the scroll original is removed.
				SkinBonusSlotItem skinBonusSlot = transform.parent.GetComponent<SkinBonusSlotContainer>().SkinBonusSlot;
				if (skinBonusSlot.BonusPanelItem != null)
				{
					// Replacing an occupied slot's bonus keeps the scroll from recentering when
					// the original is removed.
					Original.shift = false;
				}
				bool reshowFuseTooltip = false;
				// The tooltip is hidden around AddItem and shown again for bonusSlot, which the
				// CurState setter has just pointed at the new slot.
				if (panel.FuseToolTip.curItem == skinBonusSlot)
				{
					panel.FuseToolTip.Hide();
					reshowFuseTooltip = true;
				}
				skinBonusSlot.AddItem(this);
				CurState = prevState = State.BonusSlot;
				Original.Remove();
				if (reshowFuseTooltip)
				{
					panel.FuseToolTip.Show(bonusSlot);
				}
			}
		}
		panel.UnhighlightBonusSlots();
		panel.SellTooltip.Hide();
		panel.FuseToolTip.ResetFuseArea();
	}

	/// <summary>
	/// Puts the dropped clone's bonus back into the scroll list and removes the original.
	/// </summary>
	private void ReturnToScroll(float moveTime)
	{
		CurState = prevState = State.Scroll;
		// Converts the clone's drop position to a grid cell: a local x of 250 with a cell width of
		// 100 gives Math.Round(2.5) = 2, since .NET rounds halves to even.
		int gridIndex = (int)Math.Round(scrollArea.InverseTransformPoint(transform.position).x / scrollArea.GetComponent<UIGrid>().cellWidth);
		// Positions left of the grid clamp to index 0; positions past the last child become -1.
		if (gridIndex < 0)
		{
			gridIndex = 0;
		}
		if (gridIndex >= scrollArea.childCount)
		{
			gridIndex = -1;
		}
		// The clone is lifted out of the scroll to fly to the new item's spot. The new item stays
		// hidden and the clone ignores touches until the tween ends, when the clone is destroyed
		// and the new item is shown.
		transform.parent = UIDragDropRoot.root;
		GameObject go = panel.AddItem(BonusItem, gridIndex, true);
		go.SetActive(false);
		GetComponent<BoxCollider>().enabled = false;
		LeanTween.move(gameObject, go.transform.position, moveTime).setOnComplete((Action)delegate
		{
			UnityEngine.Object.Destroy(this.gameObject);
			go.SetActive(true);
			panel.OnScrollPositionChanged();
		});
		// The original still holds PrevState BonusSlot, so Remove clears the slot rather than the
		// scroll.
		Original.Remove();
	}

	private void OnNotEnoughGoldForFuse()
	{
		CustomEventParams customEventParams = new CustomEventParams();
		customEventParams.AddParam("Name", "SkinWindow");
		customEventParams.AddParam("Action", "SkillFusePopup");
		customEventParams.AddParam("Coins", PlayerController.Instance.PlayerInfo.Gold);
		customEventParams.AddParam("Platinum", PlayerController.Instance.PlayerInfo.Crystals);
		Analytics.CustomEvent("UI", customEventParams);
	}

	public void Remove()
	{
		// A slot item frees its slot and tells the skin panel which slot index lost its bonus.
		if (PrevState == State.BonusSlot)
		{
			int slotIndex = bonusSlot.RemoveItem();
			(ViewController as ChooseSkinView).skinShopPanel.RemoveBonus(slotIndex);
			UnityEngine.Object.Destroy(gameObject);
			return;
		}
		bool recenterOnLast = false;
		// When this is the last of several scroll children, the new last child is centered after
		// removal.
		if (shift && transform.GetSiblingIndex() == transform.parent.childCount - 1 && transform.parent.childCount > 1)
		{
			recenterOnLast = true;
		}
		// The index the panel returns is also used as the position among the player's bonus
		// inventory items.
		int index = panel.RemoveItem(this);
		PlayerController.Instance.Inventory.RemoveInventoryItem(ItemModel.ItemType.Bonus, index);
		panel.scrollGrid.Reposition();
		if (recenterOnLast)
		{
			panel.scrollGrid.GetComponent<UICenterOnChild>().CenterOn(panel.scrollGrid.GetChild(panel.scrollGrid.transform.childCount - 1));
		}
		else if (panel.scrollGrid.transform.childCount == 1)
		{
			// With one child left, the position update runs again after 0.1 seconds as well as
			// immediately below.
			LeanTween.delayedCall(panel.gameObject, 0.1f, (Action)panel.OnScrollPositionChanged);
		}
		shift = true;
		panel.OnScrollPositionChanged();
	}

	public void OnClick()
	{
		// Clicks are ignored while the skill tooltip is up.
		if (panel.SkillTooltip.Shown)
		{
			return;
		}
		if (CurState == State.BonusSlot)
		{
			if (panel.FuseToolTip.CanShow(bonusSlot))
			{
				panel.FuseToolTip.Show(bonusSlot);
			}
			else
			{
				panel.FuseToolTip.Hide();
			}
		}
		else if (CurState == State.Scroll && focused && !panel.FuseToolTip.IsActive && !BlockClick)
		{
			// Tap-to-equip works only on the focused scroll item while no fuse tooltip is open and
			// BlockClick is false; it does nothing when no slot is free.
			SkinBonusSlotItem freeBonusSlot = bonusSlotsParentArea.GetComponent<BonusSlots>().GetFreeBonusSlot();
			if (freeBonusSlot != null)
			{
				(ViewController as ChooseSkinView).skinShopPanel.AddBonus(BonusItem, freeBonusSlot.SlotIndex);
				Remove();
				freeBonusSlot.Init(bonusItem);
				freeBonusSlot.UpdateView(bonusSlotsParentArea.GetComponent<BonusSlots>(), freeBonusSlot.SlotIndex, true);
				if (this.OnItemClicked != null)
				{
					this.OnItemClicked();
				}
			}
		}
	}

	public void OnDragOver(GameObject dragged)
	{
		// Hover events are forwarded to the slot only when this item occupies one.
		if (curState == State.BonusSlot)
		{
			bonusSlot.OnDragOver(dragged);
		}
	}

	public void OnDragOut(GameObject dragged)
	{
		if (curState == State.BonusSlot)
		{
			bonusSlot.OnDragOut(dragged);
		}
	}

	public void OnDragEnd(GameObject dragged)
	{
		if (isPulsing)
		{
			isPulsing = false;
			LeanTween.cancel(gameObject);
			LeanTween.scale(gameObject, Vector3.one, 0.3f);
		}
	}

	public void OnDrag()
	{
		if (!dragDrop.enabled)
		{
			return;
		}
		string hoveredName = UICamera.currentTouch.current.name;
		if (UICamera.currentTouch.current.transform.parent != null)
		{
			bool overDropTarget;
			// A target is the sell area, the fuse area, the scroll drag area, a slot item, an item
			// under Grid, or an empty slot template for scroll drags. Scroll drags accept any slot
			// item; slot drags accept only their own slot.
			if (hoveredName == "SellArea" || hoveredName == "FuseArea" || hoveredName == "BonusScrollDrag1" || (hoveredName == "BonusSlotPanelItem" && (PrevState != State.BonusSlot || (UICamera.currentTouch.current.transform.parent.GetComponent<SkinBonusSlotContainer>() != null && bonusSlot == UICamera.currentTouch.current.transform.parent.GetComponent<SkinBonusSlotContainer>().SkinBonusSlot)) || (UICamera.currentTouch.current.GetComponent<BonusPanelItem>() != null && UICamera.currentTouch.current.transform.parent.name == "Grid") || (hoveredName == "BonusSlotTemplate(Clone)" && PrevState != State.BonusSlot)))
			{
				overDropTarget = true;
			}
			else
			{
				overDropTarget = false;
			}
			// Animations restart only when the target flag flips, not on every drag event.
			if (overDropTarget != isPulsing)
			{
				isPulsing = overDropTarget;
				if (!isPulsing)
				{
					LeanTween.cancel(gameObject);
					LeanTween.scale(gameObject, Vector3.one, 0.3f);
				}
				else
				{
					LeanTween.cancel(gameObject);
					// The pulse first shrinks to 0.85 scale in 0.15 s, then ping-pongs toward 1.15
					// endlessly (setRepeat(-1)); stopping it scales back to 1 over 0.3 s.
					LeanTween.scale(gameObject, 0.85f * Vector3.one, 0.15f).setEaseInSine().setOnComplete((Action)delegate
					{
						LeanTween.scale(gameObject, 1.15f * Vector3.one, 0.3f).setEaseInSine().setLoopPingPong().setRepeat(-1);
					});
				}
			}
		}
	}

	public void OnPress(bool press)
	{
		// The skill tooltip stays shown only while the item is pressed and its drag component is
		// enabled.
		if (dragDrop.enabled)
		{
			if (press)
			{
				panel.SkillTooltip.Show(this);
			}
			else
			{
				panel.SkillTooltip.Hide();
			}
		}
	}
}
