/*
 * Keeps the player's owned items grouped by ItemModel.ItemType. Each entry pairs a name path, a
 * linked ItemModel and a count, where -1 marks an unlimited entry. AddInventoryItem sends items
 * through AddItem, which merges composite items into an existing entry and drops duplicate skill
 * slots, skins and skin modifications, then raises OnInventoryItemAdded. RemoveInventoryItem and
 * ReduceInventoryItemCount take entries out by type and index, raising OnInventoryItemRemoved when
 * an entry leaves its list. GetLinks exposes every entry as an IModelLink, so its model can be
 * resolved from ItemName and set through SetLinkedModel.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

public class InventoryModel : DataNode
{
	public static readonly string Path = "Inventory.Inventory";

	[JsonObject(MemberSerialization.OptIn)]
	public class Item : System.ICloneable, IModelLink
	{
		/// <summary>
		/// Not serialized. It is filled only by the model constructor or by SetLinkedModel, so it
		/// stays null after loading until the links are resolved.
		/// </summary>
		[JsonIgnore]
		public ItemModel Model;

		[JsonProperty]
		public string ItemName = string.Empty;
		
		[JsonProperty]
		public int Count = 1;

		public Item() { }

		public Item(string name, int count)
		{
			ItemName = name;
			Count = count;
		}

		public Item(ItemModel model, int count = 1)
		{
			ItemName = model.GetFullPath();
			Model = model;
			Count = count;
		}

		/// <summary>
		/// The guard leaves both 0 and -1 unchanged, so an unlimited entry stays unlimited.
		/// </summary>
		public void Use()
		{
			if(Count <= 0)
				return;

			Count -= 1;
		}

		/// <summary>
		/// Negative counts, including -1, are left alone so an unlimited entry never becomes
		/// finite. For example, Count 3 with AddCount(2) becomes 5.
		/// </summary>
		public void AddCount(int count)
		{
			if(Count < 0)
				return;

			Count += count;
		}

		/// <summary>
		/// Only -1 is guarded here, so an entry that was used down to 0 goes back to 1.
		/// </summary>
		public void Return()
		{
			if(Count == -1)
				return;

			Count += 1;
		}

		/// <summary>
		/// An unlimited entry counts as one real item.
		/// </summary>
		public virtual int GetRealItemsCount()
		{
			return Count == -1 ? 1 : Count;
		}

		public virtual object Clone()
		{
			return new Item
			{
				ItemName = ItemName,
				Model = Model,
				Count = Count
			};
		}

		public string GetLinkPath()
		{
			return ItemName;
		}

		public void SetLinkedModel(DataNode model)
		{
			Model = model as ItemModel;
		}
	}
	
	[JsonProperty]
	public Dictionary<ItemModel.ItemType, List<Item>> InventoryItems = new Dictionary<ItemModel.ItemType, List<Item>>();

	public event Action<ItemModel> OnInventoryItemAdded;

	public event Action<ItemModel> OnInventoryItemRemoved;

	public InventoryModel() : base("Inventory")
	{
		
	}

	[JsonIgnore]
	public List<Item> Chests
	{
		get { return GetList(ItemModel.ItemType.Chest); }
	}

	[JsonIgnore]
	public List<Item> ChestIncubators
	{
		get { return GetList(ItemModel.ItemType.ChestIncubator); }
	}

	[JsonIgnore]
	public Item ChestSlotAny
	{
		get
		{
			return ChestIncubators.Find(e => e.Model.Name.Equals("SlotAny"));
		}
	}

	[JsonIgnore]
	public List<Item> Bonuses
	{
		get { return GetList(ItemModel.ItemType.Bonus); }
	}

	[JsonIgnore]
	public List<Item> Skins
	{
		get { return GetList(ItemModel.ItemType.Skin); }
	}
	
	[JsonIgnore]
	public List<Item> SkinModifications
	{
		get { return GetList(ItemModel.ItemType.SkinModification); }
	}

	public override List<IModelLink> GetLinks()
	{
		List<IModelLink> links = new List<IModelLink>();
		foreach (KeyValuePair<ItemModel.ItemType, List<Item>> list in InventoryItems)
		{
			for (int i = 0; i < list.Value.Count; i++)
			{
				links.Add(list.Value[i]);
			}
		}

		return links;
	}

	/// <summary>
	/// Wraps the model in a new Item whose ItemName is the model's full path. The added event fires
	/// even when AddItem merges or skips the item.
	/// </summary>
	public void AddInventoryItem(ItemModel item, int count)
	{
		if (!InventoryItems.ContainsKey(item.Type))
			InventoryItems[item.Type] = new List<Item>();

		AddItem(InventoryItems[item.Type], new Item(item, count));

		if (OnInventoryItemAdded != null)
		{
			OnInventoryItemAdded(item);
		}
	}

	/// <summary>
	/// Needs item.Model set, because the target type list is chosen from it.
	/// </summary>
	public void AddInventoryItem(Item item)
	{
		if (!InventoryItems.ContainsKey(item.Model.Type))
			InventoryItems[item.Model.Type] = new List<Item>();

		AddItem(InventoryItems[item.Model.Type], item);
		
		if (OnInventoryItemAdded != null)
		{
			OnInventoryItemAdded(item.Model);
		}
	}

    private void AddItem(List<Item> list, Item item)
    {
     	// Composite items stack: the count is added to the first entry with the same model full
     	// path. For example, adding 2 to an entry of 3 leaves one entry of 5.
     	if (item.Model != null && item.Model.IsComposite)
        {
            bool contains = false;
            for (int i = 0; i < list.Count; i++)
            {
                Item currentItem = list[i];
                if (currentItem.Model != null && currentItem.Model.GetFullPath() == item.Model.GetFullPath())
                {
                    contains = true;
                    break;
                }
            }

            if (contains)
            {
                Item containsItem = list.Find(e => e.Model != null && e.Model.GetFullPath() == item.Model.GetFullPath());
                containsItem.AddCount(item.Count);
                return;
            }
        }

        // Skill slots, skins and skin modifications are unique by ItemName, so a second copy is
        // ignored and no count changes.
        if (item.Model.Type == ItemModel.ItemType.SkillSlot || item.Model.Type == ItemModel.ItemType.Skin || item.Model.Type == ItemModel.ItemType.SkinModification)
        {
            if (list.Find(i => i.ItemName == item.ItemName) != null)
                return;
        }

        list.Add(item);
    }

    /// <summary>
    /// Returns null for an unknown type or an out-of-range index. Otherwise it returns the removed
    /// entry after the removed event has fired.
    /// </summary>
    public Item RemoveInventoryItem(ItemModel.ItemType type, int index)
	{
		if (!InventoryItems.ContainsKey(type))
			return null;

		List<Item> typeList = InventoryItems[type];

		if (index < 0 || index >= typeList.Count)
			return null;

		var result = typeList[index];
		typeList.RemoveAt(index);
		
		if (OnInventoryItemRemoved != null)
		{
			OnInventoryItemRemoved(result.Model);
		}

		return result;
	}

	/// <summary>
	/// Null means there were not enough; taking the exact count removes the whole entry and returns
	/// it. An unlimited (-1) entry is returned unchanged.
	/// </summary>
	public Item ReduceInventoryItemCount(ItemModel.ItemType type, int index, int count)
	{
		if (!InventoryItems.ContainsKey(type))
			return null;

		List<Item> typeList = InventoryItems[type];

		if (index < 0 || index >= typeList.Count)
			return null;

		if (typeList[index].Count == -1)
			return typeList[index];
		else if (typeList[index].Count < count)
			return null;
		else if (typeList[index].Count == count)
			return RemoveInventoryItem(type, index);
		else
		{
			// Partial take: for example, Count 5 reduced by 2 leaves 3 in place and returns that
			// same entry.
			typeList[index].Count -= count;
			return typeList[index];
		}
	}

	public List<Item> GetSkinModifications(string skinID)
	{
		return SkinModifications.FindAll(e => ((e.Model as SkinModificationModel).SkinID == skinID));
	}

	/// <summary>
	/// A missing or null list yields a new empty list that is not stored, so adding to Chests,
	/// Skins and the like for an empty type never reaches the inventory.
	/// </summary>
	private List<Item> GetList(ItemModel.ItemType type)
	{
		if (!InventoryItems.ContainsKey(type) || InventoryItems[type] == null)
			return new List<Item>();

		return InventoryItems[type];
	}

	/// <summary>
	/// Matches the skin ID against each entry's Model.Name, not against its ItemName path.
	/// </summary>
	public bool IsSkinOpened(string skinID)
	{
		List<Item> skins = Skins;
		bool found = false;
		for (int i = 0; i < skins.Count; i++)
		{
			var skin = skins[i];
			if(skin.Model.Name == skinID)
			{
				found = true;
				break;
			}
		}

		return found;
	}

	public Item GetIncubatorItemByModel(ItemModel incubatorModel)
	{
		return ChestIncubators.Find(e => e.Model == incubatorModel);
	}

	public Item GetIncubatorItemBySlot(int slotIndex)
	{
		return ChestIncubators.Find(e => (e.Model as ChestIncubatorModel).SlotNumber.Equals(slotIndex));
	}

	public int GetIncubatorCountBySlot(int slotIndex)
	{
		Item incubatorItem = GetIncubatorItemBySlot(slotIndex);
		if (incubatorItem != null)
			return incubatorItem.Count;

		return 0;
	}

	public ItemModel FindMostEmptyChestIncubatorModel()
	{
		List<ChestIncubatorModel> chestIncubatorModels = CurrentGameState.Instance.GetAllModelsInGroup<ChestIncubatorModel>(ChestIncubatorModel.Path).FindAll(e => !e.UseMostEmptySlot);
		// First prefers an incubator model the player does not own yet, taken in group order and
		// excluding models with UseMostEmptySlot set.
		if (chestIncubatorModels.Count > ChestIncubators.Count)
		{
			List<ChestIncubatorModel> incubators = new List<ChestIncubatorModel>();
			for (int i = 0; i < ChestIncubators.Count; i++)
				incubators.Add(ChestIncubators[i].Model as ChestIncubatorModel);

			for (int i = 0; i < chestIncubatorModels.Count; i++)
			{
				if (!incubators.Contains(chestIncubatorModels[i]))
					return chestIncubatorModels[i];
			}
		}

		// Otherwise picks the owned incubator with the lowest Count, taking the first on ties. For
		// example, counts 2, 0, 0 choose index 1.
		int minValue = int.MaxValue;
		int minIndex = -1;
		for (int i = 0; i < ChestIncubators.Count; ++i)
		{
			if (ChestIncubators[i].Count < minValue)
			{
				minValue = ChestIncubators[i].Count;
				minIndex = i;
			}
		}

		return ChestIncubators[minIndex].Model;
	}

	public bool ContainsItemByModel(ItemModel itemModel)
	{
		if (!InventoryItems.ContainsKey(itemModel.Type))
			return false;

		// Matches through ItemModel.Equals against each entry's Model in that type's list.
		var itemInInventory = InventoryItems[itemModel.Type].Find(e => e.Model.Equals(itemModel));

		return itemInInventory != null && InventoryItems[itemModel.Type].Contains(itemInInventory);
	}
}
