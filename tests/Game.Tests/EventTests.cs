using System;
using System.Linq;
using Ark;
using GameServer;
using SolleZa;
using UnityEngine;
using Xunit;
using UObject = UnityEngine.Object;

namespace Game.Tests
{
    // The event window (SolleZa.EventSystemMessageWindow) from the start's lobby: its menu and pages (daily and activity
    // missions, battle pass, event store, group competition's cheer-on sale, dragon boat race), and the piggy bank's page
    // from a machine's piggy button.
    public class EventTests : IDisposable
    {
        StandInServer server;

        public void Dispose()
        {
            EngineHost.Reset();
            server?.Dispose();
        }

        static bool Wait(Func<bool> done) => TestHost.Wait(done, 20000);
        static T Find<T>() where T : UObject => UObject.FindObjectOfType<T>();
        static T[] All<T>() where T : UObject => UObject.FindObjectsOfType<T>();
        StandInServer.Player Player => server.FindPlayer(NetCnct.Instance.ArkID);

        /// <summary>From the lobby (the start's run), the top bar's event button opens the window on its first event; then the
        /// menu item of the event opens its page.</summary>
        T Page<T>(string evt) where T : EventSystemPageBase
        {
            if (server == null) server = TestHost.Boot("lobby");
            if (Find<EventSystemMessageWindow>() == null) Find<TopBarManager>().PopupEventWindow();
            Assert.True(Wait(() => All<EventSystemEventMenuItem>().Length > 0 && Find<EventSystemPageBase>() != null));
            EventSystemPageBase before = Find<EventSystemPageBase>();
            All<EventSystemEventMenuItem>().Single(m => m.GetData.sCmd == evt).ClickMenuItem();
            Assert.True(Wait(() => Find<EventSystemPageBase>() is T && (before is T || Find<EventSystemPageBase>() != before)));
            EngineHost.RunFrames(30);
            return Find<T>();
        }

        [Fact]
        public void DailyRewardIsCollectedFromItsBoxOnceEarned()
        {
            Page<EventSystem_DailyMissionMainPage>("daily_mission");
            Assert.Equal(new[] { "daily_mission", "activity_mission", "battle_pass", "activity_store", "piggy_bank", "group_competition", "dragon_boat", "monopoly" },
                All<EventSystemEventMenuItem>().OrderBy(m => m.transform.GetSiblingIndex()).Select(m => m.GetData.sCmd));
            Assert.Equal(new[] { "5000", "20000", "50000", "100000", "200000" }, All<EventSystem_DailyMissionRewardItem>().OrderBy(b => b.name) // each box its reward
                .Select(b => b.GetComponentsInChildren<UILabel>().Single(l => l.name == "m_RewardLabel").text));
            Func<EventSystem_DailyMissionRewardItem> box = () => All<EventSystem_DailyMissionRewardItem>().Single(b => b.Data?.iRewardNo == 1);
            Assert.Equal(DailyMissionRewardData.Status.CAN_NOT_COLLECT, box().Data._Status);

            // Tapped before it is earned: refused, nothing credited.
            double coin = Player.Coin;
            TestHost.Answered(server, "COLLECT_DAILY_MISSION_REWARD", () => box().ClickCollectBtn());
            Assert.Equal(coin, Player.Coin);

            // Five spins finish the first mission; the page shown again lets the box collect its 5000 coins, once.
            Player.Spins = 5;
            Page<EventSystem_DailyMissionMainPage>("daily_mission");
            Assert.True(Wait(() => box().Data._Status == DailyMissionRewardData.Status.CAN_COLLECT));
            TestHost.Answered(server, "COLLECT_DAILY_MISSION_REWARD", () => box().ClickCollectBtn());
            Assert.Equal(coin + 5000, Player.Coin);
            Assert.Equal(DailyMissionRewardData.Status.COLLECTED, box().Data._Status);
            Assert.True(Wait(() => UserData.Instance.m_dCoinNum == Player.Coin));
            TestHost.Answered(server, "COLLECT_DAILY_MISSION_REWARD", () => box().ClickCollectBtn());
            Assert.Equal(coin + 5000, Player.Coin);
        }

