using System;
using System.Linq;
using Arena;
using GameServer;
using GroupCompetition;
using PKTournament;
using TournamentCenter;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Tournaments from the start's lobby, through the buttons a player taps: a PK battle's rounds on a slot machine from the join to
    // its result, a PK room's prize list, the tournament centre's tiles from the server's schedule, an arena run to its finish,
    // its prize and the lobby's history, the league's state and rank in a machine; and the group competition's scores and its
    // lobby announcement.
    public class TournamentTests : IDisposable
    {
        StandInServer server;
        TestHost.GameLog log;

        public void Dispose()
        {
            log?.Dispose();
            EngineHost.Reset();
            server?.Dispose();
        }

        static bool Wait(Func<bool> done) => TestHost.Wait(done, 20000);

        static string Scene() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();


        /// <summary>The start's lobby, with the game's log kept for a failure's message; returns the server's player.</summary>
        StandInServer.Player Boot()
        {
            log = TestHost.CatchLog();
            server = TestHost.Boot("lobby");
            return server.FindPlayer(NetCnct.Instance.ArkID);
        }

        /// <summary>The machine's spin button: off (blocked) or on.</summary>
        static bool SpinButtonOff() => TestHost.Field<QUAVATO.InputControllerEx.SpinStatus>(Find<QUAVATO.InputControllerEx>(), "m_SpinBtnStatus") == QUAVATO.InputControllerEx.SpinStatus.BlockSpin;

        /// <summary>Runs frames until done, tapping the down bar's spin button (AutoPlayComboBtn) once the machine has stood ready to
        /// spin for a pause (seconds: a player watching the last win counted), the button on and shown (a tap reaches no hidden one).</summary>
        static bool SpinUntil(Func<bool> done, float pause = 0)
        {
            float ready = -1;
            return Wait(() =>
            {
                if (done()) return true;
                if (QUAVATO.MainGameHostEx.MonoRef?.NowGameStatus != QUAVATO.MainGameHostEx.GameStatus.ReadyToSpin) { ready = -1; return false; }
                if (ready < 0) ready = Time.time;
                var spin = Find<QUAVATO.BottomBar>()?.SpinButton as QUAVATO.AutoPlayComboBtn;
                if (Time.time - ready >= pause && !SpinButtonOff() && spin != null && spin.gameObject.activeInHierarchy)
                {
                    spin.OnPress(true);
                    spin.OnPress(false);
                    spin.OnClick();
                    ready = -1;
                }
                return false;
            });
        }

        /// <summary>The lobby's tournament centre button, to the centre with its tiles set from the server's reply.</summary>
        TournamentEntrance Centre()
        {
            Find<LobbyLeftPinWindow>().ClickTournamentCenterBtn();
            Assert.True(Wait(() => Scene() == "TournamentCenter" && Find<TournamentEntrance>()?.m_ArenaEntranceItem.GetComponent<BoxCollider>().enabled == true), log.ToString());
            return Find<TournamentEntrance>();
        }

        /// <summary>The lobby's PK button and a room's join, to the ticket window; every board of the room's machine wins three
        /// of a kind on each line, and the opponent's boards count rivalRate times.</summary>
        PKTourMsgTicketPay PkLobbyRoom(double rivalRate)
        {
            server.SlotStrips["dalverexDayOfTheDead"] = StandInServer.DefaultStrips.Select((s, r) => r < 3 ? new[] { 4 } : new[] { 5, 6 }).ToArray();
            server.PkRivalRate = rivalRate;
            Find<LobbyLeftPinWindow>().ClickPKTournamentBtn();
            Assert.True(Wait(() => Scene() == "PKTournament" && Find<PKTourRoomItem>() != null), log.ToString());
            Find<PKTourRoomsCtrl>().m_RoomItemObj[1].GetComponent<PKTourRoomItem>().ClickJoinRoomBtn();
            Assert.True(Wait(() => Find<PKTourMsgTicketPay>() != null));
            return Find<PKTourMsgTicketPay>();
        }

        /// <summary>A tap that starts a PK round (the ticket window's round-one button, a panel's next round or retry), to the
        /// room's machine with the round's spins, spun until the round's result shows: its ten spins, with no error, turn the spin
        /// button off (no eleventh is sent) and both spins-left counters count down to 0. Returns the round's panel.</summary>
        T PkRound<T>(StandInServer.Player player, Action tap) where T : PKTourResultWindow
        {
            tap();
            Assert.True(Wait(() => server.PkBattleOf(player)?.LeftSpins == 10 && Scene() == DragonCtrl.GetMachineSceneName("dalverexDayOfTheDead")), log.ToString());
            int spins = 0;
            var spin = server.CmdHandlers["PK_SPIN_EX"];
            server.CmdHandlers["PK_SPIN_EX"] = (p, d) => { spins++; return spin(p, d); };
            Assert.True(SpinUntil(() => Find<PKTourMsgBattleResult>() != null), log.ToString());
            Assert.True(Wait(() => !PKTourCtrl.Instance.IsInvoking("CheckStatusAtOnce"))); // the round's last check, 4 s after its last spin
            server.CmdHandlers["PK_SPIN_EX"] = spin;
            PKTourContestTopBarCtrl bar = Find<PKTourContestTopBarCtrl>();
            Assert.DoesNotContain("at PKTour", log.ToString()); // no exception thrown in the PK round's handlers
            Assert.Equal((10, true, "0", "0"), (spins, SpinButtonOff(), bar.m_LGameState.m_LeftSpinTimes.m_LeftSpinTimesLabel.text, bar.m_RGameState.m_LeftSpinTimes.m_LeftSpinTimesLabel.text));
            return Assert.IsType<T>(Assert.Single(Find<PKTourMsgBattleResult>().m_Window, w => w.gameObject.activeSelf));
        }

        // A PK battle on a slot machine: its spins (PK_SPIN_EX) score the round at no coins; a won round's panel offers the
        // next round (the room's prize list has five). Back in the PK lobby, its winner list shows the player's won battle
        // (PK_UPDATE_WINNER_LIST, slots) and the lobby's top bar has asked the won battles (GET_PK_WINNER_LIST) and the
        // player's (GET_USER_PK_BATTLE_LIST), which the game notes as seen. The match row's next round plays round two; lost,
        // its match row (past the retry's minute: no retry offered) collects the prize of the round won before it (the room's
        // first prize) once.
        [Fact]
        public void PkBattleGoesOnToItsNextRoundAndALostRoundKeepsThePrizeWonBefore()
        {
            StandInServer.Player player = Boot();
            double coins = player.Coin;
            PKTourMsgTicketPay pay = PkLobbyRoom(0);
            PKTourWindowWin won = PkRound<PKTourWindowWin>(player, pay.ClickJoinRoomAndSelectRoundOneBtn);
            Assert.True(won.m_NextRoundBtn.gameObject.activeSelf);
            Assert.Equal(0, server.PkBattleOf(player).Value.LeftSpins);
            Assert.Equal(coins, player.Coin);
            won.ClickBackToLobbyBtn();
            Assert.True(Wait(() => Scene() == "PKTournament" && Find<PKTourLeaderBoardItem>()?.m_PlayerNameLabel.text == player.Nickname), log.ToString());
            Assert.Contains("B1", Local.GetString(SaveType.PK_TOUR_WINNER_LIST_SHOW));
            Assert.NotEmpty(Local.GetString(SaveType.PK_TOUR_FINISH_LIST_SHOW)); // noted once GET_USER_PK_BATTLE_LIST lists a battle

            Find<PKTourMatchStateItem>().OnClickButton();
            Assert.True(Wait(() => Find<PKTourWindowWin>()?.m_NextRoundBtn.gameObject.activeSelf == true));
            server.PkRivalRate = 2;
            PKTourWindowLose lose = PkRound<PKTourWindowLose>(player, Find<PKTourWindowWin>().ClickNextRoundBtn);
            Assert.Equal(("2", "80,000"), (lose.m_RoundUI.text, lose.m_AccuPrizeUI.text));
            Assert.True(lose.m_RetryBtnObj.activeSelf);
            lose.ClickBackToLobbyBtn();
            Assert.True(Wait(() => Scene() == "PKTournament" && Find<PKTourMatchStateItem>() != null), log.ToString());
            double now = server.Clock();
            server.Clock = () => now + 61; // the retry's minute is over
            Find<PKTourMatchStateItem>().OnClickButton();
            Assert.True(Wait(() => Find<PKTourWindowLose>()?.m_GetPrizeBtn.gameObject.activeSelf == true));
            Assert.False(Find<PKTourWindowLose>().m_RetryBtnObj.activeSelf);
            EngineHost.RunFrame(); // the window's start
            Find<PKTourWindowLose>().ClickGetPrize();
            Assert.True(Wait(() => Find<PKTourWindowCollect>() != null));
            PKTourWindowCollect prize = Find<PKTourWindowCollect>();
            TestHost.Answered(server, "PK_GET_PRIZE", () => { prize.ClickGetPrize(); prize.ClickGetPrize(); }); // a double tap
            Assert.True(Wait(() => !prize.gameObject.activeSelf));
            Assert.Equal(coins + 80000, player.Coin);
        }

        // PK tickets: a round past the first, lost, is played again by the lose panel's retry for the room's tickets (3),
        // which the panel shows with those held; with too few, the retry opens the ticket shop with the server's products
        // instead. A purchase the store answers unpaid credits nothing, a paid one its tickets (5) once. The panel also offers
        // the room's retry-down (round one, 2 tickets): with too few it opens the ticket shop too (no PK_RETRYD); with the
        // bought tickets it plays on from round one (PK_RETRYD, then the join by retryd_battle_id), its tickets taken once.
        [Fact]
        public void PkLostRoundIsRetriedForTheRoomsTicketsAndTicketsAreBoughtOnlyWhenPaid()
        {
            StandInServer.Player player = Boot();
            PKTourMsgTicketPay pay = PkLobbyRoom(0);
            PKTourWindowWin won = PkRound<PKTourWindowWin>(player, pay.ClickJoinRoomAndSelectRoundOneBtn);
            server.PkRivalRate = 2;
            PKTourWindowLose lose = PkRound<PKTourWindowLose>(player, won.ClickNextRoundBtn);
            foreach (string held in new[] { "7", "4" })
            {
                Assert.Equal((held, "3", "2"), (lose.m_PlayerCurrentTicketsLabel.text, lose.m_RetryTicketUI.text, lose.m_RoundUI.text));
                Assert.True(lose.m_RetryBtnObj.activeSelf && lose.m_RetryDownBtnObj.activeSelf);
                Assert.Equal(("2", "1"), (lose.m_RetryDownTicketUI.text, lose.m_RetryDownRoundNumAry[0].text));
                lose = PkRound<PKTourWindowLose>(player, lose.ClickRetryBtn);
            }
            Assert.Equal(("1", "2"), (lose.m_PlayerCurrentTicketsLabel.text, lose.m_RoundUI.text));
            TestHost.Answered(server, "GET_TICKET_PRODUCT_LIST", () => lose.ClickRetryBtn());
            ProductUI product = Find<BuyTicketMessage>().m_ProductUIAry[0];
            Assert.Equal("$ .99", product.m_PriceLabel.text);
            TestHost.Answered(server, "MAKE_ORDER", () => product.OnBuyClick());
            Assert.True(Wait(() => !BuyCtrl.Instance.IsBuying));
            Assert.Equal("1", lose.m_PlayerCurrentTicketsLabel.text);
            int retried = 0;
            var retryDown = server.CmdHandlers["PK_RETRYD"];
            server.CmdHandlers["PK_RETRYD"] = (p, d) => { retried++; return retryDown(p, d); };
            TestHost.Answered(server, "GET_TICKET_PRODUCT_LIST", () => lose.ClickRetryDownBtn());
            Assert.Equal(0, retried);
            PlatformStore.SetNextPurchasePaidForTest();
            TestHost.Answered(server, "COMMIT_PURCHASE", () => product.OnBuyClick());
            Assert.Equal("6", lose.m_PlayerCurrentTicketsLabel.text);
            lose = PkRound<PKTourWindowLose>(player, lose.ClickRetryDownBtn);
            Assert.Equal((1, "4", "1"), (retried, lose.m_PlayerCurrentTicketsLabel.text, lose.m_RoundUI.text));
            Assert.False(lose.m_RetryDownBtnObj.activeSelf);
        }

        // The mid room's ticket window also offers its later starting round (round 3, 8 tickets): its join starts the battle
        // there for those tickets; lost, the panel shows round 3, the tickets left, and no prize kept (no round was won).
        [Fact]
        public void PkTicketWindowStartsTheRoomsLaterRoundForItsTickets()
        {
            StandInServer.Player player = Boot();
            PKTourMsgTicketPay pay = PkLobbyRoom(2);
            Assert.Equal(("3", "8"), (pay.m_ExtendRoundNumber[0].text, pay.m_ExtendRoundNeedTicketsNum[0].text));
            PKTourWindowLose lose = PkRound<PKTourWindowLose>(player, () => pay.m_JoinExtendRoundBtn[0].SendMessage("OnClick"));
            Assert.Equal(("3", "2", "0"), (lose.m_RoundUI.text, lose.m_PlayerCurrentTicketsLabel.text, lose.m_AccuPrizeUI.text));
        }

        // A tied round (the rival's boards count as the player's) shows the tie panel, whose play-again (PK_PLAY_AGAIN) plays
        // the same round again at no tickets: lost this time, its panel shows round one and the tickets held after the join.
        [Fact]
        public void PkTiedRoundIsPlayedAgainFromTheTiePanel()
        {
            StandInServer.Player player = Boot();
            PKTourMsgTicketPay pay = PkLobbyRoom(1);
            PKTourWindowTie tie = PkRound<PKTourWindowTie>(player, pay.ClickJoinRoomAndSelectRoundOneBtn);
            Assert.Equal("1", tie.m_RoundUI.text);
            server.PkRivalRate = 2;
            PKTourWindowLose lose = PkRound<PKTourWindowLose>(player, tie.ClickPlayAgainBtn);
            Assert.Equal(("7", "1"), (lose.m_PlayerCurrentTicketsLabel.text, lose.m_RoundUI.text));
        }

        // A PK spin's big win (PK_SPIN_EX's big_win_info: 20 times the total bet) opens the share-win window after the spin.
        [Fact]
        public void PkBigWinOpensTheShareWindow()
        {
            Boot();
            PKTourMsgTicketPay pay = PkLobbyRoom(0);
            server.SlotStrips["dalverexDayOfTheDead"] = new[] { 7, 7, 7, 3, 3 }.Select(id => new[] { id }).ToArray(); // three 7s on every payline
            pay.ClickJoinRoomAndSelectRoundOneBtn();
            Assert.True(SpinUntil(() => Find<BigWinMessage>() != null), log.ToString());
            Assert.Equal("bigwin", Find<BigWinMessage>().m_BigWinSp.mSprite.spriteName);
        }

        // A PK room's tile shows its name; its prize button lists its rounds' prizes (PK_UPDATE_ROOM_INFO): the last round's apart,
        // the others by round.
        [Fact]
        public void PkRoomPrizeInfoListsItsRoundsPrizes()
        {
            Boot();
            Find<LobbyLeftPinWindow>().ClickPKTournamentBtn();
            Assert.True(Wait(() => Scene() == "PKTournament" && Find<PKTourRoomItem>() != null), log.ToString());
            Assert.Equal("mid", Find<PKTourRoomsCtrl>().m_RoomItemObj[1].GetComponent<PKTourRoomItem>().m_RoomName.text);
            Find<PKTourRoomsCtrl>().m_RoomItemObj[1].GetComponent<PKTourRoomItem>().ClickPrizeInfoBtn();
            PKTourMsgRoomPrizeInfo info = null;
            Assert.True(Wait(() => (info = Find<PKTourMsgRoomPrizeInfo>())?.m_PrizeItemList.Count == 4), log.ToString());
            Assert.Equal("400,000", info.m_FinalRoundPrizeLabel.text);
            Assert.Equal(new[] { "320,000", "240,000", "160,000", "80,000" }, info.m_PrizeItemList.Select(i => i.GetComponent<PKTourRoundPrizeItem>().m_WinPrizeLabel.text));
        }

        // The centre's tiles hold what the server's schedule does: PK closed outside its hours (under maintenance, not
        // tappable), the fish tournament open in its season, the arena open; back in the lobby (the top bar's back button),
        // its PK button shows PK coming soon (GET_PK_INFO).
        [Fact]
        public void TournamentCentreShowsTheServersSchedule()
        {
            Boot();
            Assert.False(Find<LobbyLeftPinWindow>().m_ComingSoonObj.activeSelf);
            server.PkHours = (0, 0);
            server.FishSeason = (DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddDays(1));
            TournamentEntrance centre = Centre();
            Assert.True(centre.m_PKEntranceItem.m_UnderMaintenanceGO.activeSelf);
            Assert.False(centre.m_PKEntranceItem.GetComponent<BoxCollider>().enabled);
            Assert.True(centre.m_FishEntranceItem.GetComponent<BoxCollider>().enabled);
            Assert.False(centre.m_FishEntranceItem.m_ComingSoonGO.activeSelf);
            Assert.False(centre.m_ArenaEntranceItem.m_UnderMaintenanceGO.activeSelf);
            TestHost.Answered(server, "GET_PK_INFO", () => Find<TopBarMainRoot>().ClickBackButton());
            Assert.True(Find<LobbyLeftPinWindow>().m_ComingSoonObj.activeSelf);
        }

        // The centre's arena tile opens the arena lobby; a room's tile downloads its game, then opens the room's window,
        // whose join takes a seat for the room's tickets and starts the room's machine on the seat's balance (ARENA_SPIN_EX;
        // the player's coins stay), spun by the down bar's spin button until it can't pay a bet: the finished window shows. Every
        // board wins (five times the bet), which ranks the run first. Back in the arena lobby, the run's prize waits in its window
        // and is collected once, and the champions board shows the player (GET_ARENA_ALL_CHAMPION_LIST), the room's tile his best
        // rank. A second run (its top bar names the room's rivals) is played out the same way; a third, given up by the top bar's
        // settlement, pays its rank's prize, and the history lists the three runs.
        [Fact]
        public void ArenaRunPlaysItsBalanceToTheEndAndItsPrizeIsCollectedOnce()
        {
            StandInServer.Player player = Boot();
            server.SlotStrips["dalverexWitchForest"] = StandInServer.DefaultStrips.Select((s, r) => r < 3 ? new[] { 4 } : new[] { 5, 6 }).ToArray();
            double coins = player.Coin;
            Centre().m_ArenaEntranceItem.ClickButtonAndEnterScene();
            Assert.True(Wait(() => Scene() == "Arena" && Find<ArenaLobbyRoom>() != null), log.ToString());
            ArenaLobbyRoom room = Find<ArenaLobbyRoom>();
            room.ClickJoinBtn();
            Assert.True(Wait(() => AstHandler.Instance.GetIsDone(room.m_strGameName)));
            EngineHost.RunFrame();
            room.ClickJoinBtn();
            Assert.True(Wait(() => Find<ArenaRoomInfoWindow>() != null));
            Find<ArenaRoomInfoWindow>().ClickEnter(null);
            PlayToTheEnd();
            Assert.Equal(coins, player.Coin);

            Find<ArenaGameFinishedWindow>().ClickToLobby();
            Assert.True(Wait(() => Scene() == "Arena" && Find<ArenaCollectPrizeWindow>() != null), log.ToString());
            ArenaCollectPrizeWindow prize = Find<ArenaCollectPrizeWindow>();
            prize.OnClickCollect();
            Assert.True(Wait(() => player.Coin == coins + 50000));
            prize.OnClickCollect();
            Assert.True(Wait(() => GameObject.Find("ERROR_STRING_MESSAGE") != null));
            Assert.Equal(coins + 50000, player.Coin);
            ErrorMessage error = GameObject.Find("ERROR_STRING_MESSAGE").GetComponent<ErrorMessage>(); // it shows its message
            Assert.Contains(error.GetComponentsInChildren<UILabel>(true), l => l == error.m_ErrLabel && l.text != "");
            var champion = TestHost.Field<ArenaWinnerPlayerBox[]>(Find<ArenaLobbyWinnerManager>(), "m_WinnerBoxes")[0];
            Assert.Equal(player.Nickname, TestHost.Field<UILabel>(champion, "m_NickNameLabel").text);
            Assert.Equal("1", TestHost.Field<UILabel>(Find<ArenaLobbyRoom>(), "m_BestRankingLabel").text); // the room's tile: the player's best rank
            // The lobby's history button lists the run (GET_ARENA_USER_HISTORY): its player, score and prize.
            Find<ArenaLobby>().OnClickHistoryBtn();
            ArenaRoomHistoryItem run = null;
            Assert.True(Wait(() => (run = Find<ArenaPlayerHistory>()?.GetComponentsInChildren<ArenaRoomHistoryItem>().SingleOrDefault()) != null));
            Assert.Equal((player.Nickname, "500", "50,000"), (run.m_UserNameLabel.text, run.m_ScoreLabel.text, run.m_Prize.m_CoinNumLabel.text));

            // A second run, whose top bar ranks it below the room's named rivals before its first spin, played to its end the same
            // way (first again: 50,000); a third, given up by its settlement (third: 10,000). The history lists the three runs.
            Find<ArenaLobbyRoom>().ClickJoinBtn();
            Assert.True(Wait(() => Find<ArenaRoomInfoWindow>() != null));
            Find<ArenaRoomInfoWindow>().ClickEnter(null);
            Assert.True(Wait(() => Find<ArenaTopBar>()?.GetComponentsInChildren<UILabel>().Any(l => l.name == "m_NickNameLabel" && l.text == "Rival 1") == true), log.ToString());
            PlayToTheEnd();
            Find<ArenaGameFinishedWindow>().ClickToLobby();
            Assert.True(Wait(() => Scene() == "Arena" && Find<ArenaCollectPrizeWindow>() != null), log.ToString());
            Find<ArenaCollectPrizeWindow>().OnClickCollect();
            Assert.True(Wait(() => player.Coin == coins + 100000 && Find<ArenaCollectPrizeWindow>() == null));
            Find<ArenaLobbyRoom>().ClickJoinBtn();
            Assert.True(Wait(() => Find<ArenaRoomInfoWindow>() != null));
            Find<ArenaRoomInfoWindow>().ClickEnter(null);
            Assert.True(Wait(() => Find<ArenaTopBar>() != null), log.ToString());
            Find<ArenaTopBar>().ClickSettlementBtn();
            Assert.True(Wait(() => Find<ArenaGameFinishedWindow>() != null), log.ToString());
            Find<ArenaGameFinishedWindow>().ClickToLobby();
            Assert.True(Wait(() => Scene() == "Arena" && Find<ArenaCollectPrizeWindow>() != null), log.ToString());
            Find<ArenaCollectPrizeWindow>().OnClickCollect();
            Assert.True(Wait(() => player.Coin == coins + 110000 && Find<ArenaCollectPrizeWindow>() == null));
            Find<ArenaLobby>().OnClickHistoryBtn();
            Assert.True(Wait(() => Find<ArenaPlayerHistory>()?.GetComponentsInChildren<ArenaRoomHistoryItem>().Select(r => r.m_ScoreLabel.text).OrderBy(t => t).SequenceEqual(new[] { "0", "500", "500" }) == true));

            // A run's winning spins, tapped on the down bar's spin button, each after its win is counted (2 s: the count's 1.5 s
            // and the arena win number's dialog closing), to the finished window: the down bar and its spin button stay on. The
            // dialog is hidden from the machine's start until the first win shows it.
            void PlayToTheEnd()
            {
                Assert.True(Wait(() => Scene() == DragonCtrl.GetMachineSceneName("dalverexWitchForest")
                    && QUAVATO.MainGameHostEx.MonoRef?.NowGameStatus == QUAVATO.MainGameHostEx.GameStatus.ReadyToSpin), log.ToString());
                GameObject winDialog = Find<QUAVATO.BottomBar>().ArenaWinNumber.transform.parent.gameObject;
                Assert.False(winDialog.activeSelf); // the down bar's arena win dialog waits for a win
                Assert.True(SpinUntil(() => winDialog.activeSelf), log.ToString()); // the first win shows it
                Assert.True(SpinUntil(() => Find<ArenaGameFinishedWindow>() != null, 2), log.ToString());
                Assert.Equal(0, ArenaCtrl.s_monoRef.GetBalance());
                Assert.True(Find<QUAVATO.BottomBar>()?.SpinButton.gameObject.activeInHierarchy);
            }
        }

        // The arena bar's prize list on rows of the top-effect kind (the room window's row): the wrap content's row set-up shows
        // the top three's cup and place sprites instead of the rank label, and the rank label from the fourth on.
        [Fact]
        public void ArenaPrizeListRowsWithTopEffectShowTheTopThreesCups()
        {
            EngineHost.Reset();
            var wrapObj = new GameObject("wrap");
            wrapObj.SetActive(false);
            var wrap = wrapObj.AddComponent<UIGridWrapContent>();
            var listObj = new GameObject("prizes");
            listObj.SetActive(false);
            var list = listObj.AddComponent<ArenaPrizeListWindow>();
            TestHost.SetField(list, "m_GridWrapContent", wrap);
            listObj.SetActive(true);
            var rowObj = new GameObject("row");
            var row = rowObj.AddComponent<ArenaPrizeListItemWithTopEffect>();
            foreach (string f in new[] { "m_RankLabel", "m_PrizeLabel" }) TestHost.SetField(row, f, new GameObject(f).AddComponent<UILabel>());
            foreach (string f in new[] { "m_CoinSprite", "m_RankCupSprit", "m_RankNumSprit" }) TestHost.SetField(row, f, new GameObject(f).AddComponent<UISprite>());
            var prizes = TestHost.Field<System.Collections.Generic.List<PrizeData>>(list, "m_PrizeDataAry");
            for (int rank = 1; rank <= 4; rank++) { var coin = new JSON(); coin["coin"] = 1000 * (5 - rank); prizes.Add(new PrizeData(rank, coin)); }

            wrap.onInitializeItem(rowObj, 0, 0);
            UILabel rankLabel = TestHost.Field<UILabel>(row, "m_RankLabel");
            Assert.Equal(("room_cup_1", "room_1st", false, "4,000"), (TestHost.Field<UISprite>(row, "m_RankCupSprit").spriteName,
                TestHost.Field<UISprite>(row, "m_RankNumSprit").spriteName, rankLabel.enabled, TestHost.Field<UILabel>(row, "m_PrizeLabel").text));
            wrap.onInitializeItem(rowObj, 0, 3);
            Assert.Equal(("4", true, false), (rankLabel.text, rankLabel.enabled, TestHost.Field<UISprite>(row, "m_RankCupSprit").enabled));
        }

        // In a machine (for a player past level 1) the league window shows the round's state and the player's rank among
        // the league's players by the day's wins (its rank label counts up to it), the round's time left in minutes and
        // seconds; the hour before a round it shows the levels' prizes; out of the league's hours it goes offline.
        [Fact]
        public void LeagueShowsItsStateAndThePlayersRankInAMachine()
        {
            StandInServer.Player player = Boot();
            player.Level = 5;
            MachineData machine = MachineCtrl.Instance.m_MachineDataList.First();
            MachineIconMenuManager menu = Find<MachineIconMenuManager>();
            menu.RemoteStartMachine(machine);
            menu.EnterMachineWithSelectBet(machine, machine.m_BetInfoJS[0].ToInt("bet_id"), machine.m_BetInfoJS[0].ToInt("total_bet"));
            Assert.True(Wait(() => Scene() == DragonCtrl.GetMachineSceneName(machine.m_sMachineID) && Find<League.LGIngameRacingWindow>() != null), log.ToString());
            Assert.Equal(League.LGState.CONTEST, League.LGCtrl.s_monoRef.State);
            Assert.Equal(1 + server.LeagueRivals.Count(x => x > 0), League.LGCtrl.s_monoRef.UserRank);
            var rank = TestHost.Field<UILabel>(Find<League.LGIngameRacingBarWindow>(), "m_RankLabel");
            Assert.True(Wait(() => rank.text == League.LGCtrl.s_monoRef.UserRank.ToString()), rank.text);
            var time = TestHost.Field<UILabel>(Find<League.LGIngameMainWindow>(), "m_TipLabel");
            Assert.True(Wait(() => time.text != string.Empty));
            Assert.Matches("^[0-5][0-9]:[0-5][0-9]$", time.text); // the round's minutes and seconds

            // The hour before a round, the window shows the levels' prizes (master's, elite's).
            server.LeagueHours = ((DateTime.UtcNow.Hour + 1) % 24, (DateTime.UtcNow.Hour + 1) % 24 + 1);
            var pre = Find<League.LGIngamePreRacingWindow>();
            Assert.True(Wait(() => League.LGCtrl.s_monoRef.State == League.LGState.COMING && TestHost.Field<UILabel>(pre, "m_MasterPrizeLabel").text == "100,000"), log.ToString());
            Assert.Equal("50,000", TestHost.Field<UILabel>(pre, "m_ElitePrizeLabel").text);

            server.LeagueHours = (0, 0);
            Assert.True(Wait(() => League.LGCtrl.s_monoRef.State == League.LGState.OFFLINE));
            Assert.True(Wait(() => Find<League.LGIngameRacingWindow>() == null));
        }

        /// <summary>Boots to the lobby, and the top bar's event window's group competition item opens its page.</summary>
        void OpenGroupCompetitionPage()
        {
            log = TestHost.CatchLog();
            server = TestHost.BootToLobby();
            Find<TopBarManager>().PopupEventWindow();
            Func<SolleZa.EventSystemEventMenuItem> item = () => UnityEngine.Object.FindObjectsOfType<SolleZa.EventSystemEventMenuItem>().SingleOrDefault(m => m.GetData.sCmd == "group_competition");
            Assert.True(Wait(() => item() != null));
            item().ClickMenuItem();
            Assert.True(Wait(() => Find<EventSystem_GroupCompetitionMainPage>() != null), log.ToString());
        }

        // A player on a team of the running group competition (he opened its page from the top bar's event window) is told of
        // it at the game's next start: the lobby's start-up (its GROUP_COMPETITION work, after the day's dice are rolled) shows
        // the announcement, which names the player's team, and its button opens the event window on the competition's page.
        [Fact]
        public void GroupCompetitionAnnouncementNamesTheTeamAndOpensItsPage()
        {
            OpenGroupCompetitionPage();
            Assert.Null(Find<GroupCompetitionAnnouncement>());
            Assert.True(Start.Program.Run("lobby"), log.ToString()); // the game started again (the saved login signs in by itself)
            GroupCompetitionAnnouncement popup = null;
            Assert.True(Wait(() => (popup = Find<GroupCompetitionAnnouncement>()) != null), log.ToString());
            Assert.Equal(LobbyHost.LobbyState.GROUP_COMPETITION, LobbyHost.MonoRef.GetLobbyState());
            var team = server.CmdHandlers["GET_GROUP_COMPETITION_RANK"](server.FindPlayer(NetCnct.Instance.ArkID), new System.Text.Json.Nodes.JsonObject())["my_group"];
            Assert.Equal("Team " + ((int)team + 1), popup.m_GroupNameMultLang.FindLabel("TeamName").text);
            popup.OpenEventWindow();
            EventSystem_GroupCompetitionMainPage page = null; // it shows its own end countdown
            Assert.True(Wait(() => (page = Find<EventSystem_GroupCompetitionMainPage>()) != null && page.m_EndTimeCountDown.m_TimerLabel.text != ""), log.ToString());
            Assert.Contains(page.m_EndTimeCountDown.m_TimerLabel, page.GetComponentsInChildren<UILabel>(true));
        }

        // The same player's next start when the announcement's reply holds no data object (its data an empty list: nothing
        // to tell of): the lobby's GROUP_COMPETITION work ends and its start-up goes on to stand idle, with no announcement.
        [Fact]
        public void GroupCompetitionAnnouncementWithoutDataLetsTheLobbysStartUpGoOn()
        {
            OpenGroupCompetitionPage();
            bool asked = false;
            server.CmdHandlers["GET_GROUP_COMPETITION_RANK"] = (p, d) => { asked = true; return new System.Text.Json.Nodes.JsonObject { ["data"] = new System.Text.Json.Nodes.JsonArray() }; };
            DragonCtrl.s_bIsGroupCompetitionAlreadyPopUp = false; // the game started again: a new process (the flag is one per process)
            try
            {
                Assert.True(Start.Program.Run("lobby"), log.ToString());
                Assert.True(Wait(() => asked && LobbyHost.MonoRef.GetLobbyState() == LobbyHost.LobbyState.IDLE), log.ToString());
                Assert.Null(Find<GroupCompetitionAnnouncement>());
            }
            finally
            {
                DragonCtrl.s_bIsGroupCompetitionAlreadyPopUp = false;
            }
        }

        // The group competition: a competition spin (DragonBoatCtrl) adds to the player's contribution and the
        // team's score; GroupCompetitionCtrl sends the last announcement's serial, so the next reply holds only
        // newer ones, and asks the contribution rank only once it knows the event.
        [Fact]
        public void GroupCompetitionScoresTheTeamAndAsksOnlyNewerAnnouncements()
        {
            StandInServer.Player player = Boot();
            GroupCompetitionCtrl ctrl = GroupCompetitionCtrl.Instance;
            TestHost.SetField(ctrl, "m_sAnnounceSerial", string.Empty); // the ctrl (one for the process) has seen no announcement of this server
            JSON boat = null, data = null, rank = null;
            DragonBoatCtrl.GetDragonBoatData onBoat = d => boat = d;
            DragonBoatCtrl._Instance.OnGetDragonBoatData += onBoat;
            ctrl.OnGetGroupCompetitionData = d => data = d;
            ctrl.OnGetRankListData = d => rank = d;
            try
            {
                ctrl.CurrentEventID = string.Empty;
                ctrl.SendGetRankList();
                Assert.False(TestHost.Wait(() => rank != null, 500));

                Action<double> spin = score =>
                {
                    DragonBoatCtrl._Instance.SendFakeSpin();
                    for (int n = 0; n < 20 && boat?.ToDouble("my_score") != score; n++)
                    {
                        boat = null;
                        DragonBoatCtrl._Instance.SendGetDragonBoatData();
                        Assert.True(Wait(() => boat != null));
                    }
                    Assert.Equal(score, boat.ToDouble("my_score"));
                };
                Func<JSON> fetch = () => { data = null; ctrl.SendGetGroupCompetitionData(); Assert.True(Wait(() => data != null)); return data; };
                spin(100);
                spin(200);
                JSON first = fetch();
                JSON[] teams = first.ToArray<JSON>("group_info");
                Assert.Equal(200, teams[first.ToInt("my_group")].ToDouble("score"));
                Assert.Equal(player.ArkId, teams[first.ToInt("my_group")].ToString("user_id"));
                Assert.Equal(2, first.ToArray<JSON>("announce").Length);
                spin(300);
                Assert.Equal("3", Assert.Single(fetch().ToArray<JSON>("announce")).ToString("serial"));

                ctrl.CurrentEventID = first.ToString("event_id");
                ctrl.SendGetRankList();
                Assert.True(Wait(() => rank != null));
                Assert.Equal(1, rank.ToInt("user_rank"));
                Assert.Equal(300, rank.ToDouble("user_score"));
                Assert.Equal(player.ArkId, rank.ToArray<JSON>("rank_list")[0].ToString("user_id"));
            }
            finally
            {
                DragonBoatCtrl._Instance.OnGetDragonBoatData -= onBoat;
                ctrl.OnGetGroupCompetitionData = null;
                ctrl.OnGetRankListData = null;
                ctrl.CurrentEventID = string.Empty;
            }
        }
    }
}
