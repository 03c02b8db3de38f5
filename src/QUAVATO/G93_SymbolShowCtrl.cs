/*
 * Drives stop, shiny and bingo effects for symbols on a nine-wheel reel block, on top of the base
 * symbol-show controller. As each wheel stops, OnCheckPlayWheelStopAudio passes the visible
 * symbols to the show rule, counts non-normal symbols and queues stop sounds.
 * SpawnWheelStopAnimaPrefab then spawns the per-symbol effects and stores scatter positions. Once
 * two or more scatter positions are stored, CheckScatterAmount spawns a looping glow at each one,
 * kept in step, and AllWheelStopped stops them. Between spins, OnPrepareSpinFinish either keeps
 * the stored scatters and rebuilds their glows while special game 1 exists, or discards them.
 * Wheel break events add green frames that stay until ClearGreenFrames despawns them.
 */
using DG.Tweening;
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using System;

namespace QUAVATO
{
    /// <summary>
    /// 93控制類
    /// </summary>
    public class G93_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl
    {

        /// <summary>
        /// Parent for scatter shiny flashes, scatter glows and the bingo animations of non-normal
        /// symbols.
        /// </summary>
        [SerializeField] private GameObject m_DarumaRoot;
        /// <summary>
        /// Parent for the green frames spawned in OnWheelBreak.
        /// </summary>
        [SerializeField] private GameObject m_GreenLockRoot;
        [SerializeField] private GameObject m_GreenFramePrefab;
        [SerializeField] private GameObject m_YellowPrewinPrefab;

        /// <summary>
        /// Green frames spawned by OnWheelBreak and despawned all at once by ClearGreenFrames.
        /// </summary>
        private DynamicList<Transform> m_GreenFrameList;
        /// <summary>
        /// Scatter positions in stop order; entries survive into the next spin only while special
        /// game 1 exists (see OnPrepareSpinFinish).
        /// </summary>
        private DynamicList<SymData> m_ScatterPosList;
        /// <summary>
        /// Glow animations in spawn order; entry 0 is the frame reference that later glows sync to.
        /// </summary>
        private DynamicList<UGUI_Sprite_Animation> m_ScatterLoopingAnimList;
        /// <summary>
        /// Number of stored positions covered by glows after the last CheckScatterAmount call that
        /// had two or more; it also bounds the loops in ClearScattersLoopingStatus and
        /// AllScatterLoopingStop.
        /// </summary>
        private int m_ScatterLoopingAmount;
        /// <summary>
        /// Non-normal symbols counted in stop checks this spin plus any SetHaveLockedDaruma
        /// additions; reset to 0 in OnPrepareSpinFinish.
        /// </summary>
        private int m_DarumaCount;
        /// <summary>註冊停輪撞擊事件</summary>
        protected override void InitialFinish()
        {
            // Wheels 0 to 8 are fixed here, so WheelAry must hold at least nine wheels;
            // DeInitialFinish unsubscribes the same range.
            for (var i = 0; i < 9; i++)
            {
                m_WheelBlockControllerEx.WheelAry[i].Event_WheelBreakAndBound += OnWheelBreak;
            }
            // The lists are created here and set to null in DeInitialFinish, so methods that use
            // them only work between the two calls.
            m_GreenFrameList = new DynamicList<Transform>();
            m_ScatterPosList = new DynamicList<SymData>();
            m_ScatterLoopingAnimList = new DynamicList<UGUI_Sprite_Animation>();
        }
        /// <summary>
        /// 釋放停輪撞擊事件與清除資料
        /// </summary>
        protected override void DeInitialFinish()
        {
            for (var i = 0; i < 9; i++)
            {
                m_WheelBlockControllerEx.WheelAry[i].Event_WheelBreakAndBound -= OnWheelBreak;
            }
            m_GreenFrameList.Clear();
            m_GreenFrameList = null;
            m_ScatterPosList.Clear();
            m_ScatterPosList = null;
            m_ScatterLoopingAnimList.Clear();
            m_ScatterLoopingAnimList = null;
        }

