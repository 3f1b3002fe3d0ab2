/*
 * Chest item settings: an hour count and a list of prizes, each holding a weight for every item
 * quality.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class ChestSettingsModel : ItemModel
{
    public static readonly string Path = "Items.Chests";

	[JsonObject]
	public class ChestPrizeItem : System.ICloneable
	{
		/// <summary>
		/// A new prize draws only Normal quality, with weight 1 against 0 for Rare and Legendary.
		/// </summary>
		[JsonProperty] public Dictionary<ItemQualityTypes, float> QualityPossibilities = 
			new Dictionary<ItemQualityTypes, float>()
			{
				{ ItemQualityTypes.Normal, 1 },
				{ ItemQualityTypes.Rare, 0 },
				{ ItemQualityTypes.Legendary, 0 }
			};

		public object Clone()
		{
			var item = new ChestPrizeItem();

			// Copies the dictionary, so a clone's weights can change without touching the source
			// prize.
			item.QualityPossibilities = new Dictionary<ItemQualityTypes, float>(QualityPossibilities);

			return item;
		}
	}

	[JsonProperty] public int Hours;

	[JsonProperty] public List<ChestPrizeItem> Prizes = new List<ChestPrizeItem>();
}
