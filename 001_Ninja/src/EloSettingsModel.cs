/*
 * Elo tuning values stored under Settings.EloSettings: several integer divisors, a loss score
 * range and a list of accuracy steps.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class EloSettingsModel : DataNode
{
	public static string Path = "Settings.EloSettings";

	[JsonProperty]
	public int WinStreakDivider;

	[JsonProperty]
	public int MaxComboDivider;

	[JsonProperty]
	public int ScoresDivider;

	[JsonProperty]
	public int LooseScoreMin;

	[JsonProperty]
	public int LooseScoreMax;

	[JsonProperty]
	public List<float> AccuracySteps = new List<float>();
}
