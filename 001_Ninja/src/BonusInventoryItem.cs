/*
 * Inventory entry for a bonus item that adds a float Value, serialized opt-in along with the base
 * name and count.
 */
using Newtonsoft.Json;


[JsonObject]
public class BonusItemData
{
	public int NewBonusItemNum = -1;
}

[JsonObject(MemberSerialization.OptIn)]
public class BonusInventoryItem : InventoryModel.Item
{
	[JsonProperty]
	public float Value;

	public BonusInventoryItem() { }

	public BonusInventoryItem(string name, int count, BonusItemModel.Rare rare) : base (name, count)
	{
		// Value starts at the rarity's number, which BonusItemModel.GetLevel treats as the level-1
		// baseline.
		Value = (int)rare;
	}

	public BonusInventoryItem(ItemModel model, int count) : base (model, count)
	{
		Value = (int)((model as BonusItemModel).RareValue);
	}


	public override object Clone()
	{
		return new BonusInventoryItem
		{
			ItemName = ItemName,
			Model = Model,
			Count = Count,
			Value = Value
		};
	}
}
