using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

/// <summary>
/// The ordinary zombie (Zombie, Slime, Spider, HeroZombie prefabs). It climbs with a shield and a
/// Jump component; the shield turns hits into push-outs until the zombie passes the tower's death
/// point (the middle point). A zombie pushed out below the shield point falls off the tower.
/// Add-ons (gold, bomb, ice, black spot, drunk) are pooled EnemyComponents kept in Components.
/// </summary>
public class RegularEnemy : Enemy
{
    /// <summary>
    /// The order in which add-ons see a hit: the curses first, then the shield (which lets bomb
    /// and ice carriers through), then the bomb.
    /// </summary>
    static readonly EnemyComponents[] hitOrder =
    {
        EnemyComponents.BlackSpot, EnemyComponents.Drunk, EnemyComponents.Shield, EnemyComponents.Bomb,
        EnemyComponents.Ice, EnemyComponents.Gold, EnemyComponents.Jump
    };

    /// <summary>The normal data assets of skeletons that wear their gold asset now.</summary>
    static readonly Dictionary<SkeletonRenderer, SkeletonDataAsset> normalAssets = new Dictionary<SkeletonRenderer, SkeletonDataAsset>();

    public EnemyTypes enemyType = EnemyTypes.Zombie;
    public Jump.JumpTypes jumpType;
    public SkeletonDataAsset goldSkeleton;

    public readonly Dictionary<EnemyComponents, EnemyComponent> Components = new Dictionary<EnemyComponents, EnemyComponent>();

    public event Action<RegularEnemy> OnDropShieldEvent;
    public event Action<RegularEnemy> OnEatHeroEvent;
    public event Action<RegularEnemy> OnJumpEvent;
    public event Action<RegularEnemy> OnJumpEnded;
    public event Action<RegularEnemy> OnPushOutFromTower;
    public event Action<RegularEnemy, Weapon> OnKillEvent;

    bool started;

    public override EnemyTypes EnemyType
    {
        get { return enemyType; }
    }

    /// <summary>Set once the zombie has climbed past the death point (or the peer said so).</summary>
    public bool IsOverDeathPoint { get; set; }

    public Jump Jump
    {
        get { return GetEnemyComponent(EnemyComponents.Jump) as Jump; }
    }

    Ninja.Game GameController
    {
        get { return SceneLayerHelper.GameController(SceneLayer); }
    }

    protected override float CalculateStartSpeed()
    {
        return GameController.WavesController.GetCurWaveInfo<WavesSettingsModel.WaveInfo>().MoveSpeed;
    }

    /// <summary>
    /// Every zombie starts with a shield and a Jump of its jumpType. The collider stays off until
    /// the zombie is on the tower: InitOnTower, or the generator's slide-in from the wall end.
    /// </summary>
    public override void Init()
    {
        base.Init();
        IsOverDeathPoint = false;
        started = false;
        SetColliderEnabled(false);
        AddEnemyComponent(EnemyComponents.Shield);
        AddEnemyComponent(EnemyComponents.Jump);
    }

    /// <summary>For a zombie placed straight on the tower (not sliding in from the wall end).</summary>
    public void InitOnTower()
    {
        SetColliderEnabled(true);
        skeleton.Skeleton.FlipX = transform.localPosition.x < 0;
    }

    #region Components

    public void AddEnemyComponent(EnemyComponents type)
    {
        if (Components.ContainsKey(type))
        {
            return;
        }
        EnemyComponent component = ElementsFactory.Instance.InstantiateEnemyComponent(type);
        component.transform.parent = transform;
        component.transform.localPosition = Vector3.zero;
        component.transform.localScale = Vector3.one;
        Components.Add(type, component);
        if (component is Jump)
        {
            (component as Jump).JumpType = jumpType;
        }
        component.Init(this);
        if (started)
        {
            component.StartRun();
        }
    }

    /// <summary>
    /// Takes the add-on off: quietly back to its pool, or (quiet false) through its Drop, which
    /// plays its effect (coins, explosion, the curse's hit...). A missing add-on is ignored.
    /// </summary>
    public void DropEnemyComponent(EnemyComponents type, bool quiet)
    {
        EnemyComponent component;
        if (!Components.TryGetValue(type, out component))
        {
            return;
        }
        Components.Remove(type);
        if (quiet)
        {
            PushComponent(component);
        }
        else
        {
            // Left where it is on the tower, so its effect outlives this zombie.
            component.transform.parent = transform.parent;
            component.Drop();
        }
    }

    public bool HasEnemyComponent(EnemyComponents type)
    {
        return Components.ContainsKey(type);
    }

