using System;
using System.Collections;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The sales: from the fish lobby (the lobby's fish entrance), its item page's package sale (the left icon's button, asked once a
    // minute) and its flash sale (the flash sale button); from the lobby's coin shop, the discount offered when a purchase's lucky wheel
    // is declined (its close), the VIP-up sale (the super deal window after a purchase that raised the VIP level) and the resale
    // (offered when the shop closes without a purchase after an earlier one). Each shows the server's products; the store stays
    // unpaid but for a test's one paid purchase, which credits once.
    public class SaleTests : IDisposable
    {
        StandInServer server;

        public void Dispose()
        {
            EngineHost.Reset();
            server?.Dispose();
        }

        static bool Wait(Func<bool> done) => TestHost.Wait(done);
        static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
        StandInServer.Player Player => server.FindPlayer(NetCnct.Instance.ArkID);

        static object Field(object o, string name) => TestHost.Field<object>(o, name);
        /// <summary>A super deal banner's first offer's coins (its single-offer layout).</summary>
        static string DealCoins(SuperDealMsg m) => ((UILabel)Field(((Array)Field(((Array)Field(m, "m_SuperDealObjInfoAry")).GetValue(0), "m_ProductObjGroupAry")).GetValue(0), "m_CoinLabel")).text;

        [Fact]
        public void FishLobbySalesTheItemPagesPackageAndTheFlashSaleCreditOnlyWhenPaidAndOnce()
        {
            server = TestHost.BootToLobby();
            int asked = 0;
            var package = server.CmdHandlers["GET_FISH_HUNTER_PACKAGE_SALE"];
            server.CmdHandlers["GET_FISH_HUNTER_PACKAGE_SALE"] = (p, d) => { asked++; return package(p, d); };
            Find<LobbyHost>().m_LobbyLeftPinWindow.ClickTreasureOfDeepSeaBtn();
            FishHunterLobbyMain left = null; // its item page icon shows once the package sale is on
            Assert.True(Wait(() => (left = Find<FishHunterLobbyMain>()) != null && ((GameObject[])Field(left.m_LeftRoot, "m_SwitchIconAry"))[2].activeSelf));
            EngineHost.RunFrames(600); // ten seconds: no second ask
            Assert.Equal(1, asked);

            TestHost.Answered(server, "GET_FISH_HUNTER_PACKAGE_SALE", () => left.m_LeftRoot.OnClickItemPageBtn());
            var page = Find<FH_ItemPage.FH_ItemPageMessage>();
            IList products = (IList)Field(((IList)Field(page, "m_ItemContentList"))[0], "m_ProductList");
            Assert.Equal(new[] { "USD 0.99", "USD 4.99", "USD 9.99" }, products.Cast<object>().Select(g => ((UILabel)Field(g, "m_PriceLabel")).text));
            Assert.Equal("108,900", ((UILabel)Field(products[0], "m_CoinLabel")).text); // twice the 0.99's coins (at VIP 1: 110%)
            Assert.Matches(@"^\d\d:\d\d:\d\d$", ((CountDownTimer)Field(page, "m_RefreshTimer")).m_TimerLabel.text); // the time to the next day

            double coin = Player.Coin;
            TestHost.Answered(server, "GET_FISH_HUNTER_PACKAGE_SALE", () => page.OnBuyBtnClick_0()); // unpaid: the page asks again
            Assert.Equal(coin, Player.Coin);
            Assert.True(((UIButton)Field(products[0], "m_Button")).isEnabled);

            PlatformStore.SetNextPurchasePaidForTest();
            page.OnBuyBtnClick_0();
            Assert.True(Wait(() => Player.Coin == coin + 108900 && Find<GetProductMessage>() != null));
            Find<GetProductMessage>().OnGetClick(); // the purchase's window: the page asks again, the product is sold
            Assert.True(Wait(() => !((UIButton)Field(products[0], "m_Button")).isEnabled));
            Assert.True(Wait(() => UserData.Instance.m_dCoinNum == Player.Coin));
            page.ClickXButton();

            // The flash sale (the fish first purchase) from the lobby's flash sale button: three products at thrice their coins.
            var button = Find<FishHunterFlashSaleButton>();
            FishHunterFlashSalePage sale = null;
            TestHost.Answered(server, "GET_FLASH_SALE", () => button.OnClickButton());
            Assert.True(Wait(() => (sale = Find<FishHunterFlashSalePage>()) != null && sale.StateNow == FishHunterFlashSalePage.States.Idle));
            IList groups = (IList)Field(((IList)Field(((IList)Field(sale, "m_SaleLayOuts"))[2], "m_TemplateList"))[0], "m_productUIGroup");
            Assert.Equal(new[] { "USD 0.99", "USD 4.99", "USD 9.99" }, groups.Cast<object>().Select(g => ((UILabel)Field(g, "m_priceLabel")).text));
            Assert.Equal("163,350", ((UILabel)Field(groups[0], "m_coinLabel")).text);
            coin = Player.Coin;
            sale.OnBuyButtonClick(0); // unpaid: the page stays, nothing credited
            Assert.True(Wait(() => sale.StateNow == FishHunterFlashSalePage.States.Idle && !BuyCtrl.Instance.IsBuying));
            Assert.Equal(coin, Player.Coin);
            PlatformStore.SetNextPurchasePaidForTest();
            sale.OnBuyButtonClick(0);
            Assert.True(Wait(() => Player.Coin == coin + 163350 && Find<FishHunterFlashSalePage>() == null && Find<GetProductMessage>() != null));
            Find<GetProductMessage>().OnGetClick();
            TestHost.Answered(server, "GET_FLASH_SALE", () => button.OnClickButton()); // bought: the sale is off, no page
            Assert.False(BuyCtrl.s_FHFlashSaleInfo.enable);
            Assert.Null(Find<FishHunterFlashSalePage>());
        }

        [Fact]
        public void LobbyFlashSaleFromTheVipWindowsBuyNowCreditsOnlyWhenPaidAndOnce()
        {
            server = TestHost.BootToLobby();
            // The lobby's flash sale root has the server's sale: its limited-number button shows.
            Assert.True(Wait(() => FlashSaleRoot.Instance.FlashSaleButtonCtrl is LimitNumberSaleButton b && b.gameObject.activeSelf));
            FlashSalePage BuyNow() // the down bar's VIP button, then its buy-now (at VIP 1, on the discount tab): the flash sale page
            {
                DownBarManager.MonoRef.ClickVipBtn();
                Assert.True(Wait(() => Find<VipAllInfoMessageWindow>() != null));
                Find<VipAllInfoMessageWindow>().ClickBuyNowButton();
                FlashSalePage sale = null;
                Assert.True(Wait(() => (sale = Find<FlashSalePage>()) != null && sale.StateNow == FlashSalePage.States.Idle));
                return sale;
            }
            FlashSalePage page = BuyNow(); // the day's 9.99 with twice its coins
            Assert.Equal(("1,298,700", "USD 9.99"), (page.m_NormalUIWidges.CoinLabels[0].text, page.m_NormalUIWidges.PriceLabels[0].text));
            double coin = Player.Coin;
            page.m_NormalUIWidges.BuyItemButtons[0].SendMessage("OnClick"); // unpaid: the page closes, nothing credited
            Assert.True(Wait(() => Find<FlashSalePage>() == null));
            Assert.Equal(coin, Player.Coin);
            PlatformStore.SetNextPurchasePaidForTest();
            BuyNow().m_NormalUIWidges.BuyItemButtons[0].SendMessage("OnClick");
            Assert.True(Wait(() => Player.Coin == coin + 1298700 && Find<GetProductMessage>() != null));
            Find<GetProductMessage>().OnGetClick();
            Assert.True(Wait(() => PurchaseManager.NowState == PurchaseManager.State.None && !FlashSaleRoot.Instance.LimitCanBuyNumberBtn.gameObject.activeSelf));
            // Bought: the sale is off, the buy-now opens the coin shop.
            DownBarManager.MonoRef.ClickVipBtn();
            Assert.True(Wait(() => Find<VipAllInfoMessageWindow>() != null));
            Find<VipAllInfoMessageWindow>().ClickBuyNowButton();
            Assert.True(Wait(() => Find<BuyCoinWindow>() != null));
            Assert.Null(Find<FlashSalePage>());
            Assert.Equal(coin + 1298700, Player.Coin);
        }

        [Fact]
        public void LobbyFlashSaleButtonShowsTheStockLeftThatItsPollFinds()
        {
            server = TestHost.BootToLobby();
            var button = (LimitNumberSaleButton)FlashSaleRoot.Instance.LimitCanBuyNumberBtn;
            Assert.True(Wait(() => FlashSaleRoot.Instance.FlashSaleButtonCtrl == button && button.gameObject.activeSelf && button.CanBuyNumberLabel.text == "1"));
            // Bought on another device meanwhile: the button's next poll (every 10 s) finds none left; it shows 0 and hides.
            ProductInfo sale = BuyCtrl.s_FlashSaleInfo.product_content[0];
            var order = server.CmdHandlers["MAKE_ORDER"](Player, new JsonObject { ["flash_sale_id"] = sale.m_sFlashSaleID, ["pay_id"] = sale.m_sPayID })["order_id"];
            server.CmdHandlers["COMMIT_PURCHASE"](Player, new JsonObject { ["receipt"] = new JsonObject { ["order_id"] = order.DeepClone() }.ToJsonString() });
            Assert.True(Wait(() => !button.gameObject.activeSelf));
            Assert.Equal("0", button.CanBuyNumberLabel.text);
        }

        [Fact]
        public void LobbySalesTheDeclinedWheelsDiscountTheVipUpSaleAndTheCoinShopsResaleCreditOnlyWhenPaidAndOnce()
        {
            server = TestHost.BootToLobby();
            TopBarManager.MonoRef.OpenCoinShopWindow();
            Assert.True(Wait(() => Find<BuyCoinWindow>() != null && Find<BuyCoinWindow>().m_BuyList[2].m_PriceLabel.text != string.Empty));
            var shop = Find<BuyCoinWindow>();
            Player.VipPoint = 480; // VIP level 2 at 550: the 9.99's 40 VP and the discount's 40 raise it
            PlatformStore.SetNextPurchasePaidForTest();
            shop.OnClickBuyBtn_2(); // 9.99: 649,350 coins and the lucky wheel
            RouletteMono wheel = null;
            Assert.True(Wait(() => (wheel = Find<RouletteMono>()) != null && wheel.m_UIRoot.activeSelf));
            double coin = Player.Coin;
            wheel.ClickXButton(); // declined: the 9.99's coins shown, then the discount, the 9.99 with 30% more coins
            Assert.True(Wait(() => Find<GetProductMessage>() != null));
            Find<GetProductMessage>().OnGetClick();
            FlashSalePage page = null;
            Assert.True(Wait(() => (page = Find<FlashSalePage>()) != null && page.StateNow == FlashSalePage.States.Idle));
            Assert.Equal(("844,155", "USD 9.99"), (page.m_NormalUIWidges.CoinLabels[0].text, page.m_NormalUIWidges.PriceLabels[0].text));
            PlatformStore.SetNextPurchasePaidForTest();
            page.m_NormalUIWidges.BuyItemButtons[0].SendMessage("OnClick");
            Assert.True(Wait(() => Player.Coin == coin + 844155 && Find<GetProductMessage>() != null));
            Find<GetProductMessage>().OnGetClick();
            Assert.True(Wait(() => Find<VipUpgradeMessageWindow>() != null));
            Find<VipUpgradeMessageWindow>().ClickXButton(); // the VIP level went up to 2
            // Then the super deal window shows the VIP-up sale: the 9.99 at VIP 2 (140%) with twice its coins.
            SuperDealMsg vip = null;
            Assert.True(Wait(() => (vip = UnityEngine.Object.FindObjectsOfType<SuperDealMsg>().FirstOrDefault(m => DealCoins(m) == "1,398,600")) != null));
            coin = Player.Coin;
            PlatformStore.SetNextPurchasePaidForTest();
            vip.ClickBuyBtn0();
            Assert.True(Wait(() => Player.Coin == coin + 1398600 && Find<GetProductMessage>() != null));
            Find<GetProductMessage>().OnGetClick();
            Assert.True(Wait(() => PurchaseManager.NowState == PurchaseManager.State.None));
            shop.ClickXButton(); // bought: no resale on this close
            Assert.True(Wait(() => Find<BuyCoinWindow>() == null));
            EngineHost.RunFrames(60);
            Assert.Null(Find<FlashSalePage>());

            coin = Player.Coin;
            FlashSalePage Resale()
            {
                TestHost.Answered(server, "GET_FLASH_SALE", () => TopBarManager.MonoRef.OpenCoinShopWindow());
                Find<BuyCoinWindow>().ClickXButton(); // closed without a purchase: the resale of the 9.99, half its coins more
                Assert.True(Wait(() => (page = Find<FlashSalePage>()) != null && page.StateNow == FlashSalePage.States.Idle));
                Assert.Equal("974,025", page.m_NormalUIWidges.CoinLabels[0].text);
                return page;
            }
            Resale().m_NormalUIWidges.BuyItemButtons[0].SendMessage("OnClick"); // unpaid: the page closes, nothing credited
            Assert.True(Wait(() => Find<FlashSalePage>() == null));
            Assert.Equal(coin, Player.Coin);
            PlatformStore.SetNextPurchasePaidForTest();
            Resale().m_NormalUIWidges.BuyItemButtons[0].SendMessage("OnClick");
            Assert.True(Wait(() => Player.Coin == coin + 974025 && Find<GetProductMessage>() != null));
            Find<GetProductMessage>().OnGetClick();
            Assert.True(Wait(() => PurchaseManager.NowState == PurchaseManager.State.None && UserData.Instance.m_dCoinNum == Player.Coin));
            TestHost.Answered(server, "GET_FLASH_SALE", () => TopBarManager.MonoRef.OpenCoinShopWindow()); // bought: no resale now
            Find<BuyCoinWindow>().ClickXButton();
            EngineHost.RunFrames(60);
            Assert.Null(Find<FlashSalePage>());
        }
    }
}
