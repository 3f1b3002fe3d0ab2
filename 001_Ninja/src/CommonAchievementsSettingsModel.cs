/*
 * Holds a single ordered list of strings for achievements, loaded from JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class CommonAchievementsSettingsModel : DataNode
{
	[JsonProperty]
	public List<string> Ordered = new List<string>();
}
