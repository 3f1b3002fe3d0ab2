/*
 * Settings for a periodic bonus: an hour count and a minimum and maximum reward, built with a node
 * name.
 */
using Newtonsoft.Json;

public class PeriodicBonusModel : DataNode
{
    [JsonProperty]
    public float Hours;

    [JsonProperty]
    public int MinReward;

    [JsonProperty]
    public int MaxReward;

    public PeriodicBonusModel(string name) : base(name)
    {

    }
}
