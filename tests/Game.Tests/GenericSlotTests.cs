using System;
using System.Linq;
using ALLAVEX;
using QUAVATO;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The older slot framework and the generic games, entered from the lobby: the machine's icon and its bet
    // window's bet (Lobby.Enter), the machine's scene as the start builds it, its own buttons. Older framework
    // (G53 Hercules): LoadingHost's START_GAME goes through GDKLinker to the grid host, whose reels stop on each
    // SPIN's view_reels (its spin button's press through the input handler); G53's fever game. Generic games
    // (MachineHostGeneric / GenericGDK): G96 bingo, G94 match-3.
    public class GenericSlotTests : IDisposable
    {
        readonly StandInServer server = TestHost.Boot("lobby");
        StandInServer.Player Player => server.FindPlayer(NetCnct.Instance.ArkID);

        public void Dispose()
        {
            DragonCtrl.s_sNowMachineID = string.Empty;
            GameData.Instance.moduleType = Define.MachineModule.MachineModule_1;
            EngineHost.Reset();
            server.Dispose();
        }

        /// <summary>The shown rows of each reel, top to bottom, reel after reel (as view_reels).</summary>
        static int[] Board(Wheel[] wheels)
        {
            return wheels.SelectMany(w => Enumerable.Range(0, StandInServer.Rows).Select(k => w.SymbolAtRow(StandInServer.Rows - k).Info.SpriteIndex)).ToArray();
        }

        // G53 entered from the lobby: the grid host, ready on the START_GAME board; its reels; a tap on its spin button.
        MainGameHostPlus_Grid EnterG53(out Wheel[] wheels, out Action tapSpin)
        {
            Lobby.Enter("dalverexHercules");
            var host = UnityEngine.Object.FindObjectOfType<MainGameHostPlus_Grid>();
            Assert.True(TestHost.Wait(() => host.IsReadyToSpin() && MainGameAgent.Instance != null));
            wheels = TestHost.Field<Wheel[]>(UnityEngine.Object.FindObjectOfType<WheelController_Grid>(), "m_Wheels");
            var spin = UnityEngine.Object.FindObjectOfType<MainGameUIAgent>().SpinButton.gameObject;
            tapSpin = () => spin.SendMessage("OnClick");
            return host;
        }

        // Older framework: a spin pays the server's board (reels 0-2 only 7s: every line pays); its win counts on the
        // award display, and the next spin's press stops that count at the whole win.
        [Fact]
        public void OlderMachineFromTheLobbySpinsOnItsButtonAndPaysTheServersWin()
        {
            server.SlotStrips["dalverexHercules"] = StandInServer.DefaultStrips.Select((s, r) => r < 3 ? new[] { 7, 7, 7 } : s).ToArray();
            var host = EnterG53(out Wheel[] wheels, out Action tapSpin);
            var data = GameData.Instance;
            double coins = Player.Coin;
            int counted = 0, stopped = 0;
            EventHandler count = (s, e) => counted++, stop = (s, e) => stopped++;
            AwardDisplayControl.UpdateWinNumberEvent += count;
            AwardDisplayControl.ForceStopWinNumberEvent += stop;
            try
            {
                int[] shown = null;
                host.Event_SpinEnd += result => { shown = result; return false; };
                tapSpin();
                Assert.False(host.IsReadyToSpin());
                Assert.True(TestHost.Wait(() => host.IsReadyToSpin()));
                Assert.Equal(shown, Board(wheels));
                Assert.True(data.ThisWinNum > 0);
                Assert.Equal(coins - data.CurrentTotalBet + data.ThisWinNum, Player.Coin);
                Assert.Equal(Player.Coin, UserData.Instance.m_dCoinNum);
                Assert.Equal((1, 0), (counted, stopped));
                tapSpin();
                Assert.Equal((1, 1), (counted, stopped));
            }
            finally
            {
                AwardDisplayControl.UpdateWinNumberEvent -= count;
                AwardDisplayControl.ForceStopWinNumberEvent -= stop;
            }
        }

        // Older framework in an arena room: its down bar takes the award display's wins for the arena's score. Destroyed after
        // the player has left the arena lobby, it takes no more (the award display's events hold no handler of it).
        [Fact]
        public void OlderMachinesArenaDownBarLeftBehindTakesNoMoreWins()
        {
            EnterG53(out _, out _);
            var bar = UnityEngine.Object.FindObjectOfType<MainGameUIAgent>();
            var state = DragonCtrl.State;
            DragonCtrl.State = DragonCtrl.DragonState.ARENA_LOBBY;
            var arenaBar = UnityEngine.Object.Instantiate(bar); // the arena room's down bar
            DragonCtrl.State = DragonCtrl.DragonState.LOBBY; // the player leaves the arena
            DragonCtrl.State = state;
            Func<string, Delegate[]> handlers = name => ((Delegate)typeof(AwardDisplayControl).GetField(name, System.Reflection.BindingFlags.NonPublic
                | System.Reflection.BindingFlags.Static).GetValue(null))?.GetInvocationList() ?? new Delegate[0];
            Assert.Contains(handlers("UpdateWinNumberEvent"), h => h.Target == (object)arenaBar);
            UnityEngine.Object.Destroy(arenaBar.gameObject);
            EngineHost.RunFrame();
            Assert.DoesNotContain(handlers("UpdateWinNumberEvent"), h => h.Target == (object)arenaBar);
            Assert.DoesNotContain(handlers("ForceStopWinNumberEvent"), h => h.Target == (object)arenaBar);
        }

        // Older framework: the down bar shows the bet window's bet; its bet buttons step through the bets the player's level
        // opens (bet - stops at the first, max bet takes the highest), and the next spin takes the bet shown.
        [Fact]
        public void OlderMachineBetButtonsSetTheBetTheSpinTakes()
        {
            Player.Level = 3; // line bets 5, 10 and 25 open
            server.SlotStrips["dalverexHercules"] = new[] { 3, 4, 5, 6, 7 }.Select(id => new[] { id }).ToArray(); // boards that pay nothing
            var host = EnterG53(out _, out Action tapSpin);
            var ui = UnityEngine.Object.FindObjectOfType<MainGameUIAgent>();
            var data = GameData.Instance;
            double first = data.sceneData.BetList[0] * data.sceneData.Lines;
            Assert.True(TestHost.Wait(() => ui.totalBetLabelUI.text == first.ToString("N0"))); // the bet window's bet, shown from the start
            ui.DecBetButton.gameObject.SendMessage("OnClick");
            Assert.Equal(0, data.sceneData.BetIndex);
            ui.AddBetButton.gameObject.SendMessage("OnClick");
            Assert.Equal(2 * first, data.CurrentTotalBet);
            ui.MaxBetButton.gameObject.SendMessage("OnClick");
            Assert.Equal(5 * first, data.CurrentTotalBet);
            double coins = Player.Coin;
            tapSpin();
            Assert.True(TestHost.Wait(() => host.IsReadyToSpin()));
            Assert.Equal(coins - 5 * first, Player.Coin);
        }

        // Older framework: a spin whose win is 10 times the total bet or more (SPIN's big_win_info) opens the share-win
        // window after the round with its type and amount; its close takes the win's coupon. So does G53's fever's win.
        [Fact]
        public void OlderMachineBigWinOpensTheShareWindow()
        {
            server.SlotStrips["dalverexHercules"] = StandInServer.DefaultStrips.Select(s => new[] { 7, 7, 7 }).ToArray();
            var host = EnterG53(out _, out Action tapSpin);
            tapSpin();
            BigWinMessage share = null;
            Assert.True(TestHost.Wait(() => (share = UnityEngine.Object.FindObjectOfType<BigWinMessage>()) != null));
            var data = GameData.Instance;
            Assert.True(data.ThisWinNum >= 10 * data.CurrentTotalBet);
            Assert.Equal(data.ThisWinNum.ToString("N0"), share.m_WinCoinLabel.text);
            TestHost.Answered(server, "SHARE_COUPON", share.OnClickXButton);
            Assert.True(TestHost.Wait(() => host.IsReadyToSpin() && UnityEngine.Object.FindObjectOfType<BigWinMessage>() == null));

            // G53's fever (a wild on reel 0; its first respin fills the board with wilds: 64 line bets, 12.8 times the
            // total bet): the last ENTER_FEVER_NEXT_LEVEL's big_win_info opens the window after the fever.
            (server.FeverLockOdds, server.FeverWildOdds) = (1, 1);
            server.SlotStrips["dalverexHercules"] = new[] { StandInServer.Wild, 3, 4, 5, 6 }.Select(id => new[] { id }).ToArray();
            tapSpin();
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<G53_Hercules_FeverGame>().IsStarted));
            Assert.True(TestHost.Wait(() => (share = UnityEngine.Object.FindObjectOfType<BigWinMessage>()) != null));
            Assert.Equal((12.8 * data.CurrentTotalBet).ToString("N0"), share.m_WinCoinLabel.text);
            share.OnClickXButton();
            Assert.True(TestHost.Wait(() => host.IsReadyToSpin() && host.NowPlayMode == MainGameHostPlus_Grid.PlayMode.NormalPlayMode));
        }

        // Older framework: a spin the player's coins can't pay is refused by the server (status id 4): the game shows
        // its error message and takes no coins.
        [Fact]
        public void OlderMachineSpinWithoutCoinsShowsTheServersError()
        {
            var host = EnterG53(out _, out Action tapSpin);
            Player.Coin = 1;
            tapSpin();
            Assert.True(TestHost.Wait(() => GameObject.Find("ERROR_STRING_MESSAGE") != null));
            Assert.Equal(1, Player.Coin);
            Assert.False(host.IsShowSpinResult());
        }

        // Older framework: 3 scatters start its free spins, which run from the server's replies (no bet taken, their
        // wins paid) until the server's count reaches its total; the award process shows the free game's display after
        // the trigger's award and takes it down after the last free spin's.
        [Fact]
        public void OlderMachineFreeSpinsRunFromTheServersRepliesToTheirEnd()
        {
            // Every 3-row window of [2,7,7] holds one scatter: reels 0-2 always give 3 scatters.
            server.SlotStrips["dalverexHercules"] = StandInServer.DefaultStrips.Select((s, r) => r < 3 ? new[] { 2, 7, 7 } : s).ToArray();
            var host = EnterG53(out Wheel[] wheels, out Action tapSpin);
            var data = GameData.Instance;
            var (opened, closed) = (0, 0);
            NewAwardProcessCtrl.Instance.OnSpecialDisplayAfterShowAwardEvent += () => opened++;
            NewAwardProcessCtrl.Instance.OnShowAwardAfterPlayFreeGameEvent += () => closed++;
            double coins = Player.Coin;
            tapSpin();
            Assert.True(TestHost.Wait(() => host.IsReadyToSpin()));
            Assert.InRange(wheels.Sum(w => Enumerable.Range(1, StandInServer.Rows).Count(row => w.GetSymbolTypeByID(row) == ALLAVEX.Symbol.Types.Scatter)), 3, 5);
            Assert.Equal(MainGameHostPlus_Grid.PlayMode.FreeGamePlayMode, host.NowPlayMode);
            Assert.Equal(coins - data.CurrentTotalBet + data.ThisWinNum, Player.Coin);
            Assert.Equal("3/3", TestHost.Field<UILabel>(host, "m_FreeGameTimesLabel").text);
            Assert.Equal((1, 0), (opened, closed));

            coins = Player.Coin;
            double won = 0;
            int spins = 0;
            while (host.IsScatter && spins < 10)
            {
                tapSpin();
                Assert.True(TestHost.Wait(() => host.IsReadyToSpin()));
                won += data.ThisWinNum;
                spins++;
            }
            Assert.Equal(StandInServer.FreeSpins, spins);
            Assert.Equal(coins + won, Player.Coin);
            Assert.Equal(MainGameHostPlus_Grid.PlayMode.NormalPlayMode, host.NowPlayMode);
            Assert.Equal((1, 1), (opened, closed));
        }

        // Older framework: G53 re-entered while its free spins are left starts in the free game's scene (START_GAME's
        // free_game_multipiler), and the last free spin takes it back to the main game's scene.
        [Fact]
        public void OlderMachineReenteredInItsFreeSpinsReturnsToTheMainSceneAfterTheLast()
        {
            server.SlotStrips["dalverexHercules"] = StandInServer.DefaultStrips.Select((s, r) => r < 3 ? new[] { 2, 7, 7 } : s).ToArray();
            var host = EnterG53(out _, out Action tapSpin);
            tapSpin();
            Assert.True(TestHost.Wait(() => host.IsReadyToSpin() && host.IsScatter));
            TopBarManager.MonoRef.BackToLobby();
            Assert.True(TestHost.Wait(() => LoadSceneManager.Instance.NowState == SceneState.Lobby && LobbyHost.MonoRef != null
                && (LobbyHost.MonoRef.GetLobbyState() == LobbyHost.LobbyState.IDLE || PopUpMessageCtrl.IsNowShowMessage()))); // its start-up at a window or done
            host = EnterG53(out _, out tapSpin);
            var free = UnityEngine.Object.FindObjectOfType<G53_FreeGame>();
            GameObject mainScene = TestHost.Field<GameObject>(free, "m_MGAnima"), freeScene = TestHost.Field<GameObject>(free, "m_FGAnima");
            Assert.True(host.IsScatter && freeScene.activeSelf && !mainScene.activeSelf);
            for (int spins = 0; host.IsScatter && spins < 10; spins++)
            {
                tapSpin();
                Assert.True(TestHost.Wait(() => host.IsReadyToSpin()));
            }
            Assert.False(host.IsScatter);
            Assert.True(mainScene.activeSelf && !freeScene.activeSelf);
        }

        // Older framework, G53's fever: a wild on reel 0 makes the spin a fever; G53's fever game enters it
        // (ENTER_FEVER_GAME), plays its opening and the respins of ENTER_FEVER_NEXT_LEVEL's levels to the server's last,
        // shows the fever's win (which the server pays), and the machine starts its game again, ready to spin.
        [Fact]
        public void G53FeverRunsFromTheServersLevelsToItsPaidEnd()
        {
            server.SlotStrips["dalverexHercules"] = StandInServer.DefaultStrips.Select((s, r) => r == 0 ? new[] { StandInServer.Wild, 3, 4 } : s.Where(x => x != StandInServer.Scatter).ToArray()).ToArray(); // no free game after it
            var host = EnterG53(out _, out Action tapSpin);
            var fever = UnityEngine.Object.FindObjectOfType<G53_Hercules_FeverGame>();
            int levels = 0;
            EventHandler level = (s, e) => levels++;
            NetworkConnt.Instance.ReceiveFeverNextLevelDataEvent += level;
            tapSpin();
            Assert.True(TestHost.Wait(() => fever.IsStarted));
            Assert.Equal(MainGameHostPlus_Grid.PlayMode.FeverGamePlayMode, host.NowPlayMode);
            double coins = Player.Coin;
            Assert.True(TestHost.Wait(() => fever.IsEnding && host.IsReadyToSpin()));
            NetworkConnt.Instance.ReceiveFeverNextLevelDataEvent -= level;
            Assert.Equal(1 + StandInServer.FeverRespins, levels);
            Assert.Equal(MainGameHostPlus_Grid.PlayMode.NormalPlayMode, host.NowPlayMode);
            Assert.Equal(coins + GameData.Instance.ThisWinNum, Player.Coin);
            // The next spin, tapped at once (a big win: its win effect shows), carries the fever's figures off with its reels,
            // with no throw.
            server.SlotStrips["dalverexHercules"] = StandInServer.DefaultStrips.Select(s => new[] { 7, 7, 7 }).ToArray();
            using var log = TestHost.CatchLog();
            tapSpin();
            Assert.True(TestHost.Wait(() => !host.IsReadyToSpin()) && TestHost.Wait(() => host.IsReadyToSpin()));
            EngineHost.RunFrames(600);
            Assert.False(log.ToString().Contains("Exception: "), log.ToString());
        }

        // A generic game's round: the play button's press, and the game_data of the server's reply to that command.
        JsonNode Round(GG_ButtonEvent play, string command)
        {
            JsonNode reply = null;
            var answer = server.CmdHandlers["GG_PROCESS"];
            server.CmdHandlers["GG_PROCESS"] = (p, d) => { var r = answer(p, d); if ((string)d["command_name"] == command) reply = r["game_data"]?.DeepClone(); return r; };
            play.OnPointerDown(null);
            play.OnPointerUp(null);
            Assert.True(TestHost.Wait(() => reply != null));
            server.CmdHandlers["GG_PROCESS"] = answer;
            return reply;
        }

        static string Stage(object host) => TestHost.Field<object>(host, "m_CurrentStatus").ToString();

        // G96 entered from the lobby, the stand-in drawing balls 1 up to balls a round (a certain draw) and offering up to extraBalls
        // (0: draws collected at once).
        (G96_GameHost host, G96_DownBarCtrl bar) EnterBingo(int balls, int extraBalls)
        {
            server.BingoBalls = balls;
            server.BingoInOrder = true;
            server.BingoExtraBalls = extraBalls;
            Lobby.Enter("dalverexBingoBingo");
            return (UnityEngine.Object.FindObjectOfType<G96_GameHost>(), UnityEngine.Object.FindObjectOfType<G96_DownBarCtrl>());
        }

        // G96 bingo from the lobby: the down bar's play button sends the four cards with the draw (BINGO_MG_FALL_BALL);
        // the balls fall on them, the lines they complete are paid at the round's end (the server's win), the down bar
        // shows the round's win (of every card that pays) and the machine stands by again. Balls 1-60 fill each card's first
        // four columns, completing its line 8 (16 line bets) and no other. The win, 16 times the total bet (10 times or more:
        // GG_PROCESS's social_data.big_win_info), opens the share-win window after the round with its amount; its close takes
        // the win's coupon.
        [Fact]
        public void BingoRoundFromTheLobbyPaysTheLinesTheServersBallsCompleteAndShowsTheirTotal()
        {
            var (host, bar) = EnterBingo(60, 0);
            Assert.True(TestHost.Wait(() => Stage(host) == "Standby"));
            double coins = Player.Coin;
            Round(bar.m_PlayBtnEvent, "BINGO_MG_FALL_BALL");
            BigWinMessage share = null;
            Assert.True(TestHost.Wait(() => (share = UnityEngine.Object.FindObjectOfType<BigWinMessage>()) != null));
            Assert.Equal((4 * 16 * 5).ToString("N0"), share.m_WinCoinLabel.text);
            TestHost.Answered(server, "SHARE_COUPON", share.OnClickXButton);
            Assert.True(TestHost.Wait(() => Stage(host) == "Standby" && UnityEngine.Object.FindObjectOfType<BigWinMessage>() == null));
            Assert.Equal(4 * 16 * 5, bar.WinNumberCounter.dTargetNumber);
            Assert.Equal(coins - 4 * 5 + 4 * 16 * 5, Player.Coin);
            Assert.Equal(Player.Coin, UserData.Instance.m_dCoinNum);
        }

        // A generic game's play button (G96 bingo, G94 match-3): a hold opens the auto-spin menu with the server's counts, and
        // the release that ends the hold leaves it open, playing nothing; a shown count plays that many rounds (a big win's
        // share window waits for its close), then the machine stands by.
        [Theory]
        [InlineData("dalverexBingoBingo", "BINGO_MG_FALL_BALL")]
        [InlineData("dalverexGummyParty", "M3G_MG_SPIN")]
        public void GenericPlayButtonHoldOpensTheAutoSpinMenuWhoseCountPlaysThatManyRounds(string machine, string command)
        {
            server.M3SgScatters = StandInServer.M3Cols * StandInServer.M3Rows + 1; // match-3 rounds with no special game
            if (machine == "dalverexBingoBingo") EnterBingo(4, 0); // bingo rounds that complete no line
            else Lobby.Enter(machine);
            var host = (MonoBehaviour)UnityEngine.Object.FindObjectOfType<G96_GameHost>() ?? UnityEngine.Object.FindObjectOfType<G94_GameHost>();
            var bar = UnityEngine.Object.FindObjectOfType<GG_DownBarCtrlBase>();
            var menu = bar.GetComponentInChildren<GG_AutoSpinHandler>(true);
            Assert.True(TestHost.Wait(() => Stage(host) == "Standby"));
            int rounds = 0;
            var answer = server.CmdHandlers["GG_PROCESS"];
            server.CmdHandlers["GG_PROCESS"] = (p, d) => { rounds += (string)d["command_name"] == command ? 1 : 0; return answer(p, d); };
            bar.m_PlayBtnEvent.OnPointerDown(null);
            Assert.True(TestHost.Wait(() => menu.GetAutoSpinMenuActive()));
            bar.m_PlayBtnEvent.OnPointerUp(null);
            EngineHost.RunFrames(120);
            Assert.True(menu.GetAutoSpinMenuActive());
            Assert.Equal((0, "Standby"), (rounds, Stage(host)));
            var items = menu.GetComponentsInChildren<GG_AutoPlayTimesItem>();
            Assert.Equal(new[] { "50", "10" }, items.Select(i => i.m_TimesLabel.text));
            items.Single(i => i.m_TimesLabel.text == "10").OnClick();
            Assert.True(TestHost.Wait(() => { UnityEngine.Object.FindObjectOfType<BigWinMessage>()?.OnClickXButton(); return rounds == 10 && Stage(host) == "Standby"; }, 60000)); // a big win's share window closed
            EngineHost.RunFrames(600);
            Assert.Equal(10, rounds);
        }

        // A generic game's max bet (G96 bingo, G94 match-3) takes the highest bet the coins cover: with coins for only the
        // lowest, it goes back to that one from a higher bet, the down bar shows it and the next round takes it.
        [Theory]
        [InlineData("dalverexBingoBingo", "BINGO_MG_FALL_BALL")]
        [InlineData("dalverexGummyParty", "M3G_MG_SPIN")]
        public void GenericMaxBetWithCoinsForTheLowestBetShowsAndPlaysTheLowest(string machine, string command)
        {
            Player.Level = 3; // line bets 5, 10 and 25 open
            Player.Coin = 4 * 5; // the lowest total bet (4 lines), no more
            server.M3SgScatters = StandInServer.M3Cols * StandInServer.M3Rows + 1; // match-3 rounds with no special game
            if (machine == "dalverexBingoBingo") EnterBingo(4, 0); // bingo rounds that complete no line
            else Lobby.Enter(machine);
            var host = (MonoBehaviour)UnityEngine.Object.FindObjectOfType<G96_GameHost>() ?? UnityEngine.Object.FindObjectOfType<G94_GameHost>();
            var bar = UnityEngine.Object.FindObjectOfType<GG_DownBarCtrlBase>();
            Assert.True(TestHost.Wait(() => Stage(host) == "Standby"));
            Assert.Equal("20", bar.TotalBetLabelUI.text);
            bar.AddBetButton.onClick.Invoke();
            Assert.Equal("40", bar.TotalBetLabelUI.text);
            bar.MaxBetButton.onClick.Invoke();
            Assert.Equal("20", bar.TotalBetLabelUI.text);
            string bet = null;
            var answer = server.CmdHandlers["GG_PROCESS"];
            server.CmdHandlers["GG_PROCESS"] = (p, d) => { bet ??= d["total_bet"].ToString(); return answer(p, d); };
            Round(bar.m_PlayBtnEvent, command);
            Assert.Equal(20, double.Parse(bet, System.Globalization.CultureInfo.InvariantCulture));
        }

        // G96: a draw that leaves a card one ball short of a line offers extra balls (next_extra_cost): balls 1-60 leave each card's
        // line 0 one ball short, and the 15 balls left pay 29 line bets a card in all (39 a ball). The down bar's extra-buy button buys
        // one: from the coins (taken once, the ball drawn), or, while the coins fall short, through the pay-from-win board (hidden from
        // the machine's start until then), whose Yes buys it from the round's win. The bought ball (the smallest number not drawn on a
        // card) flies to its number, which is marked on its card. The collect button ends the round and pays its win, the bought ball's
        // included, less what was paid from it. The third round is collected without buying.
        [Fact]
        public void BingoDrawOneBallShortOffersAnExtraBallBoughtFromTheCoinsOrTheWinThenCollected()
        {
            Player.Coin = 4 * 5 + 38; // after the first round's bet, a coin short of an extra ball
            var (host, bar) = EnterBingo(60, 3);
            var tip = TestHost.Field<G96_ExtraBuyTipBoardCtrl>(host, "m_ExtraBuyTipBoardCtrl").gameObject;
            var extraBalls = TestHost.Field<G96_BallController[]>(UnityEngine.Object.FindObjectOfType<G96_BallsSystem>(), "m_ExtraBallAry");
            JsonNode extra = null;
            var answer = server.CmdHandlers["GG_PROCESS"];
            server.CmdHandlers["GG_PROCESS"] = (p, d) => { var r = answer(p, d); if ((string)d["command_name"] == "BINGO_MG_EXTRA_BUY") extra = r["game_data"]?.DeepClone(); return r; };
            // A number marked by a drawn ball on its card (the card's number, its bingo mark shown).
            var cards = TestHost.Field<G96_CardController[]>(UnityEngine.Object.FindObjectOfType<G96_CardSystem>(), "m_Cards");
            Func<int, bool> marked = n => cards.SelectMany(c => TestHost.Field<G96_CardNumberCtrl[]>(c, "m_NumberCtrl"))
                .Any(x => TestHost.Field<UnityEngine.UI.Text>(x, "m_NumberText").text == n.ToString() && TestHost.Field<GameObject>(x, "m_BingoMark").activeSelf);
            Func<bool> offered = () => Stage(host) == "ExtraBuyIdle" && bar.ExtraBuyButton.gameObject.activeInHierarchy && bar.ExtraBuyButton.interactable;
            foreach (string pay in new[] { "win", "coins", "" })
            {
                Assert.True(TestHost.Wait(() => { UnityEngine.Object.FindObjectOfType<BigWinMessage>()?.OnClickXButton(); return Stage(host) == "Standby"; }));
                Assert.False(tip.activeInHierarchy);
                double coins = Player.Coin;
                Round(bar.m_PlayBtnEvent, "BINGO_MG_FALL_BALL");
                Assert.True(TestHost.Wait(offered));
                extra = null;
                if (pay != "")
                {
                    bar.ExtraBuyButton.onClick.Invoke();
                    if (pay == "win")
                    {
                        Assert.True(TestHost.Wait(() => tip.activeInHierarchy));
                        Assert.Null(extra);
                        tip.GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.name == "YesButton").onClick.Invoke();
                    }
                    Assert.True(TestHost.Wait(() => extra != null));
                    Assert.False(tip.activeInHierarchy);
                    int ball = (int)extra["extra_num"];
                    Assert.True(TestHost.Wait(() => marked(ball)));
                    Assert.True(TestHost.Wait(() => extraBalls.Any(b => b.BallNumber == ball) && (extra["collect"] != null || offered())));
                }
                if (extra?["collect"] == null) bar.CollectButton.onClick.Invoke();
                Assert.True(TestHost.Wait(() => extra?["collect"] != null));
                Assert.True(TestHost.Wait(() => { UnityEngine.Object.FindObjectOfType<BigWinMessage>()?.OnClickXButton(); return Stage(host) == "Standby"; }));
                Assert.Equal(coins - 4 * 5 - (pay != "" ? 39 : 0) + (double)extra["total_win"], Player.Coin);
                Assert.Equal(Player.Coin, UserData.Instance.m_dCoinNum);
            }
        }

        // G96: four like cards (the first card's numbers) take their awards on one ball, each shown 2 seconds: balls 1-60 pay line 8
        // on all four at its last number (the draw's awards), and a bought extra ball, the first number of their last column,
        // lines 0, 4 and 6 (its awards). The first award ends by its time; the skip button's press during the second ends that
        // one at once and shows the next.
        [Theory]
        [InlineData("m_FallBallAwardList")]
        [InlineData("m_ExtraBuyAwardList")]
        public void BingoSkipDuringTheSecondAwardOnOneBallEndsItAtOnce(string list)
        {
            var (host, bar) = EnterBingo(60, 3);
            Assert.True(TestHost.Wait(() => Stage(host) == "Standby"));
            var cards = UnityEngine.Object.FindObjectOfType<G96_CardSystem>();
            cards.AssignCardNumber(Enumerable.Repeat(cards.AllCardNumber[0], 4).ToArray());
            var award = UnityEngine.Object.FindObjectOfType<G96_AwardCtrl>();
            Round(bar.m_PlayBtnEvent, "BINGO_MG_FALL_BALL");
            if (list == "m_ExtraBuyAwardList")
            {
                Assert.True(TestHost.Wait(() => Stage(host) == "ExtraBuyIdle"));
                bar.ExtraBuyButton.onClick.Invoke();
            }
            System.Collections.Generic.List<G96_AwardCtrl.ShowBallAwardInfo> awards = null;
            Assert.True(TestHost.Wait(() => (awards = TestHost.Field<System.Collections.Generic.List<G96_AwardCtrl.ShowBallAwardInfo>>(award, list))?.Count >= 4));
            int count = awards.Count;
            Assert.True(TestHost.Wait(() => awards.Count == count - 2)); // the second award shown by the first one's end
            bar.SkipButton.onClick.Invoke();
            Assert.Equal(count - 3, awards.Count);
        }

        // G94's info button opens its paytable, whose odds page shows the server's pays (GG_START_GAME's odds: a run of 3 or
        // more of a symbol pays its cells times its id over 10, times the total bet); its close button shuts it.
        [Fact]
        public void Match3InfoButtonOpensThePayTableWithTheServersOdds()
        {
            Lobby.Enter("dalverexGummyParty");
            var host = UnityEngine.Object.FindObjectOfType<G94_GameHost>();
            Assert.True(TestHost.Wait(() => Stage(host) == "Standby"));
            UnityEngine.Object.FindObjectOfType<GG_DownBarCtrlBase>().InfoPageButton.onClick.Invoke();
            var board = UnityEngine.Object.FindObjectOfType<UGUI_GameInfoBoard>();
            Assert.True(board.gameObject.activeSelf);
            var three = board.GetComponentsInChildren<UGUI_GameInfoOddBox>(true).Single(b => b.OddIndex == 3); // on the second page
            Assert.StartsWith("x3. 0.9\nx4. 1.2\nx5. 1.5\n", three.ValueLabel.text);
            // A leftward drag turns to the odds page; a drag with no sideways move (an upward one) leaves it there.
            var drag = board.GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers.First(t => t.eventID == UnityEngine.EventSystems.EventTriggerType.Drag).callback;
            var page = three.GetComponentInParent<UGUI_GameInfoPage>(true).gameObject;
            drag.Invoke(new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(-20, 0) });
            Assert.True(page.activeSelf);
            EngineHost.RunFrames(60);
            drag.Invoke(new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(0, 20) });
            Assert.True(page.activeSelf);
            board.GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.name == "CloseButton").onClick.Invoke();
            Assert.True(TestHost.Wait(() => !board.gameObject.activeSelf));
        }

        // G94 match-3 from the lobby: the play button's spin (M3G_MG_SPIN) takes the bet and drops the server's board
        // onto the columns' symbols, which come to rest on their brake clip's event; a board's runs are eliminated and the
        // rest falls (M3G_MG_FALL) until a board has none. A last board with a scatter starts the special game: its board's
        // closing clip leads to its spins (M3G_SG) to the server's last, and its result board shows the round's win (paid by
        // the server) until its clip's end hands back to the main game, which stands by: the play button takes the next spin.
        // A round's win from 10 times the bet (its last reply's social_data.big_win_info) opens the share-win window first.
        [Fact]
        public void Match3RoundFromTheLobbyFallsThroughItsSpecialGameShowsItsWinAndTakesTheNextSpin()
        {
            server.M3SgScatters = 1; // a scatter on the round's last board
            server.M3Symbols = 3; // long falls: most rounds a big win
            string bet = Lobby.Enter("dalverexGummyParty");
            var host = UnityEngine.Object.FindObjectOfType<G94_GameHost>();
            var bar = UnityEngine.Object.FindObjectOfType<GG_DownBarCtrlBase>();
            var play = bar.m_PlayBtnEvent;
            Assert.True(TestHost.Wait(() => Stage(host) == "Standby"));
            Assert.Equal(("TOTAL BET 20", "20"), (bet, bar.TotalBetLabelUI.text)); // the bet window's and the down bar's: the round's bet
            JsonNode last = null;
            int falls = 0, specials = 0;
            var answer = server.CmdHandlers["GG_PROCESS"];
            server.CmdHandlers["GG_PROCESS"] = (p, d) =>
            {
                var r = answer(p, d);
                last = r["game_data"]?.DeepClone();
                falls += last?["fall_symbols"] != null ? 1 : 0;
                specials += (string)d["command_name"] == "M3G_SG" ? 1 : 0;
                return r;
            };
            double coins = Player.Coin;
            var spin = Round(play, "M3G_MG_SPIN");
            var board = spin["result_symbols"].AsArray().Select(c => c.AsArray().Select(v => (int)v)).ToArray();
            int[] Shown(M3G_Wheel w) => TestHost.Field<M3G_Symbol[]>(w, "m_VsblSymbolAry").Select(x => TestHost.Field<M3G_SymbolSetting.SymbolSettingInfo>(x, "m_SymbolInfo")?.SymbolID ?? 0).ToArray();
            var wheels = UnityEngine.Object.FindObjectOfType<M3G_WheelBlockCtrl>().m_WheelAry;
            Assert.True(TestHost.Wait(() => wheels.Select((w, c) => Shown(w).SequenceEqual(board[c])).All(same => same)));
            Assert.True(TestHost.Wait(() => Stage(host) == "SpecialGame", 60000)); // (long falls)
            BigWinMessage share = null;
            Assert.True(TestHost.Wait(() => (share = UnityEngine.Object.FindObjectOfType<BigWinMessage>()) != null || Stage(host) == "Standby", 60000));
            Assert.True(falls > 0 && specials > StandInServer.M3SgSpins); // its start and its spins (and their falls)
            double won = (double)last["total_win"];
            Assert.Equal(won >= 10 * 4 * 5, share != null); // a big win (its share-win window) from 10 times the bet
            if (share != null) TestHost.Answered(server, "SHARE_COUPON", share.OnClickXButton);
            Assert.True(TestHost.Wait(() => Stage(host) == "Standby"));
            Assert.Equal(won.ToString("N0"), TestHost.Field<UnityEngine.UI.Text>(UnityEngine.Object.FindObjectOfType<G94_SpecialGameCtrl>(), "m_YouWinNum").text);
            Assert.Equal(coins - 4 * 5 + won, Player.Coin); // the first bet (4 x 5) and the round's win (its special game's too)
            Assert.Equal(Player.Coin, UserData.Instance.m_dCoinNum);
            Round(play, "M3G_MG_SPIN");
        }
    }

    /// <summary>What the slot tests share: a machine entered from the lobby as a player enters it.</summary>
    static class Lobby
    {
        /// <summary>Taps the machine's icon in the lobby's strip and its bet window's first bet; returns the bet's text once the machine's scene is up.</summary>
        public static string Enter(string machineId)
        {
            var machine = MachineCtrl.Instance.m_MachineDataList.First(m => m.m_sMachineID == machineId);
            UnityEngine.Object.FindObjectOfType<MachineIconMenuManager>().RemoteStartMachine(machine);
            var bet = UnityEngine.Object.FindObjectOfType<MachineSelectBetMessageWindow>().m_SelectButton[0];
            bool jackpot = bet.m_JackPotOn.activeSelf;
            string shown = (jackpot ? bet.m_JackpotBetInfoLabel : bet.m_BetInfoLabel).text;
            (jackpot ? bet.m_JackPotOn : bet.m_On).SendMessage("OnClick"); // a jackpot bet's or a plain one's
            Assert.True(TestHost.Wait(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == DragonCtrl.GetMachineSceneName(machineId)));
            return shown;
        }
    }
}
