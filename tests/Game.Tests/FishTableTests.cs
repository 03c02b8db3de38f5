using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using JallaNia;
using UnitySteer2D.Behaviors;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using Xunit;

namespace Game.Tests
{
    // A fish table from the start's fish run (the rookie room): server fish where the server puts them, the
    // seat's bet button through the bets the server grants, a shot withheld until the server echoes it and a catch
    // paid from the fish's odds and the bet; the skill bar's items and the system message banner.
    public class FishTableTests
    {

        /// <summary>Taps the fish (where it swims, as the start's run does) every second until done.</summary>
        static bool ShootAt(int sid, Func<bool> done)
        {
            float next = 0;
            return TestHost.Wait(() =>
            {
                if (done()) return true;
                Fish2D fish = FishMaintainer.Instance.GetFishBySID(sid);
                if (fish != null && Time.time >= next)
                {
                    next = Time.time + 1f;
                    Vector3 p = Camera.main.WorldToScreenPoint(fish.transform.position);
                    WeaponManager.Instance.PlayerShoot(new Vector2(p.x, p.y), -1);
                }
                return false;
            });
        }

        [Fact]
        public void ServerFishComeWhereTheServerPutsThemAndSwimOn()
        {
            using (var run = new FishRun())
            {
                int sid = run.Server.SpawnFish(0, 100, 0, 0, 3);
                Assert.True(TestHost.Wait(() => FishMaintainer.Instance.GetFishBySID(sid) != null));
                Fish2D fish = FishMaintainer.Instance.GetFishBySID(sid);
                Assert.Equal(Fish2D.enumFishType.enumType_Gurnard, fish.type);
                Assert.Equal(new Vector3(852, 270, 0), fish.craft.vPosition); // x 100%, y 0% of the table's box

                int other = run.Server.SpawnFish(0, 50, 50, 90, 2);
                Assert.True(TestHost.Wait(() => FishMaintainer.Instance.GetFishBySID(other) != null));
                Fish2D gurnard = FishMaintainer.Instance.GetFishBySID(other);
                EngineHost.RunFrames(30);
                // Heading 90 swims along -x from the middle (x 666); the transform shows the body's world point and heading.
                Assert.True(gurnard.craft.vPosition.x < 665f);
                Assert.True((Fish2D.cocos2Unity(gurnard.craft.vPosition) - gurnard.transform.position).magnitude < 0.01f);
                Assert.Equal(270f, gurnard.transform.eulerAngles.z, 1);
            }
        }

        [Fact]
        public void BetButtonStepsThroughTheBetsTheServerGrants()
        {
            using (var run = new FishRun())
            {
                GameSystem game = GameClient.Instance.getGameSystem();
                Player me = game.getMainPlayer();
                PlayerUICtrl seat = PlayerUIManager.Instance.GetPlayerUICtrl(game.getMainPlayerSeat());
                Assert.Equal(new List<int> { 100, 200 }, game.GameInfo().BetList); // level 1: 500 needs level 5
                Assert.Equal(500, game.GameInfo().NextBet);
                Assert.Equal(5, game.GameInfo().NextLv);

                seat.OnBtnClickAddBet(); // the seat's bet + button
                Assert.True(TestHost.Wait(() => me.bet_value == 200));
                Func<int> asked = run.Count("player/update_bet");
                seat.OnBtnClickAddBet(); // at the top of the granted bets: nothing is asked
                EngineHost.RunFrames(30);
                Assert.Equal(0, asked());
                Assert.Equal(200, me.bet_value);
                Assert.Equal(200, run.Server.FishBetList[1]);
            }
        }

