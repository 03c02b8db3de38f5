/*
 * Lays out a row of NGUI widgets horizontally. Once enabled it waits the configured delay,
 * optionally activates every widget, then walks the visible ones twice. The first pass sets each
 * child pivot and sums the scaled widths plus the spacing between them. The second pass moves a
 * cursor across the row and places each widget relative to the parent pivot using that total. A
 * background sprite, if set, is then sized to the total plus padding, and null or inactive widgets
 * are skipped in both passes.
 */
using UnityEngine;

/// <summary>
/// 管理橫向Widget的位置，如果有只有一個卻出現空白的情況表示挑到不隱藏元素
/// </summary>
public class UIWidgetGrid : MonoBehaviour
{
    public enum ALIGN_PIVOT
    {
        LEFT   = 0,
        CENTER = 1,
        RIGHT  = 2,
    }

    private const  float c_fHalf                        = 0.5f;
    [HeaderAttribute("UIWidth設定")]
    public         int   m_iDelayUpdateTime             = 0;
    /// <summary>
    /// When true, InitSize first activates every widget in the array, so none may be null.
    /// </summary>
    public         bool  m_bInitFinishOpenActive        = false;
    public         float m_fUIWidgetSpacing             = 0.0f;
    /// <summary>
    /// True puts every widget at y 0; false keeps each widget's own y.
    /// </summary>
    public         bool  m_bAlignYAxis                  = true;

    [HeaderAttribute("由左至右排序")]
    public         UIWidget[]           m_UIWidgetAry;
    public         ALIGN_PIVOT          m_PARENT_ALIGN_PIVOT    = ALIGN_PIVOT.LEFT;
    public         ALIGN_PIVOT          m_CHILD_ALIGN_PIVOT     = ALIGN_PIVOT.LEFT;

    [HeaderAttribute("背景圖片設定")]
    public         int                  m_iBGAddtionWidth;
    public         int                  m_iBGAddtionHeight;
    public         UISprite             m_UIWidgetBGUISprite;

    /// <summary>
    /// Rebuilt from zero on every InitSize; the height ends as the last visible widget's height.
    /// </summary>
    private        float                m_fUIWidgetContentTotalWidth;
    private        float                m_fUIWidgetContentTotalHeight;

    private void OnEnable()
    {
        StartCoroutine(DelayInitSize());
    }

    /// <summary>
    /// Can be called directly to redo the layout after widgets change.
    /// </summary>
    public void InitSize()
    {
        OpenActive();

        m_fUIWidgetContentTotalWidth    = 0.0f;
        m_fUIWidgetContentTotalHeight   = 0.0f;

        SetUIWidgetContentPos();
        InitUIWidgetGridBGSize();
    }
	
    System.Collections.IEnumerator DelayInitSize()
    {
        yield return new WaitForSeconds(m_iDelayUpdateTime);
        InitSize();
    }

