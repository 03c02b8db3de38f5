using GameServer;
using PKTournament;
using UnityEngine;
using ValriZo;
using Xunit;
using static Game.Tests.TestHost;

namespace Game.Tests
{
    /// <summary>The fish PK duel: from the lobby's fish entrance, the fish lobby's PK tile, the PK lobby's room cards.</summary>
    public class FishPkTests
    {
        static string Scene() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        /// <summary>The lobby run (daily bonus taken) to the fish PK lobby through the fish lobby's PK tile; the room card's ticket pay
        /// window (cards: high, middle, low).</summary>
        static StandInServer ToTicketPay(int card)
        {
            var server = BootToLobby();
            Find<LobbyLeftPinWindow>().ClickTreasureOfDeepSeaBtn();
            Assert.True(Wait(() => Scene() == "FishHunterLobby" && Find<FishHunterPKRoomMenuItem>() != null), "fish lobby's PK tile");
            Find<FishHunterPKRoomMenuItem>().OnButtonClick();
            Assert.True(Wait(() => Scene() == "FishHunterPKTournament" && Find<FHPKTourRoomItem>() != null), "PK lobby: " + Scene());
            Find<FHPKTourRoomsCtrl>().m_RoomItemObj[card].GetComponent<FHPKTourRoomItem>().ClickJoinRoomBtn();
            Assert.True(Wait(() => Find<FHPKTourMsgTicketPay>() != null), "ticket pay window");
            return server;
        }

        /// <summary>Puts a fish of odds 2 on the duel's table and shoots at it, once a second, until it is caught.</summary>
        static void CatchMine(StandInServer server)
        {
            int mine = server.SpawnFish(0, 50, 50, 90, 2);
            Assert.True(Wait(() => UnitySteer2D.Behaviors.FishMaintainer.Instance.GetFishBySID(mine) != null), "my fish on the table");
            float next = 0;
            Assert.True(Wait(() =>
            {
                var fish = UnitySteer2D.Behaviors.FishMaintainer.Instance.GetFishBySID(mine);
                if (fish == null) return true;
                if (Time.time >= next) { next = Time.time + 1; Vector3 p = Camera.main.WorldToScreenPoint(fish.transform.position); JallaNia.WeaponManager.Instance.PlayerShoot(new Vector2(p.x, p.y), -1); }
                return false;
            }, 10000), "my fish caught");
        }

        static void End(StandInServer server)
        {
            TestHost.SetField(Global.Instance, "m_LastClickTime", float.MinValue);
            GameClient.Instance.CloseGameClient();
            EngineHost.Reset();
            server.Dispose();
        }

        [Fact]
        public void DuelIsPlayedBothSidesScoreAndTheWonPrizeIsCollectedInThePkLobby()
        {
            var server = ToTicketPay(2); // the low room: 1 ticket, bet 10, prize 20000
            try
            {
                server.FishPkSeconds = 5; // the rival shoots once a second and hits with its third shot, the oldest fish
                var me = server.FindPlayer(NetCnct.Instance.ArkID);
                Find<FHPKTourMsgTicketPay>().ClickJoinRoomAndSelectRoundOneBtn();
                Assert.True(Wait(() => Scene() == "FishHunter" && GameClient.Instance.getGameSystem().getMainPlayer() != null, 5000), "duel table: " + Scene());
                server.SpawnFish(0, 1200, 650, 270, 1); // the rival's
                CatchMine(server);
                Assert.True(Wait(() => Find<FHPKTourMsgBattleResult>() != null, 20000), "the duel's result");
                var bar = Find<JallaNia.FishPK_TopBar>();
                Assert.Equal((20.0, 10.0), (TestHost.Field<double>(bar, "d_LScore"), TestHost.Field<double>(bar, "d_RScore"))); // odds x bet: mine 2 x 10, the rival's 1 x 10
                Assert.NotNull(Find<FHPKTourWindowWin>());

                Find<FHPKTourWindowWin>().ClickBackToLobbyBtn();
                Assert.True(Wait(() => Scene() == "FishHunterPKTournament" && Find<FHPKTourMatchStateItem>() != null && UserData.Instance.m_dTicket == 9, 5000), "back in the PK lobby, the ticket paid: " + Scene() + " " + UserData.Instance.m_dTicket);
                Find<FHPKTourMatchStateItem>().OnClickButton();
                Assert.True(Wait(() => Find<FHPKTourWindowWin>() != null, 3000), "the duel's result in the lobby");
                EngineHost.RunFrames(2);
                Find<FHPKTourWindowWin>().ClickGetPrize();
                Assert.True(Wait(() => Find<FHPKTourWindowCollect>() != null, 3000), "collect window");
                double coins = me.Coin;
                EngineHost.RunFrames(2);
                Find<FHPKTourWindowCollect>().ClickGetPrize();
                Assert.True(Wait(() => me.Coin == coins + 20000 && UserData.Instance.m_dCoinNum == me.Coin, 3000), "prize paid: " + UserData.Instance.m_dCoinNum + " " + coins);
            }
            finally { End(server); }
        }

        [Fact]
        public void TiedDuelsPlayAgainStartsANewDuelInItsRoomAtNoTickets()
        {
            var server = ToTicketPay(2); // the low room: 1 ticket
            try
            {
                server.FishPkSeconds = 2;
                server.FishPkRivalAim = 0; // neither side scores: a tie
                var me = server.FindPlayer(NetCnct.Instance.ArkID);
                Find<FHPKTourMsgTicketPay>().ClickJoinRoomAndSelectRoundOneBtn();
                Assert.True(Wait(() => Find<FHPKTourWindowTie>() != null, 20000), "the tie panel");
                string tied = TestHost.Field<string>(Find<FHPKTourWindowTie>(), "m_strBattleID");
                EngineHost.RunFrames(2);
                server.FishPkSeconds = 10;
                Find<FHPKTourWindowTie>().ClickPlayAgainBtn();
                Assert.True(Wait(() => me.TableId != null && me.TableId != "PK" + tied && Scene() == "FishHunter" && GameClient.Instance.getGameSystem().getMainPlayer() != null, 10000), "a new duel: " + me.TableId);
                // Its fish hit with no throw (its table's fish are the first table's prefabs), and score.
                var log = TestHost.CatchLog();
                try { CatchMine(server); Assert.True(Wait(() => Find<FHPKTourMsgBattleResult>() != null, 20000), "the duel's result"); }
                finally { log.Dispose(); }
                Assert.False(log.ToString().Contains("Exception: "), log.ToString());
                Assert.Equal(20.0, TestHost.Field<double>(Find<JallaNia.FishPK_TopBar>(), "d_LScore")); // odds 2 x bet 10
            }
            finally { End(server); }
        }

        [Fact]
        public void RoomNeedingMoreTicketsThanHeldJoinsNoDuel()
        {
            var server = ToTicketPay(0); // the high room: 20 tickets, 10 held
            try
            {
                Find<FHPKTourMsgTicketPay>().ClickJoinRoomAndSelectRoundOneBtn();
                Assert.True(Wait(() => Find<FHPKTourMsgTicketPay>() == null, 300), "the pay window closes");
                EngineHost.RunFrames(300);
                Assert.Equal("FishHunterPKTournament", Scene());
                Assert.Equal(10, UserData.Instance.m_dTicket);
                Assert.Null(server.FindPlayer(NetCnct.Instance.ArkID).TableId);
            }
            finally { End(server); }
        }
    }
}