    public EnemyComponent GetEnemyComponent(EnemyComponents type)
    {
        EnemyComponent component;
        Components.TryGetValue(type, out component);
        return component;
    }

    public T GetEnemyComponent<T>(EnemyComponents type) where T : EnemyComponent
    {
        return GetEnemyComponent(type) as T;
    }

    static void PushComponent(EnemyComponent component)
    {
        LeanTween.cancel(component.gameObject);
        component.Push();
    }

    void PushAllComponents()
    {
        foreach (EnemyComponent component in new List<EnemyComponent>(Components.Values))
        {
            PushComponent(component);
        }
        Components.Clear();
    }

    #endregion

    #region Movement

    public override void StartRun()
    {
        base.StartRun();
        StartComponents();
    }

    /// <summary>The add-ons start (their timers) once, when the zombie first runs.</summary>
    void StartComponents()
    {
        if (started)
        {
            return;
        }
        started = true;
        foreach (EnemyComponent component in new List<EnemyComponent>(Components.Values))
        {
            component.StartRun();
        }
    }

    /// <summary>A frozen zombie (one with Ice) keeps still until UnFreeze and the next StartRun.</summary>
    public override void Run()
    {
        StartComponents();
        Jump jump = Jump;
        if (jump != null)
        {
            jump.Run();
        }
        if (HasEnemyComponent(EnemyComponents.Ice))
        {
            State = EnemyState.Running;
            return;
        }
        base.Run();
        skeleton.Skeleton.FlipX = transform.localPosition.x < 0;
    }

    public override void Freeze()
    {
        base.Freeze();
        AddEnemyComponent(EnemyComponents.Ice);
        // A jump or a push-out still ends; Run then keeps the zombie still.
        if (State == EnemyState.Running)
        {
            LeanTween.cancel(gameObject);
        }
    }

    public override void UnFreeze()
    {
        base.UnFreeze();
        DropEnemyComponent(EnemyComponents.Ice, false);
    }

    public void FireJumpEvent()
    {
        if (OnJumpEvent != null)
        {
            OnJumpEvent(this);
        }
    }

    public void JumpEnded()
    {
        if (State != EnemyState.Jumping)
        {
            return;
        }
        if (OnJumpEnded != null)
        {
            OnJumpEnded(this);
        }
        Run();
    }

    /// <summary>Drops the shield at the death point and tells the listeners once.</summary>
    void Update()
    {
        if (!State.IsActiveState() || !IsTransformOverTowerMiddlePoint)
        {
            return;
        }
        DropEnemyComponent(EnemyComponents.Shield, false);
        if (!IsOverDeathPoint)
        {
            IsOverDeathPoint = true;
            if (OnDropShieldEvent != null)
            {
                OnDropShieldEvent(this);
            }
        }
    }

    protected override void OnTriggerEnter2D(Collider2D other)
    {
        base.OnTriggerEnter2D(other);
        Jump jump = Jump;
        if (jump != null)
        {
            jump.Collision(other);
        }
    }

    #endregion

    #region Hits

    /// <summary>
    /// Each add-on may take the hit (true ends it); otherwise the shell breaks on the zombie and
    /// damages it. Area weapons (explosions, thunder pushes) are not broken down.
    /// </summary>
    public override void Hit(Weapon weapon)
    {
        if (!State.IsActiveState())
        {
            return;
        }
        for (int i = 0; i < hitOrder.Length; i++)
        {
            EnemyComponent component = GetEnemyComponent(hitOrder[i]);
            if (component != null && component.Hit(weapon))
            {
                return;
            }
        }
        Shell shell = weapon as Shell;
        if (shell != null && !shell.HitEnemy)
        {
            shell.BreakDown(false);
        }
        Damage(weapon);
    }

    /// <summary>
    /// Pushed down the tower by EnemyPushOutDistance. A shot pushing it (the shield turned it
    /// away) is a failed shot for the game (FailEnemy); a bonus push is not. Below the shield
    /// point it falls off the tower: a "Fall" for the quests.
    /// </summary>
    public override void PushOut(Weapon shell)
    {
        if (!State.IsActiveState() || State == EnemyState.PushingOut)
        {
            return;
        }
        EnemySettingsModel settings = PlayerController.Instance.EnemySettings;
        State = EnemyState.PushingOut;
        LeanTween.cancel(gameObject);
        LeanTween.cancel(skeleton.gameObject);
        Jump jump = Jump;
        if (jump != null)
        {
            jump.PushOut(settings.EnemyPushOutTime);
        }
        LeanTween.moveLocalY(gameObject, transform.localPosition.y - settings.EnemyPushOutDistance, settings.EnemyPushOutTime)
                 .setEase(LeanTweenType.easeInOutQuad)
                 .setOnComplete(PushOutEnded);
        if (shell is Shell && !(shell is ThunderboltBonus))
        {
            GameController.FailEnemy(this);
        }
        base.PushOut(shell);
    }

