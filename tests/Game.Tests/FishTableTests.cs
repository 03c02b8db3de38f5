using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ark;
using GameServer;
using JallaNia;
using UnitySteer2D.Behaviors;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using Xunit;

namespace Game.Tests
{
    // Job 11: a fish table's systems over the table socket: server fish into FishMaintainer, a shot
    // withheld until the server echoes it, and a catch paid from the fish's odds and the bet.
    public class FishTableTests : IDisposable
    {
        readonly StandInServer server;
        readonly GameClient client;

        public FishTableTests()
        {
            server = TestHost.StartServer();
            GameClient.Instance.CloseGameClient();
            client = GameClient.Instance;
        }

        public void Dispose()
        {
            client.CloseGameClient();
            EngineHost.Reset();
            server.Dispose();
        }

        /// <summary>The table scene's parts the systems reach: the fish pool (a prefab as the table loads it) and the seat UI.</summary>
        internal static FishMaintainer BuildTable()
        {
            var fishMaintainer = new GameObject("FishMaintainer").AddComponent<FishMaintainer>();
            fishMaintainer._FishPrefab = FishTests.FishPrefab();
            new GameObject("PlayerUIManager").AddComponent<PlayerUIManager>().m_PlayerUI = new PlayerUICtrl[0];
            return fishMaintainer;
        }

        /// <summary>Logs in and joins the table socket the way the lobby does (GameClient.EnterGame).</summary>
        void EnterTable()
        {
            var ark = new ArkClient();
            ArkClient.ResultStatus? status = null;
            ark.Login((type, s, data, sn, www, extra) => status = s, server.HttpBaseUrl, ArkClient.LoginType.Device, 10, null, "", "", "fish-1");
            Assert.True(TestHost.Wait(() => status != null));
            bool open = false;
            client.EnterGame(ark, "normal", json => open |= json.ToInt("callback") == (int)GameClientCallBack.SOCKET_OPEN_SUCCESS);
            Assert.True(TestHost.Wait(() => open));
        }

        [Fact]
        public void ServerFishReachTheMaintainerAndLateOnesCatchUp()
        {
            var fishes = BuildTable();
            EnterTable();
            int early = server.SpawnFish(0, 50, 50, 90, 2);
            System.Threading.Thread.Sleep(200); // the script then lags it by 6 or so server frames
            bool synced = false;
            fishes.InitFishScripDone += () => synced = true;

            client.getFishSystem().FishScriptRequest();
            Assert.True(TestHost.Wait(() => synced));
            // Caught up by its lag at once (a frame or two of play would be 1/60 s each).
            Assert.InRange(fishes.GetFishBySID(early).lifeTick, 5f / 30, 5f);
            Assert.True(fishes.GetFishBySID(early).craft.vPosition.x < 666f); // spawned at 50% (x 666), then swum on

            int late = server.SpawnFish(5, 100, 0, 0, 3);
            Assert.True(TestHost.Wait(() => fishes.GetFishBySID(late) != null));
            Fish2D fish = fishes.GetFishBySID(late);
            Assert.Equal(Fish2D.enumFishType.enumType_FlatFish, fish.type);
            Assert.Equal(new Vector3(852, 270, 0), fish.craft.vPosition); // x 100%, y 0% of the table's box
        }

        [Fact]
        public void ServerFishShowWhereTheySwim()
        {
            var fishes = BuildTable();
            EnterTable();
            client.getFishSystem().FishScriptRequest();
            int sid = server.SpawnFish(0, 50, 50, 90, 2);
            Assert.True(TestHost.Wait(() => fishes.GetFishBySID(sid) != null));
            Fish2D fish = fishes.GetFishBySID(sid);

            EngineHost.RunFrames(30);
            // Heading 90 swims along -x from the middle (x 666); the transform shows the body's world point and heading.
            Assert.True(fish.craft.vPosition.x < 665f);
            Assert.True((Fish2D.cocos2Unity(fish.craft.vPosition) - fish.transform.position).magnitude < 0.01f);
            Assert.Equal(270f, fish.transform.eulerAngles.z, 1);
        }

