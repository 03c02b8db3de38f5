/*
 * Drives the mission button. CountdownNextMission disables it and shows an mm:ss wait countdown,
 * then re-enables it and raises ShowBorad. TimeMission counts a TIME mission's elapsed seconds up
 * on a label the board hands in, and the two setters pass a status or trigger to the button
 * animator.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace JallaNia
{
    public class MissionBtnCtrl : MonoBehaviour
    {
        public GameObject m_TimeObj;
        public GameObject m_TimeBGObj;
        public Button m_MissionBtn;
        public Text m_TimeText;
        /// <summary>
        /// Raised when the wait countdown reaches zero; MissionBoard subscribes ShowStageAnimator
        /// here.
        /// </summary>
        public System.Action ShowBorad;
        public Animator m_Animator;
        private Text m_MissionTimeLabel;
        private int i_MissionTime = -1;

        public void CountdownNextMission(int t)
        {
            m_MissionBtn.enabled = false;
            m_TimeObj.SetActive(true);
            m_TimeBGObj.SetActive(true);
            StartCoroutine(Countdown(t));
        }

        public void TimeMission(Text label, int total_time, int player_time)
        {
            m_MissionTimeLabel = label;
            i_MissionTime = total_time;
            StartCoroutine(MissionCountdown(player_time));
        }

        /// <summary>
        /// Ticks once a second until _temp reaches i_MissionTime, e.g. starting from 125 the label
        /// shows "02:06" after one second; an inactive label is blanked instead.
        /// </summary>
        System.Collections.IEnumerator MissionCountdown(int t)
        {
            int _temp = t;

            while (i_MissionTime > _temp)
            {
                yield return new WaitForSeconds(1);
                _temp ++;
                int m = (_temp / 60) % 60;
                int s = _temp % 60;
                if (m_MissionTimeLabel.gameObject.activeInHierarchy) {
                    m_MissionTimeLabel.text = m.ToString("D2") + ":" + s.ToString("D2");
                } else {
                    m_MissionTimeLabel.text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Counts down once a second, e.g. t 3 shows 00:02, 00:01, 00:00; with t at or below zero
        /// the loop is skipped and OpenMissionBtn runs within the StartCoroutine call.
        /// </summary>
        System.Collections.IEnumerator Countdown(int t)
        {
            int _temp = t;

            while (_temp > 0)
            {
                yield return new WaitForSeconds(1);
                _temp--;
                int m = (_temp / 60) % 60;
                int s = _temp % 60;
                m_TimeText.text = m.ToString("D2") + ":" + s.ToString("D2");
            }

            OpenMissionBtn();
        }

        private void OpenMissionBtn()
        {
            m_TimeObj.SetActive(false);
            m_TimeBGObj.SetActive(false);
            m_MissionBtn.enabled = true;
            m_TimeText.text = "00:00";
            if (ShowBorad != null)
            {
                ShowBorad();
            }
        }

        public void SetButtonBoardStatus(int status)
        {
            if (m_Animator != null)
            {
                m_Animator.SetInteger("BtnStatus", status);
            }
        }

        public void SetGetMissionStatus()
        {
            if (m_Animator != null)
            {
                m_Animator.SetTrigger("GetMission");
            }
        }
    }
}
