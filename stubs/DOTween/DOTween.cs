// Stand-in for the DOTween library (DG.Tweening): tweens, sequences, DOTween/DOVirtual statics.
// Tweens run on the engine stand-in's clock: a hidden MonoBehaviour on a DontDestroyOnLoad GameObject
// advances every live tween by Time.deltaTime (Time.unscaledDeltaTime with SetUpdate(true), the fixed
// step with UpdateType.Fixed); they apply eased values, loop, and set their end value and call
// OnComplete when their time is up. Sequences run their children by insert time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum LoopType { Restart, Yoyo }
    public enum UpdateType { Normal, Fixed }
    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Full3D, TopDown2D }

    public abstract class Tween
    {
        public object id;
        public object target;
        public float timeScale = 1f;

        internal float duration, delay, elapsed;
        internal int loops = 1, completedLoops, loopIndex;
        internal LoopType loopType;
        internal Ease easeType = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool autoKill = true, isIndependentUpdate = DOTween.defaultTimeScaleIndependent, isFixedUpdate;
        internal bool active = true, isPlaying = true, started, completed;
        internal Sequence parent;
        internal TweenCallback onStart, onPlay, onUpdate, onStepComplete, onComplete, onKill;

        protected Tween(float duration) { this.duration = Mathf.Max(0f, duration); DOTween.Register(this); }

        internal float FullDuration => delay + duration * Math.Max(1, loops);
        internal float Fraction(float t)
            => duration <= 0f ? 1f : easeCurve != null ? easeCurve.Evaluate(t / duration) : EaseFunctions.Evaluate(easeType, t / duration);

        /// <summary>Called once, when the delay is over: captures start values.</summary>
        internal virtual void Startup() { }
        /// <summary>Applies the state at time t inside loop number loop (0-based).</summary>
        internal abstract void ApplyTime(float t, int loop);

        internal void Advance(float dt)
        {
            if (active && isPlaying && !completed) Goto(elapsed + dt);
        }

        /// <summary>Moves to elapsed time e (delay included), firing the callbacks passed on the way.</summary>
        internal void Goto(float e)
        {
            elapsed = e;
            if (e < delay) return;
            if (!started)
            {
                started = true;
                Startup();
                onPlay?.Invoke();
                onStart?.Invoke();
                if (!active) return;
            }
            float t = e - delay;
            bool done = loops >= 0 && t >= duration * loops;
            int n; float lt;
            if (done) { n = loops; lt = loopType == LoopType.Yoyo && n % 2 == 0 && n > 0 ? 0f : duration; }
            else if (duration <= 0f) { n = 0; lt = 0f; }
            else
            {
                n = (int)(t / duration);
                lt = t - n * duration;
                if (loopType == LoopType.Yoyo && n % 2 == 1) lt = duration - lt;
            }
            ApplyTime(lt, done ? Math.Max(0, n - 1) : n);
            while (completedLoops < n && active) { completedLoops++; onStepComplete?.Invoke(); }
            if (!active) return;
            onUpdate?.Invoke();
            if (done && !completed)
            {
                completed = true;
                onComplete?.Invoke();
                if (autoKill && parent == null) this.Kill();
            }
        }

        internal void CompleteNow()
        {
            if (!active || completed) return;
            Goto(delay + duration * (loops < 0 ? completedLoops + 1 : loops));
            if (active && !completed)
            {
                completed = true;
                onComplete?.Invoke();
                if (autoKill && parent == null) this.Kill();
            }
        }

        internal void Rewind(bool includeDelay)
        {
            if (started) ApplyTime(0f, 0);
            elapsed = includeDelay ? 0f : delay;
            completedLoops = 0;
            completed = false;
        }

        internal void KillTween(bool complete)
        {
            if (!active) return;
            if (complete) CompleteNow();
            if (!active) return;
            active = false;
            DOTween.Unregister(this);
            OnKilled();
            onKill?.Invoke();
        }
        internal virtual void OnKilled() { }

        public void Restart(bool includeDelay = true)
        {
            if (!active) return;
            Rewind(includeDelay);
            isPlaying = true;
        }
        public bool IsActive() => active;
        public bool IsPlaying() => active && isPlaying && !completed;
        public bool IsComplete() => completed;
        /// <summary>
        /// With infinite loops (loops below 0), this stub returns the duration of one loop. DOTween
        /// itself returns infinity when includeLoops is true.
        /// </summary>
        public float Duration(bool includeLoops = true) => includeLoops && loops > 0 ? duration * loops : duration;
        public float Elapsed(bool includeLoops = true)
        {
            float t = Mathf.Max(0f, elapsed - delay);
            return includeLoops || duration <= 0f ? t : t - duration * (int)(t / duration);
        }

        /// <summary>Yield instruction that waits until the tween completes or is killed.</summary>
        public CustomYieldInstruction WaitForCompletion() => new WaitForTween(this);

        sealed class WaitForTween : CustomYieldInstruction
        {
            readonly Tween m_Tween;
            public WaitForTween(Tween t) { m_Tween = t; }
            public override bool keepWaiting => m_Tween.active && !m_Tween.completed;
        }

        internal bool Matches(object idOrTarget)
            => idOrTarget != null && (ReferenceEquals(this, idOrTarget) || Equals(id, idOrTarget) || Equals(target, idOrTarget));
    }

    /// <summary>A tween of one value: startup captures the start, apply sets the eased value.</summary>
    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;
        internal Action makeFrom;

        internal Tweener(float duration) : base(duration) { }

        internal override void Startup() => startup?.Invoke();
        internal override void ApplyTime(float t, int loop) => apply?.Invoke(Fraction(t));

        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, object target = null)
        {
            var tw = new Tweener(duration) { target = target };
            T start = default, end = endValue;
            bool isFrom = false;
            tw.startup = () => { if (!isFrom) start = getter(); };
            tw.apply = f => setter(lerp(start, end, f));
            tw.makeFrom = () => { isFrom = true; start = end; end = getter(); setter(start); };
            return tw;
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item { public float at; public Tween tween; public TweenCallback callback; public bool fired; }
        readonly List<Item> m_Items = new List<Item>();
        float m_LastStart;
        int m_AppliedLoop;

        internal Sequence() : base(0f) { }

        Sequence Add(float at, Tween t, TweenCallback cb)
        {
            if (t != null)
            {
                if (!t.active || t.parent != null) return this;
                t.parent = this;
                DOTween.Unregister(t);
                duration = Mathf.Max(duration, at + t.FullDuration);
            }
            m_Items.Add(new Item { at = at, tween = t, callback = cb });
            return this;
        }

        public Sequence Append(Tween t) { m_LastStart = duration; return Add(duration, t, null); }
        public Sequence Join(Tween t) => Add(m_LastStart, t, null);
        public Sequence Insert(float atPosition, Tween t) { m_LastStart = atPosition; return Add(atPosition, t, null); }
        public Sequence AppendInterval(float interval) { duration += Mathf.Max(0f, interval); return this; }
        public Sequence AppendCallback(TweenCallback callback) => Add(duration, null, callback);

        internal override void ApplyTime(float t, int loop)
        {
            if (loop != m_AppliedLoop)
            {
                if (loopType == LoopType.Restart)
                {
                    Run(duration);
                    for (int i = m_Items.Count - 1; i >= 0; i--)
                    {
                        m_Items[i].fired = false;
                        m_Items[i].tween?.Rewind(true);
                    }
                }
                m_AppliedLoop = loop;
            }
            Run(t);
        }

        void Run(float t)
        {
            foreach (var it in m_Items.ToArray())
            {
                if (!active) return;
                if (t < it.at) continue;
                if (it.tween != null) { if (it.tween.active) it.tween.Goto(t - it.at); }
                else if (!it.fired) { it.fired = true; it.callback?.Invoke(); }
            }
        }

        internal override void OnKilled()
        {
            foreach (var it in m_Items)
                if (it.tween != null && it.tween.active) { it.tween.active = false; it.tween.onKill?.Invoke(); }
        }
    }

    public static class DOTween
    {
        public static bool defaultTimeScaleIndependent;

        static readonly List<Tween> s_Tweens = new List<Tween>();
        static Runner s_Runner;

        sealed class Runner : MonoBehaviour
        {
            void Update() => Step(false);
            void FixedUpdate() => Step(true);
            void OnDestroy() { if (s_Runner == this) { s_Runner = null; s_Tweens.Clear(); } }
        }

        internal static void Register(Tween t)
        {
            if (s_Runner == null)
            {
                s_Tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<Runner>();
            }
            s_Tweens.Add(t);
        }
        internal static void Unregister(Tween t) => s_Tweens.Remove(t);

        static void Step(bool fixedStep)
        {
            foreach (var t in s_Tweens.ToArray())
            {
                if (t.isFixedUpdate != fixedStep || !t.active) continue;
                float dt = fixedStep ? Time.fixedDeltaTime : t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                t.Advance(dt * t.timeScale);
            }
        }

        static List<Tween> Find(object idOrTarget)
        {
            var r = new List<Tween>();
            foreach (var t in s_Tweens) if (t.active && t.Matches(idOrTarget)) r.Add(t);
            return r;
        }

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Tweener.Make(getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f);
        public static Tweener To(DOGetter<double> getter, DOSetter<double> setter, double endValue, float duration)
            => Tweener.Make(getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f);
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => Tweener.Make(getter, setter, endValue, duration, (a, b, f) => (int)Math.Round(a + (b - a) * (double)f));
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Tweener.Make(getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f);
        /// <summary>Virtual tween: calls setter with the value going from startValue to endValue.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float v = startValue;
            return To(() => v, x => { v = x; setter(x); }, endValue, duration);
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            var l = Find(targetOrId);
            foreach (var t in l) t.Kill(complete);
            return l.Count;
        }
        public static int KillAll(bool complete = false)
        {
            var l = new List<Tween>(s_Tweens);
            foreach (var t in l) t.Kill(complete);
            return l.Count;
        }
        public static int Complete(object targetOrId)
        {
            var l = Find(targetOrId);
            foreach (var t in l) t.CompleteNow();
            return l.Count;
        }
        public static int Pause(object targetOrId)
        {
            var l = Find(targetOrId);
            foreach (var t in l) t.Pause();
            return l.Count;
        }
        public static int Restart(object targetOrId, bool includeDelay = true)
        {
            var l = Find(targetOrId);
            foreach (var t in l) t.Restart(includeDelay);
            return l.Count;
        }
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (var t in Find(targetOrId))
                if (!t.completed && (!alsoCheckIfIsPlaying || t.isPlaying)) return true;
            return false;
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls callback after delay seconds (unscaled time unless isTimeScaleIndependent is false).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool isTimeScaleIndependent = true)
        {
            var t = new Tweener(delay) { easeType = Ease.Linear, isIndependentUpdate = isTimeScaleIndependent };
            t.onStepComplete = callback;
            return t;
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float v = from;
            return DOTween.To(() => v, x => { v = x; onVirtualUpdate(x); }, to, duration);
        }
    }
}
