using System;
using Arena;
using Ark;
using GroupCompetition;
using GameServer;
using TournamentCenter;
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
            ArenaCtrl.s_ReceiveLiveInfo = null;
            EngineHost.Reset();
            server.Dispose();
        }

        static bool Wait(Func<bool> done) => TestHost.Wait(done, 20000);

        StandInServer.Player Login()
        {
            Console.SetOut(log);
            return TestHost.LogIn(server, "arena-device-" + Guid.NewGuid().ToString("N"));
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
            bool loaded = false; // the machine's loading scene (after its bundle's download), which takes the scene's objects with it
            UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> onLoaded = (sc, m) => loaded |= sc.name == "Loading";
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += onLoaded;
            arena.EnterGame(info.ToString("game_id"), info.ToString("game_name"), info.ToString("seat_sn"), info.ToString("room_id"), info);
            Assert.Equal(DragonCtrl.DragonState.ARENA_LOBBY, DragonCtrl.MachineState);
            GDKLinker.Instance.SendStartGame(53);
            Assert.True(Wait(() => arena.GetBalance() > 0), log.ToString());
            Assert.Equal(5000, arena.GetBalance());
            Assert.True(Wait(() => loaded));
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= onLoaded;
            return arena;
        }

        /// <summary>What the finished window's prefab holds that its code looks up, given before PopUpMessageCtrl adds the
        /// window's class to it: its texts (score, rank, the close countdown, the re-entry fee) and its bank label.</summary>
        static void FinishedWindowPrefab()
        {
            GameObject prefab = Resources.Load<GameObject>("PopUpMessage/ArenaGameFinishedWindow");
            prefab.AddComponent<MultLangBehaviour>().m_ObjList.Add(prefab);
            prefab.AddComponent<UILabel>();
            foreach (string id in new[] { "score", "rank", "secondsText", "re_entry_fee" })
            {
                var label = new GameObject(id).AddComponent<UILabel>();
                label.transform.SetParent(prefab.transform, false);
                label.IsMultLang = true;
                label.MultLangID = id;
                label.text = "{0}";
            }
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

        // Giving up ends the run at once: the machine sends no more spins (GDKLinker's arena gate), the finished window shows
        // the seat's rank (the live info's, which the top bar asks for) and the room's fee to enter again, and the prize
        // goes by the score so far (none: the last place).
        [Fact]
        public void GivingUpEndsTheArenaRunShowsItsRankAndNoMoreSpinsAreSent()
        {
            StandInServer.Player player = Login();
            FinishedWindowPrefab();
            ArenaCtrl arena = TakeSeat();
            arena.m_EntryPriceData.m_dTicket = 2; // the lobby's, from the room's fee
            double coins = player.Coin;
            Assert.False(arena.IsGameCannotSpin());
            JSON live = null;
            ArenaCtrl.s_ReceiveLiveInfo = d => live = d;
            arena.GetArenaLiveInfo();
            Assert.True(Wait(() => live != null));

            arena.GiveUP();
            Assert.True(Wait(() => arena.GetIsGameFinished()), log.ToString());
            Assert.True(arena.IsGameCannotSpin());
            var window = GameObject.Find("ArenaGameFinishedWindow").GetComponent<ArenaGameFinishedWindow>();
            Assert.NotNull(window);
            EngineHost.RunFrame();
            MultLangBehaviour texts = window.GetComponent<MultLangBehaviour>();
            Assert.Equal("3", texts.FindLabel("rank").text);
            Assert.Equal("2", texts.FindLabel("re_entry_fee").text);
            // A spin sent now would be refused by the server (seat closed) and shown as an error.
            GDKLinker.Instance.SendSpinData(Spin());
            Assert.False(TestHost.Wait(() => GameObject.Find("ERROR_STRING_MESSAGE") != null, 500));
            Assert.Equal(5000, arena.GetBalance());

            Assert.Equal(3, Collect(arena).ToInt("rank"));
            Assert.Equal(coins + 10000, player.Coin);
        }

        // The group competition: a competition spin (DragonBoatCtrl) adds to the player's contribution and the
        // team's score; GroupCompetitionCtrl sends the last announcement's serial, so the next reply holds only
        // newer ones, and asks the contribution rank only once it knows the event.
        [Fact]
        public void GroupCompetitionScoresTheTeamAndAsksOnlyNewerAnnouncements()
        {
            StandInServer.Player player = Login();
            GroupCompetitionCtrl ctrl = GroupCompetitionCtrl.Instance;
            JSON boat = null, data = null, rank = null;
            DragonBoatCtrl.GetDragonBoatData onBoat = d => boat = d;
            DragonBoatCtrl._Instance.OnGetDragonBoatData += onBoat;
            ctrl.OnGetGroupCompetitionData = d => data = d;
            ctrl.OnGetRankListData = d => rank = d;
            try
            {
                ctrl.CurrentEventID = string.Empty;
                ctrl.SendGetRankList();
                Assert.False(TestHost.Wait(() => rank != null, 500));

                Action<double> spin = score =>
                {
                    DragonBoatCtrl._Instance.SendFakeSpin();
                    for (int n = 0; n < 20 && boat?.ToDouble("my_score") != score; n++)
                    {
                        boat = null;
                        DragonBoatCtrl._Instance.SendGetDragonBoatData();
                        Assert.True(Wait(() => boat != null));
                    }
                    Assert.Equal(score, boat.ToDouble("my_score"));
                };
                Func<JSON> fetch = () => { data = null; ctrl.SendGetGroupCompetitionData(); Assert.True(Wait(() => data != null)); return data; };
                spin(100);
                spin(200);
                JSON first = fetch();
                JSON[] teams = first.ToArray<JSON>("group_info");
                Assert.Equal(200, teams[first.ToInt("my_group")].ToDouble("score"));
                Assert.Equal(player.ArkId, teams[first.ToInt("my_group")].ToString("user_id"));
                Assert.Equal(2, first.ToArray<JSON>("announce").Length);
                spin(300);
                Assert.Equal("3", Assert.Single(fetch().ToArray<JSON>("announce")).ToString("serial"));

                ctrl.CurrentEventID = first.ToString("event_id");
                ctrl.SendGetRankList();
                Assert.True(Wait(() => rank != null));
                Assert.Equal(1, rank.ToInt("user_rank"));
                Assert.Equal(300, rank.ToDouble("user_score"));
                Assert.Equal(player.ArkId, rank.ToArray<JSON>("rank_list")[0].ToString("user_id"));
            }
            finally
            {
                DragonBoatCtrl._Instance.OnGetDragonBoatData -= onBoat;
                ctrl.OnGetGroupCompetitionData = null;
                ctrl.OnGetRankListData = null;
                ctrl.CurrentEventID = string.Empty;
            }
        }

        static TournamentEntranceItem Tile(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<BoxCollider>();
            var tile = go.AddComponent<TournamentEntranceItem>();
            tile.m_UnderMaintenanceGO = new GameObject("maintenance");
            tile.m_ComingSoonGO = new GameObject("coming_soon");
            tile.m_ShinyEffectGO = new GameObject("shiny");
            tile.m_RedDotNotification = new GameObject("badge").AddComponent<RedDotNotification>();
            tile.m_Background = go.AddComponent<UISprite>();
            return tile;
        }

        static bool Badge(TournamentEntranceItem tile) => tile.m_RedDotNotification.transform.Find("RedDotSprite").gameObject.activeSelf;

        /// <summary>The centre's scene: its manager (which asks the centre's state on its start) and its three tiles.</summary>
        static TournamentEntrance Centre()
        {
            var host = new GameObject("TournamentCenter");
            var entrance = host.AddComponent<TournamentEntrance>();
            entrance.m_PKEntranceItem = Tile("pk");
            entrance.m_ArenaEntranceItem = Tile("arena");
            entrance.m_FishEntranceItem = Tile("fish");
            var manager = host.AddComponent<TournamentCenterManager>();
            typeof(TournamentCenterManager).GetField("m_Entrance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(manager, entrance);
            Assert.True(Wait(() => entrance.m_ArenaEntranceItem.GetComponent<BoxCollider>().enabled));
            return entrance;
        }

        // The tournament centre (ENTER_TOURNAMENT_CENTER on its start): the arena tile opens with its badge while a finished
        // run's prize waits, and without it once collected; the fish tile (status 2) is coming soon: not clickable, no badge.
        [Fact]
        public void TournamentCentreBadgesTheArenaWhileItsPrizeWaitsAndHoldsFishComingSoon()
        {
            Login();
            FinishedWindowPrefab();
            ArenaCtrl arena = TakeSeat();
            arena.GiveUP();
            Assert.True(Wait(() => arena.GetIsGameFinished()), log.ToString());
            UnityEngine.Object.Destroy(GameObject.Find("ArenaGameFinishedWindow")); // left before its countdown takes it to the arena lobby

            TournamentEntrance centre = Centre();
            Assert.True(Badge(centre.m_ArenaEntranceItem));
            Assert.True(centre.m_PKEntranceItem.GetComponent<BoxCollider>().enabled);
            Assert.False(Badge(centre.m_PKEntranceItem));
            TournamentEntranceItem fish = centre.m_FishEntranceItem;
            Assert.False(fish.GetComponent<BoxCollider>().enabled);
            Assert.True(fish.m_ComingSoonGO.activeSelf);
            Assert.False(fish.m_UnderMaintenanceGO.activeSelf);
            Assert.False(Badge(fish));

            Collect(arena);
            UnityEngine.Object.Destroy(centre.gameObject);
            Assert.False(Badge(Centre().m_ArenaEntranceItem));
        }
    }
}
