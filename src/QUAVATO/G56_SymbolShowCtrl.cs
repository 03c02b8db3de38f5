/*
 * Adds game-specific handling of symbol prefabs to the shared symbol show controller.
 * ShowSingleSymbolAnim spawns the bingo prefab for one visible symbol, records it, plays it and
 * shows it at the end of the frame. Prefabs of symbol ID 1 get depths through G56_WildAnimCtrl and
 * raise Event_WildBingo. Wheel-stop prefabs of symbol ID 2 get a UISprite depth, and each is
 * linked to the previous one through G56_ScatterAnimCtrl.SetPreAnim until a stop call ends the
 * chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QUAVATO;
using UnityEngine;

namespace QUAVATO
{
    public class G56_SymbolShowCtrl : SymbolShowPrefabControllerEx
    {
        /// <summary>
        /// Raised with wheel index, sorted symbol index and prefab transform when a bingo prefab of
        /// symbol ID 1 plays.
        /// </summary>
        public Action<int, int, Transform> Event_WildBingo;

        /// <summary>
        /// Latest wheel-stop prefab of symbol ID 2; the next one starts its loop from this one's
        /// frame.
        /// </summary>
        private Transform m_LastScatterStopAnim;
        private List<Transform> m_SeedPrefabList = new List<Transform>();
        
        
        public void ShowSingleSymbolAnim(int _iWheelIndex, int _iSymbolIndex)
        {
            // The caller's index counts visible rows only. Adding the rows above the visible area
            // turns it into the sorted index used by the wheel controller and m_SymbolShowInfoAry;
            // for example, 1 hidden row and visible index 2 give 3.
            var _RealList = _iSymbolIndex + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount;
            SymbolEx _TempSymbolEx = m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(_iWheelIndex, _RealList);
            // The first setting with a matching symbol ID is used. If none matches, no prefab is
            // spawned, but the wild sound can still play.
            SymbolShowSetting _TempSettingInfo = m_SymbolShowSettingList.Find((_SearchSymbolShowSetting) =>
            {
                return _SearchSymbolShowSetting.m_iSymbolID == _TempSymbolEx.SymbolInfo.SymbolID;
            });

            if (_TempSettingInfo != null)
            {
                if (_TempSettingInfo.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform != null)
                {
                    Transform _TempBingoAnimaPrefab = CreatPrefab(
                        _TempSettingInfo.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform, 
                        m_AnimaPrefabTform, 
                        _TempSymbolEx.transform.position, 
                        Vector3.one);
                    m_SymbolShowInfoAry[_iWheelIndex][_RealList].m_BingoAnimaPrefabTform = _TempBingoAnimaPrefab;
                    PlayBingoAnimaPrefab(_TempSymbolEx.SymbolInfo.SymbolID, _TempBingoAnimaPrefab, _iWheelIndex, _RealList);
                    // ShowAnima is deferred by the coroutine below until the end of the current
                    // frame, after depths and events have been handled.
                    StartCoroutine(DelayShowAnima(_TempBingoAnimaPrefab, _iWheelIndex, _RealList));
                }
            }

            if (_TempSymbolEx.SymbolInfo.Type == SlotGameEx.SymbolType.Wild)
            {
                SlotAudioManager.Instance.PlayOnce("WildMultiple");
            }
        }

        private IEnumerator DelayShowAnima(Transform _prefabTform, int _wheelIndex, int _sortedIndex)
        {
            yield return new WaitForEndOfFrame();
            ShowAnima(_prefabTform, _wheelIndex, _sortedIndex);
        }

        /// <summary>
        /// Sets the depth first, then notifies any Event_WildBingo subscribers for symbol ID 1.
        /// </summary>
        public override void PlayBingoAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            ChangeAnimDepth(_iSymbolId, _PrefabTform, _iWheelIndex, _iSortedIndex);

            if (_iSymbolId == 1)
            {
                if (Event_WildBingo != null)
                {
                    Event_WildBingo(_iWheelIndex, _iSortedIndex, _PrefabTform);
                }
            }
        }

        public override void PlayWheelStopAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            ChangeAnimDepth(_iSymbolId, _PrefabTform, _iWheelIndex, _iSortedIndex);

            // Each stop prefab of ID 2 is linked to the previous one and then becomes the one the
            // next prefab links to; the first in a chain gets no link.
            if (_iSymbolId == 2)
            {
                if (m_LastScatterStopAnim != null)
                {
                    var _curScatterStop = _PrefabTform.GetComponent<G56_ScatterAnimCtrl>();
                    var _lastUISpriteAnim = m_LastScatterStopAnim.GetComponent<UISpriteAnimation>();
                    _curScatterStop.SetPreAnim(_lastUISpriteAnim);
                }

                m_LastScatterStopAnim = _PrefabTform;
            }
        }

        /// <summary>
        /// Stopping any ID 2 stop prefab ends the chain, even if it is not the latest one.
        /// </summary>
        public override void StopWheelStopAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            if (_iSymbolId == 2)
            {
                if (m_LastScatterStopAnim != null)
                { 
                    m_LastScatterStopAnim = null;
                }
            }
        }

        /// <summary>
        /// Slot = wheel * 6 + sortedIndex - 1, so sorted indexes 1 to 6 give each wheel its own
        /// range and higher wheels draw above lower ones. ID 1 uses three depths per slot inside
        /// G56_WildAnimCtrl. ID 2 uses 100 + slot; for example, wheel 2 with index 3 gives 114.
        /// </summary>
        private void ChangeAnimDepth(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            if (_iSymbolId == 1)
            {
                G56_WildAnimCtrl _spriteCtrl = _PrefabTform.GetComponent<G56_WildAnimCtrl>();
                _spriteCtrl.SetSpriteDepth(_iWheelIndex, _iSortedIndex);
            }
            else if (_iSymbolId == 2)
            {
                UISprite _spriteCtrl = _PrefabTform.GetComponent<UISprite>();
                _spriteCtrl.depth = 100 + (_iWheelIndex * 6 + _iSortedIndex - 1);
            }
        }

        /// <summary>
        /// Returns each prefab in m_SeedPrefabList to the spawn pool, then empties the list.
        /// </summary>
        private void DelayDespawnPrefabSeed()
        {
            for (int i = 0; i < m_SeedPrefabList.Count; i++)
            {
                m_SymbolShowSpawnPool.Despawn(m_SeedPrefabList[i]);
            }
            m_SeedPrefabList.Clear();
        }
    }
}
