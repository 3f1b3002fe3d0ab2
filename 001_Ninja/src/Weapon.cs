/*
 * Base for pooled weapons: a collider-driven hit source with damage, an optional death effect and
 * sound, and a breakdown step that disables the collider before a subclass animation runs. Execute
 * hands the weapon to the enemy's Hit, and OnKill counts bonus kills by weapon type in the classic
 * game's score calculator.
 */
using System;
using UnityEngine;

public class Weapon : PoolMonoBehaviourEx
{
    public enum Type
    {
        Usual,
        Fireball,
        Thunderbolt
    }

    [NonSerialized]
    public ulong ID;

    public Type type;
    public string deathSound;
    public float Damage = 1;
    public ParticleSystem deathEffect;

    protected void DeathEffect()
    {
        if (deathEffect != null)
        {
            // The effect moves to the weapon's parent with unit scale and no rotation, so it plays
            // in place, unaffected by the weapon's scale or later movement. Subclasses move it
            // back in OnPush.
            deathEffect.transform.parent = transform.parent;
            deathEffect.transform.localScale = Vector3.one;
            deathEffect.transform.localRotation = Quaternion.identity;
            deathEffect.Play();
            if (deathSound != string.Empty && !SceneLayerHelper.GameController(SceneLayer).NetScene)
            {
                //Нужно проиграть звук смерти
                InstancesManager.AudioManager.PlaySoundInGroup(AudioGroups.Sounds, deathSound);
            }
        }
    }

    public virtual void BreakDown(bool fail)
    {
        // The collider goes off first, so a breaking weapon registers no further hits.
        GetComponent<Collider2D>().enabled = false;
        AnimateBreakDown(fail);
    }

    protected virtual void AnimateBreakDown(bool fail)
    {        
    }
    
    public virtual void Execute(Enemy enemy)
    {
        enemy.Hit(this);
    }
    
    public virtual void OnKill()
    {
        // Any error here, including the exception for an unknown type, is only logged, so score
        // counting never interrupts a kill.
        try
        {
            switch (type)
            {
                case Type.Usual:
                    break;
                case Type.Fireball:
                    {
                        var ctrl = SceneLayerHelper.GameController(gameObject.SceneLayer());
                        if (!ctrl.IsClassicGame)
                        {
                            return;
                        }
                        var scoreCalculator = ctrl.ScoreCalculate as FullNinjaScoresCalculate;
                        // The first bonus kill of a type adds the key with 1; later kills
                        // increment it.
                        if (scoreCalculator.BonusKills.ContainsKey(BonusTypes.FireBall))
                            scoreCalculator.BonusKills[BonusTypes.FireBall]++;
                        else
                            scoreCalculator.BonusKills[BonusTypes.FireBall] = 1;
                        break;
                    }
                case Type.Thunderbolt:
                    {
                        var ctrl = SceneLayerHelper.GameController(gameObject.SceneLayer());
                        if (!ctrl.IsClassicGame)
                        {
                            return;
                        }
                        var scoreCalculator = ctrl.ScoreCalculate as FullNinjaScoresCalculate;
                        if (scoreCalculator.BonusKills.ContainsKey(BonusTypes.Thunderbolt))
                            scoreCalculator.BonusKills[BonusTypes.Thunderbolt]++;
                        else
                            scoreCalculator.BonusKills[BonusTypes.Thunderbolt] = 1;
                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
        }
        catch(Exception ex)
        {
            Debug.Log("Weapon.OnKill " + ex.Message);
        }
    }
}
