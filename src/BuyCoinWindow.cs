/*
 * Runs a pop-up store window with a coin-purchase tab and a pass-card tab. InitUI reads the
 * opening options (the taco_call flag and the starting page), and Start builds the tab layout.
 * Opening the coin tab subscribes ProductListCallback to BuyCtrl and requests the product list;
 * the reply fills the item rows, the VIP displays and an optional sale countdown. A buy click
 * subscribes BuyProductCallback and sends an order; a successful reply goes to PurchaseManager,
 * GetProductFinish refreshes the VIP data, and the list is requested again. OnDestroy decides
 * whether a resale pop-up opens in place of the usual closing steps.
 */
using UnityEngine;

/// <summary> 購買Coin的Window </summary>
public class BuyCoinWindow : PopUpMessageBase
{
    //讓外面可以操作計算機視窗是否開啟
    public static event VoidBoolCallBack s_ShowCallback;

    //tab 按鈕元件
    public TabButtonManager m_CoinProductTabBtnMager;

    //商品陳列的list
    public BuyCoinListItem[] m_BuyList;

    //現在 VIPInfoMono
    public VIPInfoMono m_NowVipInfo;

    //下個 VIPInfoMono
    public VIPInfoMono m_NextVipInfo;

    //選到的商品可以增加得到的VP
    public UILabel m_ItemVPLabel;

    //選到的商品可以增加到的VP就一次跳動的效果操作
    public TweenScale m_VpOncePingPong;

    //現在的VP進度條
    public UISprite m_UserVpBar;

    //選到的商品可以增加到的VP進度條
    public UISprite m_UserGainVpBar;

    /// <summary>
    /// Hidden by Start when ArgsCtrl.m_sCFUrl is empty, because OnClickBuyOther builds its web page
    /// address from that same value.
    /// </summary>
    public GameObject m_OtherTabObj;

    //已購買商品
    public UILabel m_FakePayLabel;

    //是否打開購買過視窗(發送洗程式用)
    private bool m_bIsShowRetryOrRelogin = false;

    //正在在購買中(切application後檢查用)
    private bool m_bIsBuying = false;

    //是否已買過
    private bool m_bHasBought = false;

    //是否收到收到列表訊息
    private bool m_bGetProductList = false;

    //預設開在 暴的那個商品的 index
    const int c_iDefaultIndex = 3;

    //是否要跳往VIP頁面(VIP Map)
    private bool m_bGotoVIP = false;

    //buycoin 
    private bool m_bIsTacoCall = false;

    //舊的購買按鈕
    public UIButton m_OldBuyBtn;

    //起始Message畫面
    public GameObject[] m_MessageBackgroundObjAry;

    //背景圖片放的地方
    public UITexture m_BackgroundImgTextuer;

    //倒數時間視窗
    public GameObject m_SpecSaleTimeObj;

    //倒數時間的Label
    public UILabel m_TimerLabel;

    //倒數商品的VIP
    public VIPInfoMono m_VIPSpecOffer;

    //VIPBlock的物件
    public GameObject m_VIPBlockObj;

    //符合那個 開始的商品(完全的客戶端的作弊，但也沒辦法很那首核)
    private GetProductData m_vGetProductData;

    //Tab頁面選擇按鈕
    public TabButtonManager m_TabPageTabMager;

    //買幣頁面(BuyCoinPage)
    public GameObject m_BuyCoinPage;

    //買幣頁面(PassCardPage)
    public GameObject m_PassCardPage;

    //買幣頁面(BuyGemPage)
    public GameObject m_BuyGemPage;

    //購買視窗可以對應幾個不同的視窗的種類
    public enum DEFAULT_TAB_PAGE
    {
        /// <summary>
        /// These values double as tab indexes: ChangeLayout and OnClickTabPage cast them to int to
        /// pick tab buttons and pages, so their order must match the tab manager's button list.
        /// </summary>
        BUY_COIN_PAGE, //買幣頁面
        PASS_CARD_PAGE, //通行證頁面
        /// <summary>
        /// ChangeLayout writes this value after it has opened the starting page. It matches no case
        /// in OnClickTabPage, so passing it there only sets m_NowPage and stops the timer.
        /// </summary>
        NONE = 999,
    }

    /// <summary>
    /// InitUI sets this from the "page" field: "pass_card" picks PASS_CARD_PAGE and any other value
    /// picks BUY_COIN_PAGE. When the field is absent, the inspector value is kept.
    /// </summary>
    public DEFAULT_TAB_PAGE m_DEFAULT_TAB_PAGE;

    //UI佈局表現
    private UserData m_userData = UserData.Instance;

    /// <summary>
    /// Stays true until the first ProductListCallback. That first reply sets the VP bar and the
    /// top-bar coin bank; later replies re-run OnSelectItem for the current selection.
    /// </summary>
    private bool m_bIsFirstOpen = true;

    /// <summary>
    /// Holds the special-sale picture name, its texture and the remaining seconds used by
    /// ProcessingBackground and InvokeTimer. The seconds live in the controller, not in this
    /// window.
    /// </summary>
    private BuyCtrl m_Ctrl = BuyCtrl.Instance;

    /// <summary>
    /// Its _bShowPassCard flag decides whether the pass-card tab button shows in landscape. Its
    /// m_bIsLobbyProcess flag changes what OnDestroy does.
    /// </summary>
    private PassCardCtrl m_PassCardCtrl = PassCardCtrl.Instance;

    //倒數時間的格式配置
    private string m_sTimeFormat = "{0:0}d:{1:00}h:{2:00}m:{3:00}s";

    //選擇調正
    private float[] m_BuyItemPosAry = new float[] { -335, -247, -158, -69, 21, 111 };

