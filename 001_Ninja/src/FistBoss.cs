/*
 * Drives a fist boss that climbs toward the hero in repeating tween legs while alternating between
 * Open and Defence loops whose events raise and lower its left and right hands, with a separate
 * timer cycle fading an eye in and out. Hits count only past the tower's shield point; the side
 * hit, the hand states and the eye decide whether the boss takes damage, is pushed back, or grows
 * angrier, which tints it and speeds it up. Death and eating the hero cancel its tweens before
 * their final animations.
 */
using UnityEngine;
using AdvancedInspector;

[AdvancedInspector]
public class FistBoss : BossEnemy 
{
    public tk2dSprite eye;
    
    public tk2dSprite eyeMount;

    public float eyeOnTime;
    
    public float eyeOffTime;

    public float animationSpeedCoeff;

    /// <summary>
    /// Toggled before each use, so a fresh instance starts on Defence; a pooled instance keeps its
    /// last value.
    /// </summary>
    private bool animationTypeOne = true;

    private bool eyeIsOn;

    /// <summary>
    /// Both hand flags are set only by the skeleton's left_hand and right_hand events, where a name
    /// containing show raises the hand, and are cleared whenever a new Open or Defence loop starts.
    /// </summary>
    private bool eyeHandUp;

    private bool shieldHandUp;

    private float startSpeed;

    /// <summary>
    /// Angry raises it by 0.05 per call up to 1, so twenty angering hits reach full anger; it
    /// drives both the tint and the speed multiplier in Run.
    /// </summary>
    protected float angryCounter;

    [Inspect]
    public float AngryCounter
    {
        get
        {
            return angryCounter;
        }

        set
        {
            angryCounter = value;
            UpdateView(false);
        }
    }
    
    public override EnemyTypes EnemyType
    {
        get
        {
            return EnemyTypes.FistBoss;
        }
    }
    
    public override bool IsTransformOverTowerShieldPoint
    {
        get
        {
            return skeleton.transform.position.y > SceneLayerHelper.GameController(SceneLayer).tower.shieldPoint.position.y;
        }
    }
    
    public override void Init()
    {
        base.Init();
        AngryCounter = 0;
        // Captured so Run scales from the base speed instead of compounding on the last leg's
        // speed.
        startSpeed = Speed;
        eyeIsOn = false;
        eyeMount.SetAlpha(0);
        ChangeAnimation();
        AnimateEye();
        // Subscribed on each Init; OnPush and EatHero remove it so pooled reuse does not stack
        // handlers.
        skeleton.AnimationState.Event += SkeletonEvent;
    }
    
    protected override void UpdateView(bool init)
    {
        base.UpdateView(init);
        skeleton.Skeleton.SetColor(Color.Lerp(startColor, angryColor, AngryCounter));
    }

    [Inspect]
    public void ChangeAnimation()
    {
        animationTypeOne = !animationTypeOne;
        AfterChangeAnimation();
    }

    [Inspect]
    public void SetDamageAnimation()
    {
        skeleton.AnimationState.SetAnimation(0, "Damage", false);
        // This subscribes to the whole AnimationState, so the next completion on any track resumes
        // the loop; the handler then removes itself.
        skeleton.AnimationState.Complete += State_Complete;
    }

    void State_Complete(Spine.TrackEntry entry)
    {
        skeleton.AnimationState.Complete -= State_Complete;
        AfterChangeAnimation();
    }

    private void AfterChangeAnimation()
    {
        skeleton.AnimationState.SetAnimation(0, animationTypeOne ? "Open" : "Defence", true);
        LeanTween.cancel(skeleton.gameObject);
        // Keyed to the skeleton's gameObject, apart from movement tweens on the root, so
        // cancelling one does not stop the other.
        LeanTween.delayedCall(skeleton.gameObject, 4 + Randomizer.GetRandValue(0, 1), ChangeAnimation);
        eyeHandUp = false;
        shieldHandUp = false;
    }

    private void SkeletonEvent(Spine.TrackEntry entry, Spine.Event e)
    {
        if (e.Data.Name.StartsWith("left_hand"))
        {
            eyeHandUp = e.Data.Name.Contains("show");
        }
        else if (e.Data.Name.StartsWith("right_hand"))
        {
            shieldHandUp = e.Data.Name.Contains("show");
        }
    }

    public override void Hit(Weapon shell)
    {   
        if (!IsTransformOverTowerShieldPoint)
        {
            if (shell != null)
            {
                shell.BreakDown(false);
            }

            return;
        }

        // Explosions and bot play skip the side rules and always deal damage.
        if (shell is Explosion || SceneLayerHelper.GameController(SceneLayer).BotPlaying)
        {
            HitImpl(shell);
            return;
        }

        // Mathf.Sign returns 1 for zero, so a shell at x = 0 counts as a right hit.
        float hitSign = Mathf.Sign(shell.transform.localPosition.x);
            
        bool isLeft = hitSign < 0;
        bool angryCondition = isLeft && eyeHandUp || !isLeft && !shieldHandUp;

        // Left hit with the eye hand up or the eye off, or right hit with the shield hand down,
        // angers it; left hit with the eye on and the eye hand down damages it; right hit with the
        // shield hand up pushes it back and switches the loop.
        if (angryCondition || (isLeft && !eyeIsOn))
        {
            Angry();
            if (shell != null)
            {
                shell.BreakDown(true);
            }
        }
        else if (isLeft)
        {
            HitImpl(shell);
        }
        else
        {
            PushOut();
            ChangeAnimation();
            if (shell != null)
            {
                shell.BreakDown(true);
            }
        }
    }

