/*
 * A single-player tutorial step that points an arrow at the tower's middle-point sprite while the
 * tower falls. Time slows only after the arrow window reports that it is shown. An unscaled
 * 4-second timer then hides the arrow, and the step finishes after two such hides.
 */
using Newtonsoft.Json;
using Ninja;
using UnityEngine;

public class TutorialTarget_TowerFall : TutorialTarget
{
    public string MessageID = string.Empty;

    Game gameController;
    public override void Launch(TutorialStageModel stage)
    {
        base.Launch(stage);
        // Reset on each launch so every launch can show the arrow once.
        arrowShown = false;

        gameController = Game.StandaloneInstance;

        if (gameController.netMode != NetMode.SinglePlayer)
        {
            return;
        }

        uiRootScale = InstancesManager.WindowsManager.UIRoot.transform.localScale.x;

        // The sprite and its bounds are read once here. The bounds size the dummy arrow target
        // later.
        deathLine = gameController.tower.GetComponent<TowerSkiner>().skinObject.GetComponent<TowerMiddlePoint>().middlePointSprite.Sprite();
        deathLineBounds = deathLine.GetBounds();
        gameController.OnGameEnd += OnGameEnd_Hide;
    }

    UnityEngine.GameObject dummyGO;
    void ShowArrowForDeathline(Tower.TowerPosition towerPosition)
    {
        dummyGO = new UnityEngine.GameObject();
        dummyGO.transform.parent = transform;
        dummyGO.transform.Reset();
        dummyGO.AddComponent<UIWidget>();
        // The dummy widget, 80 narrower than the sprite, gives the arrow a UI-space target. Its
        // position is converted between the two scene cameras.
        dummyGO.UIWidget().width = (int)deathLineBounds.size.x - 80;
        dummyGO.UIWidget().height = (int)(deathLineBounds.size.y);

        dummyGO.transform.position = deathLine.transform.position.CamToCam_ConvertPosition(deathLine.gameObject.SceneLayer().mainCamera, gameObject.SceneLayer().mainCamera, 1f);

        ArrowTargetObject = dummyGO;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToRight, MessageID, 150);
        // Slowing and the hide timer start only after the arrow finishes appearing.
        tutorialArrowWindow.OnArrowShown += SlowTime;

        arrowShowingNow = true;
    }
    void SlowTime()
    {
        tutorialArrowWindow.OnArrowShown -= SlowTime;
        GameTimeManager.SlowStart(10, 0.1f);
        // Ignoring time scale keeps the 4-second delay from being stretched by the slowdown.
        LeanTween.delayedCall(4, Hide).setIgnoreTimeScale(true);
    }

    void Hide()
    {
        Clean();
        arrowShowingNow = false;
        // Example: the first hide makes the count 1 and the step stays. The second makes it 2 and
        // calls Finish.
        shownCount++;
        if (shownCount >= 2)
        {
            Finish(Tutorial);
        }
    }

    void OnGameEnd_Hide(bool win, DeathType deathType)
    {
        // Game end only cleans up and does not add to shownCount.
        gameController.OnGameEnd -= OnGameEnd_Hide;
        Clean();
    }

    [JsonProperty]
    int shownCount;

    bool arrowShowingNow;
    bool arrowShown;
    void Update()
    {
        // Runs only while the tower falls in a running single-player game. The arrow appears when
        // shieldPoint comes within 100 units of middlePoint, and arrowShown then keeps it to one
        // showing a round.
        if (Active && gameController.netMode == NetMode.SinglePlayer && gameController.tower.IsFalling && !gameController.IsGameEnded)
        {
            if (!arrowShown && Vector2.Distance(gameController.tower.shieldPoint.position, gameController.tower.middlePoint.position) < 100)
            {
                ShowArrowForDeathline(Tower.TowerPosition.Fall);
                arrowShown = true;
            }
            // The target is repositioned only while the arrow object is active.
            if (tutorialArrowWindow != null && tutorialArrowWindow.Arrow.gameObject.activeSelf)
            {
                ArrowTargetObject.transform.position = deathLine.transform.position.CamToCam_ConvertPosition(deathLine.gameObject.SceneLayer().mainCamera, gameObject.SceneLayer().mainCamera, 1f);
                tutorialArrowWindow.UpdatePosition(ArrowTargetObject);
            }
        }
    }

    float uiRootScale;
    tk2dBaseSprite deathLine;
    Bounds deathLineBounds;

    void Clean()
    {
        if (tutorialArrowWindow != null)
        {
            // Detaches SlowTime in case the window has not yet reported that it was shown.
            tutorialArrowWindow.OnArrowShown -= SlowTime;
        }

        gameController.OnGameEnd -= OnGameEnd_Hide;
        LeanTween.cancel(gameObject);
        TutorialArrow.HideObject();
    }

    public override void Finish(TutorialStageModel stage, bool cheatUsed = false)
    {
        Clean();
        base.Finish(stage, cheatUsed);
    }
}
