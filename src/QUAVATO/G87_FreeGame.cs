/*
 * Runs the free game as a SpecialGameBase. Entry or recovery shows the free-game scenery and
 * restores locked wilds. Each round, DoProcess spins the wheels after a short delay, and
 * GetRequest sends the parsed result, chosen by sg_state, to the award controller and the wheel
 * manager. Wilds lock as each wheel stops; once all wheels stop, the award display waits out the
 * longest lock show. DoAfterShowAward then shows the retrigger board or moves to the next spin; on
 * END it shows the total-win board and fades back to the main game scenery. Music starts on the
 * first spin, is lowered on bingo events and raised again between spins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using QUAVATO;
using SlotGameEx = QUAVATO.SlotGameEx;
namespace QUAVATO
{
    public class G87_FreeGame : SpecialGameBase
    {
        [Header("Controller")]
        [SerializeField] private WheelsBlockManagerEx m_WheelManager = null;
        [SerializeField] private AwardControllerEx m_AwardCtrl = null;
        [Header("Scenery")]
        [SerializeField] private CanvasGroup m_BGCanvasGroup = null;
        [SerializeField] private CanvasGroup m_FGCanvasGroup = null;
        [Header("Show Objects")]
        [SerializeField] private G87_BoardCtrl m_InfoBoard = null;
        [SerializeField] private G87_FlyParticle m_FlyEffectCtrl = null;
        [SerializeField] private G87_FreeGameWinBoard m_RetriggerBoard = null;
        [SerializeField] private G87_FreeGameWinBoard m_WinBoard = null;
        /// <summary>
        /// Id shared by the scenery fade tweens, kept apart from the round-flow delays below.
        /// </summary>
        private const string c_FreeGameShowTweenKey = "G87_FGShow";
        /// <summary>
        /// Every delayed step of the round flow carries this id, so the pending chain can be found
        /// or killed as one group.
        /// </summary>
        private const string c_ProcessDelayKey = "G87_FGDelay";
        private SlotGameEx.SpecialGameState m_SGStatus = SlotGameEx.SpecialGameState.NOT_IN;
        private int m_CurrentSpinTimes = 0;
        private int m_TotalSpinTimes = 0;
        private double m_TotalWinValue = 0d;
        /// <summary>
        /// Win type of the latest parsed result; DoProcess reads it before the next spin to decide
        /// whether wilds need PrepareNextSpin.
        /// </summary>
        private SlotGameEx.WinType m_WinType;
        private SlotGameEx.WheelBlockResultArgs m_ResultArgs;
        /// <summary>
        /// Wheel strips read from key "3" of sg_map at init, recovery and END; they are applied to
        /// the wheels on entry and again when leaving the free game.
        /// </summary>
        private List<Int16[]> m_FakeWheelDataAry;
        /// <summary>
        /// Longest wild-lock show time reported by any wheel in the current spin; WheelSpin resets
        /// it to 0.
        /// </summary>
        private float m_WildLockedShowSec = 0f;
        private bool m_IsRetrigger = false;
        /// <summary>
        /// Written by CheckAllWildSolid and read by SetBeforeAwardShow to decide whether
        /// BeforeAwardShowSetting runs.
        /// </summary>
        private bool m_IsNeedSetWildShow = true;
        /// <summary>
        /// Board and fly-effect events are bound once for the object's lifetime, while wheel events
        /// are bound per spin in WheelSpin.
        /// </summary>
        private void Awake()
        {
            m_InfoBoard.Event_HideComplete += OnHideInfoBoard;
            m_RetriggerBoard.Event_HideComplete += OnHideRetriggerBoard;
            m_WinBoard.Event_HideComplete += OnHideWinBoard;
            m_FlyEffectCtrl.Event_FlyEnd += OnRetriggerParticleFlyEnd;
        }
        /// <summary>
        /// Unhooks every handler this class may have added, including the per-spin wheel events and
        /// the static award event; the wheel unbinding is skipped when the game manager instance is
        /// null.
        /// </summary>
        private void OnDestroy()
        {
            m_InfoBoard.Event_HideComplete -= OnHideInfoBoard;
            m_RetriggerBoard.Event_HideComplete -= OnHideRetriggerBoard;
            m_WinBoard.Event_HideComplete -= OnHideWinBoard;
            m_WheelManager.Event_Finished -= OnWheelAllFinished;
            m_FlyEffectCtrl.Event_FlyEnd -= OnRetriggerParticleFlyEnd;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnAlarming;
            if (G87_GameManager.Instance != null) {
                G87_GameManager.Instance.WheelCtrl.Event_SingleWheelStopped -= OnOneWheelStopped;
            }
        }
        /// <summary>
        /// Fresh entry shows the info board last; hiding it calls SendFeverCommand, and an INIT
        /// state passed to GetRequest then completes the opening through ReceiveInitData.
        /// </summary>
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            IsExecuting = true;
            G87_GameManager.Instance.SymbolShowCtrl.EnterFreeGameSetting();
            SlotGDK.Instance.Event_ActiveSpinBtn(true);
            AwardControllerEx.s_BeforeDoBingoAlarm += OnAlarming;
            ShowFreeGameScenery();
            G87_GameManager.Instance.WildManager.SetAnimatorOn();
            ShowInfoBoard();
        }
        /// <summary>
        /// Recovery skips the fades and the info board: alpha is set at once, state is rebuilt from
        /// the saved sg_map, and FinishRecovery runs after a 1 second delay.
        /// </summary>
        public override void Recovery(JSON JsonData)
        {
            IsExecuting = true;
            G87_GameManager.Instance.WildManager.SetAnimatorOn();

            ShowFreeGameSceneryOnRecovery();
            ReceiveRecoveryData(JsonData);
            AwardControllerEx.s_BeforeDoBingoAlarm += OnAlarming;
            DOVirtual.DelayedCall(1f, FinishRecovery).SetId(c_ProcessDelayKey);
        }
        /// <summary>
        /// Wilds are prepared only when the previous result won; WheelSpin then runs 0.5 seconds
        /// later.
        /// </summary>
        public override void DoProcess()
        {
            if (m_WinType != SlotGameEx.WinType.NoWin) {
                G87_GameManager.Instance.WildManager.PrepareNextSpin();
            }
            DOVirtual.DelayedCall(0.5f, WheelSpin).SetId(c_ProcessDelayKey);
        }
        /// <summary>
        /// On END the total-win board follows after 2 seconds. A retrigger shows the retrigger
        /// board, whose hide event resumes at NextProcess. Any other case goes straight to
        /// NextProcess.
        /// </summary>
        public override void DoAfterShowAward()
        {
            if (m_SGStatus == SlotGameEx.SpecialGameState.END) {
                DOVirtual.DelayedCall(2f, ShowWinBoard, true).SetId(c_ProcessDelayKey);
            } else {
                m_AwardCtrl.Reset();
                if (m_IsRetrigger) {
                    m_RetriggerBoard.ShowBoard(0);
                } else {
                    NextProcess();
                }
            }
        }
        /// <summary>
        /// Restores music lowered during the award, then ends the after-award step with a delay
        /// chosen by the result: 0.5 s for a no-win spin, 1 s after a retrigger, none for a plain
        /// win.
        /// </summary>
        private void NextProcess()
        {
            TweenBGMHigher(0.5f);
            if (m_WinType == SlotGameEx.WinType.NoWin && !m_IsRetrigger) {
                DOVirtual.DelayedCall(0.5f, FinishedDoAfterProcess, true).SetId(c_ProcessDelayKey);
            } else if (m_IsRetrigger) {
                DOVirtual.DelayedCall(1f, FinishedDoAfterProcess, true).SetId(c_ProcessDelayKey);
            } else {
                FinishedDoAfterProcess();
            }
        }
        /// <summary>
        /// PROCESS and END share the same parsing; any other state is only stored in m_SGStatus.
        /// </summary>
        public override void GetRequest(JSON JsonData)
        {
            m_SGStatus = (SlotGameEx.SpecialGameState)JsonData.ToInt("sg_state");

            switch (m_SGStatus) {
            case SlotGameEx.SpecialGameState.INIT:
                ReceiveInitData(JsonData);
                break;
            case SlotGameEx.SpecialGameState.PROCESS:
                ReceiveProcessData(JsonData);
                break;
            case SlotGameEx.SpecialGameState.END:
                ReceiveProcessData(JsonData);
                break;
            }
        }
        /// <summary>
        /// sg_map keys used here: "0" and "1" for the spin counts, "4" for wild lock data and "3"
        /// for wheel strips.
        /// </summary>
        private void ReceiveInitData(JSON JsonData)
        {
            var SgJsonData = JsonData.ToJSON("sg_map");
            ParseSpinTimes(SgJsonData);
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
            G87_GameManager.Instance.WildManager.ParseLockData(SgJsonData.ToJSON("4"));
            ParseFakeWheelData(SgJsonData);
            G87_GameManager.Instance.WheelCtrl.SetWheelData(m_FakeWheelDataAry);
            FinishEnterGameOpening();
        }
        /// <summary>
        /// Same parsing as ReceiveInitData, but locked wilds are restored at once and completion is
        /// left to the delayed FinishRecovery.
        /// </summary>
        private void ReceiveRecoveryData(JSON JsonData)
        {
            var SgJsonData = JsonData.ToJSON("sg_map");
            ParseSpinTimes(SgJsonData);
            G87_GameManager.Instance.WildManager.ParseLockData(SgJsonData.ToJSON("4"));
            G87_GameManager.Instance.WildManager.RecoveryLockFreeGameWilds();
            ParseFakeWheelData(SgJsonData);
            G87_GameManager.Instance.WheelCtrl.SetWheelData(m_FakeWheelDataAry);
        }
        /// <summary>
        /// Parses one spin result and picks the scatter presentation. The award controller and the
        /// wheel manager get the same single-entry result list, so the spinning wheels stop on the
        /// result being awarded.
        /// </summary>
        private void ReceiveProcessData(JSON JsonData)
        {
            var SgJsonData = JsonData.ToJSON("sg_map");
            ParseSpinTimes(SgJsonData);
            G87_GameManager.Instance.WildManager.ParseLockData(SgJsonData.ToJSON("4"));
            // 輪帶結果
            m_ResultArgs = MainGameHostEx.MonoRef.ParseWheelResultData(SgJsonData.ToJSON("2"));
            // use_retrigger
            m_IsRetrigger = false;
            // Key "5" is optional; when it is absent the spin counts as no retrigger.
            if (SgJsonData.fields.ContainsKey("5")) {
                m_IsRetrigger = SgJsonData.ToBoolean("5");
            }
            // ScatterArgs
            if (m_IsRetrigger) {
                MainGameHostEx.MonoRef.GetSpecialGameAgent.SetRetrigger(IsNeedAlarm, false);
                G87_GameManager.Instance.SymbolShowCtrl.ShowScattersAnim();
            } else if (m_ResultArgs.ScatterAry != null && m_ResultArgs.ScatterAry.Count > 0) {
                G87_GameManager.Instance.SymbolShowCtrl.ShowScattersAnim();
                // Clearing it after the scatter animation makes the ScatterAry check in
                // CheckAllWildSolid false for this spin.
                m_ResultArgs.ScatterAry = null;
            } else {
                G87_GameManager.Instance.SymbolShowCtrl.EnterFreeGameSetting();
            }
            // 贏分
            var ThisWinValue = JsonData.ToDouble("this_win_amount");
            m_TotalWinValue = JsonData.ToDouble("total_win_amount");
            m_WinType = (SlotGameEx.WinType)JsonData.ToInt("win_type");
            // Strips are reloaded only on END, for AfterHideWinBoard to restore when leaving.
            if (m_SGStatus == SlotGameEx.SpecialGameState.END) {
                ParseFakeWheelData(SgJsonData);
            }
            List<SlotGameEx.WheelBlockResultArgs> ResultAry = new List<SlotGameEx.WheelBlockResultArgs>();
            ResultAry.Add(m_ResultArgs);
            m_AwardCtrl.Init(ThisWinValue, m_TotalWinValue, m_WinType, ResultAry);
            m_WheelManager.SpinRequest(ResultAry);
        }
        private void ParseSpinTimes(JSON SgJsonData)
        {
            m_CurrentSpinTimes = SgJsonData.ToInt("0");
            m_TotalSpinTimes = SgJsonData.ToInt("1");
        }
        /// <summary>
        /// Converts the counts into the value the base bar shows, TotalTimes - CurrentTimes + 1.
        /// Current 3 of total 10 shows 8, and current 1 shows the full 10.
        /// </summary>
        protected override void SetFreeGameBar(int CurrentTimes, int TotalTimes)
        {
            int ShowTimes = TotalTimes - CurrentTimes + 1;
            base.SetFreeGameBar(ShowTimes, TotalTimes);
        }
        /// <summary>
        /// Reads keys "0" to Count-1 in order and skips a missing key, so with keys "0" and "2" the
        /// Count is 2 and only "0" is read. The list is reused and cleared on each call.
        /// </summary>
        private void ParseFakeWheelData(JSON SgJsonData)
        {
            JSON FakeWheelJson = SgJsonData.ToJSON("3");

            if (m_FakeWheelDataAry == null) {
                m_FakeWheelDataAry = new List<Int16[]>();
            }
            m_FakeWheelDataAry.Clear();
            for (int i = 0, max_i = FakeWheelJson.fields.Count; i < max_i; i++)
            {
                string s_i = "" + i;
                if(FakeWheelJson.fields.ContainsKey(s_i)) {
                    Int16[] WheelDataAry = FakeWheelJson.ToArray<Int16>(s_i);
                    m_FakeWheelDataAry.Add(WheelDataAry);
                }
            }
        }
        private void ShowInfoBoard()
        {
            m_InfoBoard.ShowBoard();
        }
        private void CheckBeginShowComplete()
        {
            SendFeverCommand(null);
        }
        /// <summary>
        /// Each spin resets the lock show time and makes wilds translucent. Both wheel events are
        /// rebound with -= then += so a handler is never attached twice.
        /// </summary>
        private void WheelSpin()
        {
            m_WildLockedShowSec = 0f;
            PlayBGM();
            G87_GameManager.Instance.WildManager.AllBeTranslucent();
            G87_GameManager.Instance.WheelCtrl.Event_SingleWheelStopped -= OnOneWheelStopped;
            G87_GameManager.Instance.WheelCtrl.Event_SingleWheelStopped += OnOneWheelStopped;
            m_WheelManager.Event_Finished -= OnWheelAllFinished;
            m_WheelManager.Event_Finished += OnWheelAllFinished;
            m_WheelManager.Spin();
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
            SendFeverCommand(null);
        }
        /// <summary>
        /// Keeps the maximum, not the sum: wheels reporting 0.6 s and 1.2 s give a 1.2 s wait.
        /// </summary>
        private void LockWildsPerWheel(int WheelIndex)
        {
            var ThisShowSec = G87_GameManager.Instance.WildManager.LockFreeGameWilds(WheelIndex);
            if (m_WildLockedShowSec < ThisShowSec) {
                m_WildLockedShowSec = ThisShowSec;
            }
        }
        private void AfterWheelsAllStopped()
        {
            m_WheelManager.Event_Finished -= OnWheelAllFinished;
            WildChange();
        }
        private void WildChange()
        {
            float TempDelay = 0f;
            // Times at or below 0.001 s count as zero, so the award step is not delayed by a
            // negligible wait.
            if (m_WildLockedShowSec > 0.001f) {
                TempDelay = m_WildLockedShowSec;
            }
            if (TempDelay > 0) {
                DOVirtual.DelayedCall(TempDelay, CheckAllWildSolid).SetId(c_ProcessDelayKey);
            } else {
                CheckAllWildSolid();
            }
        }
        /// <summary>
        /// A no-win result goes straight on, and so does a win whose only bingo line has symbol ID
        /// 2 while ScatterAry is still set. Any other win turns the wilds solid and waits 0.2 s
        /// first. ScatterAry is non-null here only after a retrigger or when it was an empty list,
        /// because ReceiveProcessData clears it otherwise.
        /// </summary>
        private void CheckAllWildSolid()
        {
            m_IsNeedSetWildShow = false;
            if (m_WinType != SlotGameEx.WinType.NoWin) {
                // 如果沒有得分就不轉Scatter了
                m_IsNeedSetWildShow = true;
                if (m_ResultArgs.ScatterAry != null && m_ResultArgs.BingoArgsList.Count == 1) {
                    // 只有一條得分線了
                    // 如果那條線還是Scatter線，就不跳了，因為上一個Spin已經跳過了
                    m_IsNeedSetWildShow = (m_ResultArgs.BingoArgsList[0].SymbolID != 2);
                }
                if (m_IsNeedSetWildShow) {
                    // 需要跳，表示會有得分動畫，要等一下才會開始
                    // 因為會同時開始Bounce，會非常閃
                    G87_GameManager.Instance.WildManager.AllBeSolid();
                    DOVirtual.DelayedCall(0.2f, SetBeforeAwardShow).SetId(c_ProcessDelayKey);
                }
            }
            // 如果沒有得分的時候就還沒有得分動畫，就直接跳
            if (m_WinType == SlotGameEx.WinType.NoWin || !m_IsNeedSetWildShow) {
                SetBeforeAwardShow();
            }
        }
        /// <summary>
        /// Hands control to the award display through FinishedToShowAward, after the wild setup
        /// when the flag asks for it.
        /// </summary>
        private void SetBeforeAwardShow()
        {
            if (m_IsNeedSetWildShow) {
                // 要先做完設定，才能開始結算。
                G87_GameManager.Instance.WildManager.BeforeAwardShowSetting();
            }
            FinishedToShowAward();
        }
        /// <summary>
        /// Stops music, clears awards and every wild, then shows the total win; the board's hide
        /// event leads to AfterHideWinBoard.
        /// </summary>
        private void ShowWinBoard()
        {
             // Free Game 結束轉場
            StopBGM();
            m_AwardCtrl.Reset();
            G87_GameManager.Instance.WildManager.ClearAll();
            m_WinBoard.ShowBoard(m_TotalWinValue);
        }
        /// <summary>
        /// Puts the END strips back on the wheels, fades the scenery out, drops the alarm handler
        /// and ends the special game.
        /// </summary>
        private void AfterHideWinBoard()
        {
            G87_GameManager.Instance.WheelCtrl.SetWheelData(m_FakeWheelDataAry);
            ShowMainGameScenery();
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnAlarming;
            FinishSpecialGame();
        }
        private void ShowFreeGameScenery()
        {
            m_BGCanvasGroup.DOFade(1, 0.5f).SetId(c_FreeGameShowTweenKey);
            m_FGCanvasGroup.DOFade(1, 0.5f).SetId(c_FreeGameShowTweenKey);
        }
        private void ShowFreeGameSceneryOnRecovery()
        {
            m_BGCanvasGroup.alpha = 1;
            m_FGCanvasGroup.alpha = 1;
        }
        private void ShowMainGameScenery()
        {
            m_BGCanvasGroup.DOFade(0, 0.5f).SetId(c_FreeGameShowTweenKey);
            m_FGCanvasGroup.DOFade(0, 0.5f).SetId(c_FreeGameShowTweenKey);
        }
        private void OnOneWheelStopped(int CtrlIndex, int WheelIndex, UGUI_SymbolEx[] SymbolAry)
        {
            LockWildsPerWheel(WheelIndex);
        }
        /// <summary>
        /// Unbinds both wheel events, so no stop event reaches LockWildsPerWheel until WheelSpin
        /// binds them again.
        /// </summary>
        private void OnWheelAllFinished()
        {
            G87_GameManager.Instance.WheelCtrl.Event_SingleWheelStopped -= OnOneWheelStopped;
            m_WheelManager.Event_Finished -= OnWheelAllFinished;
            AfterWheelsAllStopped();
        }
        private void OnHideInfoBoard()
        {
             // 顯示開始動畫..。會有Fever
            CheckBeginShowComplete();
        }
        /// <summary>
        /// Checks wheels 1 and 2 only. Each visible symbol with an ID above 0 whose row (index + 1)
        /// holds a locked wild has that wild hidden and the scatter opened there. Nothing happens
        /// when the wheel controller returns no list.
        /// </summary>
        private void OnAlarming()
        {
            List<Int16[]> RealDataAry = G87_GameManager.Instance.WheelCtrl.GetShowSpecialSymbolIDList();
            if (RealDataAry != null) {
                for (int WIndex = 1; WIndex < 3; WIndex++) {
                    for (int SIndex = 0; SIndex < G87_GameManager.Instance.WheelCtrl.WheelAry[WIndex].VisibleSymbolAmount; SIndex++) {
                        short TheID = RealDataAry[WIndex][SIndex];
                        if (TheID > 0) {
                            if (G87_GameManager.Instance.WildManager.CheckWildLocked(WIndex, SIndex + 1)) {
                                G87_GameManager.Instance.WildManager.OneWildBeHide(WIndex, SIndex + 1);
                                G87_GameManager.Instance.SymbolShowCtrl.OpenScatter(WIndex, SIndex + 1);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Moves the bar on by one spin: with current 3 of total 10 the bar gets 7 instead of 8.
        /// </summary>
        private void OnRetriggerParticleFlyEnd()
        {
            SetFreeGameBar(m_CurrentSpinTimes + 1, m_TotalSpinTimes);
        }
        private void OnHideRetriggerBoard()
        {
            NextProcess();
        }
        private void OnHideWinBoard()
        {
            AfterHideWinBoard();
        }
        /// <summary>
        /// True while music is lowered, so TweenBGMHigher only raises volume after a lowering.
        /// </summary>
        private bool m_IsMusicLower = false;
        private AudioSource m_Music;
        /// <summary>
        /// Music starts only when none is held; the two static award events are subscribed in the
        /// same branch, so they are added once per start.
        /// </summary>
        private void PlayBGM()
        {
            if (m_Music == null) {
                m_IsMusicLower = false;
                m_Music = SlotAudioManager.Instance.PlayLoop("sg_music");
                AwardControllerEx.s_StartShowBingoEvent += OnTweenBGMLower;
                AwardControllerEx.s_BeforeDoBingoAlarm += OnTweenBGMLower;
                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            }
        }
        /// <summary>
        /// Unsubscribes first, then fades from the current volume to 0.01 over 0.25 s before
        /// stopping; m_Music stays set until that fade callback clears it.
        /// </summary>
        private void StopBGM()
        {
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;
            if (SlotAudioManager.Instance != null && m_Music != null) {
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0.01f, 0.25f,
                    () => {
                        SlotAudioManager.Instance.Stop(m_Music);
                        m_Music = null;
                    }
                );
            }
        }
        private void SetBGMLower()
        {
            if (m_Music != null) {
                m_IsMusicLower = true;
                m_Music.volume = 0.2f;
            }
        }
        private void OnTweenBGMLower()
        {
            // Bingo events drop the music to silence over 0.8 s.
            TweenBGMLower(0, 0.8f);
        }
        public void TweenBGMLower(float VolumeValue = 0, float TweenTime = 0.5f)
        {
            if (m_Music != null) {
                m_IsMusicLower = true;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, VolumeValue, TweenTime);
            }
        }
        public void TweenBGMHigher(float TweenTime = 0.5f)
        {
            // Volume goes back to full (1) only if it was lowered.
            if (m_Music != null && m_IsMusicLower) {
                m_IsMusicLower = false;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1, TweenTime);
            }
        }
    }
}
