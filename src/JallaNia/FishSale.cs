/*
 * Coordinates in-game purchases: it opens the sale, coin and mission pages, queues the coin, gem
 * and item amounts of each successful purchase, and settles them, normally once the purchase has
 * ended and no popup is open. Each Open method first calls InitState, which sends a pause request
 * and clears pending amounts. A successful purchase callback queues amounts and requests a coin
 * refresh; the refresh callback records the server's totals and any VIP change, and settlement
 * needs both. OnPurchaseEndEvent then checks the totals, plays the money changes, updates VIP and
 * drops items. Destory removes the buy, popup and purchase-end subscriptions the constructor adds.
 */
using ValriZo;
using DG.Tweening;
using Items;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// Not a MonoBehaviour; its callbacks come from static events and from the player system's
    /// refresh event.
    /// </summary>
    public class FishSale
    {
        /// <summary>
        /// 購買金幣Key列表
        /// </summary>
        List<double> m_BuyCoinList;
        /// <summary>
        /// 購買鑽石key列表
        /// </summary>
        List<double> m_BuyGemList;
        /// <summary>
        /// 購買道具
        /// </summary>
        Dictionary<string, int> m_ItemData = new Dictionary<string, int>();

        /// <summary>
        /// Cached once in the constructor and used for the pause request, the main player's coin,
        /// gem and VIP level, and the money playback.
        /// </summary>
        private GameSystem m_GameSystem;
        /// <summary>
        /// 判斷是否買完劑
        /// </summary>
        private bool m_IsBuyCoining;
        /// <summary>
        /// 判斷金幣Flag
        /// </summary>
        private bool m_ReceiveReflashCoinCB;
        /// <summary>
        /// 判斷VIP是否有升級
        /// </summary>
        private bool m_IsVipLvUp;
        /// <summary>
        /// VIP等級
        /// </summary>
        private int m_VipLv;
        private GetProductData m_GetProductData;

        //防呆用
        /// <summary>
        /// 剛從Server拿到的金額
        /// </summary>
        private double m_TempNewestCoin = -1;
        /// <summary>
        /// 剛從Server拿到的鑽石數
        /// </summary>
        private int m_TempNewestGem = -1;


        /// <summary>
        /// 是否正在
        /// </summary>
        private bool m_IsShowingPopWindow;
        /// <summary>
        /// 是否確認
        /// </summary>
        private bool m_IsPurchaseEnd;

        /// <summary>
        /// 是否需要更新
        /// </summary>
        private bool m_bRefalshData = false;

        enum EItemString
        {
            ts_sk_lock = 30001,
            ts_sk_violent = 30002,
            ts_sk_freeze = 30003,
            ts_sk_summon = 30004,
        }

        #region INIT
        /// <summary>
        /// 存放GameSystem,Server購買Callback
        /// </summary>
        public FishSale()
        {
            m_BuyCoinList = new List<double>();
            m_BuyGemList = new List<double>();

            // Refresh pushes always reach this object, but OnReflashCoinCB ignores them unless a
            // purchase is in progress.
            GameClient.Instance.getPlayerSystem().OnReFlashEvent += OnReflashCoinCB;

            m_GameSystem = GameClient.Instance.getGameSystem();

            //fish hunter 遊戲內特賣,成就特賣
            BuyCtrl.Instance.InitFHFlashSale();
            // Initialises the in-game flash sale and weapon sale in BuyCtrl as soon as this object
            // is created.
            BuyCtrl.Instance.InitFHWeaponSale();
            
            BuyCtrl.s_BuyProductCallback += OnBuyItemComplete;//購買
            PopUpMessageCtrl.s_OnPopupMessage += OnSalePopWindowOpen;//購買完是否打開視窗
            PurchaseManager.PurchaseEndEvent += OnPurchaseEnd;//長時間購買，離開遊戲，於回來遊戲時，收到購買結果 
        }

        /// <summary>
        /// 移除購買Callback
        /// </summary>
        public void Destory()
        {
            BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;//購買
            PopUpMessageCtrl.s_OnPopupMessage -= OnSalePopWindowOpen;//購買完是否打開視窗
            PurchaseManager.PurchaseEndEvent -= OnPurchaseEnd;//長時間購買，離開遊戲
        }

        /// <summary>
        /// Both getters return the live lists, not copies; settlement sums and clears them, so
        /// callers see them change.
        /// </summary>
        public List<double> GetBuyCoinList()
        {
            return m_BuyCoinList;
        }

        public List<double> GetBuyGemList()
        {
            return m_BuyGemList;
        }

        private void InitState()
        {
            //fish hunter send pause game to server 
            m_GameSystem.sendPauseGameRequest();

            // Every page opener resets pending purchase state here; m_IsVipLvUp and the cached
            // server totals are not reset.
            m_IsBuyCoining = false;
            m_ReceiveReflashCoinCB = false;
            m_BuyCoinList.Clear();
            m_BuyGemList.Clear();
            m_ItemData.Clear();
        }

        /// <summary>
        /// Sale
        /// </summary>
        public void InitSaleState()
        {
            // Same resets as InitState, without the pause request to the server.
            m_IsBuyCoining = false;
            m_ReceiveReflashCoinCB = false;
            m_BuyCoinList.Clear();
            m_BuyGemList.Clear();
            m_ItemData.Clear();
        }
        #endregion

        #region FLASH SALE
        /// <summary>
        /// 商店購買Gem
        /// </summary>
        public void OpenFlashSale()
        {
            // Each opener resets state first, so amounts left from an earlier unfinished purchase
            // are dropped.
            InitState();
            BuyCtrl.Instance.OpenSalePage();
        }
        #endregion

        #region ACHIEVEMENT SALE
        /// <summary>
        /// 開啟成就
        /// </summary>
        public void OpenAchievementSale()
        {
            InitState();
            BuyCtrl.Instance.PopupFHAchievementSalePage();
        }
        #endregion

        #region FHMissionRoulette
        public void OpenFHMissionRoulette()
        {
            InitState();
            BuyCtrl.Instance.PopupFHMissionRoulettePage();
        }
        #endregion

        #region IN GAME BYE COIN

        /// <summary>
        /// 遊戲內購買Coin
        /// </summary>
        /// <param name="isTacoCall">是否為Taco觸發</param>
        public void OpenInGameBuyCoin(bool isTacoCall)
        {
            InitState();

            // When called from Taco and the Taco popup check returns true, no coin panel is shown;
            // state was still reset above.
            if (isTacoCall && TacoCtrl.Instance.CheckFishHunterTacoPopUp())
            {
                return;
            }

            JSON _buyCoinMessage = new JSON();
            _buyCoinMessage["taco_call"] = isTacoCall;
            _buyCoinMessage["page"] = "coin";

            PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE, _buyCoinMessage);
        }
        #endregion

        #region IN GAME FLASH SALE
        /// <summary>
        /// 遊戲內限購
        /// </summary>
        public void OpenInGameSale()
        {
            InitState();

            // Opens the item flash sale only when BuyCtrl allows it, and marks the window open
            // until the page's close callback clears the flag.
            if (BuyCtrl.Instance.m_bCanBuyItemFalshSale)
            {
                BuyCtrl.Instance.m_bWindowIsOpen = true;

                BuyCtrl.Instance.ShowFHItemFlashSalePage(true, () =>
                {
                    BuyCtrl.Instance.m_bWindowIsOpen = false;
                });
            }
        }
        #endregion

        #region Reflash
        /// <summary>
        /// 存金額
        /// </summary>
        /// <param name="_dCoin">增加的金額</param>
        /// <param name="_dGem">增加的鑽石</param>
        /// <param name="_ItemDic">道具</param>
        public void SetReflashDate(double _dCoin, double _dGem, Dictionary<string, int> _ItemDic)
        {
            // Settles a purchase whose amounts are already known: pending lists are replaced, not
            // added to, and this flag lets the next OnReflashData run settlement directly.
            m_bRefalshData = true;

            m_IsBuyCoining = true;

            m_BuyCoinList.Clear();
            m_BuyGemList.Clear();
            m_ItemData.Clear();

            // Only positive amounts are queued, so 0 coin and 50 gem queues only the gem.
            if (_dCoin > 0)
            {
                m_BuyCoinList.Add(_dCoin);
            }

            if (_dGem > 0)
            {
                m_BuyGemList.Add(_dGem);
            }

            //道具
            foreach (KeyValuePair<string, int> item in _ItemDic)
            {
                // Add cannot meet a duplicate key here, since m_ItemData was just cleared and the
                // source dictionary's keys are unique.
                m_ItemData.Add(item.Key, item.Value);
            }

            // The refresh reply reaches OnReflashCoinCB, which records it only because
            // m_IsBuyCoining was set above.
            GameClient.Instance.getPlayerSystem().ReflashCoin(PlayerSystem.ReflashType.Buy, _dCoin, _dGem);
        }

        public void OnReflashData()
        {
            if (m_bRefalshData)
            {
                m_bRefalshData = false;

                // Unlike the purchase-end path, this does not wait for a popup to close.
                OnPurchaseEndEvent();
            }
        }
        #endregion

        #region CallBack
        /// <summary>
        /// BuyItem後Server的CallBack
        /// </summary>
        /// <param name="arkType"></param>
        /// <param name="status"></param>
        /// <param name="arkData">回傳值</param>
        /// <param name="sn"></param>
        /// <param name="www"></param>
        /// <param name="extraLocalData"></param>
        private void OnBuyItemComplete(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            // Third-party cancel or error returns before anything changes; other non-success
            // statuses also queue nothing.
            if (status == Ark.ArkClient.ResultStatus.ThirdPartyCancel ||
                    status == Ark.ArkClient.ResultStatus.ThirdPartyError)
            {
                return;
            }

            if (status == Ark.ArkClient.ResultStatus.Success)
            {
                // Set before parsing, so a success without product data still lets settlement run
                // once a refresh arrives.
                m_IsBuyCoining = true;

                JSON dataJson = arkData.ToJSON("data");
                if (dataJson != null)
                {
                    JSON gameJson = dataJson.ToJSON("game");
                    if (gameJson != null)
                    {
                        JSON productJson = gameJson.ToJSON("product_item");
                        if (productJson != null)
                        {
                            // Each amount is queued only if positive, but the refresh request is
                            // sent with both values as read.
                            if (productJson.fields.ContainsKey("coin") || productJson.fields.ContainsKey("gem"))
                            {
                                //Coin
                                double CoinKey = productJson.ToDouble("coin");
                                if (CoinKey > 0)
                                {
                                    m_BuyCoinList.Add(CoinKey);
                                }

                                //Gem
                                double GemKey = productJson.ToDouble("gem");
                                if (GemKey > 0)
                                {
                                    m_BuyGemList.Add(GemKey);
                                }

                                //Server更新金幣金額
                                GameClient.Instance.getPlayerSystem().ReflashCoin(PlayerSystem.ReflashType.Buy, CoinKey, GemKey);
                            }

                            //道具
                            List<ItemInfo> itemlist = null;

                            //存取道具DATA(本機端)
                            if (BuyCtrl.Instance.ObtainProductData != null && BuyCtrl.Instance.ObtainProductData.m_ItemDataList != null)
                            {
                                //取得道具清單
                                itemlist = BuyCtrl.Instance.ObtainProductData.m_ItemDataList;
                            }

                            // Items come from BuyCtrl's locally held product data, not from the
                            // server reply, and amounts for one item name are summed: entries of 3
                            // and 2 for the same name give 5.
                            if(itemlist != null && itemlist.Count > 0)
                            {
                                for (int id = 0; id < itemlist.Count; id++)
                                {
                                    ItemInfo item = itemlist[id];

                                    if (m_ItemData.ContainsKey(item.m_sItemName))
                                    {
                                        m_ItemData[item.m_sItemName] += item.m_DynamicData.Amount;
                                    }
                                    else
                                    {
                                        m_ItemData.Add(item.m_sItemName, item.m_DynamicData.Amount);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Server推送金錢(不會覆蓋原本資料)
        /// </summary>
        /// <param name="coin">Server的新金額</param>
        /// <param name="gem">Server的新鑽石數</param>
        /// <param name="vipLv">Server的VIP等級</param>
        private void OnReflashCoinCB(double coin, double gem, int vipLv)
        {
            // Refreshes outside a purchase are ignored, so unrelated pushes do not prepare a
            // settlement.
            if (!m_IsBuyCoining)
            {
                return;
            }
            m_ReceiveReflashCoinCB = true;
            m_TempNewestCoin = coin;
            // Gem is stored as int, so a fractional server gem count is truncated before the check
            // in settlement.
            m_TempNewestGem = (int)gem;

            // A VIP change is measured against the main player's current level and applied only at
            // settlement.
            if (m_GameSystem.getMainPlayer().vip_lv != vipLv)
            {
                m_IsVipLvUp = true;
                m_VipLv = vipLv;
            }
        }

        /// <summary>
        /// PopWindow開關
        /// </summary>
        /// <param name="isOpen"></param>
        private void OnSalePopWindowOpen(bool isOpen)
        {
            // Runs on open and close alike: the UI mask and the auto-shoot pause follow the
            // window, and each skill-loop stop event that has a subscriber is invoked.
            PlayerUIManager.Instance.OpenUIMask(isOpen);
            WeaponManager.Instance.m_bPauseAutoShoot = isOpen;

            //若有技能UI，則關閉
            if (GameClient.Instance.getSkillSystem().Event_StopLockSkillLoop != null)
            {
                GameClient.Instance.getSkillSystem().Event_StopLockSkillLoop();
            }

            if (GameClient.Instance.getSkillSystem().Event_StopViolentSkillLoop != null)
            {
                GameClient.Instance.getSkillSystem().Event_StopViolentSkillLoop();
            }


            if (GameClient.Instance.getSkillSystem().Event_StopThunderSkillLoop != null)
            {
                GameClient.Instance.getSkillSystem().Event_StopThunderSkillLoop();
            }

            //若有技能UI，則關閉
            if (GameClient.Instance.getSkillSystem().Event_StopThunderTwoSkillLoop != null)
            {
                GameClient.Instance.getSkillSystem().Event_StopThunderTwoSkillLoop();
            }

            // Settlement waits while a popup is open; closing one rechecks, so whichever comes
            // last, the close or the purchase end, triggers it.
            m_IsShowingPopWindow = isOpen;

            //正常流程
            if (!isOpen)
            {
                CheckPurchaseEnd();
            }
        }

        /// <summary>
        /// 購買結束，記住是一個callback，買兩次會呼叫兩次OnPurchaseEnd，但OnPurchaseEndEvent，依然是兩次
        /// </summary>
        private void OnPurchaseEnd(object o, System.EventArgs e)
        {
            m_IsPurchaseEnd = true;
            CheckPurchaseEnd();
        }

        /// <summary>
        /// 檢查是否可送出結算
        /// </summary>
        private void CheckPurchaseEnd()
        {
            // Both conditions are needed, and the purchase-end flag is cleared only after
            // settling, so a purchase end during an open popup is kept until the close.
            if (!m_IsShowingPopWindow && m_IsPurchaseEnd)
            {
                OnPurchaseEndEvent();
                m_IsPurchaseEnd = false;
            }
        }

        /// <summary>
        /// 購買成功後，處理獎勵
        /// </summary>
        private void OnPurchaseEndEvent()
        {
            // The buy flag is cleared first, so a second purchase end without a new successful
            // purchase settles nothing.
            if (m_IsBuyCoining)
            {
                m_IsBuyCoining = false;
                // Without a refresh reply nothing is played and only an error is logged; the
                // queued amounts stay in the lists.
                if (m_ReceiveReflashCoinCB)
                {
                    m_ReceiveReflashCoinCB = false;
                    #region 金幣
                    // GetBuyTotalCoin also empties the coin list, so it is read once per
                    // settlement.
                    double BuyTotalCoin = GetBuyTotalCoin();

                    //防呆:Server應該也要有同樣的金額，才會增加
                    if (m_TempNewestCoin != -1)
                    {
                        // Compares local coin plus the purchase with the server's total, for
                        // example 1000 + 500 against 1500. A mismatch only logs an error and
                        // resets the cached total to -1; the amount is still played below.
                        if ((m_GameSystem.getMainPlayer().coin + BuyTotalCoin) != m_TempNewestCoin)
                        {
                            Debug.LogError("InGameBuyCoin Error:PlayerCoin:" + (m_GameSystem.getMainPlayer().coin + BuyTotalCoin) + ",ServerCoin:" + m_TempNewestCoin);
                            m_TempNewestCoin = -1;
                        }
                    }
                    if (BuyTotalCoin > 0)
                    {
                        // The same total is added and, 0.3 seconds later, removed from
                        // GameSystem's money list.
                        m_GameSystem.AddMoneyToList(BuyTotalCoin, false, CreditType.None, 0f, ItemType.Coin);
                        DOVirtual.DelayedCall(0.3f, () =>
                        {
                            m_GameSystem.RemoveMoneyFromList(BuyTotalCoin, false, CreditType.None, ItemType.Coin);
                        });
                    }
                    #endregion

                    #region 鑽石
                    // Gems follow the same steps as coin, checked against the truncated int total
                    // from the refresh.
                    double BuyTotalGem = GetBuyTotalGem();
                    if (m_TempNewestGem != -1)
                    {
                        if ((m_GameSystem.getMainPlayer().gem + BuyTotalGem) != m_TempNewestGem)
                        {
                            Debug.LogError("InGameBuyCoin Error:PlayerGem:" + (m_GameSystem.getMainPlayer().gem + BuyTotalGem) + ",ServerGem:" + m_TempNewestGem);
                            m_TempNewestGem = -1;
                        }
                    }
                    if (BuyTotalGem > 0)
                    {
                        m_GameSystem.AddMoneyToList(BuyTotalGem, false, CreditType.None, 0f, ItemType.Gem);
                        DOVirtual.DelayedCall(0.3f, () =>
                        {
                            m_GameSystem.RemoveMoneyFromList(BuyTotalGem, false, CreditType.None, ItemType.Gem);
                        });
                    }
                    #endregion

                    #region VIP
                    //更新VIP等級
                    if (m_IsVipLvUp)
                    {
                        m_IsVipLvUp = false;

                        // The new VIP level is written to the main player and the seat's UI before
                        // the level-up screen is shown.
                        m_GameSystem.getMainPlayer().vip_lv = m_VipLv;

                        int iSeat = m_GameSystem.getMainPlayerSeat();
                        if (m_GameSystem.getMainPlayer() != null)
                        {
                            PlayerUIManager.Instance.GetPlayerUICtrl(iSeat).SetPlayerVIPLv(iSeat, m_VipLv);
                        }

                        // The skill-items message is sent here only when no items are pending for
                        // a drop.
                        if (m_ItemData.Count == 0)
                        {
                            //ReflashCoin，送完Ark_UP才會回來
                            GameClient.Instance.getSkillSystem().SendSkillItemsMessage();
                        }

                        PlayerUIManager.Instance.OnVIPLevelUp();
                    }
                    #endregion

                    //要額外送請求
                    if (m_ItemData.Count > 0)
                    {
                        //在買Coin後，1.丟Coin 2.發送金幣Request 3.有可能丟道具
                        DropItemManager.Instance.BuyItemDrop(m_ItemData, m_GameSystem.getMainPlayerSeat());

                        //Clear
                        m_ItemData.Clear();

                        //菜鳥場,GuideShop引導沒有購物結束(購買後呼叫)
                        if (GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.rookie)
                        {
                            // In the rookie level the end-of-purchase action runs three seconds
                            // after an item drop, but at once when no items were bought.
                            DOVirtual.DelayedCall(3, () =>
                            {
                                if (PlayerUIManager.Instance.OnPurchaseEndAction != null)
                                {
                                    PlayerUIManager.Instance.OnPurchaseEndAction();
                                }
                            });
                        }
                    }
                    else
                    {
                        //菜鳥場,GuideShop引導沒有購物結束(購買後呼叫)
                        if (GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.rookie)
                        {
                            if (PlayerUIManager.Instance.OnPurchaseEndAction != null)
                            {
                                PlayerUIManager.Instance.OnPurchaseEndAction();
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogError("Don't Receive ReflashCoinCB");
                }
            }
        }
        #endregion

        #region 輔助函式

        /// <summary>
        /// 取得購買總金額
        /// </summary>
        /// <returns></returns>
        private double GetBuyTotalCoin()
        {
            // Sums and then clears the queue: [100, 250] returns 350 and a second call returns 0.
            double TotalMoney = 0;
            for (int i = 0; i < m_BuyCoinList.Count; i++)
            {
                TotalMoney = TotalMoney + m_BuyCoinList[i];
            }
            m_BuyCoinList.Clear();
            return TotalMoney;
        }

        /// <summary>
        /// 取得購買總鑽石數
        /// </summary>
        /// <returns></returns>
        private double GetBuyTotalGem()
        {
            double TotalMoney = 0;
            for (int i = 0; i < m_BuyGemList.Count; i++)
            {
                TotalMoney = TotalMoney + m_BuyGemList[i];
            }
            m_BuyGemList.Clear();
            return TotalMoney;
        }
        #endregion
    }
}
