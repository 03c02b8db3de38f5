// Stand-in for the Unity engine: MonoBehaviour (coroutines, Invoke); its messages (Awake, Start, Update...)
// are found by reflection and run by the frame loop in Engine.cs.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_EnabledCalled;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var r = m.Invoke(this, value == null ? null : new[] { value }) as IEnumerator;
            return r == null ? null : Engine.StartCoroutine(this, r, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.m_Root == routine && routine != null);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine && routine != null);
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.m_MethodName == methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
        public bool IsInvoking() => Engine.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
    }

    public class YieldInstruction { }

    /// <summary>Handle of a running coroutine.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal System.Collections.Generic.List<IEnumerator> m_Stack = new System.Collections.Generic.List<IEnumerator>();
        internal string m_MethodName;
        internal bool m_Done;
        internal object m_Wait;
        internal double m_WaitUntil;
        internal int m_YieldFrame;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>Waits while keepWaiting is true (checked once a frame after Update).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_End;
        public float waitTime { get; set; }
        /// <summary>
        /// The end time is fixed at construction, so the wait runs from creation rather than from
        /// the yield, and setting waitTime afterwards changes nothing; Unity's version reads
        /// waitTime and starts timing when the wait is first checked.
        /// </summary>
        public WaitForSecondsRealtime(float time) { waitTime = time; m_End = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < m_End;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly System.Func<bool> m_Predicate;
        public WaitUntil(System.Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly System.Func<bool> m_Predicate;
        public WaitWhile(System.Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    /// <summary>A background operation; subclasses (web requests, scene loads) call Complete() when done.</summary>
    public class AsyncOperation : YieldInstruction
    {
        bool m_IsDone;
        float m_Progress;
        System.Action<AsyncOperation> m_Completed;
        public bool isDone => m_IsDone;
        public float progress { get { return m_IsDone ? 1f : m_Progress; } protected internal set { m_Progress = value; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event System.Action<AsyncOperation> completed
        {
            add { if (m_IsDone) value?.Invoke(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }
        /// <summary>Marks the operation done and raises completed (once).</summary>
        protected internal void Complete()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            var c = m_Completed; m_Completed = null;
            try { c?.Invoke(this); } catch (System.Exception e) { Debug.LogException(e); }
        }
    }
}
