/*
 * Runs a flash-sale popup that loads purchasable products from the server and shows them in
 * preassigned UI groups, and also offers a rewarded video that pays coins. Start subscribes to the
 * reward and ad events and sends the sale request. The sale callback fills the product list of the
 * current flash type and then calls SetUI. A buy click starts an order through BuyCtrl along with
 * a timeout coroutine; the buy callback unsubscribes itself, stops that coroutine, and either
 * closes the page or returns it to IDLE. Ad events only set flags, which WaitVideoCallBack polls
 * once a second to re-request videos or claim the reward, and OnDestroy detaches every handler and
 * fires the close action.
 */
using UnityEngine;
using System.Collections;
using System;
using Ark;
using System.Collections.Generic;
using ValriZo;
using JallaNia;
using GoogleMobileAds.Api;

public class FH_FlashTacoSalePage : FH_FlashSaleBase {
    #region BASE_SETTING
    /////////////////////////////////////////////////////////////
    Coroutine m_WaitBuyCoroutine;
    /// <summary>
    /// Coin amount supplied by InitSet; SetUI writes it to the TV coin label only when it is above
    /// zero, so a zero amount leaves the label as authored.
    /// </summary>
    double m_dAdCoin = 0;
    /// <summary>
    /// Coins granted by the latest ad-reward reply. It is reset to zero on every reply, and
    /// OnClickCollectBtn adds it to the user's coins in the lobby state.
    /// </summary>
    double m_dRewardCoin = 0;

    System.Action m_CloseEvent;
    /// <summary>
    /// Set by OnClickCloseBtn so that a sale reply arriving after the page starts closing is
    /// ignored instead of filling UI that is being torn down.
    /// </summary>
    bool m_bCloseWindow;

    RewardAdCtrl m_RewardAdCtrl = RewardAdCtrl.Instance;
    /// <summary>
    /// Passed with the ad reward coins to PlayerUIManager.SetReFlashData in the fish hunter state.
    /// </summary>
    Dictionary<string, int> m_AdItemReward = new Dictionary<string, int>();
    public FH_FlashTacoSalePage()
    {
        
    }

    /// <summary>
    /// Needs to run before Start so that SetUI sees the ad coin amount. The close action is invoked
    /// from OnDestroy, not from the close button.
    /// </summary>
    public void InitSet(double dCoin, System.Action actionClose)
    {
        m_dAdCoin = dCoin;
        m_CloseEvent = actionClose;
    }

    /// <summary>
    /// Handlers added here are removed in OnDestroy. The BuyCtrl callback is added separately for
    /// each purchase in OnBuyProductComplete's caller, OnBuyButtonClick.
    /// </summary>
    void Start() {
        m_LoadingCircle.SetActive(true);

        PlayerUIManager.Instance.InitSaleState();
        RewardAdCtrl.Instance.m_GetRewardAdRewardEvent += GetAdRewardCallback;
        RewardBasedVideoAd.Instance.OnAdRewarded += HandleRewardBasedVideoRewarded;
        RewardBasedVideoAd.Instance.OnAdClosed += HandleRewardBasedVideoClosed;

        SendGetTacoSaleCmd();
    }

    void OnDestroy() {
        // Stops the buy timeout and video polling coroutines before the handlers are detached, so
        // neither runs against a destroyed page.
        StopAllCoroutines();

        // Covers a page destroyed while an order is still pending; removing a handler that was
        // never added has no effect on a C# event.
        BuyCtrl.s_BuyProductCallback -= OnBuyProductComplete;

        RewardAdCtrl.Instance.m_GetRewardAdRewardEvent -= GetAdRewardCallback;
        RewardBasedVideoAd.Instance.OnAdRewarded -= HandleRewardBasedVideoRewarded;
        RewardBasedVideoAd.Instance.OnAdClosed -= HandleRewardBasedVideoClosed;

        // Fired once per page lifetime, here and not in OnClickCloseBtn.
        if (m_CloseEvent != null) m_CloseEvent();
    }
    #endregion