    void PushOutEnded()
    {
        if (IsTransformOverTowerShieldPoint)
        {
            Run();
            return;
        }
        if (OnPushOutFromTower != null)
        {
            OnPushOutFromTower(this);
        }
        if (!GameController.NetScene)
        {
            QuestController.Instance.Notify("Fall", this);
        }
        Push();
    }

    public override void Kill(Weapon weapon = null)
    {
        if (State == EnemyState.Blowing || State == EnemyState.Idle)
        {
            return;
        }
        base.Kill(weapon);
        Ninja.Game game = GameController;
        bool gold = HasEnemyComponent(EnemyComponents.Gold);
        if (!game.NetScene)
        {
            QuestController.Instance.Notify("Kill", this);
            AchievementsController.Instance.DoForAchieve<AchieveCounterData>(
                AchievementsSettingsZombieCounterModel.GetName(AchievementTypes.Kill, EnemyType, gold), d => d.AddValue(1));
            if (deathSounds.Count > 0)
            {
                InstancesManager.AudioManager.PlaySoundInGroup("Sounds", Randomizer.GetRandomElement(deathSounds));
            }
        }
        DropEnemyComponent(EnemyComponents.Gold, false);
        game.AddEnemy(this);
        if (OnKillEvent != null)
        {
            OnKillEvent(this, weapon);
        }
        BlowUp(weapon);
    }

    /// <summary>Flies off the tower to its own side and goes back to the pool.</summary>
    public override void BlowUp(Weapon shell)
    {
        if (State == EnemyState.Blowing)
        {
            return;
        }
        float side = transform.localPosition.x < 0 ? -1f : 1f;
        PushAllComponents();
        base.BlowUp(shell);
        LeanTween.cancel(skeleton.gameObject);
        if (deathEffect != null)
        {
            deathEffect.Play();
        }
        LeanTween.move(gameObject, transform.position + new Vector3(300f * side, 300f, 0f), 0.5f).setOnComplete(Push);
    }

    protected override bool EatHero(NinjaHero hero)
    {
        if (!base.EatHero(hero))
        {
            return false;
        }
        float time = 0.3f;
        LeanTween.cancel(gameObject);
        Jump jump = Jump;
        if (jump != null)
        {
            jump.EatHero(time);
        }
        Vector3 heroPos = hero.transform.position;
        LeanTween.move(gameObject, new Vector3(heroPos.x, heroPos.y, transform.position.z), time);
        if (OnEatHeroEvent != null)
        {
            OnEatHeroEvent(this);
        }
        return true;
    }

    #endregion

    public override void OnPush()
    {
        PushAllComponents();
        IsOverDeathPoint = false;
        started = false;
        OnDropShieldEvent = null;
        OnEatHeroEvent = null;
        OnJumpEvent = null;
        OnJumpEnded = null;
        OnPushOutFromTower = null;
        OnKillEvent = null;
        transform.localScale = Vector3.one;
        skeleton.transform.localScale = Vector3.one;
        base.OnPush();
    }

    void SetColliderEnabled(bool value)
    {
        Collider2D collider = GetComponent<Collider2D>();
        if (collider != null)
        {
            collider.enabled = value;
        }
    }

    /// <summary>
    /// Dresses a skeleton as a gold zombie or back: the gold data asset when one is given (the
    /// normal one is kept to come back to), and the "gold" or "default" skin.
    /// </summary>
    public static void UpdateSkeletonSkin(ISkeletonAnimation target, SkeletonDataAsset goldAsset, bool isGold)
    {
        SkeletonRenderer renderer = target as SkeletonRenderer;
        if (renderer != null)
        {
            SkeletonDataAsset normal;
            if (isGold && goldAsset != null && renderer.skeletonDataAsset != goldAsset)
            {
                normalAssets[renderer] = renderer.skeletonDataAsset;
                renderer.skeletonDataAsset = goldAsset;
                renderer.Initialize(true);
            }
            else if (!isGold && normalAssets.TryGetValue(renderer, out normal))
            {
                normalAssets.Remove(renderer);
                renderer.skeletonDataAsset = normal;
                renderer.Initialize(true);
            }
        }
        target.Skeleton.SetSkin(isGold ? "gold" : "default");
        target.Skeleton.SetToSetupPose();
    }
}