        // A box showing a coin reward, given a gem reward while its page is hidden, shows the gem alone when the page shows.
        [Fact]
        public void DailyRewardBoxGivenAnotherRewardWhileHiddenShowsOnlyItsIcon()
        {
            var page = Page<EventSystem_DailyMissionMainPage>("daily_mission");
            var box = All<EventSystem_DailyMissionRewardItem>().Single(b => b.Data?.iRewardNo == 1);
            Func<string, GameObject> icon = n => box.GetComponentsInChildren<Transform>(true).Single(t => t.name == n).gameObject;
            Assert.True(icon("m_RewardCoinTf").activeSelf);
            var gem = new JSON();
            gem["reward_no"] = 1; gem["type"] = "gem"; gem["status"] = 0; gem["value"] = "10"; gem["tag"] = string.Empty;
            page.gameObject.SetActive(false);
            box.Root(new DailyMissionRewardData(gem));
            page.gameObject.SetActive(true);
            Assert.True(icon("m_RewardGemTf").activeInHierarchy);
            Assert.False(icon("m_RewardCoinTf").activeInHierarchy);
        }

        // The item tile prefab loaded first (the treasure map's free stage shows its coins), the daily page's boxes hide tiles of
        // their own, not it: the battle pass page after it builds each mission row with its reward tiles.
        [Fact]
        public void PagesAfterTheDailyPageStillBuildTheirRewardTiles()
        {
            server = TestHost.BootToLobby();
            TreatureMapCtrl map = Find<TreatureMapCtrl>();
            Assert.True(Wait(() => map.m_TreatureBtn != null && map.m_TreatureBtn.gameObject.activeSelf));
            map.m_TreatureBtn.SendMessage("OnClick");
            TreatureNode free = null;
            Assert.True(Wait(() => (free = All<TreatureNode>().FirstOrDefault(n => n.Free && n.Collider.enabled && !string.IsNullOrEmpty(n.campaign_id))) != null));
            TestHost.Answered(server, "TAKE_TREASURE_MAP_REWARD", () => free.SendMessage("OnClick"));
            Find<RewardMessageWindow>().ClickCollectBtn();
            Page<EventSystem_BattlePassActivityMissionPage>("battle_pass");
            Assert.True(Wait(() => All<EventSystem_BattlePassActivityMissionItem>().Length == 2
                && All<EventSystem_BattlePassActivityMissionItem>().All(r => r.GetComponentsInChildren<Items.ItemObjCtrl>().Length == 2)));
        }

        // The top bar's event button: its red dot, put out by the event window opened from it, lights at the lobby's next
        // notice poll (GET_SOCIAL_NOTICE) once a daily mission's reward waits.
        [Fact]
        public void EventButtonsRedDotLightsWhileADailyMissionRewardWaits()
        {
            server = TestHost.BootToLobby();
            SocialNoticeBroadcastCtrl.Instance.m_isShowUnfinishRedDotBefore = true; // the unfinished missions' one notice shown
            var top = Find<TopBarManager>();
            GameObject dot = top.m_EventNotice.transform.Find("RedDotSprite").gameObject;
            top.PopupEventWindow();
            Assert.False(dot.activeSelf);
            Player.Spins = 5; // the first mission done
            TestHost.Answered(server, "GET_SOCIAL_NOTICE", () => { });
            Assert.True(dot.activeSelf);
        }

