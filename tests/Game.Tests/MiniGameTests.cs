using System;
using System.IO;
using Ark;
using Cachapon;
using GameServer;
using Items;
using ScratchLottory;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Job: the special bonus board (LittleMarioGameCtrlV2), from the server's board and draw to the prize;
    // scratch cards (SLCardGameCtrl through SLCtrl), from the purchase to the prize; the gashapon window's draw;
    // the bag (BagWindowCtrl, BagItemInfo), from the server's items to using one.
    public class MiniGameTests : IDisposable
    {
        readonly StandInServer server = TestHost.StartServer();

        public void Dispose()
        {
            EngineHost.Reset();
            server.Dispose();
        }

        static bool Wait(Func<bool> done) => TestHost.Wait(done, 20000);

        StandInServer.Player LogIn(string device)
        {
            return TestHost.LogIn(server, device);
        }

        [Fact]
        public void BonusBoardDrawCreditsTheDrawnCellOncePerCooldown()
        {
            StandInServer.Player player = LogIn("minigame-device");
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

        [Fact]
        public void ScratchCardsAreChargedAsSoldAndTheirPrizesCreditedOnLeaving()
        {
            StandInServer.Player player = LogIn("scratch-device");
            SLCtrl.Instance.Clean();
            new GameObject("TopBarMainRoot").AddComponent<TopBarMainRoot>();
            Resources.Load<GameObject>("TopBar").AddComponent<TopBarManager>();
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("TopBar"));
            Resources.Load<GameObject>("SLCardGame").AddComponent<SLCardGameCtrl>();
            GameObject scene = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("SLCardGame"));
            EngineHost.RunFrame();
            UserData.Instance.m_dCoinNum = player.Coin;
            double coins = player.Coin;

            // 5 asked, 3 left in stock: 3 are sold and charged (1000 each), and the sold-out message shows.
            JSON bought = null;
            SLCtrl.Instance.m_BuySLCallback += d => bought = d;
            SLCardGameCtrl.MonoRef.BuyCard(5, "card_stand01", 5000, COST_TYPE.COIN);
            Assert.True(Wait(() => bought != null));
            Assert.Equal(3, bought.ToInt("actually_buy_num"));
            Assert.Equal(coins - 3000, UserData.Instance.m_dCoinNum);
            Assert.NotNull(GameObject.Find("SL_SOLDOUT_MSG"));

            // Leaving the cards credits their prizes (the server's total) once: the balance is the server's.
            Assert.NotNull(TopBarManager.MonoRef);
            UnityEngine.Object.Destroy(scene);
            EngineHost.RunFrame();
            Assert.Equal(coins - 3000 + bought.ToDouble("total_prize"), UserData.Instance.m_dCoinNum);
            Assert.Equal(player.Coin, UserData.Instance.m_dCoinNum);

            // None left: nothing is charged and the card window closes.
            scene = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("SLCardGame"));
            EngineHost.RunFrame();
            GameObject window = SLCardGameCtrl.MonoRef.m_CardInfoCtrl.gameObject;
            coins = UserData.Instance.m_dCoinNum;
            bought = null;
            SLCardGameCtrl.MonoRef.BuyCard(1, "card_stand01", 1000, COST_TYPE.COIN);
            Assert.True(Wait(() => bought != null && window == null));
            Assert.Equal(0, bought.ToInt("actually_buy_num"));
            Assert.Equal(coins, UserData.Instance.m_dCoinNum);
            Assert.Equal(coins, player.Coin);
        }

        [Fact]
        public void GashaponDrawSpendsTheMachinesGemsAndPricesOutOfReachTurnRed()
        {
            StandInServer.Player player = LogIn("gashapon-device");
            player.Gem = 95;
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            GameObject prefab = Resources.Load<GameObject>("FH_CachaponWindow");
            FH_CachaponWindow window = prefab.AddComponent<FH_CachaponWindow>();
            Resources.Load<GameObject>("FH_CachaponMachine").AddComponent<FH_CachaponMachineCtrl>();
            Resources.Load<GameObject>("FH_CachaponBtn").AddComponent<FH_CachaponBtnCtrl>();
            typeof(FH_CachaponWindow).GetField("m_FHMachinePrefab", flags).SetValue(window, Resources.Load<GameObject>("FH_CachaponMachine"));
            typeof(FH_CachaponWindow).GetField("m_BtnPrefab", flags).SetValue(window, Resources.Load<GameObject>("FH_CachaponBtn"));
            typeof(FH_CachaponWindow).GetField("m_BgParticleMaterial", flags).SetValue(window, new Material[1]);
            // What the prefabs hold that the code takes: the texts.
            MultLang.SetTextData(MultLangSet.Comm, new TextAsset("{\"" + (int)Txt.CACHAPON_DRAW_LABEL + "\":{\"Text\":\"x{0}\"},\""
                + (int)Txt.CACHAPON_CONFIRM + "\":{\"Text\":\"Draw {0}?\"}}"), MultLang.WidgetType.Label);
            window = UnityEngine.Object.Instantiate(prefab).GetComponent<FH_CachaponWindow>();

            // The server's machine: a 10-draw for 90 gems of the player's 95 is affordable (white).
            FH_CachaponBtnCtrl[] buttons = null;
            Assert.True(Wait(() => (buttons = UnityEngine.Object.FindObjectsOfType<FH_CachaponBtnCtrl>()).Length == 2 && buttons[0].m_CurrencyLabel.text != string.Empty));
            Array.Sort(buttons, (a, b) => a.m_iBtnIndex - b.m_iBtnIndex);
            Assert.Equal("90", buttons[1].m_CurrencyLabel.text);
            Assert.Equal(Color.white, buttons[1].m_CurrencyLabel.color);

            // Draw it and confirm: the server charges 90 gems; the machine shows the 5 gems left
            // and both prices (10, 90) are now out of reach.
            buttons[1].OnClickPriceBtn();
            window.ClickConfirmOK();
            var label = (UILabel)typeof(FH_CachaponMachineCtrl).GetField("m_UserCurrencyLabel", flags).GetValue(UnityEngine.Object.FindObjectOfType<FH_CachaponMachineCtrl>());
            Assert.True(Wait(() => label.text == "5"));
            Assert.Equal(5, player.Gem);
            Assert.All(buttons, b => Assert.Equal(Color.red, b.m_CurrencyLabel.color));
        }

        [Fact]
        public void BagItemUseSpendsTheHeldCountUpToWhatIsOwnedAndTheBagReloads()
        {
            StandInServer.Player player = LogIn("bag-device");
            player.Level = 2;
            // What the game's resources hold: the items' texts (ItemInfo_<language>); the bag opens while events are on.
            string folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(folder, "ItemInfo_en.json"), "[{\"item_name\":\"CoinBox\",\"item_title\":\"Box {0}\",\"item_info\":\"{0}\",\"texture_name\":\"ItemIcons\"},"
                + "{\"item_name\":\"CoinBag\",\"item_title\":\"Bag {0}\",\"item_info\":\"{0}\",\"texture_name\":\"ItemIcons\"}]");
            EngineHost.ResourceFolders.Add(folder);
            BagItemsManager.Instance.ChangeLanguageAndReloadItemData();
            ArgsCtrl.Instance.m_isEventStart = true;
            try
            {
                // What the app and the prefabs hold: the app's host, the icons' atlas, an item's collider and hint tweens,
                // the list's panel and its row of items.
                new GameObject("AppActiveStatus").AddComponent<AppActiveStatus>();
                Resources.Load<GameObject>("ItemIcons").AddComponent<UIAtlas>();
                Action<ItemObjCtrl> hint = item =>
                {
                    item.gameObject.AddComponent<BoxCollider>();
                    item.m_InfoHint.AddComponent<TweenPosition>();
                    item.m_InfoHint.AddComponent<TweenScale>();
                };
                GameObject prefab = Resources.Load<GameObject>("BagWindow");
                prefab.AddComponent<UIPanel>();
                prefab.AddComponent<UIScrollView>();
                BagWindowCtrl bag = prefab.AddComponent<BagWindowCtrl>();
                hint(bag.m_BagItemInfo.m_ItemIcon);
                bag.m_ItemGrid.m_GridWrapContent.m_TargetItem.AddComponent<ItemRow>();
                hint(Resources.Load<GameObject>("Item").AddComponent<ItemObjCtrl>());
                BagWindowCtrl window = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("BagWindow")).GetComponent<BagWindowCtrl>();
                window.SetData(new JSON());
                BagItemInfo info = window.m_BagItemInfo;

                // The server's first item (5 coin boxes of 2000) is selected; holding + steps the count up to the 5 owned, no further.
                Assert.True(Wait(() => info.m_ItemIcon.m_ItemInfoDynamic?.ID == "coin_box"));
                Assert.True(info.m_CostButton.isEnabled);
                info.IncreaseCard();
                EngineHost.RunFrames(180);
                info.CardCalculateBtnRelease();
                Assert.Equal("5", info.m_ItemUseNumLabel.text);

                // Using them spends all 5 and pays 5 x 2000; the bag reloads without them, on the next item.
                double before = player.Coin;
                info.ClickCostBtn();
                Assert.True(Wait(() => info.m_ItemIcon.m_ItemInfoDynamic?.ID == "coin_bag"));
                Assert.Equal(before + 10000, player.Coin);
                Assert.True(info.m_CostButton.isEnabled);
                Assert.Equal("1", info.m_ItemUseNumLabel.text);
            }
            finally
            {
                ArgsCtrl.Instance.m_isEventStart = false;
                EngineHost.ResourceFolders.Remove(folder);
                Directory.Delete(folder, true);
            }
        }
    }
}
