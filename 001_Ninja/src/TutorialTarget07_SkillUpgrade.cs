/*
 * Guides the player from the main menu into the skin screen to put an IceBall skill into the first
 * bonus slot, tap that slot, drop a second IceBall on the fuse area, then go back. Each step is a
 * handler that unhooks itself and wires the next. The redirected character button opens
 * ChooseSkinView, and item centering starts the first drag. A filled slot 0 leads to the slot tap,
 * the second drop hides the fuse area, and closing the skin view finishes the stage. bonusSlotBusy
 * and fuseUsed record progress, so OnGameQuit can finish the stage or roll back the filled slot.
 */
using System;
using UnityEngine;

public class TutorialTarget07_SkillUpgrade : TutorialTarget
{
    Ninja.Game gameController;
    public string CustomizeMessageID;
    public string DragSkillMessageID;
    /// <summary>
    /// Four points each, passed to the dragging-hand animation for the first and the second drag.
    /// </summary>
    public Vector3[] Skill1Bezier = new Vector3[4];
    public Vector3[] Skill2Bezier = new Vector3[4];
    public string UpgradeSkillMessageID;
    TutorialDraggingHandWindow tutorialDraggingHandWindow;
    /// <summary>
    /// Set once slot 0 holds the first skill; only OnGameQuit reads it.
    /// </summary>
    bool bonusSlotBusy;
    /// <summary>
    /// Set once the second skill is dropped; OnGameQuit finishes the stage when it is true.
    /// </summary>
    bool fuseUsed;
    DateTime startTime;
    DateTime endTime;
    UIEventTrigger trigger;
    MonoBehaviour targetOriginal;
    string methodNameOriginal;
    ChooseSkinView chooseSkinView;
    UIDragDropItemWithEvents dragDropItem;
    BonusPanelItem bonusItem;
    /// <summary>
    /// Trigger on bonus slot 0 that carries the temporary OnSkill1Click delegate.
    /// </summary>
    UIEventTrigger triggerNext;
    /// <summary>
    /// Item the second-drag arrow first pointed at, kept so a failed drag can point back at it.
    /// </summary>
    GameObject skill2ItemObj;

    public override void Launch(TutorialStageModel stage)
    {
        if (Active) return;
        base.Launch(stage);
        gameController = Ninja.Game.StandaloneInstance;

        // Stays subscribed for the whole stage; both Finish and OnGameQuit unsubscribe.
        InstancesManager.OnStartQuit += OnGameQuit;

        ShowArrowForChar();
    }

    void ShowArrowForChar()
    {
        ArrowTargetObject = gameController.MainMenuView.chooseSkinButton.gameObject;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToRight,
                CustomizeMessageID, 150, true, false, true, 2.35f, .5f, 50);
        tutorialArrowWindow.OnClick();


        // Redirects the character button's NGUI delegate to OnCharButtonClick by name;
        // OnCharButtonClick and CheatUsed restore the saved target and name.
        trigger = gameController.MainMenuView.chooseSkinButton.EventTrigger;
        targetOriginal = trigger.onClick[0].target;
        trigger.onClick[0].target = this;
        methodNameOriginal = trigger.onClick[0].methodName;
        trigger.onClick[0].methodName = "OnCharButtonClick";

