/*
 * Walks the player through putting a chest into incubator slot 0 and waiting for it to be ready,
 * as a chain of event-driven steps. Launch points an arrow at the slot and reroutes its click to
 * OnSlotClick. That opens the chest chooser, whose shown event leads to the OK-button arrow. The
 * chooser's close event leads to BoostChestInSlot, and the slot's OnChestReady event ends the
 * stage. Each step unhooks the handler that fired it before wiring the next one, and misses on any
 * arrow are counted for the analytics event sent by Finish.
 */
using UnityEngine;

public class TutorialTarget05_ChestIncubator : TutorialTarget
{
    Ninja.Game gameController;
    public string IncubatorSlotMessageID;
    public string PutChestMessageID;
    public string WaitMessageID;
    Vector3 lastArrowPoint;
    /// <summary>
    /// Count of taps that missed the highlighted target, raised by OnMissClick across every arrow
    /// this stage shows.
    /// </summary>
    int numTaps;
    ChestsWidget chestsWidget;
    UIEventTrigger trigger;
    /// <summary>
    /// The slot trigger's original target and method name, saved so OnSlotClick or CheatUsed can
    /// undo the redirect.
    /// </summary>
    MonoBehaviour targetOriginal;
    string methodNameOriginal;
    ChooseChestToSlotView chooseChestWindow;
    /// <summary>
    /// Id of the OK-button pulse tween; -1 means no pulse is running, which Clean checks before
    /// cancelling.
    /// </summary>
    private int buttonPulseTweenId = -1;

    public override void Launch(TutorialStageModel stage)
    {
        if (Active) return;
        base.Launch(stage);
        gameController = Ninja.Game.StandaloneInstance;

        chestsWidget = gameController.MainMenuView.chestsWidget;

        // A chest already ready in slot 0 leaves nothing to teach, so the stage finishes at once
        // and hands control to the next one.
        if (chestsWidget.ChestIncubators[0].CurState == ChestIncubatorWidget.States.ReadyChest)
        {
            Finish(Tutorial);
            TutorialController.ExecuteCurrent();
            return;
        }

        ShowArrowForIncubatorSlot();
    }

    void ShowArrowForIncubatorSlot()
    {
        ArrowTargetObject = chestsWidget.ChestIncubators[0].BordersForArrow;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToTop,
            IncubatorSlotMessageID, 140, true, false, true, 1.6f, .5f, 50);
        tutorialArrowWindow.OnMissClick += OnMissClick;
        tutorialArrowWindow.OnClick();


