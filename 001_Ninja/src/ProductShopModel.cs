/*
 * Static shop catalogue at Shop.ProductShop: categories of products, each with SKU, currency type,
 * price and an optional assigned item name. After loading, each item turns that name into a model
 * link; GetLinks later sets each item's category reference and hands those links out for
 * resolution. Real-money products take their displayed price from the products manager, in-game
 * ones from the serialized Price.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

public class ProductShopModel : DataNode
{
    #region Classes
    [JsonObject]
    public class Item : ICloneable
    {
        [JsonProperty]
        public string SKU = String.Empty;

		[JsonProperty]
		public ProductTypes Type = ProductTypes.Coins;

		[JsonProperty]
		public float Price = 0;

        [JsonProperty]
        public string ID = String.Empty;

        [JsonProperty]
        public string AssignedItem = String.Empty;

        /// <summary>
        /// Not serialized; built in Deserialized from AssignedItem and left null when that name is
        /// empty.
        /// </summary>
        [JsonIgnore]
        public SimpleModelLink<ItemModel> AssignedItemModel;

        /// <summary>
        /// Back-reference to the owning category, set only when the shop's GetLinks runs.
        /// </summary>
        [JsonIgnore]
        public ProductShopModel.Category AssignedCategoryModel;

        public Item()
        {

        }

        public object Clone()
        {
            // AssignedItemModel stays null when AssignedItem was empty. The category reference is
            // shared with the original, not copied.
            return new Item() { SKU = SKU, Type = Type, Price = Price, ID = ID, AssignedItem = AssignedItem, AssignedItemModel = AssignedItemModel != null ? AssignedItemModel.Clone() as SimpleModelLink<ItemModel> : null,
                                AssignedCategoryModel = AssignedCategoryModel};
        }

        /// <summary>
        /// Needs an assigned item whose link has resolved; it looks up that item's default
        /// localization ID.
        /// </summary>
        public string GetString()
        {
            return LocalizationManager.GetLocalizedString(AssignedItemModel.Model.GetDefaultLocalizationID());
        }

        /// <summary>
        /// None and RealMoney share a value, so both take the store's formatted price, or "N/A"
        /// when the products manager has no product info; in-game types print the serialized Price.
        /// </summary>
        public string GetPriceString()
        {
            if(Type == ProductTypes.None)
            {
                ProductsManager.ProductIdentity prd = InstancesManager.ProductsManager.GetProduct(SKU);

                if (prd != null && prd.info != null)
                {
                    return prd.info.GetFormatPriceOnly();
                }

                return "N/A";
            }

			return Price.ToString();
        }

        /// <summary>
        /// Falls back to "$" whenever the products manager has no info for the SKU, whatever the
        /// product type.
        /// </summary>
        public string GetCurrencySymbol()
        {
            ProductsManager.ProductIdentity prd = InstancesManager.ProductsManager.GetProduct(SKU);

            if (prd != null && prd.info != null)
            {
                return prd.info.GetCurrencySymbol();
            }

            return "$";
        }

        /// <summary>
        /// Finds the resource item whose name equals the type's enum name, for example Coins
        /// matches an item named "Coins" in Items.Resources; returns an empty string when none
        /// does.
        /// </summary>
        public string GetPriceSpriteName()
        {
            List<ItemModel> currencyModels = CurrentGameState.Instance.GetAllModelsInGroup<ItemModel>("Items.Resources");
            for (int i = 0; i < currencyModels.Count; i++)
            {
                if (currencyModels[i].Name.Equals(Type.ToString()))
                    return currencyModels[i].SpriteName;
            }

            return string.Empty;
        }

        public void Deserialized()
        {
			if(!String.IsNullOrEmpty(AssignedItem))
			{
            	AssignedItemModel = new SimpleModelLink<ItemModel>(AssignedItem);
			}
        }
    }

    [JsonObject]
    public class Category
    {
        [JsonProperty]
        public string CategoryID = String.Empty;

        [JsonProperty]
        public string CategoryNameID = String.Empty;

        [JsonProperty]
        public Color32 Color = new Color32(255, 255, 255, 255);

        [JsonProperty]
        public Color32 ImageBackColor = new Color32(255, 255, 255, 255);

        [JsonProperty]
        public List<Item> Items = new List<Item>();

        public static readonly string Path = "Shop.ProductCategory";

        public Category()
        {

        }

        /// <summary>
        /// Returns the first item whose SKU matches exactly, or null.
        /// </summary>
        public Item GetProduct(string sku)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].SKU == sku)
                {
                    return Items[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// RealMoney is an alias for None, so both equal 0 and any test against one matches the other;
    /// Coins is 1 and Crystals 2.
    /// </summary>
    public enum ProductTypes
    {
        None,
        RealMoney = None,
        Coins,
		Crystals,
    }
    #endregion

    #region Fields
    [JsonProperty]
    public List<Category> Categories = new List<Category>();

    public static readonly string Path = "Shop.ProductShop";
    #endregion

    #region Properties
    public override NodeStorageType StorageType
    {
        get
        {
            return NodeStorageType.AlwaysStatic;
        }
    }
    #endregion

    #region Functions
    public ProductShopModel()
    {
    }

    private void AssignCategoryToItems()
    {
        for (int i = 0; i < Categories.Count; i++)
        {
            for (int j = 0; j < Categories[i].Items.Count; j++)
            {
                Categories[i].Items[j].AssignedCategoryModel = Categories[i];
            }
        }
    }

    /// <summary>
    /// Searches categories in order and returns the first match, so a SKU repeated in a later
    /// category is never returned.
    /// </summary>
    public Item GetProduct(string sku)
    {
        for (int i = 0; i < Categories.Count; i++)
        {
            Item prod = Categories[i].GetProduct(sku);
            if (prod != null)
            {
                return prod;
            }
        }
		return null;
    }

    /// <summary>
    /// Fills each item's category reference as a side effect, then returns only the links of items
    /// that have an assigned item.
    /// </summary>
    public override List<IModelLink> GetLinks()
    {
        AssignCategoryToItems();

        List<IModelLink> modelsList = new List<IModelLink>();
        for(int i = 0; i < Categories.Count; i++)
        {
            for(int j = 0; j < Categories[i].Items.Count; j++)
            {
                if (Categories[i].Items[j].AssignedItemModel != null)
                {
                    modelsList.Add(Categories[i].Items[j].AssignedItemModel);
                }
            }
        }

        return modelsList;
    }

	/// <summary>
	/// Items build their links before the base class runs its own post-load step.
	/// </summary>
	protected override void Deserialized()
	{
		for(int i = 0; i < Categories.Count; i++)
		{
			for(int j = 0; j < Categories[i].Items.Count; j++)
			{
				Categories[i].Items[j].Deserialized();
			}
		}

		base.Deserialized();
	}
	#endregion
}
