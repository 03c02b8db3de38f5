using System;
using Ark;
using GameServer;
using SolleZa;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Jobs 16 and 18: the piggy bank (PiggyBankCtrl), the event store (EventSystem_ActivityStoreCtrl) and the
    // cheer-on sale (EventSystem_CheerOnMessageCtrl), through NetCnct to the server stand-in.
    public class EventTests : IDisposable
    {
        readonly StandInServer server = TestHost.StartServer();

        public void Dispose()
        {
            EngineHost.Reset();
            server.Dispose();
        }

        static bool Wait(Func<bool> done) => TestHost.Wait(done, 20000);

        StandInServer.Player Login()
        {
            new GameObject("PingHost").AddComponent<PingHost>();
            Local.SetString(SaveType.MACIDFV, "events-device");
            NetCnct.Instance.ServerUrl = server.HttpBaseUrl;
            NetCnct.Instance.Login(ArkClient.LoginType.Device);
            Assert.True(Wait(() => server.FindPlayer(NetCnct.Instance.ArkID)?.Cookie is string c && c == NetCnct.Instance.DALVEREXCookie));
            return server.FindPlayer(NetCnct.Instance.ArkID);
        }

        static void Spin(StandInServer.Player player, int n)
        {
            int spins = player.Spins + n;
            for (int i = 0; i < n; i++) NetCnct.Instance.SendCmd(CMD.SPIN, new JSON(), null);
            Assert.True(Wait(() => player.Spins == spins));
        }

        [Fact]
        public void PiggyBankFillsFromBetsToItsCapAndSignalsFullOnce()
        {
            StandInServer.Player player = Login();
            var piggy = new GameObject("PiggyBank");
            var hand = new GameObject("Hand");
            PiggyBankBtn btn = piggy.AddComponent<PiggyBankBtn>();
            btn.m_PiggyHand = hand;
            piggy.SetActive(false);
            hand.SetActive(false);
            PiggyBankCtrl ctrl = new GameObject("PiggyBankCtrl").AddComponent<PiggyBankCtrl>();
            ctrl.SetPiggyBankUGUI(piggy, btn);
            int full = 0;
            Action onFull = () => full++;
            PiggyBankCtrl.EventGetReward += onFull;
            try
            {
                // The bank opens (the piggy shows) but is not full: no hand, no signal.
                ctrl.SendPiggyBankInfo(true);
                Assert.True(Wait(() => piggy.activeSelf));
                Assert.False(hand.activeSelf);
                Assert.Equal(0, full);

                // Eight spins at 125 save 10% each, 100: the level-1 cap. The hand shows and the machine is told once.
                Spin(player, 8);
                ctrl.SendPiggyBankInfo(true);
                Assert.True(Wait(() => hand.activeSelf));
                Assert.Equal(1, full);

                // More spins save nothing past the cap; still full, so no second signal (the hand marks the reply).
                Spin(player, 2);
                hand.SetActive(false);
                ctrl.SendPiggyBankInfo(true);
                Assert.True(Wait(() => hand.activeSelf));
                Assert.Equal(1, full);
                JSON page = null;
                EventSystemCtrl.Instance.Clean();
                EventSystemCtrl.Instance.m_OnGetSpecialEventInfoCallback = d => page = d;
                EventSystemCtrl.Instance.SendGetSpecialEventInfo("piggy_bank");
                Assert.True(Wait(() => page != null));
                var bank = new PiggyBankData(page);
                Assert.Equal(100, bank.dMaxMoney);
                Assert.Equal(bank.dMaxMoney, bank.dBackMoney);
            }
            finally
            {
                PiggyBankCtrl.EventGetReward -= onFull;
            }
        }

        [Fact]
        public void EventStoreTradesStoreCoinsFromSpinsWithinItsLimits()
        {
            StandInServer.Player player = Login();

            var store = new EventSystem_ActivityStoreCtrl();
            bool loaded = false;
            store.OnGetStoreItemData = () => loaded = true;
            Action load = () => { loaded = false; store.SendGetStroeItemData(); Assert.True(Wait(() => loaded)); };
            Func<ActivityStoreItemData, EventSystem_ActivityStoreCtrl.BuyProductResultData> buy = item =>
            {
                EventSystem_ActivityStoreCtrl.BuyProductResultData result = null;
                store.OnBuyProductCallBack = r => result = r;
                store.SendBuyProduct(item);
                Assert.True(Wait(() => result != null));
                return result;
            };

            // No spins yet: no store coins, the coin pack is refused as too dear (1) and nothing is credited.
            load();
            ActivityStoreItemData coinPack = store.StoreItemDataAry[0], gemPack = store.StoreItemDataAry[1];
            Assert.Equal(0, store.dActivityStoreCoin);
            Assert.True(store.dRefreshCountdownTime > 0 && store.dRefreshCountdownTime <= 86400);
            double coin = player.Coin;
            Assert.Equal(1, buy(coinPack).iStatue);
            Assert.Equal(coin, player.Coin);

            // Ten spins earn 100 store coins; buying the pack (50) credits its coins and the Ctrl follows the balance.
            Spin(player, 10);
            load();
            Assert.Equal(100, store.dActivityStoreCoin);
            coin = player.Coin;
            var bought = buy(coinPack);
            Assert.Equal(0, bought.iStatue);
            Assert.Equal(coin + coinPack.dItemValue, bought.dFinalCoin);
            Assert.Equal(bought.dFinalCoin, player.Coin);
            Assert.Equal(50, store.dActivityStoreCoin);
            Assert.Equal(coinPack.iCanBuyValue - 1, bought.iCanBuyValue);

            // The gem pack needs VIP 3: refused (2) though the coins suffice; a second pack empties the day's limit.
            Assert.Equal(3, gemPack.iVipLock);
            var locked = buy(gemPack);
            Assert.Equal(2, locked.iStatue);
            Assert.Equal(0, player.Gem);
            Assert.Equal(50, store.dActivityStoreCoin);
            Assert.Equal(0, buy(coinPack).iCanBuyValue);
            player.Spins += 10;
            var soldOut = buy(coinPack);
            Assert.Equal(2, soldOut.iStatue);
            Assert.Equal(100, soldOut.dActivityStoreCoin);
        }

        [Fact]
        public void CheerOnBuffIsBoughtOnlyWhenPaidAndStacks()
        {
            StandInServer.Player player = Login();
            BuyCtrl.s_BuyProductCallback = null;
            BuyCtrl.Instance.Init();
            var cheer = new EventSystem_CheerOnMessageCtrl();
            bool? got = null;
            (bool ok, int team, double time)? bought = null;
            cheer.m_OnGetCheerData = ok => got = ok;
            cheer.m_OnPurchaseFinishCallback = (ok, team, time) => bought = (ok, team, time);
            Action fetch = () => { got = null; cheer.SendGetCheerData(); Assert.True(Wait(() => got != null)); };
            Func<int, (bool ok, int team, double time)> buy = i =>
            {
                bought = null;
                cheer.SendBuyCheerProduct(cheer.m_CheerOnPackageUnitDataAry[i]);
                Assert.True(Wait(() => bought != null));
                return bought.Value;
            };

            // The day's three packs; no buff yet, so the plain score rate.
            fetch();
            Assert.True(got);
            Assert.Equal(0, cheer.m_dCheerOnCountdownTime);
            Assert.Equal(1f, cheer.m_fScoreRate);
            CheerOnPackageUnitData high = cheer.m_CheerOnPackageUnitDataAry[2];
            Assert.Equal("group_competition_buff_high", high.sEvent);

            // The store answers unpaid: a failure, nothing credited, no buff.
            double coin = player.Coin;
            Assert.Equal((false, -1, -1.0), buy(2));
            Assert.Equal(coin, player.Coin);
            Assert.Equal(0, cheer.m_dCheerOnCountdownTime);

            // Paid, the server's commit credits the pack and starts its buff; a second pack adds its time.
            PlatformStore.SetNextPurchasePaidForTest();
            var first = buy(2);
            Assert.True(first.ok);
            Assert.Equal(cheer.m_iMyGroup, first.team);
            Assert.InRange(first.time, high.fCheerOnTime - 2, high.fCheerOnTime);
            Assert.Equal(first.time, cheer.m_dCheerOnCountdownTime);
            Assert.Equal(coin + high.dCoin, player.Coin);
            PlatformStore.SetNextPurchasePaidForTest();
            var second = buy(0);
            Assert.InRange(second.time, first.time + cheer.m_CheerOnPackageUnitDataAry[0].fCheerOnTime - 2, first.time + cheer.m_CheerOnPackageUnitDataAry[0].fCheerOnTime);
            fetch();
            Assert.InRange(cheer.m_dCheerOnCountdownTime, second.time - 2, second.time);
            Assert.Equal(2f, cheer.m_fScoreRate);
        }
    }
}
