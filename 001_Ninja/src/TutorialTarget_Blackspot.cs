/*
 * A single-player tutorial step about black-spot enemies. As wave 4 is about to start, it installs
 * a wave modifier for a one-enemy wave and spawns a zombie carrying BlackSpot. Whenever such a
 * zombie is pushed off the tower, a new one starts from the wall end. Each running black-spot
 * enemy gets an arrow and slowed time, and a kill or shield drop ends the showing. The step
 * completes only after its persisted repeat counter, which starts at 3, reaches zero.
 */
using Newtonsoft.Json;
using Ninja;
using UnityEngine;

public class TutorialTarget_Blackspot : TutorialTarget
{
    public string MessageID = string.Empty;
    private const int WaveID = 4;
    public float MinShowTime;

    Game gameController;
    public override void Launch(TutorialStageModel stage)
    {
        // Uses its own storage key with the bomb step's RepeatCount type. The default of 3
        // replaces that type's own default of 2.
        repeatCount = CurrentGameState.Instance.GenericDataStorage.GetSafeData<TutorialTarget_Bomb.RepeatCount>(RepeatCountDataName, () => new TutorialTarget_Bomb.RepeatCount(3));

        base.Launch(stage);

        gameController = Game.StandaloneInstance;

        if (gameController.netMode != NetMode.SinglePlayer)
        {
            return;
        }

        uiRootScale = InstancesManager.WindowsManager.UIRoot.transform.localScale.x;

        // OnNewWavePreInit fires before OnNewWave, so the modifier is in place before the wave is
        // built.
        gameController.OnNewWavePreInit += OnNewWavePreInit;
        gameController.enemyGenerator.OnRunNewEnemy += CheckEnemyHasBlackspot;
        gameController.OnGameEnd += OnGameEnd;
    }

    private void OnNewWavePreInit(int newWaveID)
    {
        // Only wave 4 is rigged. The handler removes itself, so this happens once per launch.
        if (newWaveID == WaveID)
        {
            gameController.OnNewWavePreInit -= OnNewWavePreInit;
            gameController.WavesController.WaveModifier = new TutorialWave();
            gameController.OnNewWave += OnNewWave;
        }
    }

    private void OnNewWave()
    {
        gameController.OnNewWave -= OnNewWave;

        // The zombie comes from a randomly chosen side.
        var dir = Randomizer.GetRandBool() ? Direction.Right : Direction.Left;
        var enemy = gameController.enemyGenerator.GenerateEnemy(dir, 0, EnemyTypes.Zombie, new System.Collections.Generic.List<EnemyComponents>()
        {
            EnemyComponents.BlackSpot,
        });
        enemy.OnPushOutFromTower += OnPushOutFromTower;
    }

    /// <summary>
    /// Each zombie pushed off is replaced by another black-spot zombie that also carries this hook.
    /// The player keeps facing one until it is killed rather than pushed.
    /// </summary>
    void OnPushOutFromTower(RegularEnemy enemy)
    {
        enemy.OnPushOutFromTower -= OnPushOutFromTower;
        var newEnemy = gameController.enemyGenerator.GenerateEnemyOnWallEndStartRun(EnemyTypes.Zombie, new System.Collections.Generic.List<EnemyComponents>()
        {
            EnemyComponents.BlackSpot,
        });
        ((RegularEnemy)newEnemy).OnPushOutFromTower += OnPushOutFromTower;
    }

    /// <summary>
    /// Ends the game-level hooks at game end. Clearing the arrow is left to OnGameEnd_Hide.
    /// </summary>
    private void OnGameEnd(bool win, DeathType deathType)
    {
        gameController.OnGameEnd -= OnGameEnd;
        gameController.enemyGenerator.OnRunNewEnemy -= CheckEnemyHasBlackspot;
        gameController.OnNewWavePreInit -= OnNewWavePreInit;
    }

    private void CheckEnemyHasBlackspot(Enemy enemy)
    {
        RegularEnemy regularEnemy = enemy as RegularEnemy;
        if (regularEnemy != null && regularEnemy.HasEnemyComponent(EnemyComponents.BlackSpot))
        {
            // When a new black-spot enemy appears, the previous target's hooks are removed, so
            // only the latest enemy can end the showing. OnGameEnd_Hide is also removed so the
            // Show call below does not add it twice.
            if (enemyWithBlackspot != null)
            {
                enemyWithBlackspot.OnKillEvent -= OnKillEvent_Hide;
                enemyWithBlackspot.OnDropShieldEvent -= OnDropShieldEvent;
                gameController.OnGameEnd -= OnGameEnd_Hide;
            }
            enemyWithBlackspot = regularEnemy;
            ShowArrowForEnemyWithBlackspot();
        }
    }

