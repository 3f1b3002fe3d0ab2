/*
 * Defines a fireball projectile that flies with a looping animation. On breakdown, it spawns a
 * scaled explosion object under the tower. AnimateBreakDown plays the "explode" animation and
 * returns the shell through Push only after that animation completes.
 */
using UnityEngine;
using DG.Tweening;
using Spine;
using Spine.Unity;

public class FireballShell : Shell {

    /// <summary>
    /// Set by the code that fires the shell, and applied as the x/y scale of the spawned explosion.
    /// </summary>
    [System.NonSerialized]
    public float radiusCoeff;

    public GameObject explosion;
    public SkeletonAnimation skeleton;

    public override void Shoot(float speed, float damage, Vector3 target, System.Action<Shell> onPushCallBack = null, bool slowMode = false)
    {
        base.Shoot(speed, damage, target, onPushCallBack, slowMode);
        skeleton.AnimationState.SetAnimation(0, "fly", true);
    }

    public override void BreakDown(bool fail)
    {
        base.BreakDown(fail);

        // The clone spawns at the explosion template's position and is parented to the tower. Its
        // collider radius comes from Randomizer.GetRandValue(120,140) before the radiusCoeff scale
        // is applied.
        GameObject blast = GameObject.Instantiate(explosion, explosion.transform.position, Quaternion.identity);
        blast.transform.parent = SceneLayerHelper.GameController(SceneLayer).tower.transform;
        blast.GetComponent<CircleCollider2D>().radius = Randomizer.GetRandValue(120,140);
        blast.transform.localScale = new Vector3(radiusCoeff, radiusCoeff, 1);
        blast.SetActive(true);
    }

    protected override void AnimateBreakDown(bool fail)
    {
        // Cancels any running flight tween so it cannot move the shell while it explodes.
        LeanTween.cancel(gameObject);
        skeleton.AnimationState.SetAnimation(0, "explode", false);
        // Removing the handler before adding it prevents a double subscription, which would call
        // Push twice.
        skeleton.AnimationState.Complete -= AnimationState_Complete;
        skeleton.AnimationState.Complete += AnimationState_Complete;
        DeathEffect();
    }

    void AnimationState_Complete (TrackEntry entry)
    {
        skeleton.AnimationState.Complete -= AnimationState_Complete;
        Push();
    }

}
