/*
 * Network and league settings: the default player name, the weekly PvP reset day and reward
 * ranges, the sub-league count and the list of leagues. Each league holds localization keys for
 * its names, regular prize items, a sprite reference and per-segment rewards.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class NetSettingsModel : DataNode
{
	public static readonly string Path = "Settings.NetSettings";

	[JsonObject]
	public class League
	{
		[JsonProperty]
		public string Name = string.Empty;

		[JsonProperty]
		public string LongName = string.Empty;

		[JsonProperty]
		public List<InventoryModel.Item> RegularPrizeItemsList = new List<InventoryModel.Item>();

		[JsonProperty]
		public string SpriteCollectionName = string.Empty;

		[JsonProperty]
		public string SpriteName = string.Empty;

		[JsonProperty]
		public List<int> SegmentRewards = new List<int>();

		public int GetRandomLeagueNumber()
		{
			// Draws between 0 and SegmentRewards.Count - 1 and adds one, which gives a one-based
			// league number.
			return Randomizer.GetRandValue(0, SegmentRewards.Count - 1) + 1;
		}

		public string GetLongName()
		{
			// LongName and Name hold localization keys, not display text.
			return LocalizationManager.GetLocalizedString(LongName);
		}

		public string GetName()
		{
			return LocalizationManager.GetLocalizedString(Name);
		}
	}

	[JsonProperty]
	public string PlayerName = "Player";

	[JsonProperty]
	public DayOfWeek WeeklyPvPRewardResetDayOfTime = DayOfWeek.Friday;

	[JsonProperty]
	public int WeeklyRewardItemCount = 1;

	[JsonProperty]
	public int WeeklyRewardGoldCountMin = 500;

	[JsonProperty]
	public int WeeklyRewardGoldCountMax = 1000;

	[JsonProperty]
	public int SubLeagueCount = 3;

	[JsonProperty]
	public List<League> Leagues = new List<League>();

	public event Action OnDataLoadCompleted;

	public NetSettingsModel()
	{
		
	}

	public League GetRandomLeague()
	{
		return Randomizer.GetRandomElement(Leagues);
	}
}