        protected override void OnPrepareSpinFinish()
        {
            // Any SetHaveLockedDaruma additions made before this point are lost.
            m_DarumaCount = 0;
            // The glow list is emptied in both branches; in the special-game branch it is rebuilt
            // from the stored positions straight after.
            m_ScatterLoopingAnimList.Clear();
            if (MainGameHostEx.MonoRef.GetSpecialGameAgent.CheckSpecialGameIsExist(1))
            {
                // Marking every stored scatter as not looping makes CheckScatterAmount spawn a
                // fresh glow for each one, as long as at least two are stored.
                ClearScattersLoopingStatus();
                CheckScatterAmount();
            }
            else
            {
                // Outside special game 1 the stored scatters are dropped, so the next spin counts
                // from zero.
                ClearScatterLoopData();
            }
        }

        /// <summary>
        /// A stored scatter world position and whether a glow is currently spawned for it.
        /// </summary>
        public class SymData
        {
            public Vector3 Position;
            public bool IsLooping;
            public SymData(Vector3 Pos, bool IsLoop)
            {
                Position = Pos;
                IsLooping = IsLoop;
            }
        }

        /// <summary>停輪完成</summary>
        protected override void AllWheelStopped(int CtrlIndex)
        {
            base.AllWheelStopped(CtrlIndex);
            // Stops only the first m_ScatterLoopingAmount glows; the glow objects stay spawned.
            AllScatterLoopingStop();
        }
        /// <summary>檢查要不要播放停輪音效(傳出所有空輪的資訊)</summary>
        protected override bool OnCheckPlayWheelStopAudio(int WheelIndex, UGUI_SymbolEx[] SortedSymbolAry, short[] SpecialStopAry)
        {
            // Visible rows run from OutOfTopSymbolAmount up to, but not including,
            // OutOfTopSymbolAmount + VisibleSymbolAmount; e.g. 1 row above the top and 3 visible
            // rows give indices 1, 2 and 3.
            var _SymbolEndIndex = m_WheelBlockControllerEx.WheelAry[WheelIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[WheelIndex].OutOfTopSymbolAmount;
            var VisibleSymbolIDAry = new List<int>();
            for (var _SymbolBeginIndex = m_WheelBlockControllerEx.WheelAry[WheelIndex].OutOfTopSymbolAmount; _SymbolBeginIndex < _SymbolEndIndex; _SymbolBeginIndex++)
            {
                VisibleSymbolIDAry.Add(SortedSymbolAry[_SymbolBeginIndex].m_SymbolInfo.SymbolID);
            }
            // The rule gets this wheel's visible IDs before any CheckSymbolShow call for the
            // wheel.
            m_SymbolShowPrefabRule.SetSingleWheelData(WheelIndex, VisibleSymbolIDAry.ToArray());

            // Reset for each wheel, so the return value reports this wheel only.
            m_bIsHaveShowAnimOnReel = false;
            bool IsHaveShowAnimOnSymbol = false;
            for (var _SymbolBeginIndex = m_WheelBlockControllerEx.WheelAry[WheelIndex].OutOfTopSymbolAmount; _SymbolBeginIndex < _SymbolEndIndex; _SymbolBeginIndex++)
            {
                var _SymbolEx = SortedSymbolAry[_SymbolBeginIndex];
                // Every non-normal type is counted, scatters included, and the count keeps growing
                // across all wheels checked this spin.
                if (_SymbolEx.m_SymbolInfo.Type != SlotGameEx.SymbolType.Normal)
                {
                    m_DarumaCount++;
                }
                if (m_SymbolShowPrefabRule.CheckSymbolShow(WheelIndex, _SymbolEx.m_SymbolInfo.SymbolID))
                {
                    UGUI_SymbolShowPrefabCtrl.SymbolShowSetting SearchSymbolShowSetting = m_SymbolShowSettingList.Find(delegate (UGUI_SymbolShowPrefabCtrl.SymbolShowSetting _SearchSymbolShowSetting)
                    {
                        return _SearchSymbolShowSetting.m_iSymbolID == _SymbolEx.m_SymbolInfo.SymbolID;
                    });
                    if (SearchSymbolShowSetting != null)
                    {
                        // Overwritten for each symbol; the reel flag below keeps the OR over all
                        // matches.
                        IsHaveShowAnimOnSymbol = CheckStopAudio(SearchSymbolShowSetting);
                        if (SearchSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null || SearchSymbolShowSetting.m_SymbolShinyPrefabTform != null) //是否走StopSymbolShow
                        {
                            m_SymbolShowInfoAry[WheelIndex][_SymbolBeginIndex].m_bNeedShowSymbolAnim = true; //isShow
                        }
                        m_bIsHaveShowAnimOnReel = (IsHaveShowAnimOnSymbol || m_bIsHaveShowAnimOnReel);
                    }
                    else if(m_DarumaCount >= 4 && _SymbolEx.m_SymbolInfo.SymbolID == 5)
                    {
                        // Reached only when the rule shows symbol ID 5, no setting exists for it,
                        // and at least four non-normal symbols have been counted; e.g. three on
                        // earlier wheels plus this one makes 4.
                        IsHaveShowAnimOnSymbol = true;
                        m_bIsHaveShowAnimOnReel = true;
                        AddStopWheelTempAudio("93_jp_daruma_stop");//雪人停輪音效
                    }
                }
            }
            // Same as "not quick stop, or prewin": PlayAllStopWheelTempAudio is skipped only on a
            // quick stop without prewin.
            if (!m_WheelBlockControllerEx.IsDoQuickStop || (m_WheelBlockControllerEx.IsDoQuickStop && m_WheelBlockControllerEx.IsPrewin))
            {
                PlayAllStopWheelTempAudio();
            }
            if (m_bIsHaveShowAnimOnReel)
            {
                // Raises the audio level by one for each wheel that had a show animation, capped
                // at m_iMaxAudioLevel.
                m_iMultipleAudioLevel++;
                if (m_iMultipleAudioLevel > m_iMaxAudioLevel)
                {
                    m_iMultipleAudioLevel = m_iMaxAudioLevel;
                }
            }
            return m_bIsHaveShowAnimOnReel;
        }

        protected override void SpawnWheelStopAnimaPrefab(int WheelCtrlIndex, int WheelIndex, UGUI_SymbolEx[] SortedSymbolAry)
        {
            var _SymbolEndIndex = m_WheelBlockControllerEx.WheelAry[WheelIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[WheelIndex].OutOfTopSymbolAmount;
            for (var _SymbolBeginIndex = m_WheelBlockControllerEx.WheelAry[WheelIndex].OutOfTopSymbolAmount; _SymbolBeginIndex < _SymbolEndIndex; _SymbolBeginIndex++)
            {
                var sym = SortedSymbolAry[_SymbolBeginIndex];
                if (sym.m_SymbolInfo.Type == SlotGameEx.SymbolType.Scatter)
                {
                    // Each stopped scatter is stored without a glow; CheckScatterAmount spawns
                    // glows once two or more are stored, so the second scatter lights both.
                    m_ScatterPosList.Add(new SymData(sym.transform.position, false));
                    CheckScatterAmount();
                }
                // Inactive symbols get no stop effects, though a scatter among them was already
                // recorded above.
                if (sym.gameObject.activeSelf)
                {
                    UGUI_SymbolShowPrefabCtrl.SymbolShowSetting SearchSymbolShowSetting = m_SymbolShowSettingList.Find(delegate (UGUI_SymbolShowPrefabCtrl.SymbolShowSetting _SearchSymbolShowSetting)
                    {
                        return _SearchSymbolShowSetting.m_iSymbolID == sym.m_SymbolInfo.SymbolID;
                    });
                    if (SearchSymbolShowSetting != null)
                    {
                        // The symbol reference is stored even when no animation is requested
                        // below.
                        m_SymbolShowInfoAry[WheelIndex][_SymbolBeginIndex].m_SymbolEx = sym;

                        if (SearchSymbolShowSetting.m_bOffClipping)
                        {
                            CreatOffClippingTform(sym, WheelIndex, _SymbolBeginIndex);
                        }

                        if (m_SymbolShowInfoAry[WheelIndex][_SymbolBeginIndex].m_bNeedShowSymbolAnim)
                        {
                            var SymbolChangeId = 0; //是否要搜尋Symbol已經被更改成新的Symbol (EX:由Wild改成Scatter)
                            bool IsChangeMark = false;
                            m_SymbolShowPrefabRule.GetReplaceSymbolData(SearchSymbolShowSetting.m_iSymbolID, ref IsChangeMark, ref SymbolChangeId);

                            //在輪子成功停止時要顯示的Prefabs
                            if (SearchSymbolShowSetting.m_SymbolShinyPrefabTform != null && m_WheelBlockControllerEx.IsDoQuickStop && !m_WheelBlockControllerEx.IsPrewin
                                || SearchSymbolShowSetting.m_SymbolShinyPrefabTform != null && SearchSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform == null) //優先使用SymbolShiny播放
                            {
                                // Shiny is used when a shiny prefab exists and either the stop is
                                // a quick stop without prewin or there is no stop animation
                                // prefab; && binds tighter than || in the condition.
                                CreateShinyPrefabs(SearchSymbolShowSetting, sym, WheelIndex, _SymbolBeginIndex);
                            }
                            else if (SearchSymbolShowSetting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null)
                            {
                                // Otherwise the stop animation plays; this also covers a normal
                                // stop where both prefabs exist.
                                CreateStopAnim(SearchSymbolShowSetting, sym, WheelIndex, _SymbolBeginIndex);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>創造停輪顯示物件(預設為需走SymbolShiny的創造)</summary>
        protected override void CreateShinyPrefabs(SymbolShowSetting Setting, UGUI_SymbolEx Sym, int WheelIndex, int SymbolIndex)
        {
            if (Sym.m_SymbolInfo.Type == SlotGameEx.SymbolType.Scatter)
            {
                // Scatter flashes go under the daruma root and are despawned on a timer rather
                // than stored in m_SymbolShowInfoAry.
                var Shiny = CreatPrefab(Setting.m_SymbolShinyPrefabTform, m_DarumaRoot.transform, Sym.transform.position, Vector3.one);
                var CGroup = Shiny.GetComponent<Image>();
                // Alpha snaps to 0.8 at once, then fades to 0 over 0.3 s. The
                // despawn at 0.35 s comes just after the fade ends.
                CGroup.canvasRenderer.SetAlpha(0.8f);
                CGroup.CrossFadeAlpha(0, 0.3f, false);
                m_SymbolShowSpawnPool.Despawn(Shiny, 0.35f);
            }
            else
            {
                base.CreateShinyPrefabs(Setting, Sym, WheelIndex, SymbolIndex);
            }
        }

        /// <summary>播放賓果線出現的動畫</summary>
        protected override void CreateBingoAnim(SymbolShowSetting SymShowSetting, UGUI_SymbolEx Sym, int WheelIndex, int SymbolIndex, bool IsShowSGBingo)
        {
            Transform BingoAnimObj;
            // Normal symbols use the shared animation parent; every other type goes under the
            // daruma root.
            if (Sym.m_SymbolInfo.Type == SlotGameEx.SymbolType.Normal)
            {
                BingoAnimObj = CreatPrefab(SymShowSetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabTform, Sym.transform.position, Vector3.one);
            }
            else
            {
                BingoAnimObj = CreatPrefab(SymShowSetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform, m_DarumaRoot.transform, Sym.transform.position, Vector3.one);
            }
            // Stored so code that reads m_SymbolShowInfoAry can reach this bingo object.
            m_SymbolShowInfoAry[WheelIndex][SymbolIndex].m_BingoAnimaPrefabTform = BingoAnimObj;
            StartCoroutine(WaitToHideSymbol(BingoAnimObj, WheelIndex, SymbolIndex));
            if (IsShowSGBingo)
            {
                PlayEnterSGBingoAnimaPrefab(Sym.m_SymbolInfo.SymbolID, BingoAnimObj, WheelIndex, SymbolIndex);
            }
            else
            {
                PlayBingoAnimaPrefab(Sym.m_SymbolInfo.SymbolID, BingoAnimObj, WheelIndex, SymbolIndex);
            }
        }
        /// <summary> 指定透過Rule檢查要用SymbolID Idx當Rule的指定 設定Idx=0時即可 (意為取得IKeyMark True到WheelIndex底下Symbol狀態改為True)</summary>
        public void SetRuleLocked(int WheelIndex)
        {
            // Always targets rule index 0.
            m_SymbolShowPrefabRule.SetTargetWheelIsChecked(0, WheelIndex);
        }

        public void SetRuleAddScatterAmount()
        {
            // Adds one to the accumulation count of rule index 0.
            m_SymbolShowPrefabRule.SetRuleAccumulationAmountPlusOne(0);
        }

        public void SetHaveLockedDaruma(int PlusValue = 1)
        {
            // Adds to the per-spin count used by the ID 5 stop sound check; OnPrepareSpinFinish
            // resets it.
            m_DarumaCount += PlusValue;
        }

        public void ClearGreenFrames()
        {
            // Pops until the list is empty, so each tracked frame is despawned once.
            while (m_GreenFrameList.Count > 0)
            {
                m_SymbolShowSpawnPool.Despawn(m_GreenFrameList.Pop());
            }
        }

        public void CheckScatterAmount()
        {
            var length = m_ScatterPosList.Count;
            // With fewer than two stored scatters nothing spawns and m_ScatterLoopingAmount stays
            // as it was.
            if (length >= 2)
            {
                for (int i = 0; i < length; i++)
                {
                    // Entries that already glow are skipped, so repeat calls only add glows for
                    // new positions; e.g. with 3 stored and the first two glowing, only entry 2
                    // spawns.
                    if (m_ScatterPosList[i].IsLooping == false)
                    {
                        var trans = CreatPrefab(m_YellowPrewinPrefab.transform, m_DarumaRoot.transform, m_ScatterPosList[i].Position, Vector3.one);
                        // Moved to first sibling so the glow draws behind the other children of
                        // the daruma root.
                        trans.SetSiblingIndex(0);
                        var anim = trans.GetComponent<UGUI_Sprite_Animation>();
                        m_ScatterLoopingAnimList.Add(anim);
                        // Position 0 starts at frame 0; every other position starts at the current
                        // frame of the first glow in the list, so all loops run in step.
                        if (i == 0)
                        {
                            anim.m_iStartIndex = 0;
                        }
                        else
                        {
                            anim.m_iStartIndex = m_ScatterLoopingAnimList[0].GetFrameIndex;
                        }
                        anim.Play();
                        m_ScatterPosList[i].IsLooping = true;
                    }
                }
                // Counts every stored position, all of which have glows after the loop.
                m_ScatterLoopingAmount = length;
            }
        }

        public void ClearScattersLoopingStatus()
        {
            // Only the first m_ScatterLoopingAmount entries are reset.
            for (int i = 0; i < m_ScatterLoopingAmount; i++)
            {
                m_ScatterPosList[i].IsLooping = false;
            }
        }

        public void ClearScatterLoopData()
        {
            m_ScatterPosList.Clear();
            m_ScatterLoopingAnimList.Clear();
            // Setting this to zero keeps AllScatterLoopingStop and ClearScattersLoopingStatus from
            // indexing the emptied lists.
            m_ScatterLoopingAmount = 0;
        }

        void AllScatterLoopingStop()
        {
            for (int i = 0; i < m_ScatterLoopingAmount; i++)
            {
                // Relies on the glow list holding at least m_ScatterLoopingAmount entries, which
                // is true right after CheckScatterAmount.
                m_ScatterLoopingAnimList[i].Stop(0);
            }
        }
        private void OnWheelBreak(int WheelIndex, UGUI_SymbolEx[] ResultAry)
        {
            // Only index 1 of the break result is tested; a match spawns a green frame at that
            // symbol's position under the green lock root.
            if (ResultAry[1].m_SymbolInfo.SymbolID == 4)//綠色鎖
            {
                var trans = CreatPrefab(m_GreenFramePrefab.transform, m_GreenLockRoot.transform, ResultAry[1].transform.position, Vector3.one);
                m_GreenFrameList.Add(trans);
            }
        }
    }
}
