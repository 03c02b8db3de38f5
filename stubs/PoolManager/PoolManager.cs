// Stand-in for the PathologicalGames PoolManager library: PoolManager.Pools, SpawnPool and PrefabPool,
// with real pooling. A SpawnPool registers under its poolName (its GameObject's name when unset) on
// Awake and makes a PrefabPool for each prefab in _perPrefabPoolOptions (preloading preloadAmount).
// Spawn reuses a despawned instance of the prefab (or instantiates one), places, parents and activates
// it and sends it "OnSpawned"(pool); Despawn (at once or after a delay) sends "OnDespawned"(pool),
// deactivates it and parents it back under the pool.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    [System.Serializable]
    public class PrefabPool
    {
        public Transform prefab;
        public int preloadAmount = 1;

        internal SpawnPool spawnPool;
        internal readonly List<Transform> spawned = new List<Transform>();
        internal readonly List<Transform> despawned = new List<Transform>();

        public PrefabPool() { }
        public PrefabPool(Transform prefab) { this.prefab = prefab; }

        /// <summary>Spawned and despawned instances together.</summary>
        public int totalCount => spawned.Count + despawned.Count;

        internal Transform Take()
        {
            despawned.RemoveAll(t => t == null);
            Transform inst;
            if (despawned.Count > 0) { inst = despawned[0]; despawned.RemoveAt(0); }
            else inst = Make();
            spawned.Add(inst);
            return inst;
        }

        internal Transform Make()
        {
            var inst = Object.Instantiate(prefab, spawnPool.transform);
            inst.name = prefab.name + (totalCount + 1).ToString("000");
            return inst;
        }

        internal void Preload()
        {
            for (int i = totalCount; i < preloadAmount; i++)
            {
                var inst = Make();
                inst.gameObject.SetActive(false);
                despawned.Add(inst);
            }
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        public List<PrefabPool> _perPrefabPoolOptions = new List<PrefabPool>();

        public readonly Dictionary<string, PrefabPool> prefabPools = new Dictionary<string, PrefabPool>();
        public readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

        /// <summary>Number of instances spawned now.</summary>
        public int Count
        {
            get { int n = 0; foreach (var p in prefabPools.Values) n += p.spawned.Count; return n; }
        }

        void Awake()
        {
            // When poolName is empty, the GameObject's name is used as it stands; the library also
            // removes "Pool" and "(Clone)" from it.
            if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name;
            // A second pool with the same name silently replaces the first here; the library's
            // Pools.Add refuses it and logs an error.
            PoolManager.Pools[poolName] = this;
            foreach (var p in _perPrefabPoolOptions) if (p != null && p.prefab != null) AddPrefabPool(p);
        }

        void OnDestroy()
        {
            if (PoolManager.Pools.TryGetValue(poolName, out var p) && p == this) PoolManager.Pools.Remove(poolName);
        }

        void AddPrefabPool(PrefabPool p)
        {
            if (prefabPools.ContainsKey(p.prefab.name)) return;
            p.spawnPool = this;
            prefabPools[p.prefab.name] = p;
            prefabs[p.prefab.name] = p.prefab;
            p.Preload();
        }

        PrefabPool PoolOf(Transform prefab)
        {
            if (prefabPools.TryGetValue(prefab.name, out var p) && p.prefab == prefab) return p;
            foreach (var q in prefabPools.Values) if (q.prefab == prefab) return q;
            p = new PrefabPool(prefab) { preloadAmount = 0 };
            AddPrefabPool(p);
            return prefabPools[prefab.name] == p ? p : PoolOf(prefab);
        }

        PrefabPool PoolHolding(Transform instance)
        {
            foreach (var p in prefabPools.Values) if (p.spawned.Contains(instance)) return p;
            return null;
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            var inst = PoolOf(prefab).Take();
            inst.SetParent(parent != null ? parent : transform, false);
            inst.position = pos;
            inst.rotation = rot;
            inst.gameObject.SetActive(true);
            inst.gameObject.SendMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
            return inst;
        }
        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot) => Spawn(prefab, pos, rot, null);
        public Transform Spawn(Transform prefab, Transform parent)
        {
            var inst = Spawn(prefab, Vector3.zero, Quaternion.identity, parent);
            inst.localPosition = prefab.localPosition;
            inst.localRotation = prefab.localRotation;
            return inst;
        }
        public Transform Spawn(Transform prefab) => Spawn(prefab, Vector3.zero, Quaternion.identity);
        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot, Transform parent) => Spawn(prefab.transform, pos, rot, parent);
        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot) => Spawn(prefab.transform, pos, rot, null);
        public Transform Spawn(GameObject prefab, Transform parent) => Spawn(prefab.transform, parent);
        public Transform Spawn(GameObject prefab) => Spawn(prefab.transform);
        public Transform Spawn(string prefabName) => Spawn(prefabs[prefabName]);
        public Transform Spawn(string prefabName, Transform parent) => Spawn(prefabs[prefabName], parent);

        public bool IsSpawned(Transform instance) => instance != null && PoolHolding(instance) != null;

        public void Despawn(Transform instance) => Despawn(instance, transform);
        public void Despawn(Transform instance, Transform parent)
        {
            var p = instance == null ? null : PoolHolding(instance);
            if (p == null)
            {
                UnityEngine.Debug.LogWarning(poolName + ": " + (instance == null ? "null" : instance.name) + " was not spawned from this pool");
                return;
            }
            p.spawned.Remove(instance);
            p.despawned.Add(instance);
            instance.gameObject.SendMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
            instance.gameObject.SetActive(false);
            instance.SetParent(parent != null ? parent : transform, false);
        }
        public void Despawn(Transform instance, float seconds) => Despawn(instance, seconds, transform);
        public void Despawn(Transform instance, float seconds, Transform parent)
        {
            if (seconds <= 0f || !gameObject.activeInHierarchy) { Despawn(instance, parent); return; }
            StartCoroutine(DespawnLater(instance, seconds, parent));
        }

        IEnumerator DespawnLater(Transform instance, float seconds, Transform parent)
        {
            yield return new WaitForSeconds(seconds);
            if (IsSpawned(instance)) Despawn(instance, parent);
        }

        public void DespawnAll()
        {
            foreach (var p in new List<PrefabPool>(prefabPools.Values))
                foreach (var inst in p.spawned.ToArray()) Despawn(inst);
        }
    }
}
