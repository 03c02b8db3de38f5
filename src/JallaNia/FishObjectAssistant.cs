/*
 * Static front end for the fish object pool. Both Spawn overloads and Despawn forward to pooling
 * helpers with a fixed asset bundle name and pool name, so callers pass only the asset or prefab,
 * the placement and an optional parent. The asset-name overload delivers its object through a
 * callback, while the prefab overload returns it directly. SpawnedCount and TotalCount read the
 * same named pool from PathologicalGames.PoolManager and report 0 when that lookup yields null.
 */
using System;
using PathologicalGames;
using UnityEngine;

namespace JallaNia {
    /// <summary>
    /// 魚物件 獲取/歸還 協助類
    /// </summary>
    public class FishObjectAssistant
    {
        private const string m_AssetBundleName = "fishes";

        private const string m_PoolName = "FishPool";

        public static void Spawn(string AssetName, Vector3 Pos, Quaternion Rotation, Action<GameObject> CallBack, Transform Parent = null) {
            PoolObjecAssistant.Instance.Spawn(m_AssetBundleName, AssetName, m_PoolName, Pos, Rotation, CallBack, Parent);
        }

        public static GameObject Spawn(GameObject Prefab, Vector3 Pos, Quaternion Rotation, Transform Parent = null) {
            return PoolManagerAssistant.Spawn(Prefab, m_PoolName, Pos, Rotation, Parent);
        }

        public static void Despawn(GameObject Go, bool ReturnPool = false) {
            PoolManagerAssistant.Despawn(Go, m_PoolName, ReturnPool);
        }

        /// <summary>
        /// 取出數量
        /// </summary>
        public static int SpawnedCount {
            get {
                SpawnPool _Pool = PathologicalGames.PoolManager.Pools[m_PoolName];
                if (_Pool == null) {
                    return 0;
                }

                return _Pool.Count;
            }
        }

        /// <summary>
        /// 池中總量
        /// </summary>
        public static int TotalCount {
            get {
                SpawnPool _Pool = PathologicalGames.PoolManager.Pools[m_PoolName];
                if (_Pool == null) {
                    return 0;
                }

                int _Count = 0;
                // Adds up totalCount across every prefab pool inside the named pool, so the result
                // spans all fish prefabs in it.
                foreach (var _PrefabPool in PathologicalGames.PoolManager.Pools[m_PoolName].prefabPools) {
                    _Count += _PrefabPool.Value.totalCount;
                }

                return _Count;
            }
        }
    }
}
