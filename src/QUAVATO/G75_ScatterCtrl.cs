/*
 * Switches a scatter symbol's Spine animation to a looping Loop clip when the Spine event named in
 * EventName fires.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G75_ScatterCtrl : MonoBehaviour {

        [SerializeField]
        private Spine.Unity.SkeletonAnimation m_SpineAnime;
        [SerializeField]
        SpineAnimationCtrl m_AnimeCtrl;

        [Spine.Unity.SpineEvent()]
        public string EventName;
        // Use this for initialization
        void Start()
        {
            // Without a SkeletonAnimation, no event handler is subscribed.
            if (m_SpineAnime == null)
                return;

            m_SpineAnime.state.Event += HandleEvent;
        }

        private void OnDestroy()
        {
            m_SpineAnime.state.Event -= HandleEvent;
        }

        private void HandleEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            // Only the event chosen in EventName triggers the switch. The controller gets the Loop
            // name and loop flag before ResetSpineAnima is called.
            if (e.Data.Name == EventName)
            {
                m_AnimeCtrl.m_sAnimationName = "Loop";
                m_AnimeCtrl.IsLoop = true;
                m_AnimeCtrl.ResetSpineAnima();
            }
        }
    }
}
