using System;
using System.Linq;
using Ark;
using Cachapon;
using GameServer;
using Items;
using ScratchLottory;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The mini games from the start's lobby: the special bonus and its board (DownBarManager's button), the treasure map (its
    // lobby button), the bag (the event window's bag button); from the fish lobby (the lobby's fish entrance): the gashapon,
    // the fishing boats, the layered gift's fortune wheel; the game centre (the lobby's gem centre button) and its scratch
    // cards (the centre's entrance, their lobby's tile, its card window).
    public class MiniGameTests : IDisposable
    {
        StandInServer server;

        public void Dispose()
        {
            EngineHost.Reset();
            server?.Dispose();
        }

        static bool Wait(Func<bool> done) => TestHost.Wait(done, 20000);
        static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
        StandInServer.Player Player => server.FindPlayer(NetCnct.Instance.ArkID);

        void Boot() { server = TestHost.BootToLobby(); }

        [Fact]
        public void SpecialBonusPaysFiveTurnsWhenItsButtonIsBackThenItsBoardDrawsASquareOnce()
        {
            Boot();
            server.SpecialBonusCooldown = 3;
            server.MarioCooldown = 10;
            server.Clock = () => Time.time; // the server waits on the game's clock (the test's frames run ahead of real time)
            UIButton button = Find<DownBarManager>().m_SpecialBonusButton; // the down bar's own, on when the bonus is ready
            double coin = Player.Coin;
            // Each tap once the button is back is taken (the server's wait is the countdown it sent); off during the countdown.
            for (int turn = 1; turn <= 4; turn++)
            {
                Assert.True(Wait(() => button.isEnabled));
                TestHost.Answered(server, "GET_SPECIAL_BONUS", () => Find<DownBarManager>().ClickSpecialBonusBtn());
                Assert.Equal(turn, SpecialBonusCtrl.Instance.m_iSpecialBonusTime);
                Assert.False(button.isEnabled);
            }
            // The fifth the window takes itself once its countdown runs out.
            Assert.True(Wait(() => SpecialBonusCtrl.Instance.m_iSpecialBonusTime == 5));
            Assert.Equal(coin + 5 * 2000, Player.Coin);
            Assert.True(Wait(() => UserData.Instance.m_dCoinNum == Player.Coin));

            // The sixth tap opens the board: the server's squares (the jackpot square 100000 x level 1).
            LittleMarioGameCtrlV2.InitData board = null;
            Assert.True(Wait(() => button.isEnabled));
            Find<DownBarManager>().ClickSpecialBonusBtn();
            Assert.True(Wait(() => (board = LittleMarioGameCtrlV2.Instance.NormalMarioInitData) != null && Find<LittleMarioGameWindowV2>() != null));
            Assert.Equal(100000, board.dJackpotValue);

            // A draw pays the drawn square and starts the bonus over; a second draw is refused.
            coin = Player.Coin;
            TestHost.Answered(server, "START_MARIO_GAME_V2", () => Find<LittleMarioGameWindowV2>().ClickNormalMarioPlay());
            LittleMarioGameCtrlV2.ResultData result = LittleMarioGameCtrlV2.Instance.NormalMarioResultData;
            Assert.Equal(board.InitTablePrizeDataAry[result.iWinSymbolIndexAry[0]].dValue, result.dWinCoin);
            Assert.Equal(coin + result.dWinCoin, Player.Coin);
            TestHost.Answered(server, "START_MARIO_GAME_V2", () => Find<LittleMarioGameWindowV2>().ClickNormalMarioPlay());
            Assert.Equal(coin + result.dWinCoin, Player.Coin);
            // The board's countdown over, the button's tap is a first turn again.
            Assert.True(Wait(() => SpecialBonusCtrl.Instance.m_iSpecialBonusTime == 0 && button.isEnabled));
            TestHost.Answered(server, "GET_SPECIAL_BONUS", () => Find<DownBarManager>().ClickSpecialBonusBtn());
            Assert.Equal(1, SpecialBonusCtrl.Instance.m_iSpecialBonusTime);

            // Its countdown disables its own button only: the down bar's others stay on, and the friends button (tapped) opens its window.
            DownBarManager bar = Find<DownBarManager>();
            Assert.False(button.isEnabled);
            Assert.All(new[] { bar.m_VIPButton, bar.m_FriendButton, bar.m_LeaderBoardsButton, bar.m_CouponCollectButton }, b => Assert.True(b.isEnabled));
            bar.ClickFriendButton();
            Assert.True(Wait(() => Find<FriendMessageWindow>() != null));
        }

        [Fact]
        public void TreasureMapGivesItsFreeStageOnceAndSellsTheNextOnlyWhenPaid()
        {
            Boot();
            TreatureMapCtrl map = Find<TreatureMapCtrl>();
            Assert.True(Wait(() => map.m_TreatureBtn != null && map.m_TreatureBtn.gameObject.activeSelf)); // a sale is on
            map.m_TreatureBtn.SendMessage("OnClick");
            // A stage of the map the ctrl shows last (a map shown again opens over the last one), once given its data.
            Func<int, TreatureNode> stage = i =>
            {
                var window = TestHost.Field<TreatureMapWindow>(map, "m_TreatureWindow");
                return window == null ? null : window.GetComponentsInChildren<TreatureNode>().FirstOrDefault(n => n.name == "m_Nodes" + i && !string.IsNullOrEmpty(n.campaign_id));
            };
            Assert.True(Wait(() => stage(0)?.Free == true && stage(0).Collider.enabled && stage(1)?.Collider.enabled == false)); // only the current stage
            Assert.False(stage(1).FreeTag.activeSelf); // the bought stage after it shows no free tag

            // The free stage pays its coins (the reward window shows them); collected, the map is shown again with it done and
            // shut, the bought stage next. That one unpaid: nothing, and its map closes.
            double coin = Player.Coin, free = stage(0).coin, bought = stage(1).coin;
            TestHost.Answered(server, "TAKE_TREASURE_MAP_REWARD", () => stage(0).SendMessage("OnClick"));
            Assert.Equal(coin + free, Player.Coin);
            Find<RewardMessageWindow>().ClickCollectBtn();
            Assert.True(Wait(() => stage(0)?.OK.activeSelf == true && !stage(0).Collider.enabled && stage(1).Collider.enabled));
            Func<int> maps = () => UnityEngine.Object.FindObjectsOfType<TreatureMapWindow>().Length;
            int shown = maps();
            TestHost.Answered(server, "MAKE_ORDER", () => stage(1).SendMessage("OnClick"));
            Assert.Equal(coin + free, Player.Coin);
            Assert.True(Wait(() => maps() == shown - 1));

            // Still on sale (the lobby button); paid, its coins are credited and, the bought window collected, the map moves on.
            map.m_TreatureBtn.SendMessage("OnClick");
            Assert.True(Wait(() => maps() == shown && stage(1)?.Collider.enabled == true));
            PlatformStore.SetNextPurchasePaidForTest();
            TestHost.Answered(server, "COMMIT_PURCHASE", () => stage(1).SendMessage("OnClick"));
            Assert.Equal(coin + free + bought, Player.Coin);
            Find<GetProductMessage>().OnGetClick();
            Assert.True(Wait(() => stage(1)?.OK.activeSelf == true && !stage(1).Collider.enabled && stage(2).Free && stage(2).Collider.enabled));
        }

        [Fact]
        public void ScratchCardsFromTheGameCentreAreChargedAsSoldScratchedAndTheirPrizesCreditedOnce()
        {
            // The lobby's gem centre button, the centre's scratch card entrance, the cards' lobby: a tile for each card, its
            // ticker telling of the card's latest wins (another player's, bought before).
            Boot();
            server.SLHitRate = 100; // every card wins
            var other = server.AddPlayer("scratch-other");
            other.Gem = 10;
            var otherBuy = server.CmdHandlers["BUY_SL_CARD"](other, new System.Text.Json.Nodes.JsonObject { ["card_id"] = "card_gem01", ["cost_type"] = "gem", ["amount"] = 1 });
            Find<LobbyHost>().m_LobbyLeftPinWindow.ClickGemCenterBtn();
            Assert.True(Wait(() => Find<GameCenter.SLCardEntrance>() != null && Find<GameCenter.SLCardEntrance>().GetComponentInChildren<UIButton>(true)?.enabled == true));
            Find<GameCenter.SLCardEntrance>().Click();
            SLCardIcon card = null;
            Func<SLCardIcon> Card = () => UnityEngine.Object.FindObjectsOfType<SLCardIcon>().FirstOrDefault(c => c.Data?.sID == "card_stand01");
            Assert.True(Wait(() => (card = Card()) != null && card.IsTextureReady));
            SLCardIcon gemCard = UnityEngine.Object.FindObjectsOfType<SLCardIcon>().First(c => c.Data?.sID == "card_gem01");
            Assert.True(Wait(() => gemCard.GetComponentInChildren<NewsTicker>(true)?.GetComponentInChildren<UILabel>(true)?.text
                == other.Nickname + " won " + ((double)otherBuy["total_prize"]).ToString("N0")));

            // Its window (the card's hit rate): one card (1000); built, its draw button scratches it, and its prize (the server's, shown on its collect
            // panel; a big win's window closed) collected closes the window, credited once.
            double coins = UserData.Instance.m_dCoinNum;
            Assert.Equal(Player.Coin, coins);
            JSON bought = null;
            CardInfoWindow window = null;
            Func<CardInfoWindow> Window = () =>
            {
                Card().ClickCheckInfoBtn();
                return TestHost.Wait(() => (window = Find<CardInfoWindow>()) != null && window.m_CardIDLabel.text == "card_stand01", 600) ? window : null;
            };
            Assert.NotNull(Window());
            Assert.Equal("100%", window.m_RightDownLabelFormat.FindLabel("hit_rate").text); // the card's hit rate
            SLCtrl.Instance.m_BuySLCallback += d => bought = d;
            window.BuyCard();
            Assert.True(Wait(() => Find<CardOtherSingleRedeem>() != null));
            Assert.Equal(coins - 1000, UserData.Instance.m_dCoinNum);
            Find<CardOtherSingleRedeem>().ClickSingleRedeemBtn();
            CardOtherFinish collect = null;
            Assert.True(Wait(() => { Find<ScratchCardGetPrize>()?.ClickXButton(); return (collect = Find<CardOtherFinish>()) != null; }));
            double prize = bought.ToDouble("total_prize");
            Assert.Equal(prize.ToString("N0"), collect.m_FinishTotalPrizeLabel.text);
            collect.ClickCollectBtn();
            Assert.True(Wait(() => SLCardGameCtrl.MonoRef == null));
            Assert.Equal(coins - 1000 + prize, UserData.Instance.m_dCoinNum);
            Assert.Equal(Player.Coin, UserData.Instance.m_dCoinNum);

            // None winning: 5 asked, 2 left in stock: 2 are sold and charged (the card after the big prize's has its own six spots),
            // the sold-out message shows; closed, both are scratched, and the none-won panel's button closes the window, nothing credited.
            server.SLHitRate = 0;
            bought = null;
            Assert.NotNull(Window());
            for (int i = 0; i < 4; i++) { window.IncreaseCard(); window.AddCardBtnRelease(); }
            window.BuyCard();
            Assert.True(Wait(() => bought != null));
            Assert.Equal(2, bought.ToInt("actually_buy_num"));
            Assert.True(Wait(() => SLCardGameCtrl.MonoRef.GetComponentInChildren<ScratchCardCtrl>()?.GetComponentInChildren<ScratchCardTypeBase>() != null));
            Assert.Equal(6, SLCardGameCtrl.MonoRef.GetComponentInChildren<ScratchCardCtrl>().GetComponentsInChildren<ScratchCardNumberGroup>(true).Length); // its own six spots
            Assert.Equal(coins - 3000 + prize, UserData.Instance.m_dCoinNum);
            Find<SoldOutPopMsg>().ClickXButton();
            CardOtherNoGain none = null;
            Assert.True(Wait(() => (none = Find<CardOtherNoGain>()) != null));
            none.ClickNoGainBtn();
            Assert.True(Wait(() => SLCardGameCtrl.MonoRef == null));
            Assert.Equal(coins - 3000 + prize, UserData.Instance.m_dCoinNum);
            Assert.Equal(Player.Coin, UserData.Instance.m_dCoinNum);

            // None left: the tile is sold out and takes no tap.
            Assert.True(Wait(() => (card = Card())?.Data.isSoldOut == true));
            Assert.Null(Window());

            // The lobby's lucky winners: a panel per card, the first (this card) opened on its winners, the player among them.
            Find<SLLobbyHost>().ClickLuckyWinnersBtn();
            Assert.True(Wait(() => UnityEngine.Object.FindObjectsOfType<HonorWindowItem>().Any(h => h.m_NameLabel.text == Player.Nickname)));
        }

        [Fact]
        public void GameCentreShowsTheServersGamesAndEachTileEntersItsGame()
        {
            // The lobby's gem centre button: through the Loading scene (the centre's bundle) to the centre, a tile for each game the
            // server lists; a tile's tap enters its game (its bundle, its scene), whose top bar's back returns to the centre.
            Boot();
            Find<LobbyHost>().m_LobbyLeftPinWindow.ClickGemCenterBtn();
            GameCenter.EntranceItem[] tiles = null;
            Assert.True(Wait(() => (tiles = UnityEngine.Object.FindObjectsOfType<GameCenter.EntranceItem>()).Length == 3));
            Assert.Equal(StandInServer.CentreGames.Select(g => g + "(Clone)").OrderBy(n => n), tiles.Select(t => t.name).OrderBy(n => n));
            string game = StandInServer.CentreGames[0];
            tiles.Single(t => t.name == game + "(Clone)").OnClickAndEnterGame();
            Assert.True(Wait(() => LoadSceneManager.Instance.NowState == SceneState.GemGameMachine && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == game));
            Assert.True(Wait(() => Find<TopBarManager>() != null));
            Find<TopBarMainRoot>().ClickBackButton();
            Assert.True(Wait(() => LoadSceneManager.Instance.NowState == SceneState.GameCenterLobby));
        }

        /// <summary>From the lobby, its fish entrance (the left pin window's deep sea button) to the fish lobby's start-up.</summary>
        void FishLobby()
        {
            Boot();
            Find<LobbyHost>().m_LobbyLeftPinWindow.ClickTreasureOfDeepSeaBtn();
            Assert.True(Wait(() => UnityEngine.Object.FindObjectsOfType<FishHunterRoomMenuItem>().Length > 0));
        }

        [Fact]
        public void GashaponDrawSpendsTheMachinesGemsAndItsPrizeWindowCreditsThePrizes()
        {
            FishLobby();
            Player.Gem = 185;
            FH_LobbyRightRoot.Instance.OnClickCachaponBtn();

            // The server's machine: a 10-draw for 90 gems of the player's 185 is affordable (white).
            FH_CachaponBtnCtrl[] buttons = null;
            Assert.True(Wait(() => (buttons = UnityEngine.Object.FindObjectsOfType<FH_CachaponBtnCtrl>()).Length == 2 && buttons[0].m_CurrencyLabel.text != string.Empty));
            Array.Sort(buttons, (a, b) => a.m_iBtnIndex - b.m_iBtnIndex);
            Assert.Equal("90", buttons[1].m_CurrencyLabel.text);
            Assert.Equal(Color.white, buttons[1].m_CurrencyLabel.color);
            // Its info button: how to play and the machine's prizes, each with its chance (GET_GASHAPON_INFO).
            Find<FH_CachaponWindow>().ClickInfoBtn();
            FH_CachaponInfoRewardItem[] rows = null;
            Assert.True(Wait(() => (rows = Find<FH_CachaponInfoWindow>()?.GetComponentsInChildren<FH_CachaponInfoRewardItem>(true).Where(r => r.gameObject.activeSelf).ToArray())?.Length == 5));
            Assert.Equal(new[] { "1,000 Coins", "2,000 Coins", "5,000 Coins", "10,000 Coins", "100,000 Coins" }.Select(t => (t, "20%")),
                rows.Select(r => (TestHost.Field<UILabel>(r, "m_RewardContentLabel").text, TestHost.Field<UILabel>(r, "m_ProbabilityLabel").text)).OrderBy(x => x.Item1.Length).ThenBy(x => x.Item1));
            Assert.NotEmpty(TestHost.Field<UILabel>(Find<FH_CachaponInfoWindow>(), "m_HowToPlayLabel").text);
            Find<FH_CachaponInfoWindow>().CloseInfoMessage();
            Assert.True(Wait(() => Find<FH_CachaponInfoWindow>() == null));

            // Draw it and confirm: the server charges 90 gems and pays ten prizes (coins). The confirm panel, once up, is put away
            // by its OK. The draw's clip opens the prize window with its ten cards; they move to their places, two lines of five
            // cells of its grid about its middle, and open one by one (their clips' events), then collected, the game's coins are
            // the server's, and the gashapon takes draws again (its close button back).
            var confirm = TestHost.Field<TweenScale>(Find<FH_CachaponWindow>(), "m_ConfirmTweenScale");
            var close = TestHost.Field<BoxCollider>(Find<FH_CachaponWindow>(), "m_CloseBtnCollider");
            FH_CachaponRewardWindow DrawTen()
            {
                double coin = Player.Coin, gem = Player.Gem;
                buttons[1].OnClickPriceBtn();
                Assert.True(Wait(() => !confirm.enabled));
                TestHost.Answered(server, "BUY_GASHAPON", () => Find<FH_CachaponWindow>().ClickConfirmOK());
                Assert.Equal(Vector3.zero, confirm.transform.localScale);
                Assert.Equal(gem - 90, Player.Gem);
                Assert.True(Player.Coin >= coin + 10 * 1000);
                FH_CachaponRewardWindow window = null;
                Assert.True(Wait(() => (window = Find<FH_CachaponRewardWindow>())?.GetComponentsInChildren<FH_CachaponRewardItemCtrl>().Length == 10));
                var collect = TestHost.Field<UIButton>(window, "m_CollectBtn");
                Assert.True(Wait(() => collect.isEnabled));
                Assert.All(window.GetComponentsInChildren<FH_CachaponRewardItemCtrl>(), c => Assert.True(c.m_bOpenFinished));
                return window;
            }
            FH_CachaponRewardWindow prize = DrawTen();
            var grid = TestHost.Field<UIGrid>(prize, "m_RewardRootGrid");
            Assert.Equal(Enumerable.Range(0, 10).Select(i => ((i % 5 - 2) * grid.cellWidth, (i < 5 ? 0.5f : -0.5f) * grid.cellHeight)),
                prize.GetComponentsInChildren<FH_CachaponRewardItemCtrl>().Select(c => (Mathf.Round(c.transform.localPosition.x), Mathf.Round(c.transform.localPosition.y))));
            prize.ClickCollectBtn();
            Assert.True(Wait(() => Find<FH_CachaponRewardWindow>() == null));
            Assert.Equal(Player.Coin, UserData.Instance.m_dCoinNum);
            Assert.Equal(Vector3.one, close.transform.localScale);

            // A second draw in the same window: its prizes show too and, collected, reach the top bar's coins; the machine shows the
            // 5 gems left and both prices (10, 90) are now out of reach; the window's close button closes it.
            DrawTen().ClickCollectBtn();
            Assert.True(Wait(() => Find<FH_CachaponRewardWindow>() == null));
            Assert.True(Wait(() => TopBarManager.MonoRef.m_CoinBank.m_CoinNumber.dTargetNumber == Player.Coin));
            Assert.All(buttons, b => Assert.Equal(Color.red, b.m_CurrencyLabel.color));
            Assert.True(close.enabled && close.transform.localScale == Vector3.one);
            Find<FH_CachaponWindow>().ClickXBtn();
            Assert.True(Wait(() => Find<FH_CachaponWindow>() == null));
        }

        [Fact]
        public void FishingBoatPaysAnArrivedBoatOnceAndNotOneStillSailing()
        {
            FishLobby();
            // The item page opened and closed first (it loads the "Item" tile prefab).
            TestHost.Answered(server, "GET_FISH_HUNTER_PACKAGE_SALE", () => Find<FishHunterLobbyMain>().m_LeftRoot.OnClickItemPageBtn());
            Find<FH_ItemPage.FH_ItemPageMessage>().ClickXButton();
            Assert.True(Wait(() => Find<FH_ItemPage.FH_ItemPageMessage>() == null));
            server.FishBoatSailSeconds = 0; // Nemo is in; Taco sails an hour more
            Find<FishHunterLobbyMain>().m_LeftRoot.OnClickFishBoatBtn();
            FH_FishBoat.FH_FishBoatMissionBoard[] boats = null;
            Assert.True(Wait(() => (boats = UnityEngine.Object.FindObjectsOfType<FH_FishBoat.FH_FishBoatMissionBoard>()).Length == 2));
            EngineHost.RunFrames(60);
            // Once its door's clip is over, Taco's board counts down its hour at sea.
            CountDownTimer timer = null;
            Assert.True(Wait(() => (timer = boats[1].GetComponentInChildren<CountDownTimer>()) != null && timer.getCountDownTime() is > 3500 and < 3600 && timer.m_TimerLabel.text != string.Empty));

            // Taco's reward tapped while it sails: refused. Nemo's: its 20000 coins, once (it sails again).
            double coin = Player.Coin;
            TestHost.Answered(server, "GET_FISH_REWARD", () => boats[1].OnClickRewardBtn());
            Assert.Equal(coin, Player.Coin);
            Assert.True(Wait(() => Find<FH_FishBoat.FH_FishBoatWindow>() == null)); // the window reports the refusal and closes
            Find<FishHunterLobbyMain>().m_LeftRoot.OnClickFishBoatBtn();
            Assert.True(Wait(() => (boats = UnityEngine.Object.FindObjectsOfType<FH_FishBoat.FH_FishBoatMissionBoard>()).Length == 2));
            EngineHost.RunFrames(60);
            TestHost.Answered(server, "GET_FISH_REWARD", () => boats[0].OnClickRewardBtn());
            Assert.Equal(coin + 20000, Player.Coin);
            // Its prize window shows the coins; skipped and collected, the game's coins are the server's.
            FH_CachaponRewardWindow prize = null;
            Assert.True(Wait(() => (prize = Find<FH_CachaponRewardWindow>())?.GetComponentsInChildren<FH_CachaponRewardItemCtrl>().Length == 1));
            ItemObjCtrl card = prize.GetComponentInChildren<ItemObjCtrl>();
            Assert.True(card.m_AllObject.activeSelf && card.m_SpAmountLabel.text == "20,000"); // its card shows the amount
            prize.ClickSkipAll();
            prize.ClickCollectBtn();
            Assert.True(Wait(() => Find<FH_CachaponRewardWindow>() == null));
            EngineHost.RunFrames(60);
            Assert.Equal(Player.Coin, UserData.Instance.m_dCoinNum);
            // A board's info button: the boat's info window lists its prize (the coins).
            boats[1].OnClickInfoBtn();
            Assert.True(Wait(() => UnityEngine.Object.FindObjectsOfType<FH_FishBoat.FH_FishBoatInfoItem>().SelectMany(r => r.GetComponentsInChildren<UILabel>()).Any(l => l.text == "20000")));
        }

        // The paid boat's board (the server's paid_boat_list): its buy button's order is refused unpaid; paid, once, the boat sails
        // (its board shows its time at sea) and the game's VIP points are the server's.
        [Fact]
        public void PaidBoatIsRefusedUnpaidAndPaidOnceSails()
        {
            FishLobby();
            Find<FishHunterLobbyMain>().m_LeftRoot.OnClickFishBoatBtn();
            FH_FishBoat.FH_FishBoatMissionBoard vip = null;
            Assert.True(Wait(() => (vip = UnityEngine.Object.FindObjectsOfType<FH_FishBoat.FH_FishBoatMissionBoard>().FirstOrDefault(b => b.name == "VipBoat")) != null));
            Func<int> status = () => TestHost.Field<int>(vip, "m_iStatus");
            Assert.True(Wait(() => status() == 0)); // on sale
            EngineHost.RunFrames(60);
            int points = Player.VipPoint;
            vip.OnClickBuyBtn();
            Assert.True(Wait(() => !BuyCtrl.Instance.IsBuying));
            EngineHost.RunFrames(120);
            Assert.Equal(0, status());
            Assert.Equal(points, Player.VipPoint);
            PlatformStore.SetNextPurchasePaidForTest();
            vip.OnClickBuyBtn();
            Assert.True(Wait(() => status() == 2)); // sailing
            Assert.Equal(points + 20, Player.VipPoint); // the 4.99 product's points, once
            // Its board counts down its time at sea; the game's VIP points are the server's.
            UILabel label = TestHost.Field<UILabel>(vip, "m_TimerLabel");
            Assert.True(Wait(() => label.text == "180:00"), "the sailing time: " + label.text); // three hours (the paid boat's)
            Assert.Equal(Player.VipPoint, UserData.Instance.m_VIPInfo.m_iVIPPoint);
        }

        [Fact]
        public void GiftWheelSpinsOnlyWhenPaidAndLandsOnThePrizeItCredits()
        {
            FishLobby();
            TestHost.Answered(server, "GET_FISH_HUNTER_LAYERED_SALE", () => Find<FishHunterLobbyMain>().m_LeftRoot.OnClickMultGiftBtn());

            // Unpaid: nothing credited, the window closes.
            double coin = Player.Coin;
            TestHost.Answered(server, "MAKE_ORDER", () => Find<FHMultLayerGift.FHMultLayerGiftWindow>().OnClickSpinWheel());
            Assert.True(Wait(() => Find<FHMultLayerGift.FHMultLayerGiftWindow>() == null));
            Assert.Equal(coin, Player.Coin);

            // Paid: the server's prize is credited and the wheel stops on its segment (eight of 45 degrees).
            TestHost.Answered(server, "GET_FISH_HUNTER_LAYERED_SALE", () => Find<FishHunterLobbyMain>().m_LeftRoot.OnClickMultGiftBtn());
            PlatformStore.SetNextPurchasePaidForTest();
            TestHost.Answered(server, "COMMIT_PURCHASE", () => Find<FHMultLayerGift.FHMultLayerGiftWindow>().OnClickSpinWheel());
            long[] prizes = { 50000, 80000, 100000, 150000, 200000, 300000, 500000, 1000000 };
            int hit = Array.IndexOf(prizes, (long)(Player.Coin - coin));
            Assert.True(hit >= 0);
            var wheel = Find<FortuneWheel.Wheel>();
            Assert.True(Wait(() => wheel.CurrentVelocity > 0));
            Assert.True(Wait(() => wheel.CurrentVelocity == 0 && Mathf.Abs(Mathf.DeltaAngle(wheel.transform.localEulerAngles.z, hit * 45f)) < 0.1f));
            // Its collect: the bought-product window shows the prize, whose get counts it into the top bar's coins.
            Find<FHMultLayerGift.FHMultLayerGiftWindow>().OnClickCollectBtn();
            GetProductMessage got = null;
            Assert.True(Wait(() => (got = Find<GetProductMessage>()) != null));
            Assert.Equal(prizes[hit].ToString("N0"), got.m_ItemCoinLabel.text);
            got.OnGetClick();
            Assert.True(Wait(() => TopBarManager.MonoRef.m_CoinBank.m_CoinNumber.dTargetNumber == Player.Coin));
        }

        [Fact]
        public void BagItemUseSpendsTheHeldCountUpToWhatIsOwnedAndTheBagReloadsAndASkinsUseEquipsItsGun()
        {
            Boot();
            Player.Level = 2;
            // The lobby's event window on its monopoly page (its board's spaces show the item prefab), its bag button: the
            // server's first item (5 coin boxes of 1000 x level 1) is selected, and the grid's rows list both items.
            Find<TopBarManager>().PopupEventWindow();
            Assert.True(Wait(() => Find<SolleZa.EventSystemPageBase>() != null));
            UnityEngine.Object.FindObjectsOfType<SolleZa.EventSystemEventMenuItem>().Single(m => m.GetData.sCmd == "monopoly").ClickMenuItem();
            Assert.True(Wait(() => Find<SolleZa.EventSystemPageBase>()?.GetType().Name == "EventSystem_MonopolyWindow" && Find<ItemObjCtrl>() != null));
            Find<SolleZa.EventSystemMessageWindow>().ClickBagBtn();
            BagItemInfo info = null;
            Assert.True(Wait(() => (info = Find<BagWindowCtrl>()?.m_BagItemInfo)?.m_ItemIcon.m_ItemInfoDynamic?.ID == "coin_box"));
            Assert.Equal(new[] { "coin_box", "coin_bag" }, Find<BagWindowCtrl>().GetComponentsInChildren<ItemRow>()
                .SelectMany(r => r.GetComponentsInChildren<ItemObjCtrl>()).Select(i => i.m_ItemInfoDynamic?.ID).Where(id => id != null));

            // Holding + steps the count up to the 5 owned, no further.
            Assert.True(info.m_CostButton.isEnabled);
            info.IncreaseCard();
            EngineHost.RunFrames(180);
            info.CardCalculateBtnRelease();
            Assert.Equal("5", info.m_ItemUseNumLabel.text);

            // Using them spends all 5 and pays 5 x 2000, to the game's coins too; the bag reloads without them, on the next item.
            double before = Player.Coin;
            info.ClickCostBtn();
            Assert.True(Wait(() => info.m_ItemIcon.m_ItemInfoDynamic?.ID == "coin_bag"));
            Assert.Equal(before + 10000, Player.Coin);
            Assert.Equal(Player.Coin, UserData.Instance.m_dCoinNum);
            Assert.True(info.m_CostButton.isEnabled);
            Assert.Equal("1", info.m_ItemUseNumLabel.text);

            // The skin tab lists the owned gun skins (the default one equipped, the second gun); a tile's tap shows its name, and
            // its use equips it, in the bag and for the fish table's gun.
            BagWindowCtrl bag = Find<BagWindowCtrl>();
            (TestHost.Field<TabButtonManager>(bag, "m_TopTabManager")).m_TabButtonList[(int)BagWindowCtrl.TagTpye.SKIN].SendMessage("OnClick"); // its tab
            SkinItemObjCtrl[] tiles = null;
            Assert.True(Wait(() => (tiles = bag.GetComponentsInChildren<SkinItemObjCtrl>().Where(t => t.m_SkinItemInfoDynamic != null).ToArray()).Length == 2));
            Assert.Equal(new[] { "Classic Cannon", "Twin Cannon" }, tiles.Select(t => t.m_SkinItemInfoStatic.Title));
            Assert.True(tiles[0].m_SkinItemInfoDynamic.Equip);
            tiles[1].OnClick();
            BagSkinItemInfo skin = TestHost.Field<BagSkinItemInfo>(bag, "m_BagSkinItemInfo");
            Assert.Equal("Twin Cannon", TestHost.Field<MultLangBehaviour>(skin, "m_Title").FindLabel("Title").text);
            skin.ClickEquipBtn();
            Assert.True(Wait(() => tiles[1].m_SkinItemInfoDynamic.Equip && !tiles[0].m_SkinItemInfoDynamic.Equip));
            Assert.Equal(50002, server.FishWeapon(Player));
        }
    }
}
