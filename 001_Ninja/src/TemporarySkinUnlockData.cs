/*
 * A JSON record holding a skin name, a last-show timestamp, a counter and a previous skin name.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[JsonObject]
public class TemporarySkinUnlockData
{
    public static string DataTypeName = "TemporarySkinUnlockData";

    public string Skin = string.Empty;
    public DateTime LastShow;
    public int Count;
    public string LastSkin = string.Empty;
}
