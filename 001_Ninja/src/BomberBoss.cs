/*
 * A boss that only explosions can damage, that gives every regular enemy a bomb, and that hops
 * between lanes at multiples of xPos. Run starts the looping move animation and schedules a single
 * RandomJump after randomJumpTime. A surviving hit cancels tweens and the pending jump, then jumps
 * to the centre or away from the blast, and calls Run again when the hit animation ends. Death,
 * eating the hero and being pushed all cancel the pending jump.
 */
using UnityEngine;

public class BomberBoss : BossEnemy {
    public int xPos;
    public float randomJumpTime;

    public override EnemyTypes EnemyType {
        get { return EnemyTypes.BomberBoss; }
    }

    protected override void InitRegularEnemy(RegularEnemy enemy) {
        base.InitRegularEnemy(enemy);
        // BossEnemy calls this for each regular enemy already listed and for each one reported
        // later, so all of them get a Bomb on top of the shield removal done in the base.
        enemy.AddEnemyComponent(EnemyComponents.Bomb);
    }

    /// <summary>
    /// Hits from any weapon other than an Explosion are ignored. Example: the boss is at x=0 and
    /// the blast is at local x=-30, so Mathf.Sign gives -1 and the boss jumps to +xPos, the side
    /// away from the blast.
    /// </summary>
    public override void Hit(Weapon shell) {
        if (shell is Explosion) {
            Damage(shell, 1);
            if (HP > 0f) {
                LeanTween.cancel(gameObject);
                CancelInvokes();
                if (transform.localPosition.x != 0f) {
                    Jump(0f);
                }else if (shell != null) {
                    if (shell.transform.localPosition.x != 0f) {
                        Jump(xPos * -Mathf.Sign(shell.transform.localPosition.x));
                    }
                }
                skeleton.AnimationState.SetAnimation(0, "hit", false).Complete += AnimationHitComplete;
            }
        }
    }

    private void AnimationHitComplete(Spine.TrackEntry trackEntry) {
        // Unsubscribing first makes the handler run once per hit animation, so the hit-and-run
        // cycle does not stack.
        trackEntry.Complete -= AnimationHitComplete;
        Run();
    }

    /// <summary>
    /// Offers only lanes other than the current one. Example: at x=0 the choices are -1 and 1, and
    /// at x&gt;0 they are -1 and 0.
    /// </summary>
    void RandomJump() {
        var jumps = new System.Collections.Generic.List<int>();
        if (transform.localPosition.x >= 0f) {
            jumps.Add(-1);
        }
        if (transform.localPosition.x != 0f) {
            jumps.Add(0);
        }
        if (transform.localPosition.x <= 0f) {
            jumps.Add(1);
        }
        Jump(xPos * Randomizer.GetRandomElement(jumps));
    }

    void Jump(float x) {
        float time = 0.2f;
        LeanTween.moveLocalX(gameObject, x, time);
    }

    public override void Run() {
        base.Run();
        skeleton.AnimationState.SetAnimation(0, "move", true);
        // Not a repeating invoke: a new jump is scheduled only when Run is called again, for
        // example after a hit animation.
        Invoke("RandomJump", randomJumpTime);
    }

    public override void BlowUp(Weapon shell) {
        base.BlowUp(shell);
        CancelInvokes();
        skeleton.AnimationState.SetAnimation(0, "death", false).Complete += AnimationDeathComplete;
    }

    protected override bool EatHero(NinjaHero hero) {
        if (!base.EatHero(hero)) {
            return false;
        }

        skeleton.AnimationState.SetAnimation(0, "gameover", true);
        CancelInvokes();
        return true;
    }

    private void AnimationDeathComplete(Spine.TrackEntry trackEntry) {
        trackEntry.Complete -= AnimationDeathComplete;
        Push();
    }

    /// <summary>
    /// Cancels only the pending RandomJump; callers cancel LeanTween movement separately.
    /// </summary>
    private void CancelInvokes() {
        CancelInvoke("RandomJump");
    }

    public override void OnPush() {
        base.OnPush();
        CancelInvokes();
    }
}
