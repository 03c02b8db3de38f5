using System;
using System.Linq;
using GameServer;
using PKTournament;
using TournamentCenter;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FishPkTests
    {
        static string Scene() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        [Fact]
        public void Explore()
        {
            var log = new System.IO.StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            try
            {
                using (var run = new FishRun("rookie", "lobby"))
                {
                    run.Server.FishPkSeconds = 8;
                    run.Server.FishPkRivalAim = 0;
                    run.Server.FishSeason = (DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddDays(1));
                    Find<LobbyLeftPinWindow>().ClickTournamentCenterBtn();
                    Assert.True(TestHost.Wait(() => Scene() == "TournamentCenter" && Find<TournamentEntrance>()?.m_FishEntranceItem.GetComponent<BoxCollider>().enabled == true), "centre");
                    Find<TournamentEntrance>().m_FishEntranceItem.ClickButtonAndEnterScene();
                    Assert.True(TestHost.Wait(() => Scene() == "FishHunterPKTournament" && Find<FHPKTourRoomItem>() != null, 3000), "pk lobby: " + Scene());
                    Find<FHPKTourRoomsCtrl>().m_RoomItemObj[2].GetComponent<FHPKTourRoomItem>().ClickJoinRoomBtn();
                    Assert.True(TestHost.Wait(() => Find<FHPKTourMsgTicketPay>() != null), "ticket");
                    Find<FHPKTourMsgTicketPay>().ClickJoinRoomAndSelectRoundOneBtn();
                    Assert.True(TestHost.Wait(() => Scene() == "FishHunter", 5000), "table: " + Scene());
                    Assert.True(TestHost.Wait(() => ValriZo.GameClient.Instance.getGameSystem().getMainPlayer() != null, 5000), "joined");
                    int sid = run.Server.SpawnFish(0, 50, 50, 90, 1);
                    Assert.True(TestHost.Wait(() => UnitySteer2D.Behaviors.FishMaintainer.Instance.GetFishBySID(sid) != null), "fish");
                    float next = 0;
                    Assert.True(TestHost.Wait(() =>
                    {
                        var f = UnitySteer2D.Behaviors.FishMaintainer.Instance.GetFishBySID(sid);
                        if (f == null) return true;
                        if (Time.time >= next) { next = Time.time + 1; Vector3 p = Camera.main.WorldToScreenPoint(f.transform.position); JallaNia.WeaponManager.Instance.PlayerShoot(new Vector2(p.x, p.y), -1); }
                        return false;
                    }, 10000), "caught");
                    Console.WriteLine("[test] CAUGHT");
                    Assert.True(TestHost.Wait(() => Find<FHPKTourMsgBattleResult>() != null, 20000), "result");
                    Console.WriteLine("[test] RESULT");
                    var win = Find<FHPKTourWindowWin>();
                    Assert.NotNull(win);
                    win.ClickBackToLobbyBtn();
                    Assert.True(TestHost.Wait(() => Scene() == "FishHunterPKTournament" && Find<FHPKTourMatchStateItem>() != null, 5000), "back: " + Scene());
                    Console.WriteLine("[test] BACK");
                    Find<FHPKTourMatchStateItem>().OnClickButton();
                    Assert.True(TestHost.Wait(() => Find<FHPKTourWindowWin>() != null, 3000), "lobby result");
                    EngineHost.RunFrames(2);
                    Find<FHPKTourWindowWin>().ClickGetPrize();
                    Assert.True(TestHost.Wait(() => Find<FHPKTourWindowCollect>() != null, 3000), "collect");
                    double coins = run.Me.Coin;
                    EngineHost.RunFrames(2);
                    Find<FHPKTourWindowCollect>().ClickGetPrize();
                    Assert.True(TestHost.Wait(() => UserData.Instance.m_dCoinNum == coins + 20000, 3000), "coins " + UserData.Instance.m_dCoinNum + " " + coins);
                }
            }
            finally
            {
                Console.SetOut(console);
                System.IO.File.WriteAllText("/tmp/fpk/log.txt", log.ToString());
            }
        }
    }
}
