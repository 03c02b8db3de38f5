using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Moves all widgets under its object to a new base depth, keeping the order and spacing of
    /// their first depths (the lowest widget goes to the base depth).
    /// </summary>
    public class UIWidgetDepthSorting : MonoBehaviour
    {
        private Dictionary<UIWidget, int> m_OriginDepthDic = new Dictionary<UIWidget, int>();

        public void SortUIWidget(int BaseDepth, bool IncludeInactive = false)
        {
            UIWidget[] _WidgetAry = GetComponentsInChildren<UIWidget>(IncludeInactive);
            int _MinDepth = int.MaxValue;
            foreach (UIWidget _Widget in _WidgetAry)
            {
                if (!m_OriginDepthDic.ContainsKey(_Widget))
                {
                    m_OriginDepthDic[_Widget] = _Widget.depth;
                }
                _MinDepth = Mathf.Min(_MinDepth, m_OriginDepthDic[_Widget]);
            }
            foreach (UIWidget _Widget in _WidgetAry)
            {
                _Widget.depth = BaseDepth + m_OriginDepthDic[_Widget] - _MinDepth;
            }
        }
    }
}
