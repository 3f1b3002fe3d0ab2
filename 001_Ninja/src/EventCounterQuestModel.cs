/*
 * Counts each notification whose event name equals the serialized EventName; every match adds one,
 * and the base class then marks the quest complete once the count equals the target.
 */
using Newtonsoft.Json;
using UnityEngine;

public class EventCounterQuestModel : QuestModel
{
	#region Fields
	[JsonProperty]
	public string EventName;
	#endregion

	#region Constructor
	public EventCounterQuestModel()
	{
	}

	public EventCounterQuestModel(string questName) : base(questName)
	{
	}
	#endregion

	#region Functions
	public override void Notify(string questEvent, object[] parameters)
	{
		if (isCompleted)
		{
            return;
		}
		
		if(questEvent != EventName)
		{
			return;
		}

		Inc();

		base.Notify(questEvent, parameters);
	}
	#endregion
}
