/*
 * Hides its own game object whenever any animation on the target Spine skeleton completes.
 */
namespace QUAVATO
{
    using UnityEngine;
    using Spine;
    using Spine.Unity;

    public class G96_BingoBoardCtrl : MonoBehaviour
    {
        [SerializeField]
        protected SkeletonAnimation m_TargetSpine;

        private void OnDestroy()
        {
            if (m_TargetSpine.state == null)
            {
                m_TargetSpine.Initialize(true);
            }
            m_TargetSpine.state.Complete -= BoardEnd;
        }

        void Awake()
        {
            // Builds the skeleton state if it is missing, so the Complete event can be subscribed.
            if (m_TargetSpine.state == null)
            {
                m_TargetSpine.Initialize(true);
            }
            m_TargetSpine.state.Complete += BoardEnd;
        }

        private void BoardEnd(Spine.TrackEntry Entry)
        {
            this.gameObject.SetActive(false);
        }
    }
}
