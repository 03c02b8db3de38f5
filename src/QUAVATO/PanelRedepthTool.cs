using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Moves the UIPanels under it (itself included) to a new depth, keeping the order and spacing
    /// of their first depths: the lowest panel goes to the new depth.
    /// </summary>
    public class PanelRedepthTool : MonoBehaviour
    {
        private Dictionary<UIPanel, int> m_OriginDepthDic = new Dictionary<UIPanel, int>();

        public void ReDepth(int NewDepth)
        {
            UIPanel[] _PanelAry = GetComponentsInChildren<UIPanel>(true);
            int _MinDepth = int.MaxValue;
            foreach (UIPanel _Panel in _PanelAry)
            {
                if (!m_OriginDepthDic.ContainsKey(_Panel))
                {
                    m_OriginDepthDic[_Panel] = _Panel.depth;
                }
                _MinDepth = Mathf.Min(_MinDepth, m_OriginDepthDic[_Panel]);
            }
            foreach (UIPanel _Panel in _PanelAry)
            {
                _Panel.depth = NewDepth + m_OriginDepthDic[_Panel] - _MinDepth;
            }
        }
    }
}
