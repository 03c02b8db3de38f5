/*
 * Relays two animation moments to listeners: DoorOpenOver invokes m_DoorOpenEvent and ShowBobUp
 * invokes m_OpenStartEvent. Each call does nothing when no listener is assigned, so subscribers
 * must attach before either method runs.
 */
using System;
using UnityEngine;

namespace FH_FishBoat
{
    /// <summary>
    /// 漁船動畫控制
    /// </summary>
    public class FH_FishBoatBoardAniCtrl : MonoBehaviour
    {
        #region ----- Event -----
        /// <summary>
        /// 船門打開事件
        /// </summary>
        public Action m_DoorOpenEvent;

        public Action m_OpenStartEvent;
        #endregion

        #region ----- Function -----
        /// <summary>
        /// 船門打開結束
        /// </summary>
        public void DoorOpenOver()
        {
            if (m_DoorOpenEvent != null)
                m_DoorOpenEvent();
        }

        /// <summary>
        /// 讓物件變大出現
        /// </summary>
        public void ShowBobUp()
        {
            if (m_OpenStartEvent != null)
                m_OpenStartEvent();
        }
        #endregion
    }
}
