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

        [Fact]
        public void SpinHittingTheJackpotPlaysItsPicksToThePrizeThePlayerIsPaid()
        {
            server = TestHost.Boot("slot");
            var player = server.FindPlayer(NetCnct.Instance.ArkID);
            server.MahjongJackpotChance = 1;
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
