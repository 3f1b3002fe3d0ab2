/*
 * Runs the first in-game tutorial stage on the standalone game as a series of kill milestones. Two
 * shielded zombies must be shot in slowed time. The second kill shows a quest and an arrow to the
 * tower's death line, and zombies then run in an endless stream. The seventh kill brings a banner,
 * a second arrow and a forced tower fall, and the twelfth kill finishes the stage. OnEnemyKill
 * drives the milestones through the shared kills counter; when an enemy reaches the hero or the
 * tower falls, the screen fades, the field is cleared and Process reruns from the current count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ninja;

public class TutorialTarget01_BeforeFirstGame : TutorialTarget {
    Game gameController;
    public string QuestName = string.Empty;
    /// <summary>
    /// Assigned to every spawned zombie's Speed in SpawnZombie.
    /// </summary>
    public int ZombieSpeed = 100;
    /// <summary>
    /// Passed to tower.FailFall both after the second arrow appears and when Process restarts a run
    /// at seven or more kills.
    /// </summary>
    public int TowerFallSpeed = 30;

    public string ArrowForDeathLineMessageID;
    public string ArrowForTowerFallMessageID;
    public string BannerTitleMessageID;
    public string BannerMessageID;
    ShowTapsView showTapsView;
    QuestModel quest;
    tk2dBaseSprite deathLine;
    /// <summary>
    /// Kills since the stage began; only Process with fewer than two kills resets it, so a retry
    /// after the second kill resumes from the count already reached.
    /// </summary>
    int kills;
    float uiRootScale;
    /// <summary>
    /// Captured in Launch and used to size the invisible arrow target laid over the death line.
    /// </summary>
    Bounds deathLineBounds;
    /// <summary>
    /// Start of the timed step reported as Duration; reset once the death-line arrow has shown, so
    /// Step 02 and Step 03 both count from that moment.
    /// </summary>
    DateTime startTime;
    DateTime endTime;
    /// <summary>
    /// Shots counted by OnShoot while it is subscribed; zeroed after the Step 01 and Step 02
    /// reports.
    /// </summary>
    int numShoots;
    /// <summary>
    /// Failures counted by ProcessFail, reported as Tries and zeroed after Step 02.
    /// </summary>
    int numRestarts;

    /// <summary>
    /// Invisible UIWidget on the game interface that acts as the arrow target over the death line
    /// and parents the broken-line graphic.
    /// </summary>
    GameObject dummyGO;

    GameObject brokenLine;

    public override void Launch(TutorialStageModel stage) {
        base.Launch(stage);

        gameController = Game.StandaloneInstance;

        gameController.hero.OnEnemyArrived += OnEnemyArrived;
        gameController.tower.OnPositionChanged += OnTowerFallen;

        // The death line is the tower skin's middle-point sprite, so it moves with the tower; it
        // stays hidden until ShowDeathLine.
        deathLine = gameController.tower.GetComponent<TowerSkiner>().skinObject.GetComponent<TowerMiddlePoint>().middlePointSprite.Sprite();
        deathLine.gameObject.SetActive(false);
        deathLineBounds = deathLine.GetBounds();

        // Input stays off for the 0.1 s before Process switches it back on.
        InputHelper.SwitchOFF();

        // Tied to this gameObject so that Clean's LeanTween.cancel(gameObject) can drop it.
        LeanTween.delayedCall(gameObject, 0.1f, Process);

        startTime = DateTime.Now;
    }

    void Process() {
        InputHelper.SwitchON();

        // Under two kills the first step is replayed from zero with the two shielded zombies;
        // otherwise the endless stream resumes, and from the seventh kill on the tower falls
        // again.
        if (kills < 2) {
            kills = 0;

            // With dropShield set, each zombie's Shield component is dropped right after it starts
            // running.
            SpawnZombie(Direction.Left, 3, true);
            SpawnZombie(Direction.Right, 2, true);

            gameController.gun.OnShoot += OnShoot;

            // Slow motion at 0.1 gives time to react; the first kill lifts it through SlowOff.
            GameTimeManager.SlowOn(0.1f);
        } else {
            StartCoroutine(GenerateEnemies());
            if (kills >= 7) {
                gameController.tower.FailFall(TowerFallSpeed);
            }
        }
    }

    void OnShoot(Shell shell, Direction direction, float speed) {
        numShoots++;
    }

    void ShowAchieve() {
        GameTimeManager.SlowStart(7f, 0.1f);

        // From here on quest is non-null, so OnEnemyKill calls quest.Inc on every later kill.
        quest = CurrentGameState.Instance.GetModel<QuestModel>("Quests." + QuestName);
        quest.Init();
        gameController.GameInterface.SetCustomQuest(quest);

        var time = 0.2f;

        LeanTween.delayedCall(gameObject, () => gameController.GameInterface.ShowAchieve(time), 1);

        // With time at 0.2, the death line appears 0.6 s after this call.
        LeanTween.delayedCall(gameObject, time * 3f, ShowDeathLine);
    }

    void ShowDeathLine() {
        var duration = 0.25f;
        
        deathLine.gameObject.SetActive(true);

        // Scales the sprite from three times its size down to normal over 0.25 s; the arrow
        // appears only after this tween completes.
        Tweeners.TweenSpriteScale(deathLine, Vector3.one * 3f, Vector3.one, duration)
            .setOnComplete(ShowArrowForDeathLine);
    }

    void ShowArrowForDeathLine() {
        dummyGO = new GameObject();
        dummyGO.transform.parent = gameController.GameInterface.transform;
        dummyGO.transform.Reset();
        dummyGO.AddComponent<UIWidget>();
        // Width is the death line's bounds minus 100 here, and minus 90 for the second arrow.
        dummyGO.UIWidget().width = (int)deathLineBounds.size.x - 100;
        dummyGO.UIWidget().height = (int)deathLineBounds.size.y;

        // The death line is under another scene layer's camera, so its position is converted to
        // the interface camera and pinned to the interface's z.
        dummyGO.transform.position = deathLine.transform.position
            .CamToCam_ConvertPosition(deathLine.gameObject.SceneLayer().mainCamera, gameObject.SceneLayer().mainCamera)
            .Z(gameController.GameInterface.transform.position.z);

        ArrowTargetObject = dummyGO;
        // Input stays off until the arrow has finished showing, when OnArrowDeathLineShown turns
        // it back on.
        InputHelper.SwitchOFF();
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToRight,
            ArrowForDeathLineMessageID, 180, true, true, false, 1.6f);
        tutorialArrowWindow.OnArrowShown += OnArrowDeathLineShown;

        // The broken line is parented to the target and reset to its local origin, so it moves and
        // hides with it.
        brokenLine = Instantiate(gameController.TutorialInterfaceWindow.BrokenLine);
        brokenLine.transform.parent = dummyGO.transform;
        brokenLine.UIWidget().ParentHasChanged();
        brokenLine.transform.Reset();
        brokenLine.SetActive(true);

        // Hides the target and its broken line while the game is paused; Finish removes these
        // handlers.
        GameTimeManager.OnGamePaused += OnPause;
        GameTimeManager.OnGameUnpaused += OnUnPause;
    }

    void OnUnPause() {
        dummyGO.SetActive(true);
    }

    void OnPause() {
        dummyGO.SetActive(false);
    }

    void OnArrowDeathLineShown() {
        tutorialArrowWindow.OnArrowShown -= OnArrowDeathLineShown;

        InputHelper.SwitchON();

        gameController.gun.OnShoot += OnShoot;

        // Time returns to normal before the stream of zombies starts 0.35 s later.
        GameTimeManager.StopSlow();

        startTime = DateTime.Now;

        StartCoroutine(GenerateEnemies(0.35f));
    }

    void ShowBanner() {
        gameController.newWaveBanner.ShowCustomMessage(BannerTitleMessageID, BannerMessageID, true);
        gameController.newWaveBanner.OnHideCompleted += OnNewWaveBannerHidden;
    }

    void OnNewWaveBannerHidden(NewWaveBanner newWaveBanner) {
        gameController.newWaveBanner.OnHideCompleted -= OnNewWaveBannerHidden;

        // If the stage completed while the banner was up, the second arrow is skipped.
        if (Tutorial.Complete) {
            return;
        }

        ShowArrowForTowerFall();
    }

    void ShowArrowForTowerFall() {
        dummyGO.UIWidget().width = (int)deathLineBounds.size.x - 90;

        // Moves the target back onto the death line, which may have moved since the first arrow.
        dummyGO.transform.position = deathLine.transform.position
            .CamToCam_ConvertPosition(deathLine.gameObject.SceneLayer().mainCamera, gameObject.SceneLayer().mainCamera)
            .Z(gameController.GameInterface.transform.position.z);

        ArrowTargetObject = dummyGO;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToLeft,
            ArrowForTowerFallMessageID, 160, true, true, false, 1.6f);
        tutorialArrowWindow.OnArrowShown += OnArrowTowerFallShown;
    }

    void OnArrowTowerFallShown() {
        tutorialArrowWindow.OnArrowShown -= OnArrowTowerFallShown;

        GameTimeManager.StopSlow();

        StartCoroutine(GenerateEnemies(0.35f));

        // The tower starts its failing fall 0.35 s after the arrow shows, the same delay as the
        // first spawn.
        LeanTween.delayedCall(gameObject, 0.35f, () => {
            gameController.tower.FailFall(TowerFallSpeed);
        });
    }

    void Update() {
        // While the tower falls the death line moves, so each frame the target is put back on it
        // and the arrow follows.
        if (Active && tutorialArrowWindow != null && tutorialArrowWindow.Arrow.gameObject.activeSelf
            && gameController.tower.IsFalling) {
            ArrowTargetObject.transform.position = deathLine.transform.position
                .CamToCam_ConvertPosition(deathLine.gameObject.SceneLayer().mainCamera, gameObject.SceneLayer().mainCamera)
                .Z(gameController.GameInterface.transform.position.z);
                
            tutorialArrowWindow.UpdatePosition(ArrowTargetObject);
        }
    }


    /// <summary>
    /// Spawns a zombie with no extra components through the enemy generator, hooks its kill to
    /// OnEnemyKill, applies ZombieSpeed and starts it running.
    /// </summary>
    void SpawnZombie(Direction direction, int distance, bool dropShield = false) {
        var zombie = gameController.enemyGenerator.GenerateEnemy(direction, distance, EnemyTypes.Zombie, 
            new List<EnemyComponents>());

        zombie.OnKillEvent += OnEnemyKill;
        zombie.Speed = ZombieSpeed;
        zombie.StartRun();

        if (dropShield) {
            zombie.DropEnemyComponent(EnemyComponents.Shield, true);            
        }
    }

    /// <summary>
    /// Spawns distance-0 zombies alternating left, right, left and so on every 1 to 2 seconds with
    /// no end; only StopAllCoroutines in Clean stops it.
    /// </summary>
    IEnumerator GenerateEnemies(float delay = 0f) {
        yield return new WaitForSeconds(delay);

        var isLeft = true;

        while (true) {
            SpawnZombie(isLeft ? Direction.Left : Direction.Right, 0);

            isLeft = !isLeft;

            yield return new WaitForSeconds(Randomizer.GetRandValue(1f, 2f));
        }
    }

    void OnTapRight() {
        gameController.hero.ShootRight();
    }

    void OnTapLeft() {
        gameController.hero.ShootLeft();
    }

    void OnTowerFallen(Tower.TowerPosition towerPosition) {
        // Only the Fall position counts as a failure; other position changes are ignored.
        if (towerPosition == Tower.TowerPosition.Fall) {
            ProcessFail();
        }
    }

    void OnEnemyArrived() {
        ProcessFail();
    }

    /// <summary>
    /// Kill counts 3 to 6, 8 to 11 and past 12 only advance the counter and the quest.
    /// </summary>
    void OnEnemyKill(RegularEnemy enemy, Weapon weapon) {
        // Unhooked so that each zombie's kill is counted once.
        enemy.OnKillEvent -= OnEnemyKill;

        kills++;

        // On the first pass quest is still null at the second kill, because ShowAchieve runs below
        // this check, so counting starts at the third kill.
        if (quest != null) {
            quest.Inc();
        }

        if (kills == 1) {
            GameTimeManager.SlowOff(7f);

            // TapDirection is 1 when the killed zombie was to the right of the spawn point's x,
            // otherwise 0.
            var heroX = gameController.enemyGenerator.spawnPoint.position.x;

            DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
            parameters.AddParam("Name", "Step 01");
            parameters.AddParam("TapDirection", enemy.transform.position.x > heroX ? 1 : 0);
            DevToDev.Analytics.CustomEvent("Tutorial", parameters);
        } else if (kills == 2) {
            ShowAchieve();

            endTime = DateTime.Now;
            DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
            parameters.AddParam("Name", "Step 01");
            parameters.AddParam("Duration", (float)(endTime - startTime).TotalSeconds);
            parameters.AddParam("Shots", numShoots);
            DevToDev.Analytics.CustomEvent("Tutorial", parameters);

            gameController.gun.OnShoot -= OnShoot;
            numShoots = 0;
        } else if (kills == 7) {
            // Clears enemies and tweens so nothing runs while the banner is shown.
            Clean();

            TutorialArrow.HideObject();

            ShowBanner();

            endTime = DateTime.Now;
            DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
            parameters.AddParam("Name", "Step 02");
            parameters.AddParam("Duration", (float)(endTime - startTime).TotalSeconds);
            parameters.AddParam("Shots", numShoots);
            parameters.AddParam("Tries", numRestarts);
            DevToDev.Analytics.CustomEvent("Tutorial", parameters);

            gameController.gun.OnShoot -= OnShoot;
            numShoots = 0;
            numRestarts = 0;
        } else if (kills == 12) {
            endTime = DateTime.Now;
            DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
            parameters.AddParam("Name", "Step 03");
            parameters.AddParam("Duration", (float)(endTime - startTime).TotalSeconds);
            parameters.AddParam("Shots", numShoots);
            parameters.AddParam("Tries", numRestarts);
            DevToDev.Analytics.CustomEvent("Tutorial", parameters);

            gameController.gun.OnShoot -= OnShoot;

            Finish(Tutorial);
        }
    }

    void ProcessFail() {
        InputHelper.SwitchOFF();

        GameTimeManager.StopSlow();

        numRestarts++;

        // Both failure events can fire in one run; only the first opens a fade, so Clean and
        // Process are not queued twice.
        if (FadingView.CurrentWindow == null) {
            FadingView.Fade();
            FadingView.CurrentWindow.OnWindowWasShown += Fade_OnWindowWasShown;
            FadingView.CurrentWindow.OnWindowClosed += Fade_OnWindowClosed;
        }
    }

    void Fade_OnWindowWasShown(ViewController wnd) {
        wnd.OnWindowWasShown -= Fade_OnWindowWasShown;

        // The field is cleared while the screen is covered.
        Clean();
    }

    void Fade_OnWindowClosed(ViewController wnd) {
        wnd.OnWindowClosed -= Fade_OnWindowClosed;

        // Restarts from the current kills count once the fade closes.
        Process();
    }

    void Clean() {
        gameController.enemyGenerator.BlowUp();

        // A falling tower is stopped and reinitialised.
        if (gameController.tower.IsFalling) {
            gameController.tower.StopMove();
            gameController.tower.ReInit();
        }

        StopAllCoroutines();
        LeanTween.cancel(gameObject);

        // The death line's scale tween is on its own object, so it needs a separate cancel.
        LeanTween.cancel(deathLine.gameObject);
    }

    public override void Finish(TutorialStageModel stage, bool cheatUsed = false) {
        gameController.hero.OnEnemyArrived -= OnEnemyArrived;
        gameController.tower.OnPositionChanged -= OnTowerFallen;

        if (tutorialArrowWindow != null) {
            tutorialArrowWindow.OnArrowShown -= OnArrowDeathLineShown;
            tutorialArrowWindow.Close();
        }

        gameController.TutorialInterfaceWindow.Close();

        GameTimeManager.OnGamePaused -= OnPause;
        GameTimeManager.OnGameUnpaused -= OnUnPause;
        Destroy(dummyGO);

        GameTimeManager.StopSlow();

        base.Finish(stage);

        // Reuses a fade that is already open, such as one from ProcessFail, or else starts one;
        // StartGame runs once it is shown.
        if (FadingView.CurrentWindow == null) {
            FadingView.Fade();
        }

        FadingView.CurrentWindow.OnWindowWasShown += StartGame;
    }

    void StartGame(ViewController viewController) {
        FadingView.CurrentWindow.OnWindowWasShown -= StartGame;

        // Behind the fade, the tutorial field is cleared and a regular game is started.
        Clean();

        TutorialArrow.HideObject();

        gameController.gun.DestroyAllShells();
        gameController.StartActions(true);
    }
}
