using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of instances per prefab. Pooled objects wait deactivated under this object; the longest
/// waiting is popped first and reactivated. At most maxInstanceCount objects wait in all the pools together; more are
/// destroyed when pushed.
/// </summary>
public class PoolManagerEx : MonoBehaviour
{
    public int maxInstanceCount = 500;

    readonly Dictionary<PoolMonoBehaviourEx, List<PoolMonoBehaviourEx>> pools = new Dictionary<PoolMonoBehaviourEx, List<PoolMonoBehaviourEx>>();

    List<PoolMonoBehaviourEx> Pool(PoolMonoBehaviourEx prefab)
    {
        List<PoolMonoBehaviourEx> pool;
        if (!pools.TryGetValue(prefab, out pool))
            pools[prefab] = pool = new List<PoolMonoBehaviourEx>();
        return pool;
    }

    /// <summary>Makes a pool for the prefab holding size waiting instances.</summary>
    public void CreatePool<T>(T prefab, int size) where T : PoolMonoBehaviourEx
    {
        var pool = Pool(prefab);
        while (pool.Count < size)
        {
            var item = Create(prefab);
            item.gameObject.SetActive(false);
            item.inPool = true;
            pool.Add(item);
        }
    }

    public T PopOrCreate<T>(T prefab) where T : PoolMonoBehaviourEx
    {
        var pool = Pool(prefab);
        pool.RemoveAll(p => p == null);
        T item;
        if (pool.Count > 0)
        {
            item = (T)pool[0];
            pool.RemoveAt(0);
            item.inPool = false;
            item.gameObject.SetActive(true);
        }
        else
            item = Create(prefab);
        item.OnPop();
        return item;
    }

    public T PopOrCreate<T>(T prefab, Vector3 pos, Quaternion rot) where T : PoolMonoBehaviourEx
    {
        var item = PopOrCreate(prefab);
        item.transform.position = pos;
        item.transform.rotation = rot;
        return item;
    }

    /// <summary>Destroys the waiting instances of the prefab.</summary>
    public void ClearPool<T>(T prefab) where T : PoolMonoBehaviourEx
    {
        var pool = Pool(prefab);
        foreach (var item in pool)
            if (item != null)
            {
                item.pool = null;
                item.Destroy();
            }
        pool.Clear();
    }

    T Create<T>(T prefab) where T : PoolMonoBehaviourEx
    {
        T item = Instantiate(prefab, transform);
        item.name = prefab.name;
        item.pool = this;
        item.prefab = prefab;
        return item;
    }

    internal void Push(PoolMonoBehaviourEx item)
    {
        item.inPool = true;
        item.OnPush();
        int waiting = 0;
        foreach (var p in pools.Values)
            waiting += p.Count;
        if (waiting >= maxInstanceCount)
        {
            item.pool = null;
            item.Destroy();
            return;
        }
        item.gameObject.SetActive(false);
        item.transform.parent = transform;
        Pool(item.prefab).Add(item);
    }
}

/// <summary>An object that a PoolManagerEx hands out: Push returns it to its pool.</summary>
public class PoolMonoBehaviourEx : MonoBehaviourEx
{
    internal PoolManagerEx pool;
    internal PoolMonoBehaviourEx prefab;
    internal bool inPool;

    /// <summary>Returns the object to its pool (an object from no pool is destroyed).</summary>
    public void Push()
    {
        if (inPool)
            return;
        if (pool != null)
            pool.Push(this);
        else
        {
            inPool = true;
            OnPush();
            Destroy();
        }
    }

    // Destroyed while out of its pool (with a parent that went, say): pushed all the same, OnPush once.
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (inPool)
            return;
        inPool = true;
        OnPush();
    }

    /// <summary>Runs when the object goes back to its pool.</summary>
    public virtual void OnPush() { }

    /// <summary>Runs when the object leaves its pool.</summary>
    public virtual void OnPop() { }

    public virtual void Destroy()
    {
        Destroy(gameObject);
    }
}
