using System;
using System.Linq;
using System.Reflection;
using ALLAVEX;
using Ark;
using QUAVATO;
using QUAVATO.GenericGameDataSet;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Job 9: the older slot framework and the generic games, entered from the lobby: the machine's icon and its bet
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

        static T Field<T>(object target, string field)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) return (T)f.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, field);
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
            wheels = Field<Wheel[]>(UnityEngine.Object.FindObjectOfType<WheelController_Grid>(), "m_Wheels");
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
            Assert.Equal("3/3", Field<UILabel>(host, "m_FreeGameTimesLabel").text);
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

        // Older framework, G53's fever: a wild on reel 0 makes the spin a fever; G53's fever game enters it
        // (ENTER_FEVER_GAME), plays its opening and the respins of ENTER_FEVER_NEXT_LEVEL's levels to the server's last,
        // shows the fever's win (which the server pays), and the machine starts its game again, ready to spin.
        [Fact]
        public void G53FeverRunsFromTheServersLevelsToItsPaidEnd()
        {
            server.SlotStrips["dalverexHercules"] = StandInServer.DefaultStrips.Select((s, r) => r == 0 ? new[] { StandInServer.Wild, 3, 4 } : s).ToArray();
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
        }

        // G96 bingo through MachineHostGeneric and G96's protocol processor (the test plays
        // G96_GameHost's part): GG_START_GAME gives the jackpot bet range; the cards go out with
        // BINGO_MG_FALL_BALL, the server draws every ball, so each card ends on the full-card line
        // (which cancels the lines it holds); the round's end takes the server's balance.
        [Fact]
        public void BingoCardsSentWithTheDrawAreAwardedTheServersBallsAndLines()
        {
            var player = Player;
            server.BingoBalls = StandInServer.BingoMax;
            DragonCtrl.s_sNowMachineID = "G96";
            new GameObject("Jackpots").AddComponent<JackpotNumberCount>(); // the lobby's, kept in the machine scene
            new GameObject("TopBar").AddComponent<TopBarMainRoot>();
            var machine = new GameObject("MachineHostGeneric").AddComponent<MachineHostGeneric>();
            var processor = new GameObject("Protocol").AddComponent<G96_PotocolProcessor>();
            processor.Init();
            G96_StartGameArgs start = null;
            G96_GameProcessArgs result = null;
            processor.Event_StartGameBack = a => start = (G96_StartGameArgs)a;
            processor.Event_GameProcessBack = a => result = (G96_GameProcessArgs)a;
            bool started = false;
            machine.SendStartGame("G96", () => started = true);
            Assert.True(TestHost.Wait(() => started));
            GenericGDK.Instance.Event_SceneStartEnd(new GameObject("PlatformUIRoot"));
            Assert.NotNull(start);
            Assert.Equal(G96_RecoveryType.None, start.RecoveryType);
            Assert.Equal(500 * 4, start.JPMaxBet);
            Assert.Equal(5 * 4, start.JPMinBet);

            int[][] cards = { Enumerable.Range(1, 15).ToArray(), Enumerable.Range(31, 15).Reverse().ToArray() };
            double coins = player.Coin;
            Assert.True(processor.SendGameProcess(new G96_SendCmdArgs { CmdType = QUAVATO.GenericGameDataSet.CmdType.BINGO_MG_FALL_BALL, Line = 2, LineBet = 5, TotalBet = 10, AllCardNumber = cards }));
            Assert.True(TestHost.Wait(() => result != null));
            var draw = result.FallBallResultData;
            Assert.Equal(Enumerable.Range(1, StandInServer.BingoMax), draw.FallBallAry.OrderBy(b => b));
            Assert.Equal(coins - 10, UserData.Instance.m_dCoinNum);
            foreach (var card in new[] { 0, 1 })
            {
                var wins = draw.AwardInfoList.Where(a => a.CardID == card).ToList();
                Assert.Equal(StandInServer.BingoLines.Length, wins.Count);
                // Each line is paid at the ball that completes it on this card.
                Assert.All(wins, a => Assert.Equal(a.FallIndex, StandInServer.BingoLines[a.WinData.LineID].Max(i => Array.IndexOf(draw.FallBallAry, cards[card][i]))));
                var last = wins.OrderBy(a => a.FallIndex).Last();
                Assert.Equal((int)G96_Define.OddsLine.AllBingo, last.WinData.LineID);
                Assert.Equal(5d * StandInServer.BingoOdds(last.WinData.LineID), last.WinData.TotalWinAmount);
            }
            Assert.True(draw.IsCollect);
            Assert.Equal(2 * 5d * StandInServer.BingoOdds((int)G96_Define.OddsLine.AllBingo), draw.TotalAwardData.TotalWin);
            Assert.Equal(GenericGDK.WinType.BigWin, draw.TotalAwardData.WinType);

            bool back = false;
            GenericGDK.Instance.Event_PlatformBackToGame = t => back = true;
            GenericGDK.Instance.Event_PlatformTime(GenericGDK.PlatformTimeType.OneCycleFinish);
            Assert.True(TestHost.Wait(() => back));
            Assert.Equal(coins - 10 + draw.TotalAwardData.TotalWin, player.Coin);
            Assert.Equal(player.Coin, UserData.Instance.m_dCoinNum);
        }

        // G94 match-3 through MachineHostGeneric and G94's protocol processor (the test plays
        // Match3GameHost's part): a spin takes the bet and drops a board; while it has runs, a fall
        // removes their cells, the rest drops and the waiting symbols fill each column from the top,
        // each step paying its runs, until a board without runs ends the round.
        [Fact]
        public void Match3SpinFallsUntilNoRunIsLeft()
        {
            var player = Player;
            DragonCtrl.s_sNowMachineID = "G94";
            new GameObject("Jackpots").AddComponent<JackpotNumberCount>();
            new GameObject("TopBar").AddComponent<TopBarMainRoot>();
            var machine = new GameObject("MachineHostGeneric").AddComponent<MachineHostGeneric>();
            var processor = new GameObject("Protocol").AddComponent<G94_ProtocolProcessor>();
            processor.Init();
            M3G_GameProcessArgs result = null;
            processor.Event_GameProcessBack = a => result = (M3G_GameProcessArgs)a;
            bool started = false;
            machine.SendStartGame("G94", () => started = true);
            Assert.True(TestHost.Wait(() => started));
            GenericGDK.Instance.Event_SceneStartEnd(new GameObject("PlatformUIRoot"));

            M3G_GameProcessArgs Send(QUAVATO.GenericGameDataSet.CmdType cmd)
            {
                result = null;
                Assert.True(processor.SendGameProcess(new M3G_SendGPCmdArgs { CmdType = cmd, TotalBet = 20 }));
                Assert.True(TestHost.Wait(() => result != null));
                return result;
            }
            double coins = player.Coin, won;
            int spins, falls = 0;
            var step = Send(QUAVATO.GenericGameDataSet.CmdType.M3G_MG_SPIN);
            for (spins = 1; step.ShowAwardArgs.EliminateList.Count == 0 && spins < 20; spins++)
                step = Send(QUAVATO.GenericGameDataSet.CmdType.M3G_MG_SPIN);
            won = step.ShowAwardArgs.ThisWin;
            Assert.Equal(QUAVATO.GenericGameDataSet.CmdType.M3G_MG_SPIN, step.CmdType);
            while (step.ShowAwardArgs.EliminateList.Count > 0 && falls < 100)
            {
                var before = step;
                step = Send(QUAVATO.GenericGameDataSet.CmdType.M3G_MG_FALL);
                falls++;
                Assert.Equal(QUAVATO.GenericGameDataSet.CmdType.M3G_MG_FALL, step.CmdType);
                for (int c = 0; c < StandInServer.M3Cols; c++)
                {
                    // The column keeps its cells outside the runs, below the symbols that were waiting nearest above it.
                    var kept = before.ResultSymbols[c].Where((s, r) => !before.ShowAwardArgs.EliminateList.Any(e => e.PosAry[c][r] > 0)).ToArray();
                    int n = StandInServer.M3Rows - kept.Length;
                    var dropped = before.PreFallSymbols[c].Skip(StandInServer.M3Rows - n).ToArray();
                    Assert.Equal(dropped.Concat(kept), step.ResultSymbols[c]);
                    Assert.Equal(dropped.Concat(new short[kept.Length]), step.FallSymbols[c]);
                }
                Assert.All(before.ShowAwardArgs.EliminateList, e => Assert.All(Enumerable.Range(0, StandInServer.M3Cols), c =>
                    Assert.All(Enumerable.Range(0, StandInServer.M3Rows).Where(r => e.PosAry[c][r] > 0), r => Assert.Equal(e.SymbolID, before.ResultSymbols[c][r]))));
                won += step.ShowAwardArgs.ThisWin;
            }
            Assert.True(falls > 0);
            Assert.Empty(step.ShowAwardArgs.EliminateList);
            Assert.Equal(won, step.ShowAwardArgs.TotalWin);
            Assert.Equal(coins - 20 * spins + won, player.Coin, 6);
        }
    }

    /// <summary>What the slot tests share: a machine entered from the lobby as a player enters it.</summary>
    static class Lobby
    {
        /// <summary>Taps the machine's icon in the lobby's strip and its bet window's first bet; returns once the machine's scene is up.</summary>
        public static void Enter(string machineId)
        {
            var machine = MachineCtrl.Instance.m_MachineDataList.First(m => m.m_sMachineID == machineId);
            UnityEngine.Object.FindObjectOfType<MachineIconMenuManager>().RemoteStartMachine(machine);
            UnityEngine.Object.FindObjectOfType<MachineSelectBetMessageWindow>().m_SelectButton[0].m_On.SendMessage("OnClick");
            Assert.True(TestHost.Wait(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == DragonCtrl.GetMachineSceneName(machineId)));
        }
    }
}
