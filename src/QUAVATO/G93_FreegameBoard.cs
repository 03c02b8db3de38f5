/*
 * Shows a board with a text value and a Spine animation whose names carry the current language
 * suffix, then reports back once it is hidden. ShowBoard stores one callback, activates the board
 * and starts the enter animation. OnAnimHideComplete stops the looping audio, resets to the enter
 * animation, deactivates the board and then calls the stored callback. Animation keys fall back to
 * their "_en" variant when the language variant does not exist.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G93_FreegameBoard : MonoBehaviour
    {
        /// <summary>
        /// Holds only the latest callback; each ShowBoard replaces it.
        /// </summary>
        private System.Action Event_HideComplete;

        [SerializeField]
        private Text m_Text = null;

        [SerializeField]
        private SpineAnimationCtrl m_SpineAnimCtrl = null;

        private bool m_IsInit = false;

        private AudioSource m_LoopAudio = null;

        private string m_EnterAnimaKey = "Win_In_";
        private string m_LoopAnimaKey = "Win_Loop_";
        private string m_ExitAnimaKey = "Win_Out_";
        private string m_LangStr = string.Empty;

        private void Awake()
        {
            Init();
        }

        private void OnDestroy()
        {
            Event_HideComplete = null;
            StopAudioWithEndLoop();
        }

        private void Init()
        {
            // The guard keeps the language suffix from being appended twice.
            if (m_IsInit)
            {
                return;
            }

            m_LangStr = MultLang.NowLangType.ToString();
            m_EnterAnimaKey += m_LangStr;
            m_LoopAnimaKey += m_LangStr;
            m_ExitAnimaKey += m_LangStr;

            m_IsInit = true;
        }

        public void ShowBoard(string Str , System.Action OnCallBack)
        {
            m_Text.text = Str;
            Event_HideComplete = OnCallBack;
            // Activating first lets Awake run Init on a board that was never active, so the keys
            // carry the language suffix before ShowAppear reads them.
            gameObject.SetActive(true);
            ShowAppear();
        }

        private void ShowAppear()
        {
            if (m_SpineAnimCtrl != null)
            {
                // A missing language variant is swapped for the "_en" key, and the swap is kept
                // for later shows of this board.
                if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_EnterAnimaKey))
                {
                    m_EnterAnimaKey = "Win_In_en";
                }
                m_SpineAnimCtrl.m_sAnimationName = m_EnterAnimaKey;
                m_SpineAnimCtrl.IsLoop = false;
                m_SpineAnimCtrl.ResetSpineAnima();
            }
        }

        private void ShowLoop()
        {
            if (m_SpineAnimCtrl != null)
            {
                if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_LoopAnimaKey))
                {
                    m_LoopAnimaKey = "Win_Loop_en";
                }
                m_SpineAnimCtrl.m_sAnimationName = m_LoopAnimaKey;
                m_SpineAnimCtrl.IsLoop = true;
                m_SpineAnimCtrl.ResetSpineAnima();
            }
        }

        private void ShowDisappear()
        {
            if (m_SpineAnimCtrl != null)
            {
                if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_ExitAnimaKey))
                {
                    m_ExitAnimaKey = "Win_Out_en";
                }
                m_SpineAnimCtrl.m_sAnimationName = m_ExitAnimaKey;
                m_SpineAnimCtrl.IsLoop = true;
                m_SpineAnimCtrl.ResetSpineAnima();
            }
        }

        public void OnAnimHideComplete()
        {
            StopAudioWithEndLoop();
            // Resetting to the enter animation while the board is still active leaves it set for
            // the next show.
            ShowAppear();
            // The board is deactivated before the callback runs, so the callback can show it again.
            System.Action callBack = Event_HideComplete;
            gameObject.SetActive(false);
            if (callBack != null)
                callBack();
        }

        #region 音樂表現
        private void PlayAudioWithStartAppear()
        {
            SlotAudioManager.Instance.PlayOnce("93_fg_remind", null, true);
        }

        private void PlayAudioWithStartLoop()
        {
            SlotAudioManager.Instance.PlayOnce("93_fg_remind_loop", null, true);
        }

        private void PlayAudioWithEndAppear()
        {
            SlotAudioManager.Instance.PlayOnce("93_fg_win", null, true);
        }

        private void PlayAudioWithEndLoop()
        {
            // Only one loop source is kept; a second call while it plays starts nothing new.
            if (m_LoopAudio == null)
            {
                m_LoopAudio = SlotAudioManager.Instance.PlayLoop("93_win_loop");
            }
        }

        private void StopAudioWithEndLoop()
        {
            // The manager check lets this run from OnDestroy even when the audio manager is
            // already gone.
            if (SlotAudioManager.Instance != null && m_LoopAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_LoopAudio);
                m_LoopAudio = null;
            }
        }
        #endregion
    }
}
