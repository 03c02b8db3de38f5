/*
 * Runs the win presentation after a spin as a queued state machine. Init turns a spin result into
 * an AwardData, or leaves it null when there is nothing to show. DoStart loads every State value
 * into a queue and steps through them: a start event, winning-line frames per wheel block, the win
 * effect with the win-number count, a gate that waits for their callbacks, an optional alarm
 * sound, special-symbol animations and the finish events. Each step advances through NextState,
 * either at once, after an Invoke delay, or from coroutines and from handlers registered with the
 * frame controllers, the WinEffectManager or SlotGDK. The two completion flags and m_AwardData are
 * shared by all of these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using QUAVATO.SlotGameEx;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Award controller.
    /// 管理中獎表演流程.
    /// </summary>
    public class AwardControllerEx : MonoBehaviour
    {
        /// <summary>
        /// Award data for one wheel block. m_iWheelBlockIndex is used directly as an index into
        /// m_ShowFrameObj by every method here that draws, stops or hides frames, so it must be in
        /// range for that array. Init sets it from the spin result and assigns both list references
        /// from the result without copying them.
        /// </summary>
        public class BingoFrameData
        {
            /// <summary>
            /// 得獎線輪帶 Index
            /// </summary>
            public int m_iWheelBlockIndex = -1;

            /// <summary>
            /// 得獎線列表
            /// </summary>
            public List<BingoArgs> m_BingoList = new List<BingoArgs>();

            /// <summary>
            /// 特殊symbol得獎線列表(scatter、bonus)
            /// </summary>
            public List<short[]> m_SpSymbolBingoList = new List<short[]>();
        }

        /// <summary>
        /// Holds everything one spin's presentation needs. Init creates it here, and the whole
        /// object is passed to the frame controllers and to the win effect, so the derived
        /// properties below are read there as well.
        /// </summary>
        public class AwardData
        {
            /// <summary>
            /// 是否進免費遊戲.
            /// </summary>
            public bool m_bIsEnterSpecialGame;

            /// <summary>
            /// 現在是否處於特殊遊戲(免費遊戲、優選遊戲).
            /// </summary>
            public bool m_bIsSpecialGame;

            /// <summary>
            /// 本次和分.
            /// </summary>
            public double m_dThisWin;

            /// <summary>
            /// 遊戲開始到玩家退出遊戲為止的贏分和分(玩家贏分).
            /// </summary>
            public double m_dTotalWin;

            // 中獎類型.
            public WinType m_WinType;

            /// <summary>
            /// 賠率.
            /// </summary>
            public float m_fWinOdds;

            /// <summary>
            /// 是否需要中獎警示音效.
            /// </summary>
            public bool m_bNeedBingoAlarm;

            /// <summary>
            ///是否有特殊 Symbol 得獎
            /// </summary>
            public bool m_bHaveSpSymobolWin;

            /// <summary>
            /// 中獎資料列表.
            /// </summary>
            public List<BingoFrameData> m_BingoDataList;

            /// <summary>
            /// 展示完繪線後停留時間(單位秒).
            /// </summary>
            public float m_fBingoFrameStayTime = 2.0f;

            /// <summary>
            /// 中獎表演秀上限時間.
            /// </summary>
            public float m_fWinLabelAniTime
            {
                // NormalWin, LightWin and SmallWin get a fixed 1.5; every other type, named or
                // not, uses the odds rule.
                get
                {
                    switch (m_WinType)
                    {
                        case WinType.NormalWin:
                        case WinType.LightWin:
                        case WinType.SmallWin:
                            return 1.5f;
                        case WinType.BigWin:
                        case WinType.MegaWin:
                        case WinType.SuperWin:
                            // Odds above 80 jump to a flat 120; otherwise the result is half the
                            // odds, so odds 50 give 25 and odds 80 give 40.
                            return m_fWinOdds > 80.0f ? 120.0f : m_fWinOdds / 2.0f;
                        default:
                            return m_fWinOdds > 80.0f ? 120.0f : m_fWinOdds / 2.0f;
                    }
                }
            }

            /// <summary>
            /// 跳過按鈕顯示時間計算.
            /// </summary>
            public float m_fSkipBtnShowDelay
            {
                get
                {
                    // A quarter of the odds, capped at 10: odds 20 give 5, while odds 60 give 15,
                    // which is cut to 10.
                    return m_fWinOdds / 4.0f > 10.0f ? 10.0f : m_fWinOdds / 4.0f;
                }
            }
        }

        /// <summary>
        /// Raised by ShowBingoFrame once per wheel block with that block's line list, which may be
        /// null or empty.
        /// </summary>
        public static Action<List<SlotGameEx.BingoArgs>> s_StartShowBingoDataEvent = null;

        /// <summary>
        /// 畫完線開始後事件(外部用).
        /// </summary>
        public static Action s_StartShowBingoEvent = null;

        /// <summary>
        /// Finish event.
        /// </summary>
        public static Action s_FinishEvent = null;

        /// <summary>
        /// 中獎警示聲 Alarm 切換 Win Effect & 中獎金額比重要切換.
        /// 往後列順序執行.
        /// </summary>
        public enum State
        {
            /// <summary>
            /// 開始表演.
            /// </summary>
            Start = 0,

            /// <summary>
            /// 表演得獎線.
            /// </summary>
            ShowBingoFrame = 1,

            /// <summary>
            /// 表演 Win Effect & 中獎數字跳動(ship & win number).
            /// </summary>
            ShowWin = 2,

            /// <summary>
            /// 免費遊戲、優選遊戲、中獎警示聲前置表演(檢查前 2 者是否表演結束).
            /// </summary>
            CheckBingoFrameAndWinEnd = 3,

            /// <summary>
            /// 中獎警示聲(Golden Spike、Super Spike、Jackpot...).
            /// </summary>
            PlayBingoAlarmSound = 4,

            /// <summary>
            /// 特殊 Symbol 表演中獎.
            /// </summary>
            ShowSpecialSymbolWin = 5,

            /// <summary>
            /// 流程結束.
            /// </summary>
            End = 6
        }

        /// <summary>
        /// Pairs a wheel block with the frame controller that draws on it; m_ShowFrameObj entries
        /// are looked up by BingoFrameData.m_iWheelBlockIndex.
        /// </summary>
        [Serializable]
        public class ShowFrameObj
        {
            public WheelblockCtrlExBase m_WheelBlockControllerEx = null;
            public FrameControllerExBase m_FrameControllerEx = null;
        }

        /// <summary>
        /// When assigned, win effects, their reset and the special-game win sound loop go through
        /// this manager; when null, the matching SlotGDK events are used instead.
        /// </summary>
        public WinEffectManager m_WinEffectManager = null;

        [Header("Show Frame Objects")]
        public ShowFrameObj[] m_ShowFrameObj = null;

        /// <summary>
        /// Delay before winning lines appear for BigWin and MegaWin; the next field is the one for
        /// SuperWin. See GetShowWinDelay.
        /// </summary>
        [SerializeField]
        private float m_fBigWinShowDelay = 1.5f;

        [SerializeField]
        private float m_fSuperWinShowDelay = 2.5f;

        /// <summary>
        /// Wait between starting and stopping special-symbol animations. It is read once into a
        /// cached WaitForSeconds, so changes after the first use have no effect.
        /// </summary>
        [SerializeField]
        private float m_fShowSGSymbolDelay = 2.0f;

        // 一開始中獎到播表演的間隔秒數.
        [Header("Show & Delay Time")]
        private float m_fStartShowDelay;

        // 中獎資料.
        private AwardData m_AwardData;

        // 現在狀態.
        private State m_State;

        // 可播流程列隊.
        private Queue<State> m_StateQueue = new Queue<State>();

        // 1 秒時間 Delay.
        private WaitForSeconds m_WaitForOneSecond = new WaitForSeconds(1.0f);

        // 第一條線是否顯示完畢.
        private bool m_bIsShowFirstBingoFrameEnd = false;

        // 贏分表演是否完畢.
        private bool m_bIsShowBingoWinEnd = false;

        // 展示特殊 Symobl 中獎動畫 Delay.
        private WaitForSeconds m_WaitForShowSGSymbolTime = null;

        private void Start()
        {
            // A bet change hides the frames of a finished award display through HideAllAward.
            SlotGDK.Instance.Event_ClickChangeBet += ChangeBetClickHandler;

            // 使用客制 Win Effect Manager.
            if (m_WinEffectManager != null && SlotGDK.Instance.Event_SetUseCustomWinManager != null)
            {
                // Tells SlotGDK to use this component's own win effect manager, only when one is
                // assigned and SlotGDK provides that hook.
                SlotGDK.Instance.Event_SetUseCustomWinManager();
            }
        }

        private void OnDestroy()
        {
            // Clears the shared static callbacks, so anything that set them must register again
            // with a new instance.
            s_StartShowBingoEvent = null;
            s_StartShowBingoDataEvent = null;
            s_FinishEvent = null;
            s_BeforeDoBingoAlarm = null;
            // Removing a handler that was never added does nothing for C# delegates, so these run
            // however far the flow got.
            SlotGDK.Instance.Event_ClickChangeBet -= ChangeBetClickHandler;
            SlotGDK.Instance.Event_BingoFrameEnd -= EventFrameBingoEnd;
            SlotGDK.Instance.Event_WinEffectIsDespawn -= WinEffectPlayFinish;

            RemoveEventRegister();
            // Stopping coroutines and pending Invoke calls prevents a half-finished flow from
            // calling NextState on a destroyed object.
            StopAllCoroutines();
            CancelInvoke();
        }

        public void SetSpGameWinSoundLoopEnable(bool enable)
        {
            // Prefers the assigned manager, falls back to the SlotGDK event; with neither the call
            // does nothing.
            if (m_WinEffectManager != null)
            {
                m_WinEffectManager.SpGameWinSoundLoopEnable = enable;
            }
            else if (SlotGDK.Instance.Event_SetSGWinSoundEnable != null)
            {
                SlotGDK.Instance.Event_SetSGWinSoundEnable(enable);
            }
        }

        /// <summary>
        /// Hooks raised during the flow: before the alarm sound, when special-symbol animations
        /// start, and from HideAllAward. Each is null-checked before use.
        /// </summary>
        public static System.Action s_BeforeDoBingoAlarm = null;
        public static System.Action s_DoShowSGSymbolAnim = null;
        public static System.Action s_ForceHideAllAward = null;

        /// <summary>
        /// 外部呼叫 Init.
        /// </summary>
        /// <param name="args">Transaction value. </param>
        /// <param name="fBingoFrameStayTime">展示完繪線後停留時間(單位秒).</param>
        public void Init(SlotGameEx.SpinResultExArgs args, float fBingoFrameStayTime = 2.0f)
        {
            // The flags are cleared on every call, even with null args, so the check state waits
            // for fresh callbacks; null args keep the previous m_AwardData.
            m_bIsShowFirstBingoFrameEnd = false;
            m_bIsShowBingoWinEnd = false;
            if (args != null)
            {
                // The previous data is dropped first; it stays null when there is no win and no
                // special game is pending, and DoStart then only raises the finish event.
                m_AwardData = null;
                if (args.ThisWin > 0 || MainGameHostEx.MonoRef.IsReadyToEnterSG())
                {
                    m_AwardData = new AwardData();
                    // Created even when there are no wheel results, so later loops see an empty
                    // list rather than null.
                    m_AwardData.m_BingoDataList = new List<BingoFrameData>();

                    // 得獎資料.
                    if (args.WheelResultArgsList != null && args.WheelResultArgsList.Count > 0)
                    {
                        m_AwardData.m_BingoDataList = null;
                        m_AwardData.m_BingoDataList = new List<BingoFrameData>();

                        // One BingoFrameData per wheel result, kept in the same order.
                        for (int i = 0; i < args.WheelResultArgsList.Count; i++)
                        {
                            BingoFrameData _BingoData = new BingoFrameData();
                            _BingoData.m_iWheelBlockIndex = args.WheelResultArgsList[i].WheelCtrlIndex;
                            _BingoData.m_BingoList = args.WheelResultArgsList[i].BingoArgsList;
                            _BingoData.m_SpSymbolBingoList = args.WheelResultArgsList[i].ScatterAry;
                            m_AwardData.m_BingoDataList.Add(_BingoData);
                        }
                    }

                    // This property walks m_AwardData.m_BingoDataList, so it has to run after the
                    // list above is filled.
                    m_AwardData.m_bHaveSpSymobolWin = SpSymbolAnimWheelBlockAmt > 0;
                    m_AwardData.m_dThisWin = args.ThisWin;
                    m_AwardData.m_dTotalWin = args.TotalWin;
                    m_AwardData.m_WinType = args.ThisWinType;
                    // Win relative to total bet: a win of 500 on a total bet of 10 gives odds 50,
                    // which feeds m_fWinLabelAniTime and m_fSkipBtnShowDelay.
                    m_AwardData.m_fWinOdds = (float)(args.ThisWin / SlotGameEx.SlotGameDataEx.s_dTotalBetValue);
                    m_AwardData.m_bIsEnterSpecialGame = MainGameHostEx.MonoRef.IsReadyToEnterSG();
                    // Any play mode other than Normal counts as a special game.
                    m_AwardData.m_bIsSpecialGame = MainGameHostEx.MonoRef.GetNowPlayMode() != GamePlayMode.Normal;
                    m_AwardData.m_bNeedBingoAlarm = MainGameHostEx.MonoRef.IsNeedBingoAlarm();
                    m_AwardData.m_fBingoFrameStayTime = fBingoFrameStayTime;
                }
            }
        }

        /// <summary>
        /// 外部呼叫 Init.
        /// </summary>
        /// <param name="ThisWin">Transaction value. </param>
        /// <param name="TotalWin">Win value. </param>
        /// <param name="ThisWinType">Award type. </param>
        /// <param name="WheelBlockResultArgsList">輪帶中獎的資訊列表</param>
        /// <param name="StatusArgs">遊戲狀態參數</param>
        /// <param name="fBingoFrameStayTime">展示完繪線後停留時間(單位秒).</param>
        public void Init(
            double ThisWin,
            double TotalWin,
            WinType ThisWinType,
            List<WheelBlockResultArgs> WheelBlockResultArgsList = null,
            GameStatusArgs StatusArgs = null,
            float fBingoFrameStayTime = 2.0f)
        {
            // Packs the loose values into a SpinResultExArgs so both overloads share one building
            // path.
            SpinResultExArgs _Param = new SpinResultExArgs();
            _Param.ThisWin = ThisWin;
            _Param.ThisWinType = ThisWinType;
            _Param.TotalWin = TotalWin;

            // A null list becomes one default WheelBlockResultArgs, so the award data still gets a
            // BingoFrameData entry.
            if (WheelBlockResultArgsList == null)
            {
                WheelBlockResultArgsList = new List<WheelBlockResultArgs>();
                WheelBlockResultArgsList.Add(new WheelBlockResultArgs());
            }

            _Param.WheelResultArgsList = WheelBlockResultArgsList;

            if (StatusArgs == null)
            {
                StatusArgs = new GameStatusArgs();
            }

            _Param.GameStatusData = StatusArgs;

            Init(_Param, fBingoFrameStayTime);
        }

        /// <summary>
        /// 轉輪停止呼叫開始表演.
        /// </summary>
        public void DoStart()
        {
            // With no award data the states are skipped, but the finish event is still raised,
            // after the start delay when it exceeds 0.001 seconds.
            if (m_AwardData == null)
            {
                if (m_fStartShowDelay > 0.001f)
                {
                    // Invoke finds the method by its name string, so renaming CallFinishEvent
                    // breaks this call without a compile error.
                    Invoke("CallFinishEvent", m_fStartShowDelay);
                }
                else
                {
                    CallFinishEvent();
                }

                return;
            }

            // Clearing drops states left from an earlier flow. Enum.GetValues returns values in
            // ascending order, so the queue holds Start through End; a new State value becomes a
            // step at its numeric position.
            m_StateQueue.Clear();
            Array _Array = Enum.GetValues(typeof(State));

            for (int i = 0; i < _Array.Length; i++)
            {
                m_StateQueue.Enqueue((State)_Array.GetValue(i));
            }

            // Dequeues and runs Start.
            NextState();
        }

        /// <summary>
        /// 重置.
        /// </summary>
        public void Reset()
        {
            HideBingoFrame();
            ResetWinEffect();
            // Unlike StopBingoEffect, this also drops the data, so HideAllAward and
            // OnEnterSpGameBtnClick then skip their frame work.
            m_AwardData = null;
        }

        /// <summary>
        /// 停止 Bingo 表演動畫.
        /// </summary>
        public void StopBingoEffect()
        {
            HideBingoFrame();
            ResetWinEffect();
        }

        /// <summary>
        /// 重置贏分動畫.
        /// </summary>
        public void ResetWinEffect()
        {
            if (m_WinEffectManager != null)
            {
                m_WinEffectManager.ResetWinEffect();
            }
            else if (SlotGDK.Instance.Event_ResetWinEffect != null)
            {
                SlotGDK.Instance.Event_ResetWinEffect();
            }
        }

        /// <summary>
        /// 更新流程.
        /// </summary>
        private void UpdateState()
        {
            // Runs the work for the state just entered. Each branch either calls NextState at once
            // or leaves that to a delay, coroutine or callback, and most branches pass straight
            // through when ThisWin is 0, as with a pending special game and no win.
            switch (m_State)
            {
                case State.Start:
                    if (SlotGDK.Instance.Event_ShowAwardStart != null)
                    {
                        // The win type is passed as its integer value.
                        SlotGDK.Instance.Event_ShowAwardStart((int)m_AwardData.m_WinType);
                    }

                    // The delay comes from ChangeStartDelayTime; 0 advances at once.
                    DelayToNextState(m_fStartShowDelay);
                    break;
                case State.ShowBingoFrame:
                    if (m_AwardData.m_dThisWin > 0)
                    {
                        if (s_StartShowBingoEvent != null)
                        {
                            s_StartShowBingoEvent.Invoke();
                        }

                        // The coroutine's frame-end callback advances to ShowWin, after a delay
                        // chosen by win type.
                        StartCoroutine(ShowBingoFrame(GetShowWinDelay(m_AwardData.m_WinType)));
                    }
                    else
                    {
                        NextState();
                    }

                    break;
                case State.ShowWin:
                    if (m_AwardData.m_dThisWin > 0)
                    {
                        // The win effect and number count start together and the flow moves on at
                        // once to CheckBingoFrameAndWinEnd, which waits for their callbacks.
                        StartCoroutine(ShowWinEffect(0));
                        ShowWinNumAni();
                        NextState();
                    }
                    else
                    {
                        NextState();
                    }

                    break;
                case State.CheckBingoFrameAndWinEnd:
                    if (m_AwardData.m_dThisWin > 0)
                    {
                        // With an alarm, special-symbol wins or a special game, both the
                        // win-effect end and the first shown line are needed; otherwise only the
                        // win-effect end. While the condition fails nothing is dequeued, and
                        // WinEffectPlayFinish or FirstBingoFrameShowEnd re-enter this state
                        // through ChangeState.
                        if (m_AwardData.m_bNeedBingoAlarm || m_AwardData.m_bHaveSpSymobolWin || m_AwardData.m_bIsSpecialGame)
                        {
                            if (m_bIsShowBingoWinEnd && m_bIsShowFirstBingoFrameEnd)
                            {
                                NextState();
                            }
                        }
                        else if (m_bIsShowBingoWinEnd)
                        {
                            NextState();
                        }
                    }
                    else
                    {
                        NextState();
                    }

                    break;
                case State.PlayBingoAlarmSound:
                    if (m_AwardData.m_bNeedBingoAlarm)
                    {
                        // Frames are hidden before the alarm; BingoAlarmProcess advances when the
                        // clip ends.
                        HideBingoFrame();
                        StartCoroutine(BingoAlarmProcess());
                    }
                    else
                    {
                        NextState();
                    }

                    break;
                case State.ShowSpecialSymbolWin:
                    if (m_AwardData.m_bHaveSpSymobolWin)
                    {
                        // SpSymbolWinProcess advances after its wait.
                        StartCoroutine(SpSymbolWinProcess());
                    }
                    else
                    {
                        NextState();
                    }

                    break;
                case State.End:
                    // The line and win-effect handlers are removed first, so a late callback of
                    // theirs cannot re-enter the check state after the flow has ended.
                    RemoveEventRegister();
                    if (SlotGDK.Instance.Event_ShowAwardFinished != null)
                    {
                        // The argument tells listeners whether this spin had a win.
                        SlotGDK.Instance.Event_ShowAwardFinished(m_AwardData.m_dThisWin > 0);
                    }

                    // 中獎流程結束.
                    CallFinishEvent();
                    break;
            }
        }

        /// <summary>
        /// Call finish event.
        /// </summary>
        private void CallFinishEvent()
        {
            // Shared by DoStart's no-data path and the End state.
            if (s_FinishEvent != null)
            {
                s_FinishEvent();
            }
        }

        /// <summary>
        /// Gets the show win delay.
        /// </summary>
        /// <returns>The show win delay.</returns>
        /// <param name="winType">Win type.</param>
        private float GetShowWinDelay(WinType winType)
        {
            // Only BigWin, MegaWin and SuperWin get a delay: MegaWin shares the BigWin value (1.5
            // by default), SuperWin uses its own (2.5 by default), all others 0.
            float _fDelay = 0.0f;

            switch (winType)
            {
                case WinType.BigWin:
                case WinType.MegaWin:
                    _fDelay = m_fBigWinShowDelay;
                    break;
                case WinType.SuperWin:
                    _fDelay = m_fSuperWinShowDelay;
                    break;
            }

            return _fDelay;
        }

        private IEnumerator BingoAlarmProcess()
        {
            if (s_BeforeDoBingoAlarm != null)
            {
                s_BeforeDoBingoAlarm();
            }

            // 稍微延遲讓玩家有時間可以了解警報因何而來.
            yield return m_WaitForOneSecond;

            // The win effect is cleared after the one-second pause, just before the alarm plays.
            ResetWinEffect();

            AudioSource _as = SlotAudioManager.Instance.PlayOnce("bingo_alarm", null, false);
            // The flow waits the full clip length, so a longer alarm clip delays every later step.
            yield return new WaitForSeconds(_as.clip.length);

            NextState();
        }

        private IEnumerator SpSymbolWinProcess()
        {
            if (s_DoShowSGSymbolAnim != null)
            {
                s_DoShowSGSymbolAnim();
            }

            // Starts the animation on each wheel block with special-symbol hits, using that
            // block's frame controller and wheel block.
            for (int i = 0; i < m_AwardData.m_BingoDataList.Count; i++)
            {
                BingoFrameData _BingoData = m_AwardData.m_BingoDataList[i];

                if (_BingoData.m_SpSymbolBingoList != null && _BingoData.m_SpSymbolBingoList.Count > 0)
                {
                    m_ShowFrameObj[_BingoData.m_iWheelBlockIndex].m_FrameControllerEx.ShowSymbolAnim(_BingoData.m_SpSymbolBingoList,
                        m_ShowFrameObj[_BingoData.m_iWheelBlockIndex].m_WheelBlockControllerEx, true);
                }
            }

            if (m_WaitForShowSGSymbolTime == null)
            {
                m_WaitForShowSGSymbolTime = new WaitForSeconds(m_fShowSGSymbolDelay);
            }

            yield return m_WaitForShowSGSymbolTime;

            // When an alarm was played the animations are not stopped here; otherwise they end
            // before the flow moves on.
            if (!m_AwardData.m_bNeedBingoAlarm)
            {
                for (int i = 0; i < m_AwardData.m_BingoDataList.Count; i++)
                {
                    BingoFrameData _BingoData = m_AwardData.m_BingoDataList[i];

                    if (_BingoData.m_SpSymbolBingoList != null && _BingoData.m_SpSymbolBingoList.Count > 0)
                    {
                        m_ShowFrameObj[_BingoData.m_iWheelBlockIndex].m_FrameControllerEx.StopSymbolAnim(_BingoData.m_SpSymbolBingoList, true);
                    }
                }
            }

            NextState();
        }

        public void OnEnterSpGameBtnClick()
        {
            // Does nothing without award data or without special-symbol hits.
            if (m_AwardData != null && m_AwardData.m_bHaveSpSymobolWin)
            {
                for (int i = 0; i < m_AwardData.m_BingoDataList.Count; i++)
                {
                    BingoFrameData _BingoData = m_AwardData.m_BingoDataList[i];

                    if (_BingoData.m_SpSymbolBingoList != null && _BingoData.m_SpSymbolBingoList.Count > 0)
                    {
                        m_ShowFrameObj[_BingoData.m_iWheelBlockIndex].m_FrameControllerEx.StopSGSymbolAnim();
                    }
                }
            }
        }

        public void HideAllAward()
        {
            if (s_ForceHideAllAward != null)
            {
                s_ForceHideAllAward();
            }

            // Frames are hidden only once the flow has reached End with a win; earlier, only the
            // force-hide hook is raised.
            if (m_AwardData != null && m_State == State.End && m_AwardData.m_dThisWin > 0)
            {
                HideBingoFrame();
            }
        }

        private int SpSymbolAnimWheelBlockAmt
        {
            get
            {
                // Counts wheel blocks with a non-empty special-symbol list; m_AwardData and its
                // list must already exist.
                int _iWheelBlockCnt = 0;

                for (int i = 0; i < m_AwardData.m_BingoDataList.Count; i++)
                {
                    BingoFrameData _BingoData = m_AwardData.m_BingoDataList[i];

                    if (_BingoData.m_SpSymbolBingoList != null && _BingoData.m_SpSymbolBingoList.Count > 0)
                    {
                        _iWheelBlockCnt++;
                    }
                }

                return _iWheelBlockCnt;
            }
        }

        private void HideBingoFrame()
        {
            if (m_AwardData != null && m_AwardData.m_BingoDataList != null)
            {
                for (int i = 0; i < m_AwardData.m_BingoDataList.Count; i++)
                {
                    BingoFrameData _BingoData = m_AwardData.m_BingoDataList[i];

                    // Null entries, and null slots or controllers in m_ShowFrameObj, are passed
                    // over.
                    if (_BingoData != null
                        && m_ShowFrameObj[_BingoData.m_iWheelBlockIndex] != null
                        && m_ShowFrameObj[_BingoData.m_iWheelBlockIndex].m_FrameControllerEx != null)
                    {
                        m_ShowFrameObj[_BingoData.m_iWheelBlockIndex].m_FrameControllerEx.AllStop();
                    }
                }
            }
        }

        /// <summary>
        /// 每次使用者按下投注額加減按鈕，重置狀態.
        /// </summary>
        private void ChangeBetClickHandler()
        {
            HideAllAward();
        }

        private void WinEffectPlayFinish()
        {
            // Unsubscribes from both possible sources, since ShowWinEffect registers with only
            // one, then marks the effect done and re-runs the check state.
            WinEffectManager.s_FinishEvent -= WinEffectPlayFinish;
            SlotGDK.Instance.Event_WinEffectIsDespawn -= WinEffectPlayFinish;
            m_bIsShowBingoWinEnd = true;
            ChangeState(State.CheckBingoFrameAndWinEnd);
        }

        private void FirstBingoFrameShowEnd()
        {
            // The first wheel block to finish a line detaches this handler from every block with
            // lines, so the flag is set once and later blocks do not call it again.
            for (int i = 0; i < m_AwardData.m_BingoDataList.Count; i++)
            {
                BingoFrameData _BingoData = m_AwardData.m_BingoDataList[i];

                if (_BingoData.m_BingoList != null && _BingoData.m_BingoList.Count > 0)
                {
                    m_ShowFrameObj[_BingoData.m_iWheelBlockIndex].m_FrameControllerEx.m_OneBingoLineShowFinish -= FirstBingoFrameShowEnd;
                }
            }

            m_bIsShowFirstBingoFrameEnd = true;
            ChangeState(AwardControllerEx.State.CheckBingoFrameAndWinEnd);
        }

        /// <summary>
        /// 表演得獎線.
        /// </summary>
        /// <returns>The bingo frame.</returns>
        /// <param name="fDelay"> Delay 顯示時間.</param>
        private IEnumerator ShowBingoFrame(float fDelay)
        {
            // With no wheel blocks to draw, the state advances immediately.
            if (m_AwardData == null || m_AwardData.m_BingoDataList == null || m_AwardData.m_BingoDataList.Count <= 0)
            {
                NextState();
                yield break;
            }

            // Subscribed before the delay; SlotGDK's frame-end event then moves the flow from
            // ShowBingoFrame to ShowWin.
            SlotGDK.Instance.Event_BingoFrameEnd += EventFrameBingoEnd;
            yield return new WaitForSeconds(fDelay);
            int _iWheelBlockHasBingoCnt = 0;

            for (int i = 0; i < m_AwardData.m_BingoDataList.Count; i++)
            {
                BingoFrameData _BingoData = m_AwardData.m_BingoDataList[i];

                if (_BingoData.m_BingoList != null && _BingoData.m_BingoList.Count > 0)
                {
                    // Each block with lines gets the first-line handler and starts its frame
                    // display with the award data.
                    m_ShowFrameObj[_BingoData.m_iWheelBlockIndex].m_FrameControllerEx.m_OneBingoLineShowFinish += FirstBingoFrameShowEnd;
                    m_ShowFrameObj[_BingoData.m_iWheelBlockIndex].m_FrameControllerEx.InitAndStart(
                        _BingoData.m_BingoList,
                        m_ShowFrameObj[_BingoData.m_iWheelBlockIndex].m_WheelBlockControllerEx,
                        m_AwardData);

                    _iWheelBlockHasBingoCnt++;
                }

                // Raised for every block, including those without lines.
                if (s_StartShowBingoDataEvent != null)
                {
                    s_StartShowBingoDataEvent(_BingoData.m_BingoList);
                }
            }

            if (_iWheelBlockHasBingoCnt <= 0)
            {
                // No block had lines: the frame-end handler runs at once, and the first-line flag
                // is set here because no controller will report it.
                EventFrameBingoEnd();
                m_bIsShowFirstBingoFrameEnd = true;
                ChangeState(AwardControllerEx.State.CheckBingoFrameAndWinEnd);
            }
        }

        private void EventFrameBingoEnd()
        {
            // Unsubscribes so the handler fires once per flow.
            SlotGDK.Instance.Event_BingoFrameEnd -= EventFrameBingoEnd;
            NextState();
        }

        /// <summary>
        /// 顯示贏分表演.
        /// </summary>
        /// <returns>The win effect.</returns>
        /// <param name="fDelay"> Delay 顯示時間.</param>
        private IEnumerator ShowWinEffect(float fDelay)
        {
            // Subscribes to the finish source of the path it uses before the delay. With neither a
            // manager nor the SlotGDK event, nothing plays and m_bIsShowBingoWinEnd is not set
            // here.
            if (m_WinEffectManager != null)
            {
                WinEffectManager.s_FinishEvent += WinEffectPlayFinish;
                yield return new WaitForSeconds(fDelay);
                m_WinEffectManager.PlayEffect(m_AwardData);
            }
            else if (SlotGDK.Instance.Event_PlayWinEffect != null)
            {
                SlotGDK.Instance.Event_WinEffectIsDespawn += WinEffectPlayFinish;
                yield return new WaitForSeconds(fDelay);
                SlotGDK.Instance.Event_PlayWinEffect(m_AwardData);
            }
        }

        /// <summary>
        /// 延遲到下個狀態.
        /// </summary>
        /// <param name="fDelay">Delay</param>
        private void DelayToNextState(float fDelay = 0)
        {
            if (fDelay > 0.001f)
            {
                // Invoke looks NextState up by name, so renaming it breaks this call without a
                // compile error; delays up to 0.001 seconds advance at once.
                Invoke("NextState", fDelay);
            }
            else
            {
                NextState();
            }
        }

        /// <summary>
        /// 切換至下個流程狀態.
        /// </summary>
        private void NextState()
        {
            // Does nothing once the queue is empty, so calls after End are ignored.
            if (m_StateQueue.Count > 0)
            {
                ChangeState(m_StateQueue.Dequeue());
            }
        }

        private void ChangeState(State state)
        {
            // Handlers call this directly to re-enter CheckBingoFrameAndWinEnd without dequeuing.
            m_State = state;
            UpdateState();
        }

        private void RemoveEventRegister()
        {
            // Detaches the first-line handler from every wheel block in the list, whether or not
            // it had lines.
            if (m_AwardData != null && m_AwardData.m_BingoDataList != null && m_AwardData.m_BingoDataList.Count > 0)
            {
                for (int i = 0; i < m_AwardData.m_BingoDataList.Count; i++)
                {
                    BingoFrameData _BingoData = m_AwardData.m_BingoDataList[i];
                    m_ShowFrameObj[_BingoData.m_iWheelBlockIndex].m_FrameControllerEx.m_OneBingoLineShowFinish -= FirstBingoFrameShowEnd;
                }
            }

            if (m_WinEffectManager != null)
            {
                WinEffectManager.s_FinishEvent -= WinEffectPlayFinish;
            }

            SlotGDK.Instance.Event_WinEffectIsDespawn -= WinEffectPlayFinish;
        }

        private void ShowWinNumAni()
        {
            // Needs both this win and the total win above 0; the count runs to the total win over
            // m_fWinLabelAniTime.
            if (m_AwardData != null && m_AwardData.m_dThisWin > 0 && m_AwardData.m_dTotalWin > 0)
            {
                if (SlotGDK.Instance.Event_ShowWinAnimCount != null)
                {
                    SlotGDK.Instance.Event_ShowWinAnimCount(m_AwardData.m_dTotalWin, m_AwardData.m_fWinLabelAniTime);
                }
            }
        }

        public void ChangeStartDelayTime(float fDelay = 0)
        {
            // Read by the Start state and by DoStart's no-data path; values up to 0.001 mean no
            // delay.
            m_fStartShowDelay = fDelay;
        }
    }
}
