/*
 * Walks the player through a first game and then through collecting the reward for finishing it.
 * Launch adds the configured quest and points a pulsing, messaged arrow at the start button. Once
 * the game starts, the arrow is cleared; at the game's end quests are notified with
 * "Complete1Game", and the stage waits for the main menu to return. That menu's mission roll is
 * then opened, and its last line's reward button gets the arrow; clicking it closes the roll and,
 * after the close animation, runs the next stage. Each event handler is hooked for one step and
 * unhooks itself, and Finish removes any left.
 */
using UnityEngine;
using Ninja;

public class TutorialTarget03_StartGame : TutorialTarget {
    Game gameController;

    public string QuestName = string.Empty;
    public string MessageID;

    QuestModel quest;
    DailyMissions dailyMissions;
    MissionLine missionLine;
    int buttonPulseTweenId = -1;

    public override void Launch(TutorialStageModel stage) {
        // A second Launch while the stage is running is ignored.
        if (Active) {
            return;
        }

        base.Launch(stage);

        gameController = Game.StandaloneInstance;
        dailyMissions = gameController.MainMenuView.dailyMissions;

        quest = CurrentGameState.Instance.GetModel<QuestModel>("Quests." + QuestName);
        quest.Init();
        // Joins the current quests; the reward step later targets the last mission line.
        QuestController.Instance.AddQuest(quest);

        ShowMessage();
    }

    void ShowArrowForStartGame() {
        ArrowTargetObject = gameController.MainMenuView.StartNewGameButton;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToBottom,
            null, 180, false, false, true, 1.6f);
        // A tap outside the button brings back the messaged arrow through ShowMessage.
        tutorialArrowWindow.OnMissClick += ShowMessage;
        buttonPulseTweenId = Tweeners.PulseOn(ArrowTargetObject, 1.1f, 0.5f);
    }

    void ShowMessage() {
        // Unhooks the previous arrow's miss-click handler before that arrow is replaced.
        if (tutorialArrowWindow != null) {
            tutorialArrowWindow.OnMissClick -= ShowMessage;
        }

        ArrowTargetObject = gameController.MainMenuView.StartNewGameButton;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToLeft,
            MessageID, 150, true, false, true, 1.6f);
        tutorialArrowWindow.OnClick();
        buttonPulseTweenId = Tweeners.PulseOn(ArrowTargetObject, 1.1f, 0.5f);

        // The game's start marks this step done; the button click itself is not watched.
        gameController.OnStart += OnGameStart;
    }

    void OnGameStart() {
        gameController.OnStart -= OnGameStart;

        LeanTween.cancel(buttonPulseTweenId);
        buttonPulseTweenId = -1;

        // Hides the arrow and stops the pulse while the game runs.
        Clean();

        gameController.OnGameEnd += OnGameEnd;
    }

    void OnGameEnd(bool win, DeathType deathType) {
        gameController.OnGameEnd -= OnGameEnd;

        // Sent whether the game was won or lost.
        QuestController.Instance.Notify("Complete1Game", this);

        gameController.OnShowMainMenuWindow += OnMainMenuOpened;
    }

    /// <summary>
    /// The menu after the game is a new window, so its mission roll is the one to open.
    /// </summary>
    void OnMainMenuOpened(MainMenuView mainMenuView) {
        gameController.OnShowMainMenuWindow -= OnMainMenuOpened;
        dailyMissions = mainMenuView.dailyMissions;
        mainMenuView.OnWindowWasShown += OnMainMenuShown;
    }

    void OnMainMenuShown(ViewController viewController) {
        gameController.MainMenuView.OnWindowWasShown -= OnMainMenuShown;
        dailyMissions.Init();
        OpenAchieveScroll(null);
        // Input stays off until the roll's opening animation ends.
        InputHelper.SwitchOFF();
    }

    void OpenAchieveScroll(MainMenuView mainMenuView) {
        dailyMissions.OpenPaperRoll();
        dailyMissions.OnOpenAnimationComplete += ShowAchieveForReward;
    }

    void ShowAchieveForReward() {
        dailyMissions.OnOpenAnimationComplete -= ShowAchieveForReward;

        InputHelper.SwitchON();

        // The last mission line is taken as the quest's line.
        missionLine = dailyMissions.MissionLines[dailyMissions.MissionLines.Count - 1];
        missionLine.OnGetRewardClick += RewardGot;

        ArrowTargetObject = missionLine.GetRewardButton;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToRight,
            null, 180, false, false, true, 1.75f);

        // Unlike the start-button arrows, this arrow has no miss-click handler.
        buttonPulseTweenId = Tweeners.PulseOn(ArrowTargetObject, 1.1f, 0.5f);
    }

    public void RewardGot() {
        missionLine.OnGetRewardClick -= RewardGot;

        LeanTween.cancel(buttonPulseTweenId);
        buttonPulseTweenId = -1;

        Finish(Tutorial);
    }

    void Clean() {
        StopAllCoroutines();
        LeanTween.cancel(gameObject);

        if (buttonPulseTweenId > -1) {
            LeanTween.cancel(buttonPulseTweenId);
        }

        TutorialArrow.HideObject();
    }

    public override void Finish(TutorialStageModel stage, bool cheatUsed = false) {
        // If the stage ends early, any step's handler may still be attached, so all of them are
        // removed here.
        gameController.OnStart -= OnGameStart;
        gameController.OnGameEnd -= OnGameEnd;
        gameController.OnShowMainMenuWindow -= OnMainMenuOpened;
        gameController.MainMenuView.OnWindowWasShown -= OnMainMenuShown;

        if (tutorialArrowWindow != null) {
            tutorialArrowWindow.OnMissClick -= ShowMessage;
            tutorialArrowWindow.OnArrowShown -= InputHelper.SwitchON;
        }

        Clean();

        dailyMissions.ClosePaperRoll();

        InputHelper.SwitchOFF();
        dailyMissions.OnCloseAnimationComplete += OnCloseAnimationComplete_StartNext;

        base.Finish(stage, cheatUsed);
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
