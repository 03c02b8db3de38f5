/*
 * Shows and hides an animated board and its looping audio. ShowBoard activates the animator object
 * and blocks clicks. The public callbacks move it on: OnAppearComplete unblocks clicks and starts
 * the loop audio, OnClickHide fires the Hide trigger once, and OnHideComplete deactivates the
 * object and raises Event_HideComplete.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G87_BoardCtrl : MonoBehaviour
    {
        public Action Event_AppearComplete;
        public Action Event_HideComplete;

        [SerializeField]
        private Animator m_Animator;

        [SerializeField]
        private string m_LoopAudioKey = string.Empty;

        /// <summary>
        /// Set from ShowBoard until OnAppearComplete, and again after the first accepted click or
        /// OnCallHide, so repeated clicks fire Hide only once.
        /// </summary>
        private bool m_IsDontClick;
        private AudioSource m_LoopBGM;

        private void Awake()
        {
            // The board starts hidden until ShowBoard.
            m_Animator.gameObject.SetActive(false);
        }

        public void ShowBoard()
        {
            m_IsDontClick = true;
            m_Animator.gameObject.SetActive(true);
        }

        private void Hide()
        {
            m_Animator.SetTrigger("Hide");
        }

        public void OnAppearComplete()
        {
            m_IsDontClick = false;
            PlayLoopAudio();

            if (Event_AppearComplete != null)
            {
                Event_AppearComplete();
            }
        }

        public void OnCallHide()
        {
            m_IsDontClick = true;
            StopLoopAudio();
        }

        public void OnClickHide()
        {
            if (m_IsDontClick)
                return;

            m_IsDontClick = true;
            Hide();
        }

        public void OnHideComplete()
        {
            m_Animator.gameObject.SetActive(false);
            if (Event_HideComplete != null)
            {
                Event_HideComplete();
            }
        }

        private void PlayLoopAudio()
        {
            // An empty key plays nothing and leaves m_LoopBGM null.
            if (m_LoopAudioKey.Length > 0)
            { 
                m_LoopBGM = SlotAudioManager.Instance.PlayLoop(m_LoopAudioKey);
            }
        }

        private void TweenLoopLowerAudio()
        {
            if (m_LoopBGM != null)
            {
                // Fades the volume from its current level to 0 over 0.5 seconds, then stops the
                // source through StopLoopAudio.
                SlotAudioManager.Instance.VolumeMoveTowards(m_LoopBGM, m_LoopBGM.volume, 0f, 0.5f, StopLoopAudio);
            }
        }

        private void StopLoopAudio()
        {
            if (m_LoopBGM != null)
            {
                SlotAudioManager.Instance.Stop(m_LoopBGM);
            }
            // Cleared in every case, so a second call does nothing.
            m_LoopBGM = null;
        }
    }
}
