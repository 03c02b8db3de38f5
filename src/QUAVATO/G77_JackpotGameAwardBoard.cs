/*
 * Shows the award panel for one picked jackpot tier. ShowBoard shows the item at the given index
 * with its value and enables the close button; OnClick starts that item's exit animation. When the
 * item reports its exit finished, OnItemExit hides it and raises Event_Exit. m_AwardIndex is -1
 * whenever no item is showing, so clicks then do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G77_JackpotGameAwardBoard : MonoBehaviour
    {
        public System.Action Event_Exit;

        [SerializeField] private Button m_Button;

        [SerializeField] private G77_JackpotGameAwardItem[] m_ItemAry;

        private int m_AwardIndex = -1;

        private void OnDestroy()
        {
            // Loops over a fixed four items, so m_ItemAry must hold at least four entries.
            for (int i = 0; i < 4; i++)
            {
                m_ItemAry[i].Event_Exit -= OnItemExit;
            }
        }

        #region Initialize
        public void Init()
        {
            m_AwardIndex = -1;
            m_Button.gameObject.SetActive(false);
            for (int i = 0; i < 4; i++)
            {
                m_ItemAry[i].Init();
                m_ItemAry[i].Event_Exit += OnItemExit;
                m_ItemAry[i].HideBoard();
            }
        }
        #endregion

        #region Extend
        public void HideBoard()
        {
            for (int i = 0; i < 4; i++)
            {
                m_ItemAry[i].HideBoard();
            }
            m_AwardIndex = -1;
        }
        /// <summary>
        /// AwardIndex indexes m_ItemAry directly and must lie within it; -1 or an out-of-range
        /// value throws.
        /// </summary>
        public void ShowBoard(int AwardIndex, double AwardValue)
        {
            m_AwardIndex = AwardIndex;
            // The button is shown here so the panel can be closed with OnClick.
            m_Button.gameObject.SetActive(true);
            m_ItemAry[m_AwardIndex].Show(AwardValue);

            PlayShowAwardAudio();
        }
        #endregion

        #region Functions
        /// <summary>
        /// Event_Exit is raised even when no item was showing.
        /// </summary>
        private void OnItemExit()
        {
            if (m_AwardIndex > -1)
            {
                m_Button.gameObject.SetActive(false);
                m_ItemAry[m_AwardIndex].HideBoard();
            }
            m_AwardIndex = -1;
            Event_Exit?.Invoke();
        }
        #endregion

        #region Event Callback
        public void OnClick()
        {
            if (m_AwardIndex > -1)
            {
                // Hiding the button first stops a second click from triggering the exit again.
                m_Button.gameObject.SetActive(false);
                m_ItemAry[m_AwardIndex].Exit();
            }
        }
        #endregion

        #region Sound Stuffs
        /// <summary>
        /// 播放抽到獎項音效
        /// </summary>
        private void PlayShowAwardAudio()
        {
            SlotAudioManager.Instance.PlayOnce("77_jp_award_apear");
        }
        #endregion
    }
}