    #region SERVER
    /// <summary>
    /// Asks for the ad taco sale event; app_id is sent only when BuyCtrl holds a non-empty one.
    /// </summary>
    void SendGetTacoSaleCmd() {
        JSON ExtraData = new JSON();
        ExtraData["pay_type"] = BuyCtrl.Instance.m_sPayType;
        if (!string.IsNullOrEmpty(BuyCtrl.Instance.m_sAppID)) {
            ExtraData["app_id"] = BuyCtrl.Instance.m_sAppID;
        }
        ExtraData["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();
        ExtraData["event"] = "fish_hunter_ad_taco";

        NetCnct.Instance.SendCmd
            (CMD.GET_FLASH_SALE, ExtraData, TacoSaleCmdCallBack, CmdData.LEVEL.NOMRAL);
    }

    /// <summary>
    /// Ignores replies after closing. A failed status or a null body only logs; a non-zero status
    /// id shows an error popup and closes the page. Products are taken in array order and capped by
    /// the UI group count, e.g. 4 products with 3 groups adds only the first 3, so product i pairs
    /// with UI group i in SetUI and OnBuyButtonClick.
    /// </summary>
    void TacoSaleCmdCallBack(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData) {
        if (m_bCloseWindow) {
            return;
        }

        if (status != Ark.ArkClient.ResultStatus.Success || cmdData == null) {
            ArkDebug.LogError("[FH_FlashTacoSalePage] Data Error : sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }

        JSON StatusObj = cmdData.ToJSON("status");
        int error_id = StatusObj.ToInt("id");
        if (error_id != 0) {
            string sErrorMessage = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED) + " " + error_id;
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, sErrorMessage);
            LogCtrl.Instance.AddErrorLog(ErrorType.CMD_ERROR, 704999);
            OnClickCloseBtn();
            return;
        }

        JSON dataObj = cmdData.ToJSON("data");
        JSON[] productJsonArray = dataObj.ToArray<JSON>("product_content");
        for (int i = 0; i < productJsonArray.Length && i < m_SaleProduct[m_iFlashType].m_UIGroupList.Count; i++) {
            ProductInfo newProductInfo = new ProductInfo();

            newProductInfo.m_sFlashSaleID = productJsonArray[i].ToString("flash_sale_id");
            newProductInfo.m_sProductID = productJsonArray[i].ToString("product_id");
            newProductInfo.m_sPayID = productJsonArray[i].ToString("pay_id");

            newProductInfo.m_sCurrencyName = productJsonArray[i].ToString("currency_id");
            newProductInfo.m_dPrice = productJsonArray[i].ToDouble("price");

            JSON baseItemObj = productJsonArray[i].ToJSON("base_item");
            // Base and total coin counts are read as ints and stored in double fields, while the
            // free-rate values are read as doubles.
            newProductInfo.m_dBaseCoins = baseItemObj.ToInt("coin");
            newProductInfo.m_iBaseVP = baseItemObj.ToInt("vip_point");

            JSON freeRateItemObj = productJsonArray[i].ToJSON("free_rate");
            newProductInfo.m_dFreeRateCoins = freeRateItemObj.ToDouble("coin");
            newProductInfo.m_dFreeRateVP = freeRateItemObj.ToDouble("vip_point");

            JSON totalItemObj = productJsonArray[i].ToJSON("total_item");
            newProductInfo.m_dTotalCoins = totalItemObj.ToInt("coin");
            newProductInfo.m_iTotalVP = totalItemObj.ToInt("vip_point");

            // Local price fields are filled only when BuyCtrl has an entry for this pay id;
            // otherwise they keep their defaults, and SetUI falls back to the server currency and
            // price.
            JSON localPriceJson = BuyCtrl.Instance.GetLocalPriceProductInfo(newProductInfo.m_sPayID);
            if (localPriceJson != null) {
                newProductInfo.m_dLocalPrice = localPriceJson.ToDouble("local_amount");
                newProductInfo.m_sLocalCurrencyName = localPriceJson.ToString("local_currency");
            }

            JSON[] bagItemArray = productJsonArray[i].ToArray<JSON>("bag_item");
            newProductInfo.m_ItemDataList = new List<Items.ItemInfo>();
            for (int j = 0; j < bagItemArray.Length; j++) {
                Items.ItemInfo AddItemData = new Items.ItemInfo(bagItemArray[j].ToString("named"), new Items.ItemInfoDynamic(bagItemArray[j]));
                newProductInfo.m_ItemDataList.Add(AddItemData);
            }

            newProductInfo.m_EventType = ProductInfo.EventKind.fish_hunter_ad_taco;

            m_SaleProduct[m_iFlashType].m_ProductInfoList.Add(newProductInfo);
        }

        SetUI();

        m_LoadingCircle.SetActive(false);
    }
    #endregion

    #region UI_SETTING
    //////////////////////////////////////////////////////////

    [SerializeField]
    UIWidgetGrid m_TVCoinGrid;
    [SerializeField]
    UILabel m_labelTVCoin;
    [SerializeField]
    UIButton m_CollectBtn;
    [SerializeField]
    UIButton m_WatchBtn;
    /// <summary>
    /// Fills group i from product i and hides the gift root of any group without a product. If the
    /// item prefab cannot be loaded, the page closes and the remaining groups are left unfilled.
    /// </summary>
    void SetUI() {
        // each product
        if (0 < m_dAdCoin) {
            m_labelTVCoin.text = m_dAdCoin.ToString("N0");
            m_TVCoinGrid.InitSize();
        }
        List<ProductUIGroup> UIGroupList = m_SaleProduct[m_iFlashType].m_UIGroupList;
        List<ProductInfo> ProducteInfoList = m_SaleProduct[m_iFlashType].m_ProductInfoList;

        for (int i = 0; i < UIGroupList.Count; i++) {
            if (i < ProducteInfoList.Count) {
                UIGroupList[i].m_ButtonEvent.SetIntClickEvent(OnBuyButtonClick);

                // coin
                if (ProducteInfoList[i].m_dTotalCoins > 0) {
                    UIGroupList[i].m_CoinLabel.text = ProducteInfoList[i].m_dTotalCoins.ToString("N0");
                    if (!UIGroupList[i].m_CoinGrid.gameObject.activeSelf) {
                        UIGroupList[i].m_CoinGrid.gameObject.SetActive(true);
                    }
                    UIGroupList[i].m_CoinGrid.InitSize();
                } else if (UIGroupList[i].m_CoinGrid.gameObject.activeSelf) {
                    UIGroupList[i].m_CoinGrid.gameObject.SetActive(false);
                }
                // vp
                UIGroupList[i].m_VpLabel.text = string.Format("VP {0:N0}", ProducteInfoList[i].m_iTotalVP);
                // price
                if (!string.IsNullOrEmpty(ProducteInfoList[i].m_sLocalCurrencyName) && ProducteInfoList[i].m_sLocalCurrencyName == "RMB") {
                    // Used only when the local currency name is exactly RMB; every other product
                    // shows the server currency and price, e.g. currency X with price 4.99 reads
                    // "X 4.99".
                    UIGroupList[i].m_PriceLabel.text = string.Format(ProducteInfoList[i].m_sLocalCurrencyName + " " + ProducteInfoList[i].m_dLocalPrice);
                } else {
                    UIGroupList[i].m_PriceLabel.text = string.Format(ProducteInfoList[i].m_sCurrencyName + " " + ProducteInfoList[i].m_dPrice);
                }

                //item
                if (ProducteInfoList[i].m_ItemDataList != null && ProducteInfoList[i].m_ItemDataList.Count > 0) {
                    // Loaded once per product that has items, before any of its icons are created.
                    GameObject itemPrefab = BundleCtrl.Instance.GetResObject("Item") as GameObject;
                    if (itemPrefab == null) {
                        OnClickCloseBtn();
                        return;
                    }
                    for (int j = 0; j < ProducteInfoList[i].m_ItemDataList.Count; j++) {
                        // Each icon is parented to the group's item grid at zero local position
                        // and scaled by the group's icon scale; Reposition afterwards lays them
                        // out.
                        Items.ItemObjCtrl item = GameObject.Instantiate(itemPrefab, UIGroupList[i].m_ItemGrid.transform).GetComponent<Items.ItemObjCtrl>();
                        item.transform.localScale = Vector3.one * UIGroupList[i].m_fIconScale;
                        item.transform.localPosition = Vector3.zero;
                        item.SetItem(ProducteInfoList[i].m_ItemDataList[j].m_StaticData, ProducteInfoList[i].m_ItemDataList[j].m_DynamicData
                            , Items.ItemObjCtrl.ClickEvent.ShowPopUpHint);
                    }
                    UIGroupList[i].m_ItemGrid.Reposition();
                }
            } else {
                UIGroupList[i].m_GiftRoot.SetActive(false);
            }
        }
    }

    #endregion

    #region BUY
    /////////////////////////////////////////////////////////////
    void OnBuyButtonClick(int iIndex) {
        // Ignores the click unless the page is IDLE and the index has a product, which blocks a
        // second order while one is pending.
        if (m_State != State.IDLE || iIndex >= m_SaleProduct[m_iFlashType].m_ProductInfoList.Count) {
            return;
        }

        // In the fish hunter state, asks the running game to pause before the order starts.
        if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER && GameClient.Instance != null) {
            GameClient.Instance.getGameSystem().sendPauseGameRequest();
        }

        // WAIT_BUY and the disabled X button hold the page open until OnBuyProductComplete decides
        // the outcome.
        m_State = State.WAIT_BUY;
        m_LoadingCircle.SetActive(true);
        m_XBtn.isEnabled = false;

        // Subscribed before SendMakeOrder so the reply cannot be missed; the handler removes
        // itself on its first call.
        BuyCtrl.s_BuyProductCallback += OnBuyProductComplete;

        ProductInfo BuyProduct = m_SaleProduct[m_iFlashType].m_ProductInfoList[iIndex];
        BuyCtrl.Instance.SendMakeOrder(BuyProduct);

        // The timer is reset before the coroutine starts, so each order gets the full wait time.
        m_waitForBuyCompleteTimer.Reset();
        m_WaitBuyCoroutine = StartCoroutine(WaitBuyCoroutine());
    }

