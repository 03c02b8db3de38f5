/*
 * Fills the jackpot items on a game info page while it is shown. OnShowPage copies the in-game
 * counter time to each item and starts a coroutine that hooks Event_ShowInfoJPAward. From the next
 * frame on, the coroutine copies the pools controller's current values into the items every frame
 * until the first event arrives. After that, each event from G9798_InGameJPExtraCtrl sets one item
 * directly, and OnHidePage unhooks the handler.
 */
using System.Collections;
using UnityEngine;

namespace QUAVATO
{
    public class G9798_InfoJackpot : MonoBehaviour
    {
        [SerializeField]
        private UGUI_GameInfoPage           m_TargetInfoPage;
        [SerializeField]
        private InGameJackpotPoolsCtrl      m_InGameJPCtrl;
        [SerializeField]
        private G9798_InGameJPExtraCtrl     m_InGameExtraJPCtrl;
        [SerializeField]
        private InGameJackpotPoolItem[]     m_JackpotPoolAry;

        private int             m_PoolLength;
        private bool            m_IsGetServerJackpot;
        private Coroutine       m_WaitForCounterInitCoroutine;

        private WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();

        #region Unity Funcs
        void Awake()
        {
            m_TargetInfoPage.Event_ShowPage += OnShowPage;
            m_TargetInfoPage.Event_HidePage += OnHidePage;

            m_PoolLength = m_JackpotPoolAry.Length;
        }

        void OnDestroy()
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
        #endregion

        private IEnumerator WaitForCounterInit()
        {
            // Plain assignment replaces any other handler on this public delegate rather than
            // adding one.
            m_InGameExtraJPCtrl.Event_ShowInfoJPAward = OnGetJackpotPool;

            yield return m_WaitForEndOfFrame;

            // Polling ends on the first event for any single pool; after that, each pool changes
            // only when its own event arrives.
            while (!m_IsGetServerJackpot)
            {
                var JPAry = m_InGameJPCtrl.GetJackpotPoolValueAry();

                // The array from GetJackpotPoolValueAry must have at least m_PoolLength entries.
                for(int i=0; i< m_PoolLength; i++)
                {
                    m_JackpotPoolAry[i].SetAward(JPAry[i], false);
                }

                yield return m_WaitForEndOfFrame;
            }
        }

        void OnShowPage()
        {
            m_IsGetServerJackpot = false;
            for (int i = 0; i < m_PoolLength; i++)
            {
                m_JackpotPoolAry[i].SetCounterTime(m_InGameJPCtrl.NowCounterTotalTime);
            }
            m_WaitForCounterInitCoroutine = StartCoroutine(WaitForCounterInit());
        }

        void OnHidePage()
        {
            m_InGameExtraJPCtrl.Event_ShowInfoJPAward -= OnGetJackpotPool;
        }

        private void OnGetJackpotPool(int JPIndex, double JPAward, bool IsAnima)
        {
            // Setting the flag lets the polling loop end at its next frame.
            m_IsGetServerJackpot = true;
            m_JackpotPoolAry[JPIndex].SetAward(JPAward, IsAnima);
        }
    }
}
