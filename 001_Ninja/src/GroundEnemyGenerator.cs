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
            // Integer division, so 6 becomes 3 and 1 becomes 0.
            enemiesCount /= 2;
        }

        Init();
    }

    void Init()
    {
        var c = ground.GetComponent<BoxCollider2D>();

        for (int i = 0; i < enemiesCount; i++)
        {
            var e = Instantiate(enemyPrefab).GetComponent<GroundEnemy>();
            SceneLayer.AddNewGameObject(e.gameObject);
            e.transform.parent = ground;
            // Spawns on the top edge of the collider, a quarter to half its width left or right of
            // centre, never in the middle.
            e.transform.position = (Vector2)ground.position + c.offset + new Vector2(Randomizer.GetRandValue(c.size.x / 4, c.size.x / 2) * Randomizer.GetRandOneMinusOne(), c.size.y / 2);
            // Local z goes to 0 here; GroundEnemy.Init then sets the depth from its y.
            e.transform.localPosition = e.transform.localPosition.Z(0);

            e.Init();
        }
    }
}
