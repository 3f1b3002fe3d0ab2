/*
 * Configures a bonus item and turns a bonus entry's stored Value into a level, a progress fraction
 * and localized power text, using the rarity number as the zero point.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;


public class BonusItemModel : ItemModel
{
    public static readonly string Path = "Items.Bonuses";

	public enum Rare
	{
		Base = 1,
		Rare = 2,
		Epic = 3, 
		Legend = 4
	}

	[JsonProperty]
	public BonusTypes BonusType;

	[JsonProperty]
	public Rare RareValue;

	[JsonProperty]
	public string Description = string.Empty;

	[JsonProperty]
	public string PowerDescriptrion = string.Empty;

	public static int GetLevel(float value, Rare rareValue)
	{
		if (value - (int)rareValue < 1)
			return 1;

		// Level boundaries lie at rarity + n*n/2 + 0.5. For example, Rare (2) with value 5 gives
		// sqrt((5-2-0.5)*2) = sqrt(5) ≈ 2.24, which floors to 2, giving level 3.
		return Mathf.FloorToInt(Mathf.Sqrt((value - (int)rareValue - 0.5f) * 2)) + 1;
	}

	public static float GetProgress(float value, Rare rareValue)
	{
		int level = GetLevel(value, rareValue);
		// In the level-3 example the bounds are 2.5 and 5, so progress is (3-2.5)/(5-2.5) = 0.2.
		float lowerBound = level > 1 ? (level - 1) * (level - 1) / 2f + 0.5f : 0;
		float upperBound = level * level / 2f + 0.5f;

		return (value - (int)rareValue - lowerBound) / (upperBound - lowerBound);
	}

	public string GetPowerDescription(Dictionary<BonusTypes, Bonus> bonuses, BonusInventoryItem item)
	{
		if (BonusType == BonusTypes.Kaomoji)
			return string.Empty;

		Bonus bonus = bonuses[BonusType];
		if (bonus == null)
			return LocalizationManager.GetLocalizedString(PowerDescriptrion);

		// Passes the item's zero-based level to the bonus's own formatter.
		return bonuses[BonusType].GetPowerDescription(PowerDescriptrion, GetLevel(item.Value, (item.Model as BonusItemModel).RareValue) - 1);				
	}
}
