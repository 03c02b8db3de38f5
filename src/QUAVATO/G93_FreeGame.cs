/*
 * Runs the free game as a chain of server replies, board shows and delayed tween callbacks.
 * EnterSpecialGameOpening sends the first command; an INIT reply shows the opening board, and
 * hiding that board locks wheels 0, 4 and 8 before the opening ends. Each DoProcess spins the
 * unlocked wheels, or the respin controller, and sends a command; a PROCESS or END reply feeds the
 * award controller and wheel manager. After the wheels stop, DoAfterShowAward and CheckRespin
 * choose the respin board, the jackpot, the next spin or the final win board. Every tween carries
 * c_TweenKey so OnDestroy can kill them together.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G93_FreeGame : SpecialGameBase
    {
        [Header("Controller")]
        [SerializeField]
        private WheelsBlockManagerEx m_WheelManager = null;

        [SerializeField]
        private AwardControllerEx m_AwardCtrl = null;

        [Header("Objects")]
        [SerializeField]
        private G93_FreegameBoard m_OpeningBoard = null;

        [SerializeField]
        private G93_FreegameBoard m_WinBoard = null;

        [SerializeField]
        private CanvasGroup m_MGCanvasGroup = null;

        [SerializeField]
        private CanvasGroup m_FGCanvasGroup = null;

        [SerializeField]
        private GameObject[] m_FGLockFrameAry = null;

        /// <summary>
        /// Wheel indexes held in place during the free game, with one lock frame per entry in
        /// m_FGLockFrameAry. The walks over wheels 0 to 8 match them with a cursor that only moves
        /// forward, so the entries must stay ascending.
        /// </summary>
        private readonly short[] m_FGLockWheelAry = new short[] { 0, 4, 8 };
        /// <summary>
        /// -1 means no jackpot in the latest reply; any other value is a jackpot index read from
        /// key "100".
        /// </summary>
        private int m_JackpotIndex = -1;

        private SpecialGameState m_SGStatus = SpecialGameState.INIT;
        private int m_CurrentSpinTimes = 0;
        private int m_TotalSpinTimes = 0;
        private double m_TotalWinValue = 0;
        private WinType m_WinType = WinType.None;
        private List<WheelBlockResultArgs> m_WheelBlockResultArgsList = null;

        private int m_RespinStatus = 0;     //0:沒有Respin   1:第1次出respin   2:正在respin。
        /// <summary>
        /// Set when a reply without respin data follows one with it, so the next wheel stop clears
        /// the respin and brings the lock frames back.
        /// </summary>
        private bool m_IsRespinEndStatus = false;

        private double m_JackpotAward = 0.0;
        private short[] m_JackpotDarumaAry = null;

        private const string c_TweenKey = "G93_FGTweenKey";

        private AudioSource m_Music = null;
        private bool m_IsMusicLower = false;

        private void Awake()
        {
            HideAllLockFrames();
        }

        private void OnDestroy()
        {
            DOTween.Kill(c_TweenKey, false);
        }

        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            IsExecuting = true;
            ResetData();
            SendFeverCommand(null);
        }

        public override void Recovery(JSON JsonData)
        {
            IsExecuting = true;
            ResetData();
            // Recovery shows the free-game background at once, with no fade, before the saved
            // state is applied.
            SetFGBackgroundShowing();
            ReceiveRecoveryData(JsonData);
        }

        public override void DoProcess()
        {
            WheelSpin();
        }

        public override void DoAfterShowAward()
        {
            // Half a second after the award show, CheckRespin decides what comes next.
            DOVirtual.DelayedCall(0.5f, CheckRespin, false).SetId(c_TweenKey);
        }

        private void CheckNextSpin()
        {
            if (m_SGStatus == SpecialGameState.END)
            {
                // The main-game stop order 0 to 8 is restored before the win board, because the
                // free game set locked wheels to -1.
                ResortMGStopIndex();
                DOVirtual.DelayedCall(SlotGameDataEx.s_fWinBoardShowDelayTime, ShowWinBoard, false).SetId(c_TweenKey);
            }
            else
            {
                TweenBGMHigher();
                FinishedDoAfterProcess();
            }
        }

        private void ResetData()
        {
            HideAllLockFrames();
            m_RespinStatus = 0;
        }

        public override void GetRequest(JSON JsonData)
        {
            // Values other than INIT, PROCESS and END fall through the switch and start nothing.
            m_SGStatus = (SpecialGameState)JsonData.ToInt("sg_state");
            switch (m_SGStatus)
            {
                case SpecialGameState.INIT:
                    ReceiveInitData(JsonData);
                    break;
                case SpecialGameState.PROCESS:
                case SpecialGameState.END:
                    ReceiveProcessData(JsonData);
                    break;
            }
        }

        private void ReceiveInitData(JSON JsonData)
        {
            JSON SgData = JsonData.ToJSON("sg_map");

            //0:主場次, 1:總場次
            ParseSpinTimes(SgData);
            // No spins are used at INIT: all are left, so the bar shows spin 1; for 10 spins
            // that is 10 − 10 + 1 = 1.
            m_CurrentSpinTimes = m_TotalSpinTimes;
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);

            ShowOpening();
        }

        private void ReceiveRecoveryData(JSON JsonData)
        {
            JSON SgData = JsonData.ToJSON("sg_map");

            //0:主場次, 1:總場次
            ParseSpinTimes(SgData);

            // Key "50" carries respin results; recovering into a respin sets the state straight to
            // 2 and shows the locked symbols through the respin controller.
            if(SgData.fields.ContainsKey("50"))
            {
                short[] RespinResultAry = SgData.ToArray<short>("50");
                G93_GameManager.Instance.RespinCtrl.SetData(RespinResultAry);
                m_IsRespinEndStatus = false;
                m_RespinStatus = 2;
                // With 0 spins left during a respin the count is raised to 1; with the extra one
                // added for the bar below, 10 spins show 10 − 2 + 1 = 9.
                if (m_CurrentSpinTimes == 0)
                {
                    m_CurrentSpinTimes = 1;
                }

                G93_GameManager.Instance.RespinCtrl.ShowLocked();
            }
            else
            {
                // Without a respin, the lock frames go over row 1 of each locked wheel, and the
                // stop order is rebuilt for the locked layout.
                for (int i = 0; i < m_FGLockFrameAry.Length; ++i)
                {
                    UGUI_SymbolEx TargetSymbol = G93_GameManager.Instance.WheelCtrl.GetSymbolByIndex(m_FGLockWheelAry[i], 1);
                    m_FGLockFrameAry[i].transform.position = TargetSymbol.transform.position;
                    m_FGLockFrameAry[i].gameObject.SetActive(true);
                }
                ResortFGStopIndex();
            }

            // One is added to the parsed count, so the bar reads one spin lower than WheelSpin
            // would show; 8 left of 10 gives 10 − 9 + 1 = 2.
            SetFreeGameBar(m_CurrentSpinTimes + 1, m_TotalSpinTimes);

            FinishRecovery();
        }

        private void ReceiveProcessData(JSON JsonData)
        {
            JSON SgData = JsonData.ToJSON("sg_map");

            //0:主場次, 1:總場次
            ParseSpinTimes(SgData);

            if(SgData.fields.ContainsKey("50"))
            {
                short[] RespinResultAry = SgData.ToArray<short>("50");
                G93_GameManager.Instance.RespinCtrl.SetData(RespinResultAry);
                m_IsRespinEndStatus = false;
                // Each reply carrying key "50" raises the state by one, so 1 marks the first
                // respin reply and higher values mark later ones.
                ++m_RespinStatus;
                // With 0 left during a respin the count is raised to 1, so the next WheelSpin bar
                // shows 10 − 1 + 1 = 10 for 10 spins instead of 11.
                if (m_CurrentSpinTimes == 0)
                {
                    m_CurrentSpinTimes = 1;
                }
            }
            else
            {
                // A reply without respin data ends any running respin: the end flag is raised only
                // when a respin was active, and the state always returns to 0.
                if(m_RespinStatus > 0)
                {
                    m_IsRespinEndStatus = true;
                }
                m_RespinStatus = 0;
            }

            if(SgData.fields.ContainsKey("100"))
            {
                m_JackpotIndex = SgData.ToInt("100");
                // The jackpot counter starts as soon as the reply arrives, while the full jackpot
                // show waits for CheckRespin.
                if(m_JackpotIndex > -1)
                {
                    m_JackpotAward = SgData.ToDouble("101");
                    m_JackpotDarumaAry = SgData.ToArray<short>("102");
                    G93_GameManager.Instance.InGameJPCtrl.ShowGetJackpotWithCounter(m_JackpotIndex, m_JackpotAward);
                }
            }
            else
            {
                m_JackpotIndex = -1;
            }

            //--- 本次主場次 Payout
            JSON WheelResultArgsListJsonData = SgData.ToJSON("2");
            WheelBlockResultArgs WheelResultArgs = MainGameHostEx.MonoRef.ParseWheelResultData(WheelResultArgsListJsonData);

            //--- 本次FreeGame贏分
            ///免費遊戲"總贏分"
            m_TotalWinValue = JsonData.ToDouble("total_win_amount");
            ///免費遊戲"本次贏分"
            double ThisWinValue = JsonData.ToDouble("this_win_amount");
            ///是否從"本次Free Game"贏分中, 扣除產生的Jackpot獎金
            double ThisWinJPTransferValue = m_TotalWinValue;
            if (m_WheelBlockResultArgsList == null)
            {
                m_WheelBlockResultArgsList = new List<WheelBlockResultArgs>();
            }
            // The list is reused between replies and holds only this reply's wheel result.
            m_WheelBlockResultArgsList.Clear();
            m_WheelBlockResultArgsList.Add(WheelResultArgs);

            if(m_JackpotIndex > -1)
            {
                // Both win values drop by the jackpot award, and the win type then comes from sg
                // key "8"; with a total of 5000 and a jackpot of 3000, the transfer value becomes
                // 2000.
                ThisWinJPTransferValue -= m_JackpotAward;
                ThisWinValue -= m_JackpotAward;
                m_WinType = (WinType)SgData.ToInt("8");
            }
            else
            {
                m_WinType = (WinType)JsonData.ToInt("win_type");
            }
            m_AwardCtrl.Init(ThisWinValue , ThisWinJPTransferValue , m_WinType , m_WheelBlockResultArgsList);

            //--- 主場次Payout統一處理演出
            m_WheelManager.SpinRequest(m_WheelBlockResultArgsList);
        }

        private void ParseSpinTimes(JSON SgJsonData)
        {
            m_CurrentSpinTimes = SgJsonData.ToInt("0");
            m_TotalSpinTimes = SgJsonData.ToInt("1");
        }

        protected override void SetFreeGameBar(int CurrentTimes, int TotalTimes)
        {
            // Turns the spins left into the spin number shown; 8 of 10 left gives 10 − 8 + 1 = 3.
            int LeftTimes = TotalTimes - CurrentTimes + 1;
            base.SetFreeGameBar(LeftTimes, TotalTimes);
        }

        private void ShowFGBackground()
        {
            // The main-game layer stays visible under the fading free-game layer and is hidden
            // only when the 0.6 s fade completes.
            m_FGCanvasGroup.DOFade(1f, 0.6f).SetId(c_TweenKey).OnComplete(SetMGBackgroundHide);
        }

        private void SetMGBackgroundHide()
        {
            m_MGCanvasGroup.alpha = 0f;
        }

        private void ShowMGBackground()
        {
            // The main-game layer returns at once under the free-game layer, which then fades out
            // over 0.5 s.
            m_MGCanvasGroup.alpha = 1f;
            m_FGCanvasGroup.DOFade(0f, 0.5f).SetId(c_TweenKey);
        }

        private void SetFGBackgroundHide()
        {
            m_FGCanvasGroup.alpha = 0f;
        }

        private void SetFGBackgroundShowing()
        {
            m_FGCanvasGroup.alpha = 1f;
            m_MGCanvasGroup.alpha = 0f;
        }

        private void ShowOpening()
        {
            MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);

            m_OpeningBoard.ShowBoard($"{m_TotalSpinTimes}", OnOpeningBoardHideComplete);
            // Main-game symbol prefabs are cleared one second after the opening board appears.
            DOVirtual.DelayedCall(1f, HideMGSymbol, false).SetId(c_TweenKey);
        }

        private void HideMGSymbol()
        {
            G93_GameManager.Instance.SymbolShowCtrl.ClearAllPrefab();
        }

        private void ShowLockYellowDaruma()
        {
            ShowFGBackground();
            // Cursor into m_FGLockWheelAry; it turns -1 once every lock is matched, which keeps
            // the comparison from reading past the array.
            int LockCheckIndex = 0;
            //依據配置, 將輪帶中的黃達磨製定停止
            for (int i = 0; i < 9; ++i)
            {
                UGUI_SymbolEx TargetSymbol = G93_GameManager.Instance.WheelCtrl.GetSymbolByIndex(i, 1);
                // Locked wheels get symbol info 2 in row 1 and stop order -1; every other wheel
                // gets a random symbol ID from 10 to 16, as Range excludes 17.
                if(LockCheckIndex > -1 && m_FGLockWheelAry[LockCheckIndex] == i)
                {
                    m_FGLockFrameAry[LockCheckIndex].transform.position = TargetSymbol.transform.position;
                    m_FGLockFrameAry[LockCheckIndex].gameObject.SetActive(true);

                    TargetSymbol.ChangeSymbol(G93_GameManager.Instance.WheelCtrl.GetSymbolInfo(2));
                    G93_GameManager.Instance.WheelCtrl.StopWheelSequenceAry[i] = -1;

                    ++LockCheckIndex;
                    if (LockCheckIndex >= m_FGLockWheelAry.Length)
                    {
                        LockCheckIndex = -1;
                    }
                }
                else
                {
                    //將輪帶換掉使, 避免輪帶中有黃達磨
                    TargetSymbol.ChangeSymbol(G93_GameManager.Instance.WheelCtrl.GetSymbolInfo((short)UnityEngine.Random.Range(10, 17)));
                }
            }
            // Sorting applies the new stop order before the opening finishes 1.2 s later.
            G93_GameManager.Instance.WheelCtrl.SortWheelStop();
            DOVirtual.DelayedCall(1.2f, FinishEnterGameOpening, false).SetId(c_TweenKey);
        }

        private void WheelSpin()
        {
            m_AwardCtrl.Reset();
            PlayBGM();

            //Slot轉動前不先更新FG場次, 避免在場次轉換的時候會出現 19 <- 18, 20 <- 19得現象
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);

            // Removing before adding keeps exactly one subscription however many spins run;
            // AfterWheelsAllStopped removes it again.
            m_WheelManager.Event_Finished -= OnWheelManagerFinished;
            m_WheelManager.Event_Finished += OnWheelManagerFinished;

            // During a respin the respin controller spins instead of the wheels, and the lock walk
            // below is skipped.
            if (m_RespinStatus > 0)
            {
                G93_GameManager.Instance.RespinCtrl.WheelSpin();
            }
            else
            {
                G93_GameManager.Instance.WheelCtrl.PrepareSpin();

                int LockCheckIndex = 0;
                //依據配置, 將輪帶的停止與鎖定狀態製定停止
                for (int i = 0; i < 9; ++i)
                {
                    // Locked wheels are passed over, so only the six other wheels of the nine
                    // start spinning.
                    if (LockCheckIndex > -1 && m_FGLockWheelAry[LockCheckIndex] == i)
                    {
                        ++LockCheckIndex;
                        if (LockCheckIndex >= m_FGLockWheelAry.Length)
                        {
                            LockCheckIndex = -1;
                        }
                    }
                    else
                    {
                        G93_GameManager.Instance.WheelCtrl.SpinSingle(i);
                    }
                }
            }

            G93_GameManager.Instance.SymbolShowCtrl.SetHaveLockedDaruma(3);

            SendFeverCommand(null);
        }

        private void AfterWheelsAllStopped()
        {
            m_WheelManager.Event_Finished -= OnWheelManagerFinished;

            // When this spin ended a respin, the respin display is cleared, the lock frames return
            // and the free-game stop order is rebuilt before the award show.
            if (m_IsRespinEndStatus)
            {
                G93_GameManager.Instance.RespinCtrl.ClearAll();
                ShowAllLockFrames();
                ResortFGStopIndex();
            }
            FinishedToShowAward();
        }

        private void CheckRespin()
        {
            // A respin comes before a jackpot, and a jackpot before moving on; each branch reaches
            // CheckNextSpin, either directly or through a completion callback.
            if (m_RespinStatus > 0)
            {
                m_AwardCtrl.Reset();
                TweenBGMLower(0f , 0.25f);
                G93_GameManager.Instance.RespinCtrl.ShowRespinBoard(OnRespinBoardEnd);
                TweenBGMLower(0.1f , 0.1f);
            }
            else if(m_JackpotIndex > -1)
            {
                DOVirtual.DelayedCall(1f, ShowJackpot, false).SetId(c_TweenKey);
            }
            else
            {
                CheckNextSpin();
            }
        }

        private void ShowJackpot()
        {
            m_AwardCtrl.Reset();
            TweenBGMLower(0f, 0.25f);
            G93_GameManager.Instance.InGameJPCtrl.ShowGetJackpot(m_JackpotIndex , m_JackpotAward , m_TotalWinValue , m_JackpotDarumaAry , OnShowJackpotComplete);
        }

        private void ShowWinBoard()
        {
            // Stopping the music here also unsubscribes the static award events added in PlayBGM.
            StopBGM();
            m_AwardCtrl.Reset();
            G93_GameManager.Instance.RespinCtrl.ClearAll();
            m_WinBoard.ShowBoard($"{m_TotalWinValue.ToString("N0")}", OnWinBoardHideComplete);
        }

        private void AfterHideWinBoard()
        {
            ShowMGBackground();
            ResetData();
            FinishSpecialGame();
        }

        private void HideAllLockFrames()
        {
            for(int i = 0; i < m_FGLockFrameAry.Length; ++i)
            {
                m_FGLockFrameAry[i].gameObject.SetActive(false);
            }
        }

        private void ShowAllLockFrames()
        {
            for (int i = 0; i < m_FGLockFrameAry.Length; ++i)
            {
                m_FGLockFrameAry[i].gameObject.SetActive(true);
            }
        }

        private void ResortFGStopIndex()
        {
            // Same forward cursor walk as in WheelSpin: locked wheels get -1, and the others keep
            // their own index as their stop order.
            int LockCheckIndex = 0;
            for (int i = 0; i < 9; ++i)
            {
                if (LockCheckIndex > -1 && m_FGLockWheelAry[LockCheckIndex] == i)
                {
                    G93_GameManager.Instance.WheelCtrl.StopWheelSequenceAry[i] = -1;
                    ++LockCheckIndex;
                    if (LockCheckIndex >= m_FGLockWheelAry.Length)
                    {
                        LockCheckIndex = -1;
                    }
                }
                else
                {
                    G93_GameManager.Instance.WheelCtrl.StopWheelSequenceAry[i] = i;
                }
            }

            G93_GameManager.Instance.WheelCtrl.SortWheelStop();
        }

        private void ResortMGStopIndex()
        {
            for (int i = 0; i < 9; ++i)
            {
                G93_GameManager.Instance.WheelCtrl.StopWheelSequenceAry[i] = i;
            }

            G93_GameManager.Instance.WheelCtrl.SortWheelStop();
        }

        #region 事件
        /// <summary>
        /// Lock frames are hidden after a respin board; AfterWheelsAllStopped shows them again when
        /// the respin ends.
        /// </summary>
        private void OnRespinBoardEnd()
        {
            HideAllLockFrames();
            CheckNextSpin();
        }

        private void OnShowJackpotComplete()
        {
            CheckNextSpin();
        }

        private void OnWheelManagerFinished()
        {
            AfterWheelsAllStopped();
        }

        private void OnOpeningBoardHideComplete()
        {
            ShowLockYellowDaruma();
        }

        private void OnWinBoardHideComplete()
        {
            AfterHideWinBoard();
        }
        #endregion

        #region 音效
        private void PlayBGM()
        {
            // Only the first call starts the loop and subscribes to the award events, so repeated
            // spins do not stack subscriptions or music.
            if(m_Music == null)
            {
                m_IsMusicLower = false;
                m_Music = SlotAudioManager.Instance.PlayLoop("fg_music");
                // These are static events, so StopBGM must remove these handlers, or they keep a
                // reference to this object after the game ends.
                AwardControllerEx.s_StartShowBingoEvent += OnTweenBGMLower;
                AwardControllerEx.s_BeforeDoBingoAlarm += OnTweenBGMLower;
                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            }
        }

        private void StopBGM()
        {
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;
            if (SlotAudioManager.Instance != null && m_Music != null)
            {
                // The volume fades to 0.01 over 0.25 s, and the source is stopped and released
                // only in the completion callback.
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0.01f, 0.25f, () =>
                {
                    SlotAudioManager.Instance.Stop(m_Music);
                    m_Music = null;
                });
            }
        }

        private void SetBGMLower()
        {
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                m_Music.volume = 0.2f;
            }
        }

        private void OnTweenBGMLower()
        {
            TweenBGMLower();
        }

        public void TweenBGMLower(float VolumeValue = 0.1f , float TweenTime = 0.5f)
        {
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, VolumeValue, TweenTime);
            }
        }

        public void TweenBGMHigher(float TweenTime = 0.15f)
        {
            // Volume returns to 1 only after a lowering call has set m_IsMusicLower.
            if (m_Music != null && m_IsMusicLower)
            {
                m_IsMusicLower = false;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1f, TweenTime);
            }
        }
        #endregion
    }
}
