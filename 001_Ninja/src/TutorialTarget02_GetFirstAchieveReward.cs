/*
 * Teaches collecting a quest reward in the main menu's daily-missions roll. Launch marks the
 * configured quest done and swaps it into the last quest slot; 0.1 s later the roll opens. Once it
 * has opened, a pulsing arrow points at the reward button of the last mission line. Clicking that
 * button reports Step 05 with the number of missed taps, closes the roll and, after the close
 * animation, runs the next tutorial stage.
 */
using UnityEngine;

public class TutorialTarget02_GetFirstAchieveReward : TutorialTarget {
    public string QuestName = string.Empty;

    DailyMissions dailyMissions;
    QuestModel quest;
    MissionLine missionLine;
    int numTaps;

    int buttonPulseTweenId = -1;

    public override void Launch(TutorialStageModel stage) {
        // A second Launch while the stage is running is ignored.
        if (Active) {
            return;
        }

        base.Launch(stage);

        dailyMissions = Ninja.Game.StandaloneInstance.MainMenuView.dailyMissions;

        quest = CurrentGameState.Instance.GetModel<QuestModel>("Quests." + QuestName);
        quest.MakeDone();

        // The last current quest is replaced, so the done quest sits last and becomes the mission
        // line the arrow targets.
        QuestController.Instance.RemoveQuest(QuestController.Instance.CurrentQuests.Count - 1);
        QuestController.Instance.AddQuest(quest);

        dailyMissions.Init();

        LeanTween.delayedCall(0.1f, () => OpenAchieveScroll(null));

        // Input stays off until the roll finishes opening.
        InputHelper.SwitchOFF();
    }

    void OpenAchieveScroll(MainMenuView mainMenuView) {
        dailyMissions.OpenPaperRoll();
        dailyMissions.OnOpenAnimationComplete += ShowAchieveForReward;
    }

    void ShowAchieveForReward() {
        dailyMissions.OnOpenAnimationComplete -= ShowAchieveForReward;

        InputHelper.SwitchON();

        missionLine = dailyMissions.MissionLines[dailyMissions.MissionLines.Count - 1];
        missionLine.OnGetRewardClick += RewardGot;

        ArrowTargetObject = missionLine.GetRewardButton;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToRight,
            string.Empty, 180, false, false, true, 1.75f);
        tutorialArrowWindow.OnMissClick += OnMissClick;
        buttonPulseTweenId = Tweeners.PulseOn(ArrowTargetObject, 1.1f, 0.5f);
    }

    void OnMissClick() {
        numTaps++;
    }

    public void RewardGot() {
        missionLine.OnGetRewardClick -= RewardGot;

        if (tutorialArrowWindow != null) {
            tutorialArrowWindow.OnMissClick -= OnMissClick;
        }

        DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
        parameters.AddParam("Name", "Step 05");
        parameters.AddParam("Taps", numTaps);
        // Focus is 0 when the reward was hit without a single miss, otherwise 1.
        parameters.AddParam("Focus", numTaps == 0 ? 0 : 1);
        DevToDev.Analytics.CustomEvent("Tutorial", parameters);

        LeanTween.cancel(buttonPulseTweenId);
        buttonPulseTweenId = -1;

        Finish(Tutorial);
    }

    void Clean() {
        StopAllCoroutines();
        LeanTween.cancel(gameObject);
        
        // -1 means no pulse is running.
        if (buttonPulseTweenId > -1) {
            LeanTween.cancel(buttonPulseTweenId);
        }

        TutorialArrow.HideObject();
    }

    public override void Finish(TutorialStageModel stage, bool cheatUsed = false) {
        if (missionLine != null) {
            missionLine.OnGetRewardClick -= RewardGot;
        }

        Clean();

        dailyMissions.ClosePaperRoll();

        // Input stays off during the close animation and comes back on just before the next stage
        // runs.
        InputHelper.SwitchOFF();
        dailyMissions.OnCloseAnimationComplete += OnCloseAnimationComplete_StartNext;

        base.Finish(stage);
    }

    void OnCloseAnimationComplete_StartNext() {
        dailyMissions.OnCloseAnimationComplete -= OnCloseAnimationComplete_StartNext;

        InputHelper.SwitchON();
        TutorialController.ExecuteCurrent();
    }

    protected override void CheatUsed() {
        // With three or more quests the last one is dropped, and the quest's current reward is
        // credited as gold directly.
        if (QuestController.Instance.CurrentQuests.Count >= 3) {
            QuestController.Instance.RemoveQuest(QuestController.Instance.CurrentQuests.Count - 1);
        }

        PlayerController.Instance.PlayerInfo.Gold += quest.GetCurrentReward();
    }
}
