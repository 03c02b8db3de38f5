/*
 * Drives per-symbol presentation for a slot wheel block. InitialFinish hooks the block's
 * prepare-spin and single-wheel-stopped events, and DeInitialFinish unhooks them. As each wheel
 * halts, it plays stop sounds for feature and scatter symbols. Stop prefabs for buoys go to a
 * callback, and scatter prefabs are collected so one coroutine per spin can replay all their loop
 * animations in step. ChangeWheelToFishWild and ClearAnima let outside code rewrite or clear one
 * wheel's visible cells, dropping the recorded symbols and their animation prefabs.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
	public class G74_SymbolShowPrefabCtrl : SymbolShowPrefabControllerEx
	{
        /// <summary>
        /// Both this and m_iBuoySymbolId hold 4. This one selects the stop sound, and the other
        /// selects the buoy callback in PlayWheelStopAnimaPrefab.
        /// </summary>
        private readonly int m_iFeatureSymbolId = 4;	// 特色符號(救生圈)
        private readonly int m_iBuoySymbolId = 4;		// 特色符號(救生圈)
        /// <summary>
        /// Never assigned, so it keeps the int default 0. ChangeWheelToFishWild writes this id into
        /// every visible cell except the center.
        /// </summary>
        private readonly int m_iEmptySymbolId;		// 空的符號
        private readonly int m_iFishWildSymbolId = 6;	// 大魚野狼符號
        private readonly int m_iVisibleCenterSymbolIndex = 1;
        private readonly int m_iScatterSymbolId = 2;	// 特色(Scatter)

        /// <summary>
        /// Receives the wheel index and prefab transform each time a buoy symbol's stop prefab
        /// plays. When null, the buoy prefab is not forwarded.
        /// </summary>
        public Action<int, Transform> m_GetBuoySymbol;

        /// <summary>
        /// Scatter loop animators gathered in the current spin. The list is cleared in
        /// OnPrepareSpinFinish, and the sync coroutine re-reads it every cycle, so scatters that
        /// land later join the next cycle.
        /// </summary>
        private List<G74_ScatterSymbolLoopAnima> m_ScatterSymbolLoopAnimaList = new List<G74_ScatterSymbolLoopAnima>();
        /// <summary>
        /// Set by the first scatter prefab of a spin and reset in OnPrepareSpin, so the sync
        /// coroutine is started once per spin.
        /// </summary>
        private bool m_bPlayScatterLoopAnima;
        [SerializeField]
        private AnimationClip m_ScatterAppearAnimaClip;
        [SerializeField]
        private AnimationClip m_ScatterLoopAnimaClip;
        private Coroutine m_SyncPlayScatterLoopAnimaCoroutine;

		protected override void InitialFinish()
		{
            m_WheelBlockControllerEx.Event_PrepareSpin += OnPrepareSpin;
            m_WheelBlockControllerEx.Event_SingleWheelStopped += PlayFeatureSymbolSound;
        }

        protected override void DeInitialFinish()
        {
            m_WheelBlockControllerEx.Event_PrepareSpin -= OnPrepareSpin;
            m_WheelBlockControllerEx.Event_SingleWheelStopped -= PlayFeatureSymbolSound;
        }

        protected override void OnPrepareSpinFinish()
        {
            m_ScatterSymbolLoopAnimaList.Clear();
        }

       	private void OnPrepareSpin()
		{
            m_bPlayScatterLoopAnima = false;
        }

        private void PlayFeatureSymbolSound(int _iWheelCtrlIndex, int _iWheelIndex, SymbolEx[] _SortedSymbolAry)
        {
            // Walks only the visible rows in sorted order, from OutOfTopSymbolAmount up to
            // OutOfTopSymbolAmount + VisibleSymbolAmount. For example, 1 hidden row and 3 visible
            // rows give j = 1, 2, 3. A sound is requested for every matching cell, not once per
            // wheel.
            for (int i = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].VisibleSymbolAmount, j = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; j < i; j++)
            {
                if (m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(_iWheelIndex, j).SymbolInfo.SymbolID == m_iFeatureSymbolId)
                {
                    SlotAudioManager.Instance.PlayOnce("feature_stop", null, true);
                }
                if (m_SymbolShowPrefabRule.CheckSymbolShow(_iWheelIndex, m_iScatterSymbolId))
                {
                    if (m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(_iWheelIndex, j).SymbolInfo.SymbolID == m_iScatterSymbolId)
                    {
                        SlotAudioManager.Instance.PlayOnce("special_stop", null, true);
                    }
                }
            }
        }

        //-----Public-----//
        public void ChangeWheelToFishWild(int _iWheelIndex)
        {
            int _iVisibleEndIndex = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount;
            // With OutOfTopSymbolAmount 1, the center is 1 + 1 = 2. Of visible cells 1 to 3, cell
            // 2 becomes the fish wild and cells 1 and 3 get the empty symbol.
            int _iVisibleCenterIndex = m_iVisibleCenterSymbolIndex + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount;

            for (int i = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; i < _iVisibleEndIndex; i++)
            {
                if (m_SymbolShowInfoAry[_iWheelIndex][i].m_WheelStopAnimaPrefabTform != null)
                {
                    //關掉動畫物件
                    HideAnimaPrefab(_iWheelIndex, i);
                }
                //刪除紀錄的符號
                m_SymbolShowInfoAry[_iWheelIndex][i].m_SymbolEx = null;
                //換上野狼符號
                QUAVATO.SlotGameEx.SymbolInfomation _SymbolInfomation = null;
                if (i == _iVisibleCenterIndex)
                {
                    _SymbolInfomation = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(m_iFishWildSymbolId, 0);
                    m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(_iWheelIndex, _iVisibleCenterIndex).ChangeSymbol(_SymbolInfomation);
                }
                else
                {
                    _SymbolInfomation = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(m_iEmptySymbolId, 0);
                    m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(_iWheelIndex, i).ChangeSymbol(_SymbolInfomation);
                }
            }
        }

        /// <summary>
        /// Hides every visible cell's prefab without first checking that one exists, and leaves the
        /// symbols themselves unchanged.
        /// </summary>
        public void ClearAnima(int _iWheelIndex)
        {
            int _iVisibleEndIndex = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount;
            for (int i = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; i < _iVisibleEndIndex; i++)
            {
                HideAnimaPrefab(_iWheelIndex, i);
                m_SymbolShowInfoAry[_iWheelIndex][i].m_SymbolEx = null;
            }
        }

        public override void PlayWheelStopAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            if(_iSymbolId == m_iBuoySymbolId)
            {
                if (m_GetBuoySymbol != null)
                {
                    m_GetBuoySymbol(_iWheelIndex, _PrefabTform);
                }
            }
            //播放Scatter停輪後動畫 等所有Scatter都出現時再播放Loop動畫
            if(_iSymbolId == m_iScatterSymbolId)
            {
                G74_ScatterSymbolLoopAnima _ScatterSymbolLoopAnima = _PrefabTform.GetComponent<G74_ScatterSymbolLoopAnima>();
                // Prefabs without the component are ignored, and the Exists check keeps the same
                // animator from being listed twice.
                if (_ScatterSymbolLoopAnima != null && !m_ScatterSymbolLoopAnimaList.Exists(_TempScatterSymbolLoopAnima => _TempScatterSymbolLoopAnima == _ScatterSymbolLoopAnima))
                {
                    m_ScatterSymbolLoopAnimaList.Add(_ScatterSymbolLoopAnima);
                    if (!m_bPlayScatterLoopAnima)
                    {
                        m_bPlayScatterLoopAnima = true;
                        // Stops a coroutine left over from an earlier spin before starting the new
                        // one, so only one sync loop runs.
                        if (m_SyncPlayScatterLoopAnimaCoroutine != null)
                        {
                            StopCoroutine(m_SyncPlayScatterLoopAnimaCoroutine);
                        }
                        m_SyncPlayScatterLoopAnimaCoroutine = StartCoroutine(SyncPlayScatterLoopAnima());
                    }
                }
            }
        }

        /// <summary>
        /// First waits one appear clip length so the scatter can finish appearing. It then loops
        /// without end: every listed animator starts its loop at the same moment, and each round
        /// waits one loop clip length. It stops only through StopCoroutine in
        /// PlayWheelStopAnimaPrefab or when Unity halts this behaviour's coroutines.
        /// </summary>
        private IEnumerator SyncPlayScatterLoopAnima()
        {
            yield return new WaitForSeconds(m_ScatterAppearAnimaClip.length);
            while (true)
            {
                for (int i = 0; i < m_ScatterSymbolLoopAnimaList.Count; i++)
                {
                    m_ScatterSymbolLoopAnimaList[i].PlayScatterLoopAnima();
                }
                yield return new WaitForSeconds(m_ScatterLoopAnimaClip.length);
            }
        }
    }
}
