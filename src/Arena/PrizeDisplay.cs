/*
 * Lays out a prize as stacked coin, ticket and gem widgets. Each call hides all three, then shows
 * and labels only the non-zero amounts in that fixed order. The shown widgets are spaced evenly in
 * y around 0, m_fVerticalSpacing apart. Setting y is the only layout step, so widget sizes stay as
 * they already were.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Arena
{
    // 跟CurrencyDisplay很像，只是排列物件時不重新計算Grid大小。
    public class PrizeDisplay : MonoBehaviour
    {
        #region 需要外來指定物件的參數

        // -------------------------------------
        // 金幣物件的Widget参考
        public GameObject m_CoinWidget;

        // 玩家門票的放置物件
        public GameObject m_TicketWidget;

        // 寶石物件的Widget参考
        public GameObject m_GemWidget;

        // 金幣數字
        public UILabel m_CoinNumLabel;

        // 玩家門票的數字物件
        public UILabel m_TicketNumLabel;

        // 寶石數字
        public UILabel m_GemNumLabel;

        // 垂直間距 - 大
        public float m_fVerticalSpacing;
        #endregion
        // -------------------------------------
        #region 沒興趣的參數

        // -------------------------------------
        private List<GameObject> m_TargetObjList;

        #endregion

        #region 我的操作方法
        public void SetDataAndUpdate(double _dCoin = 0, double _dTicket = 0, double _dGem = 0)
        {
            //-------------- 清除狀況

            m_CoinWidget.SetActive(false);
            // Hiding all three first makes an amount that has dropped to zero since the last call
            // disappear.
            m_TicketWidget.SetActive(false);
            m_GemWidget.SetActive(false);
            // A new list on each call holds just this call's visible widgets, in the order they
            // are laid out.
            m_TargetObjList = new List<GameObject>();


            //-------------- 設定內容
            // 如果金幣不等於0
            if ( _dCoin != 0
                && m_CoinWidget != null && m_CoinNumLabel != null )
            {
                // 重啟物件

                m_CoinWidget.gameObject.SetActive( true );

                // 只要有啟用就要塞進去要排列的清單中
                m_CoinNumLabel.text = string.Format("{0:N0}", _dCoin );
                // Amounts are formatted with N0, so 1500.7 coins read "1,501" under a
                // comma-grouping culture.
                m_TargetObjList.Add( m_CoinWidget );

            }

            // 如果點數數量Ticket不等於0
            if ( _dTicket != 0
                && m_TicketWidget != null && m_TicketNumLabel != null )
            {
                // 重啟物件

                m_TicketWidget.gameObject.SetActive( true );

                // 只要有啟用就要塞進去要排列的清單中
                m_TicketNumLabel.text = string.Format("{0:N0}", _dTicket);
                m_TargetObjList.Add( m_TicketWidget );

            }

            // 如果Gem點數數量不等於0
            if ( _dGem != 0
                && m_GemWidget != null && m_GemNumLabel != null )
            {
                // 重啟物件

                m_GemWidget.gameObject.SetActive( true );

                // 只要有啟用就要塞進去要排列的清單中
                m_GemNumLabel.text = string.Format("{0:N0}", _dGem);
                m_TargetObjList.Add( m_GemWidget );

            }

            //-------------- 排列物件
            for ( int i = 0; i < m_TargetObjList.Count; i++ )
            {
                GameObject targetObj = m_TargetObjList[ i ];

                Vector3 vecPos = targetObj.transform.localPosition;
                // With spacing 30 and two visible widgets, i = 0 gets 30 × 0.5 = 15 and i = 1 gets
                // -15. A single widget gets 0. Only y is replaced.
                vecPos.y = m_fVerticalSpacing * ( ( m_TargetObjList.Count - 1f ) / 2f - i );
                targetObj.transform.localPosition = vecPos;
            }

        }
        #endregion
    }
}
