/*
 * Drives a block of slot wheels through one spin: starting the wheels, taking the spin result,
 * stopping the wheels in a set order and reporting when all have stopped. Init fills a stop order
 * per wheel, PrepareSpin or SpinAll clear the previous spin, SpinRequest stores the result rows
 * and prewin flags, and StopAll (optionally after a Rotating feature) begins a chain in which each
 * wheel's stop schedules the next stop group via DOTween delayed calls. QuickStop cuts the pending
 * delays so that wheels stop at once, except where a prewin wheel is reached. Each wheel's stopped
 * callback removes it from the rotating list, and the last one triggers AllStopped, End and
 * SingleEnd feature waits, and finally Finished. Most presentation is handed to the public Action
 * and Func hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using QUAVATO.SlotGameEx;
using UnityEngine.Events;

namespace QUAVATO
{
    public class UGUI_WheelBlockControllerEx : WheelblockCtrlExBase
    {
        #region Members

        /// <summary>
        /// Override 覆寫某轉輪動畫的播放使輪帶正常轉動
        /// </summary>
        public Action<int, UGUI_WheelEx> Event_SpinSingleWheel;
        /// <summary>
        /// Override 已取得SpinRequest處理參數的時間點
        /// </summary>
        public Action<WheelBlockResultArgs> Event_GetSpinRequest;
        /// <summary>
        /// Override 自行控制轉輪的後續Stop表演
        /// </summary>
        public Action<int, bool, bool> Event_DoCustomNextStop;
        /// <summary>
        /// Override 當第一個轉輪停止時表演更華麗
        /// </summary>
        public Action<int, int, UGUI_SymbolEx[]> Event_FirstWheelStopped;
        /// <summary>
        /// Override 當單顆轉輪停止時表演更華麗
        /// </summary>
        public Action<int, int, UGUI_SymbolEx[]> Event_SingleWheelStopped;
        /// <summary>
        /// Override 顯示中獎出現的特殊圖
        /// </summary>
        public Action<List<short[]>, bool> Event_ShowBingo;
        /// <summary>
        /// Override 關閉中獎出現的特殊圖
        /// </summary>
        public Action<List<short[]>, bool> Event_StopBingo;

        /// <summary>
        /// Override 關閉轉輪溢出格(不可見的翻面格)特效 by symbol view
        /// </summary>
        public Action<UGUI_WheelEx[]> Event_HideOverFrameSymbol;
        /// <summary>
        /// Override 自訂義轉輪Stop效果(音效)
        /// </summary>
        public Func<int, UGUI_SymbolEx[], short[], bool> Event_CheckAndShowCustomStopEffect;
        /// <summary>
        /// Override Spin結果
        /// </summary>
        public Func<UGUI_WheelEx[], List<short[]>, List<short[]>> Event_BuildStopShowArray;

        /// <summary>
        /// 轉輪陣列
        /// </summary>
        public UGUI_WheelEx[] WheelAry;

        /// <summary>
        /// 執行Stop的Wheel順序，不寫則自動照Wheel的順序去跑
        /// </summary>
        [Tooltip("執行Stop的Wheel順序，不寫則自動照Wheel的順序去跑")]
        public int[] StopWheelSequenceAry;

        /// <summary>
        /// 特殊大symbol需要比普通symbol的圖層來的高
        /// </summary>
        [Tooltip("特殊大symbol需要比普通symbol的圖層來的高")]
        public int[] SpecialSymbolDepth;

        [Header("Optional Controllers")]
        /// <summary>
        /// 用於該轉輪區的假轉不是用假轉輪帶轉而是一整串序列圖去假裝有轉
        /// </summary>
        [Tooltip("用於該轉輪區的假轉不是用假轉輪帶轉而是一整串序列圖去假裝有轉")]
        public UGUI_WheelFakeRotControllerEx m_FakeRotSpriteCtrl;
        /// <summary>
        /// 用於該轉輪區有Feature表演
        /// </summary>
        [SerializeField, Tooltip("用於該轉輪區有Feature表演")]
        FeatureControllerEx m_FeatureController;

        /// <summary>
        /// 轉動時序的列表
        /// </summary>
        [Header("Wheel Rotate Info List")]
        public InfoReorderableListTable WheelRotateInfoList = new InfoReorderableListTable();

        /// <summary>
        /// Pairs a wheel with its stop order; wheels that share a SortIndex are stopped as one
        /// group by DoWheelsStop.
        /// </summary>
        struct WheelSortItem
        {
            public int WheelIndex;
            public int SortIndex;
        }

        /// <summary>
        /// Index of this block among the wheel controllers; it is passed to Event_Finished,
        /// Event_AllStopped and the prewin events so listeners can tell blocks apart.
        /// </summary>
        [System.NonSerialized]
        public int WheelCtrlIndex = 0;
        /// <summary>
        /// Rotate info used by the latest SpinSingle call; its gap, ready-to-stop and break timings
        /// drive the stop chain unless a wheel holds its own info.
        /// </summary>
        [System.NonSerialized]
        public WheelRotateInfo NowRotateInfo;
        [System.NonSerialized]
        public bool IsNowRotateWheel;

        //Spin結果資料
        List<short[]> m_ResultAry;
        //做2025新特殊遊戲特效用的動畫id的二維陣列
        List<short[]> m_StopShowSpecialSymbolIDList;
        //是否預告的結果陣列
        short[] m_PrewinAry;
        //停輪順序
        List<WheelSortItem> m_SortStopWheelList = new List<WheelSortItem>();
        //當前正在旋轉的轉輪清單
        DynamicList<int> m_RotateWheelAry = new DynamicList<int>();

        /// <summary>
        /// Stop-order value currently being processed; DoWheelsStop looks up wheels whose SortIndex
        /// equals it, and CallNextWheelReadyToStop and QuickStop advance it.
        /// </summary>
        int m_StopIndex = 0;
        int m_WheelAmount = 0;
        /// <summary>
        /// Highest value in StopWheelSequenceAry, set by SortWheelStop; DoWheelsStop only advances
        /// m_StopIndex while it is below this.
        /// </summary>
        int m_MaxSortedStopIndex = 0;

        /// <summary>
        /// Set when a quick stop is asked for; if the wheels are not yet ready, DoAllStop reads and
        /// clears it to run QuickStop at that point.
        /// </summary>
        bool m_IsDoQuickStop = false;
        bool m_CanQuickStop = true;
        /// <summary>
        /// False until the first wheel of the spin reports stopped, which lets OnSingleWheelStopped
        /// raise Event_FirstWheelStopped once per spin.
        /// </summary>
        bool m_IsWheelStartToStopped;
        bool m_IsPrewin;
        //在這一輪內停輪音效是否已經播放過
        protected bool m_IsStopAudioPlayed;
        //DOTween timer key
        const string c_WheelStopTweenKey = "WheelStopWait";
        const string c_PrewinDelayKey = "PrewinDelay";
        WaitForFixedUpdate m_WaitForFixedUpdate = new WaitForFixedUpdate();
        Coroutine m_WaitFeatureCoroutine = null;

        #endregion Members

        #region Properties

        /// <summary>
        /// 轉輪符號總數
        /// </summary>
        public int AllSymbolAmount
        {
            // Sums SymbolAmount over the first m_WheelAmount wheels, so it is 0 before Init; for
            // example five wheels of 5 symbols give 25.
            get
            {
                int count = 0;
                for (int i = 0; i < m_WheelAmount; i++)
                {
                    count += WheelAry[i].SymbolAmount;
                }
                return count;
            }
        }

        /// <summary>
        /// 是否正在ReadyToStop(等效於轉輪區段GameStatus為ReadyToStop)
        /// </summary>
        public bool IsDoQuickStop { get { return m_IsDoQuickStop; } }

        /// <summary>
        /// 是否可以執行快停
        /// </summary>
        public bool CanQuickStop
        {
            get { return m_CanQuickStop; }
            set { m_CanQuickStop = value; }
        }
        /// <summary>
        /// 有Prewin中
        /// </summary>
        public bool IsPrewin { get { return m_IsPrewin; } }

        /// <summary>
        /// 此區塊要表演的轉輪數量
        /// </summary>
        public int WheelAmount { get { return m_WheelAmount; } }

        #endregion Properties

        #region Unity Event

        // Use this for initialization
        public override void Init(int WheelCtrlNo)
        {
            // The order matters: m_WheelAmount must be set before the sequence default and the
            // wheel loop, and the sequence must be filled before SortWheelStop reads it.
            WheelCtrlIndex = WheelCtrlNo;

            //取得轉輪下的轉輪控制器組的數量
            m_WheelAmount = WheelAry.Length;

            if (m_FeatureController == null)
            {
                m_FeatureController = GetComponentInChildren<FeatureControllerEx>();
            }

            // With no configured order, wheel i gets order i, so five wheels stop one at a time as
            // {0,1,2,3,4}; equal values in a custom array make wheels stop together.
            if (StopWheelSequenceAry == null || StopWheelSequenceAry.Length == 0)
            {
                StopWheelSequenceAry = new int[m_WheelAmount];
                for (int i = 0; i < m_WheelAmount; i++)
                {
                    StopWheelSequenceAry[i] = i;
                }
            }

            for (int i = 0; i < m_WheelAmount; i++)
            {
                WheelAry[i].Init(i);
            }
            //預設以Normal模式為虛擬基準
            NowRotateInfo = GetRotateInfo(GamePlayMode.Normal);
            //對停止順序做排序
            SortWheelStop();
        }

        /// <summary>
        /// Kills this block's pending stop and prewin delay tweens and drops the wheel callbacks so
        /// that no delayed call or stop event runs on a destroyed controller.
        /// </summary>
        private void OnDestroy()
        {
            if (m_WaitFeatureCoroutine != null)
                StopCoroutine(m_WaitFeatureCoroutine);
            for (int i = 0; i < m_WheelAmount; i++)
            {
                if (DOTween.IsTweening(c_WheelStopTweenKey + i))
                {
                    DOTween.Kill(c_WheelStopTweenKey + i);
                }
                if (DOTween.IsTweening(c_PrewinDelayKey + i))
                {
                    DOTween.Kill(c_PrewinDelayKey + i);
                }

                WheelAry[i].Event_SymbolSpecialPlay -= OnSingleWheelStopAndSymbolsPlay;
                WheelAry[i].Event_WheelStopped -= OnSingleWheelStopped;
            }
        }

        #endregion Unity Event

        #region Public Methods

        /// <summary>
        /// 把轉輪表演的參數帶入給每個轉輪（拆開來設定是視覺時間的不同）
        /// </summary>
        /// <param name="FakeWheelResultAry">遊戲內的假轉停輪數值</param>
        /// <param name="NowResultAry">遊戲內的真實停輪數值</param>
        public override void SetWheelData(List<short[]> FakeWheelResultAry, List<short[]> NowResultAry)
        {
            // Both lists are indexed by wheel, so each non-null list needs at least m_WheelAmount
            // rows; a null list leaves that side of every wheel unchanged.
            for (int i = 0; i < m_WheelAmount; i++)
            {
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
        /// 一鍵呼叫表示轉輪都停止結束了SG也結束啦(可額外呼叫)
        /// </summary>
        public void Finished()
        {
            // State is reset before the feature check, so even when Event_Finished is held back
            // the block already reads as AllStopped and not rotating.
            GameStatus = WheelStatus.AllStopped;
            IsNowRotateWheel = false;
            m_IsStopAudioPlayed = false;
            // While any feature is still playing, Event_Finished is withheld.
            if (CheckHaveFeaturePlaying())
            {
                //尚在全部剩轉過程播放中，先不表示結束
                return;
            }
            if (Event_Finished != null)
            {
                Event_Finished(WheelCtrlIndex);
            }
        }

        /// <summary>
        /// 表演前置作業
        /// </summary>
        public void PrepareSpin()
        {
            // Clears the per-spin flags and the rotating list; clearing m_ResultAry means StopAll
            // is ignored until a new SpinRequest arrives.
            m_IsStopAudioPlayed = false;
            m_IsDoQuickStop = false;
            m_IsWheelStartToStopped = false;
            m_RotateWheelAry.Clear();
            //結果資料清空，無目標臨停，視同連點狀態
            m_ResultAry = null;
            if (Event_PrepareSpin != null)
            {
                Event_PrepareSpin();
            }
        }

        /// <summary>
        /// 一鍵全部轉指定轉速項目
        /// </summary>
        public override void SpinAll(GamePlayMode PlayMode)
        {
            // Each SpinSingle call overwrites NowRotateInfo, so after this loop it holds the info
            // of the last wheel; Event_AllSpin fires only after every wheel has started.
            IsNowRotateWheel = true;
            PrepareSpin();
            for (int i = 0; i < m_WheelAmount; i++)
            {
                SpinSingle(i, PlayMode);
            }
            if (Event_AllSpin != null)
            {
                Event_AllSpin.Invoke();
            }
        }

        /// <summary>
        /// 一鍵全部轉指定轉速
        /// </summary>
        public override void SpinAll(WheelRotateInfo TargetRotInfo)
        {
            IsNowRotateWheel = true;
            PrepareSpin();
            for (int i = 0; i < m_WheelAmount; i++)
            {
                SpinSingle(i, TargetRotInfo);
            }
            if (Event_AllSpin != null)
            {
                Event_AllSpin.Invoke();
            }
        }

        /// <summary>
        /// Spins one wheel with the rotate info of the last spin (Normal before any spin).
        /// </summary>
        public void SpinSingle(int WheelIndex)
        {
            // NowRotateInfo is null only before any spin or after a null info was passed, in which
            // case the Normal info is used.
            SpinSingle(WheelIndex, NowRotateInfo ?? GetRotateInfo(GamePlayMode.Normal));
        }

        /// <summary>
        /// 一鍵轉動某顆轉輪指定轉速項目
        /// </summary>
        /// <param name="WheelIndex">第幾顆轉輪</param>
        /// <param name="Speed">轉動速度</param>
        public void SpinSingle(int WheelIndex, GamePlayMode PlayModeName)
        {
            SpinSingle(WheelIndex, GetRotateInfo(PlayModeName));
        }

        /// <summary>
        /// 一鍵轉動某顆轉輪指定轉速
        /// </summary>
        /// <param name="WheelIndex">第幾顆轉輪</param>
        /// <param name="Speed">轉動速度</param>
        public void SpinSingle(int WheelIndex, WheelRotateInfo TargetRotInfo)
        {
            // NowRotateInfo is overwritten before the null check, so a null argument leaves it
            // null and spins nothing.
            NowRotateInfo = TargetRotInfo;
            if (NowRotateInfo == null)
            {
                //錯誤用法
                return;
            }
            IsNowRotateWheel = true;
            UGUI_WheelEx TargetWheel = WheelAry[WheelIndex];
            // Removing before adding keeps exactly one subscription per wheel across repeated
            // spins; OnSingleWheelStopped removes itself when the wheel stops, so it has to be
            // re-added here.
            TargetWheel.Event_SymbolSpecialPlay -= OnSingleWheelStopAndSymbolsPlay;
            TargetWheel.Event_SymbolSpecialPlay += OnSingleWheelStopAndSymbolsPlay;
            TargetWheel.Event_WheelStopped -= OnSingleWheelStopped;
            TargetWheel.Event_WheelStopped += OnSingleWheelStopped;
            TargetWheel.Spin(NowRotateInfo, m_FakeRotSpriteCtrl);
            // The wheel joins the rotating list that OnSingleWheelStopped empties; AllStopped runs
            // when this list reaches zero.
            m_RotateWheelAry.Add(WheelIndex);
            if (Event_SpinSingleWheel != null)
            {
                Event_SpinSingleWheel(WheelIndex, TargetWheel);
            }
            GameStatus = WheelStatus.Rotate;
        }

        /// <summary>
        /// 將結果帶入轉輪控制器，由轉輪控制器自行判斷
        /// </summary>
        /// <param name="arrStopValueAry">遊戲邏輯帶回來的結果值</param>
        /// <param name="ArgsPreResultAry">依據Prewin結果，停輪前顯示特化動畫的SymbolID陣列</param>
        public override void SpinRequest(WheelBlockResultArgs Args)
        {
            //當帶入空值時不接受請求（主要用於Prewin結果改變時併如更新參數）
            if (Args.ResultAry == null)
            {
                return;
            }

            // PreWinAry is indexed by wheel, and a value of 1 marks a prewin wheel in the stop and
            // quick-stop code; prewin is on when the array has any entries.
            m_StopShowSpecialSymbolIDList = Args.ScatterAry;
            m_PrewinAry = Args.PreWinAry;
            m_IsPrewin = !(m_PrewinAry == null || m_PrewinAry.Length == 0);
            m_ResultAry = Args.ResultAry;

            //由外層解析規則給值顯示華麗感
            SetFeatureData(Args.FeaturList);

            //使用表單控制，進場時靜止畫面不再外傳呼叫做額外設定
            if (m_StopShowSpecialSymbolIDList == null || m_StopShowSpecialSymbolIDList.Count == 0)
            {
                // The special symbol list is only built through Event_BuildStopShowArray when the
                // request carries none; otherwise the supplied list is kept.
                if (Event_BuildStopShowArray != null)
                {
                    m_StopShowSpecialSymbolIDList = Event_BuildStopShowArray(WheelAry, Args.ResultAry);
                }
            }

            // Raised after the result, prewin data and feature data are stored, so a listener can
            // already read GetResultAry or IsPrewin.
            if (Event_GetSpinRequest != null)
            {
                Event_GetSpinRequest(Args);
            }
        }

        /// <summary>
        /// 一鍵呼叫進行全部轉輪停止，自動偵測是否為SG遊戲模式走有華麗標籤表演
        /// </summary>
        public override void StopAll()
        {
            //有取得SpinRequest才能進行
            if (m_ResultAry == null)
            {
                return;
            }
            // Stopping always starts from order 0; if a Rotating feature is set, the wheels keep
            // spinning until the feature coroutine has finished.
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

        /// <summary>
        /// Runs DoWaitFeatureFinished for Rotating to completion and only then starts the stop
        /// sequence.
        /// </summary>
        IEnumerator DoWaitRotFeatureFinished()
        {
            yield return DoWaitFeatureFinished(FeatureType.Rotating);
            DoAllStop();
        }

        /// <summary>
        /// 當Rotating表演播放完畢準備進行停輪
        /// </summary>
        public void DoAllStop()
        {
            //直接進入停輪等候快停或是執行停輪行為
            GameStatus = WheelStatus.ReadyToStop;
            // Only wheels still in Rotating are switched to ReadyToStop; wheels already stopping
            // or stopped are left alone.
            for (int i = 0; i < WheelAmount; i++)
            {
                if (WheelAry[i].WheelStatus == UGUI_WheelEx.Status.Rotating)
                    WheelAry[i].ReadyToStop();
            }


            // A quick stop requested earlier (during the Rotating feature or before ReadyToStop)
            // is consumed here; the flag is cleared so that QuickStop's own guard lets it through.
            if (m_IsDoQuickStop)
            {
                m_IsDoQuickStop = false;
                if (CanQuickStop)
                {
                    // Uses the SortIndex of wheel 0's entry, since m_SortStopWheelList is in wheel
                    // order; QuickStop then resets m_StopIndex for each wheel it visits.
                    m_StopIndex = m_SortStopWheelList[0].SortIndex + 1;
                    QuickStop();
                }
                else
                {
                    DoWheelsStop(NowRotateInfo.ReadyToStopDelayTime);
                }
            }
            else
            {
                DoWheelsStop(NowRotateInfo.ReadyToStopDelayTime);
            }
        }

        /// <summary>
        /// 一鍵呼叫進轉輪的下一顆停輪而非全部都停
        /// </summary>
        public void DoWheelsStop(float delayTime = 0f)
        {
            Debug.Log("[WheelControllerEx][DoAllStop] StopIndex = " + m_StopIndex, Debug.PrintLevel.all);
            bool breakCall = false;
            // Finds every wheel whose stop order equals m_StopIndex; with StopWheelSequenceAry
            // {0,0,1} and m_StopIndex 0, wheels 0 and 1 are stopped in one pass.
            List<WheelSortItem> sameOrderAry = m_SortStopWheelList.FindAll((a) => { return a.SortIndex == m_StopIndex; });
            int sameOrderAmount = sameOrderAry.Count;
            for (int i = 0; i < sameOrderAmount; i++)
            {
                WheelSortItem item = sameOrderAry[i];
                float WheelStopGapTime = NowRotateInfo.WheelStopGapTime;

                //輪帶有自己的轉速時使用該轉速的停輪時間間隔
                if (WheelAry[item.WheelIndex].NowRotateInfo != null)
                {
                    WheelStopGapTime = WheelAry[item.WheelIndex].NowRotateInfo.WheelStopGapTime;
                }

                // Group 0 uses only delayTime; later groups add the gap. For example, a
                // ReadyToStopDelayTime of 0.3 stops group 0 after 0.3 s, and the chained call
                // DoWheelsStop() with gap 0.15 stops each later group 0.15 s after the previous
                // one stopped.
                float StopDelay = 0f;
                if (m_StopIndex > 0)
                {
                    //delayTime會依據Rotating Feature時間控制，m_StopIndex = 0時delayTime從Feature表演結束後開始計時
                    StopDelay = delayTime + WheelStopGapTime;
                }
                else
                {
                    StopDelay = delayTime;
                }
                UGUI_WheelEx.Status status = WheelAry[item.WheelIndex].WheelStatus;
                // Wheels that are in StandBy, Stopping, Stop or BreakToBound are not stopped
                // again; they set breakCall so the chain moves on to the next order at once.
                if (status != UGUI_WheelEx.Status.StandBy
                    && status != UGUI_WheelEx.Status.Stopping
                    && status != UGUI_WheelEx.Status.Stop
                    && status != UGUI_WheelEx.Status.BreakToBound)
                {
                    //是否有預覽轉輪的功能和慢轉效果
                    bool isPrewinWheel = m_IsPrewin ? m_PrewinAry[item.WheelIndex] == 1 : false;
                    if (isPrewinWheel)
                    {
                        WheelRotateInfo prewinInfo = GetRotateInfo(GamePlayMode.Prewin);
                        // The prewin start is pushed past the break-and-bound time and the
                        // previous wheel's symbol rotation time; for example StopDelay 0.2,
                        // BreakAndBoundTime 0.1 and a previous wheel time of 0.3 give 0.6 s.
                        float targetPrewinDelayTime = StopDelay + NowRotateInfo.BreakAndBoundTime;
                        if (item.WheelIndex - 1 > -1)
                        {
                            targetPrewinDelayTime += WheelAry[item.WheelIndex - 1].GetSymbolRotationTime();
                        }
                        ShowPrewin(item.WheelIndex, targetPrewinDelayTime);
                        // The prewin wheel switches to the Prewin rotate info and its own stop is
                        // delayed further by that info's gap time.
                        WheelAry[item.WheelIndex].SetRotateInfo(prewinInfo);
                        StopDelay += prewinInfo.WheelStopGapTime;
                    }

                    StopSingle(StopDelay, item.WheelIndex, m_ResultAry[item.WheelIndex]);
                }
                else
                {
                    breakCall = true;
                }
            }
            // Normally the next group is started by CallNextWheelReadyToStop when a wheel stops;
            // this recursion only covers an empty order value or a group whose wheels were already
            // stopped, and it ends at m_MaxSortedStopIndex.
            if (m_StopIndex < m_MaxSortedStopIndex)
            {
                if (breakCall || sameOrderAmount == 0)
                {
                    m_StopIndex += 1;
                    DoWheelsStop();
                }
            }
        }

        /// <summary>
        /// 一鍵呼叫單一轉輪停止
        /// </summary>
        /// <param name="WheelIndex">第幾輪牌，index從0開始</param>
        /// <param name="vIconStopValue">這次要停輪的數值結果</param>
        public void StopSingle(float DelayTime, int WheelIndex, short[] ResultAry, bool IsCallNextStop = true)
        {
            // The delayed stop is keyed per wheel and runs on the fixed update, so
            // QuickStopSingleWheel and OnDestroy can kill it by the same key before it fires.
            string waitTweenKey = c_WheelStopTweenKey + WheelIndex;
            DOVirtual.DelayedCall(DelayTime, () =>
            {
                StopSingle(WheelIndex, ResultAry, IsCallNextStop);
            }).SetId(waitTweenKey).SetUpdate(UpdateType.Fixed);
        }

        /// <summary>
        /// 一鍵呼叫單一轉輪停止
        /// </summary>
        /// <param name="WheelIndex">第幾輪牌，index從0開始</param>
        /// <param name="vIconStopValue">這次要停輪的數值結果</param>
        public void StopSingle(int WheelIndex, short[] ResultAry, bool IsCallNextStop = true)
        {
            // Converts the wheel's result row to symbol info and stops the wheel on it; with
            // IsCallNextStop false, as in quick stop, the next group is not started from here.
            SlotGameEx.SymbolInfomation[] iconAry = GetSymbolArrayInfo(ResultAry);
            UGUI_WheelEx TargetWheel = WheelAry[WheelIndex];
            TargetWheel.Stop(iconAry);
            if (IsCallNextStop)
            {
                CallNextWheelReadyToStop(WheelIndex);
            }
        }

        /// <summary>
        /// Advances the chain only when at least two entries remain in the rotating list and the
        /// wheel that just stopped belongs to the current order, so a group of several wheels
        /// advances m_StopIndex once, on the first wheel checked.
        /// </summary>
        public void CallNextWheelReadyToStop(int WheelIndex)
        {
            if (m_RotateWheelAry.Count - 1 > 0
               && StopWheelSequenceAry[WheelIndex] == m_StopIndex)
            {
                m_StopIndex += 1;
                // The prewin flag is read for the wheel that just stopped, not for the next group.
                bool isViewPrewinWheelAni = m_IsPrewin ? m_PrewinAry[WheelIndex] == 1 : false;
                if (Event_DoCustomNextStop != null)
                {
                    // A custom handler replaces the built-in next-stop logic entirely and must
                    // continue the chain itself, for example by calling DoWheelsStop.
                    Event_DoCustomNextStop(WheelIndex, m_IsDoQuickStop, isViewPrewinWheelAni);
                }
                else
                {
                    if (m_IsDoQuickStop)
                    {
                        if (isViewPrewinWheelAni)
                        {
                            DoWheelsStop();
                        }
                        else
                        {
                            // Passing minus the gap cancels the gap that DoWheelsStop adds for
                            // orders above 0, so during a quick stop the next group stops with
                            // zero delay (for example -0.15 + 0.15 = 0).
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
        /// 一鍵呼叫快停
        /// </summary>
        public override void QuickStop()
        {
            // A second request and a disabled quick stop are both ignored.
            if (m_IsDoQuickStop || !m_CanQuickStop)
            {
                return;
            }
            // While a Rotating feature is pending or playing, only the flag is set; DoAllStop acts
            // on it once the feature has finished.
            if (CheckHaveFeature(FeatureType.Rotating) || CheckHaveFeaturePlaying(FeatureType.Rotating))
            {
                m_IsDoQuickStop = true;
                return;
            }
            m_IsDoQuickStop = true;
            // Before ReadyToStop, for example before a result arrives, the flag is kept for
            // DoAllStop to use later.
            if (GameStatus != WheelStatus.ReadyToStop)
            {
                return;
            }
            List<WheelSortItem> sortedStopList = new List<WheelSortItem>(m_SortStopWheelList);
            // Orders a copy by stop order, then by wheel index, so wheels are visited in the order
            // in which they would normally stop.
            sortedStopList.Sort((a, b) => a.SortIndex != b.SortIndex ? a.SortIndex.CompareTo(b.SortIndex) : a.WheelIndex.CompareTo(b.WheelIndex));
            for (int i = 0; i < m_WheelAmount; i++)
            {
                int index = sortedStopList[i].WheelIndex;
                m_StopIndex = sortedStopList[i].SortIndex;
                bool isViewPrewinWheelAni = m_IsPrewin ? m_PrewinAry[index] == 1 : false;
                UGUI_WheelEx.Status status = WheelAry[index].WheelStatus;
                if (status == UGUI_WheelEx.Status.Stopping
                    || status == UGUI_WheelEx.Status.Stop
                    || status == UGUI_WheelEx.Status.StandBy
                    || status == UGUI_WheelEx.Status.BreakToBound)
                {
                    continue;
                }
                // The first prewin wheel ends the loop, so it and every later wheel keep their
                // slower prewin stop; if its prewin has not started, the chain resumes from its
                // order with zero extra delay.
                if (isViewPrewinWheelAni)
                {
                    if (!WheelAry[index].IsPrewining)
                    {
                        DoWheelsStop(-NowRotateInfo.WheelStopGapTime);
                    }
                    break;
                }
                else
                {
                    // The result row is taken by the wheel index.
                    QuickStopSingleWheel(index, m_ResultAry[index]);
                }
            }
        }

        /// <summary>
        /// 一鍵呼叫單一轉輪快停
        /// </summary>
        public void QuickStopSingleWheel(int WheelIndex, short[] ResultAry)
        {
            // Killing the pending delayed stop keeps the wheel from being stopped a second time
            // when the old delay fires.
            string waitTweenKey = c_WheelStopTweenKey + WheelIndex;
            if (DOTween.IsTweening(waitTweenKey))
            {
                DOTween.Kill(waitTweenKey);
            }
            StopSingle(WheelIndex, ResultAry, false);
        }

        private void AllStopped()
        {
            // Event_AllStopped fires right away, but Finished and Event_Finished follow only after
            // the End features and any SingleEnd features have finished playing.
            GameStatus = WheelStatus.AllStopped;
            if (Event_AllStopped != null)
            {
                Event_AllStopped(WheelCtrlIndex);
            }

            if (CheckHaveFeature(FeatureType.End)
                || CheckHaveFeaturePlaying(FeatureType.End))
            {
                m_WaitFeatureCoroutine = StartCoroutine(DoWaitEndFeatureFinished());
            }
            else
            {
                m_WaitFeatureCoroutine = StartCoroutine(DoCheckSingleFeatureFinished());
            }
        }

        /// <summary>
        /// End features are played to completion first, then the wait for SingleEnd runs in the
        /// same coroutine.
        /// </summary>
        IEnumerator DoWaitEndFeatureFinished()
        {
            yield return DoWaitFeatureFinished(FeatureType.End);
            yield return DoCheckSingleFeatureFinished();
        }

        /// <summary>
        /// Polls every fixed update until no SingleEnd feature is playing and then calls Finished.
        /// </summary>
        IEnumerator DoCheckSingleFeatureFinished()
        {
            if (CheckHaveFeaturePlaying(FeatureType.SingleEnd))
            {
                while (CheckHaveFeaturePlaying(FeatureType.SingleEnd))
                {
                    yield return m_WaitForFixedUpdate;
                }
            }
            Finished();
        }

        #region Featrue相關用法

        /// <summary>
        /// Without a feature controller or data, the previous feature data stays in place.
        /// </summary>
        void SetFeatureData(List<FeatureData> FeatureDataList)
        {
            if (m_FeatureController != null && FeatureDataList != null)
            {
                m_FeatureController.SetFeatureData(FeatureDataList);
            }
        }

        /// <summary>
        /// All three checks return false when no feature controller is present, so a block without
        /// features skips every feature wait.
        /// </summary>
        bool CheckHaveFeature(QUAVATO.SlotGameEx.FeatureType FeatureSectionType)
        {
            if (m_FeatureController == null)
            {
                return false;
            }
            bool hasFeature = m_FeatureController.CheckIsFeature(FeatureSectionType);
            return hasFeature;
        }

        bool CheckHaveFeaturePlaying(QUAVATO.SlotGameEx.FeatureType FeatureSectionType)
        {
            if (m_FeatureController == null)
            {
                return false;
            }
            bool hasFeature = m_FeatureController.CheckHasPlayFeature(FeatureSectionType);
            return hasFeature;
        }

        bool CheckHaveFeaturePlaying()
        {
            if (m_FeatureController == null)
            {
                return false;
            }
            bool hasFeature = m_FeatureController.CheckHasPlayFeature();
            return hasFeature;
        }

        // 檢查Feature是否進行中做循環
        IEnumerator DoWaitFeatureFinished(QUAVATO.SlotGameEx.FeatureType FeatureSectionType)
        {
            // Each pass waits while a feature of the type is playing and then asks
            // PlayFeatureProcess for the next one; the loop ends when it returns false. This is
            // only reached after a feature check has confirmed a controller.
            WaitUntil waitUntilFeaturesComplete = new WaitUntil(() => !CheckHaveFeaturePlaying(FeatureSectionType));
            bool isPlaying = true;
            while (isPlaying)
            {
                if (CheckHaveFeaturePlaying(FeatureSectionType))
                {
                    yield return waitUntilFeaturesComplete;
                }
                isPlaying = m_FeatureController.PlayFeatureProcess(FeatureSectionType, m_ResultAry);
            }
        }

        #endregion Featrue相關用法

        /// <summary>
        /// The wheel enters prewin at once, while Event_PrewinStart is delayed; an older pending
        /// start for the same wheel is killed so that only one stays queued.
        /// </summary>
        void ShowPrewin(int WheelIndex, float DelayTime)
        {
            WheelAry[WheelIndex].Prewin();
            string waitTweenKey = c_PrewinDelayKey + WheelIndex;
            if (DOTween.IsTweening(waitTweenKey))
            {
                DOTween.Kill(waitTweenKey);
            }
            //如果有足夠時間做延遲可用於Prewin中淡入淡出播放SP動畫
            if (DelayTime > 0)
            {

                DOVirtual.DelayedCall(DelayTime, () =>
                {
                    if (Event_PrewinStart != null)
                    {
                        Event_PrewinStart(WheelCtrlIndex, WheelIndex);
                    }
                }).SetId(waitTweenKey);
            }
            else if (Event_PrewinStart != null)
            {
                Event_PrewinStart(WheelCtrlIndex, WheelIndex);
            }
        }

        /// <summary>
        /// Called from OnSingleWheelStopped for each wheel flagged as prewin.
        /// </summary>
        void HidePrewin(int WheelIndex)
        {
            if (Event_PrewinFinished != null)
            {
                Event_PrewinFinished(WheelCtrlIndex, WheelIndex);
            }
        }

        /// <summary>
        /// 照使用者的停止順序去重排
        /// </summary>
        public void SortWheelStop()
        {
            // Builds one entry per wheel in wheel order and records the highest order; for
            // {0,0,1,2} it gives a maximum of 2, with wheels 0 and 1 sharing order 0.
            m_SortStopWheelList.Clear();
            m_MaxSortedStopIndex = 0;
            for (int i = 0; i < m_WheelAmount; i++)
            {
                WheelSortItem newItem;
                newItem = new WheelSortItem();
                newItem.WheelIndex = i;
                newItem.SortIndex = StopWheelSequenceAry[i];
                m_SortStopWheelList.Add(newItem);
                //最大轉輪停止排順
                if (m_MaxSortedStopIndex < StopWheelSequenceAry[i])
                {
                    m_MaxSortedStopIndex = StopWheelSequenceAry[i];
                }
            }
        }

        /// <summary>
        /// 在這一局面內檢查某轉輪是否為預想轉輪類型
        /// </summary>
        /// <param name="WheelIndex"></param>
        /// <returns></returns>
        public bool CheckIsPrewinWheel(int WheelIndex)
        {
            // Any positive flag counts here, and indexes outside 0..m_WheelAmount-1 return false.
            if (IsPrewin && WheelIndex >= 0 && WheelIndex < m_WheelAmount)
            {
                return m_PrewinAry[WheelIndex] > 0;
            }
            return false;
        }

        /// <summary>
        /// 取得指定的轉速Info
        /// </summary>
        public WheelRotateInfo GetRotateInfo(GamePlayMode PlayModeName)
        {
            // A mode with no matching entry falls back to the first entry in the list.
            WheelRotateInfo infoMatch = WheelRotateInfoList.Find(info => info.PlayModeName == PlayModeName);
            if (infoMatch == null)
            {
                infoMatch = WheelRotateInfoList[0];
            }
            return infoMatch;
        }

        /// <summary>
        /// 把ID轉成SymbolInfomation
        /// </summary>
        /// <param name="SymbolIndexAry"></param>
        /// <returns></returns>
        public SlotGameEx.SymbolInfomation[] GetSymbolArrayInfo(short[] SymbolIndexAry)
        {
            // Converts each ID of one wheel row, in order, passing the total symbol count of the
            // block along with it.
            int arrLength = SymbolIndexAry.Length;

            SlotGameEx.SymbolInfomation[] ResultAry = new SlotGameEx.SymbolInfomation[arrLength];
            SymbolSetting SettingRef = MainGameHostEx.MonoRef.GetSymbolSetting;
            for (int i = 0; i < arrLength; i++)
            {
                ResultAry[i] = SettingRef.CreateSymbolInfo(SymbolIndexAry[i], AllSymbolAmount);
            }
            return ResultAry;
        }

        /// <summary>
        /// 把Symbol的ID值轉成SymbolInfomation
        /// </summary>
        /// <param name="SymbolID"></param>
        /// <returns></returns>
        public SlotGameEx.SymbolInfomation GetSymbolInfo(short SymbolID)
        {
            SymbolSetting SettingRef = MainGameHostEx.MonoRef.GetSymbolSetting;
            return SettingRef.CreateSymbolInfo(SymbolID, AllSymbolAmount);
        }

        /// <summary>
        /// 使用實體index取得某格UGUI_SymbolEx
        /// </summary>
        /// <param name="wheelIndex">轉輪index,從左到右0~用group數量去推算</param>
        /// <param name="SymbolIndex">容器內的某格index,可用OutOfTopSymbolAmount取得滑出格的起始值</param>
        /// <returns></returns>
        public UGUI_SymbolEx GetSymbolByIndex(int wheelIndex, int SymbolIndex)
        {
            return WheelAry[wheelIndex].GetSymbolEx(SymbolIndex);
        }

        /// <summary>
        /// 使用面板index取得某格UGUI_SymbolEx
        /// </summary>
        /// <param name="wheelIndex">轉輪index,從左到右0~用group數量去推算</param>
        /// <param name="FrameIndex">容器內的某格顯示面板index,從左到右0~面板的符號數量去推算</param>
        /// <returns></returns>
        public UGUI_SymbolEx GetSymbolByVisibleSortedIndex(int wheelIndex, int FrameIndex)
        {
            // 會先依據目標從最上方開始內折顯示格的SymbolAmount + 1 格
            int sortedSymbolIndex = FrameIndex + WheelAry[wheelIndex].OutOfTopSymbolAmount;
            return WheelAry[wheelIndex].GetSymbolEx(sortedSymbolIndex);
        }

        public override Transform GetSymbolTransByVisibleSortedIndex(int wheelIndex, int FrameIndex)
        {
            // 會先依據目標從最上方開始內折顯示格的SymbolAmount + 1 格
            int sortedSymbolIndex = FrameIndex + WheelAry[wheelIndex].OutOfTopSymbolAmount;
            Transform SymbolTrans = WheelAry[wheelIndex].GetSymbolEx(sortedSymbolIndex).transform;
            return SymbolTrans;
        }

        /// <summary>
        /// 檢查轉輪結果中有出現的SymbolID
        /// </summary>
        /// <param name="WheelIndex">轉輪index</param>
        /// <param name="SymbolID">SymbolID</param>
        /// <returns></returns>
        public bool CheckSymbolIDInResult(int WheelIndex, int SymbolID)
        {
            bool isExist = false;
            // Only the visible rows are checked: with OutOfTopSymbolAmount 1 and
            // VisibleSymbolAmount 3, indexes 1 to 3 of the wheel's result row are checked. It
            // needs a stored result.
            int visibleCount = WheelAry[WheelIndex].OutOfTopSymbolAmount + WheelAry[WheelIndex].VisibleSymbolAmount;
            for (int i = WheelAry[WheelIndex].OutOfTopSymbolAmount; i < visibleCount; i++)
            {
                if (m_ResultAry[WheelIndex][i] == SymbolID)
                {
                    isExist = true;
                    break;
                }
            }
            return isExist;
        }

        /// <summary>
        /// 取得此格轉輪遊戲結果
        /// </summary>
        /// <returns></returns>
        public List<short[]> GetResultAry()
        {
            return m_ResultAry;
        }

        /// <summary>
        /// 把結果替換成新資料（主要做Prewin結果得到之前 Spin得到結果得到後 PreSpinResult 該變時修改暫存的結果使用）！
        /// </summary>
        /// <returns></returns>
        public void SetResultAry(List<short[]> ResultList)
        {
            // Replaces the stored rows that later stops and feature calls read; calling it with
            // null makes StopAll do nothing.
            m_ResultAry = ResultList;
        }

        public void SetStopShowSpecialSymbolIDList(List<short[]> SymIDList)
        {
            m_StopShowSpecialSymbolIDList = SymIDList;
        }

        public List<short[]> GetShowSpecialSymbolIDList()
        {
            return m_StopShowSpecialSymbolIDList;
        }

        #region Short Name DALVEREX SDK Support Functions

        public override void StopSGSymbolsShowAnimation()
        {
        }

        /// <summary>
        /// 呼叫顯示中獎的特殊標籤，但給外部使用不會主動關閉
        /// </summary>
        /// <param name="ShowPosList">第三層動畫切法List中具備三個{WheelIndex, SymbolIndex（或-1抓全體）, SpecialSymbolAniIndex}</param>
        /// <param name="IsSG">要不要顯示SG中獎標籤</param>
        public override void ShowBingoSymbolAnim(List<short[]> ShowPosList, bool IsShowSGBingo)
        {
            if (Event_ShowBingo != null)
            {
                Event_ShowBingo(ShowPosList, IsShowSGBingo);
            }
        }

        /// <summary>
        /// 關閉中獎的特殊標籤
        /// </summary>
        /// <param name="bingoSymbolList">幾點逗號幾是symbol位置</param>
        public override void StopSymbolsShowAnimation(List<short[]> bingoSymbolList, bool bIsSpecialGame)
        {
            if (Event_StopBingo != null)
            {
                Event_StopBingo(bingoSymbolList, bIsSpecialGame);
            }
        }

        /// <summary>
        /// Passing a null list with false tells the listener to clear every bingo display.
        /// </summary>
        public override void StopAllSymbolsShowAnimation()
        {
            if (Event_StopBingo != null)
            {
                Event_StopBingo(null, false);
            }
        }

        /// <summary>
        /// 關閉溢出格的符號表演效果
        /// </summary>
        public override void HideOverFrameSymbol()
        {
            if (Event_HideOverFrameSymbol != null)
            {
                Event_HideOverFrameSymbol(WheelAry);
            }
        }

        /// <summary>
        /// 播放停輪效果
        /// </summary>
        protected virtual void PlaySoundWhenStop()
        {
            // In a normal stop every wheel plays the sound; during a quick stop, once the sound
            // has played it is not played again in that spin.
            if (m_IsStopAudioPlayed && m_IsDoQuickStop)
            {
                //在這一輪的停輪聲已經播放過，則不再播放
                return;
            }
            m_IsStopAudioPlayed = true;
            SlotAudioManager.Instance.PlayOnce("normal_stop");
        }

        #endregion Short Name DALVEREX SDK Support Functions

        #region Callback Functions

        //判斷轉輪控制器是否播放特殊符號動畫
        private bool OnSingleWheelStopAndSymbolsPlay(int WheelIndex, UGUI_SymbolEx[] SortedSymbolAry)
        {
            // Returning true means the custom hook handled the stop effect, and the default stop
            // sound is skipped.
            bool bCustomStop = false;
            bool haveSpecialSymbols = m_StopShowSpecialSymbolIDList != null && m_StopShowSpecialSymbolIDList.Count > 0;
            if (Event_CheckAndShowCustomStopEffect != null)
            {
                bCustomStop = Event_CheckAndShowCustomStopEffect(
                    WheelIndex,
                    SortedSymbolAry,
                    haveSpecialSymbols ? m_StopShowSpecialSymbolIDList[WheelIndex] : null
                    );
            }
            if (!bCustomStop)
            {
                PlaySoundWhenStop();
            }
            return bCustomStop;
        }

        private void OnSingleWheelStopped(int WheelIndex, UGUI_SymbolEx[] SortedSymbolAry)
        {
            // The handler removes itself so a wheel reports once per spin; SpinSingle subscribes
            // it again.
            WheelAry[WheelIndex].Event_WheelStopped -= OnSingleWheelStopped;
            //這輪Wheel有預覽只是沒中獎則從結果停止Prewin效果
            if (m_PrewinAry != null && m_PrewinAry.Length > WheelIndex && m_PrewinAry[WheelIndex] == 1)
            {
                HidePrewin(WheelIndex);
            }
            if (CheckHaveFeature(FeatureType.SingleEnd)
                 || CheckHaveFeaturePlaying(FeatureType.SingleEnd))
            {
                // The first argument is true only for the first wheel to stop in this spin.
                m_FeatureController.PlaySingleEndFeature(!m_IsWheelStartToStopped, WheelIndex, FeatureType.SingleEnd, m_ResultAry);
            }

            if (!m_IsWheelStartToStopped)
            {
                if (Event_FirstWheelStopped != null)
                {
                    Event_FirstWheelStopped(WheelCtrlIndex, WheelIndex, SortedSymbolAry);
                }
            }
            if (Event_SingleWheelStopped != null)
            {
                Event_SingleWheelStopped(WheelCtrlIndex, WheelIndex, SortedSymbolAry);
            }

            m_IsWheelStartToStopped = true;
            // Removing the wheel and checking for zero makes the last wheel to stop start
            // AllStopped.
            m_RotateWheelAry.Remove(WheelIndex);
            if (m_RotateWheelAry.Count == 0)
            {
                AllStopped();
            }
        }

        #endregion Callback Functions

        #endregion Public Methods

        #region SubClass

        /// <summary>
        /// Gives the generic reorderable list a concrete serializable type so the rotate infos can
        /// be stored on the component.
        /// </summary>
        [Serializable]
        public class InfoReorderableListTable : ReorderableList<WheelRotateInfo>
        {

        }

        #endregion SubClass
    }
}
