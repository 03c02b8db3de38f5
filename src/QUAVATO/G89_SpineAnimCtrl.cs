/*
 * Adds to the Spine animation controller one optional callback that is raised on every Spine event
 * of the target skeleton. ResetSpineAnima detaches the handler and calls the base reset with 0
 * before attaching the new callback. The handler is therefore subscribed at most once, and a null
 * callback leaves it detached.
 */
using UnityEngine;
using Spine;

namespace QUAVATO
{
    public class G89_SpineAnimCtrl : SpineAnimationCtrl
    {
        public System.Action Event_OnSpineEvent = null;

        public void ResetSpineAnima(System.Action EventCallBack)
        {
            Event_OnSpineEvent = null;
            m_TargetSpine.state.Event -= OnSpineEventHandler;
            ResetSpineAnima(0f);

            if(EventCallBack != null)
            {
                Event_OnSpineEvent = EventCallBack;
                m_TargetSpine.state.Event += OnSpineEventHandler;
            }
        }

        private void OnSpineEventHandler(TrackEntry trackEntry, Spine.Event e)
        {
            if (Event_OnSpineEvent != null)
            {
                Event_OnSpineEvent();
            }
        }
    }
}
