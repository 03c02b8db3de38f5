/*
 * Extends the base symbol-show controller with scatter loop animations, big-wild bingo reactions
 * and helpers that show or hide wheel symbols. After initialisation it subscribes to the wheel
 * controller's bingo, stop-bingo and prepare-spin events, the item trigger and the rule-break
 * event, and it removes the same handlers on deinitialisation. Scatter prefabs reported by
 * PlayWheelStopAnimaPrefab are collected, and one coroutine tells them all to switch to their loop
 * animation at the same moments. The bingo handlers start or stop the Zeus wild manager's bingo
 * animation on winning columns, and PrepareSpin resets the per-spin flags.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using QUAVATO;
using PathologicalGames;
using Spine.Unity;

namespace QUAVATO
{
    public class G73_SymbolShowPrefabCtrl : SymbolShowPrefabControllerEx
    {
        private readonly int m_iScatterSymbolId = 2; //舍利子的ID
        private bool m_bPlayScatterLoopAnima = false; //是否已經撥放舍利子的LoopAnima
        /// <summary>
        /// True until the first bingo involving a Zeus wild in the current spin; ResetFeatureWild
        /// sets it back at each PrepareSpin.
        /// </summary>
        private bool m_bFirstBingo = true;

        public G73_ZeusBigWildAnimaManager m_ZeusBigWildAnimaManager; //天神的Manager

        /// <summary>
        /// Static, so one bingo voice is shared by all instances of this class; while it is set, no
        /// new bingo voice is started.
        /// </summary>
        private static AudioSource m_BingoAudioSource = null;
        [SerializeField]
        private SkeletonAnimation m_LoopAnimaSpine;
        /// <summary>
        /// Scatter components that have stopped on the wheels in the current spin; each is added
        /// once, and the list is cleared when spin preparation finishes.
        /// </summary>
        private List<G73_ScatterSymbolLoopAnima> m_ScatterSymbolLoopAnima = new List<G73_ScatterSymbolLoopAnima>();
        private Coroutine m_SyncPlayScatterLoopAnimaCoroutine;

        //Prepare結束時
        protected override void OnPrepareSpinFinish()
        {
            m_ScatterSymbolLoopAnima.Clear();
        }

        // Initial 初始化完成時呼叫
        protected override void InitialFinish()
        {
            SlotGDK.Instance.Event_ItemTrigger += ShowAllSymbolSprite;
            m_WheelBlockControllerEx.Event_ShowBingo += ExtraSpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_StopBingo += ExtraDeSpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_PrepareSpin += ResetFeatureWild;
            m_SymbolShowPrefabRule.RuleBreak += RuleBreak;

            // Every wheel's symbol-changed event is hooked, so a replaced symbol has its sprite
            // enabled and is shown.
            for (int j = 0; j < m_WheelBlockControllerEx.WheelAry.Length; j++)
            {
                m_WheelBlockControllerEx.WheelAry[j].Event_SymbolChanged += OnChangeSymbol; //當有滾輪圖示改變時
            }
        }

        // Deinitial 移除時呼叫
        protected override void DeInitialFinish()
        {
            SlotGDK.Instance.Event_ItemTrigger -= ShowAllSymbolSprite;
            m_WheelBlockControllerEx.Event_ShowBingo -= ExtraSpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_StopBingo -= ExtraDeSpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_PrepareSpin -= ResetFeatureWild;
            m_SymbolShowPrefabRule.RuleBreak -= RuleBreak;

            for (int j = 0; j < m_WheelBlockControllerEx.WheelAry.Length; j++)
            {
                m_WheelBlockControllerEx.WheelAry[j].Event_SymbolChanged -= OnChangeSymbol; //當有滾輪圖示改變時
            }
        }

        //把所有滾輪圖示設為可視
        private void ShowAllSymbolSprite()
        {
            // Visits every sorted index of every wheel, including positions outside the visible
            // range, and re-enables their sprites, which undoes HideWheelAllSymbol.
            for (int _iCol = 0; _iCol < m_WheelBlockControllerEx.WheelAry.Length; _iCol++)
            {
                for (int _iSortedIndex = 0; _iSortedIndex < m_WheelBlockControllerEx.WheelAry[_iCol].SymbolAry.Length; _iSortedIndex++)
                {
                    m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(_iCol, _iSortedIndex).SetSpriteEnable(true);
                }
            }
        }

        /// <summary>
        /// 打破不能重複的規則時呼叫
        /// </summary>
        private void RuleBreak(int _iSymbolId)
        {
            if(_iSymbolId == m_iScatterSymbolId)
            {
                StopScatterLoopAnima();
            }
        }

        /// <summary>
        /// 隱藏卷軸BingoFrame
        /// </summary>
        public void HideWheelAllSymbol(int _iWheelIndex)
        {
            // Only the visible range is hidden: sorted indices from OutOfTopSymbolAmount up to,
            // but not including, OutOfTopSymbolAmount plus VisibleSymbolAmount. With 1 symbol
            // above the top and 3 visible, indices 1, 2 and 3 are hidden.
            int iTargetSymbolAmount = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount;
            for (int _iSortedIndex = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; _iSortedIndex < iTargetSymbolAmount; _iSortedIndex++) //與Spawn值如果不同表示不是可顯示範圍內
            {
                m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex].m_SymbolEx = null; //重設 , 以防下次顯示時會誤判到和上次一樣的生成值而略過
                m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(_iWheelIndex, _iSortedIndex).SetSpriteEnable(false);
            }
        }

        /// <summary>
        /// 同步舍利子的動畫
        /// </summary>
        private IEnumerator SyncPlayScatterLoopAnima()
        {
            // The first wait lasts as long as the first animation in the loop skeleton's data, and
            // each later pass waits the second animation's duration. Each pass asks every
            // collected scatter to switch; a scatter whose stop animation has not finished ignores
            // the call and is asked again on the next pass. The loop ends only when
            // StopScatterLoopAnima stops the coroutine.
            yield return new WaitForSeconds(m_LoopAnimaSpine.SkeletonDataAsset.GetSkeletonData(true).Animations.Items[0].Duration);
            while (true)
            {
                for (int i = 0; i < m_ScatterSymbolLoopAnima.Count; i++)
                {
                    m_ScatterSymbolLoopAnima[i].PlayScatterLoopAnima();
                }
                yield return new WaitForSeconds(m_LoopAnimaSpine.SkeletonDataAsset.GetSkeletonData(true).Animations.Items[1].Duration);
            }
        }

        /// <summary>
        /// 如果舍利子已經播放開始停止動畫的話，就不在改變撥放的動畫
        /// </summary>
        public override void PlayWheelStopAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            // Only scatter prefabs that carry G73_ScatterSymbolLoopAnima are registered, and a
            // component already in the list is skipped. The sync coroutine starts with the first
            // registration of a spin. m_bPlayScatterLoopAnima stays true until ResetFeatureWild,
            // so later scatters only join the list, even after the coroutine has been stopped.
            if (_iSymbolId == m_iScatterSymbolId)
            {
                G73_ScatterSymbolLoopAnima _ScatterSymbolLoopAnima = _PrefabTform.GetComponent<G73_ScatterSymbolLoopAnima>();

                if (_ScatterSymbolLoopAnima != null &&
                    !m_ScatterSymbolLoopAnima.Exists(_TempScatterSymbolLoopAnima => _TempScatterSymbolLoopAnima == _ScatterSymbolLoopAnima))
                {
                    m_ScatterSymbolLoopAnima.Add(_ScatterSymbolLoopAnima);
                    if (!m_bPlayScatterLoopAnima)
                    {
                        m_bPlayScatterLoopAnima = true;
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
        /// 改變滾輪上圖示
        /// </summary>
        public void ChangeTargetSymbol(int _iWheelIndex, int _iSortIndex, int _SymbolId)
        {
            // The symbol is replaced and its sprite enabled, which also brings back a symbol
            // hidden by HideWheelAllSymbol.
            SlotGameEx.SymbolInfomation _SymbolInfo = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(_SymbolId, 0);
            m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(_iWheelIndex, _iSortIndex).ChangeSymbol(_SymbolInfo);
            m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(_iWheelIndex, _iSortIndex).SetSpriteEnable(true);
        }

        /// <summary>
        /// 開始播放bingo
        /// </summary>
        private void ExtraSpawnBingoAnimaPrefab(List<short[]> _SymbolList, bool _bIsShowSGBingo)
        {
            bool bPlayBigWildSound = false;
            // _SymbolList holds one array per column, indexed from the first visible row, and an
            // entry of 1 marks a winning position. Adding OutOfTopSymbolAmount turns that row into
            // the wheel's sorted index: row 0 with one symbol above the top reads sorted index 1.
            for (int _iCol = 0; _iCol < _SymbolList.Count; _iCol++)
            {
                bool bHasFind = false;
                for (int _iSortedIndex = 0; _iSortedIndex < _SymbolList[_iCol].Length; _iSortedIndex++)
                {
                    if (_SymbolList[_iCol][_iSortedIndex] == 1)
                    {
                        bHasFind = true;
                        int iHasWild = m_WheelBlockControllerEx.WheelAry[_iCol].GetSymbolBySortedIndex(_iSortedIndex + m_WheelBlockControllerEx.WheelAry[_iCol].OutOfTopSymbolAmount).SymbolInfo.SymbolID;
                        if (iHasWild == m_iScatterSymbolId) //如果符號是舍利子
                        {
                            StopScatterLoopAnima();
                        }
                    }
                }
                // A column's Zeus wild plays its bingo animation only when that column has at
                // least one winning position.
                if (bHasFind && m_ZeusBigWildAnimaManager.CheckWheelExistZeusWild(_iCol))
                {
                    m_ZeusBigWildAnimaManager.PlayBingoAnima(_iCol);
                    bPlayBigWildSound = true;
                }
            }

            // The bingo voice plays once per spin, on the first bingo that involves a Zeus wild,
            // and only if no voice is still held. Random.Range with integer bounds excludes the
            // upper bound, so each of the two clips has an equal chance.
            if (bPlayBigWildSound && m_bFirstBingo)
            {
                if (m_BingoAudioSource == null)
                {
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        m_BingoAudioSource = SlotAudioManager.Instance.PlayOnce("big_wild_win", null, false);
                    }
                    else
                    {
                        m_BingoAudioSource = SlotAudioManager.Instance.PlayOnce("big_wild_win2", null, false);
                    }
                }
                m_bFirstBingo = false;
            }
        }

        /// <summary>
        /// 停止播放bingo
        /// </summary>
        private void ExtraDeSpawnBingoAnimaPrefab(List<short[]> _SymbolList, bool _bIsShowSGBingo)
        {
            // A null list skips the per-column work, but the bingo voice is still stopped and
            // cleared.
            if (_SymbolList != null)
            {
                for (int _iCol = 0; _iCol < _SymbolList.Count; _iCol++)
                {
                    bool bHasFind = false;
                    for (int _iSortedIndex = 0; _iSortedIndex < _SymbolList[_iCol].Length; _iSortedIndex++)
                    {
                        if (_SymbolList[_iCol][_iSortedIndex] == 1)
                        {
                            bHasFind = true;
                        }
                    }

                    if (bHasFind && m_ZeusBigWildAnimaManager.CheckWheelExistZeusWild(_iCol))
                    {
                        m_ZeusBigWildAnimaManager.StopBingoAnima(_iCol);
                    }
                }
            }

            if (m_BingoAudioSource != null)
            {
                SlotAudioManager.Instance.Stop(m_BingoAudioSource);
                m_BingoAudioSource = null;
            }
        }

        /// <summary>
        /// 當滾輪上的圖示有改變時撥放圖示播放動畫
        /// </summary>
        private void OnChangeSymbol(int _iWheelIndex , int _iSymbolIndex , SymbolEx _SymbolEx)
        {
            _SymbolEx.SetSpriteEnable(true);
            _SymbolEx.Show();
        }

        /// <summary>
        /// PrepareSpin時會呼叫的初始化功能
        /// </summary>
        private void ResetFeatureWild()
        {
            // Stops the scatter sync before the flags are reset, so the first scatter of the next
            // spin starts a fresh coroutine.
            StopScatterLoopAnima();
            m_bFirstBingo = true;
            m_bPlayScatterLoopAnima = false;

            // Zeus wilds are kept across spins only in SpecialGame mode; in every other mode they
            // are all returned to the pool.
            if (MainGameHostEx.MonoRef.GetNowPlayMode() != SlotGameEx.GamePlayMode.SpecialGame)
            {
                m_ZeusBigWildAnimaManager.DespawnAllZeusBigWild();
            }
        }

        /// <summary>
        /// 停止舍利子動畫
        /// </summary>
        private void StopScatterLoopAnima()
        {
            // Only stops the coroutine; the stored handle and m_bPlayScatterLoopAnima are left as
            // they are, and each scatter keeps the animation it is showing.
            if (m_SyncPlayScatterLoopAnimaCoroutine != null)
            {
                StopCoroutine(m_SyncPlayScatterLoopAnimaCoroutine);
            }
        }
    }
}
