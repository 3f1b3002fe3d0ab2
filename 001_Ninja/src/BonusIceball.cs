/*
 * Provides the iceball skill, which fires a freezing projectile and then keeps the freeze running
 * through timers. Execute launches an IceballShell from the gun and starts two effect timers, a
 * full-length one for regular enemies and a half-length one for bosses. When each effect timer
 * finishes, it unfreezes the matching enemies and restarts their movement. When the regular timer
 * finishes, it also restarts the cooldown through StartTimer. IsReady reports true only while the
 * bonus is active and neither the cooldown nor the regular effect timer is running. Game pause
 * events, and the wait for the gun's first shot, pause and resume all three timers together.
 */
using UnityEngine;

public class BonusIceball : Bonus {

    public IceballShell iceballPrefab;
    public float iceballSpeed;
    public float executeDelay; //время перезарядки
    public float executeTime; //длительность активации умения
    /// <summary>
    /// Cooldown timer, created by StartTimer; while it runs, IsReady is false.
    /// </summary>
    public Timer executeDelayTimer;
    /// <summary>
    /// Effect timer for regular enemies; it is set to null when it finishes, which lets IsReady
    /// become true once the cooldown also allows it.
    /// </summary>
    public Timer executeTimer;
    /// <summary>
    /// Effect timer for bosses at half the duration; IsReady does not check it.
    /// </summary>
    public Timer executeTimerBoss;
    private bool netGame;
    /// <summary>
    /// Set when the cooldown finishes and sent as the StandBy value in the usage analytics event.
    /// </summary>
    private System.DateTime lastReadyTime;

    public event System.Action OnStartTimer;

    public float ExecuteDelay {
        get {
            // Lvl / 5 * 5 rounds the level down to a multiple of five, so the cooldown drops by 5
            // every five levels: executeDelay 60 and Lvl 12 give 12/5=2, 2*5=10, 60-10=50.
            return executeDelay - Lvl / 5 * 5;
        }
    }

    #region implemented abstract members of Bonus

    public override BonusTypes Type {
        get {
            return BonusTypes.IceBall;
        }
    }

    public override bool IsReady {
        get {
            if (!isActive) {
                return false;
            }

            if (executeDelayTimer != null && executeDelayTimer.Started) {
                return false;
            }

            if (executeTimer != null && executeTimer.Started) {
                return false;
            }

            return true;
        }
    }

    public override void Init(bool newGame, bool netGame)
    {
        base.Init(newGame, netGame);
        this.netGame = netGame;

        // The timers and pause handlers are set up only while the bonus is active.
        if(isActive)
        {
            StartTimer();
            // Removing each handler before adding it keeps repeated Init calls from subscribing
            // twice.
            GameTimeManager.OnGamePaused -= GameTimeManager_OnGamePaused;
            GameTimeManager.OnGamePaused += GameTimeManager_OnGamePaused;

            GameTimeManager.OnGameUnpaused -= GameTimeManager_OnGameUnpaused;
            GameTimeManager.OnGameUnpaused += GameTimeManager_OnGameUnpaused;
            // Until the gun has fired once, the fresh cooldown is held paused; OnShoot_Unpause
            // resumes it on the first shot and then unsubscribes itself, so it runs only once.
            if (!gameController.gun.IsFirstShootDone) {
                GameTimeManager_OnGamePaused ();
                gameController.gun.OnShoot += OnShoot_Unpause;
            }
        }
    }

    void OnShoot_Unpause (Shell shell, Ninja.Direction direction, float speed)
    {
        gameController.gun.OnShoot -= OnShoot_Unpause;
        GameTimeManager_OnGameUnpaused ();
    }

    void GameTimeManager_OnGameUnpaused ()
    {
        if(executeDelayTimer != null)
        {
            executeDelayTimer.UnPause();
        }

        if (executeTimerBoss != null)
        {
            executeTimerBoss.UnPause();
        }

        if(executeTimer != null)
        {
            executeTimer.UnPause();
        }
    }

    void GameTimeManager_OnGamePaused ()
    {
        if(executeDelayTimer != null)
        {
            executeDelayTimer.Pause();
        }

        if (executeTimerBoss != null)
        {
            executeTimerBoss.Pause();
        }

        if( executeTimer != null)
        {
            executeTimer.Pause();
        }
    }