        [Fact]
        public void ShotIsWithheldUntilEchoedAndACatchPaysOddsTimesTheBet()
        {
            using (var run = new FishRun())
            {
                GameSystem game = GameClient.Instance.getGameSystem();
                Player me = game.getMainPlayer();
                Func<int> held = () => game.m_CreditListQueue.Count(c => c.isWithholding);
                double coin = me.coin;
                FishDieEventArgs caught = null;
                GameClient.Instance.getWeaponSystem().FishDieEvent += e => caught = e;

                // A tap at the sea: the bet is held back until the server echoes the shot, then taken from the coin.
                WeaponManager.Instance.PlayerShoot(new Vector2(640f, 400f), -1);
                Assert.Equal(1, held());
                Assert.Equal(coin, me.coin);
                Assert.True(TestHost.Wait(() => held() == 0));
                Assert.Equal(coin - 100, me.coin);

                // A fish of odds 2: the first hit only adds to its pot, the second catches it for 2 x 100.
                int sid = run.Server.SpawnFish(0, 50, 50, 90, 2);
                Func<int> hits = run.Count("weapon/w2");
                Assert.True(ShootAt(sid, () => hits() == 1));
                Assert.Null(caught);
                Assert.True(ShootAt(sid, () => caught != null));
                Assert.Equal(200, caught.DieFishDataList[0].Wins);
                Assert.Equal(2, caught.DieFishDataList[0].Odds);
                Assert.Equal(100 + 200, run.Server.FishWins[run.Me]); // the run's catch and this one
                Assert.True(TestHost.Wait(() => me.coin == run.Me.Coin)); // the shots' bets off, the win on
                Assert.True(FishMaintainer.Instance.GetFishBySID(sid) == null || FishMaintainer.Instance.GetFishBySID(sid).isKilled);
            }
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

        [Fact]
        public void LockSkillSpendsOneItemPerUseAndWithNoneLeftAndNoGemsAsksToBuy()
        {
            using (var run = new FishRun())
            {
                var bar = UnityEngine.Object.FindObjectOfType<SkillUIManager>();
                SkillIcon lockIcon = bar.GetSkillIcon(ESkillType.Lock);
                Text count = TestHost.Field<Text>(lockIcon, "m_CountLabel");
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
                // No lock left and no gems for one: nothing is sent, the coin shop opens with its products and VIP points.
                bar.OnClickItem(lockIcon);
                Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<BuyCoinWindow>() != null));
                var shop = UnityEngine.Object.FindObjectOfType<BuyCoinWindow>();
                Assert.True(TestHost.Wait(() => TestHost.Field<UILabel>(shop, "m_VipPointLabel").text.Contains(" / ")));
                Assert.Equal(2, sent());
                Assert.False(WeaponManager.Instance.m_bLockSkill);
                Assert.Equal(0, run.Me.Gem);
            }
        }

