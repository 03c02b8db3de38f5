/*
 * Runs the win board shown at the end of the feature game. ShowBoard writes the total win, starts
 * the Spine enter animation chosen for the current language, activates the animated object and
 * plays a sound. Externally called hooks move it on. CallAnimAppearComplete fires
 * Event_AppearComplete and switches to the loop. OnClickHide fires the Animator "Hide" trigger
 * once. CallAnimStartHide switches to the exit animation. OnHideComplete resets to the enter
 * animation, deactivates the object and fires Event_HideComplete.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// Feature game end show you win
    /// 
    /// 2020 03 / 12
    /// </summary>
    public class G9798_YouWinBoard : MonoBehaviour
    {

        public Action Event_AppearComplete;
        public Action Event_HideComplete;

        [SerializeField]
        private Animator m_Animator;

        [SerializeField]
        private SpineAnimationCtrl m_SpineAnimCtrl;

        [SerializeField]
        private Text m_AwardText;

        /// <summary>
        /// Blocks a second hide request. ShowBoard clears it, and OnClickHide or CallAnimStartHide
        /// sets it.
        /// </summary>
        private bool m_IsHide;
        private bool m_IsInit;

        string m_EnterAnimaKey = "Enter_";
        string m_LoopAnimaKey = "Loop_";
        string m_ExitAnimaKey = "Out_";
        string m_LangStr = string.Empty;
        private AudioSource m_LoopAudio;

        private void Awake()
        {
            Init();
        }

        private void Init()
        {
            // Guarded because both Awake and ShowBoard call it, and running twice would add the
            // language suffix twice.
            if (m_IsInit)
            {
                return;
            }
            // Each key becomes a prefix plus the name of the current language enum value, read
            // once per component.
            m_LangStr = MultLang.NowLangType.ToString();
            m_EnterAnimaKey += m_LangStr;
            m_LoopAnimaKey += m_LangStr;
            m_ExitAnimaKey += m_LangStr;
            m_Animator.gameObject.SetActive(false);
            m_IsInit = true;
        }

        public void ShowBoard(long TotalWin)
        {
            Init();
            m_IsHide = false;
            // "N0" prints the value as a whole number with group separators, so 1234567 gives
            // 1,234,567 under a culture that uses commas.
            m_AwardText.text = TotalWin.ToString("N0");
            ShowAppear();
            m_Animator.gameObject.SetActive(true);
            PlayAudioWithAppear();
        }

        void ShowAppear()
        {
            if (m_SpineAnimCtrl != null)
            {
                // If the language-specific animation is missing, the key is overwritten with the
                // English one, so later shows use it directly.
                if(!m_SpineAnimCtrl.CheckSpineAnimaExist(m_EnterAnimaKey))
                {
                    m_EnterAnimaKey = "Enter_en";
                }

                m_SpineAnimCtrl.m_sAnimationName = m_EnterAnimaKey;
                m_SpineAnimCtrl.IsLoop = false;
                m_SpineAnimCtrl.ResetSpineAnima(-1f);
            }

        }

        void ShowLoop()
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
        }

        void ShowDisappear()
        {
            if (m_SpineAnimCtrl != null)
            {
                if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_ExitAnimaKey))
                {
                    m_ExitAnimaKey = "Out_en";
                }

                m_SpineAnimCtrl.m_sAnimationName = m_ExitAnimaKey;
                m_SpineAnimCtrl.IsLoop = true;
                m_SpineAnimCtrl.ResetSpineAnima(-1f);
            }
        }
        void ShowHide()
        {
            m_Animator.SetTrigger("Hide"); 
        }

        public void CallAnimAppearComplete()
        {
            if (Event_AppearComplete != null)
            {
                Event_AppearComplete();
            }
            ShowLoop();
        }

        public void CallAnimStartHide()
        {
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
            // Resets the Spine animation to the enter clip before the object is deactivated, so
            // the next ShowBoard starts from it.
            ShowAppear();
            m_Animator.gameObject.SetActive(false);
            if (Event_HideComplete != null)
            {
                Event_HideComplete();
            }
        }

        void PlayAudioWithAppear()
        {
            SlotAudioManager.Instance.PlayOnce("97_free_win", null, true);
        }
    }
}