        startTime = DateTime.Now;
    }

    void OnCharButtonClick()
    {
        trigger.onClick[0].target = targetOriginal;
        trigger.onClick[0].methodName = methodNameOriginal;

        TutorialArrow.HideObject();
        TutorialMessage.HideWindow();

        // The menu is closed and the game object deactivated with its tweens paused;
        // ReOpenMainMenu reverses all three when the skin view hides.
        gameController.MainMenuView.Close();
        gameController.gameObject.SetActive(false);
        Tweeners.PauseTweens(gameController.gameObject);

        chooseSkinView = InstancesManager.WindowsManager.CreateWindow(
            gameController.MainMenuView,
            new ChooseSkinStarter(BonusTypes.IceBall)).View as ChooseSkinView;
        chooseSkinView.OnHideWindow += ReOpenMainMenu;
        chooseSkinView.Show();

        // Input stays off until the bonus shop raises OnItemCentered, whose handler switches it
        // back on and starts the first drag step.
        InputHelper.SwitchOFF();

        chooseSkinView.bonusShopPanel.OnItemCentered += OnItemCentered;
    }

    void OnItemCentered()
    {
        chooseSkinView.bonusShopPanel.OnItemCentered -= OnItemCentered;

        InputHelper.SwitchON();

        ShowDraggingHandForSkill1();
    }

    void ShowDraggingHandForSkill1()
    {
        tutorialDraggingHandWindow = TutorialDraggingHand.Show(new TutorialDraggingHand.Options(Skill1Bezier, 2, true, 0));
        ArrowTargetObject = chooseSkinView.bonusShopPanel.CurrentItemObj;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToRight,
            null, 180, false, false, false, 1.6f, .5f, 50);

        // The shop item is watched two ways: dragging raises OnCloneItem, and clicking raises
        // OnItemClicked, which is treated as a placement. Scrolling stays disabled until the first
        // skill is placed.
        dragDropItem = chooseSkinView.bonusShopPanel.CurrentItemObj.GetComponent<UIDragDropItemWithEvents>();
        bonusItem = dragDropItem.GetComponent<BonusPanelItem>();
        dragDropItem.OnCloneItem += OnStartDraggingSkill1;
        bonusItem.OnItemClicked += OnItemClicked;
        chooseSkinView.bonusShopPanel.itemsScroll.enabled = false;
    }

    void OnItemClicked()
    {
        bonusItem.OnItemClicked -= OnItemClicked;
        dragDropItem.OnCloneItem -= OnStartDraggingSkill1;

        // A click goes through the same slot-0 check as a drag, so it only counts if the slot is
        // actually filled.
        OnSuccessFinishDraggingSkill1();
    }

    void OnStartDraggingSkill1(GameObject cloneObj)
    {
        dragDropItem.OnCloneItem -= OnStartDraggingSkill1;
        // From here the clone is watched instead of the shop item, and its reparent outcome
        // decides success or failure.
        dragDropItem = cloneObj.GetComponent<UIDragDropItemWithEvents>();
        dragDropItem.OnNotReparentAfterDrag += OnFailFinishDraggingSkill1;
        dragDropItem.OnReparentAfterDrag += OnSuccessFinishDraggingSkill1;
        chooseSkinView.bonusShopPanel.SellTooltip.gameObject.SetActive(false);
        TutorialArrow.HideObject();
    }

    /// <summary>
    /// Returns to the pre-drag state: the arrow goes back to the shop's current item, and
    /// OnCloneItem is watched on it again.
    /// </summary>
    void OnFailFinishDraggingSkill1()
    {
        dragDropItem.OnNotReparentAfterDrag -= OnFailFinishDraggingSkill1;
        dragDropItem.OnReparentAfterDrag -= OnSuccessFinishDraggingSkill1;

        ArrowTargetObject = chooseSkinView.bonusShopPanel.CurrentItemObj;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToRight,
            null, 180, false, false, false, 1.6f, .5f, 50);
        dragDropItem = chooseSkinView.bonusShopPanel.CurrentItemObj.GetComponent<UIDragDropItemWithEvents>();
        dragDropItem.OnCloneItem += OnStartDraggingSkill1;
    }

    void OnSuccessFinishDraggingSkill1()
    {
        // Success is judged by slot 0 of the grid holding a BonusPanelItem, not by the event
        // alone; an empty slot falls back to the failure path.
        var slot = chooseSkinView.bonusShopPanel.FuseToolTip.bonusSlots.bonusSlotsGrid.GetChild(0).GetComponent<SkinBonusSlotItem>();
        if (slot.BonusPanelItem == null)
        {
            OnFailFinishDraggingSkill1();
            return;
        }

        tutorialDraggingHandWindow.Close();
        bonusSlotBusy = true;
        dragDropItem.OnNotReparentAfterDrag -= OnFailFinishDraggingSkill1;
        dragDropItem.OnReparentAfterDrag -= OnSuccessFinishDraggingSkill1;
        bonusItem.OnItemClicked -= OnItemClicked;
        bonusItem.BlockClick = false;
        chooseSkinView.bonusShopPanel.itemsScroll.enabled = true;

        // The Step 09 duration runs from ShowArrowForChar to this placement.
        endTime = DateTime.Now;

        var dtdParams = new DevToDev.CustomEventParams();
        dtdParams.AddParam("Name", "Step 09");
        dtdParams.AddParam("Duration", (float)(endTime - startTime).TotalSeconds);
        DevToDev.Analytics.CustomEvent("Tutorial", dtdParams);

        ShowArrowForSkill1InSlot();
    }

    void ShowArrowForSkill1InSlot()
    {
        ArrowTargetObject = chooseSkinView.bonusShopPanel.FuseToolTip.bonusSlots.bonusSlotsGrid.GetChild(0).gameObject;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToTop,
            UpgradeSkillMessageID, 240, true, false, false, 1.6f, .5f, 50);
        tutorialArrowWindow.OnClick();

        triggerNext = chooseSkinView.bonusShopPanel.FuseToolTip.bonusSlots.bonusSlotsGrid.GetChild(0).GetComponent<UIEventTrigger>();
        // A delegate is appended but index 0 is configured, so it is the added one only when the
        // slot's onClick list starts empty; OnSkill1Click removes index 0 again.
        triggerNext.onClick.Add(new EventDelegate());
        triggerNext.onClick[0].target = this;
        triggerNext.onClick[0].methodName = "OnSkill1Click";
        // OnSkill1Click undoes this depth change.
        triggerNext.gameObject.UIWidget().depth += 3;

        startTime = DateTime.Now;
    }

    void OnSkill1Click()
    {
        TutorialArrow.HideObject();
        triggerNext.onClick.RemoveAt(0);
        triggerNext.gameObject.UIWidget().depth -= 3;
        // Calls the slot item's OnClick directly, as if the player had tapped the item itself.
        chooseSkinView.bonusShopPanel.FuseToolTip.bonusSlots.bonusSlotsGrid.GetChild(0).GetComponentInChildren<BonusPanelItem>().OnClick();
        ShowDraggingHandForSkill2();

        endTime = DateTime.Now;

        var dtdParams = new DevToDev.CustomEventParams();
        dtdParams.AddParam("Name", "Step 10");
        dtdParams.AddParam("Duration", (float)(endTime - startTime).TotalSeconds);
        DevToDev.Analytics.CustomEvent("Tutorial", dtdParams);
    }

    void ShowDraggingHandForSkill2()
    {
        tutorialDraggingHandWindow = TutorialDraggingHand.Show(new TutorialDraggingHand.Options(Skill2Bezier, 2, true, 0));
        ArrowTargetObject = chooseSkinView.bonusShopPanel.CurrentItemObj;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToTop,
            null, 180, false, false, false, 1.6f, .5f, 50);
        tutorialArrowWindow.OnClick();
        skill2ItemObj = ArrowTargetObject;
        // The second drag is detected through the panel's OnItemCloned event rather than the
        // item's own events.
        chooseSkinView.bonusShopPanel.OnItemCloned += OnSkill2Click;
        startTime = DateTime.Now;
    }

    void OnSkill2Click(GameObject cloneObj)
    {
        chooseSkinView.bonusShopPanel.OnItemCloned -= OnSkill2Click;
        chooseSkinView.bonusShopPanel.SellTooltip.gameObject.SetActive(false);
        // The clone decides the outcome: OnNotReparentAfterDrag means failure, and the item's
        // OnItemDropped means success.
        dragDropItem = cloneObj.GetComponent<UIDragDropItemWithEvents>();
        bonusItem = cloneObj.GetComponent<BonusPanelItem>();
        dragDropItem.OnNotReparentAfterDrag += OnFailFinishDraggingSkill2;
        bonusItem.OnItemDropped += OnSuccessFinishDraggingSkill2;
        TutorialArrow.HideObject();

        // While the clone is dragged, the arrow moves to the fuse tooltip area.
        ArrowTargetObject = chooseSkinView.bonusShopPanel.FuseToolTip.tooltipArea.gameObject;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToTop,
            null, 180, false, false, false, 1.6f, .5f, 50);
        tutorialArrowWindow.OnClick();
    }

    void OnFailFinishDraggingSkill2()
    {
        dragDropItem.OnNotReparentAfterDrag -= OnFailFinishDraggingSkill2;
        bonusItem.OnItemDropped -= OnSuccessFinishDraggingSkill2;

        ArrowTargetObject = skill2ItemObj;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToTop,
            null, 180, false, false, false, 1.6f, .5f, 50);
        tutorialArrowWindow.OnClick();
        chooseSkinView.bonusShopPanel.OnItemCloned += OnSkill2Click;
    }

    void OnSuccessFinishDraggingSkill2()
    {
        dragDropItem.OnNotReparentAfterDrag -= OnFailFinishDraggingSkill2;
        bonusItem.OnItemDropped -= OnSuccessFinishDraggingSkill2;

        SkinData skinData = PlayerController.Instance.GetCurrentSkinModel().GetData();
        // When IceBall is on for the current skin, its bonus model's Value becomes 2; a model that
        // is not a BonusInventoryItem is left unchanged.
        if (skinData.IsBonusOn(BonusTypes.IceBall))
        {
            BonusInventoryItem bonus = skinData.GetBonusModel(BonusTypes.IceBall) as BonusInventoryItem;
            if (bonus != null)
            {
                bonus.Value = 2;
            }
        }

        chooseSkinView.skinShopPanel.skinInfo.UpdateBonuses();
        tutorialDraggingHandWindow.Close();
        // From here OnGameQuit finishes the stage instead of rolling back the slot.
        fuseUsed = true;

        endTime = DateTime.Now;

        var dtdParams = new DevToDev.CustomEventParams();
        // The Step 11 duration runs from ShowDraggingHandForSkill2 to this drop.
        dtdParams.AddParam("Name", "Step 11");
        dtdParams.AddParam("Duration", (float)(endTime - startTime).TotalSeconds);
        DevToDev.Analytics.CustomEvent("Tutorial", dtdParams);

        HideFuseArea();
    }

    void HideFuseArea()
    {
        chooseSkinView.bonusShopPanel.FuseToolTip.Hide();
        // Input stays off for the 0.35 seconds before ShowArrowForBackButton switches it on again.
        InputHelper.SwitchOFF();

        LeanTween.delayedCall(.35f, ShowArrowForBackButton);
    }

    void ShowArrowForBackButton()
    {
        InputHelper.SwitchON();

        ArrowTargetObject = chooseSkinView.BackButton;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToTop,
            null, 180, false, false, true, 2f, 1f, 50);
        tutorialArrowWindow.OnClick();

        if (chooseSkinView != null)
        {
            // Closing the skin view finishes the stage through ChooseSkinClosed.
            chooseSkinView.OnWindowClosed += ChooseSkinClosed;
        }
    }

    void ChooseSkinClosed(ViewController viewController)
    {
        chooseSkinView.OnWindowClosed -= ChooseSkinClosed;
        Finish(Tutorial);
    }

    /// <summary>
    /// Undoes OnCharButtonClick's hiding of the menu: reactivates the game object, resumes its
    /// tweens and opens a new main menu view.
    /// </summary>
    void ReOpenMainMenu(ViewController vc)
    {
        vc.OnWindowClosed -= this.ReOpenMainMenu;

        gameController.gameObject.SetActive(true);
        Tweeners.ResumeTweens(gameController.gameObject);
        InstancesManager.WindowsManager.CreateWindow<MainMenuView>(new MainMenuStarter(gameController, null)).View.Show();
    }

    void Clean()
    {
        StopAllCoroutines();
        LeanTween.cancel(gameObject);
        TutorialArrow.HideObject();
    }

    public override void Finish(TutorialStageModel stage, bool cheatUsed = false)
    {
        // Unhooked first, so a quit after this point can't run OnGameQuit for a finished stage.
        InstancesManager.OnStartQuit -= OnGameQuit;
        Clean();
        base.Finish(stage, cheatUsed);
        TutorialController.ExecuteCurrent();
    }

    /// <summary>
    /// Puts an IceBall bonus, with Value raised by one, into the skin's first bonus slot only when
    /// IceBall isn't on already. It then undoes the character-button redirect if that is still
    /// active.
    /// </summary>
    protected override void CheatUsed()
    {
        SkinData skinData = PlayerController.Instance.GetCurrentSkinModel().GetData();
        if (!skinData.IsBonusOn(BonusTypes.IceBall))
        {
            BonusInventoryItem bonus = PlayerController.Instance.GetBonus(BonusTypes.IceBall);
            bonus.Value++;
            skinData.Bonuses[0] = bonus;
        }

        if (trigger != null && trigger.onClick[0].methodName != methodNameOriginal)
        {
            trigger.onClick[0].target = targetOriginal;
            trigger.onClick[0].methodName = methodNameOriginal;
        }
    }

    /// <summary>
    /// Handles quitting mid-stage. After the fuse, the stage is finished. After only the first
    /// placement, slot 0 is emptied and the IceBall bonus goes back to inventory with Value 0.
    /// Before that, nothing changes.
    /// </summary>
    void OnGameQuit()
    {
        InstancesManager.OnStartQuit -= OnGameQuit;

        if (fuseUsed)
        {
            Finish(Tutorial);
        }
        else if (bonusSlotBusy)
        {
            SkinData skinData = PlayerController.Instance.GetCurrentSkinModel().GetData();
            skinData.Bonuses[0] = null;
            BonusInventoryItem bonus = PlayerController.Instance.GetBonus(BonusTypes.IceBall);
            bonus.Value = 0;
            PlayerController.Instance.Inventory.AddInventoryItem(bonus);
        }
    }
}