    /// <summary>
    /// Vertical positions used when the special-sale background is shown; m_BuyItemPosAry is used
    /// otherwise. Entry i places m_BuyList[i], and rows past the array length are not moved.
    /// </summary>
    private float[] m_BuyItemSpecPosAry = new float[] { -323, -238, -149, -62.7f, 25, 112.8f };

    // 所有盤面佈局集合
    public GameObject[] m_LayoutGobjAry;

    /// <summary>
    /// Indexes into m_LayoutGobjAry. ChangeLayout reads the first four, so the inspector array must
    /// list its objects in this order.
    /// </summary>
    private enum LAYOUT_GOBJ
    {
        TAB_PAGE_BTN = 0,
        TAB_PAGE_BTN_BG,
        FRAME_NORMAL,
        FRAME_TABPAGE,
        BUYCOIN_PAGE,
        PASSCARD_PAGE,
        BUYCOIN_PAGE_BG,
        BUYCOIN_PAGE_VIPSPECIAL_TEXT,
        BUYCOIN_PAGE_NOISE,
        BUY_GEM_PAGE,
        BUY_GEM_PAGE_BG,
        BUY_GEM_PAGE_NOISE,
    }
    public enum LAYOUT_TYPE
    {
        NORMAL,
        TABPAGE
    }

    /// <summary>
    /// Shows "points / maximum" as built by GetVipPointLabelText. It is refreshed after each
    /// product list reply and after each purchase.
    /// </summary>
    public UILabel m_VipPointLabel;

    /// <summary>
    /// InitUI hides this in the fish-hunter state, and the pass-card tab hides it too. The coin tab
    /// shows it again outside the fish-hunter state.
    /// </summary>
    public Transform m_MysteryStoreBtn;

    private DEFAULT_TAB_PAGE m_NowPage;

    /// <summary>
    /// Set once InvokeTimer has counted at least one second. When the time then reaches zero, this
    /// flag separates "sale ended, disable buying" from "no sale running, hide the countdown".
    /// </summary>
    private bool m_isShowTimer = false;

    /// <summary>
    /// Set by ClickMysteryStoreBtn so that OnDestroy skips the resale pop-up when the window closes
    /// to open the mystery store.
    /// </summary>
    private bool m_bIsMysteryStoreClose = false;

    /// <summary>
    /// True from the moment OnBuyBtnClick sends an order until BuyProductCallback handles the
    /// reply.
    /// </summary>
    public bool IsBuying { get { return m_bIsBuying; } }

    /// <summary>初始化UI</summary>
    public void InitUI(JSON jsonJS)
    {
        // Without options the method returns early: the taco_call flag, the default page, the
        // store-button state and the flash-sale request all keep their previous state.
        if (jsonJS == null)
        {
            Debug.LogError("InitUI jsonJS == null");
            return;
        }

        // This flag later tags the fish-hunter logs, goes with the order, and limits the resale
        // pop-up. It is sent here as 1 or 0.
        m_bIsTacoCall = jsonJS.ToBoolean("taco_call");

        // The default tab is only overridden when the "page" key is present.
        if (jsonJS.fields.ContainsKey("page"))
        {
            if (jsonJS.ToString("page") == "pass_card")
            {
                m_DEFAULT_TAB_PAGE = DEFAULT_TAB_PAGE.PASS_CARD_PAGE;
            }
            else
            {
                m_DEFAULT_TAB_PAGE = DEFAULT_TAB_PAGE.BUY_COIN_PAGE;
            }
        }
        //------------------------------------------------------------------------------
        //在魚機內沒有抽獎介面
        if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
        {
            if (m_MysteryStoreBtn != null)
            {
                //抽獎介面
                SetGameobjectActive(m_MysteryStoreBtn.gameObject, false);
            }
        }
        else
        {
            if (m_MysteryStoreBtn != null)
            {
                //抽獎介面
                SetGameobjectActive(m_MysteryStoreBtn.gameObject, true);
            }
        }
        // Requests basic_sale flash-sale data with an empty id, passing the taco_call flag as 1 or
        // 0.
        BuyCtrl.Instance.SendFlashSalePopUp(string.Empty, ProductInfo.EventKind.basic_sale, m_bIsTacoCall ? 1 : 0);
    }

    /// <summary>
    /// 改變頁面佈局 EX:Tab頁面佈局、一般頁面佈局
    /// </summary>
    /// <param name="_STORE_LAYOUT_TYPE">The store layout type.</param>
    private void ChangeLayout(LAYOUT_TYPE _STORE_LAYOUT_TYPE = LAYOUT_TYPE.TABPAGE)
    {
        // Applies the tab-page arrangement: the tab buttons and their background are shown, and
        // the normal frame is swapped for the tab frame.
        SetGameobjectActive(m_LayoutGobjAry[(int)LAYOUT_GOBJ.TAB_PAGE_BTN], true);
        SetGameobjectActive(m_LayoutGobjAry[(int)LAYOUT_GOBJ.TAB_PAGE_BTN_BG], true);
        SetGameobjectActive(m_LayoutGobjAry[(int)LAYOUT_GOBJ.FRAME_NORMAL], false);
        SetGameobjectActive(m_LayoutGobjAry[(int)LAYOUT_GOBJ.FRAME_TABPAGE], true);
        // The pass-card tab button is only switched on or off in landscape; in portrait it keeps
        // the state it already had.
        if(m_PassCardCtrl._bShowPassCard)
        {   
            if(ScreenCtrl.Instance.IsScreenLandscape)
            {
                SetGameobjectActive(m_TabPageTabMager.m_TabButtonList[(int)DEFAULT_TAB_PAGE.PASS_CARD_PAGE].gameObject,true);
            }
        }
        else
        {
            if(ScreenCtrl.Instance.IsScreenLandscape)
            {
                SetGameobjectActive(m_TabPageTabMager.m_TabButtonList[(int)DEFAULT_TAB_PAGE.PASS_CARD_PAGE].gameObject,false);
            }
        }
        // Moves the tab manager to the starting page, then opens that page's content directly with
        // _isInit true.
        m_TabPageTabMager.GoIndex((int)m_DEFAULT_TAB_PAGE, false, false);
        OnClickTabPage((int)m_DEFAULT_TAB_PAGE, true);
        // Resetting to NONE means the starting page requested through InitUI is used once.
        m_DEFAULT_TAB_PAGE = DEFAULT_TAB_PAGE.NONE;
    }

