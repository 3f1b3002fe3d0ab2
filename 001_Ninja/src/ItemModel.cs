/*
 * Base settings for any ownable or purchasable item: type, quality, price and currency, stacking
 * and consumable flags, and the source of its sprite. After deserialization the sprite collection
 * falls back to "GameInterface" and the sprite name to the node's own name, so SpriteCollection
 * and Atlas have names to load. An extension class maps each item quality to a chest slot sprite
 * name and to a color taken from ItemQualityColorsModel.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;


public class ItemModel : DataNode
{
	public enum PriceType
	{
		None,
		Coins,
		Crystals,
		Money,
		Free
	}

	public enum ItemType
	{
		Other					= 0,
		Resources				= 1,
		Skin					= 2,
		SkinModification		= 3,
		Chest					= 4,
		ChestIncubator			= 5,
		Bonus					= 6,
		ItemPack				= 7,
		SkillSlot				= 8
	}

	[JsonProperty]
	public ItemQualityTypes QualityType;

	[JsonProperty]
	public ItemType Type;

	[JsonProperty]
	public int Price;

	[JsonProperty]
	public bool IsComposite;

	[JsonProperty]
	public bool IsConsumable;

	[JsonProperty]
	public string SpriteCollectionName = string.Empty;

	[JsonProperty]
	public string SpriteName = string.Empty;

	[JsonProperty]
	public PriceType PriceResource = PriceType.Coins;

	[JsonProperty]
	public string PurchaseSKU = string.Empty;

	public ItemModel() { }
	public ItemModel(string itemName) : base(itemName)
	{

	}

	public tk2dSpriteCollectionData SpriteCollection
	{
		get { return DynamicResourcesManager.Instance.LoadCollectionByName(SpriteCollectionName); }
	}

	public UIAtlas Atlas
	{
		get
		{
			var col = SpriteCollection;
			if (col != null)
				return col.UIAtlas();

			return null;
		}
	}

	public override NodeStorageType StorageType
	{
		get { return NodeStorageType.AlwaysStatic; }
	}

	protected override void Deserialized()
	{
		if (string.IsNullOrEmpty(SpriteCollectionName))
			SpriteCollectionName = "GameInterface";

		if (string.IsNullOrEmpty(SpriteName))
			SpriteName = this.Name;
		
		base.Deserialized();
	}

	public bool CanBeBought()
	{
		// && binds tighter than ||, so an item can be bought at a positive price in any currency
		// except None, or at any price when paid with Money or marked Free. For example, Price 0
		// in Coins cannot be bought.
		return Price > 0 && PriceResource != PriceType.None
			|| PriceResource == PriceType.Money
			|| PriceResource == PriceType.Free;
	}
	
	public virtual bool CheckConsumableCondition()
	{
		return IsConsumable;
	}
}

public static class ItemQualityTypesExtentions
{
    public static string GetChestSpriteName(this ItemQualityTypes t)
    {
        switch(t)
        {
            case ItemQualityTypes.Normal: return "ui_main_slot_simple_active";
            case ItemQualityTypes.Rare: return "ui_main_slot_rare_active";
            case ItemQualityTypes.Legendary: return "ui_main_slot_premium_active";
        }
            
        // Any quality other than the three listed gets an empty sprite name.
        return string.Empty;
    }

    public static Color32 GetColor(this ItemQualityTypes t)
    {
        var colorModel = CurrentGameState.Instance.GetModel<ItemQualityColorsModel>(ItemQualityColorsModel.Path);
		if (colorModel != null)
			return colorModel.Colors[(int)t];

		return new Color32(255, 255, 255, 255);
    }
}
