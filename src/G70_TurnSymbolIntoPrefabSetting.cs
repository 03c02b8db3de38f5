/*
 * Inspector-edited list that pairs symbol IDs with prefabs; the prefab manager looks up a symbol's
 * entry here by its ID.
 */
using System.Collections.Generic;
using UnityEngine;

public class G70_TurnSymbolIntoPrefabSetting : MonoBehaviour
{
    [System.Serializable]
    public class TurnSymbolIntoPrefabData
    {
        public int m_iSymbolId;
        public Transform m_Prefab;
    }

    public List<TurnSymbolIntoPrefabData> m_TurnSymbolIntoPrefabData = new List<TurnSymbolIntoPrefabData>();

}
