/*
 * Passes any enemy that enters its trigger to the thunderbolt bonus's core handling.
 */
using UnityEngine;

public class ThunderCore : MonoBehaviourEx
{
    public ThunderboltBonus bonus;

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        Enemy enemy = other.GetComponent<Enemy>();
        if (enemy == null)
            return;
        bonus.CoreExecute(enemy);
    }
}
