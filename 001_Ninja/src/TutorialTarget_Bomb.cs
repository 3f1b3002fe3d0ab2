/*
 * A single-player tutorial step about bomb enemies. As wave 2 is about to start, it installs a
 * two-enemy wave modifier and spawns a bomb zombie and a plain zombie on the same random side.
 * Every running enemy that has Bomb but not BlackSpot gets an arrow and slowed time. The arrow
 * follows that enemy, is redrawn after jumps, and is cleared when the enemy is pushed, killed or
 * drops its shield. A kill or shield drop after MinShowTime counts toward the persisted
 * RepeatCount, and the step completes only at zero. The nested RepeatCount type is also used by
 * the black-spot step.
 */
using Newtonsoft.Json;
using Ninja;
using UnityEngine;

public class TutorialTarget_Bomb : TutorialTarget
{
    public string MessageID = string.Empty;
    private const int WaveID = 2;
    public float MinShowTime;

    Game gameController;
    public override void Launch(TutorialStageModel stage)
    {
        // The parameterless constructor gives a starting count of 2.
        repeatCount = CurrentGameState.Instance.GenericDataStorage.GetSafeData<RepeatCount>(RepeatCountDataName, () => new RepeatCount());

        base.Launch(stage);

        gameController = Game.StandaloneInstance;

        if (gameController.netMode != NetMode.SinglePlayer)
        {
            return;
        }

        uiRootScale = InstancesManager.WindowsManager.UIRoot.transform.localScale.x;

        gameController.OnNewWavePreInit += OnNewWavePreInit;
        gameController.enemyGenerator.OnRunNewEnemy += CheckEnemyHasBomb;
        gameController.OnGameEnd += OnGameEnd;
    }

    private void OnNewWavePreInit(int newWaveID)
    {
        // Only wave 2 is rigged, and the handler removes itself once matched.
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

        var dir = Randomizer.GetRandBool() ? Direction.Right : Direction.Left;
        // Only the bomb zombie gets the respawn hook. The plain zombie below has none.
        var enemyWithBomb = gameController.enemyGenerator.GenerateEnemy(dir, 1, EnemyTypes.Zombie, new System.Collections.Generic.List<EnemyComponents>()
        {
            EnemyComponents.Bomb,
        });
        enemyWithBomb.OnPushOutFromTower += OnPushOutFromTower;

        var enemy = gameController.enemyGenerator.GenerateEnemy(dir, 0, EnemyTypes.Zombie, new System.Collections.Generic.List<EnemyComponents>()
        {
        });
    }

    void OnPushOutFromTower(RegularEnemy enemy)
    {
        // A replacement bomb zombie starts from the wall end and carries the same hook, so the
        // bomb lesson continues after each push-off.
        enemy.OnPushOutFromTower -= OnPushOutFromTower;
        var newEnemy = gameController.enemyGenerator.GenerateEnemyOnWallEndStartRun(EnemyTypes.Zombie, new System.Collections.Generic.List<EnemyComponents>()
        {
            EnemyComponents.Bomb,
        });
        ((RegularEnemy)newEnemy).OnPushOutFromTower += OnPushOutFromTower;
    }

    private void OnGameEnd(bool win, DeathType deathType)
    {
        gameController.OnGameEnd -= OnGameEnd;
        gameController.enemyGenerator.OnRunNewEnemy -= CheckEnemyHasBomb;
        gameController.OnNewWavePreInit -= OnNewWavePreInit;
    }

    private void CheckEnemyHasBomb(Enemy enemy)
    {
        RegularEnemy regularEnemy = enemy as RegularEnemy;
        // Enemies that carry a black spot as well as a bomb are left to the black-spot step.
        if (regularEnemy != null && regularEnemy.HasEnemyComponent(EnemyComponents.Bomb) && !regularEnemy.HasEnemyComponent(EnemyComponents.BlackSpot))
        {
            enemyWithBomb = regularEnemy;
            ShowArrowForEnemyWithBomb();
        }
    }

    RegularEnemy enemyWithBomb;
    System.DateTime showBombArrowStartTime;
    void ShowArrowForEnemyWithBomb()
    {
        ArrowTargetObject = enemyWithBomb.skeleton.gameObject;
        // Direction follows the enemy's side: x > 0 gives ToLeft, otherwise ToRight.
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, ArrowTargetObject.transform.position.x > 0 ? TutorialArrow.TypeOfDirection.ToLeft : TutorialArrow.TypeOfDirection.ToRight, MessageID, 180);
        GameTimeManager.SlowStart(7, 0.1f);
        showBombArrowStartTime = System.DateTime.Now;

