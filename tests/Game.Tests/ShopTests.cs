using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The shop from the lobby (21): the buy-coin window the top bar opens lists the products and orders through its buy
    // buttons, its pass card page, and the super deal window of the top bar's gift button, through BuyCtrl, NetCnct and
    // the server stand-in (the store stays unpaid but for a test's one paid purchase); the lucky wheel (RouletteMono) a
    // shop purchase offers.
    public class ShopTests : IDisposable
    {
        StandInServer server;

        public void Dispose()
        {
            EngineHost.Reset();
            server?.Dispose();
        }

        /// <summary>The start's lobby run; returns the server's player.</summary>
        StandInServer.Player Boot()
        {
            server = TestHost.BootToLobby();
            return server.FindPlayer(NetCnct.Instance.ArkID);
        }

        static T Shown<T>() where T : Component
        {
            T window = null;
            Assert.True(TestHost.Wait(() => (window = UnityEngine.Object.FindObjectOfType<T>()) != null), typeof(T).Name + " not shown");
            return window;
        }

        [Fact]
        public void ShopWindowListsTheProductsAndItsBuyButtonCreditsOnlyAPaidOrder()
        {
            var player = Boot();
            // The down bar's special bonus, collected: its button on, tapped; its countdown turns it off.
            Assert.True(TestHost.Wait(() => DownBarManager.MonoRef.m_SpecialBonusButton.isEnabled));
            TestHost.Answered(server, "GET_SPECIAL_BONUS", DownBarManager.MonoRef.ClickSpecialBonusBtn);
            Assert.False(DownBarManager.MonoRef.m_SpecialBonusButton.isEnabled);
            Assert.True(TestHost.Wait(() => UserData.Instance.m_dCoinNum == player.Coin));
            double start = player.Coin; // after the daily and special bonus
            TopBarManager.MonoRef.OpenCoinShopWindow();
            var shop = Shown<BuyCoinWindow>();
            UIButton buy = shop.m_BuyList[1].m_BuyButton; // the row's button a tap reaches (OnClickBuyBtn_1) only while enabled
            Assert.True(TestHost.Wait(() => shop.m_BuyList[3].m_PriceLabel.text != string.Empty));
            Assert.Equal(new[] { "0.99", "4.99", "9.99", "19.99", "", "" }, shop.m_BuyList.Select(r => r.m_PriceLabel.text));
            Assert.Equal("299,400", shop.m_BuyList[1].m_TotalCoinsLabel.text); // 4.99's coins at the VIP 1 rate of 120%
            Assert.Equal("0 / 3300", shop.m_VipPointLabel.text); // the VIP points toward the table's last

            Assert.True(buy.isEnabled);
            shop.OnClickBuyBtn_1(); // the store answers unpaid: nothing credited
            Assert.True(TestHost.Wait(() => !shop.IsBuying));
            Assert.Equal((start, start), (player.Coin, UserData.Instance.m_dCoinNum));

            PlatformStore.SetNextPurchasePaidForTest();
            Assert.True(buy.isEnabled);
            shop.OnClickBuyBtn_1();
            Assert.True(TestHost.Wait(() => player.Coin == start + 299400 && UserData.Instance.m_dCoinNum == start + 299400));
            Assert.Equal("299,400", Shown<GetProductMessage>().m_ItemCoinLabel.text);
            Assert.Equal(20, player.VipPoint);
            Assert.Empty(PlatformStore.GetUnfinishedReceipts());
        }

        [Fact]
        public void PassCardPageSubscribesOnlyOnAPaidOrderAndItsFirstDayIsAnnouncedAndCollectedOnce()
        {
            var player = Boot();
            double start = player.Coin; // after the daily bonus
            TopBarManager.MonoRef.OpenCoinShopWindow(false, "pass_card");
            var page = Shown<BuyPassCardWindow>();
            Assert.True(TestHost.Wait(() => page.m_CoinUILabel.text == "49,900")); // a day's pay: a fifth of the shop's 4.99 coins
            page.OnClickTellMeMoreBtn(); // the rules' web page window
            var rules = Shown<NewsMessage>();
            Assert.NotNull(rules.GetComponentInChildren<NewsWeb>());
            rules.ClickXButton();
            page.OnClickBuyBtn(); // unpaid
            Assert.True(TestHost.Wait(() => !PassCardCtrl.Instance.m_bIsBuying));
            Assert.False(PassCardCtrl.Instance._bIsSubScribed);
            Assert.Equal((start, 0), (player.Coin, player.VipPoint));

            PlatformStore.SetNextPurchasePaidForTest();
            page.OnClickBuyBtn();
            Assert.True(TestHost.Wait(() => PassCardCtrl.Instance._bIsSubScribed && !PassCardCtrl.Instance.m_bIsBuying));
            Assert.Equal((start + 49900, 20), (player.Coin, player.VipPoint)); // the first day is paid when the pass is asked for
            double coins = UserData.Instance.m_dCoinNum;
            Shown<PassCardAnnouncementWindow>().OnClickOKBtn();
            Shown<PassCardCollectCoinWindow>().OnClickCollectBtn();
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<PassCardCollectCoinWindow>() == null));
            Assert.Equal((coins + 49900, player.Coin), (UserData.Instance.m_dCoinNum, UserData.Instance.m_dCoinNum));
            PassCardCtrl.Instance.SendGetPassCardDataCmd(); // the same day again: nothing more paid
            Assert.True(TestHost.Wait(() => PassCardCtrl.Instance._bShowPassCard));
            Assert.Equal(start + 49900, player.Coin);
        }

        [Fact]
        public void SuperDealWindowFromTheGiftButtonSellsItsOfferOnceAndOnlyWhenPaid()
        {
            var player = Boot();
            double start = player.Coin; // after the daily bonus
            TopBarManager.MonoRef.m_ExpBarManager.SendMessage("OnClick"); // the top bar's gift button
            var deal = Shown<SuperDealMsg>();
            Assert.Equal(3, SuperDealCtrl.Instance.m_SuperDealInfoAry[0].m_ProductInfoAry.Length);
            Assert.Equal("1,298,700", ((UILabel)Field(deal, "m_SuperDealObjInfoAry", 6, "m_ProductObjGroupAry", 1, "m_CoinLabel")).text); // twice 9.99's coins
            deal.ClickBuyBtn1(); // unpaid: the window closes, the deal stays on offer
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<SuperDealWindow>() == null));
            Assert.Equal(start, player.Coin);

            SuperDealCtrl.Instance.ShowPackage();
            PlatformStore.SetNextPurchasePaidForTest();
            Shown<SuperDealMsg>().ClickBuyBtn1();
            Assert.True(TestHost.Wait(() => player.Coin == start + 1298700 && UserData.Instance.m_dCoinNum == player.Coin));
            bool? left = null;
            SuperDealCtrl.Instance.m_OnGetDataCallback = ok => left = ok;
            SuperDealCtrl.Instance.SendSuperDealCmd();
            Assert.True(TestHost.Wait(() => left != null));
            Assert.False(left); // bought out
        }

        [Fact]
        public void AShopPurchaseOfTenDollarsOffersTheLuckyWheelWhoseSpinLandsOnTheServersHitAndIsCreditedOnce()
        {
            var player = Boot();
            TopBarManager.MonoRef.OpenCoinShopWindow();
            var shop = Shown<BuyCoinWindow>();
            Assert.True(TestHost.Wait(() => shop.m_BuyList[3].m_PriceLabel.text != string.Empty));
            shop.OnClickBuyBtn_2(); // 9.99, unpaid: no wheel
            Assert.True(TestHost.Wait(() => !shop.IsBuying));
            EngineHost.RunFrames(60);
            Assert.Null(UnityEngine.Object.FindObjectOfType<RouletteMono>());

            PlatformStore.SetNextPurchasePaidForTest();
            shop.OnClickBuyBtn_2();
            var roulette = Shown<RouletteMono>(); // offered with the 9.99's coins: its base 499,500 coins, up to x10
            Assert.True(TestHost.Wait(() => roulette.m_UIRoot.activeSelf));
            Assert.Equal(("499,500", "x10"), (roulette.m_BaseCoinLabel.text, roulette.m_MaxMultiplierLabel.text));
            double coins = player.Coin;
            PlatformStore.SetNextPurchasePaidForTest();
            roulette.BuyRouletteSale(); // its spin button
            var wheel = roulette.m_Wheel.m_Wheel;
            Assert.True(TestHost.Wait(() => roulette.m_ResultMultiplierLabel.text != string.Empty && !wheel.IsSpining));
            double rate = (player.Coin - coins) / 499500;
            float step = 360f / 8, angle = (float)Field(wheel, "m_fAccAngle") % 360;
            int landed = (8 - (int)Math.Round(angle / step)) % 8;
            Assert.Equal(rate.ToString(), roulette.m_ResultMultiplierLabel.text);
            Assert.Equal(new[] { 1, 1.5, 2, 2.5, 3, 4, 5, 10 }[landed], rate);

            roulette.CollectCoin(); // its OK button: the window closes and the win shows once
            var got = Shown<GetProductMessage>();
            Assert.Equal(((long)(rate * 499500)).ToString("N0"), got.m_ItemCoinLabel.text);
            got.OnGetClick();
            Assert.True(TestHost.Wait(() => PurchaseManager.NowState == PurchaseManager.State.None && UserData.Instance.m_dCoinNum == player.Coin));
            Assert.Equal(coins + rate * 499500, player.Coin);
            Assert.Empty(PlatformStore.GetUnfinishedReceipts());
        }

        /// <summary>A field's value, or an array entry's when an index follows the name (name, [index], name ...).</summary>
        static object Field(object o, params object[] path)
        {
            foreach (object step in path)
                o = step is int i ? ((Array)o).GetValue(i) : TestHost.Field<object>(o, (string)step);
            return o;
        }
    }
}