    public override void Execute (float lvl)
    {
        // The projectile comes from the pool, starts at the gun and flies toward the gun's
        // shellTarget at iceballSpeed; IceballShell freezes what it hits.
        IceballShell shell = ElementsFactory.Instance.poolManager.PopOrCreate<IceballShell>(iceballPrefab);
        SceneLayer.AddNewGameObject(shell.gameObject);
        shell.transform.position = gameController.gun.transform.position;
        shell.transform.localScale = Vector3.one * 1.7f;
        shell.Shoot(iceballSpeed, 1f, gameController.gun.shellTarget.position, null);


        // GetPower gives the freeze duration: executeTime 5 and lvl 10 give 5 + 10 * 0.1 = 6.
        var time = GetPower(lvl);
        executeTimer = new Timer("BonusIceballExecute", time) {TickInterval = 1000, DontSave = true};
        executeTimer.OnTimerFinished += ExecuteTimer_OnTimerFinished;
        executeTimer.Start();

        //таймер к боссам
        executeTimerBoss = new Timer("BonusIceballExecuteBoss", time/2f) { DontSave = true };
        executeTimerBoss.OnTimerFinished += ExecuteTimer_OnBossTimerFinished;
        executeTimerBoss.Start();

        var par = new DevToDev.CustomEventParams();
        par.AddParam("Name", Type.ToString());
        // StandBy is the time in seconds from the moment the cooldown last finished to this use.
        par.AddParam("StandBy", (float)(System.DateTime.Now - lastReadyTime).TotalSeconds);
        DevToDev.Analytics.CustomEvent("Bonus_Used", par);

        base.Execute (lvl);
    }

    void ExecuteTimer_OnBossTimerFinished (Timer timer)
    {
        executeTimerBoss = null;

        // Only bosses not in the Blowing state are unfrozen; afterwards boss movement restarts.
        for (int i = 0; i < gameController.enemyGenerator.Enemies.Count; i++)
        {
            BossEnemy enemy = gameController.enemyGenerator.Enemies[i] as BossEnemy;
            if (enemy != null && enemy.State != EnemyState.Blowing)
            {
                enemy.UnFreeze();
            }
        }
        gameController.enemyGenerator.StartRunBosses(true);
    }

    void ExecuteTimer_OnTimerFinished (Timer timer)
    {
        executeTimer = null;

        // Mirrors the boss handler for regular enemies. It also restarts the tower's movement
        // unless the current wave is a boss level, and starts the next cooldown.
        for (int i = 0; i < gameController.enemyGenerator.Enemies.Count; i++)
        {
            RegularEnemy enemy = gameController.enemyGenerator.Enemies[i] as RegularEnemy;
            if(enemy != null &&  enemy.State != EnemyState.Blowing)
            {
                enemy.UnFreeze();
            }
        }
        gameController.enemyGenerator.StartRunRegular(true);
        if (!gameController.WavesController.GetCurWaveInfo<WavesSettingsModel.WaveNinjaInfo>().IsBossLevel()) {
            gameController.tower.StartMove ();
        }
        StartTimer();
    }

    public void StartTimer()
    {
        // Any running cooldown is stopped before it is replaced, so only one cooldown timer exists
        // at a time.
        if(executeDelayTimer != null)
        {
            executeDelayTimer.Stop(false);
        }

        // The timer name includes the netGame flag, so network and local games get differently
        // named cooldown timers.
        executeDelayTimer = new Timer("BonusIceballExecuteDelay" + netGame, ExecuteDelay){DontSave = true};
        executeDelayTimer.Start();
        executeDelayTimer.OnTimerFinished += ExecuteDelayTimer_OnTimerFinished;

        if (OnStartTimer != null) {
            OnStartTimer ();
        }
    }

    void ExecuteDelayTimer_OnTimerFinished (Timer timer)
    {
        // The handler unsubscribes from the finished timer and records the moment the skill became
        // ready.
        timer.OnTimerFinished -= ExecuteDelayTimer_OnTimerFinished;

        lastReadyTime = System.DateTime.Now;
    }

    public override string GetPowerDescription (string descr, int lvl)
    {
        string locDescr = LocalizationManager.GetLocalizedString(descr);
        return string.Format(locDescr, GetPower(lvl));
    }

    private float GetPower(float lvl)
    {
        return executeTime + lvl * 0.1f;
    }

    public override void DeInit ()
    {
        // Unsubscribes from the pause events and stops every timer that still exists, so none of
        // them can fire after teardown.
        base.DeInit ();

        GameTimeManager.OnGamePaused -= GameTimeManager_OnGamePaused;
        GameTimeManager.OnGameUnpaused -= GameTimeManager_OnGameUnpaused;

        if(executeDelayTimer != null)
        {
            executeDelayTimer.Stop(false);
        }

        if(executeTimer != null)
        {
            executeTimer.Stop(false);
        }

        if (executeTimerBoss != null)
        {
            executeTimerBoss.Stop(false);
        }
    }

    #endregion
}
