using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using MiniJPGame;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The mahjong jackpot: from the start's slot run, a spin the server pays with it opens its window (MachineHostEx.JackpotShow);
    // the info page's start button, the player's tile taps to the hand the server dealt, then the win message's collect button.
    // The linked machine's pools: its bet window's buttons take their jackpot state, its jackpot bar and winner list show the
    // server's (GET_NEW_JP_STATUS, GET_IN_GAME_JP_STATUS).
    public class MiniJackpotTests : IDisposable
    {
        StandInServer server;

        public void Dispose()
        {
            EngineHost.Reset();
            server?.Dispose();
        }

        static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
        static bool Wait(Func<bool> done) => TestHost.Wait(done, 20000);
        static double Shown => TopBarManager.MonoRef.m_CoinBank.m_CoinNumber.dTargetNumber;

        // From the lobby: the machine's tap opens its bet window, a button shown per bet it offers, whose bet buttons are jackpot bets (the pool's three counters,
        // every bet reaching its minimum) and whose jackpot figure is the server's pool; a bet enters the machine, whose jackpot
        // bar shows the server's grand, major and minor (counting up between asks), and its winner list a jackpot won on it
        // after the entry.
        [Fact]
        public void BetWindowsButtonsAndTheMachinesBarAndWinnersShowTheServersPools()
        {
            server = TestHost.BootToLobby();
            var player = server.FindPlayer(NetCnct.Instance.ArkID);
            var machine = MachineCtrl.Instance.m_MachineDataList.First(m => m.m_sMachineID == "dalverexWitchForest");
            MachineIconMenuManager.MonoRef.RemoteStartMachine(machine);
            Assert.True(Wait(() => Find<MachineSelectBetMessageWindow>() != null));
            var window = Find<MachineSelectBetMessageWindow>();
            var button = window.m_SelectButton[0];
            Assert.Equal((false, true), (button.m_On.activeSelf, button.m_JackPotOn.activeSelf));
            Assert.Equal(machine.m_BetInfoJS.Count, window.m_SelectButton.Count(b => new[] { b.m_On, b.m_Off, b.m_JackPotOn, b.m_JackPotOff }.Any(o => o.activeSelf))); // a button shown per bet offered
            Assert.Equal("TOTAL BET " + machine.m_BetInfoJS[0].ToInt("total_bet"), button.m_JackpotBetInfoLabel.text);
            long grand = (long)server.CmdHandlers["GET_JP_INFO"](player, new JsonObject())["jp_info"].AsArray().First(j => (string)j["game_id"] == machine.m_sMachineID)["jp_coin"];
            Func<UILabel, double> shown = label => double.TryParse(label.text, System.Globalization.NumberStyles.Number, null, out double v) ? v : 0;
            var pool = window.m_JackpotRuleAry.Single(r => r.gameObject.activeSelf).m_JPCoinLabel; // the window's jackpot figure: the machine's pool
            Assert.True(Wait(() => shown(pool) >= grand));
            Assert.InRange(shown(pool), grand, grand + 60);

            button.m_JackPotOn.SendMessage("OnClick");
            Assert.True(Wait(() => Find<Machine.JP.TopBarJP>() != null));
            var bar = Find<Machine.JP.TopBarJP>();
            Assert.True(Wait(() => shown(bar.m_GrandPriceLabel) >= grand));
            Assert.InRange(shown(bar.m_GrandPriceLabel), grand, grand + 60); // counted up at 5 a second between the 10 s asks
            Assert.InRange(shown(bar.m_MajorPriceLabel), grand / 5, grand / 5 + 60);
            Assert.InRange(shown(bar.m_MinorPriceLabel), grand / 20, grand / 20 + 60);

            server.JackpotWon(server.AddPlayer("Ann"), machine.m_sMachineID, 80000, "major");
            Assert.True(Wait(() => MachineHostEx.Instance.m_WinnerInfoList?[0].Any(w => w.m_sUserName == "Ann" && w.m_dWinNumber == 80000) == true));
        }

        [Fact]
        public void SpinHittingTheJackpotPlaysItsPicksToThePrizeThePlayerIsPaid()
        {
            server = TestHost.Boot("slot");
            var player = server.FindPlayer(NetCnct.Instance.ArkID);
            server.MahjongJackpotChance = 1;
            server.SlotStrips[DragonCtrl.s_sNowMachineID] = new[] { 3, 4, 5, 6, 7 }.Select(id => new[] { id }).ToArray(); // boards that pay nothing (no big win's share window first)
            JsonNode social = null;
            var spin = server.CmdHandlers["SPIN_EX"];
            server.CmdHandlers["SPIN_EX"] = (p, d) => { var r = spin(p, d); social = r["social_data"]; return r; };
            // Spin taps while the machine is ready, until a spin (not one starting a free game) hits.
            Assert.True(Wait(() =>
            {
                if (social?["jackpot_win"] == null && QUAVATO.MainGameHostEx.MonoRef.NowGameStatus == QUAVATO.MainGameHostEx.GameStatus.ReadyToSpin)
                    Find<QUAVATO.InputControllerEx>().OnClickSpinButton();
                return Find<MiniJPGameController>() != null;
            }));
            double balance = (double)social["balance"], prize = (double)social["jackpot_win"]["jp_coin"];
            Assert.Equal(balance + prize, player.Coin);
            Assert.Equal(balance, Shown); // the round's balance shown; the prize comes with its win message

            // The info page shows, its start button deals the board; each tap opens the hand's next tile.
            var game = Find<MiniJPGameController>();
            Assert.True(Wait(() => game.m_GameInfoPage.GetComponent<TweenScale>().tweenFactor == 1));
            game.m_GameInfoPage.OnClickStartBtn();
            Func<Mahjong[]> shut = () => game.m_PickControll.GetComponentsInChildren<Mahjong>().Where(t => t.GetFace() == Mahjong.MahjongState.FaceDown).ToArray();
            Assert.True(Wait(() => game.m_PickControll.gameObject.activeInHierarchy && shut().Length == 18));
            string hand = game.m_strPlayerHands;
            var picked = hand.Select(_ => { var t = shut()[0]; t.OnClickTileAction(); EngineHost.RunFrames(30); return t; }).ToList();
            // A tap once the hand is complete is refused: the tile stays shut.
            var extra = shut()[0];
            extra.OnClickTileAction();
            Assert.Equal(Mahjong.MahjongState.FaceDown, extra.GetFace());

            // The tiles show the hand (a changed tile turned into its own), the last suit's row is full; the win message pays the prize.
            Assert.True(Wait(() => Find<JackPotWinMsg>() != null));
            Assert.Equal(hand.Select(MiniJPGameController.ConvertCharToMJSuit), picked.Select(t => t.m_Suit));
            var rows = game.m_CollectPanel.m_SuitCollectAry;
            Assert.Equal(new[] { (int)MiniJPGameController.ConvertCharToMJSuit(hand.Last()) }, Enumerable.Range(0, rows.Length).Where(i => rows[i].m_iCollectLightIdx == 3));
            Assert.True(Wait(() => Find<JackPotWinMsg>().m_WinAmountLabel.dTargetNumber == prize));
            Find<JackPotWinMsg>().OnGetClick();
            Assert.True(Wait(() => Find<MiniJPGameController>() == null));
            Assert.Equal((player.Coin, player.Coin), (UserData.Instance.m_dCoinNum, Shown));
        }
    }
}
