/*
 * Swaps a scatter symbol from its stop animation to its loop animation, but only after the stop
 * animation has completed. Each time the object is enabled it goes back to the stop animation and
 * clears the completion mark. The Spine Complete event sets the mark, and PlayScatterLoopAnima,
 * called periodically from outside, makes the swap once the mark is set; before that it does
 * nothing.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

namespace QUAVATO
{
    public class G73_ScatterSymbolLoopAnima : MonoBehaviour
    {
        [SerializeField]
        private SkeletonAnimation m_StopAnimaSpine = default;
        [SerializeField]
        private SkeletonAnimation m_LoopAnimaSpine = default;

        private bool m_bStopAnimaFinish = false;

        private void Start()
        {
            m_StopAnimaSpine.state.Complete += CompleteCallBack;
        }

        private void OnDestroy()
        {
            m_StopAnimaSpine.state.Complete -= CompleteCallBack;
        }

        private void OnEnable()
        {
            m_bStopAnimaFinish = false;
            m_StopAnimaSpine.gameObject.SetActive(true);
            m_LoopAnimaSpine.gameObject.SetActive(false);
        }

        private void CompleteCallBack(TrackEntry _TrackEntry)
        {
            m_bStopAnimaFinish = true;
        }

        public void PlayScatterLoopAnima()
        {
            if (m_bStopAnimaFinish)
            {
                m_StopAnimaSpine.gameObject.SetActive(false);
                m_LoopAnimaSpine.gameObject.SetActive(true);
            }
        }
    }
}
