/*
 * Manages up to three daily quests whose names are stored in persisted CurrentDayQuestData. The
 * matching QuestModel objects are rebuilt into CurrentQuests, and quest events are forwarded to
 * each of them. While fewer than three are held, a timer adds a new random quest six hours after
 * DateStarted and reports the remaining time. The name list and CurrentQuests are kept
 * index-aligned, so adds and removals change both.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class QuestController {
	protected static QuestController instance;

	public static string QuestsGroup = "Quests";

	public List<QuestModel> CurrentQuests = new List<QuestModel>();
	protected CurrentDayQuestData dayQuest;

	public const int MaxDailyMissions = 3;

	private Timer nextQuestTimer;

	private TimeSpan delta = new TimeSpan(06, 00, 00);

	public event Action<List<QuestModel>> OnDailyQuestsInitCompleted;
	public event Action<TimeSpan> OnNextQuestTimeChange;
	public event Action<QuestModel> OnNextDailyQuestTimerExpired;

	public static QuestController Instance {
		get {
			if (instance == null) {
				// Created on first access, when the constructor loads or creates the day's data.
				instance = new QuestController();
			}

			return instance;
		}
	}

	public QuestController() {
		dayQuest = CurrentGameState.Instance.GenericDataStorage.GetData<CurrentDayQuestData>(CurrentDayQuestData.DataTypeName);

		if (dayQuest == null) {
			dayQuest = new CurrentDayQuestData();
			CurrentGameState.Instance.GenericDataStorage.AddData(CurrentDayQuestData.DataTypeName, dayQuest);

			// A fresh save starts with two quests, leaving room for the timer to add the third.
			InitDailyQuests(2);
		}

		for (int i = 0; i < dayQuest.CurrentQuestIDs.Count; i++) {
			CurrentQuests.Add(GetQuest(dayQuest.CurrentQuestIDs[i]));
		}

		if (OnDailyQuestsInitCompleted != null) {
			OnDailyQuestsInitCompleted(CurrentQuests);
		}

		InitNextQuestTimer();
	}

	public void InitDailyQuests(int count = 3) {
		while (dayQuest.CurrentQuestIDs.Count < count) {
			InitNewDayQuest();
		}
	}

	private void InitNewDayQuest() {
		QuestModel quest = null;

		var all = CurrentGameState.Instance.GetAllModelsInGroup<QuestModel>(QuestsGroup);

		// Draws at random until it finds a quest that is not already held and is neither a
		// tutorial nor a PVP quest.
		while (quest == null || dayQuest.CurrentQuestIDs.Contains(quest.Name) || quest.IsTutorialQuest || quest.IsPVPQuest) {
			quest = Randomizer.GetRandomElement(all);
		}

		dayQuest.CurrentQuestIDs.Add(quest.Name);

		var customs = new DevToDev.CustomEventParams();
		customs.AddParam("Name", quest.Name);
		customs.AddParam("Count", dayQuest.CurrentQuestIDs.Count);
		DevToDev.Analytics.CustomEvent("Quest_Started", customs);

		quest.Init();
	}

	public void InitNextQuestTimer() {
		if (dayQuest.CurrentQuestIDs.Count >= MaxDailyMissions) {
			return;
		}

		// If six hours have passed, one quest is added at once and the clock restarts from now. So
		// a long absence yields one new quest, not one per six hours.
		if (DateTime.Now - dayQuest.DateStarted >= delta) {
			dayQuest.DateStarted = DateTime.Now;

			OnNextQuestTimerFinished(null);
			return;
		}

		if (nextQuestTimer != null) {
			nextQuestTimer.Stop();
		}

		nextQuestTimer = new Timer("NextQuestTimer", (float)GetRemainingTimeForNextQuest().TotalSeconds) { DontSave = true };
		nextQuestTimer.OnTick += OnNextQuestTimerTick;
		// Sends the remaining time once after a second, in addition to the timer's own ticks.
		LeanTween.delayedCall(() => { OnNextQuestTimerTick(nextQuestTimer); }, 1);
		nextQuestTimer.OnTimerFinished += OnNextQuestTimerFinished;
		nextQuestTimer.Start();
	}

	protected QuestModel GetQuest(string questID) {
		var questPath = QuestsGroup + "." + questID;
		var quest = CurrentGameState.Instance.GetModel<QuestModel>(questPath);

		if (quest == null) {
			return null;
		}

		if (!dayQuest.CurrentQuestIDs.Contains(questID)) {
			return null;
		}

		// Returns the instance already in CurrentQuests at that index when there is one, otherwise
		// the model from game state.
		var questIndex = dayQuest.CurrentQuestIDs.FindIndex(questID);

		if (questIndex != -1 && CurrentQuests.Count > questIndex) {
			return CurrentQuests[questIndex];
		}

		return quest;
	}

	private void OnNextQuestTimerFinished(Timer timer) {
		if (timer != null) {
			timer.OnTimerFinished -= OnNextQuestTimerFinished;
			// Only a real timer restarts the clock here, because the immediate path in
			// InitNextQuestTimer has already set it.
			dayQuest.DateStarted = DateTime.Now;
		}

		nextQuestTimer = null;

		InitNewDayQuest();
		CurrentQuests.Add(GetQuest(dayQuest.CurrentQuestIDs[dayQuest.CurrentQuestIDs.Count - 1]));

		if (OnNextDailyQuestTimerExpired != null) {
			OnNextDailyQuestTimerExpired(CurrentQuests[CurrentQuests.Count - 1]);
		}

		InitNextQuestTimer();
	}

	private void OnNextQuestTimerTick(Timer timer) {
		if (OnNextQuestTimeChange != null) {
			OnNextQuestTimeChange(GetRemainingTimeForNextQuest());
		}
	}

	public TimeSpan GetRemainingTimeForNextQuest() {
		if (dayQuest.CurrentQuestIDs.Count >= MaxDailyMissions) {
			return new TimeSpan(0);
		}

		// For example, if the clock started 3.5 hours ago, this returns 2.5 hours.
		return (dayQuest.DateStarted + delta) - DateTime.Now;
	}

	public void Notify(string questEvent, params object[] parameters) {
		for (int i = 0; i < CurrentQuests.Count; i++) {
			CurrentQuests[i].Notify(questEvent, parameters);
		}
	}

	public void AddQuest(QuestModel quest) {
		if (CurrentQuests.Contains(quest)) {
			RemoveQuest(quest);
		}

		dayQuest.CurrentQuestIDs.Add(quest.Name);
		CurrentQuests.Add(GetQuest(dayQuest.CurrentQuestIDs[dayQuest.CurrentQuestIDs.Count - 1]));

		if (dayQuest.CurrentQuestIDs.Count >= MaxDailyMissions) {
			StopNextQuestTimer();
		}
	}

	public void RemoveQuest(int index) {
		var eventParams = new DevToDev.CustomEventParams();
		eventParams.AddParam("Name", CurrentQuests[index].Name);
		DevToDev.Analytics.CustomEvent("Quest_Reward", eventParams);

		CurrentQuests.RemoveAt(index);
		dayQuest.CurrentQuestIDs.RemoveAt(index);

		// Dropping from three to two restarts the six-hour wait from now. Further removals keep
		// the running timer.
		if (dayQuest.CurrentQuestIDs.Count == MaxDailyMissions - 1) {
			dayQuest.DateStarted = DateTime.Now;

			InitNextQuestTimer();
		}
	}

	public void RemoveQuest(QuestModel quest) {
		var indexOf = CurrentQuests.FindIndex(quest);

		RemoveQuest(indexOf);
	}

	private void StopNextQuestTimer() {
		if (nextQuestTimer != null) {
			nextQuestTimer.Stop();
			nextQuestTimer = null;
		}
	}
}
