/*
 * Computes when a timed effect should end from the enemy's distance to the hero at its current
 * speed.
 */
using UnityEngine;
using Ninja;

public class EnemyTimerComponent : EnemyComponent 
{
    public float activeDelay;

    protected float GetTimeToCancel()
    {
        float shieldPointY = SceneLayerHelper.GameController(SceneLayer).tower.shieldPoint.position.y;
        float enemyCenterY = enemy.transform.position.y;

        float towerY = Mathf.Max (shieldPointY, enemyCenterY);
        float heroY = SceneLayerHelper.GameController(SceneLayer).hero.transform.position.y;
        float towerTime = (heroY - towerY) / enemy.Speed;

        float shieldTime = 0;
        
        if (shieldPointY > enemyCenterY)
        {
            shieldTime = (shieldPointY - enemyCenterY) / enemy.Speed;
        }

        // Example: shield point 2, enemy 0, hero 10, speed 2, activeDelay 0.5 give towerTime 4 and
        // shieldTime 1, so 4 * 0.5 + 1 = 3 seconds.
        float timeToNextPhase = towerTime * activeDelay + shieldTime;
        return timeToNextPhase;
    }

}