    /// <summary>
    /// 取得商品列表
    /// </summary>
    private void SendProductList()
    {
        // Cleared so that GetProductFinish can tell a list reply is still pending. The handler is
        // subscribed before the request is sent so that the reply reaches ProductListCallback,
        // which then unsubscribes itself.
        m_bGetProductList = false;
        BuyCtrl.s_ProductListCallback += ProductListCallback;
        BuyCtrl.Instance.SendProductList();
        // Calls this class's own version, which turns the black screen block off while the loading
        // block is on. ProductListCallback reverses both.
        ShowLoadingScreenBlock(true);
    }

    /// <summary>
    /// 開啟時取得ReSale資訊，並通知外面視窗已開啟
    /// </summary>
    private void Awake()
    {
        // Requests resale info as soon as the window is created, so that BuyCtrl.s_ReSaleInfo can
        // be filled before OnDestroy reads it. Listeners then learn that the window is open.
        BuyCtrl.Instance.SendGetReSale();
        if (s_ShowCallback != null)
        {
            s_ShowCallback.Invoke(true);
        }

        // The root scale tween is switched off here. Unity runs OnEnable after Awake on an active
        // object, and OnEnable switches the tween back on.
        TweenScale tween = m_UIRoot.GetComponent<TweenScale>();
        if (tween != null)
        {
            tween.enabled = false;
        }
    }

    /// <summary>
    /// 讓換幣視窗出現時隱藏其他視窗
    /// </summary>
    private void OnDestroy()
    {
        // The resale pop-up opens only when all of these hold: the window is not closing for the
        // mystery store, resale is enabled, nothing was bought, and the VIP window was not opened.
        // Returning here skips releasing the black block and the "closed" notification.
        if (!m_bIsMysteryStoreClose && BuyCtrl.s_ReSaleInfo.enable && !m_bHasBought && !m_bGotoVIP)
        {
            // With taco_call set, resale also needs ArgsCtrl.m_isTacoCallBuyCoinCallResale. During
            // a pass-card lobby process the resale pop-up is skipped.
            if (!m_bIsTacoCall || (m_bIsTacoCall && ArgsCtrl.Instance.m_isTacoCallBuyCoinCallResale))
            {
                if (!m_PassCardCtrl.m_bIsLobbyProcess)
                {
                    PopUpResale();
                    return;
                }
            }
        }
        // When leaving for the VIP window, the black block release and the false notification are
        // skipped.
        if (!m_bGotoVIP)
        {
            ShowBlackScreenBlock(false);

            if (s_ShowCallback != null)
            {
                s_ShowCallback.Invoke(false);
            }
        }
        if (m_PassCardCtrl.m_bIsLobbyProcess)
        {
            // The flag is cleared before the continuation runs, so the continuation sees the lobby
            // process as finished.
            m_PassCardCtrl.m_bIsLobbyProcess = false;

            if (m_PassCardCtrl.OnLobbyCheckPassCardProcess != null)
            {
                m_PassCardCtrl.OnLobbyCheckPassCardProcess();
            }
        }
    }

    /// <summary>彈出 reSalePage </summary>
    private void PopUpResale()
    {
        FlashSaleInfo reSaleInfo = BuyCtrl.s_ReSaleInfo;
        var uiReSalePage = PopUpMessageCtrl.ShowFlashSalePopUpMessage( PopUpMessageCtrl.ToolPanelType.FLASH_SALE_MESSAGE, reSaleInfo, true, false );
        FlashSalePage reSaleCtrl = uiReSalePage.GetComponent<FlashSalePage>();

        if (reSaleInfo != null)
        {
            //就是讓reSale裡看的到的次數
            if (reSaleInfo.total_number > 0)
            {
                // The count shown on the resale page is total_number when it is positive,
                // otherwise left_number. For example, total 5 shows 5, while total 0 with left 2
                // shows 2.
                reSaleCtrl.ResetCanBuyNumber(reSaleInfo.total_number);
            }
            else
            {
                reSaleCtrl.ResetCanBuyNumber(reSaleInfo.left_number);
            }

            //設定時間
            reSaleCtrl.ResetCountDownTime(reSaleInfo.left_time);

            if (reSaleInfo.product_content != null)
            {
                // The layout is only chosen when the resale carries product content; otherwise the
                // page keeps its own layout.
                reSaleCtrl.Layout = BuyCtrl.GetFlashSaleLayoutType( reSaleInfo );
            }
        }
        else
        {
            Debug.LogError("[CreateFlashSalePage]  ReSalePageCtrl is null");
        }
    }

    #region 生命週期相關

    private void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        StartSound();
        ShowUIRoot(true);

        // Hides the other-payment tab when no web billing address is configured.
        if (string.IsNullOrEmpty(ArgsCtrl.Instance.m_sCFUrl))
        {
            if (m_OtherTabObj != null)
            {
                SetGameobjectActive(m_OtherTabObj, false);
            }
        }

        if (m_FakePayLabel != null)
        {
            m_FakePayLabel.text = string.Empty;
        }

        // Builds the tab layout, which opens the starting page. On the coin tab this also requests
        // the product list.
        ChangeTabPageLayour();

