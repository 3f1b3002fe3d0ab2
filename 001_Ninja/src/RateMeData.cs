/*
 * A JSON-stored record of rate-prompt event counters and the player's answers. Init clears only
 * the counters, so Rejects, Rate and Never survive each prompt.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject]
public class RateMeData
{
    public static string DataTypeName = "RateMeData";

	[JsonProperty]
    public int SkinOpened;
    [JsonProperty]
    public int DeathsCount;
    [JsonProperty]
    public int GiftsCount;

    [JsonProperty]
    public int Rejects;
    [JsonProperty]
    public bool Rate;
    [JsonProperty]
    public bool Never;

	public RateMeData()
	{
	}

    [JsonIgnore]
    public int Multiplier
    {
        get
        {
            // Computes 2 to the power Rejects. Example: 0 rejects gives 1, and 2 rejects give 4.
            return Mathf.RoundToInt(Mathf.Pow(2, Rejects));
        }
    }

    public void Init()
    {
        SkinOpened = 0;
        DeathsCount = 0;
        GiftsCount = 0;
    }
}
