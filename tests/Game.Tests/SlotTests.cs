using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ark;
using GameServer;
using PathologicalGames;
using QUAVATO;
using QUAVATO.SlotGameEx;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Job 8: a SlotGameEx machine (SlotGDK + MainGameHostEx, its wheels, award and special-game
    // agent) runs START_GAME_EX / SPIN_EX / NEXT_FEVER_EX replies of the server stand-in. The test
    // plays the platform's part that MachineHostEx plays (sends the commands and hands the replies
    // to SlotGDK, shows the win effect, presses the start button of a special game).
    public class SlotTests : IDisposable
    {
        readonly StandInServer server;
        readonly ArkClient client = new ArkClient();
        readonly List<string> errors = new List<string>();
        readonly List<double> winCounts = new List<double>();
        readonly List<AwardControllerEx.AwardData> awards = new List<AwardControllerEx.AwardData>();
        int feverCommands;
        MainGameHostEx host;
        WheelBlockControllerEx block;

        public SlotTests()
        {
            server = TestHost.StartServer();
            MainGameHostEx.MonoRef = null;
            ArkClient.ResultStatus? status = null;
            client.Login((type, s, data, sn, www, extra) => status = s, server.HttpBaseUrl, ArkClient.LoginType.Device, 10, null, "", "", "slot-device");
            Assert.True(TestHost.Wait(() => status != null));
            var gdk = SlotGDK.Instance;
            gdk.Error = e => errors.Add(e);
            gdk.Event_ShowWinAnimCount = (win, time) => winCounts.Add(win);
            gdk.Event_PlayWinEffect = data => { awards.Add(data); gdk.Event_WinEffectIsDespawn?.Invoke(); };
            gdk.Event_ShowEnterSpecialGameBtn = () => gdk.Event_ClickSpGameStartBtn?.Invoke();
            gdk.SendNextFeverCmd = (id, data) =>
            {
                feverCommands++;
                var req = new JSON();
                req["sg_id"] = id;
                Send("NEXT_FEVER_EX", req, reply => gdk.SetNextFeverData(reply));
            };
        }

        public void Dispose()
        {
            EngineHost.Reset();
            server.Dispose();
            // The events this test set on the slot framework's singleton go with it (a later machine subscribes afresh).
            typeof(SlotGDK).GetField("_Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }

        void Send(string cmd, JSON data, Action<JSON> onReply)
        {
            client.SendCmd("game", cmd, data, (type, s, reply, sn, www, extra) => onReply(reply));
        }

        JSON Call(string cmd, JSON data)
        {
            JSON reply = null;
            Send(cmd, data, r => reply = r);
            Assert.True(TestHost.Wait(() => reply != null));
            return reply;
        }

        StandInServer.Player Player => server.FindPlayer(client.ArkId);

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

        // The machine scene as its prefab holds it, with blank objects for the art: a 5x3 wheel
        // block (one symbol above and below the frame), the award controller with its bingo-frame
        // controller, the symbol table, the audio manager (with the bingo alarm's clip) and the special-game agent with G56's
        // free game (sg_id 0).
        void BuildMachine()
        {
            var root = new GameObject("Machine");
            root.SetActive(false);
            host = root.AddComponent<MainGameHostEx>();
            root.AddComponent<AudioSourcePool>();
            root.AddComponent<SlotAudioManager>().m_CommonAudioDic["bingo_alarm"] = new AudioClip();
            var symbols = root.AddComponent<SymbolSetting>();
            Set(symbols, "m_SymbolIDAry", Enumerable.Range(1, 7).Select(id => new SymbolSetting.SymbolSettingItem
            { SymbolID = id, SymbolType = id == StandInServer.Wild ? SymbolType.Wild : id == StandInServer.Scatter ? SymbolType.Scatter : SymbolType.Normal }).ToArray());

            var wheels = Child<WheelsBlockManagerEx>(root, "Wheels");
            block = Child<WheelBlockControllerEx>(wheels.gameObject, "Block0");
            block.WheelRotateInfoList.List.Add(new WheelRotateInfo());
            block.WheelAry = new WheelEx[StandInServer.Reels];
            for (int r = 0; r < StandInServer.Reels; r++)
            {
                var wheel = Child<WheelEx>(block.gameObject, "Wheel" + r);
                wheel.transform.localPosition = new Vector3(r * 100, 0, 0);
                wheel.VisibleSymbolAmount = StandInServer.Rows;
                for (int s = 0; s < StandInServer.Rows + 2; s++)
                {
                    var symbol = Child<SymbolEx>(wheel.gameObject, "Symbol" + s);
                    symbol.gameObject.AddComponent<UISprite>();
                    symbol.transform.localPosition = new Vector3(0, 200 - s * 100, 0);
                }
                block.WheelAry[r] = wheel;
            }
            wheels.WheelControllerList.List.Add(new WheelsBlockManagerEx.WheelCtrlItem { WheelIndex = 0, WheelBlock = block });

            var award = Child<AwardControllerEx>(root, "Award");
            var frames = Child<FrameControllerEx>(award.gameObject, "Frames");
            Set(frames, "m_BingoFramePool", frames.gameObject.AddComponent<SpawnPool>());
            Set(frames, "m_BingoFramePrefab", new GameObject("BingoFrame"));
            award.m_ShowFrameObj = new[] { new AwardControllerEx.ShowFrameObj { m_WheelBlockControllerEx = block, m_FrameControllerEx = frames } };

            var agent = Child<SpecialGameAgent>(root, "SpecialGames");
            var free = Child<G56_FreeGame>(agent.gameObject, "FreeGame");
            free.SpecialGameID = 0;
            Set(free, "m_WheelManager", wheels);
            Set(free, "m_AwardCtrl", award);
            Set(free, "m_FreeGameScenery", new GameObject("FreeGameScenery"));
            root.SetActive(true);
        }

        // Enter: START_GAME_EX's reply goes to SlotGDK, and the scene-ready event starts the game
        // (MachineHostEx.StartGameExCallback and InMachineScene).
        JSON Enter()
        {
            var req = new JSON();
            req["game_id"] = "G56";
            req["select_bet_id"] = 0;
            var start = Call("START_GAME_EX", req);
            var data = start.ToJSON("data");
            int lineBet = data.ToArray<JSON>("bet_info").First(b => b.ToInt("bet_id") == 0).ToInt("line_bet");
            SlotGDK.Instance.SetBetInfo(data.ToInt("max_lines"), lineBet, lineBet * data.ToInt("max_lines"), Color.white);
            SlotGDK.Instance.SetStartGameData(start);
            SlotGDK.Instance.Event_SceneIsReady = () => { SlotGDK.Instance.InitGame(); SlotGDK.Instance.Event_SetStartGameData(); };
            BuildMachine();
            Assert.True(TestHost.Wait(() => host.NowGameStatus == MainGameHostEx.GameStatus.ReadyToSpin));
            return data;
        }

        // Spin: the spin press (MachineHostEx.StartSpin) starts the wheels, SPIN_EX's reply stops them.
        JSON Spin()
        {
            SlotGDK.Instance.Event_Spin();
            Assert.Equal(MainGameHostEx.GameStatus.WaitForSpinRequestCallBack, host.NowGameStatus);
            var req = new JSON();
            req["bet_id"] = 0;
            req["bet_lines_or_ways"] = SlotGameDataEx.s_iLinesOrCost;
            var reply = Call("SPIN_EX", req);
            SlotGDK.Instance.SetSpinData(reply);
            return reply.ToJSON("data");
        }

        short[][] VisibleBoard()
        {
            return Enumerable.Range(0, StandInServer.Reels).Select(r => Enumerable.Range(0, StandInServer.Rows)
                .Select(row => (short)block.GetTargetSymbolBySortedIndex(r, row + 1).SymbolInfo.SymbolID).ToArray()).ToArray();
        }

        [Fact]
        public void SpinStopsOnTheServersBoardAndShowsItsWin()
        {
            // Reels 0-2 hold only symbol 7, so every payline pays 3 or more of a kind.
            server.SlotStrips["G56"] = StandInServer.DefaultStrips.Select((s, r) => r < 3 ? new[] { 7, 7, 7 } : s).ToArray();
            Enter();
            double coins = Player.Coin;

            var data = Spin();
            Assert.True(TestHost.Wait(() => awards.Count == 1 && host.NowGameStatus == MainGameHostEx.GameStatus.ReadyToSpin));

            var result = data.ToArray<JSON>("wheel_blocks")[0];
            var sent = Enumerable.Range(0, StandInServer.Reels).Select(r => result.ToJSON("result_wheels").ToArray<short>(r.ToString()).Skip(1).Take(StandInServer.Rows).ToArray()).ToArray();
            Assert.Equal(sent, VisibleBoard());
            double win = data.ToDouble("this_win_amount");
            Assert.Equal(result.ToArray<JSON>("bingo").Sum(b => b.ToDouble("win_amount")), win);
            Assert.True(win > 0);
            Assert.Equal(win, awards[0].m_dThisWin);
            Assert.Equal((float)(win / SlotGameDataEx.s_dTotalBetValue), awards[0].m_fWinOdds);
            Assert.Equal((WinType)data.ToInt("win_type"), awards[0].m_WinType);
            Assert.Equal(new[] { win }, winCounts);
            Assert.Equal(coins - SlotGameDataEx.s_dTotalBetValue + win, Player.Coin);
            Assert.Empty(errors);

            // A second press while the wheels turn is ignored until the reply has been shown.
            SlotGDK.Instance.Event_Spin();
            SlotGDK.Instance.Event_Spin();
            Assert.Equal(MainGameHostEx.GameStatus.WaitForSpinRequestCallBack, host.NowGameStatus);
        }

        [Fact]
        public void ScattersStartTheFreeGameWhoseServerRoundsRunToItsTotal()
        {
            // Every 3-row window of [2,7,7] holds one scatter: reels 0-2 always give 3 scatters.
            server.SlotStrips["G56"] = StandInServer.DefaultStrips.Select((s, r) => r < 3 ? new[] { 2, 7, 7 } : s).ToArray();
            Enter();
            double coins = Player.Coin;
            var bars = new List<(int, int)>();
            SlotGDK.Instance.Event_SetFreeGameBarSpinTimes = (left, total) => bars.Add((left, total));
            bool ended = false;
            SlotGDK.Instance.Event_SpecialGameEnded = () => ended = true;

            var data = Spin();
            Assert.Equal(1, data.ToJSON("game_state").ToInt("sg_state"));
            Assert.True(TestHost.Wait(() => ended && host.NowGameStatus == MainGameHostEx.GameStatus.ReadyToSpin, 20000));

            Assert.Equal(1 + StandInServer.FreeSpins, feverCommands);
            Assert.Equal((StandInServer.FreeSpins, StandInServer.FreeSpins), bars[0]);
            Assert.Equal((0, StandInServer.FreeSpins), bars[bars.Count - 1]);
            double freeWin = Player.Coin - coins + SlotGameDataEx.s_dTotalBetValue - data.ToDouble("this_win_amount");
            Assert.Equal(freeWin, winCounts[winCounts.Count - 1]);
            Assert.Equal(GamePlayMode.Normal, host.GetNowPlayMode());
            Assert.Empty(errors);
        }

        // Job 10: achievement goals from the server count down per spin; reaching one saves the
        // signed progress and syncs it, and the sync's reply takes off what was spun meanwhile.
        [Fact]
        public void AchievementGoalsCountSpinsAndSaveSignedProgress()
        {
            var calc = SlotAchievementCalculator.Instance;
            JSON Goal(string id, string rule, double remainder) => new JSON { ["sub_achievement_id"] = id, ["rule"] = rule, ["remainder"] = remainder };
            calc.ResolveSlotAchievementData(new JSON { ["achievement_info"] = new List<JSON> { Goal("A1", "BET", 1000), Goal("A2", "HIT_100W", 1), Goal("A3", "SPIN", 5) } });
            calc.CalculatorBySpinInfo(new SpinInfoForSlotAchievement { m_dBet = 250, m_dWin = 999999 });
            Assert.Equal(new[] { 750d, 1, 4 }, calc.SlotAchievementDataList.Select(d => d.m_dRemainder));
            Assert.False(Local.HasKey(SaveType.SLOT_ACHIEVEMENT_DATA_BACKUP));

            calc.CalculatorBySpinInfo(new SpinInfoForSlotAchievement { m_dBet = 250, m_dWin = 1000000 });
            Assert.Equal(new[] { 500d, 0, 3 }, calc.SlotAchievementDataList.Select(d => d.m_dRemainder));
            var file = new JSON { serialized = BaseFunc.decodeAES(Local.GetString(SaveType.SLOT_ACHIEVEMENT_DATA_FILE)) };
            var achi = file.ToJSON("achi_data");
            string signed = string.Concat(achi.ToArray<JSON>("all_achievement_data").Select(d =>
                d.ToString("sub_achievement_id") + d.ToDouble("remainder") + d.ToBoolean("is_max_level") + d.ToDouble("delta_score")));
            Assert.StartsWith("A1500False500A20False1A33False2", signed);
            Assert.Equal(BaseFunc_Crypt.encodeRequest(signed + achi.ToString("user_id") + (int)achi.ToDouble("ts"), null), file.ToString("signature"));
            Assert.All(calc.SlotAchievementDataList, d => Assert.Equal(0, d.m_dTotalDeltaScore));

            calc.CalculatorBySpinInfo(new SpinInfoForSlotAchievement { m_dBet = 8, m_dWin = 0 });
            var reply = new JSON { ["data"] = new JSON { ["all_achievement_data"] = new List<JSON> { new JSON { ["sub_achievement_id"] = "A1", ["remainder"] = 500, ["is_max_level"] = false } } } };
            calc.SyncAllAchievementDataCallBack("game", ArkClient.ResultStatus.SUCCESS, reply, "1", null, null);
            Assert.Equal(492, calc.SlotAchievementDataList[0].m_dRemainder);
            Assert.False(Local.HasKey(SaveType.SLOT_ACHIEVEMENT_DATA_FILE));
        }

        // Entering a machine while its free game is unfinished (START_GAME_EX's game_state, sg_state
        // RECOVERY) resumes the free game at the spins already played and runs it to its end.
        [Fact]
        public void EnteringDuringAnUnfinishedFreeGameResumesIt()
        {
            server.SlotStrips["G56"] = StandInServer.DefaultStrips.Select((s, r) => r < 3 ? new[] { 2, 7, 7 } : s).ToArray();
            var press = SlotGDK.Instance.Event_ShowEnterSpecialGameBtn;
            SlotGDK.Instance.Event_ShowEnterSpecialGameBtn = () => { };
            Enter();
            Spin();
            Assert.True(TestHost.Wait(() => host.NowGameStatus == MainGameHostEx.GameStatus.AfterShowAward));
            UnityEngine.Object.Destroy(host.gameObject);
            EngineHost.RunFrame();
            Assert.Null(MainGameHostEx.MonoRef);
            Assert.Equal(0, feverCommands);

            SlotGDK.Instance.Event_ShowEnterSpecialGameBtn = press;
            var data = Enter();
            Assert.Equal(4, data.ToJSON("game_state").ToInt("sg_state"));
            Assert.Equal(StandInServer.FreeSpins, feverCommands);
            Assert.Equal(GamePlayMode.Normal, host.GetNowPlayMode());
            Assert.Empty(errors);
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
}
