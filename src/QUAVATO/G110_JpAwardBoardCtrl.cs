/*
 * Jackpot award board driven by its own animation events. OpenBoard writes the amount and
 * activates the board with the buttons disabled. StartCollect enables them, and a click disables
 * them and plays "Out". CountDownBar and OnAnimeEnd raise the two events, and OnAnimeEnd then
 * deactivates the board. PlayBoardLoopSound starts a per-jackpot loop that PlayBoardOutSound
 * stops.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
    public class G110_JpAwardBoardCtrl : MonoBehaviour
    {
        public System.Action Event_CountDownbar;
        public System.Action Event_AnimeEnd;

        [SerializeField]
        private Button[] m_Collect;

        [SerializeField]
        private Animator m_BoardAnime;

        [SerializeField]
        private Text m_AwardNum;

        /// <summary>
        /// Handle kept so PlayBoardOutSound can stop the loop. An index matching no jackpot name
        /// leaves the previous handle in place.
        /// </summary>
        private AudioSource m_LoopSound;

        #region// Public Function

        /// <summary>
        /// 打開大獎板子
        /// </summary>
        /// <param name="_award"></param>
        public void OpenBoard(double _award)
        {
            m_AwardNum.text = _award.ToString("N0");
            gameObject.SetActive(true);
            ActiveButton(false);
        }

        /// <summary>
        /// 領獎
        /// </summary>
        public void OnClickCollect()
        {
            // Buttons are disabled before "Out" plays, so a second click cannot restart the
            // animation.
            ActiveButton(false);
            m_BoardAnime.Play("Out");
        }

        /// <summary>
        /// 動畫結束後開始計算
        /// </summary>
        public void StartCollect()
        {
            ActiveButton(true);
        }

        #endregion//

        #region// Animation Events

        /// <summary>
        /// 整個動畫的結束
        /// </summary>
        public void OnAnimeEnd()
        {
            // Listeners run before the board is deactivated.
            if (Event_AnimeEnd != null) Event_AnimeEnd.Invoke();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 跑錢
        /// </summary>
        public void CountDownBar()
        {
            ActiveButton(false);
            if (Event_CountDownbar != null) Event_CountDownbar();
        }

        public void PlayBoardOutSound()
        {
            SlotAudioManager.Instance.Stop(m_LoopSound);
            SlotAudioManager.Instance.PlayOnce("board_close");
        }

        public void PlayBoardInSound()
        {
            SlotAudioManager.Instance.PlayOnce("jp_board_open");
        }

        public void PlayBoardLoopSound(int _index)
        {
            // The index is cast to JpName, and a value outside the five cases starts no loop.
            switch((G110_Define.JpName)_index)
            {
                case G110_Define.JpName.DragonGate:
                    m_LoopSound = SlotAudioManager.Instance.PlayLoop("jp_dragongate");
                    break;
                case G110_Define.JpName.Grand:
                    m_LoopSound = SlotAudioManager.Instance.PlayLoop("jp_grand");
                    break;
                case G110_Define.JpName.Major:
                    m_LoopSound = SlotAudioManager.Instance.PlayLoop("jp_major");
                    break;
                case G110_Define.JpName.Minor:
                    m_LoopSound = SlotAudioManager.Instance.PlayLoop("jp_minor");
                    break;
                case G110_Define.JpName.Mini:
                    m_LoopSound = SlotAudioManager.Instance.PlayLoop("jp_mini");
                    break;
            }
        }

        #endregion//

        private void ActiveButton(bool _active)
        {
            for (int i = 0; i < m_Collect.Length; ++i)
                m_Collect[i].interactable = _active;
        }
    }
}