        [Fact]
        public void ActivityMissionRowsPayTheirRewardOnceDone()
        {
            server = TestHost.Boot("lobby");
            Player.Spins = 3;
            Page<EventSystem_ActivityMissionPage>("activity_mission");
            Assert.True(Wait(() => All<EventSystem_ActivityMissionItem>().Length == 2));
            Func<string, EventSystem_ActivityMissionItem> row = id => All<EventSystem_ActivityMissionItem>().Single(r => r.Data.sMissionID == id);
            Assert.Equal(ActivityMissionItemData.Status.CAN_COLLECT, row("am1").Data._Status);
            Assert.Equal(ActivityMissionItemData.Status.CAN_NOT_COLLECT, row("am2").Data._Status);
            Assert.Equal(0.2f, TestHost.Field<UISprite>(row("am2"), "m_FillBarSp").fillAmount); // its progress bar: 3 of 15 spins

            // The row not done yet is refused; the done one pays its 3000 coins once.
            double coin = Player.Coin;
            TestHost.Answered(server, "COLLECT_ACTIVITY_MISSION_REWARD", () => row("am2").ClickCollectRewardBtn());
            Assert.Equal(coin, Player.Coin);
            TestHost.Answered(server, "COLLECT_ACTIVITY_MISSION_REWARD", () => row("am1").ClickCollectRewardBtn());
            Assert.Equal(coin + 3000, Player.Coin);
            Assert.True(Wait(() => UserData.Instance.m_dCoinNum == Player.Coin));
            TestHost.Answered(server, "COLLECT_ACTIVITY_MISSION_REWARD", () => row("am1").ClickCollectRewardBtn());
            Assert.Equal(coin + 3000, Player.Coin);
        }

        [Fact]
        public void TheWheelMissionOpensItsRouletteWhosePaidSpinLandsOnTheServersHitOnce()
        {
            server = TestHost.Boot("lobby");
            Player.Spins = 15;
            Page<EventSystem_ActivityMissionPage>("activity_mission");
            Assert.True(Wait(() => All<EventSystem_ActivityMissionItem>().Length == 2));
            All<EventSystem_ActivityMissionItem>().Single(r => r.Data.sMissionID == "am2").ClickCollectRewardBtn();
            PiggyBankRouletteMono wheel = null;
            Assert.True(Wait(() => (wheel = Find<PiggyBankRouletteMono>()) != null && wheel.m_UIRoot.activeSelf));
            Assert.Equal(("249,500", "x10", "$4.99"), (wheel.m_BaseCoinLabel.text, wheel.m_MaxMultiplierLabel.text, wheel.m_PriceLabel.text));

            // The store answers unpaid: nothing is credited and the spin button comes back.
            double coin = Player.Coin;
            TestHost.Answered(server, "MAKE_ORDER", () => wheel.BuyRouletteSale());
            Assert.True(wheel.m_SpinBtn.isEnabled);
            Assert.Equal(coin, Player.Coin);

            // Paid: the lights stop on the server's hit, whose rate times the base coins is credited once.
            PlatformStore.SetNextPurchasePaidForTest();
            wheel.BuyRouletteSale();
            Assert.True(Wait(() => wheel.m_ResultMultiplierLabel.text != string.Empty));
            double rate = (Player.Coin - coin) / 249500;
            int lit = wheel.m_Wheel.m_TriangleList.FindIndex(t => t.m_LightObj.activeSelf);
            Assert.Equal(new[] { 1, 1.5, 2, 2.5, 3, 4, 5, 10 }[lit], rate);
            Assert.Equal(rate.ToString(), wheel.m_ResultMultiplierLabel.text);
            wheel.CollectCoin();
            GetProductMessage got = null;
            Assert.True(Wait(() => (got = Find<GetProductMessage>()) != null));
            Assert.Equal(((long)(rate * 249500)).ToString("N0"), got.m_ItemCoinLabel.text);
            got.OnGetClick();
            Assert.True(Wait(() => PurchaseManager.NowState == PurchaseManager.State.None && UserData.Instance.m_dCoinNum == Player.Coin));
            Assert.Equal(coin + rate * 249500, Player.Coin);
            Assert.Empty(PlatformStore.GetUnfinishedReceipts());
        }

