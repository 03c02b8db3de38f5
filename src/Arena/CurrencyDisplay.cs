/*
 * Shows coin, ticket and gem amounts as stacked widgets, hiding any amount that is zero and
 * centering the visible ones vertically around y = 0. SetDataAndUpdate hides all three widgets,
 * then shows and labels each non-zero amount in the fixed order coin, ticket, gem, collecting them
 * in a list. It then sets each widget's y position from its place in that list and asks the
 * widget's UIWidgetGrid, if it has one, to recompute its size.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Arena
{
    public class CurrencyDisplay : MonoBehaviour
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
            // Every widget starts hidden, so a zero amount shows nothing, and all zeros show an
            // empty area. Negative amounts are non-zero and are still shown.
            m_TicketWidget.SetActive(false);
            m_GemWidget.SetActive(false);
            // Rebuilt on each call so that only the widgets shown this time are laid out.
            m_TargetObjList = new List<GameObject>();


            //-------------- 設定內容
            // 如果金幣數量不等於0
            if ( _dCoin != 0 
                && m_CoinWidget != null && m_CoinNumLabel != null)
            {
                // 重啟物件

                m_CoinWidget.gameObject.SetActive(true);

                // 只要有啟用就要塞進去要排列的清單中
                m_CoinNumLabel.text = string.Format("{0:N0}", _dCoin);
                m_TargetObjList.Add(m_CoinWidget);

            }

            // 如果門票數量不等於0
            if (_dTicket != 0 && m_TicketWidget != null && m_TicketNumLabel != null)
            {
                // 重啟物件

                m_TicketWidget.gameObject.SetActive(true);

                // 只要有啟用就要塞進去要排列的清單中
                m_TicketNumLabel.text = string.Format("{0:N0}", _dTicket);
                m_TargetObjList.Add(m_TicketWidget);

            }

            // 如果寶石數量不等於0
            if (_dGem != 0 && m_GemWidget != null && m_GemNumLabel != null)
            {
                // 重啟物件

                m_GemWidget.gameObject.SetActive(true);

                // 只要有啟用就要塞進去要排列的清單中
                m_GemNumLabel.text = string.Format("{0:N0}", _dGem);
                m_TargetObjList.Add(m_GemWidget);

            }

            //-------------- 排列物件
            for (int i = 0; i < m_TargetObjList.Count; i++)
            {
                GameObject targetObj = m_TargetObjList[i];

                Vector3 vecPos = targetObj.transform.localPosition;
                // Spacing times ((count - 1) / 2 minus index) centers the stack. With spacing 40
                // and three widgets, y is 40, 0, -40; with two widgets it is 20, -20; a single
                // widget sits at 0. Only y changes; x and z are kept.
                vecPos.y = m_fVerticalSpacing * ( ( m_TargetObjList.Count - 1f ) / 2f - i );
                targetObj.transform.localPosition = vecPos;

                UIWidgetGrid grid = targetObj.GetComponent<UIWidgetGrid>();
                if (grid != null)
                {
                    // The size is recomputed after positioning, when the widget is already active
                    // and its label text is set.
                    grid.InitSize();
                }
            }

        }
        #endregion
    }
}
