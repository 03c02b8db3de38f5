using System;
using Spine;
using Spine.Unity;
using UnityEngine;
using AnimationState = Spine.AnimationState;

namespace QUAVATO
{
    /// <summary>
    /// Plays one named Spine animation on its skeleton (track 0): the name and loop flag are set,
    /// then ResetSpineAnima starts it, optionally from a given time so several symbols stay in step.
    /// Enabling the component (from code or an Animator) starts the set animation again, from the last start time.
    /// </summary>
    public class SpineAnimationCtrl : MonoBehaviour
    {
        public SkeletonAnimation m_TargetSpine;
        public string m_sAnimationName;
        public bool IsLoop;

        /// <summary>Called with the animation's name each time an entry of track 0 completes.</summary>
        private Action<string> m_OnComplete;
        private float m_fStartTime = -1f;

        public SkeletonAnimation GetSpineAnime
        {
            get
            {
                if (m_TargetSpine == null)
                {
                    m_TargetSpine = GetComponentInChildren<SkeletonAnimation>(true);
                }
                return m_TargetSpine;
            }
        }

        protected virtual void Awake()
        {
            if (GetSpineAnime != null)
            {
                m_TargetSpine.Initialize(false);
            }
        }

        protected virtual void OnEnable()
        {
            ResetSpineAnima(m_fStartTime);
        }

        public void ResetSpineAnima()
        {
            ResetSpineAnima(-1f);
        }

        /// <summary>Starts m_sAnimationName from StartTime seconds; a negative time starts it from the beginning.</summary>
        public void ResetSpineAnima(float StartTime)
        {
            m_fStartTime = StartTime;
            AnimationState _State = GetState();
            if (_State == null || string.IsNullOrEmpty(m_sAnimationName))
            {
                return;
            }

            TrackEntry _Entry = _State.SetAnimation(0, m_sAnimationName, IsLoop);
            if (StartTime > 0f)
            {
                _Entry.TrackTime = StartTime;
            }
        }

        /// <summary>Queues an animation after the ones already on track 0.</summary>
        public void AddSpineAnima(string AnimationName, bool Loop = false, float Delay = 0f)
        {
            AnimationState _State = GetState();
            if (_State != null)
            {
                _State.AddAnimation(0, AnimationName, Loop, Delay);
            }
        }

        public void StopSpineAnima()
        {
            AnimationState _State = GetState();
            if (_State != null)
            {
                _State.ClearTracks();
            }
        }

        /// <summary>Seconds the current animation of track 0 has played (0 when none plays).</summary>
        public float GetAnimationTime()
        {
            AnimationState _State = GetState();
            TrackEntry _Entry = _State != null ? _State.GetCurrent(0) : null;
            return _Entry != null ? _Entry.TrackTime : 0f;
        }

        public bool CheckSpineAnimaExist(string AnimationName)
        {
            return GetSpineAnime != null && !string.IsNullOrEmpty(AnimationName)
                && GetSpineAnime.Skeleton.Data.FindAnimation(AnimationName) != null;
        }

        /// <summary>Replaces the completion callback; null removes it.</summary>
        public void SetCompleteEvent(Action<string> CallBack)
        {
            m_OnComplete = CallBack;
        }

        private AnimationState GetState()
        {
            if (GetSpineAnime == null)
            {
                return null;
            }

            AnimationState _State = m_TargetSpine.AnimationState;
            _State.Complete -= OnSpineComplete;
            _State.Complete += OnSpineComplete;
            return _State;
        }

        private void OnSpineComplete(TrackEntry Entry)
        {
            if (m_OnComplete != null && Entry.Animation != null)
            {
                m_OnComplete(Entry.Animation.Name);
            }
        }
    }
}
