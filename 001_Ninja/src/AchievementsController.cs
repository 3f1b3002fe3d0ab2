using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Reaches the achievements: their settings are the nodes of the Achievements group, and each keeps its
/// player's progress as dynamic data (AchievementsSettingsBaseModel.GetData).
/// </summary>
public class AchievementsController
{
    public static string AchievementsGroup = "Achievements";

    private static AchievementsController instance;

    public static AchievementsController Instance
    {
        get { return instance ?? (instance = new AchievementsController()); }
    }

    private List<AchievementsSettingsBaseModel> Settings
    {
        get { return CurrentGameState.Instance.GetAllModelsInGroup<AchievementsSettingsBaseModel>(AchievementsGroup); }
    }

    /// <summary>
    /// Runs the action on the data of every enabled achievement of this type whose data is a T.
    /// </summary>
    public void DoForAchieve<T>(AchievementTypes type, Action<T> action) where T : AchieveBaseData
    {
        foreach (AchievementsSettingsBaseModel settings in Settings)
        {
            if (settings.Type == type)
                Do(settings, action);
        }
    }

    /// <summary>
    /// The same for the one achievement node of this name (e.g. "KillBomb", "Kill_Gold_Runner").
    /// </summary>
    public void DoForAchieve<T>(string name, Action<T> action) where T : AchieveBaseData
    {
        AchievementsSettingsBaseModel settings = Settings.Find(e => e.Name == name);
        if (settings != null)
            Do(settings, action);
    }

    /// <summary>
    /// The data of the first achievement of this type, or null.
    /// </summary>
    public T GetAchieveData<T>(AchievementTypes type) where T : AchieveBaseData
    {
        AchievementsSettingsBaseModel settings = Settings.Find(e => e.Type == type);
        return settings != null ? settings.GetData() as T : null;
    }

    private static void Do<T>(AchievementsSettingsBaseModel settings, Action<T> action) where T : AchieveBaseData
    {
        T data = settings.IsEnabled() ? settings.GetData() as T : null;
        if (data != null)
            action(data);
    }
}

/// <summary>
/// A player's progress on one achievement, saved with the player as dynamic data of its settings node.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class AchieveBaseData
{
    public static string AchieveDataPath = "AchieveData";

    [JsonProperty]
    public AchievementTypes Type;

    /// <summary>
    /// The settings node; null until Init (it is not saved).
    /// </summary>
    public AchievementsSettingsBaseModel Settings { get; private set; }

    public AchieveBaseData()
    {
    }

    public AchieveBaseData(AchievementTypes type)
    {
        Type = type;
    }

    public virtual void Init(AchievementsSettingsBaseModel settings)
    {
        Settings = settings;
    }
}

/// <summary>
/// Counts toward the settings' stars: the goal is the current star's AchieveValue. When progress is reset
/// (InitValue) after the goal was reached, the next star becomes the goal (the last one stays).
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class AchieveCounterData : AchieveBaseData
{
    [JsonProperty]
    protected int value;

    [JsonProperty]
    protected int star;

    public AchieveCounterData()
    {
    }

    public AchieveCounterData(AchievementTypes type) : base(type)
    {
    }

    public void AddValue(int v)
    {
        value += v;
    }

    public void InitValue()
    {
        if (IsDone() && Settings != null && star < Settings.AchieveStars.Count - 1)
            star++;
        value = 0;
    }

    public int GetValue()
    {
        return value;
    }

    public int GetSettingsValue()
    {
        if (Settings == null || Settings.AchieveStars.Count == 0)
            return 0;
        return Settings.AchieveStars[Math.Min(star, Settings.AchieveStars.Count - 1)].AchieveValue;
    }

    /// <summary>
    /// A random amount from MinAchieveReward to MaxAchieveReward (both included), in crystals when
    /// Settings.IsCrystals, else in gold.
    /// </summary>
    public int GetCurrentReward()
    {
        return Settings == null ? 0 : Randomizer.GetRandValue(Settings.MinAchieveReward, Settings.MaxAchieveReward + 1);
    }

    public bool IsDone()
    {
        int goal = GetSettingsValue();
        return goal > 0 && value >= goal;
    }
}
