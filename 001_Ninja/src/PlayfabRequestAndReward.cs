/*
 * Holds a pending PlayFab request, with its ID, error callback, start time and timeout, and a
 * reward serialized through Json.NET whose gold setter adds every increase to GoldChanged.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class PlayfabRequest
{
    public int ID;
    public Action OnError;
    public DateTime Time;
    public TimeSpan Timeout;
}

[JsonObject]
public class Reward
{
    /// <summary>
    /// Json.NET writes and reads the private field directly, and Gold is ignored, so deserializing
    /// does not run the setter or change GoldChanged.
    /// </summary>
    [JsonProperty]
    private int gold = 0;
    [JsonIgnore]
    public int Gold
    {
        get
        {
            return gold;
        }
        set
        {
            // Only increases are counted: going from 100 to 150 adds 50, while a change from 150
            // to 80 adds nothing, so GoldChanged never drops.
            if (value > gold) 
            {
                GoldChanged += (value - gold);
            }
            gold = value;
        }
    }
    public int GoldChanged = 0;
    public List<InventoryModel.Item> prizes = new List<InventoryModel.Item>();
}
