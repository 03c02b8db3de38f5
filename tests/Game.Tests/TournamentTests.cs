using System;
using Arena;
using Ark;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Job 17, the arena: ArenaCtrl takes a seat in a room, GDKLinker plays the room's machine on the
    // seat's arena balance (ARENA_START_GAME / ARENA_SPIN), the run ends when the balance can't pay a bet
    // or the player gives up, and its prize (by the score's rank) is collected once.
    public class TournamentTests : IDisposable
    {
        readonly StandInServer server = TestHost.StartServer();
        readonly System.IO.StringWriter log = new System.IO.StringWriter();

        public void Dispose()
        {
            DragonCtrl.s_sNowMachineID = string.Empty;
            DragonCtrl.State = DragonCtrl.DragonState.LOBBY;
            ArenaCtrl.s_ReceiveEnterRoom = null;
            ArenaCtrl.s_ReceiveCollectArenaPrize = null;
            EngineHost.Reset();
            server.Dispose();
        }

        static bool Wait(Func<bool> done) => TestHost.Wait(done, 20000);

        StandInServer.Player Login()
        {
            Console.SetOut(log);
            new GameObject("PingHost").AddComponent<PingHost>();
            Local.SetString(SaveType.MACIDFV, "arena-device-" + Guid.NewGuid().ToString("N"));
            NetCnct.Instance.ServerUrl = server.HttpBaseUrl;
            NetCnct.Instance.Login(ArkClient.LoginType.Device);
            Assert.True(Wait(() => server.FindPlayer(NetCnct.Instance.ArkID)?.Cookie is string c && c == NetCnct.Instance.DALVEREXCookie));
            return server.FindPlayer(NetCnct.Instance.ArkID);
        }

        /// <summary>Takes a seat in the room through ArenaCtrl and starts its machine (G53) through GDKLinker.</summary>
        ArenaCtrl TakeSeat()
        {
            var arena = new GameObject("ArenaCtrl").AddComponent<ArenaCtrl>();
            JSON reply = null;
            ArenaCtrl.s_ReceiveEnterRoom = d => reply = d ?? new JSON();
            arena.EnterArenaRoom("arena_1", 0);
            Assert.True(Wait(() => reply != null));
            JSON info = reply.ToJSON("data").ToJSON("arena_info");
            arena.EnterGame(info.ToString("game_id"), info.ToString("game_name"), info.ToString("seat_sn"), info.ToString("room_id"), info);
            Assert.Equal(DragonCtrl.DragonState.ARENA_LOBBY, DragonCtrl.MachineState);
            GDKLinker.Instance.SendStartGame(53);
            Assert.True(Wait(() => arena.GetBalance() > 0), log.ToString());
            Assert.Equal(5000, arena.GetBalance());
            return arena;
        }

        static JSON Spin()
        {
            var spin = new JSON();
            spin["bet_index"] = 0;
            return spin;
        }

        JSON Collect(ArenaCtrl arena)
        {
            JSON collected = null;
            ArenaCtrl.s_ReceiveCollectArenaPrize = (d, e) => collected = d.ToJSON("data");
            arena.CollectPrize(arena.m_strEnterRoomID, arena.m_strEnterSeatSn);
            Assert.True(Wait(() => collected != null));
            return collected;
        }

        [Fact]
        public void ArenaRunPlaysItsBalanceToTheEndAndItsPrizeIsCollectedOnce()
        {
            StandInServer.Player player = Login();
            ArenaCtrl arena = TakeSeat();

            // Spins (bet 5 x 25 lines) are paid from the arena balance, not the player's coins, until it can't pay a bet.
            double coins = player.Coin;
            int spins = 0, replies = 0;
            VoidJSONCallBack replied = d => replies++;
            GDKLinker.s_ResponseResult += replied;
            while (!arena.IsGameCannotSpin() && spins < 100)
            {
                GDKLinker.Instance.SendSpinData(Spin());
                spins++;
                Assert.True(Wait(() => replies == spins), log.ToString());
            }
            GDKLinker.s_ResponseResult -= replied;
            Assert.True(arena.GetIsGameFinished());
            Assert.InRange(arena.GetBalance(), 0, 125 - 0.01);
            Assert.Equal(coins, player.Coin);

            // The prize goes by the score's rank against the room's other seats (6000, 3000), once;
            // a second collect is refused with the server's error and pays nothing.
            double score = arena.GetWinScoreNoClear();
            int rank = score >= 6000 ? 1 : score >= 3000 ? 2 : 3;
            Assert.Equal(rank, Collect(arena).ToInt("rank"));
            Assert.Equal(coins + new[] { 50000, 20000, 10000 }[rank - 1], player.Coin);
            arena.CollectPrize(arena.m_strEnterRoomID, arena.m_strEnterSeatSn);
            Assert.True(Wait(() => GameObject.Find("ERROR_STRING_MESSAGE") != null));
            Assert.Equal(coins + new[] { 50000, 20000, 10000 }[rank - 1], player.Coin);
        }

        // Giving up ends the run at once: the machine sends no more spins (GDKLinker's arena gate), and the prize goes by the
        // score so far (none: the last place).
        [Fact]
        public void GivingUpEndsTheArenaRunAndNoMoreSpinsAreSent()
        {
            StandInServer.Player player = Login();
            ArenaCtrl arena = TakeSeat();
            double coins = player.Coin;
            Assert.False(arena.IsGameCannotSpin());

            arena.GiveUP();
            Assert.True(Wait(() => arena.GetIsGameFinished()), log.ToString());
            Assert.True(arena.IsGameCannotSpin());
            // A spin sent now would be refused by the server (seat closed) and shown as an error.
            GDKLinker.Instance.SendSpinData(Spin());
            Assert.False(TestHost.Wait(() => GameObject.Find("ERROR_STRING_MESSAGE") != null, 500));
            Assert.Equal(5000, arena.GetBalance());

            Assert.Equal(3, Collect(arena).ToInt("rank"));
            Assert.Equal(coins + 10000, player.Coin);
        }
    }
}