    /// <summary>
    /// Polls every 0.1 s until the buy timer passes WaitCtrl.WaitTimeBuySpecial, then shows a
    /// client error popup. OnBuyProductComplete stops it first when a reply arrives in time. It
    /// changes no state and does not close the page.
    /// </summary>
    IEnumerator WaitBuyCoroutine() {
        WaitForSeconds WaitSecond = new WaitForSeconds(0.1f);
        while (!m_waitForBuyCompleteTimer.IsAbove(WaitCtrl.WaitTimeBuySpecial, false)) {
            yield return WaitSecond;
        }

        ErrorInfo data = new ErrorInfo(ErrorType.CLIENT_PROTECT, 999, null);
        PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE
            , data);
    }

    /// <summary>
    /// On success the page closes only when BuyCtrl has product data; otherwise it stays in
    /// WAIT_BUY. A third-party cancel returns the page to IDLE with its controls restored, and
    /// every other status closes it.
    /// </summary>
    void OnBuyProductComplete(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData) {
        BuyCtrl.s_BuyProductCallback -= OnBuyProductComplete;

        if (m_WaitBuyCoroutine != null) {
            StopCoroutine(m_WaitBuyCoroutine);
            m_WaitBuyCoroutine = null;
        }

        if (status == Ark.ArkClient.ResultStatus.Success) {
            GetProductData Data = BuyCtrl.Instance.ObtainProductData;
            if (Data != null) {
                PurchaseManager.PurchaseSuccess(Data);

                m_State = State.BUY_COMPLETE;
                OnClickCloseBtn();
            }
        } else if (status == Ark.ArkClient.ResultStatus.ThirdPartyCancel) {
            m_LoadingCircle.SetActive(false);

            m_XBtn.isEnabled = true;
            m_State = State.IDLE;
        } else {
            m_State = State.BUY_COMPLETE;
            OnClickCloseBtn();
            return;
        }
    }

    /// <summary>
    /// Locks every buy button while an ad reward is being claimed. GetAdRewardCallback unlocks them
    /// when the reply has no reward and the page is IDLE.
    /// </summary>
    void CloseGiftButton() {
        for (int i = 0; i < m_SaleProduct[m_iFlashType].m_UIGroupList.Count; i++) {
            m_SaleProduct[m_iFlashType].m_UIGroupList[i].m_BuyButton.isEnabled = false;
        }
    }
    #endregion

    #region Reward
    // Reward Ad Part
    Coroutine m_WaitVideoCallBack;
    /// <summary>
    /// Set by the ad events and consumed by WaitVideoCallBack, which clears each flag after acting
    /// on it.
    /// </summary>
    bool m_bIsVideoRewardedCallback = false;
    bool m_bIsVideoClosedCallback = false;

    /// <summary>
    /// Shows the video only when AdBanner reports one as loaded; otherwise the page closes. Both
    /// flags are cleared before Show, and any earlier poll is stopped so only one WaitVideoCallBack
    /// runs at a time.
    /// </summary>
    public void OnClickWatchBtn()
    {
        m_WatchBtn.isEnabled = false;
        if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER && GameClient.Instance != null)
        {
            GameClient.Instance.getGameSystem().sendPauseGameRequest();
        }
        m_LoadingCircle.SetActive(true);

        if (AdBanner.Instance.IsAdLoaded())
        {
            m_bIsVideoRewardedCallback = false;
            m_bIsVideoClosedCallback = false;
            RewardBasedVideoAd.Instance.Show();
        }
        else
        {
            Debug.Log("[FH_FlashTacoSalePage] OnOKBtnClick --> Reward video not loaded", Debug.PrintLevel.all);
            OnClickCloseBtn();
            return;
        }

        if (m_WaitVideoCallBack != null)
        {
            StopCoroutine(m_WaitVideoCallBack);
            m_WaitVideoCallBack = null;
        }
        m_WaitVideoCallBack = StartCoroutine(WaitVideoCallBack());
    }

    /// <summary>
    /// In the lobby state, the reward coins are added directly to the user's coin count and the top
    /// bar. In the fish hunter state, PlayerUIManager applies the data that GetAdRewardCallback
    /// stored through SetReFlashData.
    /// </summary>
    public void OnClickCollectBtn() {
        m_CollectBtn.isEnabled = false;
        if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_LOBBY) {
            if (0 < m_dRewardCoin) {
                UserData.Instance.m_dCoinNum += m_dRewardCoin;
                if (MonoSingleton<TopBarMainRoot>.Instance != null) {
                    MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBankWithPlusValue(m_dRewardCoin);
                }
            }
        } else if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER && GameLogic_Lobby.Instance != null) {
            PlayerUIManager.Instance.ReFlashData();
        }
        OnClickCloseBtn();
    }

    /// <summary>
    /// Marks the page as closed before ClickXButton so that late sale replies are ignored.
    /// </summary>
    public void OnClickCloseBtn() {
        m_bCloseWindow = true;
        ClickXButton();
    }

    /// <summary>
    /// Loops until stopped by GetAdRewardCallback's StopAllCoroutines, by a new watch click, or by
    /// OnDestroy. After a close event it requests a new video and re-enables the watch button once
    /// one is loaded. After a rewarded event it locks the X and buy buttons and asks the server for
    /// the reward.
    /// </summary>
    IEnumerator WaitVideoCallBack()
    {
        WaitForSeconds WaitSecond = new WaitForSeconds(1.0f);
        bool bKeepWait = true;
        bool bCheckVideo = false;
        while (bKeepWait)
        {
            if (m_bIsVideoClosedCallback) {
                m_bIsVideoClosedCallback = false;
                AdBanner.Instance.RequestRewardBasedVideo(AdBanner.UnitKind.FH_Taco);
                bCheckVideo = true;
                m_LoadingCircle.SetActive(false);
            }
            if (bCheckVideo && AdBanner.Instance.IsAdLoaded()) {
                bCheckVideo = false;
                m_WatchBtn.isEnabled = true;
            }
            if (m_bIsVideoRewardedCallback) {
                m_XBtn.isEnabled = false;
                CloseGiftButton();
                m_LoadingCircle.SetActive(true);
                m_bIsVideoRewardedCallback = false;
                RewardAdCtrl.Instance.SendGetRewardAdRewardCmd(AdBanner.UnitKind.FH_Taco);
            }
            yield return WaitSecond;
        }
    }

    /// <summary>
    /// A reply without a fish_taco object leaves the reward at zero and, if the page is IDLE,
    /// restores the buttons locked by WaitVideoCallBack. A reply with one stops all coroutines,
    /// swaps the watch button for collect, and keeps the coins for OnClickCollectBtn.
    /// </summary>
    void GetAdRewardCallback(JSON cmdData)
    {
        JSON rewardData = cmdData.ToJSON("fish_taco");
        m_dRewardCoin = 0;
        if (rewardData != null)
        {
            StopAllCoroutines();
            m_WatchBtn.gameObject.SetActive(false);
            m_CollectBtn.gameObject.SetActive(true);

            m_dRewardCoin = rewardData.ToDouble("reward_coin");
            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER && GameLogic_Lobby.Instance != null)
            {
                PlayerUIManager.Instance.SetReFlashData(m_dRewardCoin, 0f, m_AdItemReward);
            }

            m_LoadingCircle.SetActive(false);
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.GOOGLE_REWARD_VIDEO_REWARDED_FH_TACO);
        }
        else if (m_State == State.IDLE)
        {
            m_LoadingCircle.SetActive(false);
            m_XBtn.isEnabled = true;
            for (int i = 0; i < m_SaleProduct[m_iFlashType].m_UIGroupList.Count; i++) {
                m_SaleProduct[m_iFlashType].m_UIGroupList[i].m_BuyButton.isEnabled = true;
            }
        }
    }

    /// <summary>
    /// Both SDK handlers only set flags; the UI work happens in WaitVideoCallBack within about one
    /// second.
    /// </summary>
    void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        m_bIsVideoRewardedCallback = true;
    }

    void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        m_bIsVideoClosedCallback = true;
    }
    #endregion
}