    private void SetUIWidgetContentPos()
    {
        if(m_UIWidgetAry.Length == 0)
        {
            return;
        }

        // Widgets skipped here are skipped in the second pass too, so the total matches what gets
        // placed.
        int iCountVisibleObj = 0;
        for(int i = 0 ; i < m_UIWidgetAry.Length ; i++)
        {
            if(m_UIWidgetAry[i] == null || 
               m_UIWidgetAry[i].gameObject.activeInHierarchy == false)
            {
                continue;
            }
            
            if(m_CHILD_ALIGN_PIVOT == ALIGN_PIVOT.LEFT)
            {
                m_UIWidgetAry[i].pivot = UIWidget.Pivot.Left;
            }
            if(m_CHILD_ALIGN_PIVOT == ALIGN_PIVOT.CENTER)
            {
                m_UIWidgetAry[i].pivot = UIWidget.Pivot.Center;
            }
            if(m_CHILD_ALIGN_PIVOT == ALIGN_PIVOT.RIGHT)
            {
                m_UIWidgetAry[i].pivot = UIWidget.Pivot.Right;
            }

            m_fUIWidgetContentTotalWidth    += (m_UIWidgetAry[i].width * m_UIWidgetAry[i].transform.localScale.x);
            
            if(m_UIWidgetBGUISprite != null)
            {
                // Height is overwritten, not summed, so only the last visible widget counts, and
                // it is gathered only when there is a background.
                m_fUIWidgetContentTotalHeight  = m_UIWidgetAry[i].height;
            }
            
            iCountVisibleObj ++;
        }
        // Spacing goes only between widgets, so three visible widgets add two gaps. With none
        // visible, the total becomes minus the spacing.
        m_fUIWidgetContentTotalWidth += m_fUIWidgetSpacing * (iCountVisibleObj - 1);

        // Cursor measured from the row's left edge; each child pivot decides which point of its
        // widget sits on the cursor when placed.
        float fPosCount = 0.0f;
        for(int i = 0 ; i < m_UIWidgetAry.Length ; i++) 
        {
            if(m_UIWidgetAry[i] == null || 
               m_UIWidgetAry[i].gameObject.activeInHierarchy == false)
            {
                continue;
            }
            
            if(m_CHILD_ALIGN_PIVOT == ALIGN_PIVOT.CENTER)
            {
                fPosCount += (m_UIWidgetAry[i].width * m_UIWidgetAry[i].transform.localScale.x) * c_fHalf;
            }
            if(m_CHILD_ALIGN_PIVOT == ALIGN_PIVOT.RIGHT)
            {
                // With a right pivot the width is added before placing and the spacing after.
                fPosCount += (m_UIWidgetAry[i].width * m_UIWidgetAry[i].transform.localScale.x);
            }

            float fYPos = 0.0f;

            if(m_bAlignYAxis == false)
            {
                fYPos = m_UIWidgetAry[i].transform.localPosition.y;
            }

            // Example with a centre parent pivot, left child pivot, widths 100 and 60 and spacing
            // 10: the total is 170. The first widget goes to 0 − 85 = −85 and the second to 110 −
            // 85 = 25, so the row spans −85 to 85.
            if(m_PARENT_ALIGN_PIVOT == ALIGN_PIVOT.LEFT) 
            {
                m_UIWidgetAry[i].transform.localPosition = new Vector3(fPosCount, fYPos, m_UIWidgetAry[i].transform.localPosition.z);
            }
            else if(m_PARENT_ALIGN_PIVOT == ALIGN_PIVOT.CENTER)
            {
                m_UIWidgetAry[i].transform.localPosition = new Vector3(fPosCount - (m_fUIWidgetContentTotalWidth * c_fHalf), fYPos, 
                                                                       m_UIWidgetAry[i].transform.localPosition.z);
            }
            else if(m_PARENT_ALIGN_PIVOT == ALIGN_PIVOT.RIGHT)
            {
                m_UIWidgetAry[i].transform.localPosition = new Vector3(fPosCount - m_fUIWidgetContentTotalWidth, fYPos,
                                                                       m_UIWidgetAry[i].transform.localPosition.z);
            }
            
            // After placing, the cursor moves to the next widget's left edge: a left pivot adds
            // the full width, a centre pivot the other half, a right pivot nothing more, each plus
            // the spacing once.
            if(m_CHILD_ALIGN_PIVOT == ALIGN_PIVOT.LEFT)
            {
                fPosCount += (m_UIWidgetAry[i].width * m_UIWidgetAry[i].transform.localScale.x) + m_fUIWidgetSpacing;
            }
            else if(m_CHILD_ALIGN_PIVOT == ALIGN_PIVOT.CENTER)
            {
                fPosCount += ((m_UIWidgetAry[i].width * m_UIWidgetAry[i].transform.localScale.x) * c_fHalf) + m_fUIWidgetSpacing;
            }
            else if(m_CHILD_ALIGN_PIVOT == ALIGN_PIVOT.RIGHT)
            {
                fPosCount += m_fUIWidgetSpacing;
            }
        }
    }

    private void InitUIWidgetGridBGSize()
    {
        if(m_UIWidgetBGUISprite == null)
        {
            return;
        }

        Vector3 BGPos = m_UIWidgetBGUISprite.transform.localPosition;

        if(m_PARENT_ALIGN_PIVOT == ALIGN_PIVOT.LEFT)
        {
            m_UIWidgetBGUISprite.pivot   = UIWidget.Pivot.Left;
            // With a left pivot the background starts half the padding left of the row; a total of
            // 170 with padding 20 gives x = −10 and width 190, ending at 180.
            BGPos.x = -(m_iBGAddtionWidth * c_fHalf);
        }
        else if(m_PARENT_ALIGN_PIVOT == ALIGN_PIVOT.CENTER)
        {
            m_UIWidgetBGUISprite.pivot = UIWidget.Pivot.Center;
        }
        else if(m_PARENT_ALIGN_PIVOT == ALIGN_PIVOT.RIGHT)
        {
            m_UIWidgetBGUISprite.pivot = UIWidget.Pivot.Right;
            BGPos.x = m_iBGAddtionWidth * c_fHalf;
        }

        m_UIWidgetBGUISprite.transform.localPosition = BGPos;
        // The cast truncates any fractional width left by scaled widgets.
        m_UIWidgetBGUISprite.width  = (int)(m_fUIWidgetContentTotalWidth + m_iBGAddtionWidth);
        m_UIWidgetBGUISprite.height = (int)(m_fUIWidgetContentTotalHeight + m_iBGAddtionHeight);
    }

    private void OpenActive()
    {
        if(m_bInitFinishOpenActive == false)
        {
            return;
        }

        for(int i = 0 ; i < m_UIWidgetAry.Length ; i++)
        {
            m_UIWidgetAry[i].gameObject.SetActive(true);
        }
    }
}
