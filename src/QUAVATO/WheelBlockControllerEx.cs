/*
 * Drives one block of slot reels through a spin. SpinAll or SpinSingle starts each WheelEx and
 * records it as rotating. SpinRequest stores the per-reel result columns, near-win flags and
 * feature data. StopAll then stops reels group by group in the order set by StopWheelSequenceAry,
 * each stop scheduled as a keyed DOTween delayed call. Each reel's stop chains the next group
 * through CallNextWheelReadyToStop, and m_StopIndex is the shared cursor that the normal,
 * quick-stop and near-win paths set and advance. When the last rotating reel reports stopped,
 * AllStopped waits for any End and SingleEnd feature shows before Finished raises Event_Finished;
 * Init must run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    /// <summary>
    /// 最主要轉輪區控制
    /// 負責所有轉輪作動(初始化、SpinAll、StopSingle...)相關動作
    /// 並繼承暫停與復休及其他結算流程接口
    /// </summary>
    public class WheelBlockControllerEx : WheelblockCtrlExBase
    {
        #region VariableCallback

        /// <summary>
        /// 單軸轉輪SpinSingle時呼叫
        /// </summary>
        /// <param name="FirstArg">轉輪區轉輪編號Int</param>
        /// <param name="SecondArg">單軸轉輪WheelEx</param>
        public System.Action<int, WheelEx> Event_SpinSingleWheel;

        /// <summary>
        /// Spin請求取得時呼叫
        /// </summary>
        public System.Action<WheelBlockResultArgs> Event_GetSpinRequest;

        /// <summary>
        /// 確認停止時
        /// </summary>
        /// <param name="FirstArg">轉輪編號</param>
        /// <param name="SecondArg">本次停止時跳出的快停要求結果</param>
        /// <param name="ThirdArg">本次停止時跳出的聲光要求結果</param>
        public System.Action<int, bool, bool> Event_DoCustomNextStop;

        /// <summary>
        /// 當轉輪區第一個轉軸停止時呼叫
        /// </summary>
        /// <param name="FirstArg">轉輪區編號</param>
        /// <param name="SecondArg">轉輪編號</param>
        /// <param name="SortedSymbolAry">此轉輪上層外所有Symbol結果陣列</param>
        public System.Action<int, int, SymbolEx[]> Event_FirstWheelStopped;

        /// <summary>
        /// 當轉輪區一個轉軸停止表演結束時呼叫
        /// </summary>
        /// <param name="FirstArg">轉輪區編號(不適用)</param>
        /// <param name="SecondArg">轉輪編號</param>
        /// <param name="SortedSymbolAry">此轉輪上層外所有Symbol結果陣列</param>
        public System.Action<int, int, SymbolEx[]> Event_SingleWheelStopped;

        /// <summary>
        /// 特殊表演的相關Bingo路徑
        /// </summary>
        /// <param name="FirstArg">顯示位置pos</param>
        /// <param name="SecondArg">是否為顯示主遊戲或者Bonus或者FreeSpin</param>
        public System.Action<List<short[]>, bool> Event_ShowBingo;

        /// <summary>
        /// 關閉特殊表演的相關Bingo路徑
        /// </summary>
        /// <param name="FirstArg">顯示位置pos</param>
        /// <param name="SecondArg">是否為顯示主遊戲或者Bonus或者FreeSpin</param>
        public System.Action<List<short[]>, bool> Event_StopBingo;

        /// <summary>
        /// 隱藏各轉輪超出轉輪區表演框外的Symbol
        /// </summary>
        public System.Action<WheelEx[]> Event_HideOverFrameSymbol;

        /// <summary>
        /// (不使用ShowSymbolController時)進行Show第一次停止的特殊Symbol表演
        /// </summary>
        /// <param name="FirstArg">傳入WheelEx</param>
        /// <param name="SecondArg">傳入該轉輪中間Symbol結果陣列</param>
        /// <param name="ThirdArg">傳入該轉輪特殊Symbol結果陣列</param>
        /// <returns>回傳是否要表演</returns>
        public System.Func<WheelEx, SymbolEx[], short[], bool> Event_CheckAndShowCustomStopEffect;

        /// <summary>
        /// (需要特殊Symbol顯示位置)Show第一次停止的特殊Symbol位置表，以WheelPos為單位表演
        /// </summary>
        /// <param name="FirstArg">傳入所有WheelEx</param>
        /// <param name="SecondArg">遊戲盤結果</param>
        /// <returns>回傳顯示內容陣列</returns>
        public System.Func<WheelEx[], List<short[]>, List<short[]>> Event_BuildStopShowArray;
        
        #endregion //VariableCallback


        #region VariableAssets

        #region Required
        /// <summary>
        /// Required reels, indexed by wheel number. Its length becomes m_WheelAmount in Init, and
        /// every per-wheel array passed in (result columns, near-win flags, stop sequence,
        /// special-symbol data) is read with the same index.
        /// </summary>
        public WheelEx[] WheelAry;
        #endregion //Required

        #region ReorderableListData
        [Header("Wheel Rotate Info List")]
        public InfoReorderableListTable WheelRotateInfoList = new InfoReorderableListTable();

        /// <summary>
        /// Non-generic serializable subclass holding the WheelRotateInfo entries; GetRotateInfo
        /// searches it by play mode and falls back to its first entry.
        /// </summary>
        [System.Serializable]
        public class InfoReorderableListTable : ReorderableList<WheelRotateInfo>
        {

        }
        /// <summary>
        /// Pairs a wheel with its stop group. SortIndex is that wheel's value from
        /// StopWheelSequenceAry, and wheels sharing a SortIndex are scheduled in the same
        /// DoWheelsStop pass.
        /// </summary>
        private struct WheelSortItem
        {
            public int WheelIndex;
            public int SortIndex;
        }
        #endregion //ReorderableListData

        #region Optional
        /// <summary>
        /// Passed through to every WheelEx.Spin call as is, and may be left unset.
        /// </summary>
        [Header("Optional Controllers")]
        [Tooltip("用於該轉輪區的假轉不是用假轉輪帶轉而是一整串序列圖去假裝有轉")]
        public WheelFakeRotControllerEx m_FakeRotSpriteCtrl;
        /// <summary>
        /// When set, it handles stop, shiny, bingo and hide effects; when null, stop effects fall
        /// back to Event_CheckAndShowCustomStopEffect and the other paths only raise their events.
        /// </summary>
        [Tooltip("用於複數的特定Symbol作閃圖、或停下動畫或連線動畫")]
        [SerializeField] SymbolShowControllerEx m_SymbolShowContrller;
        /// <summary>
        /// If left empty, Init looks for one among the children; when still null, every feature
        /// check returns false and spins finish without waiting.
        /// </summary>
        [Tooltip("用於該轉輪區有Feature表演")]
        [SerializeField] FeatureControllerEx m_FeatureController;
        /// <summary>
        /// Entry i is the stop group of wheel i, not a list of wheel numbers: {0,1,1,2} stops wheel
        /// 0, then wheels 1 and 2 together, then wheel 3. Init fills it with 0..n-1 when it is left
        /// empty.
        /// </summary>
        [Tooltip("執行Stop的Wheel順序，不寫則自動照Wheel的順序去跑")]
        public int[] StopWheelSequenceAry;
        #endregion //Optional

        #region Identity
        /// <summary>
        /// Set by Init and passed as the block number in every block-level event.
        /// </summary>
        [System.NonSerialized] public int WheelCtrlIndex;
        #endregion //Identity

        #region Runtime
        /// <summary>
        /// Rotate settings from the most recent SpinSingle call; its timing values drive stop
        /// delays for wheels that carry none of their own.
        /// </summary>
        [System.NonSerialized] public WheelRotateInfo NowRotateInfo;
        /// <summary>
        /// Set when any wheel is spun and cleared in Finished.
        /// </summary>
        [System.NonSerialized] public bool IsNowRotateWheel;

        private int m_WheelAmount;
        /// <summary>
        /// Full result column per wheel from SpinRequest or SetResultAry, including rows above the
        /// visible window, since CheckSymbolIDInResult skips OutOfTopSymbolAmount rows before
        /// reading.
        /// </summary>
        private List<short[]> m_ResultAry;
        /// <summary>
        /// Per-wheel special-symbol data handed to stop effects; null or empty means each wheel
        /// receives null.
        /// </summary>
        private List<short[]> m_StopShowSpecialSymbolIDList;
        /// <summary>
        /// Per-wheel near-win flags; a value of 1 marks a wheel that switches to the Prewin rotate
        /// info before stopping.
        /// </summary>
        private short[] m_PrewinAry;
        /// <summary>
        /// Cursor over stop groups: the SortIndex currently being stopped. StopAll resets it to 0,
        /// and DoWheelsStop, CallNextWheelReadyToStop and QuickStop move it.
        /// </summary>
        private int m_StopIndex;
        /// <summary>
        /// Largest group value in StopWheelSequenceAry, computed by SortWheelStop; DoWheelsStop
        /// never skips past it.
        /// </summary>
        private int m_MaxSortedStopIndex;
        /// <summary>
        /// Set by QuickStop even when it cannot act yet, so that DoAllStop turns the pending
        /// request into a quick stop; cleared by PrepareSpin.
        /// </summary>
        private bool m_IsDoQuickStop;

        /// <summary>
        /// False until the first wheel of a spin reports stopped, which lets OnSingleWheelStopped
        /// raise Event_FirstWheelStopped once per spin.
        /// </summary>
        private bool m_IsWheelStartToStopped;
        /// <summary>
        /// When false, QuickStop returns without recording a request.
        /// </summary>
        private bool m_CanQuickStop = true;
        private bool m_IsPrewin;
        #endregion //Runtime

        #region TweenVariable
        /// <summary>
        /// Tween ids get the wheel index appended, so each wheel's pending stop and pending
        /// near-win start can be found and killed on their own.
        /// </summary>
        private const string c_WheelStopTweenKey = "WheelStopWait";
        private const string c_PrewinDelayKey = "PrewinDelay";
        #endregion //TweenVariable

        #region ClassVariable
        /// <summary>
        /// Built in wheel order by SortWheelStop; DoWheelsStop filters it by SortIndex, and
        /// QuickStop sorts a copy of it.
        /// </summary>
        private List<WheelSortItem> m_SortStopWheelList = new List<WheelSortItem>();
        /// <summary>
        /// Wheels started since the last PrepareSpin and not yet reported stopped; reaching zero
        /// triggers AllStopped.
        /// </summary>
        private DynamicList<int> m_RotateWheelAry = new DynamicList<int>();
        /// <summary>
        /// One WaitForFixedUpdate instance reused by the feature-wait coroutines.
        /// </summary>
        private YieldInstruction m_WaitForFixedUpdate = new WaitForFixedUpdate();
        /// <summary>
        /// Latest feature-wait coroutine, kept so OnDestroy can stop it.
        /// </summary>
        private Coroutine m_WaitFeatureCoroutine;
        #endregion //ClassVariable

        #endregion//VariableAssets

        #region Property_GetSet
        public int WheelAmount
        {
            get
            {
                return m_WheelAmount;
            }
        }

        public bool IsDoQuickStop
        {
            get
            {
                return m_IsDoQuickStop;
            }
        }
        public bool CanQuickStop
        {
            get
            {
                return m_CanQuickStop;
            }
            set
            {
                m_CanQuickStop = value;
            }
        }
        public bool IsPrewin
        {
            get
            {
                return m_IsPrewin;
            }
        }
        #endregion //Property_GetSet

        #region Method
        /// <summary>
        /// Must run before any spin. Fills a default stop order when none is set, initializes each
        /// wheel with its index and hooks its symbol-play event, selects the Normal rotate info,
        /// then builds the stop groups; SortWheelStop has to come after the default order is filled
        /// because it reads StopWheelSequenceAry.
        /// </summary>
        public override void Init(int WheelCtrlNo)
        {
            WheelCtrlIndex = WheelCtrlNo;

            if (m_FeatureController == null)
            {
                m_FeatureController = GetComponentInChildren<FeatureControllerEx>();
            }

            if (m_SymbolShowContrller != null)
            {
                m_SymbolShowContrller.Init();
            }

            m_WheelAmount = WheelAry.Length;
            if (StopWheelSequenceAry == null || StopWheelSequenceAry.Length == 0)
            {
                StopWheelSequenceAry = new int[m_WheelAmount];
                for (int i = 0; i < m_WheelAmount; ++i)
                {
                    StopWheelSequenceAry[i] = i;
                }
            }
            for (int i = 0; i < m_WheelAmount; ++i)
            {
                WheelAry[i].Init(i);
                WheelAry[i].Event_SymbolSpecialPlay += OnSingleWheelSymbolsPlay;
            }

            // GetRotateInfo falls back to the first list entry when no Normal entry exists, so
            // WheelRotateInfoList must not be empty.
            NowRotateInfo = GetRotateInfo(GamePlayMode.Normal);

            //將Wheel 停止順序排列
            SortWheelStop();
        }

        /// <summary>
        /// Undoes the subscriptions made in Init and SpinSingle and kills the per-wheel stop and
        /// near-win tweens by their keys, so those delayed calls do not fire after destruction.
        /// </summary>
        private void OnDestroy()
        {
            if (m_WaitFeatureCoroutine != null)
            {
                StopCoroutine(m_WaitFeatureCoroutine);
            }

            for (int i = 0; i < m_WheelAmount; ++i)
            {
                WheelAry[i].Event_SymbolSpecialPlay -= OnSingleWheelSymbolsPlay;
                // Removing a handler that is not attached does nothing for C# events, so wheels
                // that already stopped need no special case.
                WheelAry[i].Event_WheelStopped -= OnSingleWheelStopped;
                if (DOTween.IsTweening(c_WheelStopTweenKey + i))
                {
                    DOTween.Kill(c_WheelStopTweenKey + i);
                }

                if (DOTween.IsTweening(c_PrewinDelayKey + i))
                {
                    DOTween.Kill(c_PrewinDelayKey + i);
                }
            }
        }

        /// <summary>
        /// 主遊戲遊戲初始線檯形態SetResult
        /// </summary>
        /// <param name="FakeWheelResultAry">假轉輪帶結果</param>
        /// <param name="NowResultAry">現在畫面結果</param>
        public override void SetWheelData(List<short[]> FakeWheelResultAry, List<short[]> NowResultAry)
        {
            // Either list may be null to leave that part of the wheels untouched; a non-null list
            // needs one column per wheel, indexed by wheel number.
            for (int i = 0; i < m_WheelAmount; ++i)
            {
                //OutLine and Symbol Ary
                if (FakeWheelResultAry != null)
                {
                    WheelAry[i].SetFakeWheelSymbolAry(GetSymbolArrayInfo(FakeWheelResultAry[i]));
                }
                if (NowResultAry != null)
                {
                    WheelAry[i].SetResultWheelSymbolAry(GetSymbolArrayInfo(NowResultAry[i]));
                }
            }
            GameStatus = WheelStatus.Initialize;
        }

        /// <summary>
        /// 轉輪區結束時呼叫
        /// </summary>
        public void Finished()
        {
            IsNowRotateWheel = false;

            // While any feature is still playing, Event_Finished is not raised here; only the
            // rotating flag is cleared.
            if (CheckHaveFeaturePlaying())
            {
                // Wait EffectPlayer.
            }
            else
            {
                if (Event_Finished != null)
                    Event_Finished(WheelCtrlIndex);
            }
        }

        /// <summary>
        /// 轉動前準備
        /// </summary>
        public void PrepareSpin()
        {
            // Clears per-spin state so the next stop sequence starts fresh: the quick-stop
            // request, the first-stop flag used for Event_FirstWheelStopped, and the rotating list
            // that AllStopped depends on.
            m_IsDoQuickStop = false;
            m_IsWheelStartToStopped = false;
            m_RotateWheelAry.Clear();

            if (m_SymbolShowContrller != null)
            {
                m_SymbolShowContrller.Reset();
            }

            if (Event_PrepareSpin != null)
                Event_PrepareSpin();
        }
        #region SpinModeFunction
        /// <summary>
        /// 由遊戲模式轉動全轉輪
        /// </summary>
        public override void SpinAll(GamePlayMode PlayMode)
        {
            IsNowRotateWheel = true;

            PrepareSpin();

            // Each wheel goes through SpinSingle, which looks up the rotate info for the mode
            // again per wheel and leaves NowRotateInfo set to it; Event_AllSpin fires only after
            // every wheel has been started.
            for (int i = 0; i < m_WheelAmount; ++i)
            {
                SpinSingle(i, PlayMode);
            }

            if (Event_AllSpin != null)
                Event_AllSpin();
        }
        /// <summary>
        /// 由特定參數轉動全轉輪
        /// </summary>
        public override void SpinAll(WheelRotateInfo TargetRotInfo)
        {
            IsNowRotateWheel = true;
            PrepareSpin();
            // A null rotate info makes every SpinSingle call return without spinning, yet
            // Event_AllSpin is still raised.
            for (int i = 0; i < m_WheelAmount; ++i)
            {
                SpinSingle(i, TargetRotInfo);
            }

            if (Event_AllSpin != null)
                Event_AllSpin();
        }

        /// <summary>
        /// Spins one wheel with the rotate info of the last spin (Normal before any spin).
        /// </summary>
        public void SpinSingle(int WheelIndex)
        {
            SpinSingle(WheelIndex, NowRotateInfo ?? GetRotateInfo(GamePlayMode.Normal));
        }

        /// <summary>
        /// 由遊戲模式轉單一轉輪
        /// </summary>
        public void SpinSingle(int WheelIndex, GamePlayMode PlayModeName)
        {
            SpinSingle(WheelIndex, GetRotateInfo(PlayModeName));
        }
        /// <summary>
        /// 由特定參數轉單一轉輪
        /// </summary>
        /// <param name="WheelIndex">指定轉輪</param>
        /// <param name="TargetRotInfo">指定轉輪轉動參數</param>
        public void SpinSingle(int WheelIndex, WheelRotateInfo TargetRotInfo)
        {
            // NowRotateInfo is overwritten before the null check, so a null argument also clears
            // the controller's current rotate info while the wheel keeps its state.
            NowRotateInfo = TargetRotInfo;
            if (NowRotateInfo == null)
            {
                return;
            }
            IsNowRotateWheel = true;
            WheelEx CurWheel = WheelAry[WheelIndex];

            // Removing before adding keeps one OnSingleWheelStopped handler per wheel even if it
            // is spun again before stopping; the handler detaches itself when the wheel stops.
            CurWheel.Event_WheelStopped -= OnSingleWheelStopped;
            CurWheel.Event_WheelStopped += OnSingleWheelStopped;


            CurWheel.Spin(NowRotateInfo, m_FakeRotSpriteCtrl);
            // Registers the wheel as rotating; OnSingleWheelStopped removes it and calls
            // AllStopped when the list empties. PrepareSpin is not called here, so a lone
            // SpinSingle adds to the current set.
            m_RotateWheelAry.Add(WheelIndex);
            if (Event_SpinSingleWheel != null)
                Event_SpinSingleWheel(WheelIndex, CurWheel);

            GameStatus = WheelStatus.Rotate;
        }
        #endregion

        /// <summary>
        /// Spin開始時請求轉輪獲得輪面結果
        /// </summary>
        public override void SpinRequest(WheelBlockResultArgs Args)
        {
            // A request without result columns is ignored entirely, leaving the previous results,
            // near-win flags and special-symbol data in place.
            if (Args.ResultAry == null)
            {
                return;
            }

            m_StopShowSpecialSymbolIDList = Args.ScatterAry;
            m_PrewinAry = Args.PreWinAry;
            // Near-win mode is on only when the array has entries; those entries are then read by
            // wheel index, so it needs one flag per wheel.
            m_IsPrewin = (m_PrewinAry != null && m_PrewinAry.Length != 0);
            m_ResultAry = Args.ResultAry;

            SetFeatureData(Args.FeaturList);

            //custom special stop symbol
            if (m_StopShowSpecialSymbolIDList == null || m_StopShowSpecialSymbolIDList.Count == 0)
            {
                if (Event_BuildStopShowArray != null)
                {
                    m_StopShowSpecialSymbolIDList = Event_BuildStopShowArray(WheelAry, Args.ResultAry);
                }
            }
            if (Event_GetSpinRequest != null) { Event_GetSpinRequest(Args); }
        }

        /// <summary>
        /// 全轉輪停止
        /// </summary>
        public override void StopAll()
        {
            // Restarts the stop cursor at group 0. With a Rotating feature present, the coroutine
            // plays it to completion before any wheel begins stopping.
            m_StopIndex = 0;
            if (CheckHaveFeature(FeatureType.Rotating))
            {
                m_WaitFeatureCoroutine = StartCoroutine(DoWaitRotFeatureFinished());
            }
            else
            {
                DoAllStop();
            }
        }
        private IEnumerator DoWaitRotFeatureFinished()
        {
            yield return DoWaitFeatureFinished(FeatureType.Rotating);

            DoAllStop();
        }

        /// <summary>
        /// 全轉輪接著停止
        /// </summary>
        public void DoAllStop()
        {
            // Marks the block ReadyToStop, which QuickStop checks before acting.
            GameStatus = WheelStatus.ReadyToStop;

            // A quick stop requested before the block was ready is applied now. The flag is
            // cleared first because QuickStop returns early when it is already set; QuickStop sets
            // it again and rewrites m_StopIndex per wheel as it walks.
            if (m_IsDoQuickStop)
            {
                m_IsDoQuickStop = false;
                m_StopIndex = m_SortStopWheelList[0].SortIndex + 1;

                QuickStop();
            }
            else
            {
                // Normal path: the first group waits ReadyToStopDelayTime, and later groups are
                // chained from each wheel's stop.
                DoWheelsStop(NowRotateInfo.ReadyToStopDelayTime);
            }
        }

        /// <summary>
        /// Schedules every wheel whose SortIndex equals m_StopIndex, each after delayTime plus, for
        /// any group after the first, that wheel's stop gap. Example: delayTime 0.5 with gap 0.2
        /// gives 0.5 for group 0 and 0.7 for group 1. Chaining from a wheel's stop passes 0, so
        /// later groups wait only the gap.
        /// </summary>
        public void DoWheelsStop(float delayTime = 0f)
        {
            bool isHaveWheelStatusNotMatch = false;

            List<WheelSortItem> stopWheelList = m_SortStopWheelList.FindAll(delegate (WheelSortItem a)
            {
                return (a.SortIndex == m_StopIndex);
            });
            int stopWheelCnt = stopWheelList.Count;

            for (int i = 0; i < stopWheelCnt; ++i)
            {
                WheelSortItem sortItem = stopWheelList[i];

                // A wheel's own rotate info, set by its last Spin or SetRotateInfo, takes priority
                // over the controller's gap.
                float gapTime = NowRotateInfo.WheelStopGapTime;
                if (WheelAry[sortItem.WheelIndex].NowRotateInfo != null)
                {
                    gapTime = WheelAry[sortItem.WheelIndex].NowRotateInfo.WheelStopGapTime;
                }

                float DelayTime = 0;
                if (m_StopIndex > 0)
                {
                    DelayTime = delayTime + gapTime;
                }
                else
                {
                    DelayTime = delayTime;
                }

                WheelEx.Status curWheelStatus = WheelAry[sortItem.WheelIndex].WheelStatus;
                // Only wheels that are initialized and still before Stopping are scheduled; the
                // others are skipped and flagged so the cursor can move on without waiting for a
                // stop report that will not come.
                if (curWheelStatus != WheelEx.Status.Uninit && curWheelStatus < WheelEx.Status.Stopping)
                {
                    // A near-win wheel switches to the Prewin rotate info. Its near-win start
                    // event waits the stop delay plus BreakAndBoundTime plus the symbol rotation
                    // time of the wheel with the next lower index, in array order, not stop order.
                    bool isPrewin = m_IsPrewin && m_PrewinAry[sortItem.WheelIndex] == 1;
                    if (isPrewin)
                    {
                        WheelRotateInfo boundRotate = GetRotateInfo(GamePlayMode.Prewin);
                        float preExtraDelayTime = NowRotateInfo.BreakAndBoundTime;
                        if (sortItem.WheelIndex - 1 > -1)
                        {
                            preExtraDelayTime += WheelAry[sortItem.WheelIndex - 1].GetSymbolRotationTime();
                        }
                        ShowPrewin(sortItem.WheelIndex, DelayTime + preExtraDelayTime);
                        WheelAry[sortItem.WheelIndex].SetRotateInfo(boundRotate);
                        // The stop itself is pushed back by the Prewin gap: a delay of 0.7 with a
                        // Prewin gap of 1.5 stops the wheel at 2.2.
                        DelayTime += boundRotate.WheelStopGapTime;
                    }
                    StopSingle(DelayTime, sortItem.WheelIndex, m_ResultAry[sortItem.WheelIndex]);
                }
                else
                {
                    isHaveWheelStatusNotMatch = true;//代表等等要延遲判斷下一個轉輪要不要停止
                }
            }

            // The cursor moves on here only when this group had no wheels or had a wheel that
            // could not be stopped; otherwise CallNextWheelReadyToStop advances it when a stopped
            // wheel reports. With sequence {0,2} group 1 is empty and falls through to group 2 at
            // once. The recursive call passes no delay.
            if (m_StopIndex < m_MaxSortedStopIndex)
            {
                if (isHaveWheelStatusNotMatch || stopWheelCnt == 0)
                {
                    ++m_StopIndex;
                    DoWheelsStop();
                }
            }
            else
            {

            }
        }

        /// <summary>
        /// 停止方式-延遲呼叫
        /// </summary>
        /// <param name="DelayTime">延遲停止時間</param>
        /// <param name="WheelIndex">停止轉輪</param>
        /// <param name="ResultAry">停止時結果陣列</param>
        /// <param name="IsCallNextStop">自動呼叫下一輪</param>
        public void StopSingle(float DelayTime, int WheelIndex, short[] ResultAry, bool IsCallNextStop = true)
        {
            // The wheel is told ReadyToStop at once, but the Stop with results runs after
            // DelayTime through a delayed call tagged with the wheel's key, which
            // QuickStopSingleWheel and OnDestroy use to cancel it.
            WheelAry[WheelIndex].ReadyToStop();

            string Key = c_WheelStopTweenKey + WheelIndex;

            // The delay follows the time scale and is ticked on fixed update, the same tick the
            // feature-wait coroutines poll on.
            DOVirtual.DelayedCall(DelayTime, () =>
            {
                StopSingle(WheelIndex, ResultAry, IsCallNextStop);
            }, false).SetId(Key).SetUpdate(UpdateType.Fixed);
        }
        /// <summary>
        /// 停止方式-即時呼叫
        /// </summary>
        /// <param name="WheelIndex">停止轉輪</param>
        /// <param name="ResultAry">停止時結果陣列</param>
        /// <param name="IsCallNextStop">自動呼叫下一輪</param>
        public void StopSingle(int WheelIndex, short[] ResultAry, bool IsCallNextStop = true)
        {
            // Result IDs become SymbolInfomation through the shared symbol settings; the array's
            // length and row order are passed to the wheel as given.
            SymbolInfomation[] info = GetSymbolArrayInfo(ResultAry);

            WheelEx CurWheelEx = WheelAry[WheelIndex];

            CurWheelEx.Stop(info);

            //Call Next Wheel.
            if (IsCallNextStop)
            {
                CallNextWheelReadyToStop(WheelIndex);
            }
        }

        /// <summary>
        /// 呼叫下一個轉輪準備停止
        /// </summary>
        /// <param name="WheelIndex"></param>
        public void CallNextWheelReadyToStop(int WheelIndex)
        {
            // Chaining happens only while at least two wheels are still in the rotating list; with
            // one or none left, nothing further is scheduled.
            if (m_RotateWheelAry.Count - 1 > 0)
            {
                Debug.Log("CallNextWheelReadyToStop (Stop = " + m_StopIndex + ")  | StopWheelSequenceAry[" + WheelIndex + "] = " + StopWheelSequenceAry[WheelIndex], Debug.PrintLevel.all);

                // Only a wheel from the current group advances the cursor, and only the first to
                // get here, since the increment makes the rest of its group no longer match; so
                // each group triggers the next at most once.
                if (StopWheelSequenceAry[WheelIndex] == m_StopIndex)
                {
                    ++m_StopIndex;

                    bool isPrewin = m_IsPrewin && m_PrewinAry[WheelIndex] == 1;
                    // A set Event_DoCustomNextStop replaces the built-in chaining entirely, so its
                    // handler must schedule the next group itself.
                    if (Event_DoCustomNextStop != null)
                    {
                        Event_DoCustomNextStop(WheelIndex, m_IsDoQuickStop, isPrewin);
                    }
                    else if (m_IsDoQuickStop)
                    {
                        // During quick stop a negative delay equal to the gap cancels the gap
                        // DoWheelsStop adds, stopping the next group at once when the wheel gaps
                        // match; after a near-win wheel stops, the full gap is kept.
                        if (isPrewin)
                        {
                            DoWheelsStop(0);
                        }
                        else
                        {
                            DoWheelsStop(-NowRotateInfo.WheelStopGapTime);
                        }
                    }
                    else
                    {
                        DoWheelsStop();
                    }
                }
            }
        }

        /// <summary>
        /// 快停
        /// </summary>
        public override void QuickStop()
        {
            // Ignored when already requested or disabled. While a Rotating feature plays, or
            // before DoAllStop has set ReadyToStop, it only records the request, which DoAllStop
            // acts on later.
            if (m_IsDoQuickStop || !m_CanQuickStop)
            {
                return;
            }

            if (CheckHaveFeaturePlaying(FeatureType.Rotating))
            {
                m_IsDoQuickStop = true;
                return;
            }

            m_IsDoQuickStop = true;

            if (GameStatus != WheelStatus.ReadyToStop)
            {
                return;
            }

            // The wheels are walked in stop order, and each one is set as the current stop group
            // in turn. The walk halts at the first near-win wheel, so wheels after it stop one by
            // one through the normal chain.
            List<WheelSortItem> sortedStopList = new List<WheelSortItem>(m_SortStopWheelList);
            // Sorting by SortIndex, then wheel index, gives a fixed walk order while
            // m_SortStopWheelList stays in wheel order for DoWheelsStop.
            sortedStopList.Sort((a, b) => a.SortIndex != b.SortIndex ? a.SortIndex.CompareTo(b.SortIndex) : a.WheelIndex.CompareTo(b.WheelIndex));
            for (int i = 0; i < m_WheelAmount; ++i)
            {
                int curWheelIndex = sortedStopList[i].WheelIndex;
                m_StopIndex = sortedStopList[i].SortIndex;


                WheelEx.Status curWheelStatus = WheelAry[curWheelIndex].WheelStatus;
                bool isPrewin = m_IsPrewin && m_PrewinAry[curWheelIndex] == 1;
                // Wheels already stopping, stopped, uninitialized or in BreakToBound are left
                // alone.
                if (curWheelStatus == WheelEx.Status.Stopping || curWheelStatus == WheelEx.Status.Stop || curWheelStatus == WheelEx.Status.Uninit || curWheelStatus == WheelEx.Status.BreakToBound)
                {
                    //Do Nothing.
                }
                else if (isPrewin)
                {
                    // A near-win wheel not yet in near-win mode goes through DoWheelsStop for its
                    // whole group with the gap cancelled, so it still gets the Prewin handling;
                    // one already in near-win mode carries on alone.
                    if (!WheelAry[curWheelIndex].IsPrewining)
                    {
                        DoWheelsStop(-NowRotateInfo.WheelStopGapTime);
                    }
                    break;
                }
                else
                {
                    //Do Stop and AllStop
                    QuickStopSingleWheel(curWheelIndex, m_ResultAry[curWheelIndex]);
                }

            }

        }

        /// <summary>
        /// Kills the wheel's pending delayed stop first so its Stop does not run a second time,
        /// then stops it now without advancing the stop cursor.
        /// </summary>
        public void QuickStopSingleWheel(int WheelIndex, short[] ResultAry)
        {
            //Stop Delay
            string Key = c_WheelStopTweenKey + WheelIndex;
            if (DOTween.IsTweening(Key))
            {
                DOTween.Kill(Key);
            }

            StopSingle(WheelIndex, ResultAry, false);
        }

        /// <summary>
        /// 全轉輪停止後
        /// </summary>
        private void AllStopped()
        {
            // Called once the rotating list empties. Event_AllStopped fires before any end
            // features; an End feature plays fully before the wait on SingleEnd shows, and both
            // paths end in Finished.
            GameStatus = WheelStatus.AllStopped;

            if (Event_AllStopped != null)
                Event_AllStopped(WheelCtrlIndex);

            if (CheckHaveFeature(FeatureType.End))
            {
                m_WaitFeatureCoroutine = StartCoroutine(DoWaitEndFeatureFinished());
            }
            else
            {
                m_WaitFeatureCoroutine = StartCoroutine(DoCheckSingleFeatureFinished());
            }
        }

        private IEnumerator DoWaitEndFeatureFinished()
        {
            yield return DoWaitFeatureFinished(FeatureType.End);

            yield return DoCheckSingleFeatureFinished();
        }

        private IEnumerator DoCheckSingleFeatureFinished()
        {
            // Polls once per fixed update while a SingleEnd show is still playing.
            if (CheckHaveFeaturePlaying(FeatureType.SingleEnd))
            {
                while (CheckHaveFeaturePlaying(FeatureType.SingleEnd))
                {
                    yield return m_WaitForFixedUpdate;
                }
            }

            Finished();
        }
        #endregion //Method

        #region Feature
        /// <summary>
        /// 設定特色資訊
        /// </summary>
        private void SetFeatureData(List<FeatureData> FeatureDataList)
        {
            // Data is passed on only when a controller exists and the list is non-null; a null
            // list leaves the controller's earlier data untouched.
            if (m_FeatureController != null && FeatureDataList != null)
            {
                m_FeatureController.SetFeatureData(FeatureDataList);
            }
        }
        /// <summary>
        /// 確認是否有特色
        /// </summary>
        /// <param name="FeatureSectionType"></param>
        /// <returns></returns>
        private bool CheckHaveFeature(FeatureType FeatureSectionType)
        {
            // Without a feature controller, every feature check reports none, so stopping and
            // finishing never wait.
            if (m_FeatureController == null)
            {
                return false;
            }

            bool isFeature = m_FeatureController.CheckIsFeature(FeatureSectionType);

            return isFeature;
        }
        /// <summary>
        /// 確認是否有特色正在表演中
        /// </summary>
        /// <param name="FeatureSectionType"></param>
        /// <returns></returns>
        private bool CheckHaveFeaturePlaying(FeatureType FeatureSectionType)
        {
            if (m_FeatureController == null)
            {
                return false;
            }

            bool isPlaying = m_FeatureController.CheckHasPlayFeature(FeatureSectionType);

            return isPlaying;
        }
        /// <summary>
        /// 確認全部特色是否正在表演中
        /// </summary>
        /// <returns></returns>
        private bool CheckHaveFeaturePlaying()
        {
            if (m_FeatureController == null)
            {
                return false;
            }

            bool isPlaying = m_FeatureController.CheckHasPlayFeature();

            return isPlaying;
        }

        /// <summary>
        /// 開始/等待特色結束
        /// </summary>
        /// <param name="FeatureSectionType"></param>
        /// <returns></returns>
        private IEnumerator DoWaitFeatureFinished(FeatureType FeatureSectionType)
        {
            // Steps the feature process for this section until PlayFeatureProcess returns false,
            // waiting out each show frame by frame and one fixed update between steps. Reached
            // only after CheckHaveFeature returned true, which needs m_FeatureController set;
            // there is no null check here.
            bool isPlaying = true;

            while (isPlaying)
            {
                isPlaying = m_FeatureController.PlayFeatureProcess(FeatureSectionType, m_ResultAry);

                if (isPlaying)
                {
                    while (CheckHaveFeaturePlaying(FeatureSectionType))
                    {
                        yield return null;
                    }
                }

                yield return m_WaitForFixedUpdate;
            }
        }

        #endregion //Feature

        #region Prewin

        /// <summary>
        /// The wheel enters near-win mode at once, while Event_PrewinStart is raised after
        /// DelayTime; an earlier pending start for the same wheel is killed so only the latest
        /// fires. This delay runs on the default update, unlike the stop calls.
        /// </summary>
        private void ShowPrewin(int WheelIndex, float DelayTime)
        {
            WheelAry[WheelIndex].Prewin();

            string Key = c_PrewinDelayKey + WheelIndex;
            if (DOTween.IsTweening(Key))
            {
                DOTween.Kill(Key);
            }

            if (DelayTime > 0)
            {
                DOVirtual.DelayedCall(DelayTime, () =>
                {
                    if (Event_PrewinStart != null)
                    {
                        Event_PrewinStart(WheelCtrlIndex, WheelIndex);
                    }
                }, false).SetId(Key);
            }
            else
            {
                if (Event_PrewinStart != null)
                {
                    Event_PrewinStart(WheelCtrlIndex, WheelIndex);
                }
            }
        }

        /// <summary>
        /// Raised from OnSingleWheelStopped for wheels flagged 1 in the near-win array.
        /// </summary>
        private void HidePrewin(int WheelIndex)
        {
            if (Event_PrewinFinished != null)
            {
                Event_PrewinFinished(WheelCtrlIndex, WheelIndex);
            }
        }

        #endregion

        #region StopSquence
        /// <summary>
        /// 順序停止排序
        /// </summary>
        public void SortWheelStop()
        {
            // Rebuilds the groups from StopWheelSequenceAry, one entry per wheel, and records the
            // largest group value. Example: {0,1,1,2} gives items (0,0), (1,1), (2,1), (3,2) and a
            // maximum of 2. Call again after changing StopWheelSequenceAry.
            m_SortStopWheelList.Clear();

            m_MaxSortedStopIndex = 0;
            for (int i = 0; i < m_WheelAmount; ++i)
            {
                WheelSortItem m_SortItem = new WheelSortItem();
                m_SortItem.WheelIndex = i;
                m_SortItem.SortIndex = StopWheelSequenceAry[i];
                m_SortStopWheelList.Add(m_SortItem);

                if (m_MaxSortedStopIndex < StopWheelSequenceAry[i])
                {
                    m_MaxSortedStopIndex = StopWheelSequenceAry[i];
                }
            }
        }

        #endregion

        #region SymbolBasicCtr

        /// <summary>
        /// 由指定轉輪編號、轉輪可視Symbol索引和欲轉入的Symbol ID轉入該Symbol
        /// </summary>
        /// <param name="WheelIndex">指定轉輪</param>
        /// <param name="VisibleSortedIndex">轉輪可視Symbol索引</param>
        /// <param name="SymbolID">欲轉入的Symbol ID</param>
        /// <returns>顯示的Symbol</returns>
        public SymbolEx SetTargetSymbolInfo(int WheelIndex, int VisibleSortedIndex, short SymbolID)
        {
            // Visible row 0 is the top visible row; adding OutOfTopSymbolAmount converts it to the
            // sorted index, so row 1 with one hidden top row is sorted index 2. Only the displayed
            // symbol changes; m_ResultAry is not updated.
            if (WheelIndex >= m_WheelAmount)
            {
                return null;
            }

            SymbolEx sym = WheelAry[WheelIndex].GetSymbolBySortedIndex(VisibleSortedIndex + WheelAry[WheelIndex].OutOfTopSymbolAmount);
            SymbolInfomation symInfo = GetSymbolInfo(SymbolID);
            sym.ChangeSymbol(symInfo);

            return sym;
        }

        public bool CheckIsPrewinWheel(int WheelIndex)
        {
            // Any positive flag counts here, whereas the stop paths act only on a flag of exactly
            // 1.
            if (IsPrewin &&
                WheelIndex >= 0 && WheelIndex < m_WheelAmount)
            {
                return m_PrewinAry[WheelIndex] > 0;
            }
            return false;
        }

        #endregion

        #region Utility
        /// <summary>
        /// Returns the first entry whose mode matches, else the list's first entry, so an
        /// unconfigured mode uses whatever sits at index 0.
        /// </summary>
        public WheelRotateInfo GetRotateInfo(GamePlayMode PlayModeName)
        {
            WheelRotateInfo targetInfo = WheelRotateInfoList.Find(
                delegate (WheelRotateInfo info)
                {
                    return (info.PlayModeName == PlayModeName);
                }
                );

            if (targetInfo == null)
            {
                targetInfo = WheelRotateInfoList[0];
            }

            return targetInfo;
        }

        /// <summary>
        /// 依傳出ID找出Symbol資訊陣列
        /// </summary>
        /// <param name="SymbolIndexAry"></param>
        /// <returns></returns>
        public SymbolInfomation[] GetSymbolArrayInfo(short[] SymbolIndexAry)
        {
            // The output keeps the input's length and order, one lookup per ID.
            int amount = SymbolIndexAry.Length;

            SymbolInfomation[] Info = new SymbolInfomation[amount];

            for (int Index = 0; Index < amount; ++Index)
            {
                Info[Index] = GetSymbolInfo(SymbolIndexAry[Index]);
            }

            return Info;
        }
        /// <summary>
        /// 依傳入ID回傳目前Symbol資訊
        /// </summary>
        /// <param name="SymbolID"></param>
        /// <returns></returns>
        public SymbolInfomation GetSymbolInfo(short SymbolID)
        {
            // Type and sprite index both come from the shared symbol settings of MainGameHostEx;
            // each new info starts with no bomb status.
            SymbolSetting symbolSetting = MainGameHostEx.MonoRef.GetSymbolSetting;
            SymbolType symTp = symbolSetting.CheckSymbolType(SymbolID);
            int image = symbolSetting.CheckSymbolSpriteIndex(SymbolID);

            return new SymbolInfomation(symTp, image, SymbolID, QUAVATO.SlotGameEx.Symbol.SymbolBombStatus.None);
        }

        /// <summary>
        /// 以Wheel編號和VisibleSorted編號取得該Symbol資訊
        /// </summary>
        /// <param name="WheelIndex"></param>
        /// <param name="SymbolSortedIndex"></param>
        /// <returns></returns>
        public SymbolEx GetTargetSymbolBySortedIndex(int WheelIndex, int SymbolSortedIndex)
        {
            if (WheelIndex >= m_WheelAmount)
            {
                return null;
            }

            // Takes a raw sorted index that includes the hidden top rows, unlike the visible-index
            // methods.
            SymbolEx ctrlSym = WheelAry[WheelIndex].GetSymbolBySortedIndex(SymbolSortedIndex);

            return ctrlSym;
        }

        /// <summary>
        /// 以Wheel編號和VisibleSorted編號輸出世界座標Vector3位置
        /// </summary>
        /// <param name="WheelIndex"></param>
        /// <param name="SymbolSortedIndex"></param>
        /// <returns></returns>
        public UnityEngine.Vector3 GetSymbolPositionBySortedIndex(int WheelIndex, int SymbolSortedIndex)
        {
            if (WheelIndex >= m_WheelAmount)
            {
                return UnityEngine.Vector3.zero;
            }

            // Vector3.zero is returned both for a wheel index past the end and for a missing
            // symbol, so callers cannot tell those apart from a real origin position.
            SymbolEx ctrlSym = WheelAry[WheelIndex].GetSymbolBySortedIndex(SymbolSortedIndex);
            if (ctrlSym != null)
            {
                return ctrlSym.transform.position;
            }

            return UnityEngine.Vector3.zero;
        }

        /// <summary>
        /// 以Wheel編號和VisibleSorted編號輸出該階層Symbol的Transform
        /// </summary>
        /// <param name="WheelIndex">Wheel"陣列"編號</param>
        /// <param name="VisibleSymbolSortedIndex">Symbol在轉輪上可視範圍的"排序"編號(最上排為0，往下類推)</param>
        /// <returns></returns>
        public override Transform GetSymbolTransByVisibleSortedIndex(int WheelIndex, int VisibleSymbolSortedIndex)
        {
            if (WheelIndex >= m_WheelAmount)
            {
                return null;
            }

            // With two hidden top rows, visible row 0 maps to sorted index 2.
            int outOfTopAmount = WheelAry[WheelIndex].OutOfTopSymbolAmount;
            int symbolSortedIndex = VisibleSymbolSortedIndex + outOfTopAmount;
            SymbolEx ctrlSym = WheelAry[WheelIndex].GetSymbolBySortedIndex(symbolSortedIndex);
            if (ctrlSym != null)
            {
                return ctrlSym.transform;
            }

            return null;
        }

        /// <summary>
        /// 確認遊戲結果的停止陣列是否存在此SymbolID
        /// </summary>
        /// <param name="WheelIndex"></param>
        /// <param name="SymbolID"></param>
        /// <returns></returns>
        public bool CheckSymbolIDInResult(int WheelIndex, int SymbolID)
        {
            bool isHaveSymbol = false;

            // Scans only the visible window of the stored column: with OutOfTopSymbolAmount 1 and
            // VisibleSymbolAmount 3, indexes 1 to 3. m_ResultAry must already hold this wheel's
            // column.
            int topOffset = WheelAry[WheelIndex].OutOfTopSymbolAmount;
            int bottomOffset = WheelAry[WheelIndex].OutOfTopSymbolAmount + WheelAry[WheelIndex].VisibleSymbolAmount;
            for (int i = topOffset; i < bottomOffset; ++i)
            {
                if (m_ResultAry[WheelIndex][i] == SymbolID)
                {
                    isHaveSymbol = true;
                    break;
                }
            }

            return isHaveSymbol;
        }

        public List<short[]> GetResultAry()
        {
            // Returns the stored list itself, so changes made by the caller affect later stops and
            // CheckSymbolIDInResult.
            return m_ResultAry;
        }

        public void SetResultAry(List<short[]> ResultList)
        {
            // Replaces the columns used by later stops from DoWheelsStop and QuickStop; the next
            // accepted SpinRequest overwrites it again.
            m_ResultAry = ResultList;
        }

        public void SetStopShowSpecialSymbolIDList(List<short[]> SymIDList)
        {
            // Read by ShowWheelShinyWhenStop and OnSingleWheelSymbolsPlay; null or empty sends
            // null for every wheel.
            m_StopShowSpecialSymbolIDList = SymIDList;
        }

        /// <summary>
        /// 顯示特定ID的Bingo表演，需搭配ShowSymbolController
        /// </summary>
        /// <param name="ShowPosList"></param>
        /// <param name="IsShowSGBingo"></param>
        public override void ShowBingoSymbolAnim(List<short[]> ShowPosList, bool IsShowSGBingo)
        {
            // The symbol-show controller plays the effect when present; Event_ShowBingo is raised
            // either way.
            if (m_SymbolShowContrller != null)
            {
                m_SymbolShowContrller.CheckAndShowSymbolEffectWhenBingo(WheelAry, ShowPosList, IsShowSGBingo);
            }
            else
            {

            }

            if (Event_ShowBingo != null)
            {
                Event_ShowBingo(ShowPosList, IsShowSGBingo);
            }
        }

        /// <summary>
        /// 停止顯示BingoSymbolAnim表演
        /// </summary>
        public override void StopSymbolsShowAnimation(List<short[]> bingoSymbolList,bool bIsSpecialGame)
        {
            // The given list reaches only Event_StopBingo; the symbol-show controller stops every
            // animation regardless.
            if (m_SymbolShowContrller != null)
            {
                m_SymbolShowContrller.StopAllAnimation();
            }

            if (Event_StopBingo != null)
            {
                Event_StopBingo(bingoSymbolList, bIsSpecialGame);
            }
        }

        public override void StopAllSymbolsShowAnimation()
        {
            if (m_SymbolShowContrller != null)
            {
                m_SymbolShowContrller.StopAllAnimation();
            }
            if (Event_StopBingo != null)
            {
                // Passes a null list and false, so Event_StopBingo handlers must accept null here.
                Event_StopBingo(null, false);
            }
        }
        /// <summary>
        /// 停止顯示特殊遊戲BingoSymbolAnim表演，也就是ShowBingo時全部特色視為兩種而不分主遊戲和特殊遊戲
        /// </summary>
        public override void StopSGSymbolsShowAnimation()
        {
            // Raises no event, unlike the other stop methods.
            if (m_SymbolShowContrller != null)
            {
                m_SymbolShowContrller.StopAllSGAnimation();
            }
        }

        public override void HideOverFrameSymbol()
        {
            // Despawns what the symbol-show controller has spawned, then lets
            // Event_HideOverFrameSymbol handle the wheels.
            if (m_SymbolShowContrller != null)
            {
                m_SymbolShowContrller.DespawnAll();
            }
            if (Event_HideOverFrameSymbol != null)
            {
                Event_HideOverFrameSymbol(WheelAry);
            }
        }
        #endregion //Utility

        #region SymbolShowHandle
        public void ShowWheelShinyWhenStop(int WheelIndex, SymbolEx[] SortedSymbolAry)
        {
            if (m_SymbolShowContrller != null)
            {
                // When the list is non-empty it must have an entry for this wheel index; otherwise
                // null is passed.
                bool haveStopShowInfo = (m_StopShowSpecialSymbolIDList != null && m_StopShowSpecialSymbolIDList.Count != 0);
                m_SymbolShowContrller.CheckAndShowSymbolShinyWhenStop(WheelAry[WheelIndex], SortedSymbolAry, haveStopShowInfo ? m_StopShowSpecialSymbolIDList[WheelIndex] : null);
            }
        }

        /// <summary>
        /// 依轉輪狀態決定停止表演動畫
        /// </summary>
        /// <param name="WheelIndex"></param>
        /// <param name="SortedSymbolAry"></param>
        private bool OnSingleWheelSymbolsPlay(int WheelIndex, SymbolEx[] SortedSymbolAry)
        {
            // Handler for each wheel's Event_SymbolSpecialPlay. The result reports whether a stop
            // animation is played, from the symbol-show controller when present, else from
            // Event_CheckAndShowCustomStopEffect, else false.
            bool haveStopShowInfo = (m_StopShowSpecialSymbolIDList != null && m_StopShowSpecialSymbolIDList.Count != 0);
            if (m_SymbolShowContrller != null)
            {
                //有特別表演要求中間Symbol及特殊Symbol
                bool isSymbolFrameAnimation = m_SymbolShowContrller.CheckAndShowSymbolEffectWhenStop(WheelAry[WheelIndex], SortedSymbolAry, haveStopShowInfo ? m_StopShowSpecialSymbolIDList[WheelIndex] : null);

                return isSymbolFrameAnimation;
            }
            else
            {
                //自定義表演流程
                if (Event_CheckAndShowCustomStopEffect != null)
                {
                    return Event_CheckAndShowCustomStopEffect(WheelAry[WheelIndex], SortedSymbolAry, haveStopShowInfo ? m_StopShowSpecialSymbolIDList[WheelIndex] : null);
                }
                return false;
            }
        }

        #endregion //SymbolShowHandle

        #region TimingEvent
        private void OnSingleWheelStopped(int WheelIndex, SymbolEx[] SortedSymbolAry)
        {
            // The handler detaches itself so a wheel reports once per spin; SpinSingle attaches it
            // again.
            WheelAry[WheelIndex].Event_WheelStopped -= OnSingleWheelStopped;

            // Bounds-checked read, so a short or missing near-win array just skips HidePrewin.
            if (m_PrewinAry != null && m_PrewinAry.Length > WheelIndex && m_PrewinAry[WheelIndex] == 1)
            {
                HidePrewin(WheelIndex);
            }

            if (CheckHaveFeature(FeatureType.SingleEnd) || CheckHaveFeaturePlaying(FeatureType.SingleEnd))
            {
                // The first argument is true only for the first wheel of the spin to stop.
                m_FeatureController.PlaySingleEndFeature(!m_IsWheelStartToStopped, WheelIndex, FeatureType.SingleEnd, null);
            }

            // The first-stop flag is still false here for the first wheel, because it is set only
            // after the events below.
            if (!m_IsWheelStartToStopped && Event_FirstWheelStopped != null)
            {
                Event_FirstWheelStopped(WheelCtrlIndex, WheelIndex, SortedSymbolAry);
            }

            if (Event_SingleWheelStopped != null)
            {
                Event_SingleWheelStopped(WheelCtrlIndex, WheelIndex, SortedSymbolAry);
            }

            ShowWheelShinyWhenStop(WheelIndex, SortedSymbolAry);

            // Stays true until PrepareSpin clears it for the next spin.
            m_IsWheelStartToStopped = true;
            m_RotateWheelAry.Remove(WheelIndex);

            // The last rotating wheel to report starts the end sequence in AllStopped.
            if (m_RotateWheelAry.Count == 0)
            {
                AllStopped();
            }
        }
        #endregion //TimingEvent
    }
}//namespace QUAVATO
