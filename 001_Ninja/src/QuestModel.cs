/*
 * Base quest: a serialized counter toward TargetNumber with a reward range, completion flag and
 * start time. Subclasses filter events in Notify, call Inc or Reset, then call base Notify, which
 * completes the quest when the count equals the target and reports it to analytics. Init restarts
 * the count and stamps the start time that the report's duration uses; Inc and Reset raise
 * OnValueHasChanged.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

public class QuestModel : DataNode
{
	#region Fields
	[JsonProperty]
	public bool IsCrystals;

	[JsonProperty]
	public int MinAchieveReward = 10;

    [JsonProperty]
    public int MaxAchieveReward = 20;

    [JsonProperty]
    public int TargetNumber;
	
	[JsonProperty]
	protected int currentNumber;
	
	[JsonProperty]
	protected bool isCompleted;

    [JsonProperty]
    public bool IsTutorialQuest;

    [JsonProperty]
    public bool IsPVPQuest;

    /// <summary>
    /// Taken from Timer.CurSystemTime in Init; the completion report treats the difference as
    /// milliseconds.
    /// </summary>
    [JsonProperty]
    protected long startTime;
	#endregion

	public event System.Action OnValueHasChanged;

	#region Properties

	[JsonIgnore]
	public virtual string DescriptionID
	{
		get { return "ID_Text_Quests." + Name; }
	}

	#endregion


	#region Constructor
	public QuestModel()
	{
	} 

	public QuestModel(string questName) : base(questName)
	{
	}
	#endregion

	#region Functions
	/// <summary>
	/// Completes the quest at once without raising OnValueHasChanged or sending the analytics
	/// report.
	/// </summary>
	public void MakeDone()
	{
		currentNumber = TargetNumber;
		isCompleted = true;
	}

	/// <summary>
	/// Because the count is zeroed before the check, a TargetNumber of 0 makes the quest complete
	/// immediately.
	/// </summary>
	public virtual void Init()
	{
		isCompleted = false;
		currentNumber = 0;
        startTime = Timer.CurSystemTime;
		if(currentNumber == TargetNumber)
		{
			isCompleted = true;
		}
	}

	public virtual string GetQuestDescription()
	{
		return GetDescription();
	}

	protected string GetDescription(params object[] parameters)
	{
		return LocalizationManager.GetLocalizedString(DescriptionID);
	}
	
	public virtual void Notify(string questEvent, params object[] parameters)
	{
		// Completion needs an exact match, so a count that skips past TargetNumber never
		// completes. Duration is converted from milliseconds to days. A completed quest reports once.
		if(currentNumber == TargetNumber && !isCompleted)
		{
			isCompleted = true;
            DevToDev.CustomEventParams par = new DevToDev.CustomEventParams();
            par.AddParam("Task", Name);
            par.AddParam("Duration", (float)(new TimeSpan((Timer.CurSystemTime - startTime) * TimeSpan.TicksPerMillisecond)).TotalDays);
            DevToDev.Analytics.CustomEvent("Quest_Finished", par);
		}
    }
	
	public bool IsDone()
	{
        return isCompleted;
	}

    /// <summary>
    /// The upper argument is MaxAchieveReward + 1; with the defaults the call is GetRandValue(10,
    /// 21).
    /// </summary>
    public int GetCurrentReward()
    {
        return Randomizer.GetRandValue(MinAchieveReward, MaxAchieveReward + 1);
    }

	public virtual int GetValue()
	{
		return currentNumber;
	}

    public virtual int GetSettingsValue()
    {
        return TargetNumber;
    }

	/// <summary>
	/// Does not check completion; subclasses call base Notify after it for that.
	/// </summary>
	public virtual void Inc()
	{
        ++currentNumber;
		if(OnValueHasChanged != null)
		{
			OnValueHasChanged();
		}
	}

	public virtual void Reset()
	{
		currentNumber = 0;
		if(OnValueHasChanged != null)
		{
			OnValueHasChanged();
		}
	}
	#endregion
}
