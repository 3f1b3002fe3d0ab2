/*
 * One entry in the modification panel: it draws the hero's skeleton with every slot blanked except
 * the slot of its own modification. Dragging makes a clone with the same model and preview but no
 * background or badge. While the clone is dragged, the original's preview is turned off. However
 * the drag ends, the clone is destroyed and the original preview returns. A drop that reparents
 * also hands the original to the panel to select and toggle. Visibility follows the skin's used
 * modifications.
 */
using System;
using UnityEngine;

public class SkinModificationsPanelItem : MonoBehaviourEx, IScrollShopPanelItem<SkinModificationModel>
{
	public UISpineWidget spineWidget;
	public GameObject newElement;
	public UIDragDropItemWithEvents dragDrop;
	public GameObject itemBackground;
	public UIEventTrigger EventTrigger;

	SkinModificationsPanel panel;
	SkinModificationModel model;
	bool focused = false;
	SkinModificationsPanelItem original;

	public SkinModificationsPanelItem Original {
		get {
			return original;
		}
	}

	public SkinModificationModel Model {
		get {
			return this.model;
		}
	}

	public GameObject GetScaleObject ()
	{
		return gameObject;
	}

	public void SetFocused ()
	{
		// Dragging is enabled only while focused; repeated calls change nothing.
		if (this.focused) {
			return;
		}
		dragDrop.enabled = true;
		this.focused = true;
	}

	public void SetUnfocused ()
	{
		if (!this.focused) {
			return;
		}
		dragDrop.enabled = false;
		this.focused = false;
	}

	public bool IsFocused ()
	{
		return this.focused;
	}

	public void Init (ScrollShopPanel<SkinModificationModel> panel, SkinModificationModel item)
	{
		this.panel = panel as SkinModificationsPanel;
		this.model = item;
		this.spineWidget.skeletonDataAsset = ElementsFactory.Instance.GetHeroSkeletonAnimationDataAsset(this.panel.skinModel.HeroPrefab);
		this.spineWidget.Initialize (true);
		this.spineWidget.ReInit ();
		this.spineWidget.Skeleton.SetToSetupPose ();
		this.spineWidget.AnimationState.SetAnimation (0, "animation", true);

		// Blanks the four element slots with the hero's empty attachments before showing this
		// modification in its own slot.
		SetEmptyAttachment (this.spineWidget, SkinModificationModel.Elements.Body);
		SetEmptyAttachment (this.spineWidget, SkinModificationModel.Elements.Head);
		SetEmptyAttachment (this.spineWidget, SkinModificationModel.Elements.Face);
		SetEmptyAttachment (this.spineWidget, SkinModificationModel.Elements.Weapon);

		this.spineWidget.Skeleton.SetAttachment (item.Element.SkeletonSlotName(), item.SpriteName);
		UpdateOnOffStatus ();
		// Removing before adding keeps a single clone handler when Init runs again for the same
		// item.
		dragDrop.OnCloneItem -= OnClone;
		dragDrop.OnCloneItem += OnClone;
	}

	private void OnClone(GameObject cloneGO)
	{
		// Hides the original's preview while its copy is dragged.
		this.spineWidget.enabled = false;

		var cloneItem = cloneGO.GetComponent<SkinModificationsPanelItem> ();
		cloneItem.model = model;
		cloneItem.original = this;
		cloneItem.panel = panel;
		cloneItem.spineWidget.skeletonDataAsset = ElementsFactory.Instance.GetHeroSkeletonAnimationDataAsset(panel.skinModel.HeroPrefab);
		cloneItem.spineWidget.Initialize (true);
		cloneItem.spineWidget.ReInit ();
		cloneItem.spineWidget.Skeleton.SetToSetupPose ();
		cloneItem.spineWidget.AnimationState.SetAnimation (0, "animation", true);

		SetEmptyAttachment (cloneItem.spineWidget, SkinModificationModel.Elements.Body);
		SetEmptyAttachment (cloneItem.spineWidget, SkinModificationModel.Elements.Head);
		SetEmptyAttachment (cloneItem.spineWidget, SkinModificationModel.Elements.Face);
		SetEmptyAttachment (cloneItem.spineWidget, SkinModificationModel.Elements.Weapon);

		cloneItem.spineWidget.Skeleton.SetAttachment (model.Element.SkeletonSlotName(), model.SpriteName);

		// The clone itself must not clone again when it is dragged.
		cloneGO.GetComponent<UIDragDropItemWithEvents> ().cloneOnDrag = false;

		cloneItem.itemBackground.SetActive (false);
		cloneItem.newElement.SetActive (false);
		cloneItem.GetComponent<UIDragDropItemWithEvents> ().OnReparentAfterDrag += cloneItem.OnReparentAfterDrag;
		cloneItem.GetComponent<UIDragDropItemWithEvents> ().OnNotReparentAfterDrag += cloneItem.OnNotReparentAfterDrag;
	}

	public void OnNotReparentAfterDrag ()
	{
		this.original.spineWidget.enabled = true;
		Destroy (this.gameObject);
	}

	public void OnReparentAfterDrag ()
	{
		// Cleans up first, then passes the original item to the panel, which looks it up by object
		// name to select and toggle it.
		OnNotReparentAfterDrag ();
		panel.ModificationsSwap (this.original.gameObject);
	}

	public static string GetAttachmentEmptyName (SkinModel skinModel, SkinModificationModel.Elements el)
	{
		// For example, hero prefab ninja with Elements.Head gives char_ninja_empty_head.
		return String.Format ("char_{0}_empty_{1}", skinModel.HeroPrefab, el.ToString ().ToLower ());
	}

	void SetEmptyAttachment (UISpineWidget spine, SkinModificationModel.Elements el)
	{
		var slotName = el.SkeletonSlotName();
		// Skeletons without this slot are left unchanged.
		if (spine.Skeleton.FindSlot (slotName) != null) {
			spine.Skeleton.SetAttachment (slotName, GetAttachmentEmptyName (panel.skinModel, el));
		}
	}

	public void UpdateOnOffStatus ()
	{
		bool active = false;
		bool newElementActive = false;

		var usedSkinModifications = panel.data.UsedSkinModifications;
		// A default item is visible only while some used modification occupies the same element.
		// An owned item is visible only while it is not in use, and it shows the new badge until
		// its path appears in the history.
		if (Model.IsDefault) {
			for (var i = 0; i < usedSkinModifications.Count; i++) {
				SkinModificationModel skinModificationModel = CurrentGameState.Instance.GetModel<SkinModificationModel>(usedSkinModifications [i]);
				if (skinModificationModel.Element == Model.Element) {
					active = true;
					break;
				}
			}
		} else {
			active = !usedSkinModifications.Contains (Model.GetFullPath());
			newElementActive = !panel.data.UsedSkinModificationsHistory.Contains (Model.GetFullPath ());
		}
		gameObject.SetActive (active);
		newElement.SetActive (newElementActive);
	}
}
