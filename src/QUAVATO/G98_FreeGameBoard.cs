/*
 * Shows a free-game board with a count, then runs it through enter, loop and exit Spine animations
 * with matching sounds. ShowBoard resolves the language-specific animation keys once, stores the
 * completion callback, and starts the enter animation and its one-shot sound. The private CallAnim
 * methods advance the sequence. Appear complete starts the loop animation and loop sound. Start
 * hide plays the exit animation, stops the loop sound and plays the end sound. Hide complete fires
 * the callback, rewinds to the enter animation and deactivates the board.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO {
    public class G98_FreeGameBoard : MonoBehaviour {
        /// <summary>
        /// Callback from the latest ShowBoard, fired when the hide sequence completes; it is kept
        /// until replaced or the object is destroyed.
        /// </summary>
        private System.Action Event_HideComplete;

        [SerializeField] private Animator m_Animator;
        [SerializeField] private SpineAnimationCtrl m_SpineAnimCtrl;
        [SerializeField] private Text m_TimesText;

        private bool m_IsInit;

        // 語言表
        // Animation
        private string m_EnterAnimaKey = "In_";
        private string m_LoopAnimaKey = "Loop_";
        private string m_ExitAnimaKey = "out_";
        private string m_LangStr = string.Empty;

        // Audio
        private AudioSource m_LoopAudio;

        private void OnDestroy()
        {
            Event_HideComplete = null;
        }

        private void Init()
        {
            // Guards the key suffixing, since keys are appended to in place: with language name X,
            // "In_" becomes "In_X", and a second pass would make it "In_XX".
            if (m_IsInit) {
                return;
            }

            // 語言表
            // Animation
            m_LangStr = MultLang.NowLangType.ToString();
            m_EnterAnimaKey += m_LangStr;
            m_LoopAnimaKey += m_LangStr;
            m_ExitAnimaKey += m_LangStr;
            // The animated object starts hidden and is turned on in ShowBoard only after the enter
            // animation has been set.
            m_Animator.gameObject.SetActive(false);

            m_IsInit = true;
        }

        public void ShowBoard(int Times, System.Action CompleteFunc)
        {
            Init();
            Event_HideComplete = CompleteFunc;
            m_TimesText.text = Times.ToString();

            this.gameObject.SetActive(true);
            ShowAppear();
            m_Animator.gameObject.SetActive(true);
            
            PlayAudioWithAppear();
        }

        private void ShowAppear()
        {
            if (m_SpineAnimCtrl != null) {
                // A language without its own enter animation falls back to the "_en" one; the key
                // is overwritten, so later shows go straight to the fallback.
                if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_EnterAnimaKey)) {
                    m_EnterAnimaKey = "In_en";
                }
                m_SpineAnimCtrl.m_sAnimationName = m_EnterAnimaKey;
                m_SpineAnimCtrl.IsLoop = false;
                m_SpineAnimCtrl.ResetSpineAnima(-1);
            }
        }

        private void ShowLoop()
        {
            if (m_SpineAnimCtrl != null) {
                if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_LoopAnimaKey)) {
                    m_LoopAnimaKey = "Loop_en";
                }
                m_SpineAnimCtrl.m_sAnimationName = m_LoopAnimaKey;
                m_SpineAnimCtrl.IsLoop = true;
                m_SpineAnimCtrl.ResetSpineAnima(-1);
            }
            
            PlayAudioWithLoop();
        }

        private void ShowDisappear()
        {
            if (m_SpineAnimCtrl != null) {
                if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_ExitAnimaKey)) {
                    m_ExitAnimaKey = "out_en";
                }
                m_SpineAnimCtrl.m_sAnimationName = m_ExitAnimaKey;
                m_SpineAnimCtrl.IsLoop = false;
                m_SpineAnimCtrl.ResetSpineAnima(-1);
            }
            
            PlayAudioWithEnd();
        }

        private void CallAnimAppearComplete()
        {
            ShowLoop();
        }

        private void CallAnimStartHide()
        {
            ShowDisappear();
        }

        private void CallAnimHideComplete()
        {
            if (Event_HideComplete != null) {
                Event_HideComplete();
            }

            // Rewinds the Spine object to the enter animation before deactivating, so the next
            // ShowBoard starts from it.
            ShowAppear();
            this.gameObject.SetActive(false);
        }

        // Audio
        private void PlayAudioWithAppear()
        {
            SlotAudioManager.Instance.PlayOnce("Free", null, true);
        }

        private void PlayAudioWithLoop()
        {
            // The returned source is kept so the exit step can stop this loop.
            m_LoopAudio = SlotAudioManager.Instance.PlayLoop("98_win_layer_2");
        }

        private void PlayAudioWithEnd()
        {
            if (m_LoopAudio != null) {
                SlotAudioManager.Instance.Stop(m_LoopAudio);
            }

            m_LoopAudio = null;
            SlotAudioManager.Instance.PlayOnce("98_free_end", null, true);
        }
    }
}
