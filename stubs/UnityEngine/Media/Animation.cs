// Stand-in for the Unity engine (Animator, Animation and their parts): keeps the parameters and the
// state asked for; no clips exist, so every state lasts one second of game time and nothing moves.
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

        class LayerState { public int hash; public float time; public float since; public float weight; }

        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly Dictionary<string, AnimatorControllerParameterType> types = new Dictionary<string, AnimatorControllerParameterType>();
        readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();
        bool playback = true;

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

        public void SetBool(string name, bool value) { Set(name, value, AnimatorControllerParameterType.Bool); }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetInteger(string name, int value) { Set(name, value, AnimatorControllerParameterType.Int); }
        public void SetTrigger(string name) { Set(name, true, AnimatorControllerParameterType.Trigger); }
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
                s.time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * StateLength;
            s.hash = stateNameHash;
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
            return new[] { new AnimatorClipInfo { clip = new AnimationClip { length = StateLength } } };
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
        public float length { get; internal set; }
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