    private void HitImpl(Weapon shell)
    {
        // Hiding the eye clears eyeIsOn, so further left hits anger the boss until the eye cycle
        // shows the eye again.
        HideEye();
        PushOut();
        Damage(shell, 1);
        if (HP > 0)
        {
            SetDamageAnimation();
        }
        if (shell != null)
        {
            shell.BreakDown(false);
        }
    }

    private void Angry()
    {
        AngryCounter = Mathf.MoveTowards(AngryCounter, 1, 0.05f);
        Run();
    }

    public override void Run()
    {
        // Example: AngryCounter 0.5 gives speedCoeff 10.5; with animationSpeedCoeff 19 the time
        // scale is 1 + 9.5 / 19 = 1.5.
        float speedCoeff = Mathf.Lerp(1, 20, AngryCounter);
        float runDistance = 100f;

        if (!IsTransformOverTowerShieldPoint)
        {
            // Below the shield point it runs at twenty times base speed for a leg sized from the
            // gap to the shield point plus one.
            speedCoeff = 20;
            runDistance = SceneLayerHelper.GameController(SceneLayer).tower.shieldPoint.position.y 
                - skeleton.transform.position.y + 1;
        }

        skeleton.timeScale = 1f + (speedCoeff - 1) / animationSpeedCoeff;
        Speed = startSpeed * speedCoeff;
        LeanTween.cancel(gameObject);
        skeleton.paused = false;
        State = EnemyState.Running;
        // Time is distance over the new Speed; RunTween calls Run on completion, so running
        // repeats leg after leg until cancelled.
        float time = runDistance / Speed;
        RunTween(runDistance, time);
    }

    private void RunTween(float dy, float time)
    {
        LeanTween.moveLocalY(gameObject, transform.localPosition.y + dy, time).
            setOnComplete(Run);
    }

    private void PushOut()
    {
        State = EnemyState.PushingOut;
        float pushOutTime = PlayerController.Instance.EnemySettings.EnemyPushOutTime;

        LeanTween.cancel(gameObject);
        LeanTween.moveLocalY(gameObject, transform.localPosition.y - PlayerController.Instance.EnemySettings.EnemyPushOutDistance, pushOutTime).
            setEase(LeanTweenType.easeInOutQuad).setOnComplete(Run);
    }

    public override void PushOut(Weapon shell)
    {
        PushOut();
        base.PushOut(shell);
    }

    public override void BlowUp(Weapon shell)
    {
        base.BlowUp(shell);

        LeanTween.cancel(gameObject);
        // Also stops the pending Open/Defence toggle so it cannot replace the death animation.
        LeanTween.cancel(skeleton.gameObject);

        skeleton.timeScale = 1f;
        skeleton.AnimationState.SetAnimation(0, "Death", false).Complete += AnimationDeathComplete;
    }

    private void AnimationDeathComplete(Spine.TrackEntry trackEntry)
    {
        trackEntry.Complete -= AnimationDeathComplete;
        Push();
    }

    private void AnimateEye()
    {
        // Clears any pending fade or HideEye call so only one eye cycle runs at a time.
        LeanTween.cancel(eye.gameObject);
        eye.TweenSpriteAlpha(1, 0.05f).
            setDelay(eyeOffTime).
            setOnComplete(() =>
                    {
                        eyeMount.TweenSpriteAlpha(0.5f, 0.25f).setLoopPingPong();
                        eyeIsOn = true;
                        LeanTween.delayedCall(eye.gameObject, eyeOnTime, HideEye);
                    }
            );
    }

    private void HideEye()
    {
        eye.TweenSpriteAlpha(0, 0.05f).
            setOnComplete(() =>
                    {
                LeanTween.cancel(eyeMount.gameObject);   
                eyeMount.SetAlpha(0);
                eyeIsOn = false;
                AnimateEye();
                    }
            );    
    } 

    protected override bool EatHero(NinjaHero hero)
    {
        if (!base.EatHero(hero))
        {
            return false;
        }
        
        LeanTween.cancel(gameObject);
        LeanTween.cancel(skeleton.gameObject);
        skeleton.AnimationState.Event -= SkeletonEvent;
        skeleton.AnimationState.Complete -= State_Complete;
        LeanTween.cancel(eyeMount.gameObject);
        eyeMount.SetAlpha(0);
        LeanTween.cancel(eye.gameObject);
        eye.SetAlpha(1);
        skeleton.timeScale = 1;
        skeleton.AnimationState.SetAnimation(0, "game_over", true);

        return true;
    }

    public override void OnPush()
    {
        base.OnPush();
        // Cancels the eye, mount and animation-toggle tweens and removes the skeleton handlers so
        // a pooled boss carries no callbacks into its next Init.
        LeanTween.cancel(skeleton.gameObject);
        LeanTween.cancel(eye.gameObject);
        LeanTween.cancel(eyeMount.gameObject);
        skeleton.state.Event -= SkeletonEvent;
        skeleton.state.Complete -= State_Complete;
    }
}
