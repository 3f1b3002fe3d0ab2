/*
 * A fireball bonus that charges by counting enemy deaths and, when executed, shoots a pooled
 * fireball from the gun toward the gun's shell target. Init subscribes to the game controller's
 * OnEnemyDied only when the bonus is active, and it removes the handler first so that repeated
 * Init calls do not count each death twice. DeInit removes the handler and clears the counter.
 * Each change to the counter raises OnCounterChanged. The moment the counter first reaches the
 * ready threshold is recorded, so Execute can report to analytics how long the bonus waited before
 * it was used.
 */
using System;
using UnityEngine;

public class BonusFireball : Bonus
{
    public event Action OnCounterChanged;

    public FireballShell fireballPrefab;
    public float fireballSpeed;

    public int minCounter;
    public int CurMinCounter
    {
        get
        {
            return GetMinCounter(Lvl);
        }
    }
    protected int counter;
    public int Counter
    {
        get { return counter; }
        protected set
        {
            // Assigning the current value does nothing: no event is raised and the ready time is
            // not touched.
            if (counter != value)
            {
                var wasReady = IsReady;
                counter = value;
                if (OnCounterChanged != null)
                    OnCounterChanged();
                // lastReadyTime is set only on the change from not ready to ready, not on every
                // change while the bonus is already ready.
                if (IsReady && !wasReady)
                    lastReadyTime = System.DateTime.Now;
            }
        }
    }
    public override BonusTypes Type { get { return BonusTypes.FireBall; } }
    public override bool IsReady
    {
        get { return Counter >= CurMinCounter; }
    }

    private DateTime lastReadyTime;

    public override void Init(bool newGame, bool netGame)
    {
        base.Init(newGame, netGame);
        if (IsActive)
        {
            gameController.OnEnemyDied -= GameController_OnEnemyDied;
            gameController.OnEnemyDied += GameController_OnEnemyDied;

            // A game that is not new keeps the counter it had before.
            if (newGame)
                Counter = 0;
        }
    }

    void GameController_OnEnemyDied(Enemy enemy)
    {
        Counter++;
    }

    public override void Execute(float lvl)
    {
        // The charge is spent as soon as the bonus fires.
        Counter = 0;
        var fireball = ElementsFactory.Instance.poolManager.PopOrCreate(fireballPrefab);
        SceneLayer.AddNewGameObject(fireball.gameObject);
        // The radius grows by ten percent per level, so level 5 gives 1.5.
        fireball.radiusCoeff = GetRadius(lvl);
        fireball.transform.position = gameController.gun.transform.position;
        fireball.transform.localScale = Vector3.one * 1.7f;
        fireball.Shoot(fireballSpeed, 1.0f, gameController.gun.shellTarget.position);
        Counter = 0;

        var data = new DevToDev.CustomEventParams();
        data.AddParam("Name", Type.ToString());
        // StandBy is the number of seconds between the counter reaching the threshold and this
        // shot.
        data.AddParam("StandBy", ((float)((System.DateTime.Now - lastReadyTime)).TotalSeconds));

        DevToDev.Analytics.CustomEvent("Bonus_Used", data);
        base.Execute(lvl);
    }

    public override string GetPowerDescription(string descr, int lvl)
    {
        string descrLocalized = LocalizationManager.GetLocalizedString(descr);
        return string.Format(descrLocalized, GetRadius(lvl));
    }

    private float GetRadius(float lvl)
    {
        return 1f + lvl * 0.1f;
    }

    private int GetMinCounter(float lvl)
    {
        // Every five levels lower the required kills by one. For example, minCounter 10 at level 7
        // needs 10 - 1 = 9 kills.
        return minCounter - Mathf.FloorToInt(lvl / 5);
    }

    public override void DeInit()
    {
        base.DeInit();
        gameController.OnEnemyDied -= GameController_OnEnemyDied;
        Counter = 0;
    }
}
