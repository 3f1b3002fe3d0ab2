/*
 * Guides the purchase of a first chest in the shop. An arrow with a message points at the currency
 * plus button, whose first click handler is redirected to this component for the time being. That
 * click restores the handler and opens the shop on the chest category. After the shop is shown and
 * its item centred, a second arrow points at the item's buy button. The shop closing is taken as
 * the purchase and reported as Step 06 with the missed taps, and then the next stage runs.
 */
using UnityEngine;

public class TutorialTarget04_ShopBuyChest : TutorialTarget {
    Ninja.Game gameController;

    public string ShopButtonMessageID;
    public string BuyChestMessageID;

    ShopWindowView shopWindow;
    /// <summary>
    /// Missed taps across both arrows, reported as Taps and reduced to Focus.
    /// </summary>
    int numTaps;

    UIEventTrigger trigger;
    /// <summary>
    /// Target and method name of the plus button's first click delegate, restored on the click or
    /// by CheatUsed.
    /// </summary>
    MonoBehaviour targetOriginal;
    string methodNameOriginal;
    ShopItemWidget shopItemWidget;
    int buttonPulseTweenId = -1;

    public override void Launch(TutorialStageModel stage) {
        if (Active) {
            return;
        }

        base.Launch(stage);

        gameController = Ninja.Game.StandaloneInstance;

        ShowArrowForShop();
    }

    void ShowArrowForShop() {
        ArrowTargetObject = gameController.MainMenuView.currenciesInfoWidget.plusButton;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToTop,
            ShopButtonMessageID, 180, true, false, true, 2f);
        tutorialArrowWindow.OnMissClick += OnMissClick;
        tutorialArrowWindow.OnClick();

        buttonPulseTweenId = Tweeners.PulseOn(ArrowTargetObject, 1.1f, 0.5f);

        trigger = gameController.MainMenuView.currenciesInfoWidget.plusButton.GetComponent<UIEventTrigger>();
        targetOriginal = trigger.onClick[0].target;
        // The delegate calls its handler by the method-name string, so that string must match
        // OnPlusButtonClick; onClick[0] throws if the trigger has no entries.
        trigger.onClick[0].target = this;
        methodNameOriginal = trigger.onClick[0].methodName;
        trigger.onClick[0].methodName = "OnPlusButtonClick";
    }

    void OnMissClick() {
        numTaps++;
    }

    void OnPlusButtonClick() {
        if (tutorialArrowWindow != null) {
            tutorialArrowWindow.OnMissClick -= OnMissClick;
        }

        // Restored first so that later clicks on the plus button behave as before.
        trigger.onClick[0].target = targetOriginal;
        trigger.onClick[0].methodName = methodNameOriginal;

        // Opens on chests with focus on the first item, and closes itself once an item in that
        // category is bought.
        shopWindow = InstancesManager.WindowsManager.CreateWindow(new ShopWindowStarter(
            ShopPanel.CategoryIDs.Chests, ShopPanel.FocusOnItem.First,
            ShopPanel.CloseCondition.SameCategoryBought)).View as ShopWindowView;
        shopWindow.Show();
        shopWindow.OnWindowWasShown += OnShopWasShown;

        LeanTween.cancel(buttonPulseTweenId);
        buttonPulseTweenId = -1;

        TutorialArrow.HideObject();
    }

    void OnShopWasShown(ViewController viewController) {
        shopWindow.OnWindowWasShown -= OnShopWasShown;
        shopWindow.shopPanel.OnItemCentered += OnItemCentered;
        // Input is off from the moment the window is shown until the item is centred.
        InputHelper.SwitchOFF();
    }

    void OnItemCentered() {
        shopWindow.shopPanel.OnItemCentered -= OnItemCentered;

        InputHelper.SwitchON();

        ShowArrowForBuyChest();
    }

    void ShowArrowForBuyChest() {
        shopItemWidget = shopWindow.shopPanel.CurrentItemObj.GetComponent<ShopItemWidget>();
        ArrowTargetObject = shopItemWidget.BuyButton.gameObject;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToTop,
            BuyChestMessageID, 180, true, false, true, 2f);
        tutorialArrowWindow.OnMissClick += OnMissClick;

        buttonPulseTweenId = Tweeners.PulseOn(ArrowTargetObject, 1.1f, 0.5f);

        // Any close of the shop window ends up in OnItemBought.
        shopWindow.OnWindowClosed += OnItemBought;
    }

    void OnItemBought(ViewController viewController) {
        shopWindow.OnWindowClosed -= OnItemBought;

        if (tutorialArrowWindow != null) {
            tutorialArrowWindow.OnMissClick -= OnMissClick;
        }

        DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
        parameters.AddParam("Name", "Step 06");
        parameters.AddParam("Taps", numTaps);
        // Focus is 0 when no tap missed either arrow, otherwise 1.
        parameters.AddParam("Focus", numTaps == 0 ? 0 : 1);
        DevToDev.Analytics.CustomEvent("Tutorial", parameters);

        LeanTween.cancel(buttonPulseTweenId);
        buttonPulseTweenId = -1;

        TutorialArrow.HideObject();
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
        Clean();

        base.Finish(stage, cheatUsed);

        // The next stage starts at once, with no wait for an animation.
        TutorialController.ExecuteCurrent();
    }

    protected override void CheatUsed() {
        // Gives a random normal-quality chest straight to the inventory.
        PlayerController.Instance.Inventory.AddInventoryItem(
            PlayerController.Instance.GetRandomChest(ItemQualityTypes.Normal));

        // Restores the button only when the redirect is still in place, meaning the plus button
        // was never clicked.
        if (trigger != null && trigger.onClick[0].methodName != methodNameOriginal) {
            trigger.onClick[0].target = targetOriginal;
            trigger.onClick[0].methodName = methodNameOriginal;
        }
    }
}
