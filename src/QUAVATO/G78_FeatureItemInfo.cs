/*
 * Pairs a feature item kind with its numeric argument, which serves as the spin count or
 * multiplier for those kinds.
 */
using UnityEngine;
namespace QUAVATO
{
    public class G78_FeatureItemInfo
    {
        public G78_FeatureItemKind m_FeatureItemKind = G78_FeatureItemKind.None;
        public double m_dArg = 0;
        public G78_FeatureItemInfo(G78_FeatureItemKind _FeatureItemKind, double _dArg = 0)
        {
            m_FeatureItemKind = _FeatureItemKind;
            m_dArg = _dArg;
        }
    }
}
