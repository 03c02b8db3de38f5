/*
 * Switches two groups of scene objects on or off together, with each group driven by its own
 * public method. Toggling the m_MGObj group also notifies subscribers.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// COPY. 遊戲轉場控制
    /// </summary>
    public class G96_GameTransitionCtrl : MonoBehaviour
    {
        /// <summary>
        /// Raised after every m_MGObj object has been set, with the same flag, so listeners see the
        /// new state.
        /// </summary>
        public Action<bool> Event_ActiveMGObj;
        [SerializeField]
        private GameObject[] m_MGObj;
        [SerializeField]
        private GameObject[] m_SGObj;

        public void ActiveMGObj(bool _active)
        {
            for (int i = 0; i < m_MGObj.Length; i++)
            {
                m_MGObj[i].SetActive(_active);
            }
            if (Event_ActiveMGObj != null)
            {
                Event_ActiveMGObj(_active);
            }
        }

        public void ActiveSGObj(bool _active)
        {
            for (int i = 0; i < m_SGObj.Length; i++)
            {
                m_SGObj[i].SetActive(_active);
            }
        }
    }
}
