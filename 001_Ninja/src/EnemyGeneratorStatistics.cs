/*
 * Counts how many regular enemies were announced with each component, fed by the generator's
 * OnRunNewEnemy event. Init must run before GoldEnemies, because the dictionaries are created
 * there and are reset on every Init.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyGeneratorStatistics
{
    EnemyGenerator generator;

    Dictionary<EnemyComponents, int> generatedEnemy;
    Dictionary<EnemyComponents, int> deadEnemy;
    
    public EnemyGeneratorStatistics()
    {

    }

    public void Init(EnemyGenerator generator)
    {
        this.generator = generator;
        this.generatedEnemy = new Dictionary<EnemyComponents, int>();
        this.deadEnemy = new Dictionary<EnemyComponents, int>();
        // Removes the handler before adding it, so calling Init again does not count each enemy
        // twice.
        generator.OnRunNewEnemy -= OnNewEnemy;
        generator.OnRunNewEnemy += OnNewEnemy;
    }

    void OnNewEnemy(Enemy enemy)
    {
        RegularEnemy rEnemy = enemy as RegularEnemy;
        // Bosses and other non-regular enemies are not counted.
        if (rEnemy == null)
        {
            return;
        }
        EnemyComponents[] enemyComponents = rEnemy.Components.DictionaryKeysToArray<EnemyComponents, EnemyComponent>();
        for (int i = 0; i < enemyComponents.Length; i++)
        {
            if (generatedEnemy.ContainsKey(enemyComponents[i]))
            {
                generatedEnemy[enemyComponents[i]]++;
            }
            else
            {
                generatedEnemy.Add(enemyComponents[i], 1);
            }
        }
    }

    void OnDeadEnemy()
    {

    }

    public int GoldEnemies()
    {
        // Returns 0 when no gold enemy has been announced since Init.
        if (generatedEnemy.ContainsKey(EnemyComponents.Gold))
        {
            return generatedEnemy[EnemyComponents.Gold];
        }
        return 0;
    }
}
