using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The daily quests in progress, kept in CurrentGameState.GenericDataStorage under DataTypeName:
/// the names of the current quests (nodes of the Quests group) and when the next-quest interval started.
/// </summary>
[JsonObject]
public class CurrentDayQuestData
{
    public static string DataTypeName = "CurrentDayQuestData";

    [JsonProperty]
    public List<string> CurrentQuestIDs = new List<string>();

    /// <summary>
    /// A new record starts its interval now, so a first run waits a full interval for its next quest.
    /// </summary>
    [JsonProperty]
    public DateTime DateStarted = DateTime.Now;
}

/// <summary>
/// Quest event names raised by the game's own code (QuestController.Notify).
/// </summary>
public static class ConstantQuestValues
{
    public const string Shoot = "Shoot";
    public const string FailShoot = "FailShoot";
}
