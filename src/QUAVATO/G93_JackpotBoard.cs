/*
 * Shows the jackpot win board. ShowBoard activates the number object for the index, writes the
 * award, plays the animator state named by the index and plays the appear sound. A click fires
 * "Exit" once, and OnExitAnimStart and OnExitAnimExit switch the audio and invoke the stored
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G93_JackpotBoard : MonoBehaviour
    {
        //CallBack
        Action Event_BoardFinished;

        //動畫
        [SerializeField]
        private Animator m_Animator;
        [SerializeField]
        private PlaySlotLoopAudioCtrl m_AudioCtrl;
        //資訊
        [SerializeField]
        private Text m_AwardText;
        [SerializeField]
        private GameObject[] m_NumAry;
        //鎖點擊
        bool m_IsClicked = false;

        public void ShowBoard(int JPIndex, double Award, Action CallBackFunc)
        {
            m_IsClicked = false;
            //connect Callback
            Event_BoardFinished = CallBackFunc;

            if (m_NumAry != null && m_NumAry.Length > 0)
            {
                for (int i = 0, j = m_NumAry.Length; i < j; i++)
                {
                    m_NumAry[i].gameObject.SetActive(false);
                }
                // Indices start at 1 here: index 3 activates m_NumAry[2] after all entries are
                // hidden.
                m_NumAry[JPIndex - 1].gameObject.SetActive(true);
            }
            m_AwardText.text = Award.ToString("N0");
            // The state name is the index as text, so index 3 plays state "3".
            m_Animator.Play(JPIndex.ToString(), 0, 0);

            PlayAudioWithAppear();
        }

        /// <summary>
        /// 動畫播完往下一個狀態前
        /// </summary>
        public void OnExitAnimStart()
        {
            m_AudioCtrl.StopAudio();
            PlayAudioWithDisappear();
        }

        /// <summary>
        /// 動畫播完往下一個狀態
        /// </summary>
        public void OnExitAnimExit()
        {
            // The callback stays assigned after it runs; the click lock is released for the next
            // board.
            if (Event_BoardFinished != null)
            {
                Event_BoardFinished();
            }
            m_IsClicked = false;
        }

        public void OnClick()
        {
            // Repeated clicks are ignored until OnExitAnimExit or the next ShowBoard clears the
            // lock.
            if (m_IsClicked)
            {
                return;
            }
            m_IsClicked = true;
            m_Animator.SetTrigger("Exit");
        }

        private void PlayAudioWithAppear()
        {
            SlotAudioManager.Instance.PlayOnce("93_jp_board");
        }

        private void PlayAudioWithDisappear()
        {
            SlotAudioManager.Instance.PlayOnce("93_jp_win_disappear");
        }
    }

}
