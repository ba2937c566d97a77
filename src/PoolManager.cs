using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps inactive copies of prefabs for reuse. GetInstance hands out a pooled copy of the prefab
/// (its IPoolable components get OnSpawn) or a new one; PoolObject deactivates an instance and
/// keeps it for its prefab (IPoolable components get OnDespawn). An object that did not come
/// from the pool is destroyed.
/// </summary>
public static class PoolManager
{
    private static readonly Dictionary<GameObject, Stack<GameObject>> s_pools = new Dictionary<GameObject, Stack<GameObject>>();
    private static readonly Dictionary<GameObject, GameObject> s_prefabOf = new Dictionary<GameObject, GameObject>();

    public static GameObject GetInstance(GameObject prefab)
    {
        Stack<GameObject> pool;
        if (s_pools.TryGetValue(prefab, out pool))
        {
            while (pool.Count > 0)
            {
                var pooled = pool.Pop();
                if (pooled == null)
                    continue;
                pooled.SetActive(true);
                foreach (var poolable in pooled.GetComponentsInChildren<IPoolable>(true))
                    poolable.OnSpawn();
                return pooled;
            }
        }
        var instance = Object.Instantiate(prefab);
        instance.SetActive(true);
        s_prefabOf[instance] = prefab;
        return instance;
    }

    public static void PoolObject(Component component)
    {
        if (component != null)
            PoolObject(component.gameObject);
    }

    public static void PoolObject(GameObject instance)
    {
        if (instance == null)
            return;
        GameObject prefab;
        if (!s_prefabOf.TryGetValue(instance, out prefab))
        {
            Object.Destroy(instance);
            return;
        }
        foreach (var poolable in instance.GetComponentsInChildren<IPoolable>(true))
            poolable.OnDespawn();
        instance.SetActive(false);
        Stack<GameObject> pool;
        if (!s_pools.TryGetValue(prefab, out pool))
            s_pools[prefab] = pool = new Stack<GameObject>();
        if (!pool.Contains(instance))
            pool.Push(instance);
    }
}
