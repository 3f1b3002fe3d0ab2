/*
 * Counts "Combo" events toward the quest target: a first parameter of 0 resets the count, any
 * other value or an empty array adds one, then the base class checks completion.
 */
using UnityEngine;

public class ComboCounterQuestModel : QuestModel
{
	#region Constructor
	public ComboCounterQuestModel()
	{
	}

	public ComboCounterQuestModel(string questName) : base(questName)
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
		if(questEvent != "Combo")
		{
			return;
		}

		if(parameters.Length > 0 && (int)parameters[0] == 0)
		{
			Reset();
		}
		else
		{		
			Inc();
		}

		base.Notify(questEvent, parameters);
	}
	#endregion
}
