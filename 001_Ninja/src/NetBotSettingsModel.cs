/*
 * Network bot settings from Settings.NetBotSettings: a bot probability, a low-zone height with a
 * mistake Y range, and a skill distance that defaults to -90.
 */
using Newtonsoft.Json;

public class NetBotSettingsModel : DataNode
{
	public static string Path = "Settings.NetBotSettings";

	[JsonProperty]
	public float BotProb;

	[JsonProperty]
	public float LowZoneHeight;

	[JsonProperty]
	public float LowZoneMistakeMinYDelta;

	[JsonProperty]
	public float LowZoneMistakeMaxYDelta;

	[JsonProperty]
	public float skillDistance = -90;
}
