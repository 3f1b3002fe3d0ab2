/*
 * Represents one bonus slot of a skin, holding at most one BonusInventoryItem and the
 * BonusPanelItem visual that shows it. Init spawns the visual from a template, and UpdateView
 * stores the slot index and BonusSlots controller and draws the level and progress. HidePreview,
 * AddItem and RemoveItem reuse those stored values, so UpdateView must run before them. Dragging a
 * bonus over an occupied slot starts a one-second timer that highlights the slot and may show the
 * fuse tooltip. A drop goes through AddItem, which returns any previous item to the bonus shop and
 * writes the change into the current skin's data through the skin shop panel.
 */
using System;
using UnityEngine;

public class SkinBonusSlotItem : MonoBehaviourEx
{
    public UIProgressBar progress;
    public UILabel levelLabel;
    public BonusPanelItem template;
    public UISprite focus;
    public SkinBonusSlotContainer container;

    /// <summary>
    /// Only UpdateView sets this, so it is 0 until the first UpdateView call.
    /// </summary>
    int slotIndex;

    public int SlotIndex
    {
        get { return slotIndex; }
    }

    /// <summary>
    /// Stored by UpdateView and used by ShowFuse and by the later UpdateView calls in HidePreview,
    /// AddItem and RemoveItem.
    /// </summary>
    BonusSlots controller;

    BonusInventoryItem item;
    public BonusInventoryItem Item
    {
        get { return item; }
    }

    BonusPanelItem bonusPanelItem;
    public BonusPanelItem BonusPanelItem
    {
        get { return bonusPanelItem; }
    }

    public GameObject lockSprite;

    public bool BlockTooltip;

    public void Init(BonusInventoryItem item)
    {
        this.item = item;
        // Points the container back at this slot before any item is added, including for empty
        // slots.
        container.SkinBonusSlot = this;
        if (item != null)
        {
            // The visual is created under the container and bound to the bonus shop panel, which
            // needs the owning view to be a ChooseSkinView.
            bonusPanelItem = GameObject.Instantiate(template, container.transform).GetComponent<BonusPanelItem>();
            BonusPanelItem.transform.localPosition = Vector3.zero;
            BonusPanelItem.gameObject.SetActive(true);
            BonusPanelItem.Init((ViewController as ChooseSkinView).bonusShopPanel, item);
            BonusPanelItem.SetStartingState(BonusPanelItem.State.BonusSlot);
        }
    }

    public void UpdateView(BonusSlots controller, int slotIndex, bool isSkinOpened = true)
    {
        this.slotIndex = slotIndex;
        this.controller = controller;
        if (Item != null)
        {
            progress.gameObject.SetActive(true);
            levelLabel.gameObject.SetActive(true);

            BonusItemModel model = Item.Model as BonusItemModel;
            // A negative level counts as no level: the bar is emptied and the label left blank.
            int level = BonusItemModel.GetLevel(Item.Value, model.RareValue);

            if (0 <= level)
            {
                progress.value = BonusItemModel.GetProgress(Item.Value, model.RareValue);
                levelLabel.text = String.Format("LVL {0}", level);
            }
            else
            {
                progress.value = 0.0f;
                levelLabel.text = string.Empty;
            }
        }
        else
        {
            progress.gameObject.SetActive(false);
            levelLabel.gameObject.SetActive(false);
        }

        lockSprite.SetActive(!isSkinOpened);
    }

    /// <summary>
    /// Previews the merge without changing Item; HidePreview restores the real value. Requires Item
    /// to be non-null.
    /// </summary>
    public void ShowPreview(BonusPanelItem bonusPanelItem)
    {
        // Same-name bonuses add their full value and others add 45%. For example, Item.Value 10
        // plus a different bonus of value 4 previews 10 + 1.8 = 11.8.
        float previewValue = Item.Value;

        if (bonusPanelItem.BonusItem.ItemName == this.Item.ItemName)
        {
            previewValue += bonusPanelItem.BonusItem.Value;
        }
        else
        {
            previewValue += bonusPanelItem.BonusItem.Value * 0.45f;
        }

        int previewLevel = BonusItemModel.GetLevel(previewValue, (this.Item.Model as BonusItemModel).RareValue);
        progress.value = BonusItemModel.GetProgress(previewValue, (this.Item.Model as BonusItemModel).RareValue);
        levelLabel.text = String.Format("LVL {0}", previewLevel);
    }

    public void HidePreview()
    {
        // isSkinOpened takes its default of true here, so this also hides the lock sprite.
        UpdateView(controller, this.SlotIndex);
    }

