// Stand-in for the Spine runtime's Unity part (namespace Spine.Unity): SkeletonDataAsset,
// SkeletonRenderer, SkeletonAnimation, SkeletonGraphic and the SpineEvent inspector attribute.
// Initialize (run from Awake, as in the runtime) makes the skeleton and the animation state from the
// data asset (an empty stand-in data set when none is assigned); Update moves the state on by
// Time.deltaTime * timeScale every frame. Nothing is drawn.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        SkeletonData m_Data;
        AnimationStateData m_StateData;

        public SkeletonData GetSkeletonData(bool quiet) => m_Data ?? (m_Data = new SkeletonData { Name = name });
        public AnimationStateData GetAnimationStateData() => m_StateData ?? (m_StateData = new AnimationStateData(GetSkeletonData(true)));
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        [NonSerialized] public bool valid;
        [NonSerialized] public Skeleton skeleton;

        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;
        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }

        protected AnimationStateData StateData
            => skeletonDataAsset != null ? skeletonDataAsset.GetAnimationStateData() : m_OwnData ?? (m_OwnData = new AnimationStateData(new SkeletonData()));
        AnimationStateData m_OwnData;

        public virtual void Awake() => Initialize(false);

        /// <summary>Makes the skeleton (and, in subclasses, the state); overwrite makes them again.</summary>
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            skeleton = new Skeleton(StateData.SkeletonData);
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeleton.SetSkin(initialSkinName);
            valid = true;
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [NonSerialized] public AnimationState state;
        public float timeScale = 1f;
        public bool loop;
        [SerializeField] string _animationName;

        public AnimationState AnimationState { get { Initialize(false); return state; } }

        /// <summary>The animation on track 0; setting it plays that animation (looping as loop says).</summary>
        public string AnimationName
        {
            get => state?.GetCurrent(0)?.Animation?.Name ?? _animationName;
            set
            {
                _animationName = value;
                if (state == null) return;
                if (string.IsNullOrEmpty(value)) state.ClearTracks();
                else state.SetAnimation(0, value, loop);
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            base.Initialize(overwrite);
            state = new AnimationState(StateData);
            if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
        }

        void Update() => Update(Time.deltaTime);

        public virtual void Update(float deltaTime)
        {
            if (!valid || state == null) return;
            state.Update(deltaTime * timeScale);
        }
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;
        AnimationState m_State;

        public AnimationState AnimationState => m_State;

        void Awake() => Initialize(false);

        /// <summary>Makes the animation state (again when overwrite).</summary>
        public void Initialize(bool overwrite)
        {
            if (m_State != null && !overwrite) return;
            m_State = new AnimationState(skeletonDataAsset != null ? skeletonDataAsset.GetAnimationStateData() : new AnimationStateData(new SkeletonData()));
        }

        void Update() => Update(Time.deltaTime);

        public virtual void Update(float deltaTime)
        {
            if (m_State != null) m_State.Update(deltaTime * timeScale);
        }
    }

    /// <summary>Inspector attribute: the string field names an event of the skeleton.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineEvent : PropertyAttribute
    {
    }
}
