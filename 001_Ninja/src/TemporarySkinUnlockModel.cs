/*
 * A saved settings node holding two values for temporary skin unlocks: a play count, 4 by default,
 * and a delay in days, 3 by default.
 */
using Newtonsoft.Json;

public class TemporarySkinUnlockModel : DataNode
{
    [JsonProperty]
    public int PlayCount = 4;
    [JsonProperty]
    public int DaysDelay = 3;

    public TemporarySkinUnlockModel(string name) : base(name)
    {
    }
}
