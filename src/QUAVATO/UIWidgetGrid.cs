/*
 * Lays out a row of NGUI widgets left to right in array order around this object's origin, and
 * sizes an optional background sprite to fit them. On enable, a coroutine waits m_iDelayUpdateTime
 * seconds and then calls InitSize. InitSize can first switch every listed widget on, then resets
 * the width and height totals, places the active widgets with SetUIWidgetContentPos, and finally
 * resizes the background from the totals that pass measured. Only widgets active in the hierarchy
 * count toward size and position.
 */
using UnityEngine;
using System.Collections;

namespace QUAVATO
{
    public class UIWidgetGrid : MonoBehaviour
    {
        public enum ALIGN_PIVOT
        {
            LEFT,
            CENTER,
            RIGHT,
        }

        /// <summary>
        /// When true, each widget's y is set to 0; when false, its current y is kept.
        /// </summary>
        public bool m_bAlignYAxis = true;
        /// <summary>
        /// Where the row sits relative to the origin: starting at it, centred on it, or ending at
        /// it.
        /// </summary>
        public ALIGN_PIVOT m_PARENT_ALIGN_PIVOT = ALIGN_PIVOT.CENTER;

        [Header("UIWidth設定")]
        public int m_iDelayUpdateTime;
        /// <summary>
        /// When set, InitSize activates every listed widget before measuring so all of them take
        /// part in the layout.
        /// </summary>
        public bool m_bInitFinishOpenActive;
        /// <summary>
        /// Gap in local units between neighbouring active widgets; it is not scaled.
        /// </summary>
        public float m_fUIWidgetSpacing;
        [Header("由左至右排序")]
        public UIWidget[] m_UIWidgetAry;
        [Header("背景圖片設定")]
        public int m_iBGAddtionWidth;
        public int m_iBGAddtionHeight;
        /// <summary>
        /// Optional; when null, only positions are updated and no height is measured.
        /// </summary>
        public UISprite m_UIWidgetBGUISprite;

        /// <summary>
        /// These totals are accumulated by SetUIWidgetContentPos, so InitSize must zero both before
        /// each layout.
        /// </summary>
        private float m_fUIWidgetContentTotalWidth;
        private float m_fUIWidgetContentTotalHeight;

        const float c_fHalf = 0.5f;

        void OnEnable ()
        {
            StartCoroutine(DelayInitSize());
        }

        IEnumerator DelayInitSize()
        {
            // The delay is an int, so only whole seconds can be set.
            yield return new WaitForSeconds(m_iDelayUpdateTime);
            InitSize();
        }

        public void InitSize ()
        {
            // Activation comes first because the measuring pass skips inactive widgets.
            OpenActive();
            m_fUIWidgetContentTotalWidth = 0;
            m_fUIWidgetContentTotalHeight = 0;
            SetUIWidgetContentPos();
            InitUIWidgetGridBGSize();
        }

