/*
 * Runs the special-game round as a state machine over ProcessStatus, driven by server replies and
 * animation events. StartSG either replays a recovery args through CmdCallBack or sends an M3G_SG
 * command. Each reply returns through CmdCallBack, which shows the trigger board, restores the UI,
 * or loads a board and starts its fall. From there, events chain the states: when the fall ends,
 * an elimination display leads to an optional combo collection and the next command. A board with
 * no elimination goes through platform award, feature level-up and a retrigger check, which leads
 * to a retrigger board, the end board or the next spin. m_CurrentSGArgs holds the latest reply,
 * and handlers unsubscribe themselves once they fire.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using QUAVATO.GenericGameDataSet;
using static QUAVATO.GenericGameDataSet.G94_Define;

namespace QUAVATO
{
    /// <summary>
    /// 遊戲94遊戲特殊遊戲段Ctrl 直接處理特殊遊戲段
    /// </summary>
    public class G94_SpecialGameCtrl : M3G_SpecialGameCtrl
    {
        /// <summary> 特殊遊戲段轉盤Ctrl </summary>
        [SerializeField] private M3G_WheelBlockCtrl m_WheelBlockCtrl = null;
        /// <summary> Award Ctrl </summary>
        [SerializeField] private G94_AwardCtrl m_AwardCtrl = null;
        /// <summary> 背景控制器 </summary>
        [SerializeField] private G94_BackgrandCtrl m_BGCtrl = null;
        /// <summary> Combo控制器 </summary>
        [SerializeField] private G94_FGComboCtrl m_ComboCtrl = null;
        /// <summary> Feature控制器 </summary>
        [SerializeField] private G94_FeatureCtrl m_FeatureCtrl = null;
        /// <summary> FreeGame起始板Ctrl </summary>
        [SerializeField] private G94_FreeGameBoardCtrl m_TriggerBoardCtrl = null;
        /// <summary> YouWin板動畫組件 </summary>
        [SerializeField] private G94_AnimeEvent m_YouWinBoard = null;
        /// <summary> YouWin板數字 </summary>
        [SerializeField] private Text m_YouWinNum = null;

        /// <summary> 自動開始流程延遲共耀程 </summary>
        private Coroutine m_AutoStart = null;
        /// <summary> 延遲顯示Skip鈕 </summary>
        private Coroutine m_DelayShowSkipBtn = null;

        /// <summary> 特殊遊戲拋送物件 </summary>
        private G94_SpecialGameArgs m_CurrentSGArgs = null;
        /// <summary> 目前免費遊戲數 </summary>
        private int m_iCurrentTime = 0;
        /// <summary> 合計免費遊戲數 </summary>
        private int m_iTotalTime = 0;
        /// <summary> 是否為特殊遊戲中起始板 </summary>
        private bool m_bIsRetrigger = false;

        /// <summary> 特殊遊戲背景音樂 </summary>
        private AudioSource m_SG_BGM = null;

        /// <summary> FreeGame起始板顯示時間 </summary>
        [SerializeField] private float m_fTriggerBoardShowTime = 2;
        /// <summary> 在顯示某些動畫時的背景音量(建議為比平常小) </summary>
        [SerializeField] private float m_fBGMLowVolume = 0.4f;
        /// <summary> Combo演出時間 </summary>
        [SerializeField] private float m_fComboEffectWaitTime = 0.5f;

        /// <summary> 開始免費遊戲 </summary>
        /// <param name="_recovery"> 復原用免費遊戲拋送物件 </param>
        public override void StartSG(M3G_SpecialGameArgs _recovery)
        {
            // A non-null argument means recovery, and it is replayed through the same handler that
            // live replies use.
            base.StartSG(_recovery);
            // 如果有傳 特殊遊戲拋送物件 表示為復原
            if (_recovery != null)
            {
                CmdCallBack(_recovery);
            }
            else
            {
                if (Event_SendCmd != null)
                {
                    // 拋送物件發送特殊遊戲
                    M3G_SendGPCmdArgs _arg = new M3G_SendGPCmdArgs();
                    _arg.CmdType = CmdType.M3G_SG;
                    // The command is sent only when a listener is attached; otherwise nothing is
                    // requested.
                    Event_SendCmd(_arg);
                }
            }
        }

        /// <summary> 當點擊StartBtn時呼叫 </summary>
        public override void OnClickStartBtn()
        {
            // 關閉自動開始的演出
            StopCoroutine(m_AutoStart);
            // Stopping the auto-start coroutine keeps it from also subscribing an end handler and
            // stopping the board a second time.
            m_AutoStart = null;
            // 判斷目前為特殊遊戲中起始板演出還是第一次特殊遊戲起始板動畫
            if (m_bIsRetrigger)
            {
                // AutoStartProcess sets the flag only after the start button is shown. It picks
                // which end handler continues the flow and is reset here so the next board starts
                // clean.
                m_bIsRetrigger = false;
                m_TriggerBoardCtrl.Event_AnimeEnd += OnRetriggerBoardEnd;
            }
            else
            {
                m_TriggerBoardCtrl.Event_AnimeEnd += OnOpenBoardEnd;
            }
            // Stopping the board animation raises Event_AnimeEnd, and the handler subscribed above
            // moves the flow on.
            m_TriggerBoardCtrl.StopAnime();
            // 設定跳過鈕參數
            SetFreeTimeBtn();
        }

        /// <summary> 特殊遊戲的CmdCallBack方法 </summary>
        /// <param name="_args"> 特殊遊戲拋送物件 </param>
        public override void CmdCallBack(M3G_SpecialGameArgs _args)
        {
            switch ((SGCmdStatus)_args.Status)
            {
                // 觸發段
                case SGCmdStatus.Init:
                    // Init replies come from Status_SG as G94_SpecialGameArgs, and from this point
                    // SetFreeTimeBtn has counters to work with.
                    m_CurrentSGArgs = (G94_SpecialGameArgs)_args;
                    SetWinNumber(m_CurrentSGArgs.InitTotalWin);
                    // The board shows the full spin total; false marks a first trigger, as opposed
                    // to the true passed on retrigger.
                    m_TriggerBoardCtrl.SetBoardInfo(m_CurrentSGArgs.TotalSGTime, false);
                    m_TriggerBoardCtrl.gameObject.SetActive(true);
                    if (SlotAudioManager.Instance != null)
                    {
                        SlotAudioManager.Instance.PlayOnce("sg_open");
                    }
                    // The coroutine waits the board show time, shows the start button, then after
                    // AutoEnterSGTime starts the round itself, unless a click cancels it first.
                    m_AutoStart = StartCoroutine(AutoStartProcess(m_fTriggerBoardShowTime, m_AwardCtrl.AutoEnterSGTime));
                    break;
                // 復原
                case SGCmdStatus.Recovery:
                    // The cast expects the recovery args built by Status_SG_Recovery.
                    G94_SpecialGameRecoveryArgs _recovery = (G94_SpecialGameRecoveryArgs)_args;
                    // 背景處理
                    m_BGCtrl.Change(G94_BackgrandCtrl.GameType.SpecialGame, true);
                    PlaySG_BGM(0.7f);
                    // 特殊遊戲跳過鈕復原
                    RecoverySetFreeTimeBtn(_recovery.TotalSGTime, _recovery.CurrentSGTime);
                    // 倒數條切換至左側
                    m_FeatureCtrl.MoveBar(true, true);
                    // Combo復原
                    m_ComboCtrl.SGRecovery(_recovery.ComboCount);
                    // 如果有轉輪資訊就復原
                    if (_recovery.MGRecoveryArgs != null)
                    {
                        // When board data exists, the wheels and award state are restored from it.
                        m_WheelBlockCtrl.Recovery(_recovery.MGRecoveryArgs.PreFallSymbols, _recovery.MGRecoveryArgs.ResultSymbols);
                        m_AwardCtrl.Recovery(_recovery.MGRecoveryArgs);
                    }
                    else
                    {
                        // 若為第一次特殊遊戲則顯示獎項數字
                        SetWinNumber(_recovery.TotalWin);
                    }
                    // 遊戲跳至發送封包取得資料階段
                    SwitchProcessStatus(ProcessStatus.SendCmdWaitResult);
                    // Recovery skips the board animation and goes straight to requesting the next
                    // reply.
                    break;
                // 停輪演出與生成穩定盤面
                case SGCmdStatus.SpinFall:
                case SGCmdStatus.SpinEnd:
                    m_CurrentSGArgs = (G94_SpecialGameArgs)_args;
                    // This runs before the fall starts, so award data, combo rate and the fall-end
                    // subscription are in place when the animation finishes.
                    FallStatusProcess();
                    // 轉輪設定
                    m_WheelBlockCtrl.SetSpinFallData(m_CurrentSGArgs.NormalGameArgs.PreFallSymbols, m_CurrentSGArgs.NormalGameArgs.ResultSymbols);
                    m_WheelBlockCtrl.StartSpinFall();
                    break;
                // 消除演出與生成消除後穩定盤面
                case SGCmdStatus.EliminateFall:
                case SGCmdStatus.EliminateEnd:
                    m_CurrentSGArgs = (G94_SpecialGameArgs)_args;
                    FallStatusProcess();
                    // 轉輪設定
                    m_WheelBlockCtrl.SetEliminateFallData(m_CurrentSGArgs.NormalGameArgs.FallSymbols, m_CurrentSGArgs.NormalGameArgs.PreFallSymbols, m_CurrentSGArgs.NormalGameArgs.ResultSymbols);
                    // Elimination falls also pass FallSymbols, which spin falls do not use.
                    m_WheelBlockCtrl.StartEliminateFall();
                    break;
                default:
                    break;
            }
        }

        /// <summary> 進入轉輪演出時的資料處理方法 </summary>
        private void FallStatusProcess()
        {
            // 獎項更新
            m_CurrentSGArgs.NormalGameArgs.ShowAwardArgs.ThisTotalBet = M3G_GameData.Instance.TotalBet;
            // The current total and line bets are copied from the global game data into this
            // reply's award args before they are handed to the award controller.
            m_CurrentSGArgs.NormalGameArgs.ShowAwardArgs.ThisLineBet = M3G_GameData.Instance.LineBet;
            m_AwardCtrl.SetAwardData(m_CurrentSGArgs.NormalGameArgs.ShowAwardArgs);
            // 本局Combo倍數
            m_AwardCtrl.m_iComboOdds = m_CurrentSGArgs.ComboBonusRate;
            // 轉輪停止演出的Event
            m_WheelBlockCtrl.Event_AllWheelFallEnd += AllFallenEvent;
            // featureCtrl資料設定與拋送
            m_FeatureCtrl.SetFeatureData(m_CurrentSGArgs.NormalGameArgs.FeatureData);
        }

        /// <summary>
        /// 特殊遊戲中 遊戲流程狀態切換方法
        /// </summary>
        /// <param name="_status"> 切換的流程狀態 </param>
        private void SwitchProcessStatus(ProcessStatus _status)
        {
            // Each case either waits on an event, coroutine or delay, or recurses straight into
            // the next state.
            switch (_status)
            {
                // 處理完演出後進入 等待後台回應的階段
                case ProcessStatus.SendCmdWaitResult:
                    // 特殊遊戲BGM先回復
                    TweenBgmVolume(1);
                    // 如果剛有特徵獎 二次作倒數條關閉處理(Auto時 若剛好是最後一大盤結束時 倒數條會錯誤顯示開啟中 此為補正用)
                    m_FeatureCtrl.StopWheelEffect();
                    // 改變WheelBlockWrap大小
                    m_FeatureCtrl.ChangeWheelBlockSize();
                    // 當剩餘次數為0時 跳過鈕屬性改變為正常流程
                    SetFreeTimeBtn();
                    // As in StartSG, a command is sent only when a listener is attached.
                    if (Event_SendCmd != null)
                    {
                        M3G_SendGPCmdArgs _arg = new M3G_SendGPCmdArgs();
                        _arg.CmdType = CmdType.M3G_SG;
                        Event_SendCmd(_arg);
                    }
                    break;
                // 消除獎項處理階段
                case ProcessStatus.EliminationAward:
                    // 如果有消除演出
                    if (m_AwardCtrl.CheckHaveElimination())
                    {
                        // BGM音量調低 播消除獎項演出
                        TweenBgmVolume(m_fBGMLowVolume);
                        m_AwardCtrl.ShowEliminateAward();
                        // The end handler leads to either the next command or combo collection, so
                        // repeated eliminations keep requesting replies.
                        m_AwardCtrl.Event_EliminationEnd += EliminationEndEvent;
                    }
                    else
                    {
                        // With no elimination, the board has settled, so only then do platform
                        // award, feature level-up and the retrigger check run.
                        SwitchProcessStatus(ProcessStatus.PlatformAward);
                    }
                    break;
                // Combo演示階段
                case ProcessStatus.ComboCollect:
                    // 如果有Combo 累積演出
                    if (m_ComboCtrl.Collect(m_CurrentSGArgs.ComboCount))
                    {
                        // 配合累積演出持續時間等待 再發送下一次指令
                        DOVirtual.DelayedCall(m_fComboEffectWaitTime, () =>
                        {
							// The wait matches the combo effect time (0.5 s by default) before the
							// next command is sent.
							SwitchProcessStatus(ProcessStatus.SendCmdWaitResult);
						});
                    }
                    else
                    {
                        // With no combo to collect, the next command is requested at once.
                        SwitchProcessStatus(ProcessStatus.SendCmdWaitResult);
                    }
                    break;
                // 平台獎項滾分處理
                case ProcessStatus.PlatformAward:
                    // 註冊滾分結束事件
                    m_AwardCtrl.Event_PlatformAwardEnd = PlatformAwardEndEvent;
                    // 平台演出播放
                    if (m_AwardCtrl.ShowPlatformAward(m_CurrentSGArgs.AccWin) > m_AwardCtrl.DelayShowSkipTime)
                    {
                        // 若符合平台演出時間要求 顯示跳過鈕
                        TweenBgmVolume(0);
                        // ShowPlatformAward returns a duration. Only when it exceeds
                        // DelayShowSkipTime is the BGM faded to 0 and the skip button shown after
                        // that delay. Either way, PlatformAwardEndEvent continues the flow.
                        m_DelayShowSkipBtn = StartCoroutine(DelayShowSkip(m_AwardCtrl.DelayShowSkipTime));
                    }
                    break;
                // FeatureTime
                case ProcessStatus.FeatureTime:
                    // 進行feature Up Level處理
                    m_FeatureCtrl.FeatureUpLevelProcess(() =>
                    {
                        // 重置combo計數
                        m_ComboCtrl.ResetCount(false);
                        // 下一流程狀態 判斷是否SG when SG
                        SwitchProcessStatus(ProcessStatus.CheckRetrigger);
                    });
                    // The combo count is reset only after the level-up sequence calls back, before
                    // the retrigger check.
                    break;
                // 判斷Retrigger SG
                case ProcessStatus.CheckRetrigger:
                    // 如果有SG when SG 則演出
                    if (m_AwardCtrl.CheckAndAnnounceSG())
                    {
                        // 配合宣告演出時間再進入SG BoardReady
                        DOVirtual.DelayedCall(m_AwardCtrl.AnnounceSGTime, () =>
                        {
							// The board shows the added spins. m_iTotalTime still holds the total
							// from the last SetFreeTimeBtn, so if it was 10 and this reply says
							// 15, the board shows 5.
							m_TriggerBoardCtrl.SetBoardInfo(m_CurrentSGArgs.TotalSGTime - m_iTotalTime, true);
							m_TriggerBoardCtrl.gameObject.SetActive(true);
							if (SlotAudioManager.Instance != null)
							{
								SlotAudioManager.Instance.PlayOnce("sg_open");
							}
							// Passing true routes the board's end to OnRetriggerBoardEnd in both
							// the click and auto paths.
							m_AutoStart = StartCoroutine(AutoStartProcess(m_fTriggerBoardShowTime, m_AwardCtrl.AutoEnterSGTime, true));
						});
                    }
                    else
                    {
                        // 最終剩餘轉輪數為0時
                        if (m_CurrentSGArgs.Status == (int)SGCmdStatus.EliminateEnd || m_CurrentSGArgs.Status == (int)SGCmdStatus.SpinEnd)
                        {
                            // The SpinEnd and EliminateEnd statuses mark the last board; after a 1
                            // s pause the end board is shown.
                            DOVirtual.DelayedCall(1, () =>
                            {
                                SwitchProcessStatus(ProcessStatus.SGEnd);
                            });
                        }
                        else
                        {
                            // 與下一次Spin轉場
                            m_WheelBlockCtrl.FadeOutAll(() =>
                            {
                                // 下一次SpinFall
                                SwitchProcessStatus(ProcessStatus.SendCmdWaitResult);
                            });
                        }
                    }
                    break;
                // 特殊遊戲結束演出
                case ProcessStatus.SGEnd:
                    // 消除時才演出的獎項可倍數改為1
                    m_AwardCtrl.m_iComboOdds = 1;
                    // The total is formatted with N0, meaning group separators and no decimals in
                    // the current culture, rounded; for example 12345.6 becomes 12,346 in an
                    // English culture.
                    m_YouWinNum.text = m_CurrentSGArgs.NormalGameArgs.ShowAwardArgs.TotalWin.ToString("N0");
                    // 演出結束後控制
                    m_YouWinBoard.Event_AnimeStartLoop += SGEndTransition;
                    m_YouWinBoard.Event_AnimeEnd += YouWinBoardEnd;
                    // The special-game BGM stops before the result sound plays.
                    StopSG_BGM();
                    if (SlotAudioManager.Instance != null)
                    {
                        SlotAudioManager.Instance.PlayOnce("sg_result");
                    }
                    m_YouWinBoard.gameObject.SetActive(true);
                    break;
            }
        }
        #region 一般遊戲流程段

        /// <summary> 自動開始流程 </summary>
        /// <param name="_delayShowTime"> 延遲時間 </param>
        /// <param name="_delayAutoTime"> 延遲時間 </param>
        /// <param name="_retrigger"> 是否為再度觸發重發 </param>
        /// <returns> 程序(IEnumerator) </returns>
        private IEnumerator AutoStartProcess(float _delayShowTime, float _delayAutoTime, bool _retrigger = false)
        {
            // The start button appears only after the board has shown for _delayShowTime.
            yield return new WaitForSeconds(_delayShowTime);
            // 顯示StartBtn
            DownBarOuputUIArgs _arg = new DownBarOuputUIArgs();
            _arg.OutputType = OutputType.DownBar_ShowStartBtn;
            Event_Output?.Invoke(_arg);
            // The flag is set after the button is shown, so an early click picks the right end
            // handler.
            m_bIsRetrigger = _retrigger;
            yield return new WaitForSeconds(_delayAutoTime);
            // 設定跳過鈕
            SetFreeTimeBtn();
            // 開啟結束藏節點事件
            if (_retrigger)
            {
                // This does the same as the click path, for when no click arrives within
                // _delayAutoTime.
                m_TriggerBoardCtrl.Event_AnimeEnd += OnRetriggerBoardEnd;
            }
            else
            {
                m_TriggerBoardCtrl.Event_AnimeEnd += OnOpenBoardEnd;
            }
            // 停止所有演出
            m_TriggerBoardCtrl.StopAnime();
            m_bIsRetrigger = false;
            // The handle is cleared so a later click does not try to stop this finished coroutine.
            m_AutoStart = null;
        }

        /// <summary>
        /// DelayShow Skip按鈕
        /// </summary>
        /// <param name="_delayTime"> 延遲時間 </param>
        /// <returns> 程序(IEnumerator) </returns>
        private IEnumerator DelayShowSkip(float _delayTime)
        {
            yield return new WaitForSeconds(_delayTime);
            // 顯示SkipBtn
            DownBarOuputUIArgs _arg = new DownBarOuputUIArgs();
            _arg.OutputType = OutputType.DownBar_ShowSkipBtn;
            Event_Output?.Invoke(_arg);
            // The handle is cleared once the button is shown.
            m_DelayShowSkipBtn = null;
        }

        /// <summary>
        /// 設定免費遊戲部分UI顯示(跳過鈕)
        /// </summary>
        private void SetFreeTimeBtn()
        {
            // Before the first Init reply, m_CurrentSGArgs is null and nothing is sent; the
            // recovery path uses RecoverySetFreeTimeBtn instead.
            if (m_CurrentSGArgs == null)
            {
                return;
            }
            m_iCurrentTime = m_CurrentSGArgs.CurrentSGTime;
            // The cached total is later used by the retrigger board to work out how many spins
            // were added.
            m_iTotalTime = m_CurrentSGArgs.TotalSGTime;
            DownBarOuputUIArgs _arg = new DownBarOuputUIArgs();
            _arg.OutputType = OutputType.DownBar_SetAndShowFreeTimeBar;
            _arg.CurrentFreeTime = m_iCurrentTime;
            _arg.TotalFreeTime = m_iTotalTime;
            Event_Output(_arg);
        }

        /// <summary>
        /// 復原時設定免費遊戲部分UI顯示(跳過鈕)
        /// </summary>
        /// <param name="_total"> 特殊遊戲總數 </param>
        /// <param name="_current"> 特殊遊戲目前次數 </param>
        private void RecoverySetFreeTimeBtn(int _total, int _current)
        {
            // This is the same output as SetFreeTimeBtn, but with explicit values, because
            // recovery has no m_CurrentSGArgs.
            m_iCurrentTime = _current;
            m_iTotalTime = _total;
            DownBarOuputUIArgs _arg = new DownBarOuputUIArgs();
            _arg.OutputType = OutputType.DownBar_SetAndShowFreeTimeBar;
            _arg.CurrentFreeTime = m_iCurrentTime;
            _arg.TotalFreeTime = m_iTotalTime;
            Event_Output(_arg);
        }
        #endregion

        #region 各流程狀態演出結束事件

        /// <summary> 全轉輪停止時演出結束 </summary>
        private void AllFallenEvent()
        {
            // Unsubscribing here makes the handler fire once per fall; FallStatusProcess
            // subscribes it again for the next one.
            m_WheelBlockCtrl.Event_AllWheelFallEnd -= AllFallenEvent;
            SwitchProcessStatus(ProcessStatus.EliminationAward);
        }

        /// <summary>
        /// 當起始板演出結束
        /// </summary>
        private void OnOpenBoardEnd()
        {
            // 移除自己所事件函式
            m_TriggerBoardCtrl.Event_AnimeEnd -= OnOpenBoardEnd;
            // 背景顏色切換成特殊遊戲
            m_BGCtrl.Change(G94_BackgrandCtrl.GameType.SpecialGame, false);
            // If the BGM is already playing, only its volume is set; otherwise a new loop starts.
            PlaySG_BGM(0.7f);
            // 收集條控制到on
            m_ComboCtrl.SGStart();
            // 倒數條位置變化 自下方移到上方
            m_FeatureCtrl.MoveBar(true, false);
            // There is a 1 s pause after the board before the first command of the round.
            DOVirtual.DelayedCall(1, () =>
            {
                // 第一次進入SG段時 先發送指令
                SwitchProcessStatus(ProcessStatus.SendCmdWaitResult);
            });
        }

        /// <summary>
        /// 當RetriggerBoard演出結束
        /// </summary>
        private void OnRetriggerBoardEnd()
        {
            // 移除自己所註冊事件函式
            m_TriggerBoardCtrl.Event_AnimeEnd -= OnRetriggerBoardEnd;
            // A retrigger keeps the current background and music and just requests the next spin.
            SwitchProcessStatus(ProcessStatus.SendCmdWaitResult);
        }

        /// <summary>
        /// 當消除獎項演出結束
        /// </summary>
        private void EliminationEndEvent()
        {
            // 移除事件函式
            m_AwardCtrl.Event_EliminationEnd -= EliminationEndEvent;
            // A feature elimination skips combo collection and requests the next reply directly.
            if (m_AwardCtrl.IsFeatureEliminate)
            {
                SwitchProcessStatus(ProcessStatus.SendCmdWaitResult);
            }
            else
            {
                SwitchProcessStatus(ProcessStatus.ComboCollect);
            }
        }

        /// <summary>
        /// 當平台演出結束事件
        /// </summary>
        private void PlatformAwardEndEvent()
        {
            // 特殊遊戲BGM低下來演出FeatureTime
            TweenBgmVolume(m_fBGMLowVolume);
            // 移除自己的結束事件
            m_AwardCtrl.Event_PlatformAwardEnd = null;
            // 循序下一流程
            SwitchProcessStatus(ProcessStatus.FeatureTime);
        }

        /// <summary>
        /// 開始離開免費遊戲動畫
        /// </summary>
        private void SGEndTransition()
        {
            // 移除自己所註冊演出結束事件
            m_YouWinBoard.Event_AnimeStartLoop -= SGEndTransition;
            // 轉盤移除
            m_WheelBlockCtrl.FadeOutAll();
            // 收集條控制到off
            m_ComboCtrl.SGEnd();
            // 倒數條位置變化 自上方移到下方
            m_FeatureCtrl.MoveBar(false);
            // 背景顏色轉換
            m_BGCtrl.Change(G94_BackgrandCtrl.GameType.MainGame);
        }

        /// <summary>
        /// SG結束界面演出結束
        /// </summary>
        private void YouWinBoardEnd()
        {
            // 移除自己所註冊演出結束事件
            m_YouWinBoard.Event_AnimeEnd -= YouWinBoardEnd;
            // The board is hidden before FinishSG hands control back.
            m_YouWinBoard.gameObject.SetActive(false);
            // 特殊遊戲結束
            FinishSG();
        }
        #endregion

        #region 特殊遊戲專屬資料處理方法
        /// <summary>
        /// 撥放Free Game BGM
        /// </summary>
        /// <param name="_volume"> 音量大小 </param>
        private void PlaySG_BGM(float _volume = 0.7f)
        {
            if (m_SG_BGM == null)
            {
                // Without an audio manager no BGM starts. TweenBgmVolume and StopSG_BGM also check
                // the instance.
                if (SlotAudioManager.Instance != null)
                {
                    m_SG_BGM = SlotAudioManager.Instance.PlayLoop("sg_music");
                    m_SG_BGM.volume = _volume;
                }
            }
            else
            {
                m_SG_BGM.volume = _volume;
            }
        }

        /// <summary>
        /// 改變BGM大小
        /// </summary>
        /// <param name="_volume"> 音量大小 </param>
        private void TweenBgmVolume(float _volume)
        {
            if (m_SG_BGM != null && SlotAudioManager.Instance != null)
            {
                // This fades from the current volume to the target over 0.5 s; it does nothing
                // when no BGM is playing.
                SlotAudioManager.Instance.VolumeMoveTowards(m_SG_BGM, m_SG_BGM.volume, _volume, 0.5f);
            }
        }

        /// <summary>
        /// 關閉特殊遊戲BGM
        /// </summary>
        private void StopSG_BGM()
        {
            if (SlotAudioManager.Instance != null)
            {
                SlotAudioManager.Instance.Stop(m_SG_BGM);
                // The reference is cleared so the next PlaySG_BGM starts a new loop.
                m_SG_BGM = null;
            }
        }

        /// <summary> 設定獎項數字 </summary>
        /// <param name="_win"> 獎項 </param>
        private void SetWinNumber(double _win)
        {
            DownBarOuputUIArgs _arg = new DownBarOuputUIArgs();
            _arg.OutputType = OutputType.DownBar_SetWinNumber;
            // The win number is set as the target value of the down bar's win-number animation.
            _arg.WinNumAnimeTarget = _win;
            Event_Output?.Invoke(_arg);
        }
        #endregion

        /// <summary> Destroy(註銷) </summary>
        private void OnDestroy()
        {
            // 若退出遊戲或不正常的註銷此物件(至別遊戲去) Event函式清除
            m_AwardCtrl.Event_PlatformAwardEnd = null;
            // Removing a handler that is not subscribed leaves a C# event unchanged, so all
            // possible handlers are removed. Event_PlatformAwardEnd is set with = elsewhere, so it
            // is cleared by assigning null.
            m_AwardCtrl.Event_EliminationEnd -= EliminationEndEvent;
            m_TriggerBoardCtrl.Event_AnimeEnd -= OnOpenBoardEnd;
            m_TriggerBoardCtrl.Event_AnimeEnd -= OnRetriggerBoardEnd;
            m_WheelBlockCtrl.Event_AllWheelFallEnd -= AllFallenEvent;
            m_YouWinBoard.Event_AnimeStartLoop -= SGEndTransition;
            m_YouWinBoard.Event_AnimeEnd -= YouWinBoardEnd;
        }

        /// <summary> 特殊遊戲流程狀態 </summary>
        private enum ProcessStatus
        {
            Idle = 0,
            SendCmdWaitResult = 1,
            EliminationAward = 2,
            ComboCollect = 3,
            PlatformAward = 4,
            FeatureTime = 5,
            CheckRetrigger = 6,
            SGEnd = 7,
        }
    }
}