    public void AddItem(BonusPanelItem bonusPanelItem)
    {
        // When the slot is occupied, the old item goes back into the bonus shop at the dragged
        // item's original sibling index. The old visual slides to that position over 0.1s and is
        // then destroyed, and its bonus is removed from the skin data before the new one is added.
        if (this.BonusPanelItem != null)
        {
            var beginGo = (ViewController as ChooseSkinView).bonusShopPanel.AddItem(Item, bonusPanelItem.Original.transform.GetSiblingIndex(), false);
            var curItem = this.BonusPanelItem.gameObject;
            LeanTween.move(curItem, bonusPanelItem.Original.transform.position, 0.1f).setOnComplete(() =>
            {
                Destroy(curItem);
            });
            this.BonusPanelItem.SetStartingState(BonusPanelItem.State.Dragging);
            (ViewController as ChooseSkinView).skinShopPanel.RemoveBonus(slotIndex);
        }

        // Centres the dropped visual and resets its scale within its current parent.
        bonusPanelItem.transform.localPosition = Vector3.zero;
        bonusPanelItem.transform.localScale = Vector3.one;
        this.bonusPanelItem = bonusPanelItem;
        this.item = this.BonusPanelItem.BonusItem;
        (ViewController as ChooseSkinView).skinShopPanel.AddBonus(Item, SlotIndex);
        UpdateView(controller, this.SlotIndex);
    }

    /// <summary>
    /// Clears the references only; the visual object itself is not destroyed here.
    /// </summary>
    public int RemoveItem()
    {
        this.bonusPanelItem = null;
        this.item = null;
        UpdateView(controller, this.SlotIndex);
        return this.SlotIndex;
    }

    public void ActivateSlotCollider()
    {
        this.GetComponent<BoxCollider>().enabled = true;
        if (BonusPanelItem != null)
        {
            BonusPanelItem.gameObject.GetComponent<BoxCollider>().enabled = true;
        }
        
    }

    public void DeactivateSlotCollider()
    {
        this.GetComponent<BoxCollider>().enabled = false;
        if (BonusPanelItem != null)
        {
            BonusPanelItem.gameObject.GetComponent<BoxCollider>().enabled = false;
        }
    }

    public void OnDragOver(GameObject dragged)
    {
        // Ignores null objects, objects without a BonusPanelItem, and items whose previous state
        // is BonusSlot.
        if (dragged == null || dragged.GetComponent<BonusPanelItem>() == null || dragged.GetComponent<BonusPanelItem>().PrevState == BonusPanelItem.State.BonusSlot) return;
        focus.gameObject.SetActive(true);
        draggedItem = dragged.GetComponent<BonusPanelItem>().BonusItem;

        if (BonusPanelItem != null)
        {
            // The timer starts only when the slot already holds an item. Its id is kept so
            // OnDragOut can cancel it before it fires.
            dragTimeTween = LeanTween.delayedCall(1.0f, ShowFuse).uniqueId;
        }
    }

    /// <summary>
    /// -1 means no timer is pending.
    /// </summary>
    int dragTimeTween = -1;
    /// <summary>
    /// Set when ShowFuse fires, so the next OnDragOut leaves the focus highlight on; that OnDragOut
    /// then clears the flag.
    /// </summary>
    bool fuseShowFromTween = false;

    void ShowFuse()
    {
        dragTimeTween = -1;
        Debug.Log("ShowFuse");
        fuseShowFromTween = true;
        controller.UnhighlightBonusSlots();
        controller.HighlightBonusSlot(this);
        // BlockTooltip suppresses only the tooltip; the highlight above still changes.
        if (!BlockTooltip)
        {
            BonusPanelItem.panel.FuseToolTip.Show(this, draggedItem, true);
        }
    }

    BonusInventoryItem draggedItem;
    public void OnDragOut(GameObject dragged)
    {
        if (dragged == null || dragged.GetComponent<BonusPanelItem>() == null || dragged.GetComponent<BonusPanelItem>().PrevState == BonusPanelItem.State.BonusSlot) return;

        if (dragTimeTween != -1)
        {
            LeanTween.cancel(dragTimeTween);
            dragTimeTween = -1;
        }

        if (!fuseShowFromTween)
        {
            focus.gameObject.SetActive(false);
        }

        fuseShowFromTween = false;
    }


    public void OnFuse()
    {
        // Pops the slot to 1.25 scale over 0.15s with an overshooting ease, then returns it to 1
        // over another 0.15s.
        var seq = LeanTween.sequence(true);
        seq.append(LeanTween.scale(this.gameObject, Vector3.one * 1.25f, 0.15f).setEaseOutBack());
        seq.append(LeanTween.scale(this.gameObject, Vector3.one, 0.15f));
    }
}
