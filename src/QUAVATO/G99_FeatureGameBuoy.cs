/*
 * Tracks one buoy icon's last triggered animation. Other code uses it to ask whether the buoy is
 * visible and to re-trigger the PreWin and Reach states.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G99_FeatureGameBuoy : MonoBehaviour
    {
        public enum BuoyAnimaName
        {
            Appear,
            Stay,
            PreWin,
            Reach,
            Disappear,
        }

        [SerializeField]
        private Animator m_Animator;
        /// <summary>
        /// Starts as Disappear, so a new buoy reports IsShow false.
        /// </summary>
        private BuoyAnimaName m_CurrentBuoyAnimaName = BuoyAnimaName.Disappear;

        public void PlayAnima(BuoyAnimaName _AnimaName)
        {
            m_CurrentBuoyAnimaName = _AnimaName;
            // The trigger name is the enum member's name, so the Animator needs a trigger named
            // after each member.
            m_Animator.SetTrigger(_AnimaName.ToString());
        }

        public bool IsShow()
        {
            if (m_CurrentBuoyAnimaName == BuoyAnimaName.Appear || 
                m_CurrentBuoyAnimaName == BuoyAnimaName.PreWin || 
                m_CurrentBuoyAnimaName == BuoyAnimaName.Reach ||
                m_CurrentBuoyAnimaName == BuoyAnimaName.Stay)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only PreWin and Reach are re-triggered; Appear, Stay and Disappear are left as they are.
        /// </summary>
        public void ReplayCurrentAnima()
        {
            if (m_CurrentBuoyAnimaName == BuoyAnimaName.PreWin || m_CurrentBuoyAnimaName == BuoyAnimaName.Reach)
            {
                PlayAnima(m_CurrentBuoyAnimaName);
            }
        }
    }
}
