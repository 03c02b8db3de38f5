/*
 * Drags the map panel sideways with the pointer. A press starts dragging after a short delay. Each
 * FixedUpdate adds the pointer's horizontal world movement, scaled by the speed, to the panel
 * position. The result is clamped between 0 and the negated end position.
 */
using UnityEngine;
using System.Collections;

public class TreatureMapPanelCtrl : MonoBehaviour 
{
    private int m_iMoveSpeed = 2000;
    private bool m_bIsMove = false;
    private Vector2 m_vMovePos;
    private Vector2 m_vStartPos;
    [SerializeField] GameObject m_MapPanel;
    private float m_EndPositionX;

    void FixedUpdate()
    {
        if (m_bIsMove)
        {

            //计算移动方向  

           m_vMovePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
           m_vMovePos = new Vector2(m_vMovePos.x - m_vStartPos.x, 0);
           // Example: a pointer move of 0.01 world units right becomes 0.01 × 2000 = 20 local
           // units.
           m_vMovePos = (Vector2)m_MapPanel.transform.localPosition + m_vMovePos * m_iMoveSpeed;

          
            {
                if (m_vMovePos.x > 0)
                {
                    m_vMovePos.x = 0;
                }
                else if (m_vMovePos.x <= m_EndPositionX)
                {
                    m_vMovePos.x = m_EndPositionX;
                }
                // Moves 30% of the way toward the target each fixed step, which smooths the drag.
                m_MapPanel.transform.localPosition = Vector2.Lerp(m_MapPanel.transform.localPosition, m_vMovePos, 0.3f);
            }
            // Reset each step, so the next step measures only new pointer movement.
            m_vStartPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);//记录起始位置  
        }
    }
    void OnPress(bool isDown)
    {
        // Stops a pending start, so a quick press and release cannot begin a drag after the
        // release.
        StopCoroutine("DelayDown");
        if (isDown)
        {
            StartCoroutine("DelayDown");
        }
        else
        {
            m_bIsMove = false;
        }
    }

    IEnumerator DelayDown()
    {
        yield return new WaitForSeconds(0.01f);
        m_vStartPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);//开始拖动，记录起始位置  
        m_bIsMove = true;
    }

    public void SetTreatureMapEndPosition(float x) 
    {
        // Stored negated because the panel moves left to reveal later sections, which keeps the
        // clamp range at [-x, 0].
        m_EndPositionX = -x;
    }

    public void SetStartPanelPos(Vector2 pos) 
    {
        m_MapPanel.transform.localPosition = pos;
    }
}
