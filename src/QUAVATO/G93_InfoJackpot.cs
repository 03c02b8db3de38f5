/*
 * Fills an info page's jackpot items while it is shown. On show, each item takes the pool
 * controller's counter time and bet texts get the minimum total bet. This object is also set as
 * the extra controller's Event_ShowInfoJPAward handler. Until the first such event arrives, a
 * coroutine copies the pool controller's current values into the items every frame; after that,
 * each event updates one item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G93_InfoJackpot : MonoBehaviour
    {
        [SerializeField]
        private UGUI_GameInfoPage m_TargetInfoPage;

        //Jackpot物件
        [SerializeField]
        private InGameJackpotPoolsCtrl m_InGameJPCtrl;
        [SerializeField]
        private G93_InGameJPExtraCtrl m_InGameExtraJPCtrl;
        /// <summary>
        /// Set in Awake from m_JackpotPoolAry; the polling loop also indexes the pool controller's
        /// value array with it, so that array must be at least this long.
        /// </summary>
        private int m_PoolLength;
        [SerializeField]
        private InGameJackpotPoolItem[] m_JackpotPoolAry;        
        [SerializeField]
        private Text[] m_BetTextAry;

        //外部資訊處理
        private bool m_IsGetServerJackpot = false;
        WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();
        Coroutine m_WaitForCounterInitCoroutine;

        private void Awake()
        {
            m_TargetInfoPage.Event_ShowPage += OnShowPage;
            m_TargetInfoPage.Event_HidePage += OnHidePage;
            m_PoolLength = m_JackpotPoolAry.Length;
        }

        private void OnDestroy()
        {
            if (m_WaitForCounterInitCoroutine != null)
            {
                StopCoroutine(m_WaitForCounterInitCoroutine);
                m_WaitForCounterInitCoroutine = null;
            }
            m_InGameExtraJPCtrl.Event_ShowInfoJPAward -= OnGetJackpotPool;
            m_TargetInfoPage.Event_ShowPage -= OnShowPage;
            m_TargetInfoPage.Event_HidePage -= OnHidePage;
        }

        private IEnumerator WaitForCounterInit()
        {
            // Each bet text is used as a format string with the N0 minimum bet as {0}; once
            // replaced, later shows leave the text as it is.
            string nowString = string.Empty;
            string betStr = m_InGameExtraJPCtrl.GetMinTotalBet().ToString("N0");
            for (int i = 0; i < m_BetTextAry.Length; i++)
            {
                nowString = m_BetTextAry[i].text;
                m_BetTextAry[i].text = string.Format(nowString, betStr);
            }
            // Plain assignment replaces any other handler on the event, not adding to it.
            m_InGameExtraJPCtrl.Event_ShowInfoJPAward = OnGetJackpotPool;
            yield return m_WaitForEndOfFrame;
            // Polling stops only when OnGetJackpotPool sets the flag; until then items show the
            // controller's values without animation.
            while (!m_IsGetServerJackpot)
            {
                double[] valueAry = m_InGameJPCtrl.GetJackpotPoolValueAry();
                for (int i = 0; i < m_PoolLength; i++)
                {
                    m_JackpotPoolAry[i].SetAward(valueAry[i], false);
                }
                yield return m_WaitForEndOfFrame;
            }
        }

        private void OnShowPage()
        {
            m_IsGetServerJackpot = false;
            for (int i = 0; i < m_PoolLength; i++)
            {
                m_JackpotPoolAry[i].SetCounterTime(m_InGameJPCtrl.NowCounterTotalTime);
            }
            m_WaitForCounterInitCoroutine = StartCoroutine(WaitForCounterInit());
        }

        private void OnHidePage()
        {
            m_InGameExtraJPCtrl.Event_ShowInfoJPAward -= OnGetJackpotPool;
        }

        private void OnGetJackpotPool(int JPIndex, double JPAward, bool IsAnima)
        {
            // Ends the polling loop, so from here only events update the items.
            m_IsGetServerJackpot = true;
            m_JackpotPoolAry[JPIndex].SetAward(JPAward, IsAnima);
        }

    }
}