        [Fact]
        public void BetStepsThroughTheBetsTheServerGrants()
        {
            BuildTable();
            EnterTable();
            GameSystem game = client.getGameSystem();
            Assert.True(TestHost.Wait(() => game.GameInfo().BetList.Count > 0)); // init_player, asked on join_table
            Assert.Equal(new List<int> { 100, 200 }, game.GameInfo().BetList); // level 1: 500 needs level 5
            Assert.Equal(500, game.GameInfo().NextBet);
            Assert.Equal(5, game.GameInfo().NextLv);
            Player me = client.getPlayerSystem().createPlayer(game.getMainPlayerSeat());

            // The bet + button (PlayerUICtrl.OnChangeBet): the next index of the list, sent when it moved.
            Assert.Equal(1, game.GetNextBetValue(true));
            client.getPlayerSystem().sendUpdateBetRequest(1);
            Assert.True(TestHost.Wait(() => me.bet_value == 200));
            Assert.Equal(1, game.GetNextBetValue(true)); // the top of the list

            // The level-up's coin refresh (PlayerLvUp) brings the next bet in.
            server.FindPlayer("1").Level = 5;
            client.getPlayerSystem().ReflashCoin(PlayerSystem.ReflashType.PlayerLvUp);
            Assert.True(TestHost.Wait(() => game.GameInfo().BetList.Count == 3));
            Assert.Equal(2, game.GetNextBetValue(true));
            Assert.Equal(1000, game.GameInfo().NextBet);
        }

        [Fact]
        public void ShotIsWithheldUntilEchoedAndACatchPaysOddsTimesTheBet()
        {
            var fishes = BuildTable();
            EnterTable();
            client.getFishSystem().FishScriptRequest();
            int sid = server.SpawnFish(0, 50, 50, 90, 2);
            Assert.True(TestHost.Wait(() => fishes.GetFishBySID(sid) != null));
            GameSystem game = client.getGameSystem();
            Player me = client.getPlayerSystem().createPlayer(game.getMainPlayerSeat()); // the seat init_player fills
            me.coin = 100000;
            FishDieEventArgs caught = null;
            client.getWeaponSystem().FishDieEvent = e => caught = e;

            client.getPlayerSystem().sendUpdateBetRequest(1);
            Assert.True(TestHost.Wait(() => me.bet_value == 200));

            // The bet is held back until the server echoes the shot, then taken from the coin.
            client.getWeaponSystem().Shoot(300, 200, "0_1");
            Assert.Single(game.m_CreditListQueue);
            Assert.Equal(100000, me.coin);
            Assert.True(TestHost.Wait(() => game.m_CreditListQueue.Count == 0));
            Assert.Equal(99800, me.coin);

            // Odds 2: the first hit only adds to the fish's pot, the second catches it for 2 x 200.
            client.getWeaponSystem().Blast("0_1", new List<int> { sid });
            Assert.True(TestHost.Wait(() => me.credit == 99800));
            Assert.Null(caught);
            client.getWeaponSystem().Shoot(300, 200, "0_2");
            client.getWeaponSystem().Blast("0_2", new List<int> { sid });
            Assert.True(TestHost.Wait(() => caught != null));
            Assert.Equal(400, caught.DieFishDataList[0].Wins);
            Assert.Equal(2, caught.DieFishDataList[0].Odds);
            Assert.Equal(100000, me.coin);
            Assert.Equal(server.FindPlayer("1").Coin, me.coin);
            Assert.True(fishes.GetFishBySID(sid).isKilled);
        }

        [Fact]
        public void SkillItemSpendsTrialsFirstAndExcludesClashingSkills()
        {
            var lockItem = new SkillIconData(new JSON { serialized = "{\"item_id\":30001,\"qty\":0,\"test_qty\":2,\"buy\":10}" });
            Assert.Equal(1f, lockItem.ColdDownTime);
            Assert.Equal(new[] { ESkillType.Violent, ESkillType.Thunder, ESkillType.ThunderTwo }, lockItem.RejectList);
            Assert.Equal(-1, lockItem.Cost(3));
            Assert.Equal(0, lockItem.NormalQuantity);
            Assert.False(lockItem.IsCostDiamond);
            Assert.True(new SkillIconData(new JSON { serialized = "{\"item_id\":30004,\"qty\":0,\"test_qty\":0}" }).IsCostDiamond);
            Assert.Null(SkillRules.GetRejectList(ESkillType.Freeze));
            Assert.Equal("SkillLock2", SkillSystem.GetObjectName("Lock", 2));
        }
    }

