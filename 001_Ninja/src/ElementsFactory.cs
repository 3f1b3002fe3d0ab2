/*
 * Loads enemy, enemy-component, explosion and coin prefabs from Resources and gives out pooled
 * copies of them. Start must run before any InstantiateEnemy or InstantiateEnemyComponent call,
 * because it fills both prefab dictionaries, creates the pools and publishes the static Instance.
 * Enemy types and component types are both looked up by their enum name under the same
 * "Elements/Enemy/" folder. Hero prefabs are not pooled: they are loaded on each request, and the
 * Spine data asset is read from the loaded prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class ElementsFactory : MonoBehaviourEx
{
    public PoolManagerEx poolManager;
    public PoolManagerEx poolManagerGUI;

    /// <summary>
    /// Stays null until this object's Start runs and is cleared again in OnDestroy, so callers that
    /// run earlier see a null Instance.
    /// </summary>
    protected static ElementsFactory instance;
    
    private Dictionary<EnemyTypes, Enemy> enemyPrefabs;
    private Dictionary<EnemyComponents, EnemyComponent> enemyComponentsPrefabs;
    
    public static ElementsFactory Instance
    {
        get
        {
            return instance;
        }
    }
    
    // Use this for initialization
    void Start()
    {
        instance = this;
        enemyPrefabs = new Dictionary<EnemyTypes, Enemy>();
        // The last argument is the pool size created for that type, so regular enemies get 20 each
        // and bosses get one or two.
        LoadEnemyPrefabs(enemyPrefabs, EnemyTypes.Zombie, 20);
        LoadEnemyPrefabs(enemyPrefabs, EnemyTypes.Slime, 20);
        LoadEnemyPrefabs(enemyPrefabs, EnemyTypes.Spider, 20);
        
        LoadEnemyPrefabs(enemyPrefabs, EnemyTypes.FistBoss, 1);
        LoadEnemyPrefabs(enemyPrefabs, EnemyTypes.BomberBoss, 1);
        LoadEnemyPrefabs(enemyPrefabs, EnemyTypes.FrogBoss, 2);
        
        enemyComponentsPrefabs = new Dictionary<EnemyComponents, EnemyComponent>();
        LoadEnemyComponentPrefabs(enemyComponentsPrefabs, EnemyComponents.Gold, 5);
        LoadEnemyComponentPrefabs(enemyComponentsPrefabs, EnemyComponents.Shield, 10);
        LoadEnemyComponentPrefabs(enemyComponentsPrefabs, EnemyComponents.Jump, 10);
        LoadEnemyComponentPrefabs(enemyComponentsPrefabs, EnemyComponents.Ice, 6);
        LoadEnemyComponentPrefabs(enemyComponentsPrefabs, EnemyComponents.Bomb, 6);
        LoadEnemyComponentPrefabs(enemyComponentsPrefabs, EnemyComponents.BlackSpot, 2);
        LoadEnemyComponentPrefabs(enemyComponentsPrefabs, EnemyComponents.Drunk, 2);
        
        GameObject oExplosion = Resources.Load("Elements/Shell/Explosion") as GameObject;
        // If the resource is missing, oExplosion is null and the GetComponent call throws before
        // PoolGUI runs.
        poolManager.CreatePool(oExplosion.GetComponent<Explosion>(), 5);

        PoolGUI();
    }

    void PoolGUI()
    {
        // Replaces any inspector value of poolManagerGUI with the component on the scene object of
        // this exact name.
        poolManagerGUI = GameObject.Find("__PoolManagerGUI__").GetComponent<PoolManagerEx>();
        poolManagerGUI.CreatePool<FlightCoin>(Resources.Load<FlightCoin>("GUI/CoinTemplate"), 100);
    }

    void LoadEnemyPrefabs(Dictionary<EnemyTypes, Enemy> prefabs, EnemyTypes type, int poolSize)
    {
        // The enum name is the resource name, for example EnemyTypes.Spider loads
        // "Elements/Enemy/Spider".
        GameObject o = Resources.Load("Elements/Enemy/" + type.ToString()) as GameObject;
        prefabs[type] = o.GetComponent<Enemy>();
        poolManager.CreatePool(prefabs[type], poolSize);
    }
    
    public Enemy InstantiateEnemy(EnemyTypes type)
    {
        // A type that Start did not load is not in the dictionary, so the indexer throws
        // KeyNotFoundException.
        return poolManager.PopOrCreate(enemyPrefabs[type]);
    }
    
    public T InstantiateEnemy<T>(EnemyTypes type) where T : Enemy
    {
        // Returns null, not an exception, when the pooled enemy is not a T.
        return InstantiateEnemy(type) as T;
    }

    void LoadEnemyComponentPrefabs(Dictionary<EnemyComponents, EnemyComponent> prefabs, EnemyComponents type, int poolSize)
    {
        // Components share the enemy folder, so a component name must not clash with an enemy type
        // name.
        GameObject o = Resources.Load("Elements/Enemy/" + type.ToString()) as GameObject;
        prefabs[type] = o.GetComponent<EnemyComponent>();
        poolManager.CreatePool(prefabs[type], poolSize);
    }
    
    public EnemyComponent InstantiateEnemyComponent(EnemyComponents type)
    {
        return poolManager.PopOrCreate(enemyComponentsPrefabs[type]);
    }
    
    public T InstantiateEnemyComponent<T>(EnemyComponents type) where T : EnemyComponent
    {
        return InstantiateEnemyComponent(type) as T;
    }
    
    public GameObject GetHeroPrefab(string heroPrefabName)
    {
        return Resources.Load("Elements/Hero/" + heroPrefabName) as GameObject;
    }
    
    public Spine.Unity.SkeletonDataAsset GetHeroSkeletonAnimationDataAsset(string heroPrefabName)
    {
        GameObject go = GetHeroPrefab(heroPrefabName);
        // Passing true includes inactive children in the search.
        Spine.Unity.SkeletonAnimation skeletonAnimation = go.GetComponentInChildren<Spine.Unity.SkeletonAnimation>(true);
        // Returns null when the prefab has no SkeletonAnimation; a missing prefab makes go null
        // and throws on the line above.
        return skeletonAnimation != null ? skeletonAnimation.SkeletonDataAsset : null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }
}