        [Fact]
        public void BattlePassIsBoughtOnlyWhenPaidAndThenPaysItsTrack()
        {
            server = TestHost.Boot("lobby");
            Player.Spins = 5;
            var page = Page<EventSystem_BattlePassActivityMissionPage>("battle_pass");
            Func<EventSystem_BattlePassActivityMissionItem> first = () => All<EventSystem_BattlePassActivityMissionItem>().SingleOrDefault(r => r.Data?.sMissionID == "bp1");
            Assert.True(Wait(() => first() != null));

            // The store answers unpaid: the pass is not bought, and the first mission pays its free reward only.
            TestHost.Answered(server, "MAKE_ORDER", () => page.OnClickBattlePassPurchase());
            double coin = Player.Coin;
            TestHost.Answered(server, "COLLECT_ACTIVITY_MISSION_BATTLE_PASS_REWARD", () => first().ClickCollectRewardBtn());
            Assert.Equal(coin + 1000, Player.Coin);

            // Paid: the server's commit unlocks the pass, the page comes again with it, and the mission pays its pass reward.
            PlatformStore.SetNextPurchasePaidForTest();
            TestHost.Answered(server, "COMMIT_PURCHASE", () => page.OnClickBattlePassPurchase());
            Assert.True(Wait(() => first()?.Data.m_isBattlePassActive == true));
            TestHost.Answered(server, "COLLECT_ACTIVITY_MISSION_BATTLE_PASS_REWARD", () => first().ClickCollectRewardBtn());
            Assert.Equal(coin + 1000 + 5000, Player.Coin);
        }

        [Fact]
        public void EventStoreSellsForStoreCoinsWithinTheDaysLimit()
        {
            server = TestHost.Boot("lobby");
            Player.Spins = 15;
            Page<EventSystem_ActivityStoreWindow>("activity_store");
            Func<EventSystem_ActivityStoreProductItem> pack = () => All<EventSystem_ActivityStoreProductItem>().SingleOrDefault(p => p.GetData.sID == "coin_pack");
            Assert.True(Wait(() => pack() != null));

            // 150 store coins buy the coin pack (50) twice, its limit for the day; then its button is off.
            double coin = Player.Coin;
            for (int i = 1; i <= 2; i++)
            {
                TestHost.Answered(server, "BUY_ACTIVITY_STORE_PRODUCT", () => pack().OnClickBuyBtn());
                Assert.Equal(coin + 20000 * i, Player.Coin);
            }
            Assert.True(Wait(() => UserData.Instance.m_dCoinNum == Player.Coin));
            Assert.Equal("0/2", pack().GetComponentsInChildren<UILabel>().Single(l => l.name == "buyValue").text); // none left of the 2
            UILabel storeCoins = Find<EventSystem_ActivityStoreWindow>().GetComponentsInChildren<UILabel>().Single(l => l.transform.parent.name == "m_ActivityStoreCoin");
            Assert.True(Wait(() => storeCoins.text == "50"), storeCoins.text); // the page's store coins: 150 less 2 x 50
            pack().OnClickBuyBtn();
            EngineHost.RunFrames(120);
            Assert.Equal(coin + 40000, Player.Coin);
        }