    // The table's panels, from the start's fish run: the skill bar's items and the system message banner.
    public class FishTablePanelTests
    {
        [Fact]
        public void LockSkillSpendsOneItemPerUseAndWithNoneLeftAndNoGemsAsksToBuy()
        {
            using (var run = new FishRun())
            {
                var bar = UnityEngine.Object.FindObjectOfType<SkillUIManager>();
                SkillIcon lockIcon = bar.GetSkillIcon(ESkillType.Lock);
                Text count = FishRun.Field<Text>(lockIcon, "m_CountLabel");
                Func<int> sent = run.Count("skill/sk_lock");
                Assert.True(TestHost.Wait(() => count.text == "2")); // sk_icons at the join: the new player's two locks
                for (int left = 1; left >= 0; left--)
                {
                    bar.OnClickItem(lockIcon); // the lock icon's tap
                    Assert.True(TestHost.Wait(() => WeaponManager.Instance.m_bLockSkill)); // the lock runs on the table
                    Assert.Equal(left, run.Server.FishItems(run.Me)[30001]);
                    Assert.Equal(left.ToString(), count.text);
                    Assert.True(TestHost.Wait(() => !WeaponManager.Instance.m_bLockSkill && !lockIcon.IsUsing && !lockIcon.IsClickLocked && !lockIcon.RejectSkUsing));
                }
                // No lock left and no gems for one: nothing is sent, the coin shop opens.
                bar.OnClickItem(lockIcon);
                Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<BuyCoinWindow>() != null));
                Assert.Equal(2, sent());
                Assert.False(WeaponManager.Instance.m_bLockSkill);
                Assert.Equal(0, run.Me.Gem);
            }
        }

        [Fact]
        public void AutoFireStopsAtTwentyLiveBulletsWithTheBulletLimitMessage()
        {
            using (var run = new FishRun())
            {
                Func<int> shots = run.Count("weapon/w1");
                Text banner = FishRun.Field<Text>(SystemMsgManager.Instance, "m_MsgContent");
                double coin = run.Me.Coin;
                // The auto-fire button; the sea holds no fish, so every bullet stays on the table.
                PlayerUIManager.Instance.AutoShoot();
                Assert.True(TestHost.Wait(() => banner.text == "SYS_BULLET_MAX")); // the banner's text (the key: no text table here)
                // The run's first shot is still on the table: 19 more reach the server, each taking the bet.
                Assert.True(TestHost.Wait(() => shots() == 19 && run.Me.Coin == coin - 19 * 100));
                Assert.Equal(20, FishRun.Field<int>(WeaponManager.Instance, "m_iLiveBulletNum"));
            }
        }
    }

    /// <summary>
    /// The README's fish run (TestHost.Boot("fish")) to the table, in a fresh data folder as the start's own run has
    /// (a folder left by an earlier run holds a bundle list the next run's downloads trip on); the table's socket is
    /// closed and the folder deleted at the end. The room is the start's choice of room (Start.Program.FishRoom); the
    /// run may stop earlier ("lobby").
    /// </summary>
    sealed class FishRun : IDisposable
    {
        public readonly StandInServer Server;
        public readonly StandInServer.Player Me;
        readonly string m_Dir = Path.Combine(Path.GetTempPath(), "fish-tests-" + Guid.NewGuid().ToString("N")), m_Back = Directory.GetCurrentDirectory();

        public FishRun(string room = "rookie", string run = "fish")
        {
            Directory.CreateDirectory(m_Dir);
            Directory.SetCurrentDirectory(m_Dir);
            GameClient.Instance.CloseGameClient();
            Start.Program.FishRoom = room;
            Server = TestHost.Boot(run);
            Me = Server.FindPlayer(NetCnct.Instance.ArkID);
        }

        public void Dispose()
        {
            Start.Program.FishRoom = "rookie";
            GameClient.Instance.CloseGameClient();
            EngineHost.Reset();
            Server.Dispose();
            Directory.SetCurrentDirectory(m_Back);
            Directory.Delete(m_Dir, true);
        }

        /// <summary>Counts the requests the server answers under "sys/cmd" from now on.</summary>
        public Func<int> Count(string key)
        {
            int n = 0;
            Func<StandInServer.Session, System.Text.Json.Nodes.JsonObject, System.Text.Json.Nodes.JsonObject> h = Server.SocketHandlers[key];
            Server.SocketHandlers[key] = (s, d) => { System.Threading.Interlocked.Increment(ref n); return h(s, d); };
            return () => n;
        }

        public static T Field<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }
    }
}
