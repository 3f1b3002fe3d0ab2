/*
 * Leads the player to tap the ready chest in incubator slot 0 and open it, then reports how long
 * that took. ShowArrowToOpenChest reroutes the slot's click to OnReadyChestClick. That handler
 * restores the click, opens the chest window with a fixed loot list, and finishes the stage when
 * the window closes. Finish itself starts the next stage through
 * TutorialController.ExecuteCurrent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialTarget06_OpenChestAndGetSkills : TutorialTarget
{
    Ninja.Game gameController;
    public string ReadyChestMessageID;
    DateTime startTime;
    DateTime endTime;
    ChestsWidget chestsWidget;
    UIEventTrigger trigger;
    MonoBehaviour targetOriginal;
    string methodNameOriginal;
    OpenChestView openChestView;

    public override void Launch(TutorialStageModel stage)
    {
        if (Active) return;
        base.Launch(stage);

        gameController = Ninja.Game.StandaloneInstance;

        ShowArrowToOpenChest();
    }

    void ShowArrowToOpenChest()
    {
        chestsWidget = gameController.MainMenuView.chestsWidget;
        ArrowTargetObject = chestsWidget.ChestIncubators[0].BordersForArrow;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToTop,
            ReadyChestMessageID, 150, true, false, true, 1.6f, .5f, 50);
        tutorialArrowWindow.OnClick();

        // NGUI invokes the delegate by target and method name, so the name set here must match
        // OnReadyChestClick exactly; the original pair is kept for restoring.
        trigger = chestsWidget.ChestIncubators[0].EventTrigger;
        targetOriginal = trigger.onClick[0].target;
        trigger.onClick[0].target = this;
        methodNameOriginal = trigger.onClick[0].methodName;
        trigger.onClick[0].methodName = "OnReadyChestClick";

        // Start of the timed span; Finish logs the seconds from here to its own call.
        startTime = DateTime.Now;
    }

    void OnReadyChestClick()
    {
        trigger.onClick[0].target = targetOriginal;
        trigger.onClick[0].methodName = methodNameOriginal;

        TutorialArrow.HideObject();

        // The loot holds two IceBall entries: the bonus from GetBonus with Value set to 0, and a
        // clone of it.
        var loot = new List<InventoryModel.Item>();
        BonusInventoryItem bonus = PlayerController.Instance.GetBonus(BonusTypes.IceBall);
        bonus.Value = 0;
        loot.Add(bonus);
        loot.Add(bonus.Clone() as BonusInventoryItem);

        openChestView = InstancesManager.WindowsManager.CreateWindow(new OpenChestStarter(0,
            transform.position,
            chestsWidget.ChestIncubators[0].ChestSpineWidget.skeletonDataAsset,
            chestsWidget.ChestIncubators[0].chest.QualityType,
            loot)).View as OpenChestView;
        openChestView.OnWindowClosed += OnOpenChestWindowClosed;
        openChestView.Show();
    }

    void OnOpenChestWindowClosed(ViewController viewController)
    {
        // Unhooked before finishing, so a second close event cannot run Finish again.
        viewController.OnWindowClosed -= OnOpenChestWindowClosed;
        chestsWidget.ChestIncubators[0].UpdateView();
        Finish(Tutorial);
    }

    void Clean()
    {
        StopAllCoroutines();
        LeanTween.cancel(gameObject);
        TutorialArrow.HideObject();
    }

    public override void Finish(TutorialStageModel stage, bool cheatUsed = false)
    {
        Clean();

        endTime = DateTime.Now;

        var dtdParams = new DevToDev.CustomEventParams();
        dtdParams.AddParam("Name", "Step 08");
        // For example, Finish called 12.5 seconds after the arrow appeared logs Duration 12.5.
        dtdParams.AddParam("Duration", (float)(endTime - startTime).TotalSeconds);
        DevToDev.Analytics.CustomEvent("Tutorial", dtdParams);

        base.Finish(stage, cheatUsed);
        TutorialController.ExecuteCurrent();
    }

    /// <summary>
    /// Grants the stage's result without the window. It adds the IceBall bonus to inventory, then
    /// adds it again after raising Value by one, and uses up slot 0's chest. The slot redirect is
    /// undone only if it is still in place.
    /// </summary>
    protected override void CheatUsed()
    {
        PlayerController.Instance.Inventory.AddInventoryItem(PlayerController.Instance.GetBonus(BonusTypes.IceBall));
        BonusInventoryItem bonus = PlayerController.Instance.GetBonus(BonusTypes.IceBall);
        bonus.Value++;
        PlayerController.Instance.Inventory.AddInventoryItem(bonus);
        PlayerController.Instance.UseChestInIncubator(0);
        chestsWidget.ChestIncubators[0].UpdateView();
        if (trigger != null && trigger.onClick[0].methodName != methodNameOriginal)
        {
            trigger.onClick[0].target = targetOriginal;
            trigger.onClick[0].methodName = methodNameOriginal;
        }
    }
}
