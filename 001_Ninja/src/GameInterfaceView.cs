/*
 * Runs the in-game HUD: score, combo, the quest progress strip, the new-record banner, the left
 * and right tap zones, pause, and the bonus executors. Init binds the view to an already assigned
 * Game controller and subscribes to its score, combo, wave-banner and game-end events, and to the
 * application pause event. DeInit removes those subscriptions and resets per-game flags, so the
 * view can be initialised again. Taps are only forwarded through the static OnLeftTap and
 * OnRightTap events. The quest strip is shown only for a current quest that is not done, and never
 * in net mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Ninja;

public class GameInterfaceView : ViewController {
    /// <summary>
    /// Static events, so subscribers hear taps from whichever instance is active. They are null
    /// when nobody listens, which is why the raisers check for null first.
    /// </summary>
    public static event Action OnLeftTap;
    public static event Action OnRightTap;

    public UIGrid stripsGrid;
    public UILabel scoreLabel;

    public UILabel achieveDescription;
    public UILabel achieveValue;
    public GameObject achieveStrip;

    // For slidein effect
    public UIGrid achieveValueGrid;
    public UISpineWidget achieveAnimation;
    public GameObject achieveAnimationRoot;

    public Transform comboRotateAxis;
    public GameObject comboWidget;
    public UILabel scoresMultiplicatorValue;
    public UILabel comboValue;
    public UILabel newRecordBanner;

    public UIGrid tapGrid;

    public UIGrid topBonusesGrid;
    public UIGrid miniBonusesGrid;

    public UIWidget leftTap;
    public UIWidget rightTap;
    public UIWidget netNoTap;

    public UIWidget TopButtonsWidget;
    public GameObject pauseButton;

    public UIButton SeppukuButton;

    public List<BonusExecutor> bonusExecutors;

    /// <summary>
    /// Not serialized, so it must be assigned before Init. Init dereferences it (hero,
    /// newWaveBanner, GetComponent) without a null check.
    /// </summary>
    [NonSerialized]
    public Ninja.Game gameController;
    public MiniBonusesAnchor miniBonusesAnchor;

    /// <summary>
    /// Makes the new-record animation play at most once per Init/DeInit cycle. DeInit clears it.
    /// </summary>
    protected bool newRecordBannerShown;
    /// <summary>
    /// The quest whose progress drives the strip: the first current quest, or one passed to
    /// SetCustomQuest. Its OnValueHasChanged stays subscribed while it is held here.
    /// </summary>
    protected QuestModel quest;

    ParalaxEffect paralaxEffect;
    SoundObject.SoundObjectReference mainMusicTheme;
    /// <summary>
    /// Stops Pause from opening a second pause window while one is open. The window's close handler
    /// clears it.
    /// </summary>
    bool pauseWindowOpened;

    private void OnLeftDown(UnityEngine.GameObject sender) {
        OnTapLeftClicked();
    }

    private void OnRightDown(UnityEngine.GameObject sender) {
        OnTapRightClicked();
    }

    #region ViewController inherits
    public override void Init() {
        base.Init();
        // The blur is hidden for the game view and shown again when this window closes.
        // RestoreBlur unsubscribes itself, so it runs only once.
        if(BlurController.IsEnabled) {
            BlurController.HideBlur(true);
            OnWindowClosed += RestoreBlur;
        }

        var isBeforeGameTutorialIsRunning = TutorialController.IsTutorialActive(TutorialStageModel.RunningArea.BeforeFirstGame);
        var isIngameTutorialIsRunning = TutorialController.IsTutorialActive(TutorialStageModel.RunningArea.OnlyIngame);

        // FirstOrDefault yields null when there are no quests, and the else branch then hides the
        // strip.
        quest = QuestController.Instance.CurrentQuests.FirstOrDefault();

        // While the before-first-game tutorial runs, both the quest strip and the score label stay
        // hidden.
        if(quest != null && !isBeforeGameTutorialIsRunning) {
            achieveDescription.text = quest.GetQuestDescription();
            quest.OnValueHasChanged += quest_OnValueHasChanged;
            UpdateAchieveValue(true);
        }
        else {
            achieveStrip.SetActive(false);
        }

        scoreLabel.gameObject.SetActive(!isBeforeGameTutorialIsRunning);

        // The combo widget starts hidden. The OnComboChanged call below shows it again only if a
        // combo is already running.
        comboWidget.gameObject.SetActive(false);

        UpdateScore();
        OnComboChanged();

        miniBonusesAnchor.Init(gameController.hero.gameObject);

        // The grids are repositioned only after every executor has been given the game, so their
        // layout reflects each executor's state after Init.
        for(int i = 0; i < bonusExecutors.Count; i++) {
            bonusExecutors[i].Init(gameController);
        }
        topBonusesGrid.Reposition();
        miniBonusesGrid.Reposition();

        // ScoreCalculate may be null, in which case no score events are wired. Combo events exist
        // only on NinjaScoresCalculate.
        if(gameController.ScoreCalculate != null) {
            gameController.ScoreCalculate.OnScoreChanged += UpdateScore;
            if(gameController.ScoreCalculate is NinjaScoresCalculate) {
                (gameController.ScoreCalculate as NinjaScoresCalculate).OnComboChanged += OnComboChanged;
            }
        }

        // Each handler is removed before it is added, so calling Init again does not stack
        // duplicate handlers.
        gameController.newWaveBanner.OnShow -= OnShowBanner;
        gameController.newWaveBanner.OnShow += OnShowBanner;
        gameController.newWaveBanner.OnHideCompleted -= OnHideBanner;
        gameController.newWaveBanner.OnHideCompleted += OnHideBanner;
        gameController.OnGameEnd -= OnGameEnd;
        gameController.OnGameEnd += OnGameEnd;

        // This handler removes itself on its first call, so the size-dependent layout runs once
        // per subscription.
        OnActualSizeInit -= GameInterfaceView_OnActualSizeInit;
        OnActualSizeInit += GameInterfaceView_OnActualSizeInit;

        // OnGameEnd removes this again, so an application pause after the game has ended does not
        // open the pause window.
        InstancesManager.OnPause -= Pause;
        InstancesManager.OnPause += Pause;

        leftTap.GetComponent<Collider>().enabled = true;
        rightTap.GetComponent<Collider>().enabled = true;

        paralaxEffect = gameController.GetComponent<ParalaxEffect>();

        // The theme starts if tutorial 01 is not complete, or if both 01 and 02 are complete. When
        // only 01 is complete, whatever music is playing is left alone.
        if(!TutorialController.IsComplete("01_BeforeFirstGame") || TutorialController.IsComplete("02_GetFirstAchieveReward")) {
            if(InstancesManager.AudioManager.CurrentPlayList.CurPlaying.IsAlive) {
                InstancesManager.AudioManager.CurrentPlayList.CurPlaying.Reference.Stop();
            }

            var soundKey = InstancesManager.AudioManager.GetSound("Music", "Theme_Ninjas");
            // The reference is kept so DeInit can stop the theme.
            mainMusicTheme = InstancesManager.AudioManager.PlayMusicInterruptive(soundKey, true, 0.2f, 0.2f, false);
        }

        if(!isBeforeGameTutorialIsRunning) {
            TutorialController.LaunchIngameTutorials();
        }

        // The button starts hidden. OnSeppukuClick is what ends the run through an enemy.
        SeppukuButton.gameObject.SetActive(false);
    }

    void OnGameEnd(bool win, DeathType deathType) {
        InstancesManager.OnPause -= Pause;
    }

    void RestoreBlur(ViewController vc) {
        OnWindowClosed -= RestoreBlur;
        BlurController.ShowBlur(true);
    }

    /// <summary>
    /// Runs once the window's actual size is known. The quest strip layout and the tap zone widths
    /// depend on that size.
    /// </summary>
    void GameInterfaceView_OnActualSizeInit(ViewController wnd) {
        OnActualSizeInit -= GameInterfaceView_OnActualSizeInit;
        if(quest != null && !TutorialController.IsTutorialActive(TutorialStageModel.RunningArea.BeforeFirstGame)) {
            UpdateAchieveValue(true);
        }
        UpdateMode();
    }

    /// <summary>
    /// In net mode the pause button is hidden. isNet is then forced to false, so netNoTap stays
    /// hidden and the width is always split in two.
    /// </summary>
    public void UpdateMode() {
        bool isNet = gameController.netMode == Ninja.NetMode.Net;
        pauseButton.SetActive(!isNet);
        isNet = false;// для v1.5 отключен режим игры один-на-один
        netNoTap.gameObject.SetActive(isNet);

        // n is height over width, for example 1920/1080 ≈ 1.78.
        float n = (float)Screen.height / Screen.width;
        // Example: with manualWidth 720 and gameReferenceRatio equal to n, each zone is 720/2 =
        // 360 wide. A taller screen (larger n) gives narrower zones.
        int width = Mathf.RoundToInt(InstancesManager.WindowsManager.UIRoot.manualWidth / (2 + (isNet ? 1 : 0)) * InstancesManager.Settings.gameReferenceRatio / n);
        leftTap.width = width;
        rightTap.width = width;
        netNoTap.width = width;
        tapGrid.cellWidth = width;
        tapGrid.Reposition();

        TopButtonsWidget.UpdateAnchors();
    }

    /// <summary>
    /// The back button opens the window built by ExitGameStarter instead of closing this view.
    /// </summary>
    public override void OnBackButton() {
        InstancesManager.WindowsManager.CreateWindow(new ExitGameStarter()).View.Show();
    }
    #endregion

    #region OnEventFunctions
    /// <summary>
    /// Works only with NinjaScoresCalculate; any other calculator makes the cast null and nothing
    /// changes.
    /// </summary>
    void OnComboChanged() {
        var ninjaScores = (gameController.ScoreCalculate as NinjaScoresCalculate);
        if(ninjaScores != null) {
            // Combo ended while shown: rotate out to -179° over 0.3 s, then hide. Combo started
            // while hidden: show at -179° and rotate to 0. Cancelling first keeps the two tweens
            // from fighting.
            if(comboWidget.activeSelf && !ninjaScores.IsCombo) {
                LeanTween.cancel(comboRotateAxis.gameObject);
                LeanTween.rotate(comboRotateAxis.gameObject, Vector3.forward * -179f, 0.3f).setOnComplete(() => {
                    comboWidget.SetActive(false);
                });
            }
            else if(!comboWidget.activeSelf && ninjaScores.IsCombo) {
                comboWidget.SetActive(true);
                comboRotateAxis.transform.eulerAngles = Vector3.forward * -179f;
                LeanTween.cancel(comboRotateAxis.gameObject);
                LeanTween.rotate(comboRotateAxis.gameObject, Vector3.zero, 0.3f);
            }
            // The labels refresh on every call, including calls that cause no show or hide
            // transition.
            scoresMultiplicatorValue.text = ninjaScores.ComboScoreMultiplier.ToString();
            comboValue.text = ninjaScores.Combo.ToString();
        }
    }

    /// <summary>
    /// Показать блок с достижением
    /// </summary>
    public void ShowAchieve(float time = 0.1f) {
        // The strip is moved to world origin at 3× scale and shrinks to 1× over time. After a
        // further delay of time, it slides back to its saved Y over time, so the whole effect
        // takes about 3 × time (0.3 s by default).
        achieveStrip.SetActive(true);

        // Плашка появляется по пневмо-драйвер
        var stripY = achieveStrip.transform.position.y;
        // Only x and y are zeroed; z is kept so the strip stays in its depth plane.
        achieveStrip.transform.position = Vector3.zero.Z(achieveStrip.transform.position.z);
        achieveStrip.transform.localScale = Vector3.one * 3f;
        LeanTween.scale(achieveStrip.gameObject, Vector3.one, time).setEase(LeanTweenType.easeOutQuart).setOnComplete(() => {
            // The grid is repositioned only once the strip is back in its slot.
            LeanTween.moveY(achieveStrip.gameObject, stripY, time).setDelay(time).setOnComplete(() => {
                stripsGrid.Reposition();
            });
        });
    }

    void quest_OnValueHasChanged() {
        UpdateAchieveValue(false);
    }
    #endregion

    /// <summary>
    /// With fullUpdate false, only the "value/target" text (for example "3/10") is refreshed. With
    /// fullUpdate true, the enemy preview and layout are also rebuilt.
    /// </summary>
    private void UpdateAchieveValue(bool fullUpdate) {
        if(quest == null) {
            return;
        }

        bool isNetGame = gameController.netMode == Ninja.NetMode.Net;

        // A net game or a finished quest hides the strip here. Nothing in this method shows the
        // strip again.
        if(isNetGame || quest.IsDone()) {
            achieveStrip.SetActive(false);
        }
        else {
            achieveValue.gameObject.SetActive(true);
            achieveValue.text = string.Format("{0}/{1}", quest.GetValue(), quest.GetSettingsValue());

            if(fullUpdate) {
                // Kill and fall counter quests both expose IsGold and EnemyType. An enemy of that
                // type lends its skeleton to achieveAnimation, which is skinned gold or not.
                if(quest is KillCounterQuestModel || quest is FallCounterQuestModel) {
                    var isGold = (quest is KillCounterQuestModel) ? (quest as KillCounterQuestModel).IsGold : (quest as FallCounterQuestModel).IsGold;
                    var type = (quest is KillCounterQuestModel) ? (quest as KillCounterQuestModel).EnemyType : (quest as FallCounterQuestModel).EnemyType;
                    achieveAnimationRoot.gameObject.SetActive(true);
                    var enemy = ElementsFactory.Instance.InstantiateEnemy<RegularEnemy>(type);
                    // The enemy and the animation stay hidden until the delayed call below shows
                    // both and pushes the enemy.
                    enemy.gameObject.SetActive(false);
                    achieveAnimation.skeletonDataAsset = enemy.skeleton.skeletonDataAsset;
                    achieveAnimation.Initialize(true);
                    achieveAnimation.ReInit();
                    RegularEnemy.UpdateSkeletonSkin(achieveAnimation, null, isGold);
                    achieveAnimation.gameObject.SetActive(false);
                    LeanTween.delayedCall(() => {
                        achieveAnimation.gameObject.SetActive(true);
                        enemy.gameObject.SetActive(true);
                        enemy.Push();
                    }, 1);
                }
                else {
                    achieveAnimationRoot.gameObject.SetActive(false);
                }

                // The value text width and the animation visibility may have changed, so the grid
                // and anchors are laid out again.
                achieveValueGrid.Reposition();
                achieveDescription.ResetAndUpdateAnchors();
            }
        }

        // Set on every non-null quest, including when the strip was just hidden, so the grid
        // re-lays out on its next update.
        stripsGrid.repositionNow = true;
    }

    /// <summary>
    /// While a wave banner shows, the pause button and the quest strip are hidden.
    /// </summary>
    void OnShowBanner(NewWaveBanner newWaveBanner) {
        pauseButton.SetActive(false);
        achieveStrip.SetActive(false);
    }

    void OnHideBanner(NewWaveBanner newWaveBanner) {
        // The pause button always returns when the banner hides.
        pauseButton.SetActive(true);
        // The strip comes back only for a quest that is not done, and not in a net game.
        if(quest != null && !quest.IsDone() && gameController.netMode != Ninja.NetMode.Net) {
            achieveStrip.SetActive(true);
        }
        stripsGrid.Reposition();
    }

    /// <summary>
    /// A null quest is ignored and the current quest is kept. Otherwise the change subscription
    /// moves from the old quest to the new one before the full refresh.
    /// </summary>
    public void SetCustomQuest(QuestModel customQuest) {
        if(customQuest == null) {
            return;
        }

        if(quest != null) {
            quest.OnValueHasChanged -= quest_OnValueHasChanged;
        }
        quest = customQuest;
        achieveDescription.text = quest.GetQuestDescription();
        quest.OnValueHasChanged += quest_OnValueHasChanged;
        UpdateAchieveValue(true);
    }

    void UpdateScore() {
        if(gameController.ScoreCalculate != null) {
            scoreLabel.text = gameController.ScoreCalculate.Score.ToString();
            // The banner plays the first time the calculator reports a new record, and never again
            // until DeInit.
            if(gameController.ScoreCalculate.IsNewRecord && !newRecordBannerShown) {
                AnimateNewRecord();
            }
        }
    }

    void AnimateNewRecord() {
        newRecordBannerShown = true;
        var lifeTime = 1f;
        newRecordBanner.gameObject.SetActive(true);
        // Alpha goes 0→1 in 0.5 s and ping-pongs back to 0, then the banner hides. Meanwhile the
        // scale grows from 0.3 to 3 over 1 s. Both tweens ignore time scale, so they run even when
        // the game is slowed or paused.
        Tweeners.TweenUIWidgetAlpha(newRecordBanner, 0, 1, lifeTime / 2).setEase(LeanTweenType.easeOutQuad).setLoopPingPong(1).setOnComplete(() => {
            newRecordBanner.gameObject.SetActive(false);
        }).setIgnoreTimeScale(true);
        newRecordBanner.transform.localScale = Vector3.one * 0.3f;
        LeanTween.scale(newRecordBanner.gameObject, Vector3.one * 3f, lifeTime).setIgnoreTimeScale(true);
    }

    /// <summary>
    /// Application pause event handler
    /// </summary>
    void Pause(bool pause) {
        // An application pause opens the pause window, except when one is already open or in net
        // mode.
        if(pause && !pauseWindowOpened && gameController.netMode != Ninja.NetMode.Net) {
            OnPauseButtonClicked();
        }
    }

    public void OnPauseButtonClicked() {
        ViewController pauseView = InstancesManager.WindowsManager.CreateWindow(new PauseStarter(true)).View;
        pauseView.Show();
        pauseWindowOpened = true;
        // Closing the window clears the flag, so a later application pause can open the window
        // again.
        pauseView.OnWindowClosed += (ViewController vc) => {
            pauseWindowOpened = false;
            pauseButton.SetActive(true);
        };
        pauseButton.SetActive(false);
    }

    /// <summary>
    /// The first enemy in the generator's list eats the hero. With no enemies, nothing happens.
    /// </summary>
    public void OnSeppukuClick() {
        if(gameController.enemyGenerator.Enemies.Count > 0) {
            gameController.enemyGenerator.Enemies[0].EatHero();
        }
    }

    public void OnTapLeftClicked() {
        if(OnLeftTap != null) {
            OnLeftTap();
        }
    }

    public void OnTapRightClicked() {
        if(OnRightTap != null) {
            OnRightTap();
        }
    }

    /// <summary>
    /// The alpha first jumps to the opposite of the target and then fades to it over 0.2 s. It
    /// always animates, even if the panel is already in the requested state.
    /// </summary>
    public void SetTopPanelVisible(bool visible) {
        LeanTween.cancel(stripsGrid.gameObject);
        var stripsWidget = stripsGrid.gameObject.UIWidget();
        stripsWidget.alpha = visible ? 0 : 1;
        Tweeners.TweenUIWidgetAlpha(stripsWidget, visible ? 1 : 0, 0.2f);
    }

    /// <summary>
    /// Left uses the ParalaxEffect cached in Init, while right looks it up each time. Both skip
    /// silently when the game has no ParalaxEffect.
    /// </summary>
    public void OnParalaxLeftClick() {
        if(paralaxEffect != null) {
            paralaxEffect.ExecuteEffect(-1);
        }
    }

    public void OnParalaxRightClick() {
        var paralax = gameController.GetComponent<ParalaxEffect>();
        if(paralax != null) {
            paralax.ExecuteEffect(1);
        }
    }

    protected override void DeInit(bool fromDestroy) {
        base.DeInit(fromDestroy);
        // The flags are reset so a reused view starts fresh: the pause check works again and the
        // record banner can play again.
        pauseWindowOpened = false;
        newRecordBannerShown = false;

        if(mainMusicTheme != null && mainMusicTheme.IsAlive) {
            mainMusicTheme.Reference.Stop();
        }

        // Unsubscribes what Init subscribed to on the game and closes any open tutorial interface
        // window.
        if(gameController != null) {
            if(gameController.ScoreCalculate != null) {
                gameController.ScoreCalculate.OnScoreChanged -= UpdateScore;
                if(gameController.ScoreCalculate is NinjaScoresCalculate) {
                    (gameController.ScoreCalculate as NinjaScoresCalculate).OnComboChanged -= OnComboChanged;
                }
            }
            gameController.newWaveBanner.OnShow -= OnShowBanner;
            gameController.newWaveBanner.OnHideCompleted -= OnHideBanner;

            if(gameController.TutorialInterfaceWindow != null) {
                gameController.TutorialInterfaceWindow.Close();
            }
        }

        if(quest != null) {
            quest.OnValueHasChanged -= quest_OnValueHasChanged;
        }
        // Also removed in OnGameEnd; removing a handler that is absent leaves the event unchanged.
        InstancesManager.OnPause -= Pause;
    }
}
