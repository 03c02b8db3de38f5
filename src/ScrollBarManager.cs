using System;
using UnityEngine;

/// <summary>
/// Progress bar of the lobby (experience, VIP points, downloads): the animated fill of
/// AchievementSummeryBarAnimation, and m_RateCallback told the fill rate (0..1) each time it changes.
/// </summary>
public class ScrollBarManager : AchievementSummeryBarAnimation
{
    public Action<float> m_RateCallback;

    private float m_fLastRate = -1f;

    private void LateUpdate()
    {
        if (m_FrontSprite == null || m_FrontSprite.fillAmount == m_fLastRate)
        {
            return;
        }
        m_fLastRate = m_FrontSprite.fillAmount;
        if (m_RateCallback != null)
        {
            m_RateCallback(m_fLastRate);
        }
    }
}
