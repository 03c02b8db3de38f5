/*
 * Places a row of RectTransforms left to right along world x, starting from this object's
 * position, with fixed spacing and left, center or right alignment. It runs in edit mode too. Each
 * Update sums the widths, using an ILayoutElement's preferredWidth when one exists and the rect
 * width otherwise. Items are moved only when that total changes or after OnEnable.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// 排序UI
    /// </summary>
    [ExecuteInEditMode]
    public class G75_UIHorizontal : MonoBehaviour
    {
        public enum ALIGN_PIVOT
        {
            LEFT,
            CENTER,
            RIGHT,
        }

        [Header("由左至右排序")]
        public RectTransform[] m_UIObjectAry;
        [Tooltip("UI的間距")]
        public float m_fSpecing;
        [Tooltip("排序的對齊方式")]
        public ALIGN_PIVOT m_PARENT_ALIGN_PIVOT = ALIGN_PIVOT.CENTER;

        Transform m_AnchorPoint;
        float m_fTotleWidth;
        /// <summary>
        /// Parallel to m_UIObjectAry and built only in OnEnable, so a changed array needs a
        /// re-enable before the indexes match again. Null entries fall back to the rect width.
        /// </summary>
        List<ILayoutElement> m_UILayout = new List<ILayoutElement>();
        bool m_bReset;

        private void Start()
        {
        }

        private void Update()
        {
            if (CheckBeChanged())
            {
                SetUIWidgetContentPos();
            }
        }

        private void OnEnable()
        {
            m_AnchorPoint = this.transform;
            m_UILayout.Clear();
            for (int i = 0; i < m_UIObjectAry.Length; i++)
            {
                m_UILayout.Add(m_UIObjectAry[i].GetComponent<ILayoutElement>());
            }

            // Forces one layout after enabling, even when the total width is unchanged.
            m_bReset = true;
        }

        /// <summary>
        /// 是否要重新排序
        /// </summary>
        /// <returns></returns>
        bool CheckBeChanged()
        {
            bool result = false;
            float tFlag = 0;
            for (int i = 0; i < m_UILayout.Count; i++)
            {
                if (m_UILayout[i] != null)
                {
                    tFlag += m_UILayout[i].preferredWidth;
                }
                else
                {
                    tFlag += m_UIObjectAry[i].rect.width;
                }
            }

            // Adds Count - 1 gaps. For example, widths 100, 50 and 100 with spacing 10 give 270.
            tFlag += (m_UILayout.Count - 1) * m_fSpecing;

            // This is an exact float comparison, so any change in width or spacing triggers a
            // relayout.
            if (tFlag != m_fTotleWidth || m_bReset)
            {
                m_bReset = false;
                result = true;
                m_fTotleWidth = tFlag;
            }

            return result;
        }

        /// <summary>
        /// 重新設定UI的位置
        /// </summary>
        void SetUIWidgetContentPos()
        {
            float tAnchorPoint = m_AnchorPoint.position.x;

            switch (m_PARENT_ALIGN_PIVOT)
            {
                case ALIGN_PIVOT.CENTER:
                    // For example, anchor x 0 with total 270 starts at -135, and the item centres
                    // land at -85, 0 and 85.
                    tAnchorPoint -= m_fTotleWidth * 0.5f;
                    break;
                case ALIGN_PIVOT.LEFT:
                    break;
                case ALIGN_PIVOT.RIGHT:
                    tAnchorPoint -= m_fTotleWidth;
                    break;
                // Reached only by an enum value outside the three named members; nothing is moved
                // in that case.
                default:
                    Debug.LogError("SetUIWidgetContentPos() : m_PARENT_ALIGN_PIVOT Error");
                    return;
            }

            for (int i = 0; i < m_UIObjectAry.Length; i++)
            {
                Vector3 tTargetPos = m_UIObjectAry[i].position;
                float tWidth = 0;
                if (m_UILayout[i] != null)
                {
                    tWidth = m_UILayout[i].preferredWidth;
                }
                else
                {
                    tWidth += m_UIObjectAry[i].rect.width;
                }
                // Centres each item at the running anchor plus half its width. Only x changes; y
                // and z are kept.
                tTargetPos.x = tAnchorPoint + tWidth * 0.5f;
                m_UIObjectAry[i].position = tTargetPos;

                tAnchorPoint += tWidth + m_fSpecing;
            }
        }
    }
}