        // NGUI invokes the delegate by target and method name, so this makes the next tap on the
        // slot call OnSlotClick instead of its normal action; the method must keep that exact
        // name.
        trigger = chestsWidget.ChestIncubators[0].EventTrigger;
        targetOriginal = trigger.onClick[0].target;
        trigger.onClick[0].target = this;
        methodNameOriginal = trigger.onClick[0].methodName;
        trigger.onClick[0].methodName = "OnSlotClick";
    }

    void OnSlotClick()
    {
        if (tutorialArrowWindow != null)
        {
            tutorialArrowWindow.OnMissClick -= OnMissClick;
        }

        // The original handler is put back first, so later taps on the slot behave normally.
        trigger.onClick[0].target = targetOriginal;
        trigger.onClick[0].methodName = methodNameOriginal;

        chooseChestWindow = InstancesManager.WindowsManager.CreateWindow(
            new ChooseChestToSlotStarter(0, new ChestsPanel.ShowItems(false, true, false, false))).View as ChooseChestToSlotView;
        chooseChestWindow.OnWindowWasShown += this.ChooseChestWindow_OnWindowWasShown;
        chooseChestWindow.Show();
        TutorialArrow.HideObject();

        // Input stays blocked until ChooseChestWindow_OnWindowWasShown reaches
        // ShowArrowForOkButton, which switches it back on.
        InputHelper.SwitchOFF();
    }

    void ChooseChestWindow_OnWindowWasShown(ViewController obj)
    {
        chooseChestWindow.OnWindowWasShown -= this.ChooseChestWindow_OnWindowWasShown;
        ShowArrowForOkButton();
    }

    void ShowArrowForOkButton()
    {
        InputHelper.SwitchON();

        ArrowTargetObject = chooseChestWindow.chestsPanel.OkButton;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToTop,
            PutChestMessageID, 200, true, false, true, 1.6f, .5f, 50);
        tutorialArrowWindow.OnMissClick += OnMissClick;
        tutorialArrowWindow.OnClick();

        buttonPulseTweenId = Tweeners.PulseOn(ArrowTargetObject, 1.1f, 0.5f);

        // BoostChestInSlot runs whenever the chooser closes, not only through the OK button.
        chooseChestWindow.OnWindowClosed += this.BoostChestInSlot;
    }

    void BoostChestInSlot(ViewController viewController)
    {
        if (tutorialArrowWindow != null)
        {
            tutorialArrowWindow.OnMissClick -= OnMissClick;
        }

        TutorialArrow.HideObject();
        LeanTween.cancel(buttonPulseTweenId);
        buttonPulseTweenId = -1;

        var data = PlayerController.Instance.PlayerInfo.GetIncubatorDataBySlotNumber(0);
        // MoveTime shifts slot 0's incubation data by this fixed amount, and UpdateView then
        // redraws the slot from that data.
        data.MoveTime(7195);
        chestsWidget.ChestIncubators[0].UpdateView();

        ArrowTargetObject = chestsWidget.ChestIncubators[0].gameObject;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToLeft,
            WaitMessageID, 200, true, false, true, 1.6f, .5f, 50);
        tutorialArrowWindow.OnMissClick += OnMissClick;
        tutorialArrowWindow.OnClick();

        // The slot's collider stays off while waiting so it can't be tapped; OnChestReady turns it
        // back on.
        chestsWidget.ChestIncubators[0].GetComponent<Collider>().enabled = false;

        chestsWidget.ChestIncubators[0].OnChestReady += this.OnChestReady;
    }

    void OnChestReady(InventoryModel.Item obj)
    {
        chestsWidget.ChestIncubators[0].GetComponent<Collider>().enabled = true;
        chestsWidget.ChestIncubators[0].OnChestReady -= this.OnChestReady;

        if (tutorialArrowWindow != null)
        {
            tutorialArrowWindow.OnMissClick -= OnMissClick;
        }

        TutorialArrow.HideObject();

        Finish(Tutorial);
        TutorialController.ExecuteCurrent();
    }

    void OnMissClick()
    {
        numTaps++;
    }

    void Clean()
    {
        StopAllCoroutines();
        LeanTween.cancel(gameObject);

        if (buttonPulseTweenId > -1)
        {
            LeanTween.cancel(buttonPulseTweenId);
        }

        TutorialArrow.HideObject();
    }

    public override void Finish(TutorialStageModel stage, bool cheatUsed = false)
    {
        Clean();

        var dtdParams = new DevToDev.CustomEventParams();
        dtdParams.AddParam("Name", "Step 07");
        dtdParams.AddParam("Taps", numTaps);
        // Focus is 0 when no tap missed and 1 otherwise; for example, numTaps 3 gives Taps 3 and
        // Focus 1.
        dtdParams.AddParam("Focus", (numTaps == 0) ? 0 : 1);
        DevToDev.Analytics.CustomEvent("Tutorial", dtdParams);

        base.Finish(stage, cheatUsed);
    }

    /// <summary>
    /// Applies the stage's end state directly: the last chest in inventory (index Count - 1) goes
    /// into slot 0 and its time is advanced. The slot redirect is undone only if it is still in
    /// place.
    /// </summary>
    protected override void CheatUsed()
    {
        PlayerController.Instance.MoveChestIntoIncubator(PlayerController.Instance.Inventory.Chests.Count - 1, 0);
        var data = PlayerController.Instance.PlayerInfo.GetIncubatorDataBySlotNumber(0);
        data.MoveTime(7199);
        chestsWidget.ChestIncubators[0].UpdateView();
        if (trigger != null && trigger.onClick[0].methodName != methodNameOriginal)
        {
            trigger.onClick[0].target = targetOriginal;
            trigger.onClick[0].methodName = methodNameOriginal;
        }
    }
}
