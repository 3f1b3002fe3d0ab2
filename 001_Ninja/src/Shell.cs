/*
 * Projectile that flies from its current position to a target with LeanTween, ignoring time scale,
 * and reports back through a callback when it returns to the pool. Shoot sets damage, color,
 * sound, achievement and quest counters, starts the movement and spin, and subscribes to new-wave
 * and pause events; OnPush removes those subscriptions and calls the callback. A flight that
 * reaches its target counts as a missed shot. BreakDown marks the shell as spent, so Execute
 * ignores later enemies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Shell : Weapon
{
    public GameObject sprite;
    private Action<Shell> OnPushCallBack;
    public bool HitEnemy;
    /// <summary>
    /// Seconds for the sideways move; in slow mode it is multiplied by the coefficient below, 0.2 ×
    /// 1.333 ≈ 0.27 s.
    /// </summary>
    protected readonly static float startFlyTime = 0.2f;
    protected readonly static float startFlyTimeSlowModeMultiCoeff = 1.333f;
    
    public float rotateTime = 0.1f;
    public float rotateAngle = 360f;
    public bool rotateDuringShoot = true;
    /// <summary>
    /// The color is only randomised when more than one entry is listed.
    /// </summary>
    public List<Color> colors = new List<Color>() { Color.white };
    public List<string> shootSounds = new List<string>();

    public virtual void Shoot(float speed, float damage, Vector3 target, Action<Shell> onPushCallBack, bool slowMode = false)
    {        
        Damage = damage;
        HitEnemy = false;
        if (colors != null && colors.Count > 1 && sprite.Sprite() != null)
        {
            sprite.Sprite().color = Randomizer.GetRandomElement(colors);
        }

        if (shootSounds != null && shootSounds.Count > 0 && !SceneLayerHelper.GameController(SceneLayer).NetScene)
        {            
            InstancesManager.AudioManager.PlaySoundInGroup(AudioGroups.Sounds, Randomizer.GetRandomElement(shootSounds));
        }

        AchievementsController.Instance.DoForAchieve<AchieveCounterData>(AchievementTypes.Shoot, d => d.AddValue(1));
        QuestController.Instance.Notify(ConstantQuestValues.Shoot);

        OnPushCallBack = onPushCallBack;
        GetComponent<Collider2D>().enabled = true;

        // Only the depth comes from the target; x and y are reached by the tweens below.
        gameObject.transform.position = gameObject.transform.position.Z(target.z);

        float startY = transform.position.y;
        if (slowMode)
        {
            LeanTween.moveX(gameObject, target.x, startFlyTime * startFlyTimeSlowModeMultiCoeff).setEase(LeanTweenType.easeOutCubic).setIgnoreTimeScale(true);
            // In slow mode the shell first drops by its horizontal distance to the target while
            // sliding over, e.g. 120 units for a target 120 to the side. Only then does it fall to
            // the target at the given speed.
            LeanTween.moveY(gameObject, startY - Mathf.Abs(target.x - transform.position.x), startFlyTime * startFlyTimeSlowModeMultiCoeff).setEase(LeanTweenType.easeInCubic).setOnComplete(() =>
            {
                // Time is distance over speed, so speed must not be 0. A target above the height
                // after the drop gives a negative time.
                LeanTween.moveY(gameObject, target.y, (transform.position.y - target.y)/speed).setOnComplete(OnShootComplete).setIgnoreTimeScale(true);
            }).setIgnoreTimeScale(true);
        }
        else
        {   
            LeanTween.moveX(gameObject, target.x, startFlyTime).setEase(LeanTweenType.easeOutCubic).setIgnoreTimeScale(true);
            // The sideways move is eased and fixed in time, but the vertical move lasts distance
            // over speed. For example, 600 units at 1200 per second takes 0.5 s, so with those
            // numbers the shell reaches its column well before it lands.
            LeanTween.moveY(gameObject, target.y, (startY - target.y) / speed).setOnComplete(OnShootComplete).setIgnoreTimeScale(true);
        }

        // Resets spin left over from an earlier use before a new spin loop starts.
        sprite.transform.localRotation = Quaternion.identity;
        if (rotateDuringShoot && rotateTime > 0)
        {
            LeanTween.rotateAroundLocal(sprite.gameObject, Vector3.forward, rotateAngle, rotateTime).setLoopClamp().setIgnoreTimeScale(true);
        }

        var effects = GetComponentsInChildren<ParticleSystem>();
        // Clears particles left over from this pooled object's previous flight.
        for (int i = 0; i < effects.Length; i++)
            effects[i].Clear();

        SceneLayerHelper.GameController(SceneLayer).OnNewWave += OnNewWave;
        GameTimeManager.OnGamePaused += OnGamePaused;
        GameTimeManager.OnGameUnpaused += OnGameUnpaused;
    }

    public override void Execute(Enemy enemy)
    {
        if (HitEnemy)
        {
            return;
        }
        base.Execute(enemy);
    }

    private Enemy FindHighestEnemy(List<Enemy> possibleEnemies)
    {
        var highestEnemyY = float.MinValue;
        Enemy highestEnemy = null;

        for (var i = 0; i < possibleEnemies.Count; i++)
        {
            if (possibleEnemies[i].transform.position.y > highestEnemyY)
            {
                highestEnemyY = possibleEnemies[i].transform.position.y;
                highestEnemy = possibleEnemies[i];
            }
        }

        return highestEnemy;
    }

    private Enemy FindMostDangerousEnemy(List<Enemy> possibleEnemies)
    {
        int[] weights = new int[possibleEnemies.Count];
        for (int i = 0; i < possibleEnemies.Count; ++i)
        {
            weights[i] = 0;
            RegularEnemy regular = possibleEnemies[i] as RegularEnemy;
            if (regular != null && regular.HasEnemyComponent(EnemyComponents.Bomb))
                ++weights[i];
            if (possibleEnemies[i] is BossEnemy)
                --weights[i];
        }

        int maxWeight = -1, maxWeightIndex = 0;
        for (int i = 0; i < weights.Length; ++i)
        {
            if (weights[i] > maxWeight)
            {
                maxWeight = weights[i];
                maxWeightIndex = i;
            }
        }
        
        return possibleEnemies[maxWeightIndex];
    }

    private void OnGamePaused()
    {
        LeanTween.pause(gameObject);
        LeanTween.pause(sprite.gameObject);
    }

    private void OnGameUnpaused()
    {
        LeanTween.resume(gameObject);
        LeanTween.resume(sprite.gameObject);
    }

    private void OnNewWave()
    {
        // A new wave discards any shell still in flight as a failed break.
        BreakDown(true);
    }

    protected virtual void OnShootComplete()
    {
        // Reaching the target means no enemy was hit, so the miss counters go up before the shell
        // returns to the pool.
        AchievementsController.Instance.DoForAchieve<AchieveCounterData>(AchievementTypes.ShootFail, d => d.AddValue(1));
        QuestController.Instance.Notify(ConstantQuestValues.FailShoot);

        Push();
    }

    public override void BreakDown(bool fail)
    {
        base.BreakDown(fail);
        HitEnemy = true;
        // SceneLayer can be null here, and then the unsubscribe is skipped.
        if (SceneLayer != null)
            SceneLayerHelper.GameController(SceneLayer).OnNewWave -= OnNewWave;
    }

    protected override void AnimateBreakDown(bool fail)
    {
        base.AnimateBreakDown(fail);
        LeanTween.cancel(gameObject);
        LTDescr tween;
        if (fail)
        {
            // On a failed break the shell flies 400 up and 400 outward on the side it sits,
            // growing to double size. For example, from local x −50 it ends 400 further left and
            // 400 higher.
            var dir = new Vector3(400 * Mathf.Sign(transform.localPosition.x), 400);
            tween = LeanTween.moveLocal(gameObject, transform.localPosition + dir, 0.7f).setIgnoreTimeScale(true);
            LeanTween.scale(gameObject, Vector3.one * 2f, 0.35f).setIgnoreTimeScale(true);
            if (rotateTime > 0)
            {
                LeanTween.cancel(sprite.gameObject);
                LeanTween.rotateAroundLocal(sprite.gameObject, Vector3.forward, rotateAngle, rotateTime).setLoopClamp().setIgnoreTimeScale(true);
            }
        }
        else
        {
            tween = LeanTween.scale(gameObject, Vector3.zero, 0.25f).setIgnoreTimeScale(true);
            DeathEffect();
        }
        tween.setOnComplete(() =>
            {
                if (gameObject.activeSelf)
                {
                    Push();
                }
            });
    }

    public void Hide()
    {
        GetComponent<Collider2D>().enabled = false;
        LeanTween.cancel(gameObject);
        // Hide fades and shrinks the shell over 0.25 s and turns off its collider, but it does not
        // return the shell to the pool.
        LeanTween.scale(gameObject, Vector3.one * 0.5f, 0.25f).setIgnoreTimeScale(true);
        Tweeners.TweenSpriteAlpha(sprite, 0, 0.25f);
    }

    public override void OnPush()
    {
        LeanTween.cancel(gameObject);

        // Each shoot sound is preloaded here, ahead of the shell's next use.
        for (int i = 0; i < shootSounds.Count; ++i)
            InstancesManager.AudioManager.GetSound(AudioGroups.Sounds, shootSounds[i]).Preload();

        if (deathEffect != null)
        {
            // The death effect is moved back under the shell, since DeathEffect reparents it to
            // the shell's parent when it plays.
            deathEffect.transform.parent = transform;
        }
        LeanTween.cancel(sprite);
        transform.localScale = Vector3.one;
        if (SceneLayer != null)
            SceneLayerHelper.GameController(SceneLayer).OnNewWave -= OnNewWave;
        GameTimeManager.OnGamePaused -= OnGamePaused;
        GameTimeManager.OnGameUnpaused -= OnGameUnpaused;
        // The callback is cleared after use, so a second push does not call it again.
        if (OnPushCallBack != null)
        {
            OnPushCallBack(this);
            OnPushCallBack = null;
        }
        base.OnPush();
    }

    public override void Destroy()
    {
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }
}
