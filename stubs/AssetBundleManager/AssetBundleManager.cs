// Stand-in for the parts of Unity's AssetBundleManager sample that src/AssetBundles lacks:
// AssetBundleManager, AssetBundleLoadAssetOperationFull and AssetBundleLoadLevelOperation. Plain: a
// bundle is the local file <source URL>/<bundle name> (a "file://" prefix is dropped; nothing is
// downloaded). A missing file is a download error (onDownLoadFail); a loaded one reports 100 %
// (onDownLoadPerc). A hidden DontDestroyOnLoad object updates the operations every frame. Assets come
// from the bundle (the engine stand-in's are blank prefabs: a GameObject asset, none of another type).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleManager : MonoBehaviour
    {
        /// <summary>Name of the manifest bundle (the platform folder of the source).</summary>
        const string c_ManifestBundleName = "Android";

        static string s_BaseDownloadingURL = "";
        static readonly Dictionary<string, LoadedAssetBundle> s_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
        static readonly Dictionary<string, string> s_DownloadingErrors = new Dictionary<string, string>();
        static readonly List<AssetBundleLoadOperation> s_InProgressOperations = new List<AssetBundleLoadOperation>();
        static AssetBundleManager s_Instance;

        public static AssetBundleManifest AssetBundleManifestObject { get; set; }

        /// <summary>(total fraction, this bundle's fraction, bundle name)</summary>
        public static event Action<float, float, string> onDownLoadPerc;
        public static event Action<string> onDownLoadFail;

        public static void SetSourceAssetBundleURL(string absolutePath)
        {
            if (absolutePath == null) absolutePath = "";
            if (absolutePath.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) absolutePath = absolutePath.Substring(7);
            s_BaseDownloadingURL = absolutePath.Length == 0 || absolutePath.EndsWith("/") ? absolutePath : absolutePath + "/";
        }

        /// <summary>Starts loading the manifest bundle; the operation ends when it is loaded or failed.</summary>
        public static AssetBundleLoadManifestOperation Initialize()
        {
            LoadAssetBundle(c_ManifestBundleName);
            return Track(new AssetBundleLoadManifestOperation(c_ManifestBundleName, "AssetBundleManifest", typeof(AssetBundleManifest)));
        }

        static T Track<T>(T op) where T : AssetBundleLoadOperation
        {
            if (s_Instance == null)
            {
                var go = new GameObject("AssetBundleManager");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<AssetBundleManager>();
            }
            s_InProgressOperations.Add(op);
            return op;
        }

        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            if (s_DownloadingErrors.TryGetValue(assetBundleName, out error)) return null;
            s_LoadedAssetBundles.TryGetValue(assetBundleName, out var bundle);
            return bundle;
        }

        static void LoadAssetBundle(string assetBundleName)
        {
            if (s_LoadedAssetBundles.TryGetValue(assetBundleName, out var loaded)) { loaded.m_ReferencedCount++; return; }
            s_DownloadingErrors.Remove(assetBundleName);
            string path = s_BaseDownloadingURL + assetBundleName;
            AssetBundle bundle = File.Exists(path) ? AssetBundle.LoadFromFile(path) : null;
            if (bundle == null)
            {
                string error = "Failed downloading bundle " + assetBundleName + " from " + path + ": no such file";
                s_DownloadingErrors[assetBundleName] = error;
                onDownLoadFail?.Invoke(error);
                return;
            }
            s_LoadedAssetBundles[assetBundleName] = new LoadedAssetBundle(bundle);
            onDownLoadPerc?.Invoke(1f, 1f, assetBundleName);
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            LoadAssetBundle(assetBundleName);
            return Track(new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type));
        }

        /// <summary>Loads the scene's bundle; the caller loads the scene itself once the operation is done.</summary>
        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
        {
            LoadAssetBundle(assetBundleName);
            return Track(new AssetBundleLoadLevelOperation(assetBundleName));
        }

        public static void UnloadAssetBundle(string assetBundleName)
        {
            s_DownloadingErrors.Remove(assetBundleName);
            if (!s_LoadedAssetBundles.TryGetValue(assetBundleName, out var bundle)) return;
            if (--bundle.m_ReferencedCount > 0) return;
            bundle.m_AssetBundle.Unload(false);
            s_LoadedAssetBundles.Remove(assetBundleName);
        }

        /// <summary>Drops the running operations and every loaded bundle (ends a room's preload).</summary>
        public static void DestroyPreloadDownload()
        {
            s_InProgressOperations.Clear();
            foreach (var b in s_LoadedAssetBundles.Values) if (b.m_AssetBundle != null) b.m_AssetBundle.Unload(false);
            s_LoadedAssetBundles.Clear();
            s_DownloadingErrors.Clear();
        }

        void Update()
        {
            foreach (var op in s_InProgressOperations.ToArray())
                if (!op.Update() || op.IsDone()) s_InProgressOperations.Remove(op);
        }
    }

    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        sealed class LoadRequest : AsyncOperation
        {
            public readonly UnityEngine.Object asset;
            public LoadRequest(UnityEngine.Object asset) { this.asset = asset; Complete(); }
        }

        protected string m_AssetBundleName;
        protected string m_AssetName;
        protected string m_DownloadingError;
        protected Type m_Type;
        protected AsyncOperation m_Request;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, Type type)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;
        }

        public override T GetAsset<T>() => m_Request is LoadRequest r && r.isDone ? r.asset as T : null;

        /// <summary>Loads the asset once its bundle is loaded; false ends the updates.</summary>
        public override bool Update()
        {
            if (m_Request != null) return false;
            var bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
            if (bundle == null) return m_DownloadingError == null;
            var asset = bundle.m_AssetBundle.LoadAsset(m_AssetName);
            m_Request = new LoadRequest(asset != null && m_Type.IsInstanceOfType(asset) ? asset : null);
            return false;
        }

        public override bool IsDone()
        {
            if (m_Request == null && m_DownloadingError != null)
            {
                UnityEngine.Debug.LogError(m_DownloadingError);
                return true;
            }
            return m_Request != null && m_Request.isDone;
        }
    }

    /// <summary>Done when the scene's bundle is loaded or has failed.</summary>
    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        readonly string m_AssetBundleName;
        string m_DownloadingError;
        bool m_Loaded;

        public AssetBundleLoadLevelOperation(string assetBundleName) { m_AssetBundleName = assetBundleName; }

        public override bool Update()
        {
            m_Loaded = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError) != null;
            return !m_Loaded && m_DownloadingError == null;
        }

        public override bool IsDone() => m_Loaded || m_DownloadingError != null || !Update();
    }
}
