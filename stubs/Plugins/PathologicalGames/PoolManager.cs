// Stand-in of PathologicalGames' PoolManager: PoolManager.Pools by name and SpawnPool Spawn/Despawn/IsSpawned/DespawnAll.
// Plain replacement: a pool instantiates its prefabs under itself and hands despawned (inactive) instances out again.
// Host-facing: add a SpawnPool component (poolName, prefabs) to register a pool, as a scene would;
// a pool read from Pools before that is made on the spot, and it takes prefabs it lacks from Resources by name.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> m_Pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName]
        {
            get
            {
                SpawnPool pool;
                // A name with no live pool behind it makes and registers a new pool here, whereas
                // PathologicalGames' Pools throws KeyNotFoundException.
                if (!m_Pools.TryGetValue(poolName, out pool) || pool == null)
                {
                    pool = new GameObject(poolName).AddComponent<SpawnPool>();
                    pool.poolName = poolName;
                    m_Pools[poolName] = pool;
                }
                return pool;
            }
        }

        internal void Add(SpawnPool pool)
        {
            m_Pools[pool.poolName] = pool;
        }

        internal void Remove(SpawnPool pool)
        {
            SpawnPool current;
            if (m_Pools.TryGetValue(pool.poolName, out current) && ReferenceEquals(current, pool))
                m_Pools.Remove(pool.poolName);
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = string.Empty;
        public List<Transform> prefabs = new List<Transform>();

        readonly Dictionary<string, List<Transform>> m_Despawned = new Dictionary<string, List<Transform>>();
        readonly Dictionary<Transform, string> m_Spawned = new Dictionary<Transform, string>();

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName))
                poolName = gameObject.name;
            PoolManager.Pools.Add(this);
        }

        void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
        }

        Transform FindPrefab(string prefabName)
        {
            foreach (Transform prefab in prefabs)
            {
                if (prefab != null && prefab.name == prefabName)
                    return prefab;
            }
            GameObject loaded = Resources.Load<GameObject>(prefabName);
            if (loaded == null)
                return null;
            prefabs.Add(loaded.transform);
            return loaded.transform;
        }

        // Returns null (and logs) when the pool has no prefab of that name.
        public Transform Spawn(string prefabName)
        {
            Transform instance = null;
            List<Transform> free;
            if (m_Despawned.TryGetValue(prefabName, out free))
            {
                while (instance == null && free.Count > 0)
                {
                    instance = free[free.Count - 1];
                    free.RemoveAt(free.Count - 1);
                }
            }
            if (instance == null)
            {
                Transform prefab = FindPrefab(prefabName);
                if (prefab == null)
                {
                    Debug.LogError("SpawnPool " + poolName + ": no prefab named " + prefabName);
                    return null;
                }
                instance = Instantiate(prefab, transform);
                instance.name = prefabName;
            }
            m_Spawned[instance] = prefabName;
            instance.gameObject.SetActive(true);
            return instance;
        }

        public bool IsSpawned(Transform instance)
        {
            return instance != null && m_Spawned.ContainsKey(instance);
        }

        public void Despawn(Transform instance)
        {
            string prefabName;
            if (ReferenceEquals(instance, null) || !m_Spawned.TryGetValue(instance, out prefabName))
            {
                Debug.LogWarning("SpawnPool " + poolName + ": " + instance + " was not spawned by this pool");
                return;
            }
            m_Spawned.Remove(instance);
            if (instance == null)
                return; // destroyed while out of the pool
            instance.gameObject.SetActive(false);
            instance.SetParent(transform);
            List<Transform> free;
            if (!m_Despawned.TryGetValue(prefabName, out free))
                m_Despawned[prefabName] = free = new List<Transform>();
            free.Add(instance);
        }

        public void DespawnAll()
        {
            foreach (Transform instance in new List<Transform>(m_Spawned.Keys))
                Despawn(instance);
        }
    }
}
