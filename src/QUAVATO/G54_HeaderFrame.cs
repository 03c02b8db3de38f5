/*
 * Drives the two side frames of a header bar, whose heights can be stretched to a requested value
 * and later reset to a single height captured in Awake from the left frame. Two flags keep either
 * frame visible even when nothing is requested, and they also add that captured height on top of
 * any growth. Hide restores both heights and deactivates the whole object, while Show only
 * reapplies the flag-driven visibility and leaves heights and the object's own active state as
 * they are.
 */
using UnityEngine;

namespace QUAVATO{
    public class G54_HeaderFrame : MonoBehaviour{
        [SerializeField] private UISprite m_LeftFrame;
        [SerializeField] private UISprite m_RightFrame;

        [SerializeField] private bool m_IsAlwaysShowLeft;
        [SerializeField] private bool m_IsAlwaysShowRight;

        /// <summary>
        /// Read only from the left frame, but used as the reset height for both frames.
        /// </summary>
        private int m_OriginHeight;
        #region Unity function
        private void Awake(){
            m_OriginHeight = m_LeftFrame.height;
        }
        #endregion
        // 單機遊戲入口用
        public void MainGameMode(){
            gameObject.SetActive(false);
        }
        // 單機遊戲入口用
        public void FreeGameMode(){
            // Activating first lets Awake run if it has not yet, so m_OriginHeight is set before
            // Hide reads it.
            gameObject.SetActive(true);
            Hide();
        }
        public void Hide(){
            m_LeftFrame.gameObject.SetActive(m_IsAlwaysShowLeft);
            m_RightFrame.gameObject.SetActive(m_IsAlwaysShowRight);           

            m_LeftFrame.height =m_OriginHeight;
            m_RightFrame.height = m_OriginHeight;

            gameObject.SetActive(false);
        }
        public void Show(){
            m_LeftFrame.gameObject.SetActive(m_IsAlwaysShowLeft);
            m_RightFrame.gameObject.SetActive(m_IsAlwaysShowRight);
        }
        public void GrowLeftFrameUp(int LeftHeight){
            m_LeftFrame.gameObject.SetActive( LeftHeight > 0 || m_IsAlwaysShowLeft );
            if(LeftHeight > 0){
                // Example: LeftHeight 50 gives height 60, then 90 if always-show is on and the
                // origin height is 30. With LeftHeight 0 the height is not reset first, so the
                // origin height is added to whatever height the frame already had.
                m_LeftFrame.height = LeftHeight + 10;
            }
            m_LeftFrame.height += (m_IsAlwaysShowLeft ? m_OriginHeight : 0);  
        }
        public void GrowRightFrameUp( int RightHeight ){
            // Mirrors GrowLeftFrameUp for the right frame.
            m_RightFrame.gameObject.SetActive( RightHeight > 0 || m_IsAlwaysShowRight );
            if(RightHeight>0){
               m_RightFrame.height = RightHeight + 10;
            }
            m_RightFrame.height += (m_IsAlwaysShowRight ? m_OriginHeight : 0);
        }
    }
}
