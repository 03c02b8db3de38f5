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
    // Job 9: the older slot framework (GDKLinker sends START_GAME / SPIN through NetCnct, NetworkConnt
    // hands the game blocks to the ALLAVEX main game host, whose reels stop on view_reels; G53's fever
    // game) and the generic games (MachineHostGeneric / GenericGDK: G96 bingo, G94 match-3).
    public class GenericSlotTests : IDisposable
    {
        readonly StandInServer server = TestHost.StartServer();
        readonly System.IO.StringWriter log = new System.IO.StringWriter();
        GameObject mgAnima, fgAnima;
        G53_Hercules_FeverGame fever;
        UILabel freeTimes;

        public void Dispose()
        {
            DragonCtrl.s_sNowMachineID = string.Empty;
            GameData.Instance.moduleType = Define.MachineModule.MachineModule_1;
            EngineHost.Reset();
            server.Dispose();
        }

        /// <summary>A device login through NetCnct, as the Login scene does it; returns the server's player.</summary>
        StandInServer.Player LogIn()
        {
            Console.SetOut(log);
            return TestHost.LogIn(server, "slots2-device-" + Guid.NewGuid().ToString("N"));
        }

        static void Set(object target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go.AddComponent<T>();
        }

        // G53 (Hercules) as its scene holds it, with blank objects for the art: the grid host, 5 reels
        // of 6 symbols (3 shown), symbol ids 0-11 with 2 the scatter, the free-game bar, G53's free game
        // and fever game (its prefab's content filled by FillScene), the win effects and the game's audio.
        MainGameHostPlus_Grid BuildG53(out Wheel[] wheels)
        {
            var root = new GameObject("G53");
            root.SetActive(false);
            var host = root.AddComponent<MainGameHostPlus_Grid>();
            var manager = Child<WheelController_Grid>(root, "Wheels");
            wheels = Enumerable.Range(0, StandInServer.Reels).Select(r =>
            {
                var wheel = Child<Wheel_Grid>(manager.gameObject, "Wheel" + r);
                wheel.Symbols = Enumerable.Range(0, 6).Select(s => Child<ALLAVEX.Symbol>(wheel.gameObject, "Symbol" + s)).ToArray();
                foreach (var symbol in wheel.Symbols) symbol.gameObject.AddComponent<UISprite>();
                return (Wheel)wheel;
            }).ToArray();
            Set(manager, "m_Wheels", wheels);
            Set(manager, "m_SymbolIds", Enumerable.Range(0, 12).ToArray());
            Set(manager, "m_SymbolTypes", Enumerable.Range(0, 12).Select(id => id == StandInServer.Scatter ? ALLAVEX.Symbol.Types.Scatter : ALLAVEX.Symbol.Types.Normal).ToArray());
            var free = Child<G53_FreeGame>(root, "FreeGame");
            Set(free, "m_MainGameHost", host);
            foreach (string f in new[] { "m_MGSceneGobj", "m_MGFrameGobj", "m_FGSceneGobj", "m_FGFrameGobj" })
                Set(free, f, new GameObject(f));
            Set(free, "m_MGAnima", mgAnima = new GameObject("MGAnima"));
            Set(free, "m_FGAnima", fgAnima = new GameObject("FGAnima"));
            fever = Child<G53_Hercules_FeverGame>(root, "FeverGame");
            fever.gameObject.AddComponent<UIPanel>();
            fever.m_MainGameHost = host;
            fever.m_WheelCtrl_Grid = manager;
            fever.m_FreeGameCtrl = free;
            FillScene(fever, 2);
            fever.m_SpecialSymMove.gameObject.AddComponent<UIPanel>();
            Set(fever.m_RespinCtrl, "m_NumSpriteName", new[] { "1", "2", "3" });
            Set(new GameObject("Audio").AddComponent<MainGameAudioManager>(), "m_Sounds", new AudioSource[0]);
            Set(host, "m_EffectManager", FillScene(Child<EffectManager>(root, "Effects"), 0));
            Set(host, "m_WheelManager", manager);
            Set(host, "m_FreeGame", free);
            Set(host, "m_FeverGame", fever);
            Set(host, "m_FreeGameBar", new GameObject("FreeGameBar"));
            Set(host, "m_FreeGameTimesLabel", freeTimes = new GameObject("FreeGameTimes").AddComponent<UILabel>());
            root.SetActive(true);
            return host;
        }

        /// <summary>
        /// A prefab's content, blank: each serialized object field left empty gets one (a GameObject with
        /// the tweens, sprite and sprite animation the code takes; a component, filled so to depth), each
        /// such array 16 of them (4 white sprites of a Hercules figure, 20 lock sprites), other arrays none.
        /// </summary>
        static T FillScene<T>(T c, int depth) where T : Component
        {
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType, et = ft.IsArray ? ft.GetElementType() : ft;
                    bool isObject = et == typeof(GameObject) || typeof(Component).IsAssignableFrom(et) && !typeof(MainGameHost).IsAssignableFrom(et) && !typeof(WheelManager).IsAssignableFrom(et);
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || (f.GetValue(c) as UnityEngine.Object) || ft.IsArray && f.GetValue(c) != null || !ft.IsArray && !isObject) continue;
                    int size = !ft.IsArray ? 1 : !isObject ? 0 : f.Name == "m_WhiteSprite" ? 4 : f.Name == "m_SymbolLockList" ? 20 : 16;
                    var items = Array.CreateInstance(et, size);
                    for (int i = 0; i < size; i++)
                    {
                        var go = new GameObject(f.Name + i);
                        go.transform.parent = c.transform;
                        if (et == typeof(GameObject)) { foreach (var k in new[] { typeof(TweenAlpha), typeof(TweenFill), typeof(UISprite), typeof(UISpriteAnimation) }) go.AddComponent(k); items.SetValue(go, i); }
                        else items.SetValue(depth > 0 ? FillScene(go.AddComponent(et), depth - 1) : go.AddComponent(et), i);
                    }
                    f.SetValue(c, ft.IsArray ? items : items.GetValue(0));
                }
            return c;
        }

        /// <summary>The shown rows of each reel, top to bottom, reel after reel (as view_reels).</summary>
        static int[] Board(Wheel[] wheels)
        {
            return wheels.SelectMany(w => Enumerable.Range(0, StandInServer.Rows).Select(k => w.SymbolAtRow(StandInServer.Rows - k).Info.SpriteIndex)).ToArray();
        }

        // Enters G53: GDKLinker's START_GAME reply reaches the host through NetworkConnt, and the
        // reels stand on its start board (view_reels).
        MainGameHostPlus_Grid EnterG53(out Wheel[] wheels)
        {
            DragonCtrl.s_sNowMachineID = "dalverexHercules";
            DragonCtrl.s_iInitBetID = 0;
            GameData.Instance.moduleType = Define.MachineModule.MachineModule_3;
            var host = BuildG53(out wheels);
            int[] start = null;
            host.Event_InitSymbolId += view => start = view;
            GDKLinker.Instance.SendStartGame(53);
            Assert.True(TestHost.Wait(() => start != null), log.ToString());
            Assert.Equal(StandInServer.Reels * StandInServer.Rows, start.Length);
            Assert.Equal(start, Board(wheels));
            Assert.True(host.IsReadyToSpin());
            return host;
        }

        // Older framework: a spin the player's coins can't pay
        // is refused by the server (status id 4): the game shows its error message and takes no coins.
        [Fact]
        public void OlderFrameworkSpinWithoutCoinsShowsTheServersError()
        {
            var player = LogIn();
            var host = EnterG53(out _);
            Assert.False(ErrorMessage.IsShow);

            player.Coin = 1;
            host.spinWheelRequest();
            Assert.True(TestHost.Wait(() => GameObject.Find("ERROR_STRING_MESSAGE") != null), log.ToString());
            Assert.Equal(1, player.Coin);
            Assert.False(host.IsShowSpinResult());
            PopUpMessageCtrl.DestroyAllPopUpMessage();
            EngineHost.RunFrame();
            Assert.False(ErrorMessage.IsShow);
        }

        // Older framework: 3 scatters start its free spins, which run from
        // the server's replies (no bet taken, their wins paid) until the server's count reaches its total.
        [Fact]
        public void OlderFrameworkFreeSpinsRunFromTheServersRepliesToTheirEnd()
        {
            var player = LogIn();
            // Every 3-row window of [2,7,7] holds one scatter: reels 0-2 always give 3 scatters.
            server.SlotStrips["dalverexHercules"] = StandInServer.DefaultStrips.Select((s, r) => r < 3 ? new[] { 2, 7, 7 } : s).ToArray();
            var host = EnterG53(out Wheel[] wheels);
            Assert.False(host.IsScatter);

            var data = GameData.Instance;
            double totalBet = data.sceneData.BetList[data.sceneData.BetIndex] * DragonCtrl.s_iMaxLines;
            double coins = player.Coin;
            int[] shown = null;
            host.Event_SpinEnd += result => { shown = result; return false; };
            host.spinWheelRequest();
            Assert.False(host.IsReadyToSpin());
            Assert.True(TestHost.Wait(() => host.IsReadyToSpin()), log.ToString());
            Assert.Equal(shown, Board(wheels));
            Assert.InRange(wheels.Sum(w => Enumerable.Range(1, StandInServer.Rows).Count(row => w.GetSymbolTypeByID(row) == ALLAVEX.Symbol.Types.Scatter)), 3, 5);
            Assert.True(host.IsScatter);
            Assert.Equal(MainGameHostPlus_Grid.PlayMode.FreeGamePlayMode, host.NowPlayMode);
            Assert.Equal(coins - totalBet + data.ThisWinNum, player.Coin);
            Assert.Equal("3/3", freeTimes.text);
            Assert.True(fgAnima.activeSelf);
            Assert.False(mgAnima.activeSelf);

            coins = player.Coin;
            double won = 0;
            int spins = 0;
            while (host.IsScatter && spins < 10)
            {
                host.spinWheelRequest();
                Assert.True(TestHost.Wait(() => host.IsReadyToSpin()), log.ToString());
                Assert.Equal(shown, Board(wheels));
                won += data.ThisWinNum;
                spins++;
            }
            Assert.Equal(StandInServer.FreeSpins, spins);
            Assert.Equal(StandInServer.FreeSpins, data.FreeSpinTimes);
            Assert.Equal(coins + won, player.Coin);
            Assert.Equal(MainGameHostPlus_Grid.PlayMode.NormalPlayMode, host.NowPlayMode);
            Assert.False(fgAnima.activeSelf);
            Assert.True(mgAnima.activeSelf);
        }

        // Older framework, G53's fever: a wild on reel 0 makes the spin a fever; G53's fever game enters
        // it (ENTER_FEVER_GAME), plays its opening and the respins of ENTER_FEVER_NEXT_LEVEL's levels
        // to the server's last, shows the fever's win (which the server pays), and the machine starts
        // its game again, ready to spin.
        [Fact]
        public void G53FeverRunsFromTheServersLevelsToItsPaidEnd()
        {
            var player = LogIn();
            server.SlotStrips["dalverexHercules"] = StandInServer.DefaultStrips.Select((s, r) => r == 0 ? new[] { StandInServer.Wild, 3, 4 } : s.Where(x => x != StandInServer.Scatter).ToArray()).ToArray(); // no free game after it
            var host = EnterG53(out _);
            int levels = 0;
            EventHandler level = (s, e) => levels++;
            NetworkConnt.Instance.ReceiveFeverNextLevelDataEvent += level;
            host.spinWheelRequest();
            Assert.True(TestHost.Wait(() => fever.IsStarted), log.ToString());
            Assert.Equal(MainGameHostPlus_Grid.PlayMode.FeverGamePlayMode, host.NowPlayMode);
            double coins = player.Coin;
            Assert.True(TestHost.Wait(() => fever.IsEnding && host.IsReadyToSpin()), log.ToString());
            NetworkConnt.Instance.ReceiveFeverNextLevelDataEvent -= level;
            Assert.Equal(1 + StandInServer.FeverRespins, levels);
            Assert.Equal(MainGameHostPlus_Grid.PlayMode.NormalPlayMode, host.NowPlayMode);
            Assert.Equal(coins + GameData.Instance.ThisWinNum, player.Coin);
        }

        // G96 bingo through MachineHostGeneric and G96's protocol processor (the test plays
        // G96_GameHost's part): GG_START_GAME gives the jackpot bet range; the cards go out with
        // BINGO_MG_FALL_BALL, the server draws every ball, so each card ends on the full-card line
        // (which cancels the lines it holds); the round's end takes the server's balance.
        [Fact]
        public void BingoCardsSentWithTheDrawAreAwardedTheServersBallsAndLines()
        {
            var player = LogIn();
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
            Assert.True(TestHost.Wait(() => started), log.ToString());
            GenericGDK.Instance.Event_SceneStartEnd(new GameObject("PlatformUIRoot"));
            Assert.NotNull(start);
            Assert.Equal(G96_RecoveryType.None, start.RecoveryType);
            Assert.Equal(500 * 4, start.JPMaxBet);
            Assert.Equal(5 * 4, start.JPMinBet);

            int[][] cards = { Enumerable.Range(1, 15).ToArray(), Enumerable.Range(31, 15).Reverse().ToArray() };
            double coins = player.Coin;
            Assert.True(processor.SendGameProcess(new G96_SendCmdArgs { CmdType = QUAVATO.GenericGameDataSet.CmdType.BINGO_MG_FALL_BALL, Line = 2, LineBet = 5, TotalBet = 10, AllCardNumber = cards }));
            Assert.True(TestHost.Wait(() => result != null), log.ToString());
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
            Assert.True(TestHost.Wait(() => back), log.ToString());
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
            var player = LogIn();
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
            Assert.True(TestHost.Wait(() => started), log.ToString());
            GenericGDK.Instance.Event_SceneStartEnd(new GameObject("PlatformUIRoot"));

            M3G_GameProcessArgs Send(QUAVATO.GenericGameDataSet.CmdType cmd)
            {
                result = null;
                Assert.True(processor.SendGameProcess(new M3G_SendGPCmdArgs { CmdType = cmd, TotalBet = 20 }));
                Assert.True(TestHost.Wait(() => result != null), log.ToString());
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
}
