/*
 * Spawns ground enemies once at start, halving the count when optimization is needed. It places
 * each one on the top edge of the ground's box collider, then starts its patrol.
 */
using UnityEngine;

public class GroundEnemyGenerator : MonoBehaviourEx
{
    public Transform ground;
    public GameObject enemyPrefab;
    public int enemiesCount = 6;

    private void Start()
    {
        if (Platformer.IsOptimizationNeeded())
        {
            enemiesCount /= 2;
        }

        Init();
    }

    void Init()
    {
        var groundCollider = ground.GetComponent<BoxCollider2D>();

        for (int i = 0; i < enemiesCount; i++)
        {
            var enemy = Instantiate(enemyPrefab).GetComponent<GroundEnemy>();
            SceneLayer.AddNewGameObject(enemy.gameObject);
            enemy.transform.parent = ground;
            // The horizontal offset is a quarter to half of the collider width, on either side,
            // which keeps enemies off the centre.
            enemy.transform.position = (Vector2)ground.position + groundCollider.offset + new Vector2(Randomizer.GetRandValue(groundCollider.size.x / 4, groundCollider.size.x / 2) * Randomizer.GetRandOneMinusOne(), groundCollider.size.y / 2);
            enemy.transform.localPosition = enemy.transform.localPosition.Z(0);

            enemy.Init();
        }
    }
}
