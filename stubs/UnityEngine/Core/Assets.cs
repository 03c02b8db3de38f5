// Stand-in for the Unity engine: Resources (no art here), ScriptableObject, TextAsset, JsonUtility,
// AnimationCurve/Keyframe.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> s_Placeholders = new Dictionary<string, GameObject>();

        /// <summary>A file "path.*" under one of EngineHost.ResourceFolders loads as a TextAsset (untyped or
        /// TextAsset loads). No art ships here: a GameObject (or untyped) load gets a blank prefab named after the
        /// path (kept out of the scene, the same one per path); any other type gets null. A component added to a
        /// blank prefab gets what the prefab would hold for it (FillBlank); its copies carry it awake.</summary>
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if ((systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset)) && !string.IsNullOrEmpty(path))
            {
                string file = EngineHost.ResourceFolders.Select(f => Path.Combine(f, Path.GetDirectoryName(path)))
                    .Where(Directory.Exists).SelectMany(d => Directory.GetFiles(d, Path.GetFileName(path) + ".*")).FirstOrDefault();
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            if (systemTypeInstance != typeof(Object) && systemTypeInstance != typeof(GameObject)) return null;
            return Placeholder(path, path.Substring(path.LastIndexOf('/') + 1));
        }
        /// <summary>The blank prefab kept under key (a Resources path, or a bundle's asset), named name.</summary>
        internal static GameObject Placeholder(string key, string name)
        {
            if (s_Placeholders.TryGetValue(key, out var go) && !go.m_Destroyed) return go;
            go = new GameObject(name) { m_Blank = true };
            Engine.Unregister(go);
            s_Placeholders[key] = go;
            EngineHost.PrefabContent?.Invoke(key, go);
            return go;
        }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        internal static void Reset() => s_Placeholders.Clear();

        /// <summary>What a prefab holds for its component: each empty serialized field of the game's classes gets an
        /// empty string, array, list or UnityEvent, or (down to depth 2) a blank child named as the field, carrying the component
        /// the field takes (kept out of the scene, as the prefab is), or the object above that carries it, or another
        /// prefab whose root carries it (a reference to that prefab), but never for a widget (Widget: a part of the prefab,
        /// which the code changes); so do the empty slots of its arrays.</summary>
        internal static void FillBlank(Component host, int depth)
        {
            EngineHost.ComponentContent?.Invoke(host);
            for (var t = host.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    var ft = f.FieldType;
                    var v = f.GetValue(host);
                    if (v is Array a)
                        for (int i = 0; i < a.Length; i++) { if (a.GetValue(i) == null) a.SetValue(Blank(ft.GetElementType(), f.Name + i, host, depth), i); }
                    else if (v == null)
                        f.SetValue(host, ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0)
                            : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) || IsEvent(ft) ? Activator.CreateInstance(ft) : Blank(ft, f.Name, host, depth));
                }
        }
        /// <summary>A UnityEvent (or a game's subclass of one): Unity always serializes it as an object.</summary>
        static bool IsEvent(Type t)
        {
            for (; t != null && !t.IsAbstract; t = t.BaseType)
                if (t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(Events.UnityEventBase<>)) return true;
            return false;
        }
        /// <summary>An engine component or a class derived from one (a collider, an animator, a UI graphic...), or one of the host's
        /// widget classes.</summary>
        static bool Widget(Type type)
        {
            var t = type;
            while (t.Assembly != typeof(Object).Assembly) t = t.BaseType;
            return t != typeof(MonoBehaviour) || EngineHost.Widgets.Any(w => w.IsAssignableFrom(type));
        }
        static object Blank(Type type, string name, Component host, int depth)
        {
            if (depth > 2 || !(type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))) return null;
            bool part = type == typeof(GameObject) || typeof(Transform).IsAssignableFrom(type); // a Transform field holds a part of its own
            for (var p = host.transform; p != null && !part; p = p.m_Parent)
                if (p.m_GameObject.GetComponent(type) is Component up) return up; // a reference back up the prefab
            foreach (var prefab in s_Placeholders.Values)
                if (!part && !Widget(type) && !prefab.m_Destroyed && prefab.GetComponent(type) is Component root) return root; // another prefab's root
            var child = new GameObject(name);
            Engine.Unregister(child);
            child.m_Transform.SetParent(host.transform, false);
            var c = type == typeof(GameObject) ? null : child.AddComponent(type);
            if (c != null) FillBlank(c, depth + 1);
            return type == typeof(GameObject) ? child : (object)c;
        }
    }

    public class ScriptableObject : Object { }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }

    /// <summary>Unity's JSON rules (public or [SerializeField] fields, no properties), parsed by Newtonsoft.Json.</summary>
    public static class JsonUtility
    {
        sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var l = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) l.Add(f);
                return l;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly(), MissingMemberHandling = MissingMemberHandling.Ignore };
        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<T>(json, s_Settings);
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    /// <summary>Cubic Hermite curve through its keys, clamped outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_Keys;
        public AnimationCurve(params Keyframe[] keys) { m_Keys = (keys ?? new Keyframe[0]).Clone() as Keyframe[]; Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time)); }
        public int length => m_Keys.Length;
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            var s = timeEnd == timeStart ? 0 : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, s), new Keyframe(timeEnd, valueEnd, s, 0));
        }
        public float Evaluate(float time)
        {
            var k = m_Keys;
            if (k.Length == 0) return 0;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 0;
            while (time > k[i + 1].time) i++;
            Keyframe a = k[i], b = k[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }
}
