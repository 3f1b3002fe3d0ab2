/*
 * A single-player tutorial step that counts enemies pushed out. After every third push it places
 * an arrow on the tower's middle-point sprite, slows time, and hides the arrow three seconds
 * later. Launch hooks the enemies already present and, through OnRunNewEnemy, each newly run one.
 * Each enemy's push callback removes its own hooks. Update keeps the arrow's dummy target on the
 * sprite, converting between the two cameras.
 */
using System.Collections.Generic;
using Ninja;
using UnityEngine;

public class TutorialTarget_3Miss : TutorialTarget
{
    public string MessageID = string.Empty;


    Game gameController;
    public override void Launch(TutorialStageModel stage)
    {
        base.Launch(stage);
        // Players who have started three or more games finish the step at once.
        if (PlayerController.Instance.PlayerInfo.GameRunCount>=3)
        {
            Finish(Tutorial);
            return;
        }

        gameController = Game.StandaloneInstance;
        // Outside single-player nothing is hooked, so no arrow can appear.
        if (gameController.netMode != NetMode.SinglePlayer)
        {
            return;
        }

        uiRootScale = InstancesManager.WindowsManager.UIRoot.transform.localScale.x;

        // The death-line sprite is reached through the tower skin. Its bounds are read once here
        // and later size the arrow target.
        deathLine = gameController.tower.GetComponent<TowerSkiner>().skinObject.GetComponent<TowerMiddlePoint>().middlePointSprite.Sprite();
        deathLineBounds = deathLine.GetBounds();

        List<Enemy> activeEnemies = gameController.enemyGenerator.Enemies;
        for (int i=0;i<activeEnemies.Count;i++)
        {
            activeEnemies[i].OnPushOutEvent += Miss;
            activeEnemies[i].OnPushCallBack += UnsubscribeEnemy;
        }
        gameController.enemyGenerator.OnRunNewEnemy += WatchForPushOut;
        gameController.OnGameEnd += OnGameEnd_Hide;
    }

    void WatchForPushOut(Enemy enemy)
    {
        if (gameController.netMode != NetMode.SinglePlayer)
        {
            return;
        }

        enemy.OnPushOutEvent += Miss;
        enemy.OnPushCallBack += UnsubscribeEnemy;
    }

    int missCount;
    bool arrowShowingNow;
    void Miss(Enemy enemy, Weapon weapon)
    {
        // Pushes that happen while the arrow is up do not count toward the next showing.
        if (arrowShowingNow)
        {
            return;
        }
        missCount++;
        // Resetting to 0 means another three pushes are needed before the arrow can show again.
        if (missCount>=3)
        {
            missCount = 0;
            ShowArrowForDeathLine();
        }
    }

    void UnsubscribeEnemy(Enemy enemy)
    {
        enemy.OnPushOutEvent -= Miss;
        enemy.OnPushCallBack -= UnsubscribeEnemy;
    }

    UnityEngine.GameObject dummyGO;
    void ShowArrowForDeathLine()
    {
        // A UI widget sized to the sprite bounds, 80 narrower, gives the arrow a target in UI
        // space while the sprite itself renders under another camera.
        dummyGO = new UnityEngine.GameObject();
        dummyGO.transform.parent = transform;
        dummyGO.transform.Reset();
        dummyGO.AddComponent<UIWidget>();
        dummyGO.UIWidget().width = (int)deathLineBounds.size.x - 80;
        dummyGO.UIWidget().height = (int)(deathLineBounds.size.y);

        // Moves the sprite's position from its layer's camera to this object's camera.
        dummyGO.transform.position = deathLine.transform.position.CamToCam_ConvertPosition(deathLine.gameObject.SceneLayer().mainCamera, gameObject.SceneLayer().mainCamera, 1f);

        ArrowTargetObject = dummyGO;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToRight, MessageID, 150);

        arrowShowingNow = true;
        GameTimeManager.SlowStart(10, 0.1f);

        LeanTween.delayedCall(3, Hide);
    }

    void OnGameEnd_Hide(bool win, DeathType deathType)
    {
        gameController.OnGameEnd -= OnGameEnd_Hide;
        gameController.enemyGenerator.OnRunNewEnemy -= WatchForPushOut;
        Clean();
        arrowShowingNow = false;
    }


    /// <summary>
    /// Hide removes the game-level hooks, so enemies that run later are no longer watched. Enemies
    /// hooked earlier still count pushes.
    /// </summary>
    void Hide()
    {
        gameController.OnGameEnd -= OnGameEnd_Hide;
        Clean();
        arrowShowingNow = false;
        gameController.enemyGenerator.OnRunNewEnemy -= WatchForPushOut;
    }


    float uiRootScale;
    void Update()
    {
        if (Active && arrowShowingNow && tutorialArrowWindow != null && ArrowTargetObject != null)
        {
            // The position is recomputed every frame so the arrow follows the sprite while it
            // moves.
            ArrowTargetObject.transform.position = deathLine.transform.position.CamToCam_ConvertPosition(deathLine.gameObject.SceneLayer().mainCamera, gameObject.SceneLayer().mainCamera, 1f);
            tutorialArrowWindow.UpdatePosition(ArrowTargetObject);
        }
    }

    tk2dBaseSprite deathLine;
    Bounds deathLineBounds;

    void Clean()
    {
        LeanTween.cancel(gameObject);
        TutorialArrow.HideObject();
    }

    public override void Finish(TutorialStageModel stage, bool cheatUsed = false)
    {
        // Clean runs before the base Finish so the arrow is hidden when the step ends.
        Clean();
        base.Finish(stage, cheatUsed);
    }
}