        // log
        if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
        {
            // Fish-hunter logs carry "TacoCall" as extra data when the window was opened through
            // taco_call.
            string eo = m_bIsTacoCall ? "TacoCall" : string.Empty;
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_BUY_COIN_WINDOW_OPEN, eo, string.Empty);
        }
        else
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.VIEW_PAYMENT_SCREEN, string.Empty, string.Empty);
        }
    }

    // s>按下VIP按钮
    public void OnVIPBtnClick() //goto VIP window
    {
        JSON jsonJS = new JSON();
        // The VIP window gets isfrombuywindow set to true. m_bGotoVIP is set before closing so
        // that OnDestroy skips both the resale pop-up and the closing notifications.
        jsonJS.fields.Add("isfrombuywindow", true);
        PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.VIP_ALL_INFO_MESSAGE, jsonJS, true, false, false);

        // Close Dialog
        m_bGotoVIP = true;
        // This calls the base close directly, so this class's ClickXButton, with its close logs
        // and taco-process reset, does not run.
        base.ClickXButton(null);
    }

    public void OnBuyBtnClick()
    {
        Debug.Log("OnBuyBtnClick", Debug.PrintLevel.all);
        // If the store is not initialised, the player only sees an error message; no order is sent
        // and no callback is subscribed.
        if (!BuyCtrl.Instance.IsStoreInited)
        {
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, Txt.ERROR_CHECK_PAYMENT, Txt.OK, null, null, false, true);
            return;
        }

        if (m_CoinProductTabBtnMager != null)
        {
            // Subscribed before the order goes out. BuyProductCallback unsubscribes itself when
            // the reply arrives.
            BuyCtrl.s_BuyProductCallback += BuyProductCallback;

            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
            {
                string eo = m_bIsTacoCall ? "TacoCall" : string.Empty;
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_BUY_COIN_WINDOW_BUY, eo, string.Empty);
            }
            else
            {
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_ON_BUY_COINS_ON_PAYMENT_SCREEN, string.Empty, string.Empty);
            }
            // The coin tab's current index is sent as the product index. This relies on the tab
            // order matching BuyCtrl.s_CoinProductList, which ProductListCallback copies into the
            // rows by the same index.
            int iSelect = m_CoinProductTabBtnMager.GetNowSelect();
            BuyCtrl.Instance.SendMakeOrder(ProductInfo.Type.Coin, iSelect, m_bIsTacoCall);

            // m_bIsBuying lets BuyProductCallback accept the reply. The loading block stays on
            // until that reply arrives.
            m_bIsBuying = true;
            ShowBlackScreenBlock(false);
            base.ShowLoadingScreenBlock(true);
        }
        else
        {
            Debug.LogError("m_TabButtonManager == null");
        }
    }

    //直接按購買不讓玩家看到商品
    public void OnClickBuyBtn_0()
    {
        // Each shortcut button updates the VP preview, moves the coin tab to its index and then
        // buys. GoIndex must come before OnBuyBtnClick, because the order reads GetNowSelect.
        OnSelectItem(0);
        m_CoinProductTabBtnMager.GoIndex(0, true, false);
        OnBuyBtnClick();
    }

    //直接按購買不讓玩家看到商品
    public void OnClickBuyBtn_1()
    {
        OnSelectItem(1);
        m_CoinProductTabBtnMager.GoIndex(1, true, false);
        OnBuyBtnClick();
    }

    //直接按購買不讓玩家看到商品
    public void OnClickBuyBtn_2()
    {
        OnSelectItem(2);
        m_CoinProductTabBtnMager.GoIndex(2, true, false);
        OnBuyBtnClick();
    }

    //直接按購買不讓玩家看到商品
    public void OnClickBuyBtn_3()
    {
        OnSelectItem(3);
        m_CoinProductTabBtnMager.GoIndex(3, true, false);
        OnBuyBtnClick();
    }

    //直接按購買不讓玩家看到商品
    public void OnClickBuyBtn_4()
    {
        OnSelectItem(4);
        m_CoinProductTabBtnMager.GoIndex(4, true, false);
        OnBuyBtnClick();
    }

    //直接按購買不讓玩家看到商品
    public void OnClickBuyBtn_5()
    {
        OnSelectItem(5);
        m_CoinProductTabBtnMager.GoIndex(5, true, false);
        OnBuyBtnClick();
    }

    //處理特殊訊息效果(倒數時間、背景、VIP文字)
    void ProcessoingMsgSpecEffect()
    {
        //設定文字資訊
        switch (LanguageCtrl.Instance._LanguageType)
        {
            // The countdown format is chosen per language; the English case and the default case
            // are the same. Arguments are days, hours, minutes and seconds.
            case LanguageCtrl.LanguageType.ENGLISH:
                m_sTimeFormat = "{0:0}d:{1:00}h:{2:00}m:{3:00}s";
                break;
            case LanguageCtrl.LanguageType.CHINESE_T:
                m_sTimeFormat = "{0:0}天:{1:00}時:{2:00}分:{3:00}秒";
                break;
            case LanguageCtrl.LanguageType.CHINESE_S:
                m_sTimeFormat = "{0:0}天:{1:00}时:{2:00}分:{3:00}秒";
                break;
            default:
                m_sTimeFormat = "{0:0}d:{1:00}h:{2:00}m:{3:00}s";
                break;
        }

        //處理背景
        ProcessingBackground();

        //弄倒數時間
        InvokeTimer();

        //刷新特化VIP文字(怪文字)
        if (m_VIPSpecOffer != null)
        {
            // Builds the special-offer text from the player's VIP level label, a space in English
            // only, and the offer text.
            m_VIPSpecOffer.ChangeVIPLv(m_userData.m_iVIPLv);
            string _strPostfix = (LanguageCtrl.LanguageType.ENGLISH == LanguageCtrl.Instance._LanguageType) ? " " : string.Empty;
            string _strText = MultLang.GetText(MultLangSet.Comm, VIPInfoMono.GetVipLabel(m_userData.m_iVIPLv)) + _strPostfix + MultLang.GetText(MultLangSet.Comm, Txt.BUY_COIN_SPEC_OFFER);
            m_VIPSpecOffer.ChangeVipLabel(_strText);
        }
    }

    //處理背景
    private void ProcessingBackground()
    {
        //限制USER必需要是橫向且有圖檔
        if (ScreenCtrl.Instance.IsScreenPortrait)
        {
            // In portrait the method returns at once, so the row positions and the background
            // texture keep their current values.
            return;
        }

        // The special background needs both a non-empty picture name and a loaded texture.
        bool _bIsCanRainbow = false;
        if (m_Ctrl != null && string.IsNullOrEmpty(m_Ctrl.sPicName) == false && m_Ctrl.SpecSaleTexture != null)
        {
            _bIsCanRainbow = true;
        }

        if (m_MessageBackgroundObjAry != null && m_MessageBackgroundObjAry.Length > 0)
        {
            for (int i = 0; i < m_MessageBackgroundObjAry.Length; ++i)
            {
                if (m_MessageBackgroundObjAry[i] != null)
                {
                    // The default message backgrounds are hidden exactly when the special picture
                    // is used.
                    m_MessageBackgroundObjAry[i].SetActive(!_bIsCanRainbow);
                }
            }
            //伺服端要求需要切換圖檔
            if (_bIsCanRainbow)
            {
                // Rows are moved to the special layout only inside the background-array check;
                // with an empty array the rows are not moved at all.
                for (int i = 0; i < m_BuyList.Length; ++i)
                {
                    if (m_BuyList[i] != null && i < m_BuyItemSpecPosAry.Length)
                    {
                        m_BuyList[i].transform.localPosition = new Vector2(0, m_BuyItemSpecPosAry[i]);
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_BuyList.Length; ++i)
                {
                    if (m_BuyList[i] != null && i < m_BuyItemPosAry.Length)
                    {
                        m_BuyList[i].transform.localPosition = new Vector2(0, m_BuyItemPosAry[i]);
                    }
                }
            }
        }

        if (m_BackgroundImgTextuer != null)
        {
            // Assigns whatever SpecSaleTexture holds, including null. The fixed 1415×900 size and
            // the offset are applied either way.
            m_BackgroundImgTextuer.mainTexture = m_Ctrl.SpecSaleTexture;
            m_BackgroundImgTextuer.width = 1415;
            m_BackgroundImgTextuer.height = 900;

            // 因為寬高比不對,所以調整位置
            m_BackgroundImgTextuer.transform.localPosition = new Vector2(-7, 1);
        }
    }

    /// <summary>
    /// 計時顯示時間
    /// </summary>
    public void InvokeTimer()
    {
        // Self-scheduling one-second countdown. CancelInvoke keeps only one pending call even when
        // this method is started again. Starting from 3: the label shows 2, then 1, then 0, and
        // the next call sees 0, turns the label red and disables buying.
        CancelInvoke("InvokeTimer");
        int iTime = m_Ctrl.iSpecSaleLeftTime;
        if (iTime > 0)
        {
            m_isShowTimer = true;
            iTime--;
            Invoke("InvokeTimer", 1);
            // The decremented value is written back to BuyCtrl, so the remaining time carries over
            // when the window closes and opens again.
            m_Ctrl.iSpecSaleLeftTime = iTime;
            SetTimerLabel(iTime);

            //看是否需要移動位置
            m_VIPBlockObj.transform.localPosition = ScreenCtrl.Instance.IsScreenLandscape ? new Vector3(253, 146.8f, 0) : new Vector3(147, 244, 0);

            //如果圖片被清掉,重新處理背景
            if (m_BackgroundImgTextuer != null && m_BackgroundImgTextuer.mainTexture == null)
            {
                bool _bIsCanRainbow = false;
                if (m_Ctrl != null && string.IsNullOrEmpty(m_Ctrl.sPicName) == false)
                {
                    _bIsCanRainbow = true;
                }

                if (_bIsCanRainbow)
                {
                    if (m_Ctrl.SpecSaleTexture != null)
                    {
                        ProcessingBackground();
                    }
                }
            }
        }
        else
        {
            //已经成功计时了,设区
            if (m_isShowTimer)
            {
                //倒数计时颜色变红
                if (m_TimerLabel != null)
                {
                    m_TimerLabel.color = Color.red;
                }

                //所有购买按钮关闭
                AllBuyBtnOff();
            }
            //很明显倒数计时没启用,把东西移除
            else
            {
                // With no countdown, the timer object is hidden and the VIP block moves up into
                // the freed space.
                m_SpecSaleTimeObj.SetActive(false);
                m_VIPBlockObj.transform.localPosition = ScreenCtrl.Instance.IsScreenLandscape ? new Vector3(253, 173, 0) : new Vector3(147, 271, 0);
            }
        }
    }

    //關閉所有購買按鈕
    void AllBuyBtnOff()
    {
        // Disables the buy button of each listed row, plus the older single buy button.
        for (int i = 0; i < m_BuyList.Length; ++i)
        {
            if (m_BuyList[i].m_BuyButton != null)
            {
                BaseFunc.SetButtonEnble(m_BuyList[i].m_BuyButton, false);
            }
        }

        if (m_OldBuyBtn != null)
        {
            BaseFunc.SetButtonEnble(m_OldBuyBtn, false);
        }
    }

    /// <summary>
    /// 設定倒數計時器的Label
    /// </summary>
    /// <param name="_iTime"></param>
    void SetTimerLabel(int _iTime)
    {
        string _sTimeText = getTimeString(_iTime);
        if (m_TimerLabel != null)
        {
            MultLang.SetLabel(m_TimerLabel, _sTimeText);
        }
    }

    /// <summary>
    /// 用來做倒數時間顯示的字串
    /// </summary>
    /// <param name="iTime"></param>
    /// <returns></returns>
    string getTimeString(int iTime)
    {
        // Negative input is shown as zero.
        if (iTime < 0)
            iTime = 0;

        int iSec;
        int iMin;
        int iHour;
        int iDay;
        // Splits seconds into days, hours, minutes and seconds. For example, 90061 gives 1 second,
        // then 1501 minutes gives 1 minute, then 25 hours gives 1 hour and 1 day, shown as
        // "1d:01h:01m:01s".
        iSec = iTime % 60;
        iTime = iTime / 60;
        iMin = iTime % 60;
        iTime = iTime / 60;
        iHour = iTime % 24;
        iDay = iTime / 24;

        return string.Format(m_sTimeFormat, iDay, iHour, iMin, iSec);
    }

    /// <summary>
    /// 更快選到的商品
    /// </summary>
    /// <param name="iSelect">I select.</param>
    public void OnSelectItem(int iSelect)
    {

        // Out-of-range indexes change nothing.
        if (iSelect < BuyCtrl.s_CoinProductList.Count)
        {
            m_ItemVPLabel.text = "+" + BuyCtrl.s_CoinProductList[iSelect].m_iTotalVP;
            m_VpOncePingPong.Play();
            m_UserVpBar.fillAmount = m_userData.m_fVPRate;
            // The gain bar is the current VP rate plus the product's VP divided by the interval.
            // The float cast avoids integer division: a rate of 0.4 with 50 VP and an interval of
            // 250 gives 0.4 + 0.2 = 0.6.
            m_UserGainVpBar.fillAmount = m_userData.m_fVPRate + ((float)BuyCtrl.s_CoinProductList[iSelect].m_iTotalVP / m_userData.m_iVPInterval);
        }
    }

    // Callback
    //----------------------------------------------------------------------
    /// <summary>
    /// 下載完Ark Com,顯示商品列表
    /// </summary>
    /// <param name="sArkType">S ark type.</param>
    /// <param name="status">Status.</param>
    /// <param name="cmdData">Cmd data.</param>
    /// <param name="sSN">S s.</param>
    /// <param name="www">Www.</param>
    /// <param name="extraLocalData">Extra local data.</param>
    public void ProductListCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN,
            Ark.ArkConnModule www, JSON extraLocalData)
    {
        // Unsubscribes first, so one request is handled once, and marks the list as received for
        // GetProductFinish.
        BuyCtrl.s_ProductListCallback -= ProductListCallback;
        m_bGetProductList = true;

        ShowBlackScreenBlock(true);
        base.ShowLoadingScreenBlock(false);

        // On an empty list the method returns after the loading block is removed, leaving the
        // rows, the VIP displays and the countdown untouched.
        if ((BuyCtrl.s_CoinProductList == null) || (BuyCtrl.s_CoinProductList.Count <= 0))
        {
            return;
        }
        // Fills rows up to the smaller of the row count and the product count; extra rows keep old
        // data.
        for (int i = 0; i < m_BuyList.Length && i < BuyCtrl.s_CoinProductList.Count; i++)
        {
            m_BuyList[i].updateData(BuyCtrl.s_CoinProductList[i]);
        }


        m_NowVipInfo.ChangeVIPLv(m_userData.m_VIPInfo.m_iVIPLv);
        m_NextVipInfo.ChangeVIPLv(m_userData.m_VIPInfo.m_iVIPNextLv);

        if (m_bIsFirstOpen)
        {
            m_bIsFirstOpen = false;
            m_UserVpBar.fillAmount = m_userData.m_fVPRate;

            // Only the first reply updates the top-bar coin bank.
            MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBank(m_userData.m_dCoinNum, false);
        }
        else
        {
            OnSelectItem(m_CoinProductTabBtnMager.GetNowSelect());
        }

        //處理惡搞訊息效果(VIP等)
        ProcessoingMsgSpecEffect();
        m_VipPointLabel.text = GetVipPointLabelText();
    }

    /// <summary>
    /// 拿到商品後把Callback取消
    /// </summary>
    /// <param name="sArkType">S ark type.</param>
    /// <param name="status">Status.</param>
    /// <param name="cmdData">Cmd data.</param>
    /// <param name="sSN">S s.</param>
    /// <param name="www">Www.</param>
    /// <param name="extraLocalData">Extra local data.</param>
    public void BuyProductCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN,
            Ark.ArkConnModule www, JSON extraLocalData)
    {
        Debug.Log("BuyCoinWindow BuyProductCallback", Debug.PrintLevel.all);
        // Unsubscribes even when the reply is ignored. Replies that arrive when no purchase is
        // pending are dropped.
        BuyCtrl.s_BuyProductCallback -= BuyProductCallback;
        if (!m_bIsBuying) return; // 防止連續購買

        // Clears the taco process once a buy reply is accepted, whatever its outcome.
        TacoCtrl.Instance.m_bIsTacoProcess = false; //Taco Call 處理完畢

        m_bIsBuying = false;
        ShowBlackScreenBlock(true);
        base.ShowLoadingScreenBlock(false);

        // On a third-party cancel or error the UI is restored and the method returns; nothing is
        // marked as bought, so the resale pop-up can still open on close.
        if (status == Ark.ArkClient.ResultStatus.ThirdPartyCancel || status == Ark.ArkClient.ResultStatus.ThirdPartyError)
        {
            return;
        }

        // GetProductFinish is subscribed before the purchase result is passed on, and it
        // unsubscribes itself when it runs.
        GetProductMessage.s_GetProductFinishCallback += GetProductFinish;

        // Kept in a field because GetProductFinish later reads it to update the VIP displays.
        m_vGetProductData = BuyCtrl.Instance.ObtainProductData;

        if (m_vGetProductData != null)
        {
            m_vGetProductData.m_bIsTaco = m_bIsTacoCall;
            PurchaseManager.PurchaseSuccess(m_vGetProductData, null);

            //成功Clone儲存資料的GetProductData並且存成 PurgitoryManager 的結構 m_PurgitoryProduct
            //並且發送噴獎勵卡的 Log
            SendProductList();

            // Marks the purchase so that OnDestroy will not offer the resale pop-up.
            m_bHasBought = true;
        }
    }
    //----------------------------------------------------------------------    

    // method
    //----------------------------------------------------------------------
    private string GetVipPointLabelText()
    {
        string strLeft = m_userData.m_iVPNum.ToString();
        // A negative maximum falls back to ArgsCtrl's maximum. For example, 120 points with a
        // maximum of -1 and an ArgsCtrl maximum of 500 gives "120 / 500".
        string strRight = m_userData.m_iVPMax < 0 ? ArgsCtrl.Instance.m_iMaxVPPoint.ToString() : m_userData.m_iVPMax.ToString();
        return strLeft + " / " + strRight;
    }
    public void ShowLoadingScreenBlock(bool _bIsOn)
    {
        // The black block is always set opposite to the loading block.
        ShowBlackScreenBlock(!_bIsOn);
        base.ShowLoadingScreenBlock(_bIsOn);
    }
    /// <summary>
    /// 獲得商品處理完成後，判斷是否ListSend
    /// </summary>
    /// <param name="bVIPUp">If set to <c>true</c> b VIP up.</param>
    private void GetProductFinish(bool bVIPUp)
    {
        // If VIP went up, the list is fetched again. Otherwise, if a list is already here, only
        // the VP preview is refreshed. While a list is pending, the loading block stays on.
        GetProductMessage.s_GetProductFinishCallback -= GetProductFinish;

        //表示 VIP資料 處理完了，將GetProductionData的值丟進 VIPInfoMono
        UpdateVIPLv(m_vGetProductData);
        if (bVIPUp)
        {
            SendProductList();
        }
        else if (m_bGetProductList)
        {
            OnSelectItem(m_CoinProductTabBtnMager.GetNowSelect());
        }

        if (!m_bGetProductList)
        {
            ShowBlackScreenBlock(false);
            base.ShowLoadingScreenBlock(true);
        }

        m_VipPointLabel.text = GetVipPointLabelText();
    }

    public void UpdateVIPBarAndLabel(GetProductData vGetProductData)
    {
        //表示 VIP資料 處理完了，將GetProductionData的值丟進 VIPInfoMono
        UpdateVIPLv(m_vGetProductData);
        m_VipPointLabel.text = GetVipPointLabelText();
    }

    private void UpdateVIPLv(GetProductData vGetProductData)
    {
        // A null argument leaves the VIP displays and the VP bar unchanged.
        if (vGetProductData == null)
        {
            return;
        }
        // After a VIP level-up, the data's next-VIP entry becomes the displayed current level.
        if (vGetProductData.m_bIsVIPUp)
        {
            m_NowVipInfo.ChangeVIPLv(vGetProductData.m_nextVIP.m_iVIPLv);
            m_NextVipInfo.ChangeVIPLv(vGetProductData.m_nextVIP.m_iVIPNextLv);
        }
        else
        {
            m_NowVipInfo.ChangeVIPLv(vGetProductData.m_nowVIP.m_iVIPLv);
            m_NextVipInfo.ChangeVIPLv(vGetProductData.m_nowVIP.m_iVIPNextLv);
        }
        m_UserVpBar.fillAmount = m_userData.m_fVPRate;
    }
    //----------------------------------------------------------------------    

    // InputEvent
    //----------------------------------------------------------------------
    /// <summary>
    /// 按Buy Other按鈕
    /// </summary>
    public void OnClickBuyOther()
    {
        string sUrl = ArgsCtrl.Instance.m_sCFUrl;

        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.OPEN_WEB_BILLING_SYSTEM_WINDOW, string.Empty, string.Empty);

        string _strLogSend = UserData.Instance.GetUserDataHashString();

        // Fills the address template: the first slot gets "autologin/" plus the user hash when the
        // hash is non-empty, the second gets the device language code joined with "_", and the
        // third gets a fixed store name.
        sUrl = string.Format(sUrl,
                             (_strLogSend == string.Empty) ? string.Empty : "autologin/" + _strLogSend,
                             LanguageCtrl.Instance.GetDeviceLangCodeForServer("_"),
                             "googlePlay");
        Debug.LogWarning("web pay url:" + ArgsCtrl.Instance.m_sCFUrl);

        AndroidStub.MonoRef.ShowWebView(sUrl, string.Empty, string.Empty, string.Empty, true);
    }
    #endregion

    /// <summary>
    /// 在BuyCoin的時候紀錄背景時間，好斷APP要重新倒數時間
    /// </summary>
    public void AppBack(float _fDeltaTime)
    {
        // Subtracts the time spent in the background, truncated to whole seconds. The result may
        // go negative: InvokeTimer treats any value of zero or less as ended, and getTimeString
        // shows it as zero.
        m_Ctrl.iSpecSaleLeftTime -= (int)_fDeltaTime;
    }

    /// <summary>
    /// 點選了Tab頁面
    /// </summary>
    /// <param name="_iSelectIndex"></param>
    public void OnClickTabPage(int _iSelectIndex)
    {
        // Used by tab buttons; a player click is never treated as initialisation.
        OnClickTabPage(_iSelectIndex, false);
    }

    /// <summary>
    /// 點選了Tab頁面
    /// </summary>
    /// <param name="_iSelectIndex"></param>
    public void OnClickTabPage(int _iSelectIndex, bool _isInit)
    {
        m_NowPage = (DEFAULT_TAB_PAGE)_iSelectIndex;
        // Any tab change stops the countdown. On the coin tab it starts again through the product
        // list reply.
        CancelInvoke("InvokeTimer");
        switch (_iSelectIndex)
        {
            case (int)DEFAULT_TAB_PAGE.BUY_COIN_PAGE:
                SetGameobjectActive(m_BuyCoinPage, true);
                SetGameobjectActive(m_PassCardPage, false);
                SetGameobjectActive(m_BuyGemPage, false);
                // Each visit to the coin tab requests a fresh product list.
                SendProductList();
                //抽獎介面
                if (DragonCtrl.State != DragonCtrl.DragonState.FISH_HUNTER )
                {
                    if(m_MysteryStoreBtn != null)
                    {
                        m_MysteryStoreBtn.gameObject.SetActive(true);
                    }
                }
                break;
            case (int)DEFAULT_TAB_PAGE.PASS_CARD_PAGE:
                SetGameobjectActive(m_BuyCoinPage, false);
                SetGameobjectActive(m_PassCardPage, true);
                SetGameobjectActive(m_BuyGemPage, false);

                if (m_PassCardCtrl._bIsSubScribed == false)
                {
                    //未購買 (LOG)
                    LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.PASS_CARD_CLICK_TABBTN_NOTBUY, string.Empty, string.Empty);
                    // Sends the first pass-card product's id, so the pass-card product list must
                    // not be empty here.
                    PassCardCtrl.Instance.SendPassCardPopUpLogCmd(m_PassCardCtrl.m_PassCardProductInfoList[0].m_sPassCardId, 2);
                }
                else
                {
                    //有購買 (LOG)
                    LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.PASS_CARD_CLICK_TABBTN_BUY, string.Empty, string.Empty);
                }
                //抽獎介面
                if (m_MysteryStoreBtn != null)
                {
                    SetGameobjectActive(m_MysteryStoreBtn.gameObject, false);
                }
                break;
        }
    }

    /// <summary>更換Tab頁面的佈局</summary>
    public void ChangeTabPageLayour()
    {
        ChangeLayout(LAYOUT_TYPE.TABPAGE);
    }

    public override void ClickXButton(JSON _PopupStatus = null)
    {
        //LOG 在線
        if (DragonCtrl.State == DragonCtrl.DragonState.MULTI_PLAYER_GAME)
        {
            // Close logs differ by game state; other states log nothing.
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.OC_CLICK_BUY_CLOSE, string.Empty, string.Empty);
        }
        //LOG 魚機
        else if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
        {
            string eo = m_bIsTacoCall ? "TacoCall" : string.Empty;
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_BUY_COIN_WINDOW_CLOSE, eo, string.Empty);
        }

        // Closing from any path that passes through here ends the taco process.
        TacoCtrl.Instance.m_bIsTacoProcess = false; //關閉或進入別處Taco Call中斷

        base.ClickXButton(null);
    }

    /// <summary>監聽購買事件</summary>
    private void OnEnable()
    {
        // Re-enables the tween that Awake switched off and starts tracking time spent in the
        // background. OnDisable undoes the subscription.
        TweenScale tween = m_UIRoot.GetComponent<TweenScale>();
        if (tween != null)
        {
            tween.enabled = true;
        }

        AppActiveStatus.s_DurationCallback += AppBack;
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    private void OnDisable()
    {
        // Removes all handlers in case the window is disabled while a request is pending. Removing
        // a handler that is not subscribed has no effect in C#.
        BuyCtrl.s_ProductListCallback -= ProductListCallback;
        BuyCtrl.s_BuyProductCallback -= BuyProductCallback;
        GetProductMessage.s_GetProductFinishCallback -= GetProductFinish;  //為BuyProductCallback中之事件

        AppActiveStatus.s_DurationCallback -= AppBack;
    }

    /// <summary>點選神秘商店的按鈕</summary>
    public void ClickMysteryStoreBtn()
    {
        GameObject eventWindow = PopUpMessageCtrl.FindTheSmaePopUpWindow(PopUpMessageCtrl.ToolPanelType.EVENT_SYSTEM_MESSAGE.ToString());
        JSON json = new JSON();
        // An open event window is told to show the mystery store with force set; otherwise a new
        // event window is opened with that event.
        if (eventWindow != null)
        {
            //new message or refresh
            json["event"] = "mystery_store";
            json["force"] = true;
            eventWindow.SendMessage("ExtraMessage", json);
        }
        else
        {
            json["event"] = "mystery_store";
            PopUpMessageCtrl.ShowToolMessage(PopUpMessageCtrl.ToolPanelType.EVENT_SYSTEM_MESSAGE, json, true, false);
        }
        // Set before closing so that OnDestroy skips the resale pop-up. The close goes through
        // this class's ClickXButton, with its logs and taco reset.
        m_bIsMysteryStoreClose = true;
        ClickXButton(null);
    }

    /// <summary>
    /// 設定GameObject是否啟作用 如果原本GameObject就是設定的值就不執行
    /// </summary>
    /// <param name="_Gobj"></param>
    /// <param name="_isActive"></param>
    private void SetGameobjectActive(GameObject _Gobj, bool _isActive)
    {
        // Compares against activeInHierarchy, so an object under an inactive parent counts as
        // inactive: a false request does nothing, while a true request still calls SetActive.
        if (_Gobj != null && _Gobj.activeInHierarchy != _isActive)
        {
            _Gobj.SetActive(_isActive);
        }
    }
}
