/*
 * Bridges animation callbacks to game code. Most handlers call an optional delegate that other
 * code assigns. Others play one-shot sounds or manage one looping sound, whose AudioSource is kept
 * from OnFreeGameEndBoardLoop until OnFreeGameEndBoardEnd.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G102_AnimeEvent : MonoBehaviour
    {
        public System.Action Event_AnimaStart;
        public System.Action Event_AnimaEnd;
        public System.Action Event_JPAwardBoardAppear;
        public System.Action Event_JPAwardBoardSource;
        public System.Action Event_JPAwardBoardEnd;

        private AudioSource m_AudioSource;

        public void OnUpdateCoinGroove()
        {
            // The coroutine runs on this object, so it stops if this object is disabled or
            // destroyed.
            this.StartCoroutine(G102_GameManager.Instance.CoinSystemCtrl.CoinGrooveState());
        }

        public void OnJPAwardBoardAppear()
        {
            if (Event_JPAwardBoardAppear != null)
                Event_JPAwardBoardAppear();
        }

        public void PlayJPAwardBoardSource()
        {
             if (Event_JPAwardBoardSource != null)
               Event_JPAwardBoardSource();
        }

        public void OnJPAwardBoardEnd()
        {
            if (Event_JPAwardBoardEnd != null)
                Event_JPAwardBoardEnd();
        }

        public void OnAnimaStart()
        {
            if (Event_AnimaStart != null)
                Event_AnimaStart();
        }

        public void OnAnimaEnd()
        {
            // The sound starts before the delegate runs.
            SlotAudioManager.Instance.PlayOnce("board_end", null, true);

            if (Event_AnimaEnd != null)
                Event_AnimaEnd();
        }

        public void OnFreeGameEndBoardIn()
        {
            SlotAudioManager.Instance.PlayOnce("bg_win_board", null, true);
        }

        public void OnFreeGameEndBoardLoop()
        {
            // Starts the loop only once; repeated calls keep the existing source until
            // OnFreeGameEndBoardEnd clears it.
            if (m_AudioSource == null)
            {
                m_AudioSource = SlotAudioManager.Instance.PlayLoop("win_loop");
            }
        }

        public void OnFreeGameEndBoardEnd()
        {
            SlotAudioManager.Instance.Stop(m_AudioSource);
            // Clearing the field lets a later loop call start a new sound.
            m_AudioSource = null;
        }
    }
}
