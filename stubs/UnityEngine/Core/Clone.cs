// Stand-in for the Unity engine: Instantiate. Copies a GameObject with its components and children the
// way Unity's serializer does: serialized fields (public or [SerializeField], not [NonSerialized]) are
// copied, [Serializable] classes, arrays and lists are copied deeply, and references to objects inside the
// copied hierarchy point at the copies. Engine-made components copy all their fields (their tables into their own).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Clone
    {
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                var srcGo = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                var clone = Build(srcGo, map);
                foreach (var kv in map) if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map, 0);
                var t = clone.m_Transform;
                var st = srcGo.m_Transform;
                bool keepLocal = parent != null && !worldStays && pos == null;
                t.m_LocalPosition = keepLocal ? st.m_LocalPosition : st.position;
                t.m_LocalRotation = keepLocal ? st.m_LocalRotation : st.rotation;
                t.m_LocalScale = keepLocal ? st.m_LocalScale : st.lossyScale;
                clone.m_Name = srcGo.m_Name + "(Clone)";
                bool keepActive = clone.m_ActiveSelf;
                clone.m_ActiveSelf = false; // no callbacks while placing it
                if (parent != null) t.SetParent(parent, worldStays && pos == null);
                if (pos != null) { t.position = pos.Value; t.rotation = rot.Value; }
                clone.m_ActiveSelf = keepActive;
                Engine.Activate(clone);
                return map[original];
            }
            var copy = NewInstance(original.GetType());
            CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
            ((Object)copy).m_Name = original.m_Name + "(Clone)";
            return (Object)copy;
        }

        // Creates the clone hierarchy (no fields copied, no callbacks yet).
        static GameObject Build(GameObject src, Dictionary<Object, Object> map)
        {
            var st = src.m_Transform;
            var t = st is RectTransform ? (Transform)new RectTransform() : new Transform();
            CopyFields(st, t, map, 0);
            var go = new GameObject(src.m_Name, t) { m_ActiveSelf = src.m_ActiveSelf, tag = src.tag, layer = src.layer };
            map[src] = go; map[st] = t;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var cc = (Component)NewInstance(c.GetType());
                if (c is Behaviour b) ((Behaviour)cc).m_Enabled = b.m_Enabled;
                Engine.Attach(go, cc);
                map[c] = cc;
            }
            foreach (var ch in st.m_Children)
            {
                if (ch.m_GameObject.m_Destroyed) continue;
                var cgo = Build(ch.m_GameObject, map);
                cgo.m_Transform.m_Parent = t;
                t.m_Children.Add(cgo.m_Transform);
                cgo.m_Transform.m_LocalPosition = ch.m_LocalPosition;
                cgo.m_Transform.m_LocalRotation = ch.m_LocalRotation;
                cgo.m_Transform.m_LocalScale = ch.m_LocalScale;
            }
            return go;
        }

        static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException)
            {
                var o = RuntimeHelpers.GetUninitializedObject(t);
                if (o is Object uo) { uo.m_InstanceID = Object.NewId(); uo.m_Name = ""; }
                return o;
            }
        }

        // Fields to copy on t's own declarations and its bases, down to the engine's base classes.
        static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var a)) return a;
            var l = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(GameObject)) break;
                bool engine = t.Assembly == s_Engine;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t == typeof(Transform) && f.Name != "m_LocalPosition" && f.Name != "m_LocalRotation" && f.Name != "m_LocalScale") continue;
                    if (engine || IsSerialized(f)) l.Add(f);
                }
            }
            return s_Fields[type] = l.ToArray();
        }
        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializableType(f.FieldType, 0);
        }
        static bool IsSerializableType(Type t, int depth)
        {
            // Here decimal counts as serialized, so a clone gets the value copied; Unity's
            // serializer skips decimal fields, and the clone keeps its constructed value.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return depth == 0 && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return depth == 0 && IsSerializableType(t.GetGenericArguments()[0], 1);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !t.IsSealed) return false;
            if (t.Assembly == s_Engine) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>));
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            bool engine = src is Component && src.GetType().Assembly == s_Engine;
            foreach (var f in Fields(src.GetType()))
            {
                try { f.SetValue(dst, engine && f.GetValue(src) is IDictionary d ? CopyTable(d, map, depth) : CopyValue(f.GetValue(src), map, depth)); }
                catch (Exception) { /* a field the clone can't take keeps its constructed value */ }
            }
        }
        /// <summary>An engine-made component's table (an Animator's parameters, states and clips): the copy's own.</summary>
        static IDictionary CopyTable(IDictionary d, Dictionary<Object, Object> map, int depth)
        {
            var nd = (IDictionary)NewInstance(d.GetType());
            foreach (DictionaryEntry e in d) nd[e.Key] = CopyValue(e.Value, map, depth + 1);
            return nd;
        }
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // A null field stays null in the copy; Unity's serializer gives a null
                // [Serializable] class field a new default instance, and turns a null array or
                // List into an empty one.
                case null: return null;
                case string _: return v;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case Delegate _: return v;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (depth > 10) return t.IsValueType ? v : null;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == s_Engine || t.IsPrimitive) return v;
                var boxed = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, boxed, map, depth + 1);
                return boxed;
            }
            if (!IsSerializableType(t, 1)) return v;
            if (v is IDictionary d)
            {   // a [Serializable] table (SerializableDictionary) keeps its entries, as its serialized key/value lists would
                var nd = (IDictionary)NewInstance(t);
                foreach (DictionaryEntry e in d) nd[e.Key] = CopyValue(e.Value, map, depth + 1);
                return nd;
            }
            var n = NewInstance(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }
}
