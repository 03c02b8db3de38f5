/*
 * Keeps an info page tab's jackpot pools in step with the in-game jackpot controller. Showing the
 * page aligns each pool's countdown to the controller's timer and starts a coroutine. After one
 * end-of-frame wait, the coroutine subscribes to the controller's jackpot event and copies the
 * controller's local values into the pools every frame until server values arrive through that
 * event. Hiding the page unsubscribes, and destruction also stops the coroutine.
 */
using System.Collections;
using UnityEngine;

namespace QUAVATO
{
    public class InfoPageJackpot : MonoBehaviour
    {
        //一頁的Tab Item
        [SerializeField] private UGUI_GameInfoPage m_TargetInfoPage = null;
        //JP倒數控制
        [SerializeField] private InGameJackpotPoolsCtrl m_InGameJPCtrl = null;
        //JP倒數設定
        [SerializeField] private InGameJackpotPoolItem[] m_JackpotPoolAry = null;

        //JP池數量上限
        private int m_PoolLength = 0;
        //是否從伺服器獲得JP顯示數值
        private bool m_IsGetServerJackpot;

        private Coroutine m_WaitForCounterInitCoroutine;
        private WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();

        private void Awake()
        {
            m_TargetInfoPage.Event_ShowPage += OnShowPage;
            m_TargetInfoPage.Event_HidePage += OnHidePage;

            // The pool count comes from the serialized item array, so the controller's value array
            // and the server JSON must provide at least this many entries.
            m_PoolLength = m_JackpotPoolAry.Length;
        }

        private void OnDestroy()
        {
            if (m_WaitForCounterInitCoroutine != null)
            {
                StopCoroutine(m_WaitForCounterInitCoroutine);
                m_WaitForCounterInitCoroutine = null;
            }

            m_InGameJPCtrl.Event_GetJackpotPoolValue -= OnGetJackpotPool;

            m_TargetInfoPage.Event_ShowPage -= OnShowPage;
            m_TargetInfoPage.Event_HidePage -= OnHidePage;
        }

        private IEnumerator WaitForCounterInit()
        {
            yield return m_WaitForEndOfFrame;

            //下一楨才能拿到認定的JP值
            m_InGameJPCtrl.Event_GetJackpotPoolValue += OnGetJackpotPool;

            // Polls until OnGetJackpotPool sets the flag; OnShowPage clears it, so each showing
            // starts a new polling run.
            while (m_IsGetServerJackpot == false)
            {
                double[] cAry = m_InGameJPCtrl.GetJackpotPoolValueAry();
                for (int i = 0; i < m_PoolLength; i++)
                {
                    m_JackpotPoolAry[i].SetAward(cAry[i],false);
                }

                yield return m_WaitForEndOfFrame;
            }
        }

        /// <summary>
        /// 顯示這Tab時讓倒數與主遊戲的JP計時器對齊，並做初始化顯示
        /// </summary>
        private void OnShowPage()
        {
            m_IsGetServerJackpot = false;

            for (int i = 0; i < m_PoolLength; i++)
            {
                m_JackpotPoolAry[i].SetCounterTime(m_InGameJPCtrl.NowCounterTotalTime);
            }

            m_WaitForCounterInitCoroutine = StartCoroutine(WaitForCounterInit());
        }

        /// <summary>
        /// 離開顯示這個獎勵表格
        /// </summary>
        private void OnHidePage()
        {
            m_InGameJPCtrl.Event_GetJackpotPoolValue -= OnGetJackpotPool;
        }

        /// <summary>
        /// 收到伺服器JP值後顯示
        /// </summary>
        /// <param name="JsonData">清單字典</param>
        private void OnGetJackpotPool(JSON JsonData)
        {
            m_IsGetServerJackpot = true;

            for (int i = 0; i < m_PoolLength; i++)
            {
                // Server values are read under the keys "0", "1" and so on, matching each pool
                // item's index.
                double tmpJP = JsonData.ToDouble(i.ToString());
                m_JackpotPoolAry[i].SetAward(tmpJP,true);
            }
        }
    }
}
