using System;
using System.Collections.Generic;
using QUAVATO.SlotGameEx;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Runs the special games (SpecialGameBase children) for MainGameHostEx. Requests from the
    /// server (game_state) wait in a list until MainGameHostEx reaches their enter timing; the
    /// running games form a stack, so a game triggered inside another (a feature inside a free
    /// game) runs on top and the lower one resumes after it. When the last game ends, the main
    /// game is told where to go on through Evnet_BackToMaingameMode.
    /// </summary>
    public class SpecialGameAgent : MonoBehaviour
    {
        public enum SGProcessStatus
        {
            None = 0,
            EnterOpening,
            Recovery,
            DoProcess,
            ShowAward,
            DoAfterShowAward,
            Finish,
        }

        //自訂進入特殊遊戲的提示 (sg_id, 特殊遊戲資料, 進入callback)
        public static Action<int, JSON, Action> s_CustomEnterSGMessage;

        public Action<SpecialGameEndProcess> Evnet_BackToMaingameMode;

        private class SGRequest
        {
            public GameStatusArgs Args;
            public bool IsRecovery;
        }

        private SpecialGameBase[] m_SpecialGames = new SpecialGameBase[0];
        //等待進入的特殊遊戲
        private List<SGRequest> m_WaitList = new List<SGRequest>();
        //執行中的特殊遊戲，最後一個為目前的
        private List<SpecialGameBase> m_RunList = new List<SpecialGameBase>();

        private SpecialGameEndProcess m_EndProcess = SpecialGameEndProcess.Normal;
        private bool m_IsRetriggerAlarm;
        private bool m_IsRetriggerClickStart;
        private SpecialGameBase m_AwardGame;
        //等待按下開始鈕後進入
        private Action m_WaitStartAction;

        /// <summary>
        /// True while a special game runs.
        /// </summary>
        public bool NowSpecialGamePlayMode
        {
            get { return m_RunList.Count > 0; }
        }

        public void Init()
        {
            m_SpecialGames = GetComponentsInChildren<SpecialGameBase>(true);
            foreach (SpecialGameBase Game in m_SpecialGames)
                Game.SetAgent(this);
            m_WaitList.Clear();
            m_RunList.Clear();
            m_EndProcess = SpecialGameEndProcess.Normal;
        }

        private void OnDestroy()
        {
            AwardControllerEx.s_FinishEvent -= OnAwardFinish;
            SlotGDK.Instance.Event_ClickSpGameStartBtn -= OnClickStart;
        }

        #region 請求
        /// <summary>
        /// Queues the special game a reply asks for (sg_state INIT or RECOVERY); other states are
        /// handled by the running game itself.
        /// </summary>
        public void SetRequest(GameStatusArgs Args)
        {
            if (Args == null)
                return;
            if (Args.SGState == SpecialGameState.INIT)
                AddRequest(Args, false);
            else if (Args.SGState == SpecialGameState.RECOVERY)
                AddRequest(Args, true);
        }

        /// <summary>
        /// Queues a game to resume (start data or a game handing over); returns when it enters.
        /// </summary>
        public SpecialGameEnterTiming SetRecovery(GameStatusArgs Args)
        {
            AddRequest(Args, true);
            SpecialGameBase Game = FindGame(Args.SpecialGameID);
            return Game != null ? Game.EnterTiming : SpecialGameEnterTiming.AfterShowAward;
        }

        private void AddRequest(GameStatusArgs Args, bool IsRecovery)
        {
            if (m_WaitList.Exists(r => r.Args.SpecialGameID == Args.SpecialGameID))
                return;
            m_WaitList.Add(new SGRequest { Args = Args, IsRecovery = IsRecovery });
        }

        public void SetRetrigger(bool IsNeedAlarm, bool IsClickStart = false)
        {
            m_IsRetriggerAlarm = IsNeedAlarm;
            m_IsRetriggerClickStart = IsClickStart;
        }

        public void SetNeedBackToMGToShowAward()
        {
            m_EndProcess = SpecialGameEndProcess.NeedShowAward;
        }

        public void SetNeedBackToMGToAfterShowAward()
        {
            m_EndProcess = SpecialGameEndProcess.NeedAfterShowAward;
        }
        #endregion

        #region 查詢
        public bool CheckReadyToEnterSpecialGame()
        {
            return m_WaitList.Count > 0;
        }

        /// <summary>
        /// sg_id of the next waiting game, -1 when none waits.
        /// </summary>
        public int CheckNextSpecialGame()
        {
            return m_WaitList.Count > 0 ? m_WaitList[0].Args.SpecialGameID : -1;
        }

        public bool CheckSpecialGameIsExist(int SGID)
        {
            return m_WaitList.Exists(r => r.Args.SpecialGameID == SGID) || m_RunList.Exists(g => g.SpecialGameID == SGID);
        }

        public bool CheckSpecialGameIsExecuting(int SGID)
        {
            return m_RunList.Exists(g => g.SpecialGameID == SGID && g.IsExecuting);
        }

        public int GetSpecialGameListCount()
        {
            return m_WaitList.Count + m_RunList.Count;
        }

        public bool IsNeedBingoAlarm()
        {
            if (m_IsRetriggerAlarm)
                return true;
            foreach (SGRequest Request in m_WaitList)
            {
                SpecialGameBase Game = FindGame(Request.Args.SpecialGameID);
                if (Game != null && Game.IsNeedAlarm && !Request.IsRecovery)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The bingo alarm started: the next game gets ready to enter.
        /// </summary>
        public void OnWhenSpecialAlarm()
        {
            // A retrigger that asks for the start button shows it with its alarm.
            if (m_IsRetriggerAlarm && m_IsRetriggerClickStart)
                ShowStartSpecialGameMessage();
            m_IsRetriggerAlarm = false;
            m_IsRetriggerClickStart = false;
            if (m_WaitList.Count > 0)
            {
                SpecialGameBase Game = FindGame(m_WaitList[0].Args.SpecialGameID);
                if (Game != null)
                    Game.PrepareEnterSpecialGameWhenAlarm();
            }
        }
        #endregion

        #region 進入
        /// <summary>
        /// Starts the first waiting game that enters at this timing. Returns false when none
        /// waits; otherwise EnterCallBack runs once the game actually starts (after the start
        /// button when one is needed), with true when it starts from the main game.
        /// </summary>
        public bool EnterSpecialGameMessage(SpecialGameEnterTiming Timing, Action<bool> EnterCallBack)
        {
            SGRequest Request = m_WaitList.Find(r =>
            {
                SpecialGameBase Game = FindGame(r.Args.SpecialGameID);
                return Game != null && Game.EnterTiming == Timing;
            });
            if (Request == null)
                return false;

            bool IsFromMainGame = m_RunList.Count == 0;
            EnterGame(Request, () =>
            {
                if (EnterCallBack != null)
                    EnterCallBack(IsFromMainGame);
            });
            return true;
        }

        /// <summary>
        /// Platform start button for a special game.
        /// </summary>
        public void ShowStartSpecialGameMessage()
        {
            if (SlotGDK.Instance.Event_ShowEnterSpecialGameBtn != null)
                SlotGDK.Instance.Event_ShowEnterSpecialGameBtn();
        }

        private void EnterGame(SGRequest Request, Action OnStarted)
        {
            m_WaitList.Remove(Request);
            SpecialGameBase Game = FindGame(Request.Args.SpecialGameID);
            JSON Data = Request.Args.SpecialGameJsonData ?? new JSON();

            Action Start = () =>
            {
                m_RunList.Remove(Game);
                m_RunList.Add(Game);
                if (OnStarted != null)
                    OnStarted();
                if (Request.IsRecovery)
                {
                    Game.NowFeverProcessStatus = SGProcessStatus.Recovery;
                    Game.Recovery(Data);
                }
                else
                {
                    Game.NowFeverProcessStatus = SGProcessStatus.EnterOpening;
                    Game.EnterSpecialGameOpening(Data);
                }
            };

            if (s_CustomEnterSGMessage != null)
            {
                s_CustomEnterSGMessage(Game.SpecialGameID, Data, Start);
            }
            else if (!Request.IsRecovery && Game.IsClickStartButtonToEnterGame)
            {
                m_WaitStartAction = Start;
                SlotGDK.Instance.Event_ClickSpGameStartBtn -= OnClickStart;
                SlotGDK.Instance.Event_ClickSpGameStartBtn += OnClickStart;
                ShowStartSpecialGameMessage();
            }
            else
            {
                Start();
            }
        }

        private void OnClickStart()
        {
            SlotGDK.Instance.Event_ClickSpGameStartBtn -= OnClickStart;
            Action Start = m_WaitStartAction;
            m_WaitStartAction = null;
            if (Start != null)
                Start();
        }
        #endregion

        #region 執行中的遊戲回報
        /// <summary>
        /// A NEXT_FEVER_EX reply for game SGID.
        /// </summary>
        public void ProcessExecutingRemote(int SGID, JSON JsonData)
        {
            SpecialGameBase Game = m_RunList.FindLast(g => g.SpecialGameID == SGID);
            if (Game == null)
                Game = FindGame(SGID);
            if (Game != null)
                Game.GetRequest(JsonData);
        }

        public void OnFinishEnterGameOpening(SpecialGameBase Game)
        {
            RunStep(Game, SGProcessStatus.DoProcess);
        }

        public void OnFinishRecovery(SpecialGameBase Game)
        {
            // A game recovered in the middle of its round can ask to go on after the award; a
            // game waiting to resume on top of it runs first.
            if (Game.NowFeverProcessStatus != SGProcessStatus.DoAfterShowAward)
                Game.NowFeverProcessStatus = SGProcessStatus.DoProcess;
            if (!EnterNestedGame())
                RunStep(Game, Game.NowFeverProcessStatus);
        }

        public void OnFinishedToShowAward(SpecialGameBase Game)
        {
            Game.NowFeverProcessStatus = SGProcessStatus.ShowAward;
            m_AwardGame = Game;
            AwardControllerEx.s_FinishEvent -= OnAwardFinish;
            AwardControllerEx.s_FinishEvent += OnAwardFinish;
            MainGameHostEx.MonoRef.GetAwardController.DoStart();
        }

        private void OnAwardFinish()
        {
            AwardControllerEx.s_FinishEvent -= OnAwardFinish;
            SpecialGameBase Game = m_AwardGame;
            m_AwardGame = null;
            if (Game != null)
                RunStep(Game, SGProcessStatus.DoAfterShowAward);
        }

        public void OnFinishedDoAfterProcess(SpecialGameBase Game)
        {
            Game.NowFeverProcessStatus = SGProcessStatus.DoProcess;
            if (!EnterNestedGame())
                RunStep(Game, SGProcessStatus.DoProcess);
        }

        public void OnFinishSpecialGame(SpecialGameBase Game)
        {
            Game.IsExecuting = false;
            Game.NowFeverProcessStatus = SGProcessStatus.Finish;
            m_RunList.Remove(Game);

            if (m_RunList.Count > 0)
            {
                // The game below goes on with the step it stopped at.
                SpecialGameBase Lower = m_RunList[m_RunList.Count - 1];
                RunStep(Lower, Lower.NowFeverProcessStatus);
                return;
            }

            SpecialGameEndProcess EndProcess = m_EndProcess;
            m_EndProcess = SpecialGameEndProcess.Normal;
            if (Evnet_BackToMaingameMode != null)
                Evnet_BackToMaingameMode(EndProcess);
        }

        private void RunStep(SpecialGameBase Game, SGProcessStatus Step)
        {
            Game.NowFeverProcessStatus = Step;
            if (Step == SGProcessStatus.DoAfterShowAward)
                Game.DoAfterShowAward();
            else
            {
                Game.NowFeverProcessStatus = SGProcessStatus.DoProcess;
                Game.DoProcess();
            }
        }

        /// <summary>
        /// A game requested while another runs starts on top of it.
        /// </summary>
        private bool EnterNestedGame()
        {
            SGRequest Request = m_WaitList.Find(r => FindGame(r.Args.SpecialGameID) != null);
            if (Request == null)
                return false;
            EnterGame(Request, null);
            return true;
        }
        #endregion

        private SpecialGameBase FindGame(int SGID)
        {
            return Array.Find(m_SpecialGames, g => g.SpecialGameID == SGID);
        }
    }
}
