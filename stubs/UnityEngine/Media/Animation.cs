// Stand-in for the Unity engine (Animator, Animation and their parts): keeps the parameters and the
// state asked for; no clips exist, so every state lasts one second of game time and nothing moves. The host
// may give a state the clip the art's controller plays there with its events (AnimationEvent: a method sent,
// as Unity does, to the animator's object's components as the state's time passes the event's time, checked
// each frame after Update), a bool parameter that takes the animator into a state (an any-state transition), and the
// state it starts in each time its object becomes active.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; internal set; }
        public AnimatorControllerParameterType type { get; internal set; }
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float time;

        public float normalizedTime { get { return time / Animator.StateLength; } }
        public float length { get { return Animator.StateLength; } }
        public bool IsName(string name)
        {
            return Animator.StringToHash(name) == hash || Animator.StringToHash(name.Substring(name.LastIndexOf('.') + 1)) == hash;
        }
        public bool IsTag(string tag) { return false; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        internal const float StateLength = 1f;

        class LayerState { public int hash; public float time; public float since; public float weight; public float fired = -1f; }

        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly Dictionary<string, AnimatorControllerParameterType> types = new Dictionary<string, AnimatorControllerParameterType>();
        readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();
        bool playback = true;
        readonly Dictionary<int, AnimationClip> clips = new Dictionary<int, AnimationClip>();
        readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
        string entry;
        bool wasActive;
        internal static readonly List<Animator> s_WithEvents = new List<Animator>();

        public float speed { get; set; } = 1f;
        public bool isInitialized { get { return gameObject.activeInHierarchy; } }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var list = new List<AnimatorControllerParameter>();
                foreach (var kv in types) list.Add(new AnimatorControllerParameter { name = kv.Key, type = kv.Value });
                return list.ToArray();
            }
        }

        public int parameterCount { get { return types.Count; } }

        public static int StringToHash(string name) { return name == null ? 0 : name.GetHashCode(); }

        void Set(string name, object value, AnimatorControllerParameterType type) { values[name] = value; types[name] = type; }
        T Get<T>(string name) { object v; return values.TryGetValue(name, out v) && v is T ? (T)v : default(T); }

        public void SetBool(string name, bool value)
        {
            Set(name, value, AnimatorControllerParameterType.Bool);
            string state;
            if (value && transitions.TryGetValue(name, out state)) Play(state);
        }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetInteger(string name, int value) { Set(name, value, AnimatorControllerParameterType.Int); }
        public void SetTrigger(string name)
        {
            Set(name, true, AnimatorControllerParameterType.Trigger);
            string state;
            if (transitions.TryGetValue(name, out state)) { values[name] = false; Play(state); } // the transition takes (uses up) the trigger
        }
        public void ResetTrigger(string name) { Set(name, false, AnimatorControllerParameterType.Trigger); }

        LayerState Layer(int layer)
        {
            if (layer < 0) layer = 0;
            LayerState s;
            if (!layers.TryGetValue(layer, out s)) layers[layer] = s = new LayerState { since = Time.time, weight = layer == 0 ? 1f : 0f };
            return s;
        }

        /// <summary>Brings the layer's state time up to now (game time times speed, while enabled and playing).</summary>
        LayerState Advance(int layer)
        {
            var s = Layer(layer);
            if (enabled && playback) s.time += (Time.time - s.since) * speed;
            s.since = Time.time;
            return s;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var s = Advance(layer);
            if (s.hash != stateNameHash || !float.IsNegativeInfinity(normalizedTime))
            {
                s.time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * StateLength;
                s.fired = s.time > 0f ? s.time : -1f; // a state played from its start fires its events at time 0 too
            }
            s.hash = stateNameHash;
            if (clips.ContainsKey(stateNameHash) && !s_WithEvents.Contains(this)) s_WithEvents.Add(this);
        }

        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity)
        {
            Play(stateName, layer, float.IsNegativeInfinity(fixedTime) ? fixedTime : fixedTime / StateLength);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName, -1, 0f); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var s = Advance(layerIndex);
            return new AnimatorStateInfo { hash = s.hash, time = s.time };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            AnimationClip clip;
            return new[] { new AnimatorClipInfo { clip = clips.TryGetValue(Advance(layerIndex).hash, out clip) ? clip : new AnimationClip() } };
        }

        /// <summary>The host's part (the art's controller; not a Unity API): the clip the state plays, with its events.</summary>
        public void SetStateClip(string state, AnimationClip clip) { clips[StringToHash(state)] = clip; }
        /// <summary>The host's part (not a Unity API): the bool parameter set true, or the trigger set, takes the animator into the state.</summary>
        public void SetTransition(string boolParameter, string state) { transitions[boolParameter] = state; }
        /// <summary>The host's part (not a Unity API): the state the animator (not a copy of it) plays from its start when its object becomes active.</summary>
        public void SetDefaultState(string state) { entry = state; if (!s_WithEvents.Contains(this)) s_WithEvents.Add(this); }

        /// <summary>The frame's animation events: each playing state's clip events whose time the state passed since the last frame
        /// (while the animator's object is active and it is enabled), sent to the object's components.</summary>
        internal static void FireEvents()
        {
            foreach (var a in s_WithEvents.ToArray())
            {
                if (a.m_Destroyed) { s_WithEvents.Remove(a); continue; }
                bool active = a.isActiveAndEnabled;
                if (a.entry != null && active && !a.wasActive) a.Play(a.entry, 0, 0f);
                a.wasActive = active;
                foreach (var layer in new List<int>(a.layers.Keys))
                {
                    var s = a.Advance(layer);
                    float from = s.fired;
                    int hash = s.hash;
                    s.fired = s.time;
                    AnimationClip clip;
                    if (!a.isActiveAndEnabled || a.m_GameObject.m_Transform.root.m_GameObject.m_Blank || !a.clips.TryGetValue(hash, out clip)) continue;
                    foreach (var e in clip.events)
                        if (e.time > from && e.time <= s.time && s.hash == hash && a.isActiveAndEnabled) Send(a.m_GameObject, e, clip);
                }
            }
        }

        /// <summary>As Unity: the method of the event's name on each of the object's components, taking nothing, the event, or its
        /// parameter of the method's type (float, int or an enum, string, object).</summary>
        static void Send(GameObject go, AnimationEvent e, AnimationClip clip)
        {
            bool any = false;
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                var m = Engine.FindMethod(mb.GetType(), e.functionName, 1);
                object[] args = null;
                if (m != null)
                {
                    var t = m.GetParameters()[0].ParameterType;
                    args = new[] { t == typeof(AnimationEvent) ? e : t == typeof(float) ? e.floatParameter : t == typeof(int) ? e.intParameter
                        : t.IsEnum ? Enum.ToObject(t, e.intParameter) : t == typeof(string) ? e.stringParameter : (object)e.objectReferenceParameter };
                }
                else m = Engine.FindMethod(mb.GetType(), e.functionName, 0);
                if (m == null) continue;
                any = true;
                Engine.Invoke(mb, m, args);
            }
            if (!any) Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + clip.name + "' on object '" + go.name + "' has no receiver!");
        }

        /// <summary>Any state name may be played here, so every state exists.</summary>
        public bool HasState(int layerIndex, int stateID) { return true; }

        public void SetLayerWeight(int layerIndex, float weight) { Layer(layerIndex).weight = weight; }

        /// <summary>Steps the animator by deltaTime seconds.</summary>
        public void Update(float deltaTime) { foreach (var key in new List<int>(layers.Keys)) Advance(key).time += deltaTime * speed; }

        public void Rebind() { layers.Clear(); }
        public void Stop() { StartPlayback(); }
        public void StartPlayback() { foreach (var key in new List<int>(layers.Keys)) Advance(key); playback = false; }
        public void StopPlayback() { foreach (var key in new List<int>(layers.Keys)) Advance(key); playback = true; }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; internal set; } = Animator.StateLength;
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
        public void AddEvent(AnimationEvent evt) { var l = new List<AnimationEvent>(events) { evt }; events = l.ToArray(); }
    }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }

    public sealed class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
    }

    /// <summary>Legacy animation: remembers the clip asked for; no clips are loaded, so it holds no states.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        string playing;

        public bool isPlaying { get { return playing != null; } }

        public bool Play() { playing = ""; return true; }
        public bool Play(string animation) { playing = animation; return true; }
        public void CrossFade(string animation, float fadeLength) { playing = animation; }
        public void Stop() { playing = null; }
        public void Rewind() { }

        public IEnumerator GetEnumerator() { return states.GetEnumerator(); }
    }
}
