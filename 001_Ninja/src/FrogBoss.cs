/*
 * Runs a frog boss that advances in hops: it moves up by dy while hidden, pops out on the left or
 * right, and shoots its tongue a random number of times before hiding and hopping again. Each
 * tongue shot spawns a regular enemy on the tongue, releases it onto the tower when the shot ends,
 * and waits before retracting. It takes damage only while no minion rides the tongue; a push-out
 * hides it, calls Push on any held minion and moves the boss back before showing again.
 */
using UnityEngine;
using Ninja;
using Spine.Unity;
using Spine;
using AdvancedInspector;

[AdvancedInspector]
public class FrogBoss : BossEnemy 
{
    public Spine.Unity.SkeletonAnimation tongueSkeleton;

    public bool hidingTong = true;
    
    public GameObject tongue;

    public float xPos;

    public float yPos;

    public float dy;
    
    public int minEnemiesCount;
    
    public int maxEnemiesCount;

    public float tongueDelay;

    public float doubleDelayProb;

    /// <summary>
    /// Remaining tongue shots in the current appearance, drawn in Show.
    /// </summary>
    private int enemiesCount;

    /// <summary>
    /// The minion riding the tongue between spawn and release, otherwise null.
    /// </summary>
    private RegularEnemy enemy;
    
    public override EnemyTypes EnemyType
    {
        get
        {
            return EnemyTypes.FrogBoss;
        }
    }

    public override void Hit(Weapon shell)
    {
        if (enemy == null)
        {
            // Damage plays on track 1 at one-third weight, blending over whatever track 0 is
            // playing.
            skeleton.AnimationState.SetAnimation(1, "damage_body", false).Alpha = 0.33f;
            tongueSkeleton.AnimationState.SetAnimation(1, "damage_tong", false).Alpha = 0.33f;
            Damage(shell, 1);
        }
        if (shell != null)
        {
            shell.BreakDown(false);
        }
    }

    public override void PushOut(Weapon shell)
    {
        if (State == EnemyState.PushingOut)
        {
            return;
        }

        State = EnemyState.PushingOut;
        // A shown boss drops its tongue's pending calls (the minion, HideTongue); a hidden one keeps
        // its move.
        if (skeleton.gameObject.activeSelf)
        {
            LeanTween.cancel(gameObject);
        }

        // Empty animations with zero mix clear the damage overlays at once.
        skeleton.AnimationState.SetEmptyAnimation(1, 0);
        tongueSkeleton.AnimationState.SetEmptyAnimation(1, 0);
        tongueSkeleton.gameObject.SetActive(false);
        skeleton.AnimationState.SetAnimation(0, "hide", false).Complete += PushOutAfterHide;

        if (enemy != null)
        {
            // A minion still on the tongue is pushed instead of released.
            enemy.Push();
            enemy = null;
        }

        RaiseOnPushOutEvent(this, shell);
   }

    private void PushOutAfterHide(Spine.TrackEntry trackEntry)
    {
        trackEntry.Complete -= PushOutAfterHide;
        // The reset matches Run, but the move goes toward newY instead of up by dy.
        State = EnemyState.Running;
        skeleton.paused = false;
        skeleton.transform.localPosition = Vector3.zero;
        skeleton.gameObject.SetActive(false);
        tongueSkeleton.gameObject.SetActive(false);

        // Example: y 10, yPos 2, Index 1, dy 3 give min(11.8, 7) = 7, so it normally steps back by
        // dy; the tween time stays dy / Speed whatever the distance.
        float newY = Mathf.Min(transform.localPosition.y + yPos * (1 - 0.1f * Index), transform.localPosition.y - dy);

        LeanTween.moveLocalY(gameObject, newY, dy / Speed).setOnComplete(Show);
    }

    public override void BlowUp(Weapon shell)
    {
        // Ignores repeat calls while already dying or in the None state.
        if (State == EnemyState.Blowing || State == EnemyState.None)
        {
            return;
        }

        base.BlowUp(shell);
        tongueSkeleton.gameObject.SetActive(false);
        skeleton.AnimationState.SetAnimation(0, "death", false).Complete += AnimationDeathComplete;
        skeleton.AnimationState.SetEmptyAnimation(1, 0);
    }

    private void AnimationDeathComplete(Spine.TrackEntry trackEntry)
    {
        trackEntry.Complete -= AnimationDeathComplete;
        Push();
    }

    public override void StartRun()
    {
        // Offsets the start by yPos reduced by 10% per Index, e.g. yPos 2 with Index 1 adds 1.8.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + yPos * (1 - 0.1f * Index), transform.localPosition.z);
        base.StartRun();
    }

    public override void Run()
    {
        State = EnemyState.Running;
        skeleton.paused = false;
        skeleton.transform.localPosition = Vector3.zero;
        skeleton.gameObject.SetActive(false);
        tongueSkeleton.gameObject.SetActive(false);
        // Rises by dy at Speed while both skeletons are hidden, then shows.
        LeanTween.moveLocalY(gameObject, transform.localPosition.y + dy, dy / Speed).setOnComplete(Show);
    }