        // The start's fish run for a player the server left 250 coins: after its shot and catch the seat's money is the
        // credit; the auto-fire button then fires what that money pays for, stops and offers coins: the fish first
        // purchase (TacoCtrl.CheckFishHunterTacoPopUp), which the server offers until one is bought. Unpaid, it credits nothing;
        // paid, its coins reach the seat's money once (the commit's game.product_item, sent back with reflash_coin) and auto-fire shoots again.
        [Fact]
        public void SeatMoneyCountsTheCatchAndTooFewCoinsStopAutoFireAndOfferCoins()
        {
            using (var run = new FishRun(run: "lobby"))
            {
                run.Me.Coin = 250;
                Assert.True(Start.Program.Run("fish"));
                GameSystem game = GameClient.Instance.getGameSystem();
                PlayerUICtrl seat = PlayerUIManager.Instance.GetPlayerUICtrl(game.getMainPlayerSeat());
                Assert.True(TestHost.Wait(() => seat.GetUiMoney() == run.Me.Coin && game.getMainPlayer().coin == run.Me.Coin));
                double left = run.Me.Coin;
                Func<int> shots = run.Count("weapon/w1");
                PlayerUIManager.Instance.AutoShoot();
                FishHunterFlashSalePage sale = null;
                Assert.True(TestHost.Wait(() => (sale = UnityEngine.Object.FindObjectOfType<FishHunterFlashSalePage>()) != null && sale.StateNow == FishHunterFlashSalePage.States.Idle));
                Assert.False(WeaponManager.Instance.m_bAutoShootOn);
                Assert.Equal((int)(left / 100), shots());
                left = run.Me.Coin;
                sale.OnBuyButtonClick(0); // unpaid: nothing credited
                Assert.True(TestHost.Wait(() => sale.StateNow == FishHunterFlashSalePage.States.Idle && !BuyCtrl.Instance.IsBuying));
                Assert.Equal(left, run.Me.Coin);
                PlatformStore.SetNextPurchasePaidForTest();
                sale.OnBuyButtonClick(0); // paid: the product's 163,350 coins, once, on the server, in the game and at the seat
                Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<GetProductMessage>() != null));
                UnityEngine.Object.FindObjectOfType<GetProductMessage>().OnGetClick();
                Assert.True(TestHost.Wait(() => seat.GetUiMoney() == left + 163350 && game.getMainPlayer().coin == left + 163350));
                Assert.Equal(left + 163350, run.Me.Coin);
                PlayerUIManager.Instance.AutoShoot();
                int fired = shots();
                Assert.True(TestHost.Wait(() => shots() > fired + 2));
            }
        }

        // The in-game sale's button while the fish first purchase runs (a new player's): its gift and countdown show; its tap opens
        // the sale's page, where a paid purchase hides the button (the commit's game.event fish_hunter_sale).
        [Fact]
        public void InGameSaleButtonShowsWhileTheSaleRunsAndOpensItsPageWhoseBoughtSaleHidesIt()
        {
            using (var run = new FishRun())
            {
                var button = UnityEngine.Object.FindObjectOfType<FishHunterInGameSaleButton>();
                Text count = TestHost.Field<Text>(button, "m_CountDownText");
                GameObject gift = TestHost.Field<GameObject>(button, "m_NormalGift");
                Assert.True(TestHost.Wait(() => gift.activeInHierarchy && count.gameObject.activeInHierarchy && count.text != ""));
                button.OnButtonClick();
                FishHunterFlashSalePage sale = null;
                Assert.True(TestHost.Wait(() => (sale = UnityEngine.Object.FindObjectOfType<FishHunterFlashSalePage>()) != null && sale.StateNow == FishHunterFlashSalePage.States.Idle));
                PlatformStore.SetNextPurchasePaidForTest();
                sale.OnBuyButtonClick(0);
                Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<GetProductMessage>() != null && !gift.activeInHierarchy && !count.gameObject.activeInHierarchy));
            }
        }

        // Players seated at fish tables (GET_FH_PLAYER_COUNT): the lobby's fish entrance shows them all; through it, the fish
        // lobby's room tiles show each room's, and the room menu's poll shows one who sits down later.
        [Fact]
        public void FishLobbyRoomsShowThePlayersAtTheirTables()
        {
            using (var run = new FishRun(run: "page"))
            {
                void Seat(string room) { var p = run.Server.AddPlayer(room); p.TableId = "T1"; run.Server.FishRooms[p] = room; }
                Seat("vip"); Seat("vip"); Seat("normal");
                Assert.True(Start.Program.Run("lobby"));
                LobbyLeftPinWindow pin = UnityEngine.Object.FindObjectOfType<LobbyHost>().m_LobbyLeftPinWindow;
                Assert.True(TestHost.Wait(() => pin.m_PlayerCount.text == "3"));
                pin.ClickTreasureOfDeepSeaBtn();
                Assert.True(TestHost.Wait(() => FishHunterLobbyMain.Instance != null && TestHost.Field<bool>(FishHunterLobbyMain.Instance, "m_bStartUpDone")));
                Func<string, string> shown = room => UnityEngine.Object.FindObjectsOfType<FishHunterRoomMenuItem>()
                    .First(t => t.RoomInfo.m_RoomType.ToString() == room).m_PlayerNumLabel.text;
                Assert.True(TestHost.Wait(() => shown("vip") == "2" && shown("normal") == "1"));
                Assert.Equal(string.Empty, shown("rookie"));
                Seat("rookie");
                Assert.True(TestHost.Wait(() => shown("rookie") == "1"));
            }
        }

        // The table's back button to the fish lobby (its level-up message from the level before, with the highest bet), whose leaderboard button (FH_LeaderBoardBtn) opens the day's round: the
        // players ranked by their wins at the tables (the run's catch, 100; another player's 5,000), each with its place's reward;
        // at the round's end its previous tab lists the round with its rewards; the fish lobby's top bar's back button
        // leads on to the lobby.
        [Fact]
        public void BackButtonsLeadFromTheTableToTheFishLobbyWhoseLeaderboardRanksTheDaysWinsAndOnToTheLobby()
        {
            using (var run = new FishRun())
            {
                run.Server.FishWins[run.Server.AddPlayer("Rival")] = 5000;
                var tools = UnityEngine.Object.FindObjectOfType<TogglePosition>();
                tools.OnClickTrigger(); // the tool panel's arrow slides it out (its alpha toggle with it)
                Assert.True(tools.State);
                EngineHost.RunFrames(60);
                run.Me.Exp = 5000; // the table's shots reached level 2
                UnityEngine.Object.FindObjectOfType<FishHunter>().OnClickGoToLobby();
                LvUpMessage up = null; // the fish lobby's level-up message, before its start-up ends
                Assert.True(TestHost.Wait(() => (up = UnityEngine.Object.FindObjectOfType<LvUpMessage>()) != null));
                Assert.Equal("1 2 200", up.m_OldLvLabel.text + " " + up.m_NewLvLabel.text + " " + up.m_BetLabel.text);
                up.OnClickXButton();
                Assert.True(TestHost.Wait(() => FishHunterLobbyMain.Instance != null && TestHost.Field<bool>(FishHunterLobbyMain.Instance, "m_bStartUpDone")));
                Assert.Null(run.Me.TableId);
                UnityEngine.Object.FindObjectOfType<FH_LeaderBoardBtn>().OnBtnCick();
                FH_LeaderBoardControl board = null;
                FH_LeaderBoardItem[] rows = null;
                Assert.True(TestHost.Wait(() => (board = UnityEngine.Object.FindObjectOfType<FH_LeaderBoardControl>()) != null && (rows = board.m_NormalParent.GetComponentsInChildren<FH_LeaderBoardItem>()).Length > 0));
                Assert.Equal(new[] { "Rival 5,000 50,000", run.Me.Nickname + " 100 20,000" }, rows.Select(r => r.m_NameLabel.text + " " + r.m_ScoreLable.text + " " + r.m_RewardLabel.text));
                Assert.Equal("2", board.m_RaceItem.m_RankNoLabel.text); // the player's own row
                run.Server.FishRankDay = DateTime.UtcNow.Date.AddDays(-1); // the round ends: it is the round before
                board.OnTabButton(board.m_TabGO[1]);
                Assert.True(TestHost.Wait(() => !board.m_LoadingCircle.activeSelf && (rows = board.m_NormalParent.GetComponentsInChildren<FH_LeaderBoardItem>()).Length == 2));
                Assert.Equal(new[] { "Rival 5,000 50,000", run.Me.Nickname + " 100 20,000" }, rows.Select(r => r.m_NameLabel.text + " " + r.m_ScoreLable.text + " " + r.m_RewardLabel.text));
                board.ClickCancelButton(null);
                EngineHost.RunFrames(60);
                UnityEngine.Object.FindObjectOfType<TopBarMainRoot>().ClickBackButton();
                Assert.True(TestHost.Wait(() => LoadSceneManager.Instance.NowState == SceneState.Lobby && LobbyHost.MonoRef != null));
            }
        }

        // Six unanswered echoes close the table's socket; the lost link's message leads to the fish lobby, whose rookie room
        // joins a table again that keeps its socket open.
        [Fact]
        public void TableJoinedAgainAfterALostLinkStaysConnected()
        {
            using (var run = new FishRun())
            {
                run.Server.SocketHandlers["/echo"] = (s, d) => null; // the server stops answering the echo
                Assert.True(TestHost.Wait(() => GameClient.Instance.getSocketClient() == null), "six echo timeouts close the socket");
                run.Server.SocketHandlers.Remove("/echo");
                Assert.True(TestHost.Wait(() => !string.IsNullOrEmpty(PopWindow_Global.Instance.MSGPanel.MSGText.text)));
                PopWindow_Global.Instance.MSGPanel.PlayBtnSound(); // the message's button
                Assert.True(TestHost.Wait(() => FishHunterLobbyMain.Instance != null && TestHost.Field<bool>(FishHunterLobbyMain.Instance, "m_bStartUpDone")));
                UnityEngine.Object.FindObjectsOfType<FishHunterRoomMenuItem>().First(t => t.RoomInfo.m_RoomType.ToString() == "rookie").SendMessage("EnterRoomBtnClick"); // the tile's button
                Assert.True(TestHost.Wait(() => run.Me.TableId != null && SceneLoading.instance != null && SceneLoading.instance.Restriction, 10000), "the table open again");
                EngineHost.RunFrames(300);
                Assert.NotNull(GameClient.Instance.getSocketClient());
                Assert.NotNull(run.Me.TableId);
            }
        }

        // The fish lobby's leaderboard counts down its round's time left; a tap on the tab already shown (the current round's)
        // changes nothing and the count goes on.
        [Fact]
        public void FishLeaderboardKeepsCountingWhenTheShownTabIsTapped()
        {
            using (var run = new FishRun(run: "page"))
            {
                Assert.True(Start.Program.Run("lobby"));
                UnityEngine.Object.FindObjectOfType<LobbyHost>().m_LobbyLeftPinWindow.ClickTreasureOfDeepSeaBtn();
                Assert.True(TestHost.Wait(() => FishHunterLobbyMain.Instance != null && TestHost.Field<bool>(FishHunterLobbyMain.Instance, "m_bStartUpDone")));
                UnityEngine.Object.FindObjectOfType<FH_LeaderBoardBtn>().OnBtnCick();
                FH_LeaderBoardControl board = null;
                Assert.True(TestHost.Wait(() => (board = UnityEngine.Object.FindObjectOfType<FH_LeaderBoardControl>()) != null && System.Text.RegularExpressions.Regex.IsMatch(board.m_TimeLeftLabel.text, @"^\d\d:\d\d:\d\d$")));
                board.OnTabButton(board.m_TabGO[0]);
                string shown = board.m_TimeLeftLabel.text;
                Assert.True(TestHost.Wait(() => board.m_TimeLeftLabel.text != shown, 3000), "the round's time left stays at " + shown);
            }
        }

        // The rookie room's end (an earlier level-up's popup shows the level's reward, credited once, and closes on its collect, the reward in the seat's money): the shot whose exp reaches the room's last level
        // (the server's rookie_finish) stops auto-fire and asks the level-up (RESOLVE_TABLE_GAME); its popup's collect opens the guide's
        // finish dialogue with the new level, whose button (FishHunter.RookieGoToNormal) leads to the fish lobby, no rookie room in it.
        [Fact]
        public void RookieRoomEndsAtItsLevelAndTheGuideLeadsToTheFishLobby()
        {
            using (var run = new FishRun())
            {
                // A level-up before it: its popup closes on its collect (its clip's end).
                run.Me.Exp = 2 * 2500 - 100; // one bet short of level 2
                WeaponManager.Instance.PlayerShoot(new Vector2(640f, 400f), -1);
                InGameLevelUp popup = null;
                Assert.True(TestHost.Wait(() => (popup = UnityEngine.Object.FindObjectOfType<InGameLevelUp>()) != null));
                Assert.Equal("2 200", popup.m_LevelText.text + " " + popup.m_RewardText.text); // the level's reward (the server's 100 x level)
                double coin = run.Me.Coin;
                popup.OnCollect();
                Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<InGameLevelUp>() == null));
                PlayerUICtrl seat = PlayerUIManager.Instance.GetPlayerUICtrl(GameClient.Instance.getGameSystem().getMainPlayerSeat());
                Assert.True(TestHost.Wait(() => seat.GetUiMoney() == coin, 3000), "the reward in the seat's money: " + seat.GetUiMoney() + " " + coin);
                run.Me.Exp = 9 * 10 * 2500 - 100; // one bet short of level 10 (the server's FishRoomLvLimit)
                WeaponManager.Instance.PlayerShoot(new Vector2(640f, 400f), -1);
                Assert.True(TestHost.Wait(() => (popup = UnityEngine.Object.FindObjectOfType<InGameLevelUp>()) != null));
                Assert.Equal("10", popup.m_LevelText.text);
                Assert.Equal(10, run.Me.Level);
                popup.OnCollect();
                var dialogue = UnityEngine.Object.FindObjectOfType<RookieDialogue>();
                GameObject finish = TestHost.Field<GameObject>(dialogue, "m_FinishVipDialogueText"); // the player's VIP 1
                Assert.True(TestHost.Wait(() => finish.transform.localScale == Vector3.one));
                Assert.Equal("Well done! You reached level 10: on to the normal room.", finish.GetComponentInChildren<Text>().text);
                Assert.False(WeaponManager.Instance.m_bAutoShootOn);
                UnityEngine.Object.FindObjectOfType<FishHunter>().RookieGoToNormal();
                Assert.True(TestHost.Wait(() => FishHunterLobbyMain.Instance != null && TestHost.Field<bool>(FishHunterLobbyMain.Instance, "m_bStartUpDone")));
                Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<FishHunterRoomMenuItem>(), t => t.RoomInfo.m_RoomType.ToString() == "rookie");
            }
        }

        // A fishing boat's mission: Nemo's collected reward leaves it on its mission (shots at the fish tables, none yet), shown on
        // its board; the mission's shots at a table set it sailing again.
        [Fact]
        public void CollectedBoatWaitsOnItsShotsMissionAtTheTablesThenSails()
        {
            using (var run = new FishRun(run: "lobby"))
            {
                run.Server.FishBoatSailSeconds = 0; // Nemo is in
                run.Server.FishBoatMissionShots = 2;
                UnityEngine.Object.FindObjectOfType<LobbyHost>().m_LobbyLeftPinWindow.ClickTreasureOfDeepSeaBtn();
                Func<FH_FishBoat.FH_FishBoatMissionBoard> nemo = () =>
                {
                    Assert.True(TestHost.Wait(() => FishHunterLobbyMain.Instance != null && TestHost.Field<bool>(FishHunterLobbyMain.Instance, "m_bStartUpDone")));
                    FishHunterLobbyMain.Instance.m_LeftRoot.OnClickFishBoatBtn();
                    FH_FishBoat.FH_FishBoatMissionBoard[] boats = null;
                    Assert.True(TestHost.Wait(() => (boats = UnityEngine.Object.FindObjectsOfType<FH_FishBoat.FH_FishBoatMissionBoard>()).Length == 2));
                    EngineHost.RunFrames(60);
                    return boats[0];
                };
                FH_FishBoat.FH_FishBoatMissionBoard board = nemo();
                TestHost.Answered(run.Server, "GET_FISH_REWARD", () => board.OnClickRewardBtn());
                Assert.True(TestHost.Wait(() => TestHost.Field<int>(board, "m_iStatus") == 0), "on its mission");
                Assert.Contains("0/2", TestHost.Field<UILabel>(board, "m_MissionContent").text);
                run.Server.FishBoatSailSeconds = 600; // its next sail

                Component room = UnityEngine.Object.FindObjectsOfType<FishHunterRoomMenuItem>().First(r => r.RoomInfo.m_RoomType.ToString() == "rookie");
                room.GetType().GetMethod("EnterRoomBtnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).Invoke(room, null);
                Func<int> shots = null;
                Assert.True(TestHost.Wait(() => run.Me.TableId != null && SceneLoading.instance != null && SceneLoading.instance.Restriction && (shots ??= run.Count("weapon/w1")) != null, 10000), "back at a table");
                float next = 0;
                Assert.True(TestHost.Wait(() =>
                {
                    if (Time.time >= next) { next = Time.time + 1; WeaponManager.Instance.PlayerShoot(new Vector2(640f, 400f), -1); }
                    return shots() >= 2;
                }, 5000), "two shots");
                UnityEngine.Object.FindObjectOfType<FishHunter>().OnClickGoToLobby();
                board = nemo();
                Assert.Equal(2, TestHost.Field<int>(board, "m_iStatus")); // sailing
            }
        }

        // A player the server has at a fish table already (another device): the fish lobby's room tile leads to the table
        // scene, whose entry check (CLICK_TABLE_GAME status 28) shows the loading page's error and joins no table.
        [Fact]
        public void FishEntranceRefusesAPlayerAlreadyAtAFishTable()
        {
            using (var run = new FishRun(run: "lobby"))
            {
                run.Me.TableId = "T1";
                UnityEngine.Object.FindObjectOfType<LobbyHost>().m_LobbyLeftPinWindow.ClickTreasureOfDeepSeaBtn();
                Assert.True(TestHost.Wait(() => FishHunterLobbyMain.Instance != null && TestHost.Field<bool>(FishHunterLobbyMain.Instance, "m_bStartUpDone")));
                UnityEngine.Object.FindObjectsOfType<FishHunterRoomMenuItem>().First(t => t.RoomInfo.m_RoomType.ToString() == "rookie").SendMessage("EnterRoomBtnClick"); // the tile's button
                Assert.True(TestHost.Wait(() => SceneLoading.instance != null && SceneLoading.instance.ErrorMsg.activeInHierarchy));
                Assert.Equal("You are already playing at a fish table.", SceneLoading.instance.m_ErrorMsgText.text);
                EngineHost.RunFrames(300);
                Assert.False(SceneLoading.instance.Restriction); // the table never opens
            }
        }

        // The freeze icon's tap: the server takes one of the two items and stops the table's fish for its time; the label
        // counts down, the fish stands still, and when the freeze ends the auto-fire button shoots again.
        [Fact]
        public void FreezeStopsTheFishForItsTimeThenAutoFireShoots()
        {
            using (var run = new FishRun())
            {
                var bar = UnityEngine.Object.FindObjectOfType<SkillUIManager>();
                SkillIcon freeze = bar.GetSkillIcon(ESkillType.Freeze);
                Text count = TestHost.Field<Text>(freeze, "m_CountLabel");
                int sid = run.Server.SpawnFish(0, 50, 50, 90, 100);
                Assert.True(TestHost.Wait(() => count.text == "2" && FishMaintainer.Instance.GetFishBySID(sid) != null));
                bar.OnClickItem(freeze);
                Assert.True(TestHost.Wait(() => count.text == "1" && FishMaintainer.Instance.GetFishBySID(sid).isPause));
                Assert.Equal(1, run.Server.FishItems(run.Me)[30003]);
                Assert.True(TestHost.Wait(() => !FishMaintainer.Instance.GetFishBySID(sid).isPause, 2000)); // the server's 5 s

                Func<int> shots = run.Count("weapon/w1");
                PlayerUIManager.Instance.AutoShoot();
                Assert.True(TestHost.Wait(() => shots() >= 3));
            }
        }

        // A VIP 3 player with gems (the start's fish run after the server gave them): the violent, thunder and summon icons'
        // taps each take their price in gems; violent (its cannon) and thunder (its beam) run for their time and end,
        // summon brings the server's fish. The violent cannon fires volleys (weapon/w4) at the fish it locks, each bullet
        // charged the bet; its bullets' hits catch the fish, and the seat's money is the server's credit.
        [Fact]
        public void GemSkillsRunOnTheTableAndEnd()
        {
            using (var run = new FishRun(run: "lobby"))
            {
                run.Me.Gem = 100;
                run.Me.VipLevel = 3;
                Assert.True(Start.Program.Run("fish"));
                var bar = UnityEngine.Object.FindObjectOfType<SkillUIManager>();
                var skills = WeaponManager.Instance.m_WeaponUIManager[GameClient.Instance.getGameSystem().getMainPlayerSeat()].UsingSkills;
                PlayerUICtrl seat = PlayerUIManager.Instance.GetPlayerUICtrl(GameClient.Instance.getGameSystem().getMainPlayerSeat());
                int sid = run.Server.SpawnFish(0, 50, 50, 90, 3); // the run's catch was fish 1
                Assert.True(TestHost.Wait(() => FishMaintainer.Instance.GetFishBySID(sid) != null));
                Func<int> volleys = run.Count("weapon/w4");
                foreach (var (skill, gems) in new[] { (ESkillType.Violent, 90), (ESkillType.Thunder, 70) })
                {
                    bar.OnClickItem(bar.GetSkillIcon(skill));
                    Assert.True(TestHost.Wait(() => WeaponManager.Instance.GetSkillType(skill) && run.Me.Gem == gems));
                    Assert.True(TestHost.Wait(() => skills.Count == 0));
                }
                Assert.True(volleys() > 0);
                Assert.Equal(100 + 300, run.Server.FishWins[run.Me]);
                Assert.True(TestHost.Wait(() => seat.GetUiMoney() == run.Me.Coin));
                bar.OnClickItem(bar.GetSkillIcon(ESkillType.Summon));
                Assert.True(TestHost.Wait(() => FishMaintainer.Instance.GetFishBySID(3) != null));
                Assert.True(TestHost.Wait(() => skills.Count == 0));
                Assert.Equal(60, run.Me.Gem);
            }
        }

        // A double fish (type 16, the shark: its kind is one of FishRules.IsDoubleFish's) shot until caught: its win comes
        // through the double fish's award (the fish pulled to the seat, then its coins) into the seat's money, the server's credit.
        [Fact]
        public void DoubleFishCatchReachesTheSeatMoney()
        {
            using (var run = new FishRun())
            {
                PlayerUICtrl seat = PlayerUIManager.Instance.GetPlayerUICtrl(GameClient.Instance.getGameSystem().getMainPlayerSeat());
                FishDieEventArgs caught = null;
                GameClient.Instance.getWeaponSystem().FishDieEvent += e => caught = e;
                int sid = run.Server.SpawnFish(16, 50, 50, 90, 3);
                Assert.True(ShootAt(sid, () => caught != null));
                Assert.True(FishRules.IsDoubleFish((Fish2D.enumFishKind)caught.DieFishDataList[0].Kind));
                Assert.Equal(100 + 300, run.Server.FishWins[run.Me]);
                Assert.True(TestHost.Wait(() => seat.GetUiMoney() == run.Me.Coin));
            }
        }

        [Fact]
        public void AutoFireStopsAtTwentyLiveBulletsWithTheBulletLimitMessage()
        {
            using (var run = new FishRun())
            {
                Func<int> shots = run.Count("weapon/w1");
                Text banner = TestHost.Field<Text>(SystemMsgManager.Instance, "m_MsgContent");
                double coin = run.Me.Coin;
                // The auto-fire button; the sea holds no fish, so every bullet stays on the table.
                PlayerUIManager.Instance.AutoShoot();
                Assert.True(TestHost.Wait(() => banner.text == "Too many bullets on the table.")); // the banner's text (SYS_BULLET_MAX)
                // The run's first shot is still on the table: 19 more reach the server, each taking the bet.
                Assert.True(TestHost.Wait(() => shots() == 19 && run.Me.Coin == coin - 19 * 100));
                Assert.Equal(20, TestHost.Field<int>(WeaponManager.Instance, "m_iLiveBulletNum"));
            }
        }
    }

    /// <summary>
    /// The README's fish run (TestHost.Boot("fish")) to the table, in a fresh data folder as the start's own run has
    /// (a folder left by an earlier run holds a bundle list the next run's downloads trip on); the table's socket is
    /// closed and the folder deleted at the end. The room is the start's choice of room (Start.Program.FishRoom); the
    /// run may stop earlier ("lobby", "page": a test may then go on with Start.Program.Run).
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
            MultLang.OnLoadLangType = MultLang.LangType.Default; // a new app's: its Loading scene loads the start's text table (an earlier test may have put its own in)
            Start.Program.FishRoom = room;
            Server = TestHost.Boot(run);
            Me = Server.FindPlayer(NetCnct.Instance.ArkID);
        }

        public void Dispose()
        {
            Start.Program.FishRoom = "rookie";
            TestHost.SetField(Global.Instance, "m_LastClickTime", float.MinValue); // the taps' debounce, on the next run's clock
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
    }
}
