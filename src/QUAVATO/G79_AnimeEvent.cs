/*
 * Receives animation events: OnAnimeEnd forwards to Event_AnimeEnd, and the fever end board events
 * play and stop sounds.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G79_AnimeEvent : MonoBehaviour
    {
        public System.Action Event_AnimeEnd;

        private AudioSource m_AudioSource;

        public void OnAnimeEnd()
        {
            if (Event_AnimeEnd != null)
            {
                Event_AnimeEnd();
            }
        }

        public void OnFeverEndBoardPopUp()
        {
            SlotAudioManager.Instance.PlayOnce("finish_board_show", null, true);
        }

        /// <summary>
        /// The cached source keeps repeated loop events from starting a second copy until
        /// OnFeverEndBoardEnd stops it and clears the cache.
        /// </summary>
        public void OnFeverEndBoardLoop()
        {
            if(m_AudioSource == null)
            {
                m_AudioSource = SlotAudioManager.Instance.PlayOnce("finish_board_loop", null, false);
            }
        }

        public void OnFeverEndBoardEnd()
        {
            SlotAudioManager.Instance.Stop(m_AudioSource);
            m_AudioSource = null;
        }

    }
}
