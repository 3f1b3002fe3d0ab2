/*
 * Base class for pooled enemies that climb the tower with a Spine skeleton. The lifecycle is Init
 * (reset HP, state and collider, pause the skeleton), then StartRun or Run (an endless upward
 * tween), then BlowUp, EatHero or Kill, and finally OnPush when the pool takes the object back.
 * The State setter calls UpdateView for every state except Idle, which marks the pooled state.
 * OnPush restores the animation captured in Start and drops every event subscriber, so
 * subscriptions last only one pooled lifetime.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Spine.Unity;

public abstract class Enemy : PoolMonoBehaviourEx
{
    public int maxHP;
    public float runTimeScale = 1;
	public Color startColor = Color.white;
	public Color angryColor = Color.red;
    public List<string> deathSounds = new List<string>();
    protected float hp;
    public BossProgressBar progressBar;
    [System.NonSerialized]
    public ulong ID;
    public SkeletonAnimation skeleton;
    public ParticleSystem deathEffect;
    protected string initialAnimation = string.Empty;
    protected bool initialAnimationLoop = true;
	protected float speed;
    protected EnemyState state;
    
    public event System.Action<Enemy> OnPushCallBack;
    public event System.Action<Enemy, Weapon> OnPushOutEvent;
    
    public float HP
    {
        get
        {
            return hp;
        }
    }
    
    public float Speed
    {
        get
        {
            return speed;
        }
        set
        {
            speed = value;
        }
    }
    
    public EnemyState State
    {
        get
        {
            return state;
        }
        set
        {
            state = value;
            // Init writes the field directly and calls UpdateView(true) itself, so this setter
            // path is only used for later state changes.
            if (state != EnemyState.Idle)//idle = pool state
            {
                UpdateView(false);
            }
        }
    }
    
    public bool IsTransformOverTowerMiddlePoint
    {
        get
        {
            // Compares world-space y with the tower point of this enemy's scene layer.
            return transform.position.y > SceneLayerHelper.GameController(SceneLayer).tower.middlePoint.position.y;
        }
    }

    public virtual bool IsTransformOverTowerShieldPoint
    {
        get
        {
            return transform.position.y > SceneLayerHelper.GameController(SceneLayer).tower.shieldPoint.position.y;
        }
    }
    
    public abstract EnemyTypes EnemyType
    {
        get;
    }

    protected abstract float CalculateStartSpeed();
    
    protected virtual void Start()
    {
        // Records the skeleton's authored animation so that OnPush can restore it when the enemy
        // is recycled.
        initialAnimation = skeleton.AnimationName;
        initialAnimationLoop = skeleton.loop;
        skeleton.Skeleton.SetToSetupPose();
        skeleton.state.SetAnimation(0, initialAnimation, initialAnimationLoop);
        // Update(0f) is run with the skeleton unpaused so that the setup pose is applied, and the
        // original pause flag is restored afterwards.
        bool pauseCache = skeleton.paused;
        skeleton.paused = false;
        skeleton.Update(0f);//reset spine anim
        skeleton.paused = pauseCache;
    }
    
    public virtual void Init()
    {
        hp = maxHP;
        if (progressBar != null)
        {
            progressBar.SetHP(hp, maxHP);
        }
        state = EnemyState.PreRunning;
        UpdateView(true);
        skeleton.timeScale = runTimeScale;
        // The skeleton stays paused until Run unpauses it.
        skeleton.paused = true;
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
        {
            ps.Clear();
        }
        if (GetComponent<Collider2D>() != null) GetComponent<Collider2D>().enabled = true;
        // Uses the property setter; each subclass decides its own start speed.
        Speed = CalculateStartSpeed();
    }
    
    public virtual void StartRun()
    {
        GetComponent<Rigidbody2D>().WakeUp();
        // An enemy that is already mid-jump is not restarted, so the jump tween can finish.
        if (State != EnemyState.Jumping)
        {
            Run();
        }
    }
    
    public virtual void Run()
    {
        LeanTween.cancel(gameObject);
        skeleton.paused = false;
        State = EnemyState.Running;
        // Climbs in 100-unit legs; with Speed 50 each leg lasts 100 / 50 = 2 seconds.
        float dy = 100;
        float time = dy / Speed;
        RunTween(dy, time);
    }
    
    public virtual void Freeze()
    {
        skeleton.paused = true;     
    }
    
    public virtual void UnFreeze()
    {
        skeleton.paused = false;            
    }
    
    public virtual void BlowUp(Weapon shell)
    {
        if (State == EnemyState.Blowing)
        {
            return;
        }
        LeanTween.cancel(gameObject);
        // Reparents to the scene layer so the enemy no longer moves with the tower.
        transform.parent = SceneLayer.transform;
        State = EnemyState.Blowing;
        if (GetComponent<Collider2D>() != null) GetComponent<Collider2D>().enabled = false;
    }
    
	private void RunTween(float dy, float time)
	{
		// Each leg starts the next one when it completes, so the climb goes on until
		// LeanTween.cancel is called on this gameObject.
		LeanTween.moveLocalY(gameObject, transform.localPosition.y + dy, time).setOnComplete(() => 
		{
			RunTween(dy, time);
		});
	}
    
    public void Stop()
    {
        if (GetComponent<Collider2D>() != null) GetComponent<Collider2D>().enabled = false;
        if (EnemyStateHelper.IsActiveState(State))
        {
            LeanTween.cancel(gameObject);
        }
        skeleton.paused = true;
    }
    
    protected virtual void UpdateView(bool init)
    {
    }
    
    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        // PreRunning counts as active, so a PreRunning enemy reaches the hero and weapon checks
        // before the GroundUp check below.
        if (EnemyStateHelper.IsActiveState(State))
        {
            if (other.tag == "Hero")
            { 
                NinjaHero hero = other.GetComponent<NinjaHero>();
                EatHero(hero);
            }
            else
            {
                Weapon shell = other.GetComponent<Weapon>();
                if (shell != null)
                {
                    shell.Execute(this);
                }
            }
        }
        if (State == EnemyState.PreRunning && other.tag == "GroundUp")
        {
            State = EnemyState.Running;
        }
    }

    public virtual void Hit(Weapon weapon)
    {
    }

    public virtual void Damage(Weapon weapon, float defaultDamage = 1)
    {
        // A null weapon uses defaultDamage, which is 1 unless the caller passes another value.
        float weaponDamage = weapon == null ? defaultDamage : weapon.Damage;
        hp = HP - weaponDamage;
        // The bar is only updated when this single hit is below maxHP: with maxHP 10, a hit of 12
        // skips the bar and goes straight to Kill.
        if (weaponDamage < maxHP && progressBar != null)
        {
            progressBar.SetHP(HP, maxHP);
        }
        if (HP <= 0)
        {
            Kill(weapon);
        }
    }
    
    public virtual void Kill(Weapon weapon = null)
    {
        // The base only notifies the weapon; subclasses add the death behaviour.
        if (weapon != null)
        {
            weapon.OnKill();
        }
    }
    
    public virtual void PushOut(Weapon shell)
    {
        RaiseOnPushOutEvent(this, shell);
    }
    
    public void EatHero()
    {
        EatHero(SceneLayerHelper.GameController(SceneLayer).hero);
    }
    
    protected virtual bool EatHero(NinjaHero hero)
    {
        // If the hero refuses the arrival, the enemy stays in PreEating and the method returns
        // false.
        State = EnemyState.PreEating;
        bool arrived = hero.EnemyArrived();
        if (!arrived)
        {
            return false;
        }
        State = EnemyState.Eating;
        // The body sleeps and the collider is turned off, so an eating enemy no longer triggers
        // collisions.
        GetComponent<Rigidbody2D>().Sleep();
        if (GetComponent<Collider2D>() != null) GetComponent<Collider2D>().enabled = false;
        return true;
    }

    public override void OnPush()
    {
        LeanTween.cancel(skeleton.gameObject);
        LeanTween.cancel(gameObject);
        // initialAnimation is empty when Start never ran, and then there is no animation to
        // restore.
        if (initialAnimation != string.Empty)
        {
            skeleton.Skeleton.SetToSetupPose();
            skeleton.state.SetAnimation(0, initialAnimation, initialAnimationLoop);
            skeleton.Update(0f);//reset spine anim
        }
        skeleton.timeScale = runTimeScale;
        // Setting Idle does not call UpdateView, because Idle is the pooled state.
        State = EnemyState.Idle;
        if (OnPushCallBack != null)
        {
            // The callback fires once and is then cleared, which lets the generator subscribe
            // again on each spawn without getting duplicates.
            OnPushCallBack(this);
            OnPushCallBack = null;
        }
        OnPushOutEvent = null;
        base.OnPush();
    }

    protected void RaiseOnPushOutEvent(Enemy enemy, Weapon shell)
    {
        if (OnPushOutEvent != null)
        {
            OnPushOutEvent(enemy, shell);
        }
    }
}
