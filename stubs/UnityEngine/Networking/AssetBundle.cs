// Stand-in for the Unity engine (AssetBundle, AssetBundleManifest): bundles are plain. A local file or
// downloaded bytes give a bundle object; Unity's packed assets can't be read here (no art), so an asset
// loads as a blank prefab, as Resources.Load gives one (the same one per bundle and asset name).
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        byte[] m_Data;

        public bool isStreamedSceneAssetBundle { get { return false; } }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return new AssetBundle { m_Data = File.ReadAllBytes(path), name = Path.GetFileName(path) };
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null || binary.Length == 0) { Debug.LogError("AssetBundle.LoadFromMemory: no data"); return null; }
            return new AssetBundle { m_Data = binary };
        }

        public Object mainAsset { get { return null; } }
        public Object LoadAsset(string name) { return string.IsNullOrEmpty(name) ? null : Resources.Placeholder(this.name + ":" + name, name); }
        public Object[] LoadAllAssets() { return new Object[0]; }

        /// <summary>Unloads the bundle (its loaded assets too when unloadAllLoadedObjects).</summary>
        public void Unload(bool unloadAllLoadedObjects) { m_Data = null; DestroyImmediate(this); }
    }

    public class AssetBundleManifest : Object { }
}
