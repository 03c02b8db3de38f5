/*
 * Drives the arena loading screen: a progress bar and percentage label set from outside, and a
 * rotating tip. Start asks ArenaCtrl for server tips; if any come back, one looping coroutine
 * shows them as text in the server label, otherwise a second loops through the client tip objects.
 * Either loop picks a random start, advances one tip per interval and wraps around. The chosen
 * enumerator is kept so ClickTipEvent can restart it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
namespace Arena
{

    public class ArenaLoading: MonoBehaviour
    {

        /// <summary>
        /// Seconds each tip stays on screen before the next one.
        /// </summary>
        float fIntervalTime = 5.0f;                         //Tips更换时间
        [SerializeField]
        GameObject[] m_ClientTips;
        [SerializeField]
        UISprite m_ProgressSp;
        [SerializeField]
        MultLangBehaviour m_ProgressMultLang;

        [SerializeField]
        MultLangBehaviour m_ServerTipLabel;

        private bool m_bIsCustomTip;
        private string[] m_strServerTips;
        /// <summary>
        /// Index of the next tip to show, shared by both tip loops.
        /// </summary>
        int m_iIndex;
        //逐步增加进度条长度
        public void SetRate(float fRateValue)
        {
            m_ProgressSp.fillAmount = fRateValue;
        }

        //显示当前进度条上面的百分比信息
        public void SetProgressLabel(string strProgress)
        {
            m_ProgressMultLang.SetLabelString("loading", strProgress);
        }

        /// <summary>
        /// The running tip loop, kept so ClickTipEvent can start it again from where it stopped.
        /// </summary>
        IEnumerator _targetIEnumerator;

        public void CloseAllClientTips()
        {
            for (int i = 0; i < m_ClientTips.Length; ++i)
            {
                m_ClientTips[i].SetActive(false);
            }
        }
        public void OpenClientTip(int index)
        {
            // Exactly one tip is active afterwards; an index outside the array leaves all of them
            // hidden.
            for (int i = 0; i < m_ClientTips.Length; i++)
            {
                if (index == i)
                {
                    m_ClientTips[i].SetActive(true);
                }
                else
                {
                    m_ClientTips[i].SetActive(false);
                }
            }
        }

        Coroutine m_coroutine;

        void Start()
        {
            CloseAllClientTips();
            string[] strServerTips = null;
            strServerTips = ArenaCtrl.s_monoRef.GetLoadingTips();
            if (strServerTips != null && strServerTips.Length > 0)
            {
                m_ServerTipLabel.gameObject.SetActive(true);
                m_strServerTips = strServerTips;
                _targetIEnumerator = ServerTipsPlay();
            }
            else
            {
                m_ServerTipLabel.gameObject.SetActive(false);
                _targetIEnumerator = ClientTipsPlay();
            }

            m_coroutine = StartCoroutine(_targetIEnumerator);
        }

        //伺服器Tips
        IEnumerator ServerTipsPlay()
        {
            m_iIndex = UnityEngine.Random.Range(0, m_strServerTips.Length - 1);
            while (true)
            {
                m_ServerTipLabel.SetLabelString("ServerTips", m_strServerTips[m_iIndex]);
                // Wraps to the first tip after the last: with 4 tips, index 3 becomes 0.
                m_iIndex = (m_iIndex + 1) % m_strServerTips.Length;
                yield return new WaitForSeconds(fIntervalTime);
            }
        }
        //客户端Tips
        IEnumerator ClientTipsPlay()
        {
            m_iIndex = UnityEngine.Random.Range(0, m_ClientTips.Length - 1);
            while (true)
            {
                OpenClientTip(m_iIndex);
                m_iIndex = (m_iIndex + 1) % m_ClientTips.Length;
                yield return new WaitForSeconds(fIntervalTime);
            }
        }

        //点击Tips时，重新开始Tips播放的计时
        public void ClickTipEvent()
        {
            if (m_coroutine != null)
            {
                StopCoroutine(m_coroutine);
            }
            // Resuming the stopped enumerator continues past its pending wait, so the next tip
            // shows at once and a fresh full interval starts.
            m_coroutine = StartCoroutine(_targetIEnumerator);
        }

    }

}
