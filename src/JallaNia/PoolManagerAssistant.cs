using System.Collections;
using PathologicalGames;
using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// Spawning into and despawning from the named pools of the fish table; a pool is made the first
    /// time its name is used. ReturnPool puts a despawned object back under its pool.
    /// </summary>
    public static class PoolManagerAssistant
    {
        public static SpawnPool GetPool(string poolName)
        {
            SpawnPool pool;
            if (!PoolManager.Pools.TryGetValue(poolName, out pool) || pool == null)
            {
                GameObject go = new GameObject(poolName);
                pool = go.AddComponent<SpawnPool>();
                pool.poolName = poolName;
                PoolManager.Pools[poolName] = pool;
            }
            return pool;
        }

        public static GameObject Spawn(GameObject prefab, string poolName, Vector3 pos, Quaternion rotation, Transform parent)
        {
            return GetPool(poolName).Spawn(prefab, pos, rotation, parent).gameObject;
        }

        public static void Despawn(GameObject go, string poolName, bool returnPool)
        {
            SpawnPool pool = GetPool(poolName);
            if (pool.IsSpawned(go.transform))
            {
                pool.Despawn(go.transform, returnPool ? pool.transform : go.transform.parent);
            }
            else
            {
                Object.Destroy(go);
            }
        }

        public static void Despawn(GameObject go, string poolName, float delay, bool returnPool)
        {
            SpawnPool pool = GetPool(poolName);
            if (pool.IsSpawned(go.transform))
            {
                pool.Despawn(go.transform, delay, returnPool ? pool.transform : go.transform.parent);
            }
            else
            {
                Object.Destroy(go, delay);
            }
        }

        /// <summary>Despawns after delay even when the pool's own timer could not run (the pool inactive).</summary>
        public static IEnumerator ForceDespawn(GameObject go, string poolName, float delay, bool returnPool)
        {
            yield return new WaitForSeconds(delay);
            if (go != null)
            {
                Despawn(go, poolName, returnPool);
            }
        }
    }

    /// <summary>A pooled object: remembers the pool that spawned it and goes back to it (or is destroyed).</summary>
    public class IPoolObeject : MonoBehaviour
    {
        protected SpawnPool m_SpawnPool;

        public virtual void OnSpawned(SpawnPool pool)
        {
            m_SpawnPool = pool;
        }

        public virtual void OnDespawned(SpawnPool pool)
        {
            m_SpawnPool = null;
        }

        public virtual void Despawn(bool ReturnPool = false)
        {
            if (m_SpawnPool != null)
            {
                m_SpawnPool.Despawn(transform, ReturnPool ? m_SpawnPool.transform : null);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>Despawns after Seconds (only while this object stays active).</summary>
        protected IEnumerator DespawnTimerCoroutine(float Seconds, bool ReturnPool)
        {
            yield return new WaitForSeconds(Seconds);
            Despawn(ReturnPool);
        }

        public virtual void DespawnTimer(float Seconds, bool ReturnPool = false)
        {
            if (m_SpawnPool != null)
            {
                m_SpawnPool.Despawn(transform, Seconds, ReturnPool ? m_SpawnPool.transform : null);
            }
            else
            {
                Destroy(gameObject, Seconds);
            }
        }
    }
}
