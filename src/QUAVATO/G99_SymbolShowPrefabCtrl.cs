/*
 * Extends the base symbol-show controller for one slot game's wheel presentation. It filters
 * line-win (bingo) animations so that scatter symbols animate only in the special-game display and
 * other symbols only outside it. It also decides wheel-stop sounds and which symbols need stop
 * animations, and it can turn a wheel into a single fish wild in the centre row with empty cells
 * around it. Every scatter's loop animation is kept in step by one coroutine, whose running flag
 * is reset by the prepare-spin event and by the scatter stop-animation callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G99_SymbolShowPrefabCtrl : SymbolShowPrefabControllerEx
    {
        /// <summary>
        /// 浮標Symbol出現[指定滾輪編號, 符號動畫Root]
        /// </summary>
        public System.Action<int, Transform> m_GetBuoySymbol;
        /// <summary>
        /// Scatter符號出現動畫
        /// </summary>
        [SerializeField]
        private AnimationClip m_ScatterAppearAnimaClip;
        /// <summary>
        /// Scatter符號常駐動畫
        /// </summary>
        [SerializeField]
        private AnimationClip m_ScatterLoopAnimaClip;
        /// <summary>
        /// 魚符號ID
        /// </summary>
        private readonly int m_iFeatureSymbolId = 4;
        /// <summary>
        /// 浮標符號ID
        /// </summary>
        private readonly int m_iBuoySymbolId = 4;
        /// <summary>
        /// 空氣
        /// </summary>
        private readonly int m_iEmptySymbolId;
        /// <summary>
        /// 魚就是萬用
        /// </summary>
        private readonly int m_iFishWildSymbolId = 6;
        /// <summary>
        /// 只顯示中間那格
        /// </summary>
        private readonly int m_iVisibleCenterSymbolIndex = 1;
        /// <summary>
        /// 是否正在播放Scatter常駐動畫
        /// </summary>
        private bool m_bPlayScatterLoopAnima;
        /// <summary>
        /// 同步播放Scatter動畫Coroutine
        /// </summary>
        private Coroutine m_SyncPlayScatterLoopAnimaCoroutine;
        /// <summary>
        /// Scatter符號ID
        /// </summary>
        private readonly int m_iScatterSymbolId = 2;
        /// <summary>
        /// Scatter符號動畫List
        /// </summary>
        private List<G99_ScatterSymbolLoopAnima> m_ScatterSymbolLoopAnimaList = new List<G99_ScatterSymbolLoopAnima>();
        /// <summary>
        /// 初始化完成Function
        /// </summary>
        protected override void InitialFinish()
        {
            // The handler is subscribed here and removed in DeInitialFinish, so OnPrepareSpin only
            // runs before spins that fall between the two calls.
            m_WheelBlockControllerEx.Event_PrepareSpin += OnPrepareSpin;
        }
        /// <summary>
        /// 反初始化完成Function
        /// </summary>
        protected override void DeInitialFinish()
        {
            m_WheelBlockControllerEx.Event_PrepareSpin -= OnPrepareSpin;
        }
        /// <summary>
        /// 準備轉輪後的Function
        /// </summary>
        protected override void OnPrepareSpinFinish()
        {
            // The list is emptied after each spin is prepared, so scatter animations from the
            // previous spin are not restarted by the sync loop.
            m_ScatterSymbolLoopAnimaList.Clear();
        }
        /// <summary>
        /// 產生Bingo影片Prefab
        /// </summary>
        /// <param name="_SymbolList">押線符號List</param>
        /// <param name="_bIsShowSGBingo">是否顯示特色遊戲Bingo</param>
        protected override void SpawnBingoAnimaPrefab(List<short[]> _SymbolList, bool _bIsShowSGBingo)
        {
            // Bingo動畫音效
            var bingoAnimationAudioName = string.Empty;
            // 符號是否被顯示
            var symbolIsShow = false;
            // 生成Bingo動畫Prefab
            for (int wheelIndex = 0; wheelIndex < _SymbolList.Count; wheelIndex++)
            {
                // 特色遊戲符號魚的押線放在symbolIndex[1], scatter也是
                for (int symbolIndex = 0; symbolIndex < _SymbolList[wheelIndex].Length; symbolIndex++)
                {
                    // 該符號有押線
                    if (_SymbolList[wheelIndex][symbolIndex] == 1)
                    {
                        // 加上該滾輪被移除符號數
                        var sortedIndex = symbolIndex + m_WheelBlockControllerEx.WheelAry[wheelIndex].OutOfTopSymbolAmount;
                        // 該符號是否有被顯示
                        if (!m_SymbolShowInfoAry[wheelIndex][sortedIndex].ActiveSelf()) continue;
                        // 尋找互換前的符號
                        var symbolEx = m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(wheelIndex, sortedIndex);
                        // 尋找目前處於該符號的ShowSetting
                        var symbolShowsetting = m_SymbolShowSettingList.Find(_SearchSymbolShowSetting =>
                        {
                            return _SearchSymbolShowSetting.m_iSymbolID == symbolEx.SymbolInfo.SymbolID;
                        });
                        // Any earlier animation in this cell is hidden before the decision. A cell
                        // whose symbol has no show setting, or that is filtered out below,
                        // therefore ends with no bingo animation.
                        HideAnimaPrefab(wheelIndex, sortedIndex);
                        if (symbolShowsetting != null)
                        {
                            // Scatter (ID 2) cells animate only when _bIsShowSGBingo is true, and
                            // all other symbols only when it is false. For example, ID 2 with
                            // false, or ID 5 with true, gives no animation and no sound.
                            symbolIsShow = (symbolEx.SymbolInfo.SymbolID == m_iScatterSymbolId && _bIsShowSGBingo) ||
                                           (symbolEx.SymbolInfo.SymbolID != m_iScatterSymbolId && !_bIsShowSGBingo);
                            //如果特殊遊戲顯示則Scatter生成動畫
                            if (symbolShowsetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform != null && symbolIsShow)
                            {
                                // 生成符號動畫
                                var animationTransform = CreatPrefab(
                                    symbolShowsetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform,
                                    m_AnimaPrefabTform, symbolEx.transform.position, Vector3.one);
                                ShowAnima(animationTransform, wheelIndex, sortedIndex);
                                m_SymbolShowInfoAry[wheelIndex][sortedIndex].m_BingoAnimaPrefabTform =
                                    animationTransform;
                            }

                            // 是否播放動畫音效
                            if (symbolShowsetting.m_BingoAnimaPrefabArgs.m_sAudioKey != string.Empty && symbolIsShow)
                            {
                                // 一段押線中有兩個符號動畫被成立的話, 遵循符號由小到大的規定
                                bingoAnimationAudioName = symbolShowsetting.m_BingoAnimaPrefabArgs.m_sAudioKey;
                            }
                        }
                    }
                }
            }
            // 等所有 Bingo 動畫生成完再播音效
            if (bingoAnimationAudioName != string.Empty)
            {
                // Only one sound plays per call. Each qualifying symbol overwrites the key in
                // wheel-then-row order, so the last one found wins, and it plays after every
                // animation has been spawned.
                SlotAudioManager.Instance.PlayOnce(bingoAnimationAudioName, null, true);
            }
        }
        /// <summary>
        /// 檢查播放表卷輪停下時的音效
        /// </summary>
        /// <param name="_WheelEx">滾輪物件</param>
        /// <param name="_SortedSymbolAry">排序後符號陣列</param>
        /// <param name="_SpecialStopAry">特殊符號卷輪停止位置</param>
        /// <returns>是否停下播放</returns>
        protected override bool OnCheckPlayWheelStopAudio(WheelEx _WheelEx, SymbolEx[] _SortedSymbolAry, short[] _SpecialStopAry)
        {
            // Each symbol that reaches a CheckStopAudio branch overwrites this value, so the
            // result reflects the last such visible symbol, not any of them.
            var checkResult = false;

            var visibleSymbolEndIndex = _WheelEx.VisibleSymbolAmount + _WheelEx.OutOfTopSymbolAmount;
            List<int> symbolIDList = new List<int>();
            for (int i = _WheelEx.OutOfTopSymbolAmount; i < visibleSymbolEndIndex; i++)
            {
                symbolIDList.Add(_SortedSymbolAry[i].SymbolInfo.SymbolID);
            }
            // The rule is given this wheel's visible IDs before CheckSymbolShow and
            // GetReplaceSymbolData are asked about single symbols.
            m_SymbolShowPrefabRule.SetSingleWheelData(_WheelEx.WheelIndex, symbolIDList.ToArray());
            int _iReplaceSymbolId = 0;
            bool _ReplaceSymbolCheckResult = false;
            // The loop covers sorted indexes from OutOfTopSymbolAmount up to that value plus
            // VisibleSymbolAmount. With 1 cell above the top and 3 visible, it visits indexes 1, 2
            // and 3.
            for (int symbolIndex = _WheelEx.OutOfTopSymbolAmount; symbolIndex < visibleSymbolEndIndex; symbolIndex++)
            {
                SymbolEx symbolEx = _SortedSymbolAry[symbolIndex];
                //有設定符號出現的規則時，如果不顯示則不播放
                if (!m_SymbolShowPrefabRule.CheckSymbolShow(_WheelEx.WheelIndex, symbolEx.SymbolInfo.SymbolID))
                    continue;
                var _CheckSymbolShowSetting = m_SymbolShowSettingList.Find(_SearchSymbolShowSetting =>
                 {
                     return _SearchSymbolShowSetting.m_iSymbolID == symbolEx.SymbolInfo.SymbolID;
                 });
                if (_CheckSymbolShowSetting != null)
                {
                    m_SymbolShowPrefabRule.GetReplaceSymbolData(_CheckSymbolShowSetting.m_iSymbolID, ref _ReplaceSymbolCheckResult, ref _iReplaceSymbolId);
                    // When there is a replacement, the stop-sound decision comes from the
                    // replacement ID's setting, and the feature and scatter sounds are not queued
                    // for this symbol.
                    if (_ReplaceSymbolCheckResult)
                    {
                        var _ReplaceSymbolShowSetting = m_SymbolShowSettingList.Find(_SearchSymbolShowSetting =>
                        {
                            return _SearchSymbolShowSetting.m_iSymbolID == _iReplaceSymbolId;
                        });
                        // A replacement ID with no show setting gives false.
                        checkResult = _ReplaceSymbolShowSetting != null && CheckStopAudio(_ReplaceSymbolShowSetting);
                    }
                    else
                    {
                        // 出現魚符號播放特色遊戲停輪音效
                        if (symbolEx.SymbolInfo.SymbolID == m_iFeatureSymbolId)
                        {
                            // The feature ID is not the scatter ID, so after queueing this sound
                            // the symbol also falls into the CheckStopAudio branch below.
                            AddStopWheelTempAudio("feature_stop");
                        }
                        // 出現Scatter符號播放特殊停輪音效
                        if (symbolEx.SymbolInfo.SymbolID == m_iScatterSymbolId)
                        {
                            // A scatter only queues its sound and leaves checkResult unchanged.
                            AddStopWheelTempAudio("special_stop");
                        }
                        else
                        {
                            checkResult = CheckStopAudio(_CheckSymbolShowSetting);
                        }
                    }

                    //判斷是否該播放閃光或有設定出現動畫，決定是否要播放該符號的動畫
                    if (_CheckSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null || _CheckSymbolShowSetting.m_SymbolShinyPrefabTform != null)
                    {
                        // This is set for any shown symbol whose setting has a stop-wheel
                        // animation or a shine prefab, whether or not a sound was chosen.
                        m_SymbolShowInfoAry[_WheelEx.WheelIndex][symbolIndex].m_bNeedShowSymbolAnim = true;
                    }
                }
            }
            //未急停或急停但有預告中獎時, 播放暫存的卷輪停下音效
            if (!m_WheelBlockControllerEx.IsDoQuickStop || (m_WheelBlockControllerEx.IsDoQuickStop&&m_WheelBlockControllerEx.IsPrewin))
            {
                // The condition equals !IsDoQuickStop || IsPrewin, so queued sounds are skipped
                // only on a quick stop without a pre-win.
                PlayAllStopWheelTempAudio();
            }

            return checkResult;
        }
        /// <summary>
        /// 當准備轉輪時
        /// </summary>
        private void OnPrepareSpin()
        {
            // Only the flag is reset. A running sync coroutine keeps going until the next scatter
            // stop animation replaces or stops it.
            m_bPlayScatterLoopAnima = false;
        }
        /// <summary>
        /// 改變WheelToFish
        /// </summary>
        /// <param name="_iWheelIndex">The _i wheel index.</param>
        public void ChangeWheelToFishWild(int _iWheelIndex)
        {
            var endSortedIndex = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount;
            // For example, 1 cell above the top and 3 visible gives indexes 1 to 3, with the
            // centre at 1 + 1 = 2.
            var centerSortedIndex = m_iVisibleCenterSymbolIndex + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount;

            for (int i = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; i < endSortedIndex; i++)
            {
                // 過濾掉其他 state 停輪後會被播放出來的動畫
                if (m_SymbolShowInfoAry[_iWheelIndex][i].m_WheelStopAnimaPrefabTform != null)
                {
                    HideAnimaPrefab(_iWheelIndex, i);
                }
                // The cell forgets its symbol, so ClearAnima no longer skips it as a scatter.
                m_SymbolShowInfoAry[_iWheelIndex][i].m_SymbolEx = null;
                
                SlotGameEx.SymbolInfomation _Symbolinfo = null;
                if (i == centerSortedIndex)
                {
                    // The centre cell becomes the fish wild (ID 6), and every other visible cell
                    // becomes m_iEmptySymbolId.
                    _Symbolinfo = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(m_iFishWildSymbolId, 0);
                    m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(_iWheelIndex, centerSortedIndex).ChangeSymbol(_Symbolinfo);
                }
                else
                {
                    _Symbolinfo = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(m_iEmptySymbolId, 0);
                    m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(_iWheelIndex, i).ChangeSymbol(_Symbolinfo);
                }
            }
        }
        /// <summary>
        /// 清除滾輪上的符號動畫
        /// </summary>
        /// <param name="_iWheelIndex">滾輪編號</param>
        public void ClearAnima(int _iWheelIndex)
        {
            var endSortedIndex = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount;

            for (int i = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; i < endSortedIndex; i++)
            {
                // 特色遊戲4.0的scatter動畫為常駐動畫, 不該被清掉
                if (m_SymbolShowInfoAry[_iWheelIndex][i].m_SymbolEx != null && m_SymbolShowInfoAry[_iWheelIndex][i].m_SymbolEx.SymbolInfo.SymbolID == m_iScatterSymbolId)
                {
                    // Cells whose recorded symbol is the scatter keep both their animation and
                    // their symbol reference, so the loop animation survives clearing.
                    continue;
                }

                HideAnimaPrefab(_iWheelIndex, i);
                m_SymbolShowInfoAry[_iWheelIndex][i].m_SymbolEx = null;
            }
        }

        /// <summary>
        /// 當卷輪停下符號動畫結束時, 只提供給GameController繼承
        /// </summary>
        /// <param name="_iSymbolId">符號ID</param>
        /// <param name="_PrefabTform">符號Prefab物件</param>
        /// <param name="_iWheelIndex">滾輪index</param>
        /// <param name="_iSortedIndex">符號index</param>
        public override void StopWheelStopAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            if (_iSymbolId == m_iScatterSymbolId)
            {
                if (m_bPlayScatterLoopAnima)
                {
                    // Ending any one scatter's stop animation ends the shared loop for all
                    // scatters and empties the list, so the next scatter starts a fresh sync.
                    m_bPlayScatterLoopAnima = false;
                    if (m_SyncPlayScatterLoopAnimaCoroutine != null)
                    {
                        StopCoroutine(m_SyncPlayScatterLoopAnimaCoroutine);
                    }
                }

                m_ScatterSymbolLoopAnimaList.Clear();
            }
        }

        /// <summary>
        /// 當卷輪停下符號動畫播放時, 只提供給GameController繼承
        /// </summary>
        /// <param name="_iSymbolId">符號ID</param>
        /// <param name="_PrefabTform">符號Prefab物件</param>
        /// <param name="_iWheelIndex">滾輪index</param>
        /// <param name="_iSortedIndex">符號index</param>
        public override void PlayWheelStopAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            if (_iSymbolId == m_iBuoySymbolId && m_GetBuoySymbol != null)
            {
                m_GetBuoySymbol(_iWheelIndex, _PrefabTform);
            }

            //FeatureGame4.0裡面的Scatter會循環播放動畫
            if (_iSymbolId == m_iScatterSymbolId)
            {
                var scatterSymbolLoopAnima = _PrefabTform.GetComponent<G99_ScatterSymbolLoopAnima>();
                // Scatter prefabs without G99_ScatterSymbolLoopAnima are not looped.
                if (scatterSymbolLoopAnima != null)
                {
                    m_ScatterSymbolLoopAnimaList.Add(scatterSymbolLoopAnima);

                    // Only the first scatter after a reset starts the coroutine. Later ones are
                    // simply added to the list and picked up on the loop's next pass.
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
        /// 同步播放所有Scatter循環動畫
        /// </summary>
        /// <returns>The play scatter loop anima.</returns>
        private IEnumerator SyncPlayScatterLoopAnima()
        {
            // The first wait lets the appear clip finish. After that, every listed scatter is
            // restarted together once per loop-clip length, which keeps them in step even when
            // they landed on different wheels at different times.
            yield return new WaitForSeconds(m_ScatterAppearAnimaClip.length);

            // This loop runs until StopWheelStopAnimaPrefab stops it or PlayWheelStopAnimaPrefab
            // replaces it.
            while (true)
            {
                for (int index = 0; index < m_ScatterSymbolLoopAnimaList.Count; index++)
                {
                    m_ScatterSymbolLoopAnimaList[index].PlayScatterLoopAnima();
                }

                yield return new WaitForSeconds(m_ScatterLoopAnimaClip.length);
            }
        }
    }
}
