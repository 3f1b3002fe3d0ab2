/*
 * A settings node stored at Settings.TowerSettings. It holds three tower values read from JSON:
 * the impulse speed, the impulse delta and the original delta.
 */
using Newtonsoft.Json;
using UnityEngine;

public class TowerSettingsModel : DataNode
{
    public static string Path = "Settings.TowerSettings";

    [JsonProperty]
    public float TowerImpuseSpeed;
    [JsonProperty]
    public float TowerImpuseDelta;
    [JsonProperty]
    public float TowerOriginalDelta;
    
    public TowerSettingsModel() 
    {
        
    }
}
