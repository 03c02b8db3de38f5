/*
 * Shows the free-game opening board, using Spine clips named In_, Loop_ or Out_ plus the current
 * language, with an "en" clip as fallback when a name is missing. ShowBoard plays the enter clip
 * and sound. OnAppearComplete raises Event_AppearComplete, switches to the looping clip and sound,
 * and shows the button. The board then closes in one of two ways: OnClickHide fires the Animator
 * Hide trigger, or OnCallHide plays the exit clip. OnHideComplete rewinds the board, turns it off
 * and raises Event_HideComplete.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G95_FreeGameBoard : MonoBehaviour
    {
        public Action Event_AppearComplete;
        public Action Event_HideComplete;

        #region SerializeField param (UGUI)
        [SerializeField]
        private Animator m_Animator;
        [SerializeField]
        private SpineAnimationCtrl m_SpineAnimCtrl;
        [SerializeField]
        private Button m_Button;

        #endregion

        /// <summary>
        /// Once hiding has begun, this stops another click from firing Hide again.
        /// </summary>
        private bool m_IsHide;
        private bool m_IsInit;

        private AudioSource m_LoopAudio;


        private string m_EnterAnimaKey = "In_";
        private string m_LoopAnimaKey = "Loop_";
        private string m_ExitAnimaKey = "Out_";
        private string m_LangStr = string.Empty;

        private void Awake()
        {
            Init();
        }

        private void OnDestroy()
        {
            if (SlotAudioManager.Instance != null && m_LoopAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_LoopAudio);
            }
            m_LoopAudio = null;
        }

        /// <summary>
        /// Called from both Awake and ShowBoard. The flag keeps the language suffix from being
        /// added twice; for example, the key becomes "In_en" and never "In_enen".
        /// </summary>
        private void Init()
        {
            if (m_IsInit)
            {
                return;
            }

            m_LangStr = MultLang.NowLangType.ToString();
            m_EnterAnimaKey += m_LangStr;
            m_LoopAnimaKey += m_LangStr;
            m_ExitAnimaKey += m_LangStr;

            m_Button.gameObject.SetActive(false);
            m_Animator.gameObject.SetActive(false);
            m_IsInit = true;
        }

        public void ShowBoard()
        {
            Init();
            m_IsHide = false;
            ShowAppear();
            m_Animator.gameObject.SetActive(true);
            PlayAudioWithAppear();
        }

        private void ShowAppear()
        {
            if (m_SpineAnimCtrl != null)
            {
                // The fallback overwrites the key for good, so later shows use "In_en" straight
                // away.
                if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_EnterAnimaKey))
                {
                    m_EnterAnimaKey = "In_en";
                }
                m_SpineAnimCtrl.m_sAnimationName = m_EnterAnimaKey;
                m_SpineAnimCtrl.IsLoop = false;
                m_SpineAnimCtrl.ResetSpineAnima(-1f);
            }
        }

        private void ShowLoop()
        {
            if (m_SpineAnimCtrl != null)
            {
                if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_LoopAnimaKey))
                {
                    m_LoopAnimaKey = "Loop_en";
                }
                m_SpineAnimCtrl.m_sAnimationName = m_LoopAnimaKey;
                m_SpineAnimCtrl.IsLoop = true;
                m_SpineAnimCtrl.ResetSpineAnima(-1f);
            }
            PlayAudioWithLoop();
        }

        private void ShowDisappear()
        {
            if (m_SpineAnimCtrl != null)
            {
                if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_ExitAnimaKey))
                {
                    m_ExitAnimaKey = "Out_en";
                }
                m_SpineAnimCtrl.m_sAnimationName = m_ExitAnimaKey;
                m_SpineAnimCtrl.IsLoop = false;
                m_SpineAnimCtrl.ResetSpineAnima(-1f);
            }
            PlayAudioWithEnd();
        }

        private void ShowHide()
        {
            m_Animator.SetTrigger("Hide");
        }

        /// <summary>
        /// This, OnCallHide and OnHideComplete are public and never called from this class.
        /// </summary>
        public void OnAppearComplete()
        {
            if (Event_AppearComplete != null)
            {
                Event_AppearComplete.Invoke();
            }
            ShowLoop();
            m_Button.gameObject.SetActive(true);
        }

        public void OnCallHide()
        {
            m_Button.gameObject.SetActive(false);
            m_IsHide = true;
            ShowDisappear();
        }

        public void OnClickHide()
        {
            if (m_IsHide)
            {
                return;
            }
            m_IsHide = true;
            ShowHide();
        }

        public void OnHideComplete()
        {
            // Resets the Spine clip to the enter animation before the animator object is turned
            // off.
            ShowAppear();
            m_Animator.gameObject.SetActive(false);
            if (Event_HideComplete != null)
            {
                Event_HideComplete.Invoke();
            }
        }

        private void PlayAudioWithAppear()
        {
            SlotAudioManager.Instance.PlayOnce("sk_free_changein", null, true);
        }

        private void PlayAudioWithLoop()
        {
            m_LoopAudio = SlotAudioManager.Instance.PlayLoop("sk_free_changeloop");
        }

        private void PlayAudioWithEnd()
        {
            // The loop sound is stopped before the exit sound plays; OnDestroy stops it too if the
            // board goes away first.
            if (m_LoopAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_LoopAudio);
            }
            m_LoopAudio = null;
            SlotAudioManager.Instance.PlayOnce("sk_free_changeout", null, true);
        }
    }
}