        [Fact]
        public void CheerOnPackIsBoughtOnlyWhenPaidAndLengthensTheBuff()
        {
            var page = Page<GroupCompetition.EventSystem_GroupCompetitionMainPage>("group_competition");
            using var log = TestHost.CatchLog();
            TestHost.Answered(server, "GET_CHEER_ON_SALE", () => page.ClickCheerUp());
            Func<int, EventSystem_CheerOnUnitPack> pack = i => Find<EventSystem_CheerOnMessageWindow>().m_PackAry[i];
            Assert.Equal("Score x2", pack(0).GetComponentsInChildren<UILabel>().Single(l => l.name == "m_ScoreRateLabel").text); // the pack's rate

            // Unpaid: nothing credited (the window asks for its packs again, which opens them). Paid: the pack's coins and an
            // hour of buff.
            double coin = Player.Coin;
            TestHost.Answered(server, "GET_CHEER_ON_SALE", () => TestHost.Answered(server, "MAKE_ORDER", () => pack(0).ClickPurchase()));
            Assert.Equal(coin, Player.Coin);
            PlatformStore.SetNextPurchasePaidForTest();
            TestHost.Answered(server, "COMMIT_PURCHASE", () => pack(0).ClickPurchase());
            Assert.Equal(coin + 49500, Player.Coin);
            JSON rank = null;
            NetCnct.Instance.SendCmd(CMD.GET_CHEER_ON_SALE, new JSON(), (t, s, d, sn, w, e) => rank = d.ToJSON("data"));
            Assert.True(Wait(() => rank != null));
            Assert.InRange(rank.ToDouble("total_cheer_on_time"), 3590, 3600);
            // The bought-product window's get: the bought buff flies to the pack's timer (a copy of its particle along its curve),
            // whose hit plays; the copy is then destroyed. A second pack, paid once the packs are open again, flies the same way;
            // neither throws.
            void BuffFlies(EventSystem_CheerOnUnitPack bought)
            {
                GetProductMessage got = null;
                Assert.True(Wait(() => (got = Find<GetProductMessage>()) != null));
                got.OnGetClick();
                BezierCurve flight = null;
                Assert.True(Wait(() => (flight = bought.GetComponentsInChildren<BezierCurve>().FirstOrDefault(b => b.transform != TestHost.Field<Transform>(bought, "m_CollectParticleTempObject"))) != null), log.ToString());
                var timer = TestHost.Field<Animator>(bought, "m_TimerAnimator");
                Assert.True(Wait(() => timer.GetBool("hit")), log.ToString());
                Assert.True(flight.m_TweenTarget.position == timer.transform.position, flight.m_TweenTarget.position + " " + timer.transform.position); // the flight ended at the timer
                Assert.True(Wait(() => flight == null));
            }
            BuffFlies(pack(0));
            PlatformStore.SetNextPurchasePaidForTest();
            Assert.True(Wait(() => (TestHost.Field<UIButton>(pack(1), "m_PurchaseBtn")).isEnabled));
            TestHost.Answered(server, "COMMIT_PURCHASE", () => pack(1).ClickPurchase());
            BuffFlies(pack(1));
            Assert.DoesNotContain("Exception", log.ToString());
            // Closed, the window leaves no handler on the bought-product window's event (a later purchase's close called it).
            Find<EventSystem_CheerOnMessageWindow>().ClickXButton();
            Assert.True(Wait(() => Find<EventSystem_CheerOnMessageWindow>() == null));
            var finish = (Delegate)typeof(GetProductMessage).GetField("s_GetProductFinishCallback", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            Assert.DoesNotContain(finish?.GetInvocationList() ?? new Delegate[0], d => d.Target is EventSystem_CheerOnMessageWindow);
        }

        // The group competition page's read-more opens the race's rules in the web page window.
        [Fact]
        public void GroupCompetitionReadMoreOpensTheRulesPage()
        {
            Page<GroupCompetition.EventSystem_GroupCompetitionMainPage>("group_competition").ClickReadMore();
            Assert.NotNull(Find<NewsMessage>().GetComponentInChildren<NewsWeb>());
        }

        // The page's team contribution button opens its list: the player's team by contribution (a competition spin scored), with
        // the player's rank and score (GROUP_COMPETITION_GET_CONTRIBUTION_RANK); the page's accumulated reward counts up to it.
        [Fact]
        public void GroupCompetitionContributionListRanksThePlayersTeam()
        {
            var page = Page<GroupCompetition.EventSystem_GroupCompetitionMainPage>("group_competition");
            bool spun = false;
            NetCnct.Instance.SendCmd(CMD.GROUP_COMPETITION_FAKE_SPIN, new JSON(), (t, s, d, sn, w, e) => spun = true);
            Assert.True(Wait(() => spun));
            var list = page.GetComponentInChildren<GroupCompetition.EventSystem_GroupCompetitionRank>();
            list.OnClickTeamContributionButtun();
            Func<string, UILabel[]> labels = name => list.GetComponentsInChildren<UILabel>().Where(l => l.name == name).ToArray();
            Assert.True(Wait(() => labels("m_NameLabel").Any(l => l.text == Player.Nickname)));
            Assert.Equal(("# 1", "100"), (labels("m_PlayerRankLable")[0].text, labels("m_PlayerScoreLable")[0].text));
            Assert.True(Wait(() => page.m_TeamAcculatedRewardLabel.text == "100")); // the page's accumulated reward, counted up
        }

        [Fact]
        public void DragonBoatRaceSetsTheLeadingTeamsBoatAhead()
        {
            var page = Page<EventSystem_DragonBoatMainPage>("dragon_boat");
            // The player's team scores (a competition spin); the race window places the boats by the teams' scores and shows the teams' accumulated reward.
            bool spun = false;
            NetCnct.Instance.SendCmd(CMD.GROUP_COMPETITION_FAKE_SPIN, new JSON(), (t, s, d, sn, w, e) => spun = true);
            Assert.True(Wait(() => spun));
            // The race's replies carry no refresh gap: the page keeps its own, asking again only after it, not each frame.
            int asked = 0;
            var rank = server.CmdHandlers["GET_GROUP_COMPETITION_RANK"];
            server.CmdHandlers["GET_GROUP_COMPETITION_RANK"] = (p, d) => { asked++; return rank(p, d); };
            page.ClickViewTheRaceBtn();
            DragonBoatRacing.DragonBoat[] boats = null;
            Assert.True(Wait(() => (boats = All<DragonBoatRacing.DragonBoat>()).Length == 3 && boats.Any(b => b.CurrentScore > 0)));
            EngineHost.RunFrames(600);
            DragonBoatRacing.DragonBoat mine = boats.Single(b => b.CurrentScore > 0);
            Assert.All(boats.Where(b => b != mine), b => Assert.True(b.transform.localPosition.x < mine.transform.localPosition.x));
            Assert.Equal("100", Find<DragonBoatRacingWindow>().m_TeamAcculatedRewardLabel.text); // the teams' accumulated reward
            Assert.InRange(asked, 1, 3);
        }

        [Fact]
        public void MonopolyRollsMoveTheTokenAndPayTheSpaceUntilTheFragmentsRunOut()
        {
            var page = Page<Monopoly.EventSystem_MonopolyWindow>("monopoly");
            Monopoly.MainGame.Token token = page.m_MainGameCtrl.m_Token;
            Assert.True(Wait(() => token.currentIdx == 0 && All<Monopoly.MainGame.Space>().Length == 20));
            Func<string> rolls = () => page.GetComponentsInChildren<UILabel>().Single(l => l.name == "RollTimes").text;
            Assert.Equal("x3", rolls());

            // Three fragments, three rolls: each moves the token by the server's points and pays the space (coins: 1000 x its
            // index, every fifth 5 gems; passing the start 10000 more).
            for (int i = 0; i < 3; i++)
            {
                int from = token.currentIdx;
                double coin = Player.Coin, gem = Player.Gem;
                TestHost.Answered(server, "MONOPOLY_ROLL_DICE", () => page.NormalPressRollButton());
                Assert.True(Wait(() => token.currentIdx != from && UserData.Instance.m_dCoinNum == Player.Coin && UserData.Instance.m_dGemNum == Player.Gem)); // the award shown
                int to = token.currentIdx;
                Assert.Equal(to % 5 == 0 ? (0, 5.0) : (1000 * to + (to < from ? 10000 : 0), 0.0), (Player.Coin - coin, Player.Gem - gem));
                EngineHost.RunFrames(300);
            }

            // A fourth roll: no fragment left (none shown), refused; the token stays.
            Assert.Equal("x0", rolls());
            int at = token.currentIdx;
            double left = Player.Coin;
            TestHost.Answered(server, "MONOPOLY_ROLL_DICE", () => page.NormalPressRollButton());
            Assert.Equal((at, left), (token.currentIdx, Player.Coin));
        }

        // The mystery store's owned-items menu (no run opens it: the stand-in serves no mystery store), built as its page's part:
        // collect pressed on two cards before the first reply; each reply turns the card it names to collected.
        [Fact]
        public void MysteryStoreCollectRepliesTurnTheCardsTheyNameToCollected()
        {
            EngineHost.Reset();
            Resources.Load<GameObject>("MysteryStorePage").AddComponent<EventSystem_MysteryStoreMainPage>(); // the cards' page
            GameObject card = Resources.Load<GameObject>("MysteryInUsedItem");
            card.AddComponent<EventSystem_MysteryInUsedItem>();
            Resources.Load<GameObject>("MysteryInUsedMenu").AddComponent<EventSystem_MysteryInUsedItemMenu>();
            var menu = UObject.Instantiate(Resources.Load<GameObject>("MysteryInUsedMenu")).GetComponent<EventSystem_MysteryInUsedItemMenu>();
            TestHost.SetField(menu, "m_MysteryItemTemp", card);
            Func<string, string, MysteryItemInUsedData> item = (id, status) => new MysteryItemInUsedData(new JSON { ["flash_sale_id"] = id, ["status"] = status, ["expiration_time"] = 2e9, ["next_collect_time"] = 3600 });
            menu.CreateItemAry(new[] { item("a", "collect"), item("b", "collect") });
            Assert.True(Wait(() => All<EventSystem_MysteryInUsedItem>().Length == 2 && All<EventSystem_MysteryInUsedItem>().All(c => c.GetFlashSaleID != "")));
            menu.OnClickCollectBtn = d => { };
            Func<string, EventSystem_MysteryInUsedItem> cardOf = id => All<EventSystem_MysteryInUsedItem>().Single(c => c.GetFlashSaleID == id);
            cardOf("a").ClickCollectBtn();
            cardOf("b").ClickCollectBtn();
            foreach (string id in new[] { "a", "b" }) // the replies, as the collect's reply builds them
                menu.RefreshInUsedItem(new MysteryItemInUsedData { sFlashSaleId = id, sStatus = "collected", dNextCollectTime = 3600 });
            Assert.All(new[] { "a", "b" }, id => Assert.Equal((false, true), (TestHost.Field<UIButton>(cardOf(id), "m_CollectBtn").gameObject.activeSelf, TestHost.Field<Transform>(cardOf(id), "m_CollectedBtnTf").gameObject.activeSelf)));
        }

        [Fact]
        public void PiggyButtonInAMachineShowsTheBanksSavings()
        {
            server = TestHost.Boot("slot");
            // The run's spin saved a tenth of its bet; the piggy's page shows it against the level's cap.
            var piggy = Find<PiggyBankBtn>();
            Assert.NotNull(piggy);
            piggy.OnClick();
            Assert.True(Wait(() => Find<EventSystem_PiggyBankPage>() != null));
            EngineHost.RunFrames(30);
            var labels = Find<EventSystem_PiggyBankPage>().GetComponentsInChildren<UILabel>(true).ToDictionary(l => l.name, l => l.text);
            Assert.Equal((Player.Exp * 0.1).ToString("N0"), labels["m_BankMoneyLabel"]);
            Assert.Equal((100 * Player.Level).ToString("N0"), labels["m_MaxBankMoneyLabel"]);
            Assert.True(Find<EventSystem_PiggyBankPage>().GetComponentInChildren<UITexture>(true).mainTexture != null); // its picture, downloaded
        }
    }
}
