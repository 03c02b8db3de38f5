// Stand-in for the Unity engine (UnityEngine.Events): events whose listeners really run.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>A listener set in the editor (the scene's or prefab's wiring): a method of an object, by name; Instantiate keeps
    /// it (pointing at the copy when the object is copied with it).</summary>
    [System.Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    /// <summary>Keeps its listeners in order; Invoke calls each on a copy, so listeners may change the list.</summary>
    public abstract class UnityEventBase<TAction> where TAction : System.Delegate
    {
        protected readonly List<TAction> listeners = new List<TAction>();

        public void AddListener(TAction call) { listeners.Add(call); }
        public void RemoveListener(TAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        protected TAction[] Calls() { return listeners.ToArray(); }
    }

    /// <summary>Also keeps the editor's listeners (AddPersistentListener), which run first; RemoveAllListeners leaves them, as Unity's.</summary>
    [System.Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>The start's part of the editor: wires a parameterless method of target (UnityEventTools.AddVoidPersistentListener).</summary>
        public void AddPersistentListener(Object target, string methodName) { m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName }); }

        public void Invoke()
        {
            foreach (var c in m_PersistentCalls.ToArray())
                if (c.target != null)
                    c.target.GetType().GetMethod(c.methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, System.Type.EmptyTypes, null)?.Invoke(c.target, null);
            foreach (var c in Calls()) c();
        }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var c in Calls()) c(arg0); }
    }

    [System.Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1) { foreach (var c in Calls()) c(arg0, arg1); }
    }

    [System.Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>>
    {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (var c in Calls()) c(arg0, arg1, arg2); }
    }
}
