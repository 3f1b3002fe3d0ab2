/*
 * Pooled blast that turns on its collider, plays the death effect, then returns itself to the pool
 * after the delay.
 */
using UnityEngine;

public class Explosion : Weapon
{
    public float delay;

    public void MakeExplosion()
    {
        GetComponent<Collider2D>().enabled = true;
        DeathEffect();
        LeanTween.delayedCall(delay, Push);
    }

    public override void OnPush()
    {
        GetComponent<Collider2D>().enabled = false;
        LeanTween.cancel(gameObject);
        if (deathEffect != null)
        {
            deathEffect.transform.parent = transform;
        }
        base.OnPush();
    }
}
