/*
 * Builds one ChestIncubatorWidget per incubator model under a grid. All of them are refreshed
 * whenever an item is added to or removed from the inventory, until DeInit unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChestsWidget : MonoBehaviourEx
{
	#region Properties
	public UIGrid chestsGrid;
	public ChestIncubatorWidget chestchestIncubatorPrefab;

	List<ChestIncubatorWidget> chestIncubators = new List<ChestIncubatorWidget>();

	public List<ChestIncubatorWidget> ChestIncubators
	{
		get
		{
			return chestIncubators;
		}
	}
	#endregion

	#region Methods
	/// <summary>
	/// Models flagged UseMostEmptySlot and the model named "SlotAny" get no widget. The slot number
	/// passed is the index in the full model list, so skipped models leave gaps in the numbering.
	/// </summary>
	public void Init()
	{
		PlayerController.Instance.Inventory.OnInventoryItemAdded += Inventory_OnInventoryItemAdded;
		PlayerController.Instance.Inventory.OnInventoryItemRemoved += Inventory_OnInventoryItemRemoved;
		var incubatorModels = CurrentGameState.Instance.GetAllModelsInGroup<ChestIncubatorModel>(ChestIncubatorModel.Path);
		for (int i = 0; i < incubatorModels.Count; i++)
		{
			if (incubatorModels[i].UseMostEmptySlot)
			{
				continue;
			}

			if (incubatorModels[i].Name.Equals("SlotAny"))
			{
				continue;
			}

			GameObject clone = GameObject.Instantiate(chestchestIncubatorPrefab.gameObject);
			clone.transform.Reset(chestsGrid.transform);
			clone.SetActive(true);
			ChestIncubatorWidget chestIncubator = clone.GetComponent<ChestIncubatorWidget>();
			chestIncubator.Init(i, incubatorModels[i]);
			
			chestIncubators.Add(chestIncubator);
		}
		// The template stays in the scene, hidden, after the clones are made.
		chestchestIncubatorPrefab.gameObject.SetActive(false);
		chestsGrid.Reposition();
		UpdateIncubators();
	}

	void Inventory_OnInventoryItemRemoved(ItemModel item)
	{
		UpdateIncubators();
	}

	void Inventory_OnInventoryItemAdded(ItemModel item)
	{
		UpdateIncubators();
	}

	void UpdateIncubators()
	{
		for (int i = 0; i < chestIncubators.Count; ++i)
		{
			chestIncubators[i].UpdateView();
		}
	}

	/// <summary>
	/// Clears the list and unsubscribes from inventory events; the instantiated widgets themselves
	/// are not destroyed here.
	/// </summary>
	public void DeInit(bool fromDestroy)
	{
		chestIncubators.Clear();
		PlayerController.Instance.Inventory.OnInventoryItemAdded -= Inventory_OnInventoryItemAdded;
		PlayerController.Instance.Inventory.OnInventoryItemRemoved -= Inventory_OnInventoryItemRemoved;
	}

	#endregion
}
