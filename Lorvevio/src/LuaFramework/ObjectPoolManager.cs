using System.Collections.Generic;
using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// Named pools of instances of one prefab each. Get takes a free instance or makes one; Release
    /// keeps it inactive under this object, up to the pool's maximum, and destroys the rest.
    /// </summary>
    public class ObjectPoolManager : Manager
    {
        class Pool
        {
            public GameObject prefab;
            public int maxSize;
            public Stack<GameObject> free = new Stack<GameObject>();
        }

        private Dictionary<string, Pool> m_Pools = new Dictionary<string, Pool>();

        /// <summary>
        /// An existing pool of that name is kept as it is.
        /// </summary>
        public void CreatePool(string poolName, int initSize, int maxSize, GameObject prefab)
        {
            if (m_Pools.ContainsKey(poolName)) return;
            m_Pools[poolName] = new Pool { prefab = prefab, maxSize = maxSize };
            for (int i = 0; i < initSize; i++)
            {
                Release(poolName, Instantiate(prefab));
            }
        }

        /// <summary>
        /// Null for an unknown pool.
        /// </summary>
        public GameObject Get(string poolName)
        {
            Pool pool;
            if (!m_Pools.TryGetValue(poolName, out pool)) return null;
            GameObject go = null;
            while (go == null && pool.free.Count > 0)
            {
                go = pool.free.Pop();
            }
            if (go == null) go = Instantiate(pool.prefab);
            go.SetActive(true);
            return go;
        }

        public void Release(string poolName, GameObject go)
        {
            Pool pool;
            if (!m_Pools.TryGetValue(poolName, out pool) || pool.free.Count >= pool.maxSize)
            {
                Destroy(go);
                return;
            }
            go.SetActive(false);
            go.transform.SetParent(transform);
            pool.free.Push(go);
        }

        public void RemovePool(string poolName, bool destroy)
        {
            Pool pool;
            if (!m_Pools.TryGetValue(poolName, out pool)) return;
            m_Pools.Remove(poolName);
            if (destroy)
            {
                foreach (GameObject go in pool.free)
                {
                    if (go != null) Destroy(go);
                }
            }
        }
    }
}
