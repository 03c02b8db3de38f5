using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Symbol animation display for this game, plus the feature wilds put over the reels by the
    /// wild feature; they stay until the feature fades out.
    /// </summary>
    public class G61_SymbolShowCtrl : SymbolShowPrefabControllerEx
    {
        private readonly List<Transform> m_FeatureWildList = new List<Transform>();

        public void CreateFeatureWildSymbolInPool(Transform _WildPrefab, Vector3 _Position)
        {
            m_FeatureWildList.Add(CreatPrefab(_WildPrefab, m_AnimaPrefabTform, _Position, Vector3.one));
        }

        public void DeSpawnFeatureWilds()
        {
            for (int i = 0; i < m_FeatureWildList.Count; i++)
            {
                m_SymbolShowSpawnPool.Despawn(m_FeatureWildList[i]);
            }
            m_FeatureWildList.Clear();
        }
    }
}
