/*
 * Provides the thunderbolt skill, which charges from enemy deaths and fires a chaining lightning
 * shell. Init subscribes to the controller's enemy-death event, and each death increments Counter.
 * IsReady becomes true once Counter reaches a threshold that falls as the level rises. Execute
 * fires a ThunderboltBonus with a target count of 1 + lvl and resets Counter to zero. Analytics
 * record how long the skill sat ready.
 */
using UnityEngine;

public class BonusThunderbolt : Bonus {

    public ThunderboltBonus shellPrefab;
    public float shellSpeed;
    public int minCounter;
    protected int counter;

    private System.DateTime lastReadyTime;

    /// <summary>
    /// Starts with an empty delegate so the setter can invoke it without a null check.
    /// </summary>
    public event System.Action OnCounterChanged = delegate {};

    public int CurMinCounter {
        get {
            return GetMinCounter (Lvl);
        }
    }

    public int Counter
    {
        get
        {
            return counter;
        }
        protected set
        {
            // The setter raises the event only on a real change, and it stamps lastReadyTime only
            // when the counter crosses into the ready state, not on later increments.
            if(counter != value)
            {
                bool oldIsReady = IsReady;
                counter = value;
                OnCounterChanged();
                if (IsReady && !oldIsReady) {
                    lastReadyTime = System.DateTime.Now;
                }
            }
        }
    }


    #region implemented abstract members of Bonus

    public override BonusTypes Type {
        get {
            return BonusTypes.Thunderbolt;
        }
    }

    public override bool IsReady {
        get
        {
            // Compares the counter against the level-adjusted threshold from GetMinCounter.
            return counter >= CurMinCounter;
        }
    }

    #endregion

    #region implemented abstract members of Bonus
    public override void Init(bool newGame, bool netGame)
    {
        base.Init (newGame, netGame);

        if (IsActive) {
            gameController.OnEnemyDied -= GameController_OnEnemyDied;
            gameController.OnEnemyDied += GameController_OnEnemyDied;

            // The counter is reset only for a new game, so a continued game keeps its charge.
            if (newGame) {
                Counter = 0;
            }
        }
    }

    void GameController_OnEnemyDied (Enemy enemy)
    {
        Counter++;
    }

    public override void Execute(float lvl)
    {
        ThunderboltBonus shell = ElementsFactory.Instance.poolManager.PopOrCreate<ThunderboltBonus>(shellPrefab);
        SceneLayer.AddNewGameObject(shell.gameObject);
        // The shell chains to 1 + lvl extra enemies; see ThunderboltBonus.CoreExecute.
        shell.enemiesNum = GetEnemiesNum(lvl);
        shell.transform.position = gameController.gun.transform.position;
        shell.transform.localScale = Vector3.one;
        shell.Shoot(shellSpeed, 0f, gameController.gun.shellTarget.position, null);

        Counter = 0;

        var par = new DevToDev.CustomEventParams();
        par.AddParam("Name", Type.ToString());
        par.AddParam("StandBy", (float)(System.DateTime.Now - lastReadyTime).TotalSeconds);
        DevToDev.Analytics.CustomEvent("Bonus_Used", par);

        base.Execute(lvl);
    }

    public override string GetPowerDescription(string descr, int lvl)
    {
        string locDescr = LocalizationManager.GetLocalizedString(descr);
        return string.Format(locDescr, GetEnemiesNum(lvl), GetMinCounter(lvl));
    }

    private float GetEnemiesNum(float lvl)
    {
        return 1f + lvl;
    }

    private int GetMinCounter(float lvl)
    {
        // The threshold drops by one every five levels: minCounter 20 at lvl 12 gives 20 - 2 = 18
        // kills.
        return minCounter - Mathf.FloorToInt(lvl / 5f);
    }

    public override void DeInit ()
    {
        base.DeInit ();
        gameController.OnEnemyDied -= GameController_OnEnemyDied;
        // Resetting through the property raises OnCounterChanged whenever the counter was not
        // already zero.
        Counter = 0;
    }
    #endregion
}
