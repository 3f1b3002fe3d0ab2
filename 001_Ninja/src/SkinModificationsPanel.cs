/*
 * Scrolling shop panel that lists modifications for the skin chosen in
 * ChooseSkinModificationsView. UpdateView builds the list from the skin's default modifications,
 * followed by the ones the player owns. It shows the description of the selected item. Clicking
 * the selected item, or dropping a dragged copy, toggles that modification on the skin through
 * PlayerController. The panel then refreshes every item's visibility and moves any removed items
 * to the skin image.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinModificationsPanel : ScrollShopPanel<SkinModificationModel>
{
	public UILabel description;

	[System.NonSerialized]
	public SkinData data;

	[System.NonSerialized]
	public SkinModel skinModel;

	public void Init (ChooseSkinModificationsView chooseSkinModificationsView, SkinModel skinModel)
	{
		this.skinModel = skinModel;
		base.Init (chooseSkinModificationsView);
	}

	protected override void UpdateView ()
	{
		base.UpdateView ();
		// Uses the view's current skin, not the skinModel field passed to Init.
		var chooseSkinModificationsView = wnd as ChooseSkinModificationsView;
		var skinModel = chooseSkinModificationsView.currentModel;
		this.data = skinModel.GetData ();
		this.models = CurrentGameState.Instance.GetAllModelsInGroup<SkinModificationModel>(SkinModificationModel.Path).FindAll((e) => {
			return e.SkinID == skinModel.GetFullPath () && e.IsDefault;
		});
		List<InventoryModel.Item> ownedModifications = PlayerController.Instance.Inventory.GetSkinModifications(skinModel.GetFullPath ());
		ownedModifications.ForEach ((e) => {
			this.models.Add(e.Model as SkinModificationModel);
		});
		// Takes the first model's sprite, so the list must not be empty here.
		UpdateItemsImages (this.models [0].SpriteName);
		this.scrollGrid.Reposition ();
	}

	protected override string GetModelPresentation (SkinModificationModel item, int index)
	{
		return item.SpriteName;
	}

	protected override void InitCurrentItem (bool withFullInit)
	{
		// Shows the description only when an item is selected; -1 means no selection.
		if (this.currentModelIndex != -1 && currentModel != null) {
			description.text = LocalizationManager.GetLocalizedString (currentModel.GetDefaultLocalizationID (), true);
			description.gameObject.SetActive (true);
		} else {
			description.gameObject.SetActive (false);
		}
	}

	protected override void InitItem (SkinModificationModel item, GameObject go)
	{
		
	}

	public void ModificationsSwap (GameObject item)
	{
		// Selects the model whose sprite name matches the dropped item's object name; with no
		// match, the previous index stays.
		for (var i = 0; i < models.Count; i++) {
			if (this.GetModelPresentation (this.models [i], i) == item.name) {
				this.currentModelIndex = i;
				break;
			}
		}
		description.gameObject.SetActive (false);
		this.OnModificationClick (item);
		this.scrollGrid.GetComponent<UICenterOnChild> ().CenterOn (this.scrollGrid.GetComponent<UICenterOnChild> ().centeredObject.transform, false);
	}

	public void OnModificationClick (GameObject item)
	{
		// Acts only when the clicked item is the current model, so clicks on other items do
		// nothing.
		if (this.currentModel != null && item != null && this.currentModel.SpriteName == item.name) {
			
			var deletedItems = PlayerController.Instance.OnOffSkinModification (data, currentModel);
			UpdateAllStatuses ();
			Transform item2Reposition = MoveDeletedItems (deletedItems);
			RepositionAfterDragDrop (item2Reposition);
			this.scrollGrid.Reposition ();
		}
	}

	void UpdateAllStatuses ()
	{
		for (var i = 0; i < this.items.Count; i++) {
			SkinModificationsPanelItem itemComp = items [i].GetComponent<SkinModificationsPanelItem> ();
			itemComp.UpdateOnOffStatus ();
		}
	}

	/// <summary>
	/// Moves each item whose model path is in the removed list to the skin image's position. When
	/// several match, only the last one is returned for repositioning.
	/// </summary>
	Transform MoveDeletedItems (List<string> deletedItems)
	{
		Transform item2Reposition = null;
		for (var i = 0; i < this.items.Count; i++) {
			if (deletedItems.Contains (items[i].GetComponent<SkinModificationsPanelItem>().Model.GetFullPath())) {
				items [i].transform.position = (this.ViewController as ChooseSkinModificationsView).skinImage.transform.position;
				item2Reposition = items [i].transform;
			}
		}
		return item2Reposition;
	}
}
