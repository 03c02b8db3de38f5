/*
 * Grows a UI widget's width and height by up to set maxima over m_fDuring seconds, then shrinks it
 * back to its original size, repeating, in edit mode too. Growth per second is the maximum divided
 * by the duration; fractions pile up each frame and are added as whole pixels once above 1. For
 * example, a maximum of 20 over 2 seconds gives 10 per second, about 0.17 per frame at 60 frames
 * per second, so a pixel is added roughly every seventh frame and the leftover fraction is
 * dropped.
 */
using UnityEngine;
using DG.Tweening;

[ExecuteInEditMode]
public class TweenWidgetSize : MonoBehaviour
{
    public UIWidget m_widget;
    public float m_fDelatWidthMax;
    public float m_fDelatHeightMax;
    public float m_fDuring;
    
    float m_fOriWidth;
    float m_fOriHeight;

    float m_fDeltaX;
    float m_fDeltaY;

    float m_fKeepDeltaX;
    float m_fKeepDeltaY;

    bool m_bIsRevert;


    void Awake()
    {
        m_fOriWidth = m_widget.width;
        m_fOriHeight = m_widget.height;

        // With m_fDuring zero or less no rates are set and Update does nothing.
        if (m_fDuring > 0)
        {
            m_fDeltaX = m_fDelatWidthMax / m_fDuring;
            m_fDeltaY = m_fDelatHeightMax / m_fDuring;
        }
    }

    void Update()
    {
        if (m_fDuring > 0)
        {
            float deltaX = Time.deltaTime * m_fDeltaX;
            float deltaY = Time.deltaTime * m_fDeltaY;

            m_fKeepDeltaX += deltaX;
            m_fKeepDeltaY += deltaY;

            if (m_bIsRevert)
            {
                deltaX = -deltaX;
                deltaY = -deltaY;
            }

            if (m_fKeepDeltaX > 1)
            {
                // The direction is applied here, adding or removing the whole pixels piled up.
                m_widget.width += (int)(m_bIsRevert ? -m_fKeepDeltaX : m_fKeepDeltaX);
                m_fKeepDeltaX = 0;
            }
            if (m_fKeepDeltaY > 1)
            {
                m_widget.height += (int)(m_bIsRevert ? -m_fKeepDeltaY : m_fKeepDeltaY);
                m_fKeepDeltaY = 0;
            }

            
            if (!m_bIsRevert)
            { 
                // Once either side passes its limit, both are snapped to the maximum and the
                // direction flips to shrinking.
                if (m_widget.width > m_fOriWidth + m_fDelatWidthMax ||
                    m_widget.height > m_fOriHeight + m_fDelatHeightMax)
                {
                    m_bIsRevert = true;
                    m_widget.width = (int)(m_fOriWidth + m_fDelatWidthMax);
                    m_widget.height = (int)(m_fOriHeight + m_fDelatHeightMax);
                }
                else
                {
                    return;
                }
            }
            else
            {
                // Once either side drops below its original size, both are snapped back and growth
                // starts again.
                if (m_widget.width < m_fOriWidth ||
                    m_widget.height < m_fOriHeight)
                {
                    m_bIsRevert = false;
                    m_widget.width = (int)m_fOriWidth;
                    m_widget.height = (int)m_fOriHeight;
                }
                else
                {
                    return;
                }
            }
        }
    }
}
