/*
 * Spawns enemies on the tower and tracks the live ones in the enemies list, which each enemy
 * leaves through its OnPushCallBack when it is returned to the pool. The type is either passed in,
 * taken from the current wave's boss, or drawn by a weighted roll over the wave's enemy
 * probabilities. Regular enemies go on alternating sides at spawnX from spawnPoint and receive
 * random or explicit components. Init, then StartRunEverybody (or another StartRun variant),
 * starts timed generation in FixedUpdate, which GenerateCondition gates. Pausing a classic game
 * suspends generation and unpausing restores it. Every spawn, whether initial, manual or timed,
 * raises OnRunNewEnemy and resets the generation timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyGenerator : MonoBehaviourEx
{
	public Transform tower;
    public List<Enemy> Enemies
    {
        get
        {
            return enemies;
        }
    }
    public EnemyGeneratorStatistics EnemyGeneratorStatistics
    {
        get
        {
            return enemyGeneratorStatistics;
        }
    }
    public event Action<Enemy> OnRunNewEnemy;

    public Transform spawnPoint;

    public int BossCount;
    
    protected float spawnX;
    
    protected EnemySettingsModel settings;

    protected bool isGenerate;

    protected float lastGenerateTime;
    
    protected AntiEnemySequence antiEnemySequence;

    protected List<Enemy> enemies = new List<Enemy>();
    protected int enemyStartCount;

    /// <summary>
    /// Vertical spacing between stacked enemies, in local units per step of distance.
    /// </summary>
    protected readonly float generateDistance = 105;

    private EnemyGeneratorStatistics enemyGeneratorStatistics = new EnemyGeneratorStatistics();
    
    /// <summary>
    /// Spawn x is jittered by up to this amount each way so that neighbouring enemies do not
    /// overlap exactly.
    /// </summary>
    private static float enemyAntiOverlapDistanceX = 10;
    
    private List<EnemyTypes> enemyTypes;

    protected ulong idCounter;
    
    protected WavesSettingsModel.WaveNinjaInfo CurWaveInfo
    {
        get
        {
            return SceneLayerHelper.GameController(SceneLayer).WavesController.GetCurWaveInfo<WavesSettingsModel.WaveNinjaInfo>();
        }
    }

    protected Dictionary<EnemyComponents, float> EffectsProbs
    {
        get
        {
            return SceneLayerHelper.GameController(SceneLayer).WavesController.EffectsProbs;
        }
    }

    #region Init

    protected override void Awake()
    {
        base.Awake();
        // The enum's declaration order sets the order of the weighted roll in GenerateEnemyOnWall.
        enemyTypes = new List<EnemyTypes>((EnemyTypes[])Enum.GetValues(typeof(EnemyTypes)));
        antiEnemySequence = new AntiEnemySequence(PlayerController.Instance.EnemySettings.MaxEnemySequence);
        enemyStartCount = PlayerController.Instance.EnemySettings.EnemyStartCount;
    }

    public void Init(Ninja.Game game)
    {
        SmallInit(game);

        EnemyGeneratorStatistics.Init(this);

        InitialGenerate();

        // Any skin change clears all enemies through OnBeforeSkinChanged.
        PlayerController.Instance.PlayerInfo.OnBeforeSkinChanged += OnBeforeSkinChanged;
    }

    public void SmallInit(Ninja.Game game)
    {
        this.game = game;
        // Unsubscribes first so that calling SmallInit again does not add a second handler.
        game.OnChangeBackground -= OnChangeBackground;
        game.OnChangeBackground += OnChangeBackground;
    }

    void OnChangeBackground(SkinsSettingsModel.BackgroundSkin skin)
    {
        spawnX = skin.SpawnX;
    }

    protected void InitialGenerate()
    {
        if (CurWaveInfo.IsBossLevel())
        {
            return;
        }
        // Counts down so the first enemy is placed highest: with enemyStartCount 3 the offsets are
        // 315, 210 and 105 above the spawn point.
        for (int i = enemyStartCount; i > 0; i--)
        {
            RegularEnemy oEnemy = GenerateEnemyOnWall<RegularEnemy>();
            if (oEnemy != null)
            {
                oEnemy.transform.localPosition += Vector3.up * generateDistance * i;
                oEnemy.InitOnTower();

                if (OnRunNewEnemy != null)
                {
                    OnRunNewEnemy(oEnemy);
                }
            }
        }
    }

    #endregion

    public RegularEnemy GenerateEnemy(Ninja.Direction direction, float distances, EnemyTypes enemyType = EnemyTypes.None, List<EnemyComponents> components = null)
    {
        RegularEnemy newEnemy = GenerateEnemyOnWall<RegularEnemy>(enemyType, components);
        if (newEnemy != null)
        {
            // Called for every enemy made here, including when components names Gold explicitly.
            newEnemy.DropEnemyComponent(EnemyComponents.Gold, true);
            newEnemy.transform.localPosition += Vector3.up * generateDistance * distances;
            // Keeps the spawn distance but forces the side: an x of -42 with a positive direction
            // becomes 42.
            newEnemy.transform.localPosition = new Vector3(Mathf.Abs(newEnemy.transform.localPosition.x) * DirectionHelper.GetSign(direction), newEnemy.transform.localPosition.y, newEnemy.transform.localPosition.z);
            newEnemy.InitOnTower();

            if (OnRunNewEnemy != null)
            {
                OnRunNewEnemy(newEnemy);
            }
        }

        return newEnemy;
    }

    public Enemy GenerateEnemyOnWallEndStartRun(EnemyTypes enemyType = EnemyTypes.None, List<EnemyComponents> components = null)
    {
        Enemy newEnemy = GenerateEnemyOnWall<Enemy>(enemyType, components);
        
        if (newEnemy != null)
        {
            if (OnRunNewEnemy != null)
            {
                OnRunNewEnemy(newEnemy);
            }

            if (!(newEnemy is BossEnemy))
            {
                Vector3 startPos = newEnemy.transform.localPosition;
                // Non-boss enemies start at double x and 80 units lower, for example (30, 0)
                // starts at (60, -80), and slide to the spawn point in 0.1 seconds before running.
                newEnemy.transform.localPosition = (newEnemy.transform.localPosition.X(newEnemy.transform.localPosition.x * 2)).Y(newEnemy.transform.localPosition.y - 80);
                LeanTween.moveLocal(newEnemy.gameObject, startPos, 0.1f).setOnComplete(() =>
                {
                    // The collider is enabled only after the slide, and the position is set
                    // exactly in case the tween stopped short.
                    if (newEnemy.GetComponent<Collider2D>() != null) newEnemy.GetComponent<Collider2D>().enabled = true;
                    newEnemy.transform.localPosition = startPos;
                    newEnemy.StartRun();
                });
            }
            else
            {
                newEnemy.StartRun();
            }
        }

        return newEnemy;
    }

    void DestroyAllEnemies()
    {
        while (enemies.Count > 0)
        {
            // Removes the enemy before pushing it, so the loop always shrinks the list; the push
            // callback's later Remove finds nothing.
            Enemy enemyForDestroy = enemies[0];
            enemies.Remove(enemyForDestroy);
            enemyForDestroy.Push();
        }
    }

    public void BlowUp()
    {
        for (int i = 0; i < enemies.Count; i++)
        {
            enemies[i].BlowUp(null);
        }
    }
    
    public void StopGenerate()
    {
        GameTimeManager.OnGamePaused -= OnGamePause;
        GameTimeManager.OnGameUnpaused -= OnGameUnpaused;
        isGenerate = false;
    }
    public void DestroyAllEnemiesAndStopGenerate()
    {
        StopGenerate();
        DestroyAllEnemies();
    }

    public void ReInit(bool newGame = true)
    {
        DestroyAllEnemies();
        // Restarts IDs, so the next enemy gets ID 1 again.
        idCounter = 0;
        InitialGenerate();
        if (newGame)
        {
            StartRunEverybody();
        }
    }

    void OnBeforeSkinChanged()
    {
        DestroyAllEnemies();
    }
    
    #region Private methods
    
    private Enemy CreateEnemy(EnemyTypes enemyType)
    {
        Enemy newEnemy = ElementsFactory.Instance.InstantiateEnemy(enemyType);
        SceneLayer.AddNewGameObject(newEnemy.gameObject);
        enemies.Add(newEnemy);
        
        idCounter++;
        newEnemy.ID = idCounter;

        return newEnemy;
    }
    
    T GenerateEnemyOnWall<T>(EnemyTypes enemyType = EnemyTypes.None, List<EnemyComponents> components = null) where T : Enemy
    {
        if (enemyType == EnemyTypes.None)
        {
            // The boss branch runs only while fewer than WaveSize bosses have spawned and a
            // BossEnemy can be returned as T.
            if (CurWaveInfo.IsBossLevel() && 
                BossCount < CurWaveInfo.WaveSize && 
                typeof(T).IsAssignableFrom(typeof(BossEnemy)))
            {
                enemyType = CurWaveInfo.Boss;                
            }
            else
            {
                Dictionary<EnemyTypes, float> enemyProbs = CurWaveInfo.EnemyProbs;
                // Weighted roll in enum order: with Zombie 50 and Slime 30, a roll of 65 leaves 15
                // after Zombie and -15 after Slime, so Slime is chosen. Types the wave omits are
                // skipped.
                float roll = Randomizer.GetRandValue(0.01f, 100);
                for (int i = 0; i < enemyTypes.Count; i++)
                {
                    EnemyTypes type = enemyTypes[i];
                    if (!enemyProbs.ContainsKey(type))
                    {
                        continue;
                    }
                    float weight = enemyProbs[type];
                    roll -= weight;
                    if (roll <= 0)
                    {
                        enemyType = type;
                        break;
                    }
                }
            }
        }

        // If the weights never bring the roll to zero or below, no type is chosen and nothing is
        // created.
        if (enemyType == EnemyTypes.None)
        {
            return null;
        }

        Enemy newEnemy = CreateEnemy(enemyType);
        newEnemy.transform.parent = tower.transform;
        if (newEnemy is RegularEnemy)
        {
            // ControlSequence supplies the side; only the sign of its value is used.
            float enemyDirection = antiEnemySequence.ControlSequence();
            // Resets the local offset from any earlier use of this pooled object before setting
            // the world position.
            newEnemy.transform.localPosition = Vector3.zero;
            // With spawnX 40, a jitter of 3 and a negative direction, x is spawnPoint.x - 43;
            // Mathf.Sign treats 0 as positive.
            newEnemy.transform.position = spawnPoint.position + (Vector3.right * (spawnX + UnityEngine.Random.Range(-enemyAntiOverlapDistanceX, enemyAntiOverlapDistanceX))) * Mathf.Sign(enemyDirection);
        }
        else if (newEnemy is BossEnemy)
        {
            newEnemy.transform.position = spawnPoint.position;
            (newEnemy as BossEnemy).Index = BossCount;
            BossCount++;
        }
        // Components are added only after Init, because Init resets the enemy's state.
        newEnemy.Init();
        if (newEnemy is RegularEnemy)
        {
            AddEnemyComponents(newEnemy as RegularEnemy, components);
        }
        // Enemy.OnPush clears this subscription, so a recycled enemy does not remove itself twice.
        newEnemy.OnPushCallBack += OnEnemyPush;
        // Every spawn counts toward the generation delay, including manual and initial ones.
        lastGenerateTime = Time.time;
        return newEnemy as T;
    }
    
    protected void AddEnemyComponents(RegularEnemy enemy, List<EnemyComponents> components = null)
    {
        if (components == null)
        {
            if (EffectsProbs.Count > 0)
            {
                List<EnemyComponents> types = new List<EnemyComponents>(EffectsProbs.Keys);
                for (int i = 0; i < types.Count; i++)
                {
                    // Each effect is rolled on its own, so one enemy can get several effects or
                    // none.
                    if (Randomizer.GetRandValue(1, 101) <= EffectsProbs[types[i]])
                    {
                        enemy.AddEnemyComponent(types[i]);
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < components.Count; i++)
            {
                enemy.AddEnemyComponent(components[i]);
            }
        }
    }

    protected void OnEnemyPush(Enemy enemy)
    {
        enemies.Remove(enemy);
    }

    #endregion

    #region Update

    void FixedUpdate()
    {
        if (isGenerate && GenerateCondition())
        {
            GenerateEnemyOnWallEndStartRun();
        }
    }

    bool GenerateCondition()
    {
        // generate time limit
        if (Time.time - lastGenerateTime <= CurWaveInfo.GenerationTimeDelta)
        {
            return false;
        }
        
        // under death point limit
        int underDeathPointCount = 0;
        for (int i = 0; i < enemies.Count; i++)
        {
            RegularEnemy oEnemy = enemies[i] as RegularEnemy;
            if (oEnemy != null && !oEnemy.IsOverDeathPoint)
            {
                underDeathPointCount++;
            }
        }
        // Generation pauses while too many regular enemies are still below their death point.
        if (underDeathPointCount > PlayerController.Instance.EnemySettings.EnemyGenerationUnderDeathPointCount)
        {
            return false;
        }

        // not falling
        if (SceneLayerHelper.GameController(SceneLayer).tower.Position == Tower.TowerPosition.Fall)
        {
            return false;
        }

        // On a boss level with no regulars after the boss, generation ends once WaveSize bosses
        // have spawned.
        if (CurWaveInfo.IsBossLevel() && 
            !CurWaveInfo.BossSettings.GenerateRegularEnemiesAfterBoss && 
            BossCount >= CurWaveInfo.WaveSize)
        {
            return false;
        }
        
        return true;
    }

    #endregion

    #region External

    public void StartGenerate()
    {
        isGenerate = true;
        
        // Unsubscribing before subscribing keeps repeated StartGenerate calls from stacking pause
        // handlers.
        GameTimeManager.OnGamePaused -= OnGamePause;
        GameTimeManager.OnGameUnpaused -= OnGameUnpaused;
        GameTimeManager.OnGamePaused += OnGamePause;
        GameTimeManager.OnGameUnpaused += OnGameUnpaused;
        
        // Backdates the timer by exactly one delta, so the first check sees a gap equal to the
        // delta, which fails the <= test, and a spawn follows as soon as time advances.
        lastGenerateTime = Time.time - CurWaveInfo.GenerationTimeDelta;
    }
    
    bool prevIsGenerate;
    private Ninja.Game game;
    
    void OnGameUnpaused()
    {
        // Only classic games suspend generation while paused; prevIsGenerate holds the value from
        // before the pause.
        if (game.IsClassicGame)
        {
            isGenerate = prevIsGenerate;
        }
    }
    
    void OnGamePause()
    {
        if (game.IsClassicGame)
        {
            prevIsGenerate = isGenerate;
            isGenerate = false;
        }
    }

    protected void StartRun(bool resume)
    {
        StartGenerate();
        if (!resume)
        {
            // A resume keeps BossCount, so bosses already spawned are not spawned again.
            BossCount = 0;
        }
    }
    
    public void StartRunEverybody(bool resume = false)
    {
        StartRun(resume);
        enemies.ForEach((e) => {
            e.StartRun();
        });
    }

    public void StartRunBosses(bool resume = false)
    {
        StartRun(resume);
        enemies.ForEach((e) => {
            if (e is BossEnemy)
            {
                e.StartRun();
            }
        });
    }

    public void StartRunRegular(bool resume = false)
    {
        StartRun(resume);
        enemies.ForEach((e) => {
            if (e is RegularEnemy)
            {
                e.StartRun();
            }
        });
    }

    #endregion

    protected override void OnDestroy()
    {
        base.OnDestroy();
        enemies.Clear();
        // The pause events and the skin event are static or global, so they must be unsubscribed
        // here to stop callbacks to a destroyed generator.
        GameTimeManager.OnGamePaused -= OnGamePause;
        GameTimeManager.OnGameUnpaused -= OnGameUnpaused;
        PlayerController.Instance.PlayerInfo.OnBeforeSkinChanged -= OnBeforeSkinChanged;
        if (game != null)
        {
            game.OnChangeBackground -= OnChangeBackground;
        }
    }
}
