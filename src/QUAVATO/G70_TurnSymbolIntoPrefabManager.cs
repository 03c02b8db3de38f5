/*
 * Swaps chosen reel symbols for pooled prefabs. When a game start request arrives, Init hooks each
 * wheel's symbol-change and stop events and the block's prepare-spin event. Any symbol change
 * first returns the prefab already on that symbol to the pool. If the new symbol ID then has an
 * entry in the setting list, it hides the symbol sprite and spawns that prefab under it. A wheel
 * stop returns the prefabs on all of its symbols, and the dictionary records which SymbolEx holds
 * which spawned prefab so it can be despawned later.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using QUAVATO;

namespace QUAVATO
{
    public class G70_TurnSymbolIntoPrefabManager : MonoBehaviour
    {
        [SerializeField]
        WheelBlockControllerEx m_WheelBlockControllerEx;

        [SerializeField]
        SpawnPool m_SpawnPool;

        [SerializeField]
        G70_TurnSymbolIntoPrefabSetting m_TurnSymbolIntoPrefabSetting;

        /// <summary>
        /// Holds at most one prefab per symbol. RecoverPrefab removes a symbol's entry before any
        /// new Add for it, so Add never meets an existing key.
        /// </summary>
        Dictionary<SymbolEx, Transform> m_TurnSymbolIntoPrefabRecordDic = new Dictionary<SymbolEx, Transform>();

        void Awake()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest += Init;
        }

        private void OnDestroy()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest -= Init;
            if (m_WheelBlockControllerEx != null)
            {
                for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
                {
                    m_WheelBlockControllerEx.Event_PrepareSpin -= OnPrepareSpin;
                    m_WheelBlockControllerEx.WheelAry[i].Event_SymbolChanged -= OnChangeSymbol;
                    m_WheelBlockControllerEx.WheelAry[i].Event_WheelStopped -= OnSingleWheelStop;
                }
            }
        }

        void Init(System.EventArgs _Args)
        {
            if (m_WheelBlockControllerEx != null)
            {
                for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
                {
                    m_WheelBlockControllerEx.Event_PrepareSpin += OnPrepareSpin;
                    m_WheelBlockControllerEx.WheelAry[i].Event_SymbolChanged += OnChangeSymbol;
                    m_WheelBlockControllerEx.WheelAry[i].Event_WheelStopped += OnSingleWheelStop;
                }
            }
        }

        void OnPrepareSpin()
        {
            // Rechecks every slot against the symbol it will show, found through
            // GetTargetSymbolBySortedIndex, so the prefabs match the new spin from the start.
            for (int iWheelIndex = 0; iWheelIndex < m_WheelBlockControllerEx.WheelAry.Length; iWheelIndex++)
            {
                for (int iSortedIndex = 0; iSortedIndex < m_WheelBlockControllerEx.WheelAry[iWheelIndex].SymbolAry.Length; iSortedIndex++)
                {
                    OnChangeSymbol(iWheelIndex, iSortedIndex, m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(iWheelIndex, iSortedIndex));
                }
            }
        }

        void OnChangeSymbol(int _iWheelIndex, int _iSymbolIndex, SymbolEx _SymbolEx)
        {
            RecoverPrefab(_SymbolEx);

            // Find returns the first entry with a matching ID, or null when there is none; in that
            // case the sprite stays visible and no prefab is spawned.
            G70_TurnSymbolIntoPrefabSetting.TurnSymbolIntoPrefabData _SymbolSetting = m_TurnSymbolIntoPrefabSetting.m_TurnSymbolIntoPrefabData.Find((G70_TurnSymbolIntoPrefabSetting.TurnSymbolIntoPrefabData _SearchTurnSymbolIntoPrefabData) =>
            {
                return _SearchTurnSymbolIntoPrefabData.m_iSymbolId == _SymbolEx.SymbolInfo.SymbolID;
            });

            if (_SymbolSetting != null)
            {
                _SymbolEx.SetSpriteEnable(false);
                Transform _TurnSymbolIntoPrefab = m_SpawnPool.Spawn(_SymbolSetting.m_Prefab, _SymbolEx.transform);
                // Reset under the new parent, so the prefab sits centered on the symbol at unit
                // scale whatever state it was pooled in.
                _TurnSymbolIntoPrefab.localPosition = Vector3.zero;
                _TurnSymbolIntoPrefab.localScale = Vector3.one;
                m_TurnSymbolIntoPrefabRecordDic.Add(_SymbolEx, _TurnSymbolIntoPrefab);
            }

        }

        void OnSingleWheelStop(int _iWheelIndex, SymbolEx[] _SymbolExAry)
        {
            // Removes every prefab on the stopped wheel and makes the symbol sprites visible
            // again.
            for (int i = 0; i < _SymbolExAry.Length; i++)
            {
                RecoverPrefab(_SymbolExAry[i]);
            }
        }

        void RecoverPrefab(SymbolEx _SymbolEx)
        {
            // Symbols with no recorded prefab are skipped, so this can run on every symbol change.
            if (m_TurnSymbolIntoPrefabRecordDic.ContainsKey(_SymbolEx))
            {
                _SymbolEx.SetSpriteEnable(true);
                // Moved back under the pool's transform before Despawn, which leaves the symbol
                // with no prefab child.
                m_TurnSymbolIntoPrefabRecordDic[_SymbolEx].SetParent(m_SpawnPool.transform);
                m_SpawnPool.Despawn(m_TurnSymbolIntoPrefabRecordDic[_SymbolEx]);
                m_TurnSymbolIntoPrefabRecordDic.Remove(_SymbolEx);
            }
        }
    }
}
