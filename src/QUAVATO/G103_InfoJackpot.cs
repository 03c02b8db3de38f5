/*
 * Drives the jackpot values on an info page. Each time the page shows, the bet labels are
 * formatted with the minimum bet, and a coroutine copies the in-game pool values into the page's
 * items every frame until the extra jackpot controller reports a value. From then on that callback
 * sets the items directly and the copying stops; hiding the page unhooks the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace QUAVATO
{
    public class G103_InfoJackpot : MonoBehaviour
    {
        [SerializeField]
        private UGUI_GameInfoPage m_TargetInfoPage;
        [SerializeField]
        private InGameJackpotPoolsCtrl m_InGameJPCtrl;
        [SerializeField]
        private InGameJPQuotaAccPlusCtrl m_InGameExtraJPCtrl;
        [SerializeField]
        private InGameJackpotPoolItem[] m_JackpotPoolAry;
        [SerializeField]
        private Text[] m_BetTextAry;
        
        private int m_PoolLength;
        private bool m_IsGetServerJackpot;
        private Coroutine m_WaitForCounterInitCoroutine;
        private WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();

        private void Awake()
        {
            m_TargetInfoPage.Event_ShowPage += OnShowPage;
            m_TargetInfoPage.Event_HidePage += OnHidePage;
            // Pool count is fixed here, so GetJackpotPoolValueAry must return at least this many
            // values.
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
            string formatStr = string.Empty;
            string betStr = m_InGameExtraJPCtrl.MinBet.ToString("N0");
            for (int i = 0; i < m_BetTextAry.Length; i++)
            {
                formatStr = m_BetTextAry[i].text;
                m_BetTextAry[i].text = string.Format(formatStr, betStr);
            }

            // Plain assignment replaces any other handler on this event instead of adding one.
            m_InGameExtraJPCtrl.Event_ShowInfoJPAward = OnGetJackpotPool;

            yield return m_WaitForEndOfFrame;

            double[] JPValue;
            // The per-frame copy sets values without animation and ends once OnGetJackpotPool sets
            // the flag.
            while (!m_IsGetServerJackpot)
            {
                JPValue = m_InGameJPCtrl.GetJackpotPoolValueAry();
                for (int j = 0; j < m_PoolLength; j++)
                {
                    m_JackpotPoolAry[j].SetAward(JPValue[j], false);
                }
                yield return m_WaitForEndOfFrame;
            }
        }

        private void OnShowPage()
        {
            // Cleared so the copying loop runs again on every show.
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
            m_IsGetServerJackpot = true;
            m_JackpotPoolAry[JPIndex].SetAward(JPAward, IsAnima);
        }
    }
}
