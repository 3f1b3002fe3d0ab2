/*
 * An item whose content is a serialized list of inventory entries, searchable by entry or by item
 * name. For link resolution it offers every entry's link plus one to the inventory model, and a
 * clone shares the source's inventory link object.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class ItemPackModel : ItemModel
{
	[JsonProperty]
	public List<InventoryModel.Item> ItemsList = new List<InventoryModel.Item>();

	protected SimpleModelLink<InventoryModel> inventory = new SimpleModelLink<InventoryModel>(InventoryModel.Path); 
	
	#region Constructor
	public ItemPackModel()
	{
		Type = ItemType.ItemPack;
	}

	public ItemPackModel(string itemName) : base(itemName)
	{
		Type = ItemType.ItemPack;
	}
	#endregion

	protected override void InitClone(DataNode clone)
	{
		base.InitClone(clone);

		(clone as ItemPackModel).inventory = inventory;
	}

	public override List<IModelLink> GetLinks()
	{
        List<IModelLink> list = ItemsList.ToModelLinksList();
        list.Add(inventory);
		return list;
	}
	
	#region Functions
	public bool HasItem(InventoryModel.Item item)
	{
		for(int i = 0; i < ItemsList.Count; i++)
		{
			if(ItemsList[i] == item)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Compares names with string Equals, so matching is case-sensitive.
	/// </summary>
	public bool HasItem(string itemName)
	{
		for(int i = 0; i < ItemsList.Count; i++)
		{
			if(ItemsList[i].Model.Name.Equals(itemName))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns the first matching entry's count, or -1 when no entry matches, which keeps absence
	/// apart from a present entry with count 0.
	/// </summary>
	public int GetItemCount(InventoryModel.Item item)
	{
		for(int i = 0; i < ItemsList.Count; i++)
		{
			if(ItemsList[i] == item)
			{
				return ItemsList[i].Count;
			}
		}
		
		return -1;
	}
	
	public int GetItemCount(string itemName)
	{
		for(int i = 0; i < ItemsList.Count; i++)
		{
			if(ItemsList[i].Model.Name.Equals(itemName))
			{
				return ItemsList[i].Count;
			}
		}
		
		return -1;
	}
	#endregion
}