    RegularEnemy enemyWithBlackspot;
    System.DateTime showArrowStartTime;
    void ShowArrowForEnemyWithBlackspot()
    {
        ArrowTargetObject = enemyWithBlackspot.skeleton.gameObject;
        // An enemy on the right (x > 0) gets a ToLeft arrow, and one at x <= 0 gets ToRight.
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, ArrowTargetObject.transform.position.x > 0 ? TutorialArrow.TypeOfDirection.ToLeft : TutorialArrow.TypeOfDirection.ToRight, MessageID, 150);
        GameTimeManager.SlowStart(7, 0.1f);
        // The start time is compared with MinShowTime when the showing ends.
        showArrowStartTime = System.DateTime.Now;

        enemyWithBlackspot.OnKillEvent += OnKillEvent_Hide;
        enemyWithBlackspot.OnDropShieldEvent += OnDropShieldEvent;
        gameController.OnGameEnd += OnGameEnd_Hide;
    }

    void Update()
    {
        // The arrow follows the enemy only while its state is active.
        if (Active && enemyWithBlackspot != null && enemyWithBlackspot.State.IsActiveState() && tutorialArrowWindow != null)
        {
            tutorialArrowWindow.UpdatePosition(ArrowTargetObject);
        }
    }

    void OnGameEnd_Hide(bool win, DeathType deathType)
    {
        gameController.enemyGenerator.OnRunNewEnemy -= CheckEnemyHasBlackspot;
        Clean();
    }

    void OnKillEvent_Hide(RegularEnemy regularEnemy, Weapon weapon)
    {
        HideMessage();
    }

    void HideMessage()
    {
        // Example: with MinShowTime 2, a kill after 1.5 s only hides the arrow and does not touch
        // the counter. A kill after 2 s calls Finish.
        if ((System.DateTime.Now - showArrowStartTime).TotalSeconds >= MinShowTime)
        {
            Finish(Tutorial);
        }
        else
        {
            Clean();
        }
    }

    void OnDropShieldEvent(RegularEnemy obj)
    {
        HideMessage();
    }

    float uiRootScale;

    void Clean()
    {
        if (enemyWithBlackspot != null)
        {
            enemyWithBlackspot.OnKillEvent -= OnKillEvent_Hide;
            enemyWithBlackspot.OnDropShieldEvent -= OnDropShieldEvent;
        }
        enemyWithBlackspot = null;
        // Clearing the modifier lets later waves use their normal settings.
        gameController.WavesController.WaveModifier = null;
        gameController.OnGameEnd -= OnGameEnd_Hide;
        gameController.OnNewWavePreInit -= OnNewWavePreInit;
        gameController.OnNewWave -= OnNewWave;
        TutorialArrow.HideObject();
        enemyWithBlackspot = null;
    }
    private TutorialTarget_Bomb.RepeatCount repeatCount;
    /// <summary>
    /// Evaluates to "TutorialTarget_Blackspot.RepeatCount", separate from the bomb step's key.
    /// </summary>
    private const string RepeatCountDataName = nameof(TutorialTarget_Blackspot) + "." + nameof(TutorialTarget_Bomb.RepeatCount);

    public override void Finish(TutorialStageModel stage, bool cheatUsed = false)
    {
        gameController.enemyGenerator.OnRunNewEnemy -= CheckEnemyHasBlackspot;
        gameController.OnGameEnd -= OnGameEnd;
        gameController.WavesController.WaveModifier = null;
        Clean();
        // Each Finish lowers the counter, but the base Finish runs only at zero. The game-level
        // hooks are removed above either way, so further showings need another Launch.
        repeatCount.Count--;
        if (repeatCount.Count <= 0)
        {
            base.Finish(stage, cheatUsed);
        }
    }

    /// <summary>
    /// Replaces the wave with a level-0, single-enemy wave that has no boss and empty enemy and
    /// effect probability tables. It keeps the parent, move speed and tower fall speed. If the
    /// incoming wave is not a WaveNinjaInfo, waveNinja is null and reading its fields throws.
    /// </summary>
    class TutorialWave : IWaveModifier
    {
        public WavesSettingsModel.WaveInfo Modify(WavesSettingsModel.WaveInfo wave)
        {
            var waveNinja = wave as WavesSettingsModel.WaveNinjaInfo;
            var customWave = new WavesSettingsModel.WaveNinjaInfo()
            {
                Parent = waveNinja.Parent,
                Level = 0,
                MoveSpeed = waveNinja.MoveSpeed,
                BossSettings = null,
                GenerationTimeDelta = -1,
                WaveSize = 1,
                VariationAmount = 0,
                Boss = EnemyTypes.None,
                TowerFallSpeed = waveNinja.TowerFallSpeed,
                EnemyProbs = new System.Collections.Generic.Dictionary<EnemyTypes, float>(),
                EffectsProbs = new System.Collections.Generic.Dictionary<EnemyComponents, float>()
            };
            return customWave;
        }
    }
}
