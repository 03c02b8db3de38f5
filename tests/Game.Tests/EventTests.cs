using System;
using Ark;
using GameServer;
using SolleZa;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Jobs 16 and 18: the piggy bank (PiggyBankCtrl), the event store (EventSystem_ActivityStoreCtrl), the
    // cheer-on sale (EventSystem_CheerOnMessageCtrl) and the battle pass, through NetCnct to the server stand-in.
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
            return TestHost.LogIn(server, "events-device");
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

        [Fact]
        public void BattlePassRewardsAreClaimedOnceAndThePassTrackOnlyOnceBought()
        {
            StandInServer.Player player = Login();
            BuyCtrl.s_BuyProductCallback = null;
            BuyCtrl.Instance.Init();
            EventSystemCtrl.Instance.Clean();
            var ctrl = new EventSystem_BattlePaseActivityMissionCtrl();
            JSON page = null, claimed = null;
            (bool ok, int status, bool pass)? bought = null;
            EventSystemCtrl.Instance.m_OnGetSpecialEventInfoCallback = d => page = d;
            ctrl.OnCollectActivityMission = d => claimed = d;
            Func<int, ActivityMissionItemData> mission = i =>
            {
                page = null;
                EventSystemCtrl.Instance.SendGetSpecialEventInfo("battle_pass");
                Assert.True(Wait(() => page != null));
                var data = new ActivityMissionItemData(page.ToArray<JSON>("missions_list")[i]);
                data.m_isBattlePassActive = page.ToJSON("battle_pass_sale_info").ToBoolean("purchased");
                return data;
            };
            // A claim answers the mission's new state; a refused one names no mission (the page passes it by).
            Func<string, double, ActivityMissionItemData> claim = (id, credit) =>
            {
                claimed = null;
                double coin = player.Coin;
                ctrl.SendCollectActivityMissionReward(id, "battle_pass");
                Assert.True(Wait(() => claimed != null));
                Assert.Equal(coin + credit, player.Coin);
                if (credit == 0) { Assert.False(claimed.fields.ContainsKey("mission_id")); return null; }
                Assert.Equal(credit, claimed.ToJSON("delta_balance").ToDouble("coin"));
                return new ActivityMissionItemData(claimed);
            };
            Func<(bool, int, bool)> buy = () =>
            {
                bought = null;
                ctrl.OnBuyBattlePass = (ok, status, pass) => bought = (ok, status, pass);
                JSON sale = page.ToJSON("battle_pass_sale_info");
                ctrl.SendBattlePassMakeOrder(sale.ToString("flash_sale_id"), sale.ToString("pay_id"), sale.ToString("product_id"), sale.ToString("currency_id"), sale.ToDouble("price"), sale.ToString("battle_pass_id"));
                Assert.True(Wait(() => bought != null));
                return bought.Value;
            };

            // Not reached yet: nothing to claim. Five spins reach the first mission: its free reward, once; the pass
            // reward stays held back, and the mission's row shows it locked while the pass is not bought.
            Assert.Equal(ActivityMissionItemData.Status.CAN_NOT_COLLECT, mission(0)._Status);
            claim("bp1", 0);
            Spin(player, 5);
            Assert.Equal(ActivityMissionItemData.Status.CAN_COLLECT, mission(0)._Status);
            ActivityMissionItemData first = claim("bp1", 1000);
            Assert.True(first.IsBasicRewardCollected);
            Assert.False(first.IsBattlePassRewardCollected);
            Assert.Equal(ActivityMissionItemData.Status.LOCK_COLLECTED, first._Status);
            // The mission row, with the parts its prefab holds (a child for each of its Transform fields).
            var row = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("BattlePassMissionItem").AddComponent<EventSystem_BattlePassActivityMissionItem>());
            foreach (var f in row.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance))
                if (f.FieldType == typeof(Transform)) { var part = new GameObject(f.Name).transform; part.SetParent(row.transform); f.SetValue(row, part); }
            Func<string, bool> shows = part => row.transform.Find(part).gameObject.activeSelf;
            row.SetMisstionByData(first);
            Assert.True(shows("m_BattlePassCantCollectTf"));
            Assert.False(shows("m_CanCollectUiTf"));
            claim("bp1", 0);

            // The store answers unpaid: not bought, and the pass reward still can't be claimed.
            Assert.Equal((false, -1, false), buy());
            Assert.False(mission(0).m_isBattlePassActive);
            claim("bp1", 0);

            // Paid, the server's commit unlocks the pass: the first mission's pass reward is claimed once; the second
            // mission, reached later, gives both rewards in one claim; the pass is not sold twice.
            PlatformStore.SetNextPurchasePaidForTest();
            Assert.Equal((true, 0, true), buy());
            Assert.True(mission(0).m_isBattlePassActive);
            row.BattlePassActive();
            Assert.True(shows("m_CanCollectUiTf"));
            Assert.False(shows("m_BattlePassCantCollectTf"));
            Assert.Equal(ActivityMissionItemData.Status.COLLECTED, claim("bp1", 5000)._Status);
            claim("bp1", 0);
            Spin(player, 5);
            ActivityMissionItemData second = claim("bp2", 12000);
            Assert.True(second.IsBasicRewardCollected && second.IsBattlePassRewardCollected);
            Assert.Equal((false, 1, false), buy());
        }
    }
}
