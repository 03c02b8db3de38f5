/*
 * Shows the free-game total-win board as a Spine sequence of enter, loop and exit animations
 * picked by the current language, with a loop sound during the loop. ShowBoard writes the value
 * and activates the board; OnAppearComplete, OnCallHide, OnClickHide and OnHideComplete advance
 * it, and OnHideComplete raises Event_HideComplete for the owner.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G87_FreeGameWinBoard : MonoBehaviour
    {

        public Action Event_HideComplete;

        [SerializeField] private Animator m_Animator = null;
        [SerializeField] private SpineAnimationCtrl m_SpineAnimCtrl = null;
        [SerializeField] private Text[] m_AwardValueTextAry = null;
        [SerializeField] private float m_SmallTextSize = 0.8f;
        /// <summary>
        /// Empty means no loop sound is played.
        /// </summary>
        [SerializeField] private string m_LoopAudioKey = string.Empty;

        private int m_TextCount;
        private bool m_IsHide = false;
        private AudioSource m_LoopBGM;
        private string m_EnterAnimaKey = "in_";
        private string m_LoopAnimaKey = "loop_";
        private string m_ExitAnimaKey = "out_";
        private string m_LangStr = string.Empty;
        /// <summary>
        /// Animation keys become a prefix such as "in_" plus the language name; the board starts
        /// inactive.
        /// </summary>
        private void Awake()
        {
            m_TextCount = m_AwardValueTextAry.Length;

            m_LangStr = MultLang.NowLangType.ToString();
            m_EnterAnimaKey += m_LangStr;
            m_LoopAnimaKey += m_LangStr;
            m_ExitAnimaKey += m_LangStr;

            m_Animator.gameObject.SetActive(false);
        }

        /// <summary>
        /// N0 gives grouped whole numbers, so 1234567890 becomes 1,234,567,890 (13 characters) with
        /// comma grouping; text longer than 11 characters is squeezed horizontally to
        /// m_SmallTextSize.
        /// </summary>
        public void ShowBoard(double AwardValue)
        {
            for (int i = 0; i < m_TextCount; i++) {
                m_AwardValueTextAry[i].text = AwardValue.ToString("N0");
                if (m_AwardValueTextAry[i].text.Length > 11) {
                    m_AwardValueTextAry[i].transform.localScale = new Vector3(m_SmallTextSize, 1, 1);
                }
            }
            m_IsHide = false;
            ShowAppear();
            m_Animator.gameObject.SetActive(true);
        }

        /// <summary>
        /// Falls back to "in_en" when the language animation is absent, and the key keeps that
        /// fallback for later calls.
        /// </summary>
        private void ShowAppear()
        {
            if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_EnterAnimaKey)) {
                m_EnterAnimaKey = "in_en";
            }
            m_SpineAnimCtrl.m_sAnimationName = m_EnterAnimaKey;
            m_SpineAnimCtrl.IsLoop = false;
            m_SpineAnimCtrl.ResetSpineAnima();
        }

        private void ShowLoop()
        {
            if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_LoopAnimaKey)) {
                m_LoopAnimaKey = "loop_en";
            }
            m_SpineAnimCtrl.m_sAnimationName = m_LoopAnimaKey;
            m_SpineAnimCtrl.IsLoop = true;
            m_SpineAnimCtrl.ResetSpineAnima();
            PlayLoopAudio();
        }

        private void ShowDisappear()
        {
            if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_ExitAnimaKey)) {
                m_ExitAnimaKey = "out_en";
            }
            m_SpineAnimCtrl.m_sAnimationName = m_ExitAnimaKey;
            m_SpineAnimCtrl.IsLoop = true;
            m_SpineAnimCtrl.ResetSpineAnima();
            StopLoopAudio();
        }

        private void Hide()
        {
            m_Animator.SetTrigger("Hide");
        }

        public void OnAppearComplete()
        {
            ShowLoop();
        }

        /// <summary>
        /// Sets the hide flag before the exit animation, so a later OnClickHide does nothing.
        /// </summary>
        public void OnCallHide()
        {
            m_IsHide = true;
            ShowDisappear();
        }

        /// <summary>
        /// Only the first click fires the animator's Hide trigger.
        /// </summary>
        public void OnClickHide()
        {
            if (m_IsHide) { return ; }
            m_IsHide = true;
            Hide();
        }

        /// <summary>
        /// Resets the Spine to the enter animation before deactivating, so the next ShowBoard
        /// starts from it, then notifies the listener.
        /// </summary>
        public void OnHideComplete()
        {
           ShowAppear();
           m_Animator.gameObject.SetActive(false);
           if (Event_HideComplete != null) {
               Event_HideComplete();
           }
        }

        private void PlayLoopAudio()
        {
            if (m_LoopAudioKey.Length > 0) {
                m_LoopBGM = SlotAudioManager.Instance.PlayLoop(m_LoopAudioKey);
            }
        }

        private void TweenLoopLowerAudio()
        {
            if (m_LoopBGM != null) {
                SlotAudioManager.Instance.VolumeMoveTowards(m_LoopBGM, m_LoopBGM.volume, 0, 0.5f, StopLoopAudio);
            }
        }

        /// <summary>
        /// Clears the reference even when nothing was playing.
        /// </summary>
        private void StopLoopAudio()
        {
            if (m_LoopBGM != null) {
                SlotAudioManager.Instance.Stop(m_LoopBGM);
            }
            m_LoopBGM = null;
        }
    }
}