        void SetUIWidgetContentPos ()
        {
            // An empty array leaves positions alone and both totals at zero, so the background
            // shrinks to the added margins only.
            if(m_UIWidgetAry.Length == 0)
            {
                return;
            }
            int iActiveCount = 0;
            for(int i = 0; i < m_UIWidgetAry.Length; ++i)
            {
                if((m_UIWidgetAry[i] == null) || (!m_UIWidgetAry[i].gameObject.activeInHierarchy))
                {
                    continue;
                }
                ++iActiveCount;
                //把有效的Icon個數都算上,總長度才會正確
                m_fUIWidgetContentTotalWidth += m_UIWidgetAry[i].width * m_UIWidgetAry[i].transform.localScale.x;
                if (m_UIWidgetBGUISprite != null)
                {
                    // Height is not summed: the last active widget's unscaled height is kept, and
                    // only when a background exists.
                    m_fUIWidgetContentTotalHeight = m_UIWidgetAry[i].height;
                }
            }

            // Spacing is counted only between active widgets. With 3 active widgets and spacing
            // 10, 20 is added.
            m_fUIWidgetContentTotalWidth += m_fUIWidgetSpacing * Mathf.Max(0, iActiveCount - 1);

            // Running x cursor from the row's left edge; each widget advances it by its scaled
            // width plus the spacing.
            float fiCurrentX = 0;

            // Example: widths 100 and 50, scale 1, spacing 10, CENTER, centre pivots, total 160.
            // The first widget sits at 50 - 80 = -30 and the cursor moves to 110; the second sits
            // at 135 - 80 = 55, leaving a 10-unit gap between them.
            for(int i = 0; i < m_UIWidgetAry.Length; ++i)
            {
                if((m_UIWidgetAry[i] == null) || (!m_UIWidgetAry[i].gameObject.activeInHierarchy))
                {
                    continue;
                }
                //先根據icon的pivot來決定x軸起始位置
                if (m_UIWidgetAry[i].pivot == UIWidget.Pivot.Center)
                {
                    // Centre and right pivots put the widget's anchor inside its span, so the
                    // cursor first moves by half or all of the scaled width.
                    fiCurrentX += (m_UIWidgetAry[i].width * m_UIWidgetAry[i].transform.localScale.x * c_fHalf);
                }
                if (m_UIWidgetAry[i].pivot == UIWidget.Pivot.Right)
                {
                    fiCurrentX += (m_UIWidgetAry[i].width * m_UIWidgetAry[i].transform.localScale.x * 1f);
                }

                //x起始位置依序補上對齊
                float yAxisAlign = 0f;
                if (!m_bAlignYAxis)
                {
                    yAxisAlign = m_UIWidgetAry[i].transform.localPosition.y;
                }
                // LEFT puts the row's left edge at 0, CENTER shifts the row by half the total
                // width, and RIGHT shifts it by the whole width so the row ends at 0.
                if (m_PARENT_ALIGN_PIVOT == ALIGN_PIVOT.LEFT)
                {
                    m_UIWidgetAry[i].transform.localPosition = new Vector3(fiCurrentX, yAxisAlign, m_UIWidgetAry[i].transform.localPosition.z);
                }
                else if (m_PARENT_ALIGN_PIVOT == ALIGN_PIVOT.CENTER)
                {
                    m_UIWidgetAry[i].transform.localPosition = new Vector3(fiCurrentX - (m_fUIWidgetContentTotalWidth * c_fHalf), yAxisAlign, m_UIWidgetAry[i].transform.localPosition.z);
                }
                else if (m_PARENT_ALIGN_PIVOT == ALIGN_PIVOT.RIGHT)
                {
                    m_UIWidgetAry[i].transform.localPosition = new Vector3(fiCurrentX - m_fUIWidgetContentTotalWidth, yAxisAlign, m_UIWidgetAry[i].transform.localPosition.z);
                }

                //準備下一個icon位置,x起始位置依序補上spacing
                if (m_UIWidgetAry[i].pivot == UIWidget.Pivot.Left)
                {
                    // After placing, the cursor moves past the rest of the widget's width plus the
                    // gap. A right-pivot widget has already counted its width.
                    fiCurrentX += (m_UIWidgetAry[i].width * m_UIWidgetAry[i].transform.localScale.x + m_fUIWidgetSpacing);
                }
                else if (m_UIWidgetAry[i].pivot == UIWidget.Pivot.Center)
                {
                    fiCurrentX += (m_UIWidgetAry[i].width * m_UIWidgetAry[i].transform.localScale.x * c_fHalf + m_fUIWidgetSpacing);
                }
                else if (m_UIWidgetAry[i].pivot == UIWidget.Pivot.Right)
                {
                    fiCurrentX += m_fUIWidgetSpacing;
                }
            }
        }

        void InitUIWidgetGridBGSize()
        {
            if(m_UIWidgetBGUISprite == null)
            {
                return;
            }
            //依照grid對齊方式, 先把背景往左/右偏移一半背景擴大尺寸,保證背景有擴出grid
            Vector3 v3Pos = m_UIWidgetBGUISprite.transform.localPosition;
            // LEFT and RIGHT shift the background outward by half the extra width so the margin
            // splits evenly on both sides; CENTER keeps the current x.
            if (m_PARENT_ALIGN_PIVOT == ALIGN_PIVOT.LEFT)
            {
                m_UIWidgetBGUISprite.pivot = UIWidget.Pivot.Left;
                v3Pos.x = -(m_iBGAddtionWidth * c_fHalf);
            }
            else if (m_PARENT_ALIGN_PIVOT == ALIGN_PIVOT.CENTER)
            {
                m_UIWidgetBGUISprite.pivot = UIWidget.Pivot.Center;
            }
            else if (m_PARENT_ALIGN_PIVOT == ALIGN_PIVOT.RIGHT)
            {
                m_UIWidgetBGUISprite.pivot = UIWidget.Pivot.Right;
                v3Pos.x = (m_iBGAddtionWidth * c_fHalf);
            }
            m_UIWidgetBGUISprite.transform.localPosition = v3Pos;
            // The float totals are truncated to int, so a total of 160.6 plus a margin of 20 gives
            // a width of 180.
            m_UIWidgetBGUISprite.width = (int)(m_fUIWidgetContentTotalWidth + m_iBGAddtionWidth);
            m_UIWidgetBGUISprite.height = (int)(m_fUIWidgetContentTotalHeight + m_iBGAddtionHeight);
        }

        void OpenActive()
        {
            if (!m_bInitFinishOpenActive)
            {
                return;
            }
            for (int i = 0; i < m_UIWidgetAry.Length; ++i)
            {
                // Null slots are skipped here and in the layout pass.
                if (m_UIWidgetAry[i] == null)
                {
                    continue;
                }
                m_UIWidgetAry[i].gameObject.SetActive(true);
            }
        }
    }
}
