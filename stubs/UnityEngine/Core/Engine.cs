// Stand-in for the Unity engine: the player loop. Keeps every live GameObject and MonoBehaviour and runs,
// frame by frame, Start, FixedUpdate, Update, Invoke, coroutines, animation events, LateUpdate, OnGUI, end-of-frame
// coroutines and delayed Destroy, as Unity orders them. Exceptions thrown by game code are logged and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly object s_NextFrame = new object();

        sealed class InvokeEntry { public MonoBehaviour owner; public string name; public double due; public float repeat; public bool cancelled; }

        // ---- messages by reflection ----
        enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnGUI, Count }
        static readonly Dictionary<Type, MethodInfo[]> s_MsgCache = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_MethodCache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The most derived instance method of that name (any access) taking paramCount parameters.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (s_MethodCache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == paramCount && !mi.IsGenericMethodDefinition) { m = mi; break; }
            return s_MethodCache[key] = m;
        }
        static MethodInfo[] Msgs(Type t)
        {
            if (s_MsgCache.TryGetValue(t, out var a)) return a;
            a = new MethodInfo[(int)Msg.Count];
            for (int i = 0; i < a.Length; i++)
            {
                var n = ((Msg)i).ToString();
                a[i] = FindMethod(t, n, 0);
            }
            return s_MsgCache[t] = a;
        }
        static object Call(MonoBehaviour mb, Msg msg, object[] args = null)
        {
            var m = Msgs(mb.GetType())[(int)msg];
            return m == null ? null : Invoke(mb, m, args);
        }
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // ---- registry ----
        internal static void Register(GameObject go) => s_Objects.Add(go);
        /// <summary>Takes a GameObject out of the scene (an asset such as a prefab).</summary>
        internal static void Unregister(GameObject go) => s_Objects.Remove(go);
        internal static IEnumerable<GameObject> LiveObjects()
        {
            for (int i = 0; i < s_Objects.Count; i++) if (!s_Objects[i].m_Destroyed) yield return s_Objects[i];
        }
        /// <summary>For scene loading: the live root GameObjects, in hierarchy order.</summary>
        internal static List<GameObject> RootGameObjects()
        {
            var l = new List<GameObject>();
            foreach (var go in LiveObjects()) if (go.m_Transform.m_Parent == null) l.Add(go);
            return l;
        }
        internal static List<Transform> RootTransforms() => RootGameObjects().ConvertAll(g => g.m_Transform);
        internal static void SetRootSiblingIndex(Transform t, int index)
        {
            var roots = RootGameObjects();
            roots.Remove(t.m_GameObject);
            s_Objects.Remove(t.m_GameObject);
            if (index >= roots.Count) s_Objects.Add(t.m_GameObject);
            else s_Objects.Insert(s_Objects.IndexOf(roots[Math.Max(0, index)]), t.m_GameObject);
        }
        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var go in new List<GameObject>(LiveObjects()))
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.m_Components.ToArray()) if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
            }
        }

        // ---- components and activation ----
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.m_Destroyed) { Debug.LogError("Can't add component to a destroyed GameObject."); return null; }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform)) ReplaceTransform(go, new RectTransform());
                return go.m_Transform;
            }
            if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: can't add " + type + " (abstract or not a Component).");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            Attach(go, c);
            if (go.m_Blank) Resources.FillBlank(c, 0);
            if (c is MonoBehaviour mb && go.activeInHierarchy && !go.m_Transform.root.m_GameObject.m_Blank) AwakeAndEnable(mb);
            return c;
        }
        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
        }
        internal static void ReplaceTransform(GameObject go, Transform nt)
        {
            var old = go.m_Transform;
            nt.m_GameObject = go;
            nt.m_LocalPosition = old.m_LocalPosition; nt.m_LocalRotation = old.m_LocalRotation; nt.m_LocalScale = old.m_LocalScale;
            nt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = nt;
            foreach (var ch in old.m_Children) { ch.m_Parent = nt; nt.m_Children.Add(ch); }
            old.m_Children.Clear();
            go.m_Components[0] = nt;
            go.m_Transform = nt;
            old.m_Destroyed = true;
        }
        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.m_Awoken) { mb.m_Awoken = true; Call(mb, Msg.Awake); }
            if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
            if (mb.m_Enabled && !mb.m_EnabledCalled) { mb.m_EnabledCalled = true; Call(mb, Msg.OnEnable); }
        }
        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_EnabledCalled) return;
            mb.m_EnabledCalled = false;
            Call(mb, Msg.OnDisable);
        }
        // Objects under go (itself included) whose own active flags are all set below go.
        static List<GameObject> Subtree(GameObject go, bool includeInactive)
        {
            var l = new List<GameObject>();
            var stack = new Stack<Transform>();
            stack.Push(go.m_Transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                l.Add(t.m_GameObject);
                for (int i = t.m_Children.Count - 1; i >= 0; i--)
                    if (includeInactive || t.m_Children[i].m_GameObject.m_ActiveSelf) stack.Push(t.m_Children[i]);
            }
            return l;
        }
        static List<MonoBehaviour> Behaviours(GameObject go)
        {
            var l = new List<MonoBehaviour>();
            foreach (var c in go.m_Components) if (c is MonoBehaviour mb && !mb.m_Destroyed) l.Add(mb);
            return l;
        }
        /// <summary>Runs Awake/OnEnable or OnDisable after go's activeInHierarchy may have changed.</summary>
        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            foreach (var g in Subtree(go, false))
            {
                foreach (var mb in Behaviours(g))
                {
                    if (now) { if (g.activeInHierarchy) AwakeAndEnable(mb); }
                    else { Disable(mb); StopCoroutines(mb, c => true); }
                }
                if (!now) foreach (var c in g.m_Components) if (c is Animator a) a.Rebind(); // as Unity: a deactivated animator starts its states over
            }
        }
        internal static void OnEnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy) return;
            if (mb.m_Enabled) AwakeAndEnable(mb); else Disable(mb);
        }
        /// <summary>Runs a clone's Awake/OnEnable (Instantiate) once its hierarchy is built.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var g in Subtree(go, false))
                foreach (var mb in Behaviours(g)) if (g.activeInHierarchy) AwakeAndEnable(mb);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float t) => s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                    foreach (var g in Subtree(go, false)) foreach (var mb in Behaviours(g)) Disable(mb);
                var all = Subtree(go, true);
                foreach (var g in all)
                    foreach (var mb in Behaviours(g))
                    {
                        StopCoroutines(mb, c => true); CancelInvoke(mb, null);
                        if (mb.m_Awoken) Call(mb, Msg.OnDestroy);
                    }
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                foreach (var g in all)
                {
                    g.m_Destroyed = true;
                    foreach (var c in g.m_Components) c.m_Destroyed = true;
                }
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    StopCoroutines(mb, x => true); CancelInvoke(mb, null);
                    if (mb.m_Awoken) Call(mb, Msg.OnDestroy);
                }
                c.m_GameObject?.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null."); return null; }
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            co.m_Stack.Add(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }
        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
                var top = co.m_Stack[co.m_Stack.Count - 1];
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; return; }
                if (co.m_Done) return;
                if (!moved) { co.m_Stack.RemoveAt(co.m_Stack.Count - 1); continue; }
                var y = top.Current;
                co.m_YieldFrame = Time.s_FrameCount;
                switch (y)
                {
                    case null: co.m_Wait = s_NextFrame; return;
                    case WaitForSeconds w: co.m_Wait = w; co.m_WaitUntil = Time.s_Time + w.m_Seconds; return;
                    case WaitForEndOfFrame _: case WaitForFixedUpdate _: co.m_Wait = y; return;
                    case Coroutine c: if (c.m_Done) continue; co.m_Wait = c; return;
                    case AsyncOperation op: if (op.isDone) continue; co.m_Wait = op; return;
                    case CustomYieldInstruction cy: if (!cy.keepWaiting) continue; co.m_Wait = cy; return;
                    case IEnumerator ie: co.m_Stack.Add(ie); continue;
                    default: co.m_Wait = s_NextFrame; return;
                }
            }
        }
        enum Phase { Fixed, Update, EndOfFrame }
        static bool Ready(Coroutine co, Phase phase)
        {
            var w = co.m_Wait;
            switch (phase)
            {
                case Phase.Fixed: return w is WaitForFixedUpdate;
                case Phase.EndOfFrame: return w is WaitForEndOfFrame;
            }
            if (w is WaitForFixedUpdate || w is WaitForEndOfFrame) return false;
            if (ReferenceEquals(w, s_NextFrame)) return Time.s_FrameCount > co.m_YieldFrame;
            if (w is WaitForSeconds) return Time.s_FrameCount > co.m_YieldFrame && Time.s_Time >= co.m_WaitUntil;
            if (w is Coroutine c) return c.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction cy)
            {
                try { return !cy.keepWaiting; } catch (Exception e) { Debug.LogException(e); co.m_Done = true; return false; }
            }
            return true;
        }
        static void ResumeCoroutines(Phase phase)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                var o = co.m_Owner;
                if (o.m_Destroyed || !o.m_GameObject.activeInHierarchy) { co.m_Done = true; continue; }
                if (Ready(co, phase)) Step(co);
            }
        }
        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var co in s_Coroutines) if (ReferenceEquals(co.m_Owner, owner) && !co.m_Done && match(co)) co.m_Done = true;
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, name = name, due = Time.s_Time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            foreach (var e in s_Invokes) if (ReferenceEquals(e.owner, owner) && (name == null || e.name == name)) e.cancelled = true;
        }
        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            foreach (var e in s_Invokes) if (!e.cancelled && ReferenceEquals(e.owner, owner) && (name == null || e.name == name)) return true;
            return false;
        }
        static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (e.cancelled || e.due > Time.s_Time) continue;
                if (e.owner.m_Destroyed) { e.cancelled = true; continue; }
                if (e.repeat > 0) e.due += e.repeat; else e.cancelled = true;
                var m = FindMethod(e.owner.GetType(), e.name, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called."); e.cancelled = true; continue; }
                Invoke(e.owner, m, null);
            }
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        // ---- messages ----
        internal static bool SendMessage(GameObject go, string name, object value)
        {
            bool any = false;
            if (!go.activeInHierarchy) return false; // as in Unity, inactive objects get no messages
            foreach (var mb in Behaviours(go))
            {
                var m = FindMethod(mb.GetType(), name, 1);
                if (m != null && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value))) { any = true; Invoke(mb, m, new[] { value }); continue; }
                m = FindMethod(mb.GetType(), name, 0);
                if (m != null) { any = true; Invoke(mb, m, null); }
            }
            return any;
        }
        internal static void Broadcast(string message, object arg)
        {
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed) continue;
                var m = FindMethod(mb.GetType(), message, arg == null ? 0 : 1);
                if (m != null) Invoke(mb, m, arg == null ? null : new[] { arg });
            }
        }

        // ---- the frame ----
        internal static void RunFrame(float frameTime, Action frameStarted)
        {
            Time.Advance(frameTime);
            try { frameStarted?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            var bs = s_Behaviours.ToArray();
            foreach (var mb in bs)
                if (!mb.m_Destroyed && mb.m_EnabledCalled && !mb.m_Started)
                {
                    mb.m_Started = true;
                    if (Call(mb, Msg.Start) is IEnumerator r && !mb.m_Destroyed) StartCoroutine(mb, r, "Start");
                }
            while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-6)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixed = true;
                try
                {
                    // Unlike Unity, no physics simulation runs between FixedUpdate and the
                    // WaitForFixedUpdate coroutines in this step, so no collision or trigger
                    // messages follow it.
                    foreach (var mb in s_Behaviours.ToArray()) if (!mb.m_Destroyed && mb.m_EnabledCalled && mb.m_Started) Call(mb, Msg.FixedUpdate);
                    ResumeCoroutines(Phase.Fixed);
                }
                finally { Time.s_InFixed = false; }
            }
            foreach (var mb in s_Behaviours.ToArray()) if (!mb.m_Destroyed && mb.m_EnabledCalled && mb.m_Started) Call(mb, Msg.Update);
            RunInvokes();
            ResumeCoroutines(Phase.Update);
            Animator.FireEvents();
            foreach (var mb in s_Behaviours.ToArray()) if (!mb.m_Destroyed && mb.m_EnabledCalled && mb.m_Started) Call(mb, Msg.LateUpdate);
            GUIHost.Pass(() => { foreach (var mb in s_Behaviours.ToArray()) if (!mb.m_Destroyed && mb.m_EnabledCalled && mb.m_Started) Call(mb, Msg.OnGUI); });
            ResumeCoroutines(Phase.EndOfFrame);
            for (int pass = 0; pass < 10; pass++)
            {
                var due = s_PendingDestroy.FindAll(p => p.Value <= Time.s_Time + 1e-6);
                if (due.Count == 0) break;
                s_PendingDestroy.RemoveAll(p => p.Value <= Time.s_Time + 1e-6);
                foreach (var p in due) DestroyNow(p.Key);
            }
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void ApplicationQuit() => ForEachLive(mb => Call(mb, Msg.OnApplicationQuit));
        static void ForEachLive(Action<MonoBehaviour> a) { foreach (var mb in s_Behaviours.ToArray()) if (!mb.m_Destroyed) a(mb); }

        /// <summary>Destroys every object and forgets all pending work (EngineHost.Reset).</summary>
        internal static void Reset()
        {
            // Objects made by OnDestroy while others go (a singleton asked for again) are destroyed too.
            for (int pass = 0; pass < 10 && RootGameObjects().Count > 0; pass++) foreach (var go in RootGameObjects()) DestroyNow(go);
            s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_PendingDestroy.Clear(); Animator.s_WithEvents.Clear();
        }
    }
}
