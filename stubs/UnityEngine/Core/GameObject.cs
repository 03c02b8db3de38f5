// Stand-in for the Unity engine: GameObject (components, activation, tags, hierarchy searches, messages).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        string m_Tag = "Untagged";

        // For scene loading (UnityEngine.SceneManagement, same assembly): a root kept with DontDestroyOnLoad
        // has m_DontDestroyOnLoad set; m_SceneHandle is free for the scene manager to mark which scene built
        // the object; Engine.RootGameObjects lists the live roots.
        internal bool m_DontDestroyOnLoad;
        internal int m_SceneHandle;
        // A blank prefab of Resources (an asset): a component added to it or under it does not wake, and one added
        // to it gets the prefab's content (Resources.FillBlank).
        internal bool m_Blank;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, (Type[])null) { }
        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            m_Transform = components != null && Array.Exists(components, t => typeof(RectTransform).IsAssignableFrom(t)) ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Engine.Register(this);
            if (components != null)
                foreach (var t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        // Used by Instantiate: a bare object with the given transform kind, registered, no components.
        internal GameObject(string name, Transform transform)
        {
            m_Name = name;
            m_Transform = transform;
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Engine.Register(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        [Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public void SetActive(bool value)
        {
            // A destroyed object is ignored silently here, and activeInHierarchy gives false for
            // it, whereas Unity throws MissingReferenceException when a destroyed GameObject is
            // used.
            if (m_Destroyed || m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Engine.OnActiveChanged(this, was);
        }
        [Obsolete]
        public void SetActiveRecursively(bool state)
        {
            foreach (var t in new List<Transform>(m_Transform.m_Children)) t.m_GameObject.SetActiveRecursively(state);
            SetActive(state);
        }
        /// <summary>
        /// Any string is accepted as a tag in this stub (null becomes "Untagged"), unlike Unity,
        /// which throws when setting a tag that is not defined in its tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
        public bool CompareTag(string tag) => m_Tag == tag;
        /// <summary>
        /// Any int is stored here, whereas Unity accepts only layers 0 to 31 and reports an error
        /// for others.
        /// </summary>
        public int layer { get; set; }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);
        public T GetComponent<T>() { foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c; return null; }
        public Component GetComponent(string type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) results.Add(t); }
        public Component[] GetComponents(Type type) { var l = new List<Component>(); foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) l.Add(c); return l.ToArray(); }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in Walk(includeInactive)) { var c = go.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var go in Walk(includeInactive)) { var c = go.GetComponent(type); if (c != null) return c; }
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (var go in Walk(includeInactive)) foreach (var c in go.m_Components) if (c is T t && !c.m_Destroyed) results.Add(t);
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var l = new List<Component>();
            foreach (var go in Walk(includeInactive)) l.AddRange(go.GetComponents(type));
            return l.ToArray();
        }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                var c = t.m_GameObject.GetComponent<T>(); if (c != null) return c;
            }
            return default;
        }
        public Component GetComponentInParent(Type type)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                var c = t.m_GameObject.GetComponent(type); if (c != null) return c;
            }
            return null;
        }

        // This object and its descendants, depth first; inactive branches skipped unless includeInactive.
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            var stack = new Stack<Transform>();
            stack.Push(m_Transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (t.m_GameObject.m_Destroyed) continue;
                yield return t.m_GameObject;
                for (int i = t.m_Children.Count - 1; i >= 0; i--)
                    if (includeInactive || t.m_Children[i].m_GameObject.m_ActiveSelf) stack.Push(t.m_Children[i]);
            }
        }

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rootOnly = name[0] == '/';
            var path = rootOnly ? name.Substring(1) : name;
            var slash = path.IndexOf('/');
            var first = slash < 0 ? path : path.Substring(0, slash);
            foreach (var go in Engine.LiveObjects())
            {
                if (go.m_Name != first || !go.activeInHierarchy || (rootOnly && go.m_Transform.m_Parent != null)) continue;
                if (slash < 0) return go;
                var t = go.m_Transform.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws a
            // UnityException.
            foreach (var go in Engine.LiveObjects()) if (go.m_Tag == tag && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            foreach (var go in Engine.LiveObjects()) if (go.m_Tag == tag && go.activeInHierarchy) l.Add(go);
            return l.ToArray();
        }
    }
}
