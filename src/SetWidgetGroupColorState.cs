/*
 * Tints a fixed group of NGUI widgets by named color states. Awake records each widget's starting
 * color, the setters multiply that stored color by the chosen state's color, and ResetGroupColor
 * puts the stored colors back. Because the base is always the stored color, switching from one
 * state to another never compounds tints.
 */
using System;
using UnityEngine;

public class SetWidgetGroupColorState : MonoBehaviour {

    [SerializeField]
    private UIWidget[] m_WidgetAry = null;

    [SerializeField]
    private ColorStateItem[] m_ColorStateAry = null;

    private Color[] m_OriginColorAry = null;
    private int m_iWidgetCount = 0;
    private int m_iColorStateCount = 0;

    private void Awake()
    {
        m_iColorStateCount = m_ColorStateAry.Length;
        m_iWidgetCount = m_WidgetAry.Length;
        m_OriginColorAry = new Color[m_iWidgetCount];

        for (int i = 0; i < m_iWidgetCount; i++)
        {
            if (m_WidgetAry[i] != null)
            {
                m_OriginColorAry[i] = m_WidgetAry[i].color;
            }
            else
            {
                // Null slots get white so each stored color stays aligned with m_WidgetAry by
                // index.
                m_OriginColorAry[i] = Color.white;
            }
        }
    }

    public void SetGroupState(string sStateName)
    {
        // FindIndex takes the first state with that name; an unknown name gives -1 and leaves
        // every widget unchanged.
        int idx = Array.FindIndex(m_ColorStateAry, o => o.StateName == sStateName);
        if (idx > -1)
        {
            for (int i = 0; i < m_iWidgetCount; i++)
            {
                if (m_WidgetAry[i] != null)
                {
                    // Unity multiplies colors per channel: a stored (1, 0.5, 0, 1) times a state
                    // of (0.5, 0.5, 0.5, 1) gives (0.5, 0.25, 0, 1).
                    Color color = m_OriginColorAry[i] * m_ColorStateAry[idx].StateColor;
                    m_WidgetAry[i].color = color;
                    m_WidgetAry[i].MonoUpdate();
                }
            }
        }
    }

    public void SetSingleState(int iWidgetIndex, string sStateName)
    {
        // Indexes at or past the widget count are ignored.
        if (iWidgetIndex < m_iWidgetCount)
        {
            if (m_WidgetAry[iWidgetIndex] != null)
            {
                int idx = Array.FindIndex(m_ColorStateAry, o => o.StateName == sStateName);
                if (idx > -1)
                {
                    Color color = m_OriginColorAry[iWidgetIndex] * m_ColorStateAry[idx].StateColor;
                    m_WidgetAry[iWidgetIndex].color = color;

                    m_WidgetAry[iWidgetIndex].MonoUpdate();
                }
            }
        }

    }

    public void ResetGroupColor()
    {
        for (int i = 0; i < m_iWidgetCount; i++)
        {
            if (m_WidgetAry[i] != null)
            {
                m_WidgetAry[i].color = m_OriginColorAry[i];
            }
        }
    }

    [System.Serializable]
    public class ColorStateItem
    {
        public string StateName = null;
        public Color StateColor;
    }
}
