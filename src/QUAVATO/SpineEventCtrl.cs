/*
 * Subscribes to the Spine AnimationState's Event on enable, forwards each event's name to
 * Event_OnEvent, and unsubscribes on disable.
 */
using System;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>Passes on the keyed events of the skeleton on its object, by event name.</summary>
    public class SpineEventCtrl : MonoBehaviour
    {
        public Action<string> Event_OnEvent;

        [SerializeField]
        private SkeletonAnimation m_TargetSpine;

        private void OnEnable()
        {
            if (m_TargetSpine == null)
            {
                // Falls back to the first SkeletonAnimation among the children, inactive ones
                // included.
                m_TargetSpine = GetComponentInChildren<SkeletonAnimation>(true);
            }
            if (m_TargetSpine != null)
            {
                // Removing before adding keeps a repeat enable from subscribing twice.
                m_TargetSpine.AnimationState.Event -= OnSpineEvent;
                m_TargetSpine.AnimationState.Event += OnSpineEvent;
            }
        }

        private void OnDisable()
        {
            if (m_TargetSpine != null && m_TargetSpine.state != null)
            {
                m_TargetSpine.state.Event -= OnSpineEvent;
            }
        }

        private void OnSpineEvent(TrackEntry Entry, Spine.Event e)
        {
            if (Event_OnEvent != null)
            {
                // Only the event's name is forwarded; the track entry and the event's values are
                // dropped.
                Event_OnEvent(e.Data.Name);
            }
        }
    }
}