    private void Show()
    {
        enemiesCount = Randomizer.GetRandValue(minEnemiesCount, maxEnemiesCount + 1);
        SetRotation();

        skeleton.gameObject.SetActive(true);
        skeleton.AnimationState.SetAnimation(0, "show", false).Complete += AnimationShowComplete;
    }

    private void AnimationShowComplete(Spine.TrackEntry trackEntry)
    {
        trackEntry.Complete -= AnimationShowComplete;
        ShowTongue();
    }

    private void ShowTongue()
    {
        // The minion appears 0.2 seconds into the shot; the call is keyed to gameObject, so a
        // PushOut during the shot cancels it.
        LeanTween.delayedCall(gameObject, 0.2f, () =>
            {
                enemy = GenerateEnemy();
                hidingTong = false;
            }
        );

        skeleton.AnimationState.SetAnimation(0, "tong_shoot_body", false).Complete += AnimationTongueComplete;
        tongueSkeleton.gameObject.SetActive(true);
        tongueSkeleton.AnimationState.SetAnimation(0, "tong_shoot", false);
        // Update(0) applies the tongue's first frame now instead of on the next update.
        tongueSkeleton.Update(0);
    }

    private void AnimationTongueComplete(Spine.TrackEntry trackEntry)
    {
        trackEntry.Complete -= AnimationTongueComplete;

        if (enemy != null)
        {
            // The released minion moves from the tongue to the tower and starts running on its
            // own.
            enemy.transform.parent = SceneLayerHelper.GameController(SceneLayer).tower.transform;
            enemy.transform.localScale = Vector3.one;
            enemy.StartRun();
            enemy = null;
        }

        skeleton.AnimationState.SetAnimation(0, "passive_body", true);
        tongueSkeleton.AnimationState.SetAnimation(0, "passive_tong", true);

        float delay = tongueDelay;

        if (Randomizer.GetRandValue(0.0f, 1.0f) < doubleDelayProb)
        {
            delay *= 2;
        }

        LeanTween.delayedCall(gameObject, delay, HideTongue);
    }

    private void HideTongue()
    {
        hidingTong = true;

        skeleton.AnimationState.SetAnimation(0, "tong_hide_body", false);
        tongueSkeleton.AnimationState.SetAnimation(0, "tong_hide", false).Complete += AnimationTongHideComplete;
    }

    private void AnimationTongHideComplete(Spine.TrackEntry trackEntry)
    {
        trackEntry.Complete -= AnimationTongHideComplete;
        // One shot is counted per full retract, so enemiesCount 3 gives three shots before Hide.
        enemiesCount --;

        if (enemiesCount <= 0)
        {
            Hide();
        }
        else
        {
            ShowTongue();
        }
    }

    private RegularEnemy GenerateEnemy()
    {
        // A body on the right sends its minion left, and a body on the left or centre sends it
        // right.
        Direction minionDirection = skeleton.transform.localPosition.x > 0 ? Direction.Left : Direction.Right;
        RegularEnemy enemy = SceneLayerHelper.GameController(SceneLayer).enemyGenerator.GenerateEnemy(minionDirection, 0, EnemyTypes.None, null);

        if (enemy != null)
        {
            enemy.transform.parent = tongue.transform;
            enemy.transform.localPosition = Vector3.zero;
            enemy.transform.localScale = Vector3.one;
            enemy.DropEnemyComponent(EnemyComponents.Shield, true);
        }

        return enemy;
    }

    private void Hide()
    {
        tongueSkeleton.gameObject.SetActive(false);
        skeleton.AnimationState.SetAnimation(0, "hide", false).Complete += AnimationHideComplete;
    }

    private void AnimationHideComplete(Spine.TrackEntry trackEntry)
    {
        trackEntry.Complete -= AnimationHideComplete;
        // Hiding completes the cycle: Run raises the boss again.
        Run();
    }

    protected override bool EatHero(NinjaHero hero)
    {
        if (!base.EatHero(hero))
        {
            return false;
        }

        skeleton.AnimationState.SetAnimation(0, "tong_hide_body", true);
        tongueSkeleton.AnimationState.SetAnimation(0, "tong_hide", true);

        return true;
    }

    private void SetRotation()
    {
        // With a single boss the side is random; otherwise the existing Index decides it.
        if (SceneLayerHelper.GameController(SceneLayer).enemyGenerator.BossCount == 1)
        {
            Index = Randomizer.GetRandValue(0, 2);
        }

        // Index 0 places the body at -xPos, flipped; Index 1 at +xPos, unflipped.
        skeleton.transform.localPosition = Vector3.right * ((Index * 2) - 1) * xPos;
        skeleton.Skeleton.FlipX = Index == 0;
    }

    public override void OnPush()
    {
        base.OnPush();
        LeanTween.cancel(skeleton.gameObject);
    }
}
