/*
 * Extends the symbol prefab controller with two per-spin behaviours. Scatter prefabs (symbol ID 2)
 * that land are collected once each. The first one in a spin starts a coroutine that replays the
 * loop animation of every collected scatter together, once per loop clip length. Wheels added
 * through AddHideWheelIndex get their bingo prefabs hidden instead of played. Both lists are
 * cleared when a spin is prepared, and the wheel block's prepare-spin event resets the scatter
 * start flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QUAVATO;

namespace QUAVATO
{
    public class G70_SymbolShowPrefabCtrl : SymbolShowPrefabControllerEx
    {
        /// <summary>
        /// Duplicates are kept; PlayBingoAnimaPrefab only asks whether a wheel index is present.
        /// </summary>
        [System.NonSerialized]
        public List<int> m_iHideWheelIndex = new List<int>();

        List<G70_ScatterSymbolLoopAnima> m_ScatterSymbolLoopAnima = new List<G70_ScatterSymbolLoopAnima>();

        /// <summary>
        /// Set by the first scatter that lands in a spin, so later scatters join the running loop
        /// instead of restarting it.
        /// </summary>
        bool m_bPlayScatterLoopAnima = false;

        readonly int m_iScatterSymbolId = 2;

        [SerializeField]
        AnimationClip m_ScatterLoopAnimaClip;

        Coroutine m_SyncPlayScatterLoopAnimaCoroutine;

        protected override void InitialFinish()
        {
            m_WheelBlockControllerEx.Event_PrepareSpin += OnPrepareSpin;
        }

        protected override void DeInitialFinish()
        {
            m_WheelBlockControllerEx.Event_PrepareSpin -= OnPrepareSpin;
        }

        protected override void OnPrepareSpinFinish()
        {
            m_ScatterSymbolLoopAnima.Clear();
            m_iHideWheelIndex.Clear();
        }

        void OnPrepareSpin()
        {
            m_bPlayScatterLoopAnima = false;
        }

        public void AddHideWheelIndex(int _iWheelIndex)
        {
            m_iHideWheelIndex.Add(_iWheelIndex);
        }

        public override void PlayWheelStopAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            if (_iSymbolId == m_iScatterSymbolId)
            {
                G70_ScatterSymbolLoopAnima _ScatterSymbolLoopAnima = _PrefabTform.GetComponent<G70_ScatterSymbolLoopAnima>();
                if (_ScatterSymbolLoopAnima != null)
                {
                    // Exists compares references, so a prefab reported by two stop events is added
                    // once.
                    if (!m_ScatterSymbolLoopAnima.Exists((G70_ScatterSymbolLoopAnima _TempScatterSymbolLoopAnima) => { return _TempScatterSymbolLoopAnima == _ScatterSymbolLoopAnima; }))
                    {
                        m_ScatterSymbolLoopAnima.Add(_ScatterSymbolLoopAnima);
                        if (!m_bPlayScatterLoopAnima)
                        {
                            m_bPlayScatterLoopAnima = true;
                            // A loop left over from an earlier spin is stopped before the new one
                            // starts, so a single timer drives the loop.
                            if (m_SyncPlayScatterLoopAnimaCoroutine != null)
                            {
                                StopCoroutine(m_SyncPlayScatterLoopAnimaCoroutine);
                            }
                            m_SyncPlayScatterLoopAnimaCoroutine = StartCoroutine(SyncPlayScatterLoopAnima());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only wheels listed in m_iHideWheelIndex are handled; this override plays nothing for the
        /// others.
        /// </summary>
        public override void PlayBingoAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            bool isHiddenWheel = m_iHideWheelIndex.Exists(
                            (int _SearchWheelIndex) =>
                            {
                                return _SearchWheelIndex == _iWheelIndex;
                            }
                            );
            if (isHiddenWheel)
            {
                HideAnimaPrefab(_iWheelIndex, _iSortedIndex);
            }
        }

        /// <summary>
        /// The first wait lets the landing animation finish before the first loop. The loop has no
        /// exit. Scatters added during a wait join on the next beat, so all of them stay in step,
        /// and after the list is cleared it iterates nothing until a new scatter restarts it.
        /// </summary>
        IEnumerator SyncPlayScatterLoopAnima()
        {
            yield return new WaitForSeconds(m_ScatterLoopAnimaClip.length);
            while (true)
            {
                for (int i = 0; i < m_ScatterSymbolLoopAnima.Count; i++)
                {
                    m_ScatterSymbolLoopAnima[i].PlayScatterLoopAnima();
                }
                yield return new WaitForSeconds(m_ScatterLoopAnimaClip.length);
            }
        }

        /// <summary>
        /// Rewrites only the visible rows. With OutOfTopSymbolAmount 1 and VisibleSymbolAmount 3,
        /// rows 1 to 3 each get a fresh SymbolInfo for _SymbolId, created with 0 as its second
        /// argument, and rows outside that range are left as they are.
        /// </summary>
        public void ChangeWheelAllSymbolToWithSymbol(int _iWheelIndex, int _SymbolId)
        {
            int iWheelEndIndex = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount;
            for (int i = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; i < iWheelEndIndex; i++)
            {
                SlotGameEx.SymbolInfomation _SymbolInfo = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(_SymbolId, 0);
                m_SymbolShowInfoAry[_iWheelIndex][i].m_SymbolEx.SymbolInfo = _SymbolInfo;
            }
        }
    }
}
