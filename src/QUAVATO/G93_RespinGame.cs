/*
 * Runs a respin special game. GetRequest dispatches on "sg_state". INIT stores the lock positions
 * and shows the respin board, then finishes the opening. PROCESS and END parse the wheel result,
 * prepare the award controller and ask the wheel manager to spin. DoProcess spins the unlocked
 * wheels through RespinCtrl; once the wheels stop, the award is shown. DoAfterShowAward then
 * either calls End or replays the respin board before continuing. End shows a jackpot and can
 * queue a follow-on special game. The class also owns a looping music track that award events
 * lower.
 */
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

namespace QUAVATO {
    public class G93_RespinGame : SpecialGameBase {
        [Header("Controller")]
        [SerializeField]
        private WheelsBlockManagerEx m_WheelManager;
        [SerializeField]
        private AwardControllerEx m_AwardCtrl;
        private QUAVATO.SlotGameEx.SpecialGameState m_SGStatus;
        private double m_TotalWinValue;
        private QUAVATO.SlotGameEx.WinType m_WinType;
        /// <summary>
        /// The "sg_map" of an END reply, or null after any other processed reply. End reads it.
        /// </summary>
        private JSON m_EndJsonData;
        private List<QUAVATO.SlotGameEx.WheelBlockResultArgs> m_WheelBlockResultArgsList;
        private AudioSource m_Music;
        /// <summary>
        /// True once the volume has been lowered. TweenBGMHigher only raises it while this is set.
        /// </summary>
        private bool m_IsMusicLower;
        public G93_RespinGame() { }
        public override void EnterSpecialGameOpening(JSON JsonData) {
            IsExecuting=true;
            m_AwardCtrl.Reset();
            // The opening is not finished here. FinishEnterGameOpening is called from
            // OnRespinBoardEnd once the INIT board has been shown.
            SendFeverCommand();
        }
        public override void Recovery(JSON JsonData) {
            IsExecuting=true;
            // Recovery restores the lock frames directly, without the board animation.
            ReceiveRecoveryData(JsonData);
        }
        public override void DoProcess() {
            // Locked wheels are marked and the free wheels started before the command is sent.
            // ReceiveProcessData later hands the results to the wheel manager.
            WheelSpin();
            SendFeverCommand();
        }
        public override void DoAfterShowAward() {
            // END ends after 0.5s. Otherwise the board is replayed after 0.8s, and its callback
            // reaches FinishedDoAfterProcess 0.5s later through NextProcess.
            if(m_SGStatus==SlotGameEx.SpecialGameState.END) {
                DOVirtual.DelayedCall(0.5f,End).SetId("G93ProcessTween");
            }
            else {
                m_AwardCtrl.Reset();
                DOVirtual.DelayedCall(0.8f,ShowGreenDaruma).SetId("G93ProcessTween");
            }
        }
        private void ShowGreenDaruma() {
            // Dips the music to 0.1 over 0.1s while the board plays. The next PlayBGM raises it
            // again because m_Music is already set.
            TweenBGMLower(0.1f,0.1f);
            G93_GameManager.Instance.RespinCtrl.ShowRespinBoard(OnRespinBoardNextEnd);
        }
        private void NextProcess() {
            DOVirtual.DelayedCall(0.5f,FinishedDoAfterProcess).SetId("G93ProcessTween");
        }
        private void End() {
            StopBGM();
            if(m_EndJsonData!=null) {
                // A value of -1 finishes at once. A larger value clears the frames and prefabs,
                // shows the jackpot after 1s and finishes in OnShowJackpotComplete.
                var m_RGFinalMGType = m_EndJsonData.ToInt("100");
                if(m_RGFinalMGType>-1) {
                    m_AwardCtrl.Reset();
                    G93_GameManager.Instance.SymbolShowCtrl.ClearGreenFrames();
                    G93_GameManager.Instance.SymbolShowCtrl.ClearAllPrefab();
                    DOVirtual.DelayedCall(1f,ShowJackpot).SetId("G93ProcessTween");
                }
                if(m_EndJsonData.fields.ContainsKey("10")) {
                    JSON t=m_EndJsonData.ToJSON("10");
                    var daGameStatusArgs=new SlotGameEx.GameStatusArgs();
                    daGameStatusArgs.SGState=(SlotGameEx.SpecialGameState)t.ToInt("sg_state");
                    daGameStatusArgs.SpecialGameID=t.ToInt("sg_id");
                    daGameStatusArgs.SpecialGameJsonData=t.ToJSON("data");
                    // A follow-on game in INIT state is queued with the agent and flagged to
                    // return to the main game to show its award. The award controller then gets
                    // this game's total win.
                    if(daGameStatusArgs.SGState==SlotGameEx.SpecialGameState.INIT) {
                        G93_GameManager.Instance.SymbolShowCtrl.ClearAllPrefab();
                        var da = MainGameHostEx.MonoRef.ParseWheelResultData(t);
                        // End is reached only after an END reply, which has gone through
                        // ReceiveProcessData and created this list.
                        m_WheelBlockResultArgsList.Clear();
                        m_WheelBlockResultArgsList.Add(da);
                        for(var i = 0;i<9;i++) {
                            if(da.ScatterAry[i][0]==1) {
                                G93_GameManager.Instance.SymbolShowCtrl.SetTargetSymbolShowInfo(i,1);
                            }
                        }
                        MainGameHostEx.MonoRef.GetSpecialGameAgent.SetRequest(daGameStatusArgs);
                        MainGameHostEx.MonoRef.GetSpecialGameAgent.SetNeedBackToMGToShowAward();
                        m_AwardCtrl.Init(0,m_TotalWinValue,SlotGameEx.WinType.NoWin,m_WheelBlockResultArgsList,daGameStatusArgs);
                    }
                }
                if(m_RGFinalMGType==-1)
                    FinishSpecialGame();
            }
            else {
                FinishSpecialGame();
            }
        }
        private void ShowJackpot() {
            G93_GameManager.Instance.InGameJPCtrl.ShowGetJackpot(m_EndJsonData.ToInt("100"),m_EndJsonData.ToDouble("101"),m_TotalWinValue,m_EndJsonData.ToArray<short>("102"),OnShowJackpotComplete);
        }
        public override void GetRequest(JSON JsonData) {
            m_SGStatus=(SlotGameEx.SpecialGameState)JsonData.ToInt("sg_state");
            // Any other state is ignored.
            switch(m_SGStatus) {
                case SlotGameEx.SpecialGameState.INIT:
                    ReceiveInitData(JsonData);
                    break;
                case SlotGameEx.SpecialGameState.PROCESS:
                case SlotGameEx.SpecialGameState.END:
                    ReceiveProcessData(JsonData);
                    break;
            }
        }
        private void ReceiveInitData(JSON JsonData) {
            JSON t = JsonData.ToJSON("sg_map");
            // The "50" array is the set of wheel indices that RespinCtrl locks.
            G93_GameManager.Instance.RespinCtrl.SetData(t.ToArray<short>("50"));
            G93_GameManager.Instance.RespinCtrl.ShowRespinBoard(OnRespinBoardEnd);
            MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
        }
        private void ReceiveRecoveryData(JSON JsonData) {
            JSON t = JsonData.ToJSON("sg_map");
            G93_GameManager.Instance.RespinCtrl.SetData(t.ToArray<short>("50"));
            G93_GameManager.Instance.RespinCtrl.ShowLocked();
            FinishRecovery();
        }
        private void ReceiveProcessData(JSON JsonData) {
            JSON t = JsonData.ToJSON("sg_map");
            var da = MainGameHostEx.MonoRef.ParseWheelResultData(t.ToJSON("2"));
            m_TotalWinValue=JsonData.ToDouble("total_win_amount");
            var ThisWinValue = JsonData.ToDouble("this_win_amount");
            // For END, the "101" amount is taken out of the total given to the award controller,
            // while ShowJackpot passes the full total. For example, a total of 500 with "101" at
            // 200 gives the award controller 300 and the jackpot display 500.
            var BaseTotalWinValue = m_TotalWinValue;
            if(m_WheelBlockResultArgsList==null) {
                m_WheelBlockResultArgsList=new List<SlotGameEx.WheelBlockResultArgs>();
            }
            m_WheelBlockResultArgsList.Clear();
            m_WheelBlockResultArgsList.Add(da);
            G93_GameManager.Instance.RespinCtrl.SetData(t.ToArray<short>("50"));
            if(m_SGStatus==SlotGameEx.SpecialGameState.END) {
                m_EndJsonData=t;
                BaseTotalWinValue-=t.ToDouble("101");
                // In END, the win amount and win type come from "9" and "8" of the map rather than
                // from the top-level reply.
                ThisWinValue=t.ToDouble("9");
                m_WinType=(SlotGameEx.WinType)t.ToInt("8");
            }
            else {
                m_EndJsonData=null;
                m_WinType=(SlotGameEx.WinType)JsonData.ToInt("win_type");
            }
            // This award setup runs before the spin request, so the award is ready when
            // AfterWheelsAllStopped calls FinishedToShowAward.
            m_AwardCtrl.Init(ThisWinValue,BaseTotalWinValue,m_WinType,m_WheelBlockResultArgsList);
            m_WheelManager.SpinRequest(m_WheelBlockResultArgsList);
        }
        private void WheelSpin() {
            m_AwardCtrl.Reset();
            PlayBGM();
            // Removing the handler first keeps it registered exactly once across repeated respins.
            m_WheelManager.Event_Finished-=OnWheelManagerFinished;
            m_WheelManager.Event_Finished+=OnWheelManagerFinished;
            G93_GameManager.Instance.RespinCtrl.WheelSpin();
        }
        private void AfterWheelsAllStopped() {
            // Removed once the wheels stop, so the handler runs once per spin.
            m_WheelManager.Event_Finished-=OnWheelManagerFinished;
            if(m_SGStatus==SlotGameEx.SpecialGameState.END)
                G93_GameManager.Instance.RespinCtrl.ClearAll();
            FinishedToShowAward();
        }
        // Event
        private void OnRespinBoardEnd() {
            FinishEnterGameOpening();
        }
        private void OnRespinBoardNextEnd() {
            NextProcess();
        }
        private void OnWheelManagerFinished() {
            AfterWheelsAllStopped();
        }
        private void OnShowJackpotComplete() {
            FinishSpecialGame();
        }
        private void PlayBGM() {
            // The first call starts the loop, lowers it on award events and pauses the main-game
            // music. Later calls only restore the volume if it was lowered.
            if(m_Music==null) {
                m_IsMusicLower=false;
                m_Music=SlotAudioManager.Instance.PlayLoop("rg_music");
                AwardControllerEx.s_StartShowBingoEvent+=OnTweenBGMLower;
                AwardControllerEx.s_BeforeDoBingoAlarm+=OnTweenBGMLower;
                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            }
            else {
                TweenBGMHigher();
            }
        }
        private void StopBGM() {
            // Unsubscribed before the null checks so the static award events stop calling this
            // instance even when no music is playing.
            AwardControllerEx.s_StartShowBingoEvent-=OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm-=OnTweenBGMLower;
            if(SlotAudioManager.Instance!=null) {
                if(m_Music!=null) {
                    // Fades to 0.01 over 0.25s, then stops the track and clears m_Music so the
                    // next PlayBGM starts a fresh loop.
                    SlotAudioManager.Instance.VolumeMoveTowards(m_Music,m_Music.volume,0.01f,0.25f,() => {
                        SlotAudioManager.Instance.Stop(m_Music);
                        m_Music=null;
                    });
                }
            }
        }
        private void SetBGMLower() {
            if(m_Music!=null) {
                m_IsMusicLower=true;
                m_Music.volume=0.2f;
            }
        }
        private void OnTweenBGMLower() {
            TweenBGMLower();
        }
        /// <summary>
        /// With the defaults used by the award events, the volume moves to 0.1 over 0.5s.
        /// </summary>
        public void TweenBGMLower(float VolumeValue=0.1f, float TweenTime=0.5f) {
            if(m_Music!=null) {
                m_IsMusicLower=true;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music,m_Music.volume,VolumeValue,TweenTime);
            }
        }
        public void TweenBGMHigher(float TweenTime=0.15f) {
            // Raises the volume back to full only after a lowering, so a track at normal volume is
            // left untouched.
            if(m_Music!=null&&m_IsMusicLower) {
                m_IsMusicLower=false;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music,m_Music.volume,1,TweenTime);
            }
        }
    }
}
