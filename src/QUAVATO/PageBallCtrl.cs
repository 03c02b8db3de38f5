/*
 * Page-indicator dots: a row of clones of m_BallBase spaced GapBetweenBall apart and kept centred
 * by shifting this object. The current page's dot is scaled to 1 and the others to 0. The first
 * Init builds the row through Create, and later Inits resize it through Refresh, reusing the
 * existing dots. ChangePage fades the old dot out and the new one in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// 球球顯示器
    /// </summary>
    public class PageBallCtrl : MonoBehaviour
    {
        public enum AnimType
        {
            NORMAL,
            FADEIN,
            FADEOUT,
        }

        #region 變數
        public PageBallItem m_BallBase;

        public int MaxPageAmount = 8;

        public int MinPageAmount = 2;

        public int GameAmtPerPage = 3;

        public float GapBetweenBall = 20.0f;

        /// <summary>
        /// PageBallItem reads this as the tween duration of its fades.
        /// </summary>
        public float ScaleDuration = 0.5f;

        public float ErrorConceal = 5.0f;

        /// <summary>
        /// When above 0 at Awake, that many dots are created at once; Init and Refresh overwrite it
        /// with the current amount.
        /// </summary>
        public int ForcePageAmt = 0;
        #endregion
        #region 繪製參考
        /// <summary>
        /// Null until dots are built; ChangePage does nothing while it is null.
        /// </summary>
        private List<PageBallItem> m_BallObj;

        /// <summary>
        /// 繪製球數
        /// </summary>
        private int m_iBallAmount;

        /// <summary>
        /// UIGrid
        /// </summary>
        private UIGrid m_UIGrid;

        private float m_fGamesWidthPerPage;

        private float m_fTotalGamesWidth;
        #endregion

        #region 狀態參數
        /// <summary>
        /// 前一個狀態
        /// </summary>
        private int m_iLastPage;

        /// <summary>
        /// 當前狀態
        /// </summary>
        private int m_iNowPage;

        /// <summary>
        /// 對外
        /// </summary>
        public int iNowPage
        {
            get { return m_iNowPage; }
        }

        /// <summary>
        /// 完成繪製
        /// </summary>
        private bool m_bFinishCreate = false;

        /// <summary>
        /// 完成繪製 對外
        /// </summary>
        public bool IsFishCreate
        {
            get { return m_bFinishCreate; }
        }
        #endregion
        #region 生命週期
        private void Awake()
        {
            // The template stays inactive; only its clones are shown.
            m_BallBase.gameObject.SetActive(false);
            m_iNowPage = 0;
            if (ForcePageAmt > 0 && m_BallObj == null)
            {
                this.m_iBallAmount = ForcePageAmt;
                Create();
            }
        }
        #endregion

        #region 遊戲邏輯
        /// <summary>
        /// If Awake already built dots from ForcePageAmt, even the first Init goes through Refresh.
        /// </summary>
        public void Init(int Amount)
        {
            if (m_BallObj != null)
            {
                Refresh(Amount);
                return;
            }
            this.ForcePageAmt = Amount;
            this.m_iBallAmount = ForcePageAmt;
            Create();
        }

        /// <summary>
        /// 改變球球狀態
        /// </summary>
        /// <param name="lastPage"></param>
        /// <param name="nowPage"></param>
        public void ChangePage(int lastPage, int nowPage)
        {
            if (m_BallObj == null)
                return;
            this.m_iLastPage = lastPage;
            this.m_iNowPage = nowPage;

            // Indices outside the dot list are skipped. The old dot is faded out only when nowPage
            // is also below the dot count.
            if (nowPage >= 0 && m_BallObj.Count > nowPage)
                m_BallObj[nowPage].ShowUp(AnimType.FADEIN);

            if (lastPage >= 0 && m_BallObj.Count > lastPage && m_BallObj.Count > nowPage)
                m_BallObj[lastPage].Hide(AnimType.FADEOUT);
        }


        /// <summary>
        /// 創建球球
        /// </summary>
        public void Create()
        {
            // Create runs only once. A later Init refreshes the dots to its amount instead.
            if (m_BallObj != null)
                return;

            // 初始化 0點球位置位於最中心
            // 左右偏移量為 直徑
            // 之後開始繪製Ball
            // Count 與目前總遊戲數 相等

            m_BallObj = new List<PageBallItem>();
            m_BallObj.Clear();

            // Example: 4 dots with gap 20 give half 2 and i from -2 to 1, so the dots sit at x
            // -40, -20, 0 and 20.
            int TargetHalf = m_iBallAmount / 2;
            for (int i = -TargetHalf; i < m_iBallAmount - TargetHalf; i++)
            {
                PageBallItem item = Instantiate(m_BallBase, this.transform.position, Quaternion.identity);
                item.gameObject.transform.parent = this.gameObject.transform;
                item.gameObject.transform.localPosition = new Vector3(GapBetweenBall * i, m_BallBase.gameObject.transform.localPosition.y, 0);

                item.gameObject.transform.localScale = Vector3.one;
                item.gameObject.SetActive(true);
                m_BallObj.Add(item);
                item.Init();
            }
            // With an even count the row's centre is half a gap left of 0 (-10 in the example), so
            // moving this object right by half a gap recentres it.
            if (m_iBallAmount % 2 == 0)
            {
                this.gameObject.transform.localPosition = new Vector2(this.gameObject.transform.localPosition.x + GapBetweenBall / 2, this.gameObject.transform.localPosition.y);
            }

            if (m_BallObj.Count > 0)
            {
                // item.Init scales every dot to 0, so the first dot is shown at once for page 0.
                m_BallObj[0].ShowUp(AnimType.NORMAL);
            }


            m_bFinishCreate = true;
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="newAmount"></param>
        public void Refresh(int newAmount)
        {
            //重新生成清單
            //之後繼續生成
            if (newAmount > m_iBallAmount)
            {
                // Finds the largest dot x, so new dots are appended to the right end of the row.
                float fMostLeftDistance = float.MinValue;

                if (m_BallObj != null)
                {
                    foreach (PageBallItem item in m_BallObj)
                    {
                        if (item.gameObject.transform.localPosition.x > fMostLeftDistance)
                        {
                            fMostLeftDistance = item.gameObject.transform.localPosition.x;
                        }
                    }
                }
                else
                {
                    m_BallObj = new List<PageBallItem>();
                    fMostLeftDistance = 0;
                }

                // Example: three dots at -20, 0 and 20 growing to five with gap 20 get new dots at
                // 40 and 60. This object moves left 10 per dot, 20 in all, keeping the row
                // centred.
                for (int i = 0; i < newAmount - m_iBallAmount; i++)
                {
                    PageBallItem item = Instantiate(m_BallBase, this.transform.position, Quaternion.identity);
                    item.gameObject.transform.parent = this.gameObject.transform;
                    item.gameObject.transform.localPosition = new Vector3(fMostLeftDistance + GapBetweenBall * (i + 1), m_BallBase.gameObject.transform.localPosition.y, 0);

                    item.gameObject.transform.localScale = Vector3.one;
                    item.gameObject.SetActive(true);
                    m_BallObj.Add(item);
                    item.Init();
                    this.gameObject.transform.localPosition = new Vector2(this.gameObject.transform.localPosition.x - GapBetweenBall / 2, this.gameObject.transform.localPosition.y);
                }
                if (newAmount > 0)
                {
                    this.gameObject.SetActive(true);
                }
            }
            else if (newAmount < m_iBallAmount)
            {
                // Surplus dots come off the right end and are deactivated, not destroyed. Each
                // removal moves this object right by half a gap.
                for (int i = 0; i < this.m_iBallAmount - newAmount; i++)
                {
                    m_BallObj[m_BallObj.Count - 1].gameObject.SetActive(false);
                    m_BallObj.RemoveAt(m_BallObj.Count - 1);
                    this.gameObject.transform.localPosition = new Vector2(this.gameObject.transform.localPosition.x + GapBetweenBall / 2, this.gameObject.transform.localPosition.y);
                }
            }




            ForcePageAmt = newAmount;
            m_iBallAmount = newAmount;

            if (m_BallObj == null)
                return;

            // Every dot is rescaled to 0, and with only one dot it is deactivated, so a single
            // page shows no indicator.
            foreach (PageBallItem item in m_BallObj)
            {
                item.Init();
                item.gameObject.SetActive(m_BallObj.Count > 1);
            }

            // If the current page now lies beyond the last dot, no dot is shown.
            if (m_iNowPage < m_BallObj.Count)
            {
                m_BallObj[m_iNowPage].ShowUp(AnimType.NORMAL);
            }
        }
        #endregion
    }
}