        enemyWithBomb.OnKillEvent += OnKillEvent_Hide;
        // A push only hides the arrow through Clean. It neither finishes the step nor changes the
        // counter.
        enemyWithBomb.OnPushCallBack += OnPush_Hide;
        enemyWithBomb.OnJumpEnded += OnJumpEnded_Update;
        enemyWithBomb.OnDropShieldEvent += OnDropShieldEvent;
        gameController.OnGameEnd += OnGameEnd_Hide;
    }

    void Update()
    {
        if (Active && enemyWithBomb != null && enemyWithBomb.State.IsActiveState() && tutorialArrowWindow != null)
        {
            tutorialArrowWindow.UpdatePosition(ArrowTargetObject);
        }
    }

    void OnGameEnd_Hide(bool win, DeathType deathType)
    {
        gameController.enemyGenerator.OnRunNewEnemy -= CheckEnemyHasBomb;
        Clean();
    }

    void OnKillEvent_Hide(RegularEnemy regularEnemy, Weapon weapon)
    {
        HideMessage();
    }

    void HideMessage()
    {
        // Example: with MinShowTime 3, a shield drop after 1 s only cleans, and a kill after 4 s
        // calls Finish.
        if ((System.DateTime.Now - showBombArrowStartTime).TotalSeconds >= MinShowTime)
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

    void OnPush_Hide(Enemy enemy)
    {
        Clean();
    }

    /// <summary>
    /// Re-shows the arrow on the same skeleton after a jump lands; the enemy hooks stay, so a kill
    /// or shield drop still ends the showing.
    /// </summary>
    void OnJumpEnded_Update(RegularEnemy regularEnemy)
    {
        TutorialArrow.HideObject();
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, ArrowTargetObject.transform.position.x > 0 ? TutorialArrow.TypeOfDirection.ToLeft : TutorialArrow.TypeOfDirection.ToRight, MessageID, 150);
    }

    float uiRootScale;

    void Clean()
    {
        if (enemyWithBomb != null)
        {
            enemyWithBomb.OnKillEvent -= OnKillEvent_Hide;
            enemyWithBomb.OnPushCallBack -= OnPush_Hide;
            enemyWithBomb.OnJumpEnded -= OnJumpEnded_Update;
            enemyWithBomb.OnDropShieldEvent -= OnDropShieldEvent;
        }

        enemyWithBomb = null;

        // Clean also resets the wave modifier, so waves after the rigged one are normal.
        gameController.WavesController.WaveModifier = null;
        gameController.OnGameEnd -= OnGameEnd_Hide;
        gameController.OnNewWavePreInit -= OnNewWavePreInit;
        gameController.OnNewWave -= OnNewWave;
        TutorialArrow.HideObject();
    }

    /// <summary>
    /// A JSON-stored countdown of how many completed showings are still needed. The parameterless
    /// constructor keeps the default of 2 and lets the serializer create it, and the other
    /// constructor lets callers choose the start value.
    /// </summary>
    [JsonObject]
    public class RepeatCount
    {
        public int Count = 2;
        public RepeatCount()
        {
        }
        public RepeatCount(int count)
        {
            Count = count;
        }
    }
    private RepeatCount repeatCount;
    /// <summary>
    /// Evaluates to "TutorialTarget_Bomb.RepeatCount".
    /// </summary>
    private const string RepeatCountDataName = nameof(TutorialTarget_Bomb) + "." + nameof(RepeatCount);

    public override void Finish(TutorialStageModel stage, bool cheatUsed = false)
    {
        gameController.enemyGenerator.OnRunNewEnemy -= CheckEnemyHasBomb;
        gameController.OnGameEnd -= OnGameEnd;
        gameController.WavesController.WaveModifier = null;
        Clean();
        // Example: starting at 2, the first Finish leaves 1 and the step stays open. The second
        // leaves 0 and the base Finish runs.
        repeatCount.Count--;
        if(repeatCount.Count <= 0)
        {
            base.Finish(stage, cheatUsed);
        }
    }

    /// <summary>
    /// Wave size 2 matches the two zombies spawned in OnNewWave. The wave is otherwise level 0, has
    /// no boss and empty probability tables, and keeps the parent, move speed and tower fall speed.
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
                WaveSize = 2,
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
