using System;
using Ark;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Job: the special bonus board (LittleMarioGameCtrlV2), from the server's board and draw to the prize.
    public class MiniGameTests : IDisposable
    {
        readonly StandInServer server = TestHost.StartServer();

        public void Dispose()
        {
            EngineHost.Reset();
            server.Dispose();
        }

        static bool Wait(Func<bool> done) => TestHost.Wait(done, 20000);

        [Fact]
        public void BonusBoardDrawCreditsTheDrawnCellOncePerCooldown()
        {
            new GameObject("PingHost").AddComponent<PingHost>();
            Local.SetString(SaveType.MACIDFV, "minigame-device");
            NetCnct.Instance.ServerUrl = server.HttpBaseUrl;
            NetCnct.Instance.Login(ArkClient.LoginType.Device);
            Assert.True(Wait(() => server.FindPlayer(NetCnct.Instance.ArkID)?.Cookie is string c && c == NetCnct.Instance.DALVEREXCookie));
            StandInServer.Player player = server.FindPlayer(NetCnct.Instance.ArkID);
            player.Level = 3;
            player.VipLevel = 2;

            // The board: the game parses the server's cells and picks out the jackpot cell (100000 x level 3).
            LittleMarioGameCtrlV2 game = LittleMarioGameCtrlV2.Instance;
            LittleMarioGameCtrlV2.InitData board = null;
            game.OnGetInitData = (ok, d) => board = d;
            game.SendEnterMarioGame();
            Assert.True(Wait(() => board != null));
            Assert.Equal(300000, board.dJackpotValue);

            // A draw: the result names a cell of the board and pays its value; the cooldown comes first.
            bool? played = null;
            int cooldown = -1;
            game.OnGetSpecialBonusCDTime = s => cooldown = s;
            game.OnGetResultData = (ok, r) => played = ok;
            double before = player.Coin;
            game.SendPlayMarioGame();
            Assert.True(Wait(() => played != null));
            Assert.True(played);
            LittleMarioGameCtrlV2.ResultData result = game.NormalMarioResultData;
            LittleMarioGameCtrlV2.TablePrizeData cell = board.InitTablePrizeDataAry[result.iWinSymbolIndexAry[0]];
            Assert.Equal(cell.dValue, result.dWinCoin);
            Assert.Equal(cell.sType == "jackpot" ? cell.dValue : 0, result.dJackpotWin);
            Assert.Equal(before + result.dWinCoin, player.Coin);
            Assert.Equal(1800, cooldown);

            // During the cooldown the server refuses: the listener gets a failure and nothing is paid.
            played = null;
            game.SendPlayMarioGame();
            Assert.True(Wait(() => played != null));
            Assert.False(played);
            Assert.Same(result, game.NormalMarioResultData);
            Assert.Equal(before + result.dWinCoin, player.Coin);
        }
    }
}
