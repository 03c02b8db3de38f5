/*
 * Shows one of several configured win panels and animates its counter from 0 up to the award.
 * ShowWinEffect hides every panel, activates the one at index iWinType, starts the count, and runs
 * a coroutine that waits for the counter to stop and then 0.5 s more. Only after that does a close
 * click count. OnClickClose then raises Event_WinEffectFinished once, and earlier clicks are
 * ignored.
 */
using System;
using System.Collections;
using UnityEngine;

namespace GameCenter
{
    /// <summary>
    /// GameCenter使用的得獎畫面控制類別
    /// </summary>
    public class GameCenterWinCtrl : MonoBehaviour
    {
        #region Public Data
        /// <summary>
        /// Raised only from OnClickClose, after the counting and the show delay have finished.
        /// </summary>
        public Action Event_WinEffectFinished = null;    // 獲獎表演結束
        #endregion

        #region - Private Data -
        /// <summary>
        /// False while the counter runs. The coroutine sets it to true, and a close or a new show
        /// clears it.
        /// </summary>
        private bool m_bIsCanClick = false;              // 點擊關閉按鈕
        /// <summary>
        /// Cached in Awake, so items added to the list afterwards are not reached by Reset or the
        /// index check.
        /// </summary>
        private int m_iWinEffectCount = 0;               // 記錄清單項數
        private NumberAnimation m_targetCounter = null;  // 計數動畫器
        private Coroutine m_Coroutine = null;            // 用來免除MemoryLeak
        /// <summary>
        /// The yield instructions are created once and reused for every show.
        /// </summary>
        private WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();                // 等待單禎耗時
        private WaitForSeconds m_WaitForShowTime = new WaitForSeconds(0.5f);  // 等待展示獎項時間

        #region Class
        /// <summary>
        /// 中獎項目清單
        /// </summary>
        [System.Serializable]
        public class WinEffectList : ReorderableList<WinItem> { }

        /// <summary>
        /// 獲獎項目資料
        /// </summary>
        [System.Serializable]
        public class WinItem
        {
            public GameObject WinObject;
            public NumberAnimation NumberCounter;
            /// <summary>
            /// Seconds the counter takes to reach the award.
            /// </summary>
            public float CountTime = 2f;
        }
        #endregion
        #endregion

        #region Inspector Data
        [TooltipAttribute("Index愈小表示獎項愈小")]
        [SerializeField]
        private WinEffectList m_WinEffectList = new WinEffectList();
        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        private void Awake()
        {
            m_iWinEffectCount = m_WinEffectList.Count;
        }

        private void OnDestroy()
        {
            if (m_Coroutine != null)
            {
                StopCoroutine(m_Coroutine);
            }
        }

        /// <summary>
        /// Hides every configured panel so that only the chosen one shows. Unity also calls a
        /// method named Reset in the editor when the component is reset.
        /// </summary>
        private void Reset()
        {
            for (int i = 0; i < m_iWinEffectCount; ++i)
            {
                m_WinEffectList[i].WinObject.SetActive(false);
            }
        }

        #region Public Function
        /// <summary>
        /// 顯示得獎效果
        /// </summary>
        /// <param name="dAward">得獎金額</param>
        /// <param name="iWinType">得獎類型</param>
        public void ShowWinEffect(double dAward, int iWinType = 0)
        {
            // For example, with 3 configured items, any iWinType of 3 or more returns without
            // showing anything.
            if (iWinType >= m_iWinEffectCount)
            {
                return;
            }

            Reset();
            m_bIsCanClick = false;
            WinItem WinItemData = m_WinEffectList[iWinType];
            WinItemData.WinObject.SetActive(true);
            gameObject.SetActive(true);
            m_targetCounter = WinItemData.NumberCounter;
            // The counter is set back to 0, so each show counts up from zero.
            m_targetCounter.SetNowNumber(0);
            m_targetCounter.SetTargetNumberWithAnumation(dAward, WinItemData.CountTime, 24f);
            // Only the latest coroutine is kept for OnDestroy to stop.
            m_Coroutine = StartCoroutine(WaitForWinEffectFinish());
        }

        /// <summary>
        /// 關閉Award介面(Clcik Event)
        /// </summary>
        public void OnClickClose()
        {
            if(m_bIsCanClick == false)
            {
                return;
            }

            // The flag is cleared first, so a second click cannot raise the event again.
            m_bIsCanClick = false;
            WinEffectFinished();
        }

        /// <summary>
        /// 得獎表演結束處理
        /// </summary>
        private void WinEffectFinished()
        {
            if (Event_WinEffectFinished != null)
            {
                Event_WinEffectFinished();
            }
        }
        #endregion

        #region IEnumerator

        private IEnumerator WaitForWinEffectFinish()
        {
            yield return m_WaitForEndOfFrame;
            WaitWhile whileYieldInstruction = new WaitWhile(() => { return m_targetCounter.IsPlaying; });
            yield return whileYieldInstruction;
            yield return m_WaitForShowTime;
            // Clicks start to count only after the counter stops and a further 0.5 s has passed.
            m_bIsCanClick = true ;
        }
        #endregion
    }
}
