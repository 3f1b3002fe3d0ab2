/*
 * Settings for an AI opponent preset: MinElo and MaxElo bounds, aiming and timing parameters, a
 * skin ID and the bonuses it carries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class BotPresetModel : DataNode
{
	public static string Path = "BotPresets";

	[JsonProperty] public int MinElo = 0;
	[JsonProperty] public int MaxElo = 0;

	[JsonProperty] public float skillDistance = 0.15f;
	[JsonProperty] public float accuracy = 0.8f;
	[JsonProperty] public float madnessTime;
	[JsonProperty] public float madnessdelay;
	[JsonProperty] public float madnessProbability;
	[JsonProperty] public float shootingTiming;
	/// <summary>
	/// Falls back to the skin ID "default" when the JSON leaves it out.
	/// </summary>
	[JsonProperty] public string CurrentSkinID = "default";

	[JsonProperty] public List<BonusTypes> Bonuses = new List<BonusTypes>();

	public BotPresetModel() { }
	public BotPresetModel(string itemName) : base(itemName)
	{
	}
}
