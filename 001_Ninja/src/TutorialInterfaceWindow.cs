/*
 * Tutorial overlay with skip and next actions and a skull effect. While the window is alive, it
 * follows the arrow window's blocker event and lifts its own panel just above that blocker. Init
 * attaches that handler and DeInit detaches it. Skipping logs an analytics event and then ends
 * either the current stage or all remaining stages, depending on which stage is active.
 */
using System;
using DevToDev;
using UnityEngine;

public class TutorialInterfaceWindow : ViewController
{
    public override void Init()
    {
        base.Init();
        this.OpenSoundGroup = string.Empty;
        this.OpenSound = string.Empty;
        this.CloseSoundGroup = string.Empty;
        this.CloseSound = string.Empty;
        TutorialArrowWindow.OnBlockerUsed += this.KeepButtonsOnTop;
        // The next button is destroyed as soon as the window starts.
        UnityEngine.Object.Destroy(this.NextTutorialButton);
    }

    private void KeepButtonsOnTop(int depth)
    {
        // One depth above the blocker keeps these buttons clickable; for example, a blocker at
        // depth 10 puts this panel at 11. The Update call applies the new depth right away.
        this.UIPanel.depth = depth + 1;
        this.UIPanel.Update();
    }
    public void ShowSkull()
    {
        // The copy grows from 0.2 to 5 times its size over 0.5 s and is then destroyed. Its alpha
        // rises from 0 to 1 over 0.25 s and falls back, which also totals 0.5 s.
        GameObject skullGO = UnityEngine.Object.Instantiate<GameObject>(this.skullTemplate);
        skullGO.transform.parent = transform;
        skullGO.transform.position = this.skullTemplate.transform.position;
        skullGO.transform.localScale = Vector3.one * 0.2f;
        skullGO.SetActive(true);
        LeanTween.scale(skullGO, Vector3.one * 5f, 0.5f).setOnComplete(delegate ()
        {
            UnityEngine.Object.Destroy(skullGO);
        });
        UIWidget skullWidget = skullGO.GetComponent<UIWidget>();
        Tweeners.TweenUIWidgetAlpha(skullWidget, 0f, 1f, 0.25f).setLoopPingPong(1);
    }

    public void OnSkipTutorialClick()
    {
        InputHelper.SwitchON();
        CustomEventParams customEventParams = new CustomEventParams();
        customEventParams.AddParam("Name", "Skip");
        DevToDev.Analytics.CustomEvent("Tutorial", customEventParams);
        // A stage that runs before the first game is finished on its own. Otherwise, with any
        // stage active, every remaining stage is resolved.
        if (TutorialController.IsTutorialActive(TutorialStageModel.RunningArea.BeforeFirstGame))
        {
            TutorialController.FinishCurrent(true);
        }
        else if (TutorialController.IsTutorialActive(TutorialStageModel.RunningArea.Any))
        {
            // The first uncompleted stage is read before ResolveAll, so Finish gets the stage that
            // was pending when skip was pressed.
            TutorialStageModel tutorialStageModel = TutorialController.FirstUncompleted();
            TutorialController.ResolveAll();
            TutorialController.Finish(tutorialStageModel, true);
        }
    }

    public void OnNextTutorialClick()
    {
        InputHelper.SwitchON();
        TutorialController.FinishCurrent(true);
    }

    protected override void DeInit(bool fromDestroy)
    {
        base.DeInit(fromDestroy);
        TutorialArrowWindow.OnBlockerUsed -= this.KeepButtonsOnTop;
    }
    public GameObject skullTemplate;
    public GameObject SkipTutorialButton;
    public GameObject NextTutorialButton;
    public GameObject BrokenLine;
    private SoundObject.SoundObjectReference mainMusicTheme;
    private Ninja.Game gameController;
}
