/*
 * Spine scatter animation that plays "in" each time it is enabled. When an animation completes,
 * Event_AppearEnd is raised if it is set; otherwise a finished "in" switches to a looping "Loop".
 * Disabling clears the listener, so each enable needs a new subscription.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

namespace QUAVATO
{
    public class G110_ScatterAnimeCtrl : MonoBehaviour
    {
        public System.Action Event_AppearEnd;

        [SerializeField]
        private SkeletonGraphic m_Target;

        private void Awake()
        {
            // Builds the skeleton's AnimationState if it is missing, so the Complete subscription
            // below has a target.
            if(m_Target.AnimationState == null)
            {
                m_Target.Initialize(true);
            }
            m_Target.AnimationState.Complete += AppearEnd;
        }

        private void OnDestroy()
        {
            m_Target.AnimationState.Complete -= AppearEnd;
        }

        private void OnDisable()
        {
            Event_AppearEnd = null;
        }

        private void OnEnable()
        {
            m_Target.AnimationState.SetAnimation(0, "in", false);
            // Update(0) applies the new animation's first pose immediately.
            m_Target.Update(0);
        }

        private void AppearEnd(TrackEntry Entry)
        {
            if(Event_AppearEnd != null)
            {
                Event_AppearEnd();
            }
            else
            {
                if(Entry.Animation.Name == "in")
                {
                    m_Target.AnimationState.SetAnimation(0, "Loop", true);
                    m_Target.Update(0);
                }
            }
        }
    }
}
