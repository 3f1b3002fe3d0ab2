/*
 * Short-lived weapon that plays its death effect on creation and destroys itself after the delay.
 * Each enemy it executes is pushed out and gets a lightning effect drawn from this object to that
 * enemy.
 */
using UnityEngine;

public class ThunderPush : Weapon
{
    public float delay;
    public Lightings LightingsPrefab;
    
    protected override void Awake()
    { 
        base.Awake();
        DeathEffect();
        Destroy(gameObject, delay);
    }

    public override void BreakDown(bool fail)
    {
        // nothing happens
    }
        
    public override void Execute(Enemy enemy)
    {
        if (enemy == null)
            return;
        enemy.PushOut(this);
        var lightings = Instantiate(LightingsPrefab.gameObject, 
                                     SceneLayerHelper.GameController(SceneLayer).tower.transform)
                                      .GetComponent<Lightings>();
        lightings.UpdatePositions(transform, enemy.transform);
    }

}
