/*
 * Runs a jackpot special game. Opening and recovery only mark the game as executing and finish at
 * once, and DoProcess sends the fever command. GetRequest pauses the main-game music, resets the
 * award controller and keeps the reply's "sg_map" object. It then hands values from that object to
 * the in-game jackpot controller. When the jackpot display calls back, any nested "10" object is
 * queued as the next special game before this one finishes.
 */
using System.Collections.Generic;

namespace QUAVATO {
    public class G93_JackpotGame : SpecialGameBase {
        private JSON m_EndJsonData;
        public G93_JackpotGame() { }
        public override void EnterSpecialGameOpening(JSON JsonData) {
            IsExecuting=true;
            FinishEnterGameOpening();
        }
        public override void Recovery(JSON JsonData) {
            IsExecuting=true;
            FinishRecovery();
        }
        public override void DoProcess() {
            SendFeverCommand();
        }
        public override void DoAfterShowAward() {
        }
        public override void GetRequest(JSON JsonData) {
            MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            MainGameHostEx.MonoRef.GetAwardController.Reset();
            // The map must be kept in a field because OnShowJackpotComplete reads it later, after
            // the jackpot display has finished.
            m_EndJsonData=JsonData.ToJSON("sg_map");
            G93_GameManager.Instance.InGameJPCtrl.ShowGetJackpot(m_EndJsonData.ToInt("100"),m_EndJsonData.ToDouble("101"),JsonData.ToDouble("total_win_amount"),m_EndJsonData.ToArray<short>("102"),OnShowJackpotComplete);
        }
        private void OnShowJackpotComplete() {
            if(m_EndJsonData.fields.ContainsKey("10")) {
                JSON t=m_EndJsonData.ToJSON("10");
                var daGameStatusArgs=new SlotGameEx.GameStatusArgs();
                daGameStatusArgs.SGState=(SlotGameEx.SpecialGameState)t.ToInt("sg_state");
                daGameStatusArgs.SpecialGameID=t.ToInt("sg_id");
                daGameStatusArgs.SpecialGameJsonData=t.ToJSON("data");
                var da=MainGameHostEx.MonoRef.ParseWheelResultData(t);
                var daList=new List<SlotGameEx.WheelBlockResultArgs>();
                daList.Add(da);
                // Each of the nine wheels whose ScatterAry entry starts with 1 gets target show
                // info, ahead of the queued game.
                for(var i=0;i<9;i++) {
                    if(da.ScatterAry[i][0]==1) {
                        G93_GameManager.Instance.SymbolShowCtrl.SetTargetSymbolShowInfo(i,1);
                    }
                }
                MainGameHostEx.MonoRef.GetSpecialGameAgent.SetRequest(daGameStatusArgs);
                // The award controller starts with zero win and NoWin, so it carries only the
                // parsed wheel result and the queued status.
                MainGameHostEx.MonoRef.GetAwardController.Init(0,0,SlotGameEx.WinType.NoWin,daList,daGameStatusArgs);
            }
            // Runs whether or not "10" was present.
            FinishSpecialGame();
        }
    }
}
