/*
 * Holds an Inspector-editable list pairing each symbol ID with a tracker prefab, alongside a
 * dictionary field keyed by symbol ID that maps to GameObjects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class SymbolTracker : MonoBehaviour
    {
        [Serializable]
        public class TrackerInfo
        {
            public int m_SymbolID;
            public GameObject TrackerPrefab;
        }

        [Serializable]
        public class TrackerInfoList : ReorderableList<TrackerInfo> { }

        public TrackerInfoList m_TrackerInfoList;

        private Dictionary<int, GameObject> m_TrackerDic;

        void Start()
        {

        }

        void Update()
        {

        }
    }
}
