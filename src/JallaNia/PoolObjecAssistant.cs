/*
 * Spawns pool objects whose prefab comes from an asset bundle. The first request for a
 * bundle/asset pair loads and caches the prefab. Requests arriving during that load wait frame by
 * frame and then use the cache. Each request then spawns through PoolManagerAssistant and hands
 * the object to its callback. The coroutines run on one persistent GameObject created on first
 * access, so they survive scene changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// Spawns pooled objects whose prefab lives in an asset bundle: the prefab is loaded once (later
    /// calls for it wait for that load), then each call spawns it through PoolManagerAssistant and
    /// hands the object to its callback.
    /// </summary>
    public class PoolObjecAssistant : MonoBehaviour
    {
        private static PoolObjecAssistant m_Instance = null;

        public static PoolObjecAssistant Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    GameObject go = new GameObject("PoolObjecAssistant");
                    DontDestroyOnLoad(go);
                    m_Instance = go.AddComponent<PoolObjecAssistant>();
                }
                return m_Instance;
            }
        }

        private Dictionary<string, GameObject> m_PrefabDic = new Dictionary<string, GameObject>();
        private HashSet<string> m_LoadingSet = new HashSet<string>();

        public void Spawn(string AssetBundleName, string AssetName, string PoolName, Vector3 Pos, Quaternion Rotation, Action<GameObject> CallBack, Transform Parent = null)
        {
            StartCoroutine(SpawnRoutine(AssetBundleName, AssetName, PoolName, Pos, Rotation, CallBack, Parent));
        }

        private IEnumerator SpawnRoutine(string AssetBundleName, string AssetName, string PoolName, Vector3 Pos, Quaternion Rotation, Action<GameObject> CallBack, Transform Parent)
        {
            // The key joins bundle and asset name, so the same asset name in two bundles is cached
            // separately.
            string _Key = AssetBundleName + "/" + AssetName;
            // Waiting here stops a second load of a prefab already being fetched; the loop ends
            // once the first routine clears the key.
            while (m_LoadingSet.Contains(_Key))
            {
                yield return null;
            }

            GameObject _Prefab;
            // A cached prefab that Unity has since destroyed compares equal to null and is loaded
            // again.
            if (!m_PrefabDic.TryGetValue(_Key, out _Prefab) || _Prefab == null)
            {
                m_LoadingSet.Add(_Key);
                AssetBundles.AssetBundleLoadAssetOperation _Request = AssetBundles.AssetBundleManager.LoadAssetAsync(AssetBundleName, AssetName, typeof(GameObject));
                // When no request comes back, _Prefab stays null and the routine logs and stops
                // below without calling the callback.
                if (_Request != null)
                {
                    yield return StartCoroutine(_Request);
                    _Prefab = _Request.GetAsset<GameObject>();
                }
                // The key is cleared before the failure check, so waiting routines are released
                // even when the load fails; each then tries the load itself.
                m_LoadingSet.Remove(_Key);
                if (_Prefab == null)
                {
                    Debug.LogError("[PoolObjecAssistant] asset not found: " + _Key);
                    yield break;
                }
                m_PrefabDic[_Key] = _Prefab;
            }

            // Parent may be null; it is passed to PoolManagerAssistant unchanged.
            GameObject _Obj = PoolManagerAssistant.Spawn(_Prefab, PoolName, Pos, Rotation, Parent);
            if (CallBack != null)
            {
                CallBack(_Obj);
            }
        }
    }
}
