/*
 * Receives animation events and forwards them. The multiplier, free-spins and award end events all
 * call the same OnAnimationEnd on the magnifier controller, and the open event reaches its
 * OnStartOpen. The running event goes to the free game when one is assigned, and the running-end
 * event deactivates this object.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G61_AnimationEvent : MonoBehaviour
    {
        [SerializeField] private G61_MagnifierCtrl m_MagnifierCtrl = null;
        [SerializeField] private G61_FreeGame m_FreeGame = null;

        /// <summary>
        /// 動畫結束 - 符號連線動畫
        /// </summary>
        public void OnMultiAnimationEnd()
        {
            m_MagnifierCtrl.OnAnimationEnd();
        }
        
        /// <summary>
        /// 動畫結束 - 免費遊戲次數
        /// </summary>
        public void OnFreeSpinsAnimationEnd()
        {
            m_MagnifierCtrl.OnAnimationEnd();
        }

        /// <summary>
        /// 動畫結束 - 獎金區
        /// </summary>
        public void OnAwardAnimationEnd()
        {
            m_MagnifierCtrl.OnAnimationEnd();
        }

        /// <summary>
        /// 放大鏡開啟
        /// </summary>
        public void OnStartOpen()
        {
            m_MagnifierCtrl.OnStartOpen();
        }


        /// <summary>
        /// 福爾摩斯移動事件
        /// </summary>
        public void OnWatsonRuning()
        {
            // The free-game reference may be left unassigned, in which case the event is dropped.
            if(m_FreeGame != null)
            {
                m_FreeGame.OnWatsonRunEvent();
            }
        }

        /// <summary>
        /// 動畫結束事件
        /// </summary>
        public void OnRuningEnd()
        {
            // Deactivates the object that holds this component, along with its children.
            gameObject.SetActive(false);
        }
     }
}
