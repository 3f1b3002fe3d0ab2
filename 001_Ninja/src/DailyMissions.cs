/*
 * Drives the daily missions panel: a main-menu summary with the mission count, the next-quest
 * timer and a done marker, plus a Spine paper roll that animates open into a table of MissionLine
 * rows. Quests come from QuestController, and the rows are rebuilt from the quests list whenever
 * that list or its timer changes. Opening and closing play the roll's "tap" and "close"
 * animations. The roll and skin buttons are disabled from OpenPaperRoll until the close animation
 * finishes, so the sequence cannot restart midway. Init and DeInit add and remove the
 * QuestController subscriptions as a pair.
 */
using Engine.Source.Common.Addons;
using Engine.Source.Common.Mechanics;
using Engine.Source.Common.Mechanics.Ninja;
using Engine.Source.Commons.Tweeners;
using Engine.Source.Components.Gui;
using Ninja;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DailyMissions : MonoBehaviourEx
{
    public event Action OnOpenAnimationComplete;
    public event Action OnCloseAnimationComplete;

    public UITable table;
    public MissionLine template;
    public GameObject mainMenuGO;
    public GameObject missionsGO;
    public UISpineWidget paperRoll;
    public UILabel missionsNum;
    public UILabel timeMainMenu;
    public UILabel timePaperRoll;
    public UISprite HasDoneIcon;
    public BoxCollider paperRollButton;
    public BoxCollider chooseSkinButton;

    private List<MissionLine> missionLines = new List<MissionLine>();

    public List<MissionLine> MissionLines
    {
        get { return missionLines; }
    }

    private List<QuestModel> quests = new List<QuestModel>();
    /// <summary>
    /// True from OpenPaperRoll until the close animation completes; while it is set,
    /// UpdateHasDoneIcon does nothing.
    /// </summary>
    private bool paperRollShown;

    public void Init()
    {
        // Takes whatever quests exist now; the list is replaced when OnDailyQuestsInitCompleted
        // delivers the daily set.
        quests = QuestController.Instance.CurrentQuests;
        QuestController.Instance.OnDailyQuestsInitCompleted += LoadDailyAchieves;
        QuestController.Instance.OnNextQuestTimeChange += OnNextAchieveTimeChange;
        QuestController.Instance.OnNextDailyQuestTimerExpired += OnNextDailyAchieveTimerExpired;

        mainMenuGO.SetActive(true);
        missionsGO.SetActive(false);
        template.gameObject.SetActive(false);

        paperRollButton.enabled = chooseSkinButton.enabled = true;

        paperRoll.Initialize();
        paperRoll.ReInit();
        paperRoll.Skeleton.SetToSetupPose();
        paperRoll.AnimationState.SetAnimation(0, "passive", true);

        UpdateMissionsNumLabel();
        UpdateHasDoneIcon();
        OnNextAchieveTimeChange(QuestController.Instance.GetRemainingTimeForNextQuest());
    }

    void LoadDailyAchieves(List<QuestModel> dailyQuests)
    {
        // Unsubscribes itself so the daily set is loaded once per Init.
        QuestController.Instance.OnDailyQuestsInitCompleted -= LoadDailyAchieves;

        quests = dailyQuests;
        UpdateMissionsNumLabel();
        UpdateHasDoneIcon();
        Clean(true);
        CreateLines();
    }

    private void OnNextDailyAchieveTimerExpired(QuestModel quest)
    {
        UpdateMissionsNumLabel();
        UpdateHasDoneIcon();
        OnNextAchieveTimeChange(QuestController.Instance.GetRemainingTimeForNextQuest());
        Clean(true);
        CreateLines();
    }

    private void OnNextAchieveTimeChange(TimeSpan delta)
    {
        // A zero or negative remaining time clears both timer labels instead of showing a
        // countdown.
        if (delta <= TimeSpan.Zero)
        {
            timePaperRoll.text = string.Empty;
            timeMainMenu.text = string.Empty;
        }
        else
        {
            timePaperRoll.text = string.Format(LocalizationManager.GetLocalizedString("ID_Text_NextChallengeTime"), GetTimeFromDelta(delta));
            timeMainMenu.text = GetTimeFromDelta(delta);
        }
    }

    private string GetTimeFromDelta(TimeSpan delta)
    {
        return ChestIncubatorWidget.GetTimeString((float)delta.TotalHours);
    }


    public void OpenPaperRoll()
    {
        var parameters = new DevToDev.CustomEventParams();
        parameters.AddParam("Quests", quests.Count);
        DevToDev.Analytics.CustomEvent("Quest_Scroll", parameters);
        
        mainMenuGO.SetActive(false);
        paperRollShown = true;
        paperRollButton.enabled = chooseSkinButton.enabled = false;
        HasDoneIcon.gameObject.SetActive(false);

        // The handler is removed inside OnOpenComplete, so each tap attaches and clears one
        // callback.
        paperRoll.AnimationState.SetAnimation(0, "tap", false).Complete += OnOpenComplete;

        InstancesManager.AudioManager.PlaySoundInGroup("Sounds", "scroll_open");
    }

    private void OnOpenComplete(Spine.TrackEntry trackentry)
    {
        trackentry.Complete -= OnOpenComplete;
        missionsGO.SetActive(true);
        // Once the roll is open it is hidden and the mission list is shown in its place;
        // ClosePaperRoll reverses this before playing "close".
        paperRoll.gameObject.SetActive(false);
        UpdateMissionsNumLabel();
        Clean(true);
        CreateLines();

        if (OnOpenAnimationComplete != null)
            OnOpenAnimationComplete();
    }


    public void ClosePaperRoll()
    {
        missionsGO.SetActive(false);
        paperRoll.gameObject.SetActive(true);

        paperRoll.AnimationState.SetAnimation(0, "close", false).Complete += OnCloseComplete;
        Clean();
        DevToDev.Analytics.CustomEvent("Quest_ScrollClose");
    }

    private void OnCloseComplete(Spine.TrackEntry trackentry)
    {
        trackentry.Complete -= OnCloseComplete;
        paperRollShown = false;
        mainMenuGO.SetActive(true);
        paperRollButton.enabled = chooseSkinButton.enabled = true;

        UpdateHasDoneIcon();

        if (OnCloseAnimationComplete != null)
            OnCloseAnimationComplete();
    }

    /// <summary>
    /// Immediate destruction is used when new lines are created right after. Destroy is deferred to
    /// the end of the frame, so with it the old rows would still be under the table when it
    /// repositions.
    /// </summary>
    private void Clean(bool destroyImmediate = false)
    {
        for (int i = 0; i < missionLines.Count; i++)
        {
            if (destroyImmediate)
                DestroyImmediate(missionLines[i].gameObject);
            else
                Destroy(missionLines[i].gameObject);
        }
        missionLines.Clear();
    }

    public void CreateLines()
    {
        for (int i = 0; i < quests.Count; i++)
        {
            var line = Instantiate(template, table.transform).GetComponent<MissionLine>();
            line.Init(this, quests[i]);
            missionLines.Add(line);
        }
        table.Reposition();
    }

    private void UpdateMissionsNumLabel()
    {
        missionsNum.text = quests.Count.ToString();
    }

    public void UpdateHasDoneIcon()
    {
        // Only ever turns the icon on, and only if some quest is done; OpenPaperRoll is what hides
        // it.
        if (paperRollShown)return;
        for (int i = 0; i < quests.Count; i++)
        {
            if (quests[i].IsDone())
            {
                HasDoneIcon.gameObject.SetActive(true);
            }
        }
    }

    public void DeInit()
    {
        QuestController.Instance.OnDailyQuestsInitCompleted -= LoadDailyAchieves;
        QuestController.Instance.OnNextQuestTimeChange -= OnNextAchieveTimeChange;
        QuestController.Instance.OnNextDailyQuestTimerExpired -= OnNextDailyAchieveTimerExpired;

        Clean();
    }

    public void RemoveQuest(MissionLine line)
    {
        // The line is removed from the list before it is destroyed, so later Clean calls do not
        // touch it.
        missionLines.Remove(line);
        Destroy(line.gameObject);
        table.Reposition();

        // The quest is removed from QuestController after its row, then the count, done marker and
        // timer are refreshed from the new state.
        QuestController.Instance.RemoveQuest(line.Quest);
        

        UpdateMissionsNumLabel();
        UpdateHasDoneIcon();
        OnNextAchieveTimeChange(QuestController.Instance.GetRemainingTimeForNextQuest());
    }
}
