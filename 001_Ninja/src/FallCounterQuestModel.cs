/*
 * Counts "Fall" events for a RegularEnemy of the configured EnemyType whose gold component
 * presence equals IsGold, so a non-gold quest ignores gold enemies. A non-matching enemy adds
 * nothing, but the base completion check still runs.
 */
using UnityEngine;
using Newtonsoft.Json;

public class FallCounterQuestModel : QuestModel
{
	#region Fields
	[JsonProperty]
	public EnemyTypes EnemyType;

	[JsonProperty]
	public bool IsGold;
	#endregion

	#region Constructor
	public FallCounterQuestModel()
	{
	}

	public FallCounterQuestModel(string questName) : base(questName)
	{
	}
	#endregion

	#region Functions
	public override void Notify (string questEvent, object[] parameters)
	{
		if (isCompleted)
		{
			return;
		}
		
		if(questEvent != "Fall")
		{
			return;
		}

		RegularEnemy enemy = parameters[0] as RegularEnemy;

		if(enemy != null && enemy.EnemyType == EnemyType && enemy.HasEnemyComponent(EnemyComponents.Gold) == IsGold)
		{
			Inc();
		}

		base.Notify(questEvent, parameters);
	}
	#endregion
}
