using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using QUAVATO;
using QUAVATO.SlotGameEx;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // A SlotGameEx machine (SlotGDK + MainGameHostEx, its wheels, award and special-game agent) entered from the
    // start's slot run (the lobby's machine through its bet window, one spin), played through its down bar's buttons
    // (MachineHostEx's InputControllerEx) against the server stand-in's START_GAME_EX / SPIN_EX / NEXT_FEVER_EX.
    public class SlotTests : IDisposable
    {
        readonly StandInServer server = TestHost.Boot("slot");
        readonly Dictionary<string, List<JsonObject>> replies = new Dictionary<string, List<JsonObject>>();

        public SlotTests()
        {
            foreach (string cmd in new[] { "START_GAME_EX", "SPIN_EX", "NEXT_FEVER_EX" })
            {
                var handler = server.CmdHandlers[cmd];
                replies[cmd] = new List<JsonObject>();
                server.CmdHandlers[cmd] = (p, d) => { var r = handler(p, d); replies[cmd].Add(r); return r; };
            }
        }

        public void Dispose()
        {
            EngineHost.Reset();
            server.Dispose();
        }

        StandInServer.Player Player => server.FindPlayer(NetCnct.Instance.ArkID);
        static MainGameHostEx Machine => MainGameHostEx.MonoRef;
        static BottomBar Bar => UnityEngine.Object.FindObjectOfType<BottomBar>();

        /// <summary>The machine's next boards: the first reels hold only the given symbols (the server's strips for the machine the run entered).</summary>
        void Steer(int reels, params int[] strip)
        {
            Assert.Equal("dalverexWitchForest", DragonCtrl.s_sNowMachineID);
            server.SlotStrips[DragonCtrl.s_sNowMachineID] = StandInServer.DefaultStrips.Select((s, r) => r < reels ? strip : s).ToArray();
        }

        /// <summary>The machine is ready to spin again; a big win's share-win window is closed first (its close button).</summary>
        static bool Ready()
        {
            UnityEngine.Object.FindObjectOfType<BigWinMessage>()?.OnClickXButton();
            return Machine.NowGameStatus == MainGameHostEx.GameStatus.ReadyToSpin;
        }

        static short[][] VisibleBoard()
        {
            var block = UnityEngine.Object.FindObjectOfType<WheelBlockControllerEx>();
            return Enumerable.Range(0, StandInServer.Reels).Select(r => Enumerable.Range(0, StandInServer.Rows)
                .Select(row => (short)block.GetTargetSymbolBySortedIndex(r, row + 1).SymbolInfo.SymbolID).ToArray()).ToArray();
        }

        [Fact]
        public void SpinStopsOnTheServersBoardAndShowsItsWin()
        {
            Steer(3, 7); // every payline pays 3 or more of a kind
            double coins = Player.Coin, bet = SlotGameDataEx.s_dTotalBetValue;
            Bar.OnSpinClick(null, EventArgs.Empty);
            Assert.Equal(MainGameHostEx.GameStatus.WaitForSpinRequestCallBack, Machine.NowGameStatus);
            Bar.OnSpinClick(null, EventArgs.Empty); // a second press while the wheels turn is ignored
            Assert.True(TestHost.Wait(() => replies["SPIN_EX"].Count == 1 && Ready()));

            var data = replies["SPIN_EX"][0];
            var block = data["wheel_blocks"][0];
            var sent = Enumerable.Range(0, StandInServer.Reels).Select(r => block["result_wheels"][r.ToString()].AsArray().Skip(1).Take(StandInServer.Rows).Select(v => (short)(int)v).ToArray()).ToArray();
            Assert.Equal(sent, VisibleBoard());
            double win = (double)data["this_win_amount"];
            Assert.True(win > 0);
            Assert.Equal(win, Bar.WinNumberCounter.dTargetNumber);
            Assert.Equal(coins - bet + win, Player.Coin);
            Assert.Equal(Player.Coin, UserData.Instance.m_dCoinNum);
            Assert.Single(replies["SPIN_EX"]);
        }

        // A spin whose win passes the big-win multiple (10 times the total bet: SPIN_EX's social_data.big_win_info)
        // opens the share-win window after the round with its type and amount, and counts toward the big-win goal; its close
        // takes the window's coupon (SHARE_COUPON). A small win (5 times the bet) opens none and counts nothing.
        [Fact]
        public void BigWinOpensTheShareWindowWithItsTypeAndAmountAndCountsForTheBigWinGoal()
        {
            var goals = SlotAchievementCalculator.Instance;
            double Left() => goals.SlotAchievementDataList.Single(g => g.m_Rule == SlotAchievementRule.BIG_WIN).m_dRemainder;
            Assert.True(TestHost.Wait(() => goals.SlotAchievementDataList.Any(g => g.m_Rule == SlotAchievementRule.BIG_WIN)));
            double left = Left(), bet = SlotGameDataEx.s_dTotalBetValue;
            server.SlotStrips[DragonCtrl.s_sNowMachineID] = new[] { 7, 7, 7, 3, 3 }.Select(id => new[] { id }).ToArray(); // three 7s on every payline
            Bar.OnSpinClick(null, EventArgs.Empty);
            BigWinMessage share = null;
            Assert.True(TestHost.Wait(() => (share = UnityEngine.Object.FindObjectOfType<BigWinMessage>()) != null));
            Assert.Equal(20 * bet, (double)replies["SPIN_EX"][0]["this_win_amount"]);
            Assert.Equal(("bigwin", (20 * bet).ToString("N0"), "Fantastic!"), (share.m_BigWinSp.mSprite.spriteName, share.m_WinCoinLabel.text, share.m_TitleLabel.text));
            Assert.Equal(left - 1, Left());
            TestHost.Answered(server, "SHARE_COUPON", share.OnClickXButton);
            Assert.True(TestHost.Wait(Ready));

            server.SlotStrips[DragonCtrl.s_sNowMachineID] = new[] { 3, 3, 3, 4, 5 }.Select(id => new[] { id }).ToArray(); // three 3s on every payline
            Bar.OnSpinClick(null, EventArgs.Empty);
            Assert.True(TestHost.Wait(() => replies["SPIN_EX"].Count == 2 && Machine.NowGameStatus == MainGameHostEx.GameStatus.ReadyToSpin));
            Assert.Equal(5 * bet, (double)replies["SPIN_EX"][1]["this_win_amount"]);
            Assert.Null(UnityEngine.Object.FindObjectOfType<BigWinMessage>());
            Assert.Equal(left - 1, Left());
        }

        // The down bar's spin button: a tap spins; a hold opens the auto-spin menu, whose count spins the machine that many
        // times (a SPIN_EX each) and then stands ready.
        [Fact]
        public void HoldingTheSpinButtonOpensTheAutoSpinMenuWhoseCountSpinsThatManyTimes()
        {
            server.SlotStrips[DragonCtrl.s_sNowMachineID] = new[] { 3, 4, 5, 6, 7 }.Select(id => new[] { id }).ToArray(); // boards that pay nothing
            var spin = (AutoPlayComboBtn)Bar.SpinButton;
            spin.OnPress(true);
            spin.OnPress(false);
            spin.OnClick();
            Assert.True(TestHost.Wait(() => replies["SPIN_EX"].Count == 1 && Ready()));
            var menu = Bar.GetComponentInChildren<AutoPlayTimesMenu>(true);
            spin.OnPress(true);
            Assert.True(TestHost.Wait(() => menu.gameObject.activeInHierarchy));
            spin.OnPress(false);
            spin.OnClick(); // the hold's release
            menu.GetComponentsInChildren<AutoPlayTimesItem>().Single(i => i.m_TimesLabel.text == "10").SendMessage("OnClick");
            Assert.True(TestHost.Wait(() => replies["SPIN_EX"].Count == 11 && Ready()));
            EngineHost.RunFrames(600);
            Assert.Equal(11, replies["SPIN_EX"].Count);
        }

        /// <summary>Presses spin on a board with 3 scatters: the free game is won, and the down bar shows its start button.</summary>
        void SpinIntoTheFreeGame()
        {
            Steer(3, 2, 7, 7); // every 3-row window of [2,7,7] holds one scatter: reels 0-2 give 3
            Bar.OnSpinClick(null, EventArgs.Empty);
            Assert.True(TestHost.Wait(() => Bar.StartButton.activeSelf));
            Assert.Equal(1, (int)replies["SPIN_EX"][0]["game_state"]["sg_state"]);
        }

        [Fact]
        public void ScattersStartTheFreeGameWhoseServerRoundsRunToItsTotal()
        {
            double coins = Player.Coin, bet = SlotGameDataEx.s_dTotalBetValue;
            SpinIntoTheFreeGame();
            Bar.OnStartClick();
            Assert.True(TestHost.Wait(() => Machine.GetNowPlayMode() == GamePlayMode.SpecialGame));
            Assert.True(TestHost.Wait(() => Machine.GetNowPlayMode() == GamePlayMode.Normal && Ready(), 20000));

            var fevers = replies["NEXT_FEVER_EX"];
            Assert.Equal(1 + StandInServer.FreeSpins, fevers.Count);
            Assert.Equal(3, (int)fevers[fevers.Count - 1]["sg_state"]);
            double freeWin = (double)fevers[fevers.Count - 1]["total_win_amount"];
            Assert.Equal(coins - bet + (double)replies["SPIN_EX"][0]["this_win_amount"] + freeWin, Player.Coin);
            Assert.Equal(freeWin, Bar.WinNumberCounter.dTargetNumber);
        }

        // The down bar's info button opens the machine's paytable, whose odds page shows the server's pay table
        // (START_GAME_EX's odds); its close button closes it.
        [Fact]
        public void InfoButtonOpensThePayTableWithTheServersOdds()
        {
            var board = Machine.GetComponentInChildren<GameInfoBoard>(true);
            Bar.OnInfoClick();
            Assert.True(board.gameObject.activeSelf);
            var seven = board.GetComponentsInChildren<GameInfoOddBox>(true).Single(b => b.OddIndex == 7);
            Assert.Equal(string.Join("\n", new[] { 4, 3, 2 }.Select(n => (n + 1) + "." + StandInServer.SlotOdds[7][n])), seven.ValueLabel.text);
            board.OnCloseClick();
            Assert.True(TestHost.Wait(() => !board.gameObject.activeSelf));
        }

        // The machine's start brings the player's goals (the BET goal this client bans is never reported); the
        // run's spin reached "000101", which synced at once and moved it to its next level. Each spin through the down bar
        // counts toward the SPIN goal and its win toward the WIN goal, and the syncs come at the server's update rate, each
        // carrying all progress since the last (also a spin just before it), in a signed pack.
        [Fact]
        public void AchievementGoalsCountEverySpinAndWinAndSyncAtTheServersRate()
        {
            var goals = SlotAchievementCalculator.Instance;
            Assert.True(TestHost.Wait(() => goals.SlotAchievementDataList.Any(g => g.m_sAchievementID == "000102")));
            var start = server.Achievements(Player);
            Assert.Equal(new[] { "000102", "000201", "000301", "000506" }, start.Keys.OrderBy(k => k));
            Assert.Equal((10, 10000), (start["000102"], start["000506"]));
            Assert.Equal(new[] { "000102", "000201", "000301" }, goals.SlotAchievementDataList.Select(g => g.m_sAchievementID).OrderBy(k => k));
            var synced = new List<(float time, JsonObject sent)>();
            var handler = server.CmdHandlers["UPDATE_ACHIEVEMENT_SCORE"];
            server.CmdHandlers["UPDATE_ACHIEVEMENT_SCORE"] = (p, d) => { lock (synced) synced.Add((Time.time, d)); return handler(p, d); };
            JsonNode Goal(int sync, string id) => synced[sync].sent["achi_data_pack"][0]["achi_data"]["all_achievement_data"].AsArray().Single(g => (string)g["sub_achievement_id"] == id);
            double Won(int spin) => (double)replies["SPIN_EX"][spin]["this_win_amount"];

            // Two spins, then the next sync; a third spin 2 s before the sync after it.
            server.SlotStrips[DragonCtrl.s_sNowMachineID] = new[] { 3, 3, 3, 4, 5 }.Select(id => new[] { id }).ToArray(); // three 3s on every payline
            for (int spin = 0; spin < 3; spin++)
            {
                if (spin == 2) Assert.True(TestHost.Wait(() => synced.Count == 1 && goals.SyneTimer <= 2));
                Bar.OnSpinClick(null, EventArgs.Empty);
                Assert.True(TestHost.Wait(() => replies["SPIN_EX"].Count == spin + 1 && Ready()));
            }
            Assert.True(TestHost.Wait(() => synced.Count >= 2 && server.Achievements(Player)["000102"] == 7));
            Assert.InRange(synced[1].time - synced[0].time, server.AchievementUpdateRate - 0.1f, server.AchievementUpdateRate + 1.1f);
            Assert.Equal((2.0, Won(0) + Won(1)), ((double)Goal(0, "000102")["delta_score"], (double)Goal(0, "000201")["delta_score"]));
            Assert.Equal((1.0, Won(2)), ((double)Goal(1, "000102")["delta_score"], (double)Goal(1, "000201")["delta_score"]));
            Assert.Equal(start["000201"] - Won(0) - Won(1) - Won(2), server.Achievements(Player)["000201"]);
            Assert.True(TestHost.Wait(() => goals.SlotAchievementDataList.All(g => g.m_dRemainder == server.Achievements(Player)[g.m_sAchievementID])));

            var pack = synced[1].sent["achi_data_pack"][0];
            var achi = pack["achi_data"];
            string signed = string.Concat(achi["all_achievement_data"].AsArray().Select(g => (string)g["sub_achievement_id"] + (double)g["remainder"] + (bool)g["is_max_level"] + (double)g["delta_score"]));
            Assert.Equal(BaseFunc_Crypt.encodeRequest(signed + NetCnct.Instance.ArkID + (int)(double)achi["ts"], null), (string)pack["signature"]);
            Assert.Equal(NetCnct.Instance.ArkID, (string)achi["user_id"]);
        }

        // The run's spin reached "000101": the machine showed its banner (the HUD manager's), with the goal's title and text.
        [Fact]
        public void AReachedGoalShowsItsBannerInTheMachine()
        {
            AchievementHUD banner = null;
            Assert.True(TestHost.Wait(() => (banner = HUDManager.Instance.GetComponentsInChildren<AchievementHUD>(true).SingleOrDefault()) != null));
            var goal = AchievementDataCenter.Instance.GetDetailData("000101", new AchievementDetailData());
            Assert.Equal(("MACHINE_ACHIEVEMENT_HUD", goal.m_sTitle, goal.m_sContent), (banner.name, banner.m_Title.text, banner.m_Content.text));
        }

        // Leaving (the top bar's back button) while the free game waits for its start, and entering the machine again
        // from the lobby (its bet window): START_GAME_EX's game_state (sg_state 4, RECOVERY) resumes the free game at
        // the spins already played, and it runs to its end.
        [Fact]
        public void EnteringDuringAnUnfinishedFreeGameResumesIt()
        {
            string id = DragonCtrl.s_sNowMachineID;
            SpinIntoTheFreeGame();
            UnityEngine.Object.FindObjectOfType<TopBarMainRoot>().ClickBackButton();
            Assert.True(TestHost.Wait(() => GameObject.Find("DAILY_BONUS_MESSAGE_VER2") != null)); // the lobby's start-up windows, not taken before the slot run
            LobbyTests.RollAndCollectDailyBonus();
            Assert.True(TestHost.Wait(() => LobbyHost.MonoRef.GetLobbyState() == LobbyHost.LobbyState.IDLE && !PopUpMessageCtrl.IsNowShowMessage()), LobbyHost.MonoRef.GetLobbyState() + "");
            Assert.Empty(replies["NEXT_FEVER_EX"]);

            MachineIconMenuManager.MonoRef.RemoteStartMachine(MachineCtrl.Instance.m_MachineDataList.First(m => m.m_sMachineID == id));
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<MachineSelectBetMessageWindow>() != null));
            UnityEngine.Object.FindObjectOfType<MachineSelectBetMessageWindow>().m_SelectButton[0].m_JackPotOn.SendMessage("OnClick");
            Assert.True(TestHost.Wait(() => Machine != null && Machine.GetNowPlayMode() == GamePlayMode.SpecialGame));
            Assert.Equal(4, (int)replies["START_GAME_EX"].Single()["game_state"]["sg_state"]);
            Assert.True(TestHost.Wait(() => Machine.GetNowPlayMode() == GamePlayMode.Normal && Ready(), 20000));
            Assert.Equal(StandInServer.FreeSpins, replies["NEXT_FEVER_EX"].Count);
            Assert.Equal(3, (int)replies["NEXT_FEVER_EX"][StandInServer.FreeSpins - 1]["sg_state"]);
        }
    }

    // Bet change on a SlotGameEx machine entered from the start's slot run, through its bottom bar's buttons.
    public class SlotBetTests : IDisposable
    {
        readonly StandInServer server = TestHost.Boot("slot");

        public void Dispose()
        {
            EngineHost.Reset();
            server.Dispose();
        }

        // A level-1 player has only the first bet: bet + keeps it. The spin that levels the player up (SPIN_EX's
        // game_level_info) opens the level-up window; once it is closed, bet + raises the bet, and the next spin takes it.
        [Fact]
        public void BetPlusRaisesTheBetOnlyAfterALevelUp()
        {
            var player = server.FindPlayer(NetCnct.Instance.ArkID);
            server.SlotStrips["dalverexWitchForest"] = new[] { 3, 4, 5, 6, 7 }.Select(id => new[] { id }).ToArray(); // boards that pay nothing
            var bar = UnityEngine.Object.FindObjectOfType<BottomBar>();
            double bet = SlotGameDataEx.s_dTotalBetValue;
            bar.OnBetAddClick();
            Assert.Equal(bet, SlotGameDataEx.s_dTotalBetValue);

            player.Exp = 5000 - 1; // one spin short of level 2, which opens the next bet
            bar.OnSpinClick(null, EventArgs.Empty);
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<LvUpMessage>() != null));
            Assert.Equal(2, UserData.Instance.m_iLv);
            UnityEngine.Object.FindObjectOfType<LvUpMessage>().OnClickXButton();
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<LvUpMessage>() == null && MainGameHostEx.MonoRef.NowGameStatus == MainGameHostEx.GameStatus.ReadyToSpin));

            bar.OnBetAddClick();
            Assert.Equal(2 * bet, SlotGameDataEx.s_dTotalBetValue);
            double coins = player.Coin;
            bar.OnSpinClick(null, EventArgs.Empty);
            Assert.True(TestHost.Wait(() => player.Coin != coins));
            Assert.Equal(coins - 2 * bet, player.Coin);
        }
    }

    // Parts of SlotGameEx machines the start's machines don't hold, built on their own with the engine stand-in and
    // driven by the calls their machine makes.
    public class SlotPartTests : IDisposable
    {
        public SlotPartTests() { EngineHost.Reset(); }
        public void Dispose() { EngineHost.Reset(); }

        // G77's bet lights take their thresholds from the first start reply: a bet change before it (the bet event,
        // or the jackpot pools' recount) leaves the lights to that reply, and the bet event's later listeners still run.
        [Fact]
        public void G77BetLightsWaitForTheirThresholdsOnABetChangeBeforeTheStart()
        {
            var bets = new GameObject("G77_BetCtrl").AddComponent<G77_BetCtrl>();
            bool heard = false;
            Action listener = () => heard = true;
            SlotGDK.Instance.Event_ClickChangeBet += listener;
            try
            {
                SlotGDK.Instance.Event_ClickChangeBet();
                bets.ReverBetStatus();
            }
            finally { SlotGDK.Instance.Event_ClickChangeBet -= listener; }
            Assert.True(heard);
            Assert.Null(bets.GetBetLineAry());
        }

        // G84's free game start board: each time the server asks to enter special game 0, the board's hide (its start
        // button, then its hide clip's end) calls that entry's own enter callback.
        [Fact]
        public void G84StartBoardEntersEachEntryThroughItsOwnCallback()
        {
            new GameObject("SlotAudioManager").AddComponent<SlotAudioManager>().Init();
            var prefab = (GameObject)Resources.Load("G84_FreeGameStartBoard");
            prefab.AddComponent<G84_FreeGameStartBoard>();
            var board = UnityEngine.Object.Instantiate(prefab).GetComponent<G84_FreeGameStartBoard>();
            var entered = new List<int>();
            foreach (int entry in new[] { 1, 2 })
            {
                SpecialGameAgent.s_CustomEnterSGMessage(0, new JSON { serialized = "{\"sg_map\":{\"1\":8}}" }, () => entered.Add(entry));
                board.OnClickHide();
                board.OnHideComplete();
            }
            Assert.Equal(new[] { 1, 2 }, entered);
        }

        // G87's special game start: each recovered entry (a special game other than 0) goes straight to its own enter
        // callback.
        [Fact]
        public void G87StartEntersEachRecoveredEntryThroughItsOwnCallback()
        {
            var prefab = (GameObject)Resources.Load("G87_SGStartCtrl");
            prefab.AddComponent<G87_SGStartCtrl>();
            UnityEngine.Object.Instantiate(prefab);
            var entered = new List<int>();
            Action<bool> spinButton = active => { };
            SlotGDK.Instance.Event_ActiveSpinBtn += spinButton;
            try
            {
                foreach (int entry in new[] { 1, 2 })
                {
                    SpecialGameAgent.s_CustomEnterSGMessage(1, new JSON(), () => entered.Add(entry));
                }
            }
            finally { SlotGDK.Instance.Event_ActiveSpinBtn -= spinButton; }
            Assert.Equal(new[] { 1, 2 }, entered);
        }
    }
}
