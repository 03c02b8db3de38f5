/*
 * Forwards animation-event method calls to Action fields that other code subscribes to, and plays
 * the sounds for the free game and jackpot boards. The jackpot loop music is chosen by
 * m_JPWinType, which must be set before the loop event fires. The collect button stops that music
 * and resets the type. The free game end board starts its loop sound once and stops it on the end
 * event.
 */
namespace QUAVATO
{
    using System;
    using UnityEngine;

    public class G107_AnimeEvent : MonoBehaviour
    {
        public Action Event_FGBiginAnimaEnd;
        public Action Event_FGOutAnimaEnd;
        public Action Event_JPBeginBoardEnd;
        public Action Event_JPCollectButton;
        public Action Event_JPWinBoardEnd;


        private AudioSource m_AudioSource = null;
        private AudioSource m_JPWinBoard_BGM = null;
        /// <summary>
        /// Values 0 to 3 pick the jackpot loop track in OnJPWinBoardLoop. It returns to -1 only
        /// when OnJPCollectButton stops a playing track.
        /// </summary>
        [NonSerialized]
        public int m_JPWinType = -1; //無獎勵時為-1


        public Action Event_ShowAwardOutAnimeEnd;

        public void OnFGBiginAnimaEnd()
        {
            if (Event_FGBiginAnimaEnd != null)
                Event_FGBiginAnimaEnd();
        }

        public void OnFGOutAnimaEnd()
        {
            if (Event_FGOutAnimaEnd != null)
                Event_FGOutAnimaEnd();
        }

        public void OnJPBeginBoardEnd()
        {
            if (Event_JPBeginBoardEnd != null)
                Event_JPBeginBoardEnd();
        }

        public void OnJPWinBoardEnd()
        {
            if (Event_JPWinBoardEnd != null)
                Event_JPWinBoardEnd();
        }

        /// <summary>
        /// Subscribers run first, and then the jackpot music and type are reset if a track is
        /// playing.
        /// </summary>
        public void OnJPCollectButton()
        {
            if (Event_JPCollectButton != null)
                Event_JPCollectButton();

            if (m_JPWinBoard_BGM != null)
            {
                SlotAudioManager.Instance.Stop(m_JPWinBoard_BGM);
                m_JPWinBoard_BGM = null;
                m_JPWinType = -1;
            }
        }

        public void OnShowAwardOutAnimeEnd()
        {
            if (Event_ShowAwardOutAnimeEnd != null)
                Event_ShowAwardOutAnimeEnd();
        }

        public void OnFreeGameEndBoardIn()
        {
            SlotAudioManager.Instance.PlayOnce("total_win");
        }

        /// <summary>
        /// The null guard keeps repeated loop events from stacking loops. OnFreeGameEndBoardEnd
        /// clears the field so the next board can start a new one.
        /// </summary>
        public void OnFreeGameEndBoardLoop()
        {
            if (m_AudioSource == null)
                m_AudioSource = SlotAudioManager.Instance.PlayLoop("win_loop");
        }

        public void OnFreeGameEndBoardEnd()
        {
            SlotAudioManager.Instance.Stop(m_AudioSource);
            m_AudioSource = null;
        }

        /// <summary>
        /// Plays nothing while the type is outside 0 to 3, and the field then stays null so a later
        /// loop event can start music.
        /// </summary>
        public void OnJPWinBoardLoop()
        {
            if (m_JPWinBoard_BGM == null)
            {
                switch (m_JPWinType)
                {
                    case 0:
                        m_JPWinBoard_BGM = SlotAudioManager.Instance.PlayLoop("jp_grand");
                        break;

                    case 1:
                        m_JPWinBoard_BGM = SlotAudioManager.Instance.PlayLoop("jp_major");
                        break;

                    case 2:
                        m_JPWinBoard_BGM = SlotAudioManager.Instance.PlayLoop("jp_minor");
                        break;

                    case 3:
                        m_JPWinBoard_BGM = SlotAudioManager.Instance.PlayLoop("jp_mini");
                        break;
                }
            }
        }

        public void OnYouWinBoardOut()
        {
            SlotAudioManager.Instance.PlayOnce("board_close");
        }
    }
}
