/*
 * Runs a pop-up sales page that offers one or more products for purchase. A caller first passes
 * the sale data to InitUI and sets Layout. Unity's Start then runs Init, which lays out and fills
 * the widgets through SetUI, wires the close and buy buttons, saves each buy button's colours, and
 * starts two repeating invokes. UpdateStatus runs every 0.1 seconds as a state machine: it reports
 * the pop-up, waits for the sale root when needed, fetches or reuses a shared advert picture,
 * shows the page and waits in Idle. A buy click hooks OnBuyItemComplete, places an order and waits
 * for the reply or a timeout before closing, while Timer counts down each second and greys out
 * buying at zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExtraLog;
using Ark;

public class FlashSalePage : PopUpMessageBase
{
    /// <summary>
    /// Keys that SetUI passes to SetupLabelViaFlashSaleContent, whose switch uses them to pick the
    /// ProductInfo field a row of labels shows; a key with no case there blanks the labels.
    /// </summary>
    private const string PRICE = "price";
    private const string CURRENCY = "currency";
    private const string FREE_RATE_COIN = "free_rate_coin";
    private const string FREE_RATE_VIP_POINT = "free_rate_vip_point";
    private const string TOTAL_ITEM_COIN = "total_item_coin";
    private const string TOTAL_ITEM_VIP_POINT = "total_item_vip_point";
    private const string PROMO_RATE = "promo_rate";
    private const string PROMO_PRICE = "promo_price";

    /// <summary>
    /// Background names that GetTextureForADPic uses when no downloaded advert picture is cached.
    /// It tries Resources under "AD/" first, then the bundle with an "AD_" prefix.
    /// </summary>
    private const string NORMAL_BG1P_TEXTURE_NAME   = "FlashSalePage_1P";
    private const string NORMAL_BG3P_TEXTURE_NAME   = "FlashSalePage_3P";
    private const string PROMO_PRICE_BG1P_TEXTURE_NAME = "PromoPrice_1P";
    private const string PROMO_PRICE_BG3P_TEXTURE_NAME = "PromoPrice_3P";
    private const string PROMO_RATE_BG1P_TEXTURE_NAME  = "PromoRate_1P";
    private const string PROMO_RATE_BG3P_TEXTURE_NAME  = "PromoRate_3P";

    /// <summary>
    /// Euler angles that SetSpecialPromoRate1PUI applies to the first promo-rate label in the
    /// PromoRate_1P layout, turning it 6.7 degrees about the z axis.
    /// </summary>
    private Vector3 PROMO_RATE_1P_SPEC_UI_V3 = new Vector3(0f, 0f, 6.7f);
    /// <summary>
    /// Two more content keys for the same switch. PROMO_COIN fills the discount labels with promo
    /// coins, and TOGETHER fills every label with the summed price of the first two products.
    /// </summary>
    private const string PROMO_COIN            = "Promo_coin";
    private const string TOGETHER              = "Together";

    /// <summary>
    /// Selects the widget set and position setting for the page. SetPageLayout maps every value
    /// except None to one FlashSaleLayoutSetting and one UIWidgesLayout, and the numeric suffix
    /// picks among settings that share a widget set.
    /// </summary>
    public enum LayoutTypes
    {
        None,
        Normal_Layout1P,
        Normal_Layout3P,
        PromoPrice_1P,
        PromoPrice_3P,
        PromoRate_1P,
        PromoRate_3P,
        PromoPrice_2P,
        Normal_Layout2P,
        Discount_Layout1P,
        Discount_Layout2P,
        Discount_Layout3P,
        Together_Layout2P,
    }

    private LayoutTypes _Layout;
    /// <summary>
    /// The layout SetUI last applied, starting at None like _Layout, so layout work runs only when
    /// Layout holds something new.
    /// </summary>
    private LayoutTypes _lastLayout;

    public LayoutTypes Layout 
    {
        get { return _Layout; }
        set { _Layout = value; }
    }

    /// <summary>
    /// Raised with true in Start. It is raised with false on a click of the close button, or on
    /// destroy when no other pop-up message is showing.
    /// </summary>
    public static event VoidBoolCallBack s_ShowCallback;

    /// <summary>
    /// Steps of the UpdateStatus state machine. The normal path is Init, ReadyToDownloadPic,
    /// Downloading, DownloadComplete, Idle. A buy moves Idle to WaitForBuyComplete and then to
    /// BuyComplete. StickAtLoadingCircle holds the page after Init until the sale root has received
    /// its info.
    /// </summary>
    public enum States
    {
        Init,
        ReadyToDownloadPic,
        Downloading,
        DownloadComplete,
        Idle,
        WaitForBuyComplete,
        BuyComplete,
        StickAtLoadingCircle,
    }

    private States _stateNow;
    /// <summary>
    /// Starts at Idle while _stateNow starts at Init (the enum default), so the first UpdateStatus
    /// tick sees a change and runs the Init entry work.
    /// </summary>
    private States _stateLast = States.Idle;

    public States StateNow
    {
        get { return _stateNow; }
    }

    /// <summary>
    /// One set of scene widgets for a page style. SetPageLayout activates Root and moves and sizes
    /// these widgets from the matching FlashSaleLayoutSetting, and SetUI fills their text. Array
    /// element i shows product_content[i], so slot order must match product order.
    /// </summary>
    [System.Serializable]
    public class UIWidgesLayout
    {
        public Transform Root;

        public UILabel[] CoinLabels;
        public UISprite[] CoinSprites;

        public UILabel[] VipPointLabels;
        public UISprite[] VipPointSprites;

        public UILabel[] PriceLabels;

        public UIButton[] BuyItemButtons;
        public GameObject[] ButtonLightObjs;

        public UILabel CountDownTimeLabel;
        public UILabel CanBuyNumberLabel;
        public UILabel CanBuyNumberPrefixLabel;

        /// <summary>
        /// Style-specific rows that only some layouts fill. For example, PromoPriceLabels is filled
        /// by the promo-price and together layouts, and DiscountCoinLabels only by the discount
        /// layouts.
        /// </summary>
        public UILabel[] PromoRateLabels;
        public UILabel[] PromoPriceLabels;
        public UISprite[] PromoPriceXXs;
        public UILabel[] DiscountCoinLabels;
        public Transform ClockTf;
        /// <summary>
        /// Tags that SetTreasureBowlUI may animate, indexed like the products.
        /// </summary>
        public TreasureBowlTag[] m_TreasurebowlTagAry;
    }

    /// <summary>
    /// Times the close. WaitToDestroy plays this tween in reverse and waits its duration before
    /// calling ClickXButton.
    /// </summary>
    public TweenScale UIRootTweener;

    public UIButton XButton;
    /// <summary>
    /// Sender attached to XButton in Init; it routes clicks to OnXButtonClick with itself as the
    /// sender, which marks them as real clicks.
    /// </summary>
    private UIButtonEventSender _xButtonEventHandler;

    /// <summary>
    /// Whole seconds left on the sale. Timer lowers it once a second and clamps it at zero, while
    /// ResetCountDownTime and AdjustCountDownTime overwrite it.
    /// </summary>
    int _countDownTime;

    /// <summary>
    /// Purchases left, set through ResetCanBuyNumber. A negative value hides the count and its
    /// prefix in SetUI, and zero makes Timer disable the buy buttons. Both this and _countDownTime
    /// start at zero, so they need real values before Timer's first tick one second after Init, or
    /// buying is greyed out.
    /// </summary>
    private int _canBuyNumber;

    /// <summary>
    /// Position settings, one per layout type. Each holds Transforms that are read as data:
    /// localPosition is the target position, and localScale gives the font size for labels, the
    /// pixel size for sprites, or the scale for buttons.
    /// </summary>
    public FlashSaleLayoutSetting m_NormalLayoutSetting1P;
    public FlashSaleLayoutSetting m_NormalLayoutSetting3P;
    public FlashSaleLayoutSetting m_PromoPriceLayoutSetting1P;
    public FlashSaleLayoutSetting m_PromoPriceLayoutSetting2P;
    public FlashSaleLayoutSetting m_PromoPriceLayoutSetting3P;
    public FlashSaleLayoutSetting m_PromoRateLayoutSetting1P;
    public FlashSaleLayoutSetting m_PromoRateLayoutSetting3P;
    public FlashSaleLayoutSetting m_NormalLayoutSetting2P;
    public FlashSaleLayoutSetting m_DiscountLayoutSetting1P;
    public FlashSaleLayoutSetting m_DiscountLayoutSetting2P;
    public FlashSaleLayoutSetting m_DiscountLayoutSetting3P;
    public FlashSaleLayoutSetting m_TogetherLayoutSetting2P;

    /// <summary>
    /// Widget sets shared by related layouts. For example, all three normal layouts use
    /// m_NormalUIWidges and differ only in their settings.
    /// </summary>
    public UIWidgesLayout m_NormalUIWidges;
    public UIWidgesLayout m_PromoRateUIWidges;
    public UIWidgesLayout m_PromoPriceUIWidges;
    public UIWidgesLayout m_DiscountUIWidges;
    public UIWidgesLayout m_TogetherUIWidges;
    /// <summary>
    /// The widget set chosen by SetPageLayout. Init, SetUI, Timer, SwitchBuyItemButtonClickable and
    /// OnBuyButtonClick all read it, so it must be set before they run.
    /// </summary>
    private UIWidgesLayout m_UsingUIWidgeLayout;

    /// <summary>
    /// For each non-null buy button, in order, the colours of every UIWidget under it as saved in
    /// Init. SwitchBuyItemButtonClickable copies these back to make the buttons look active.
    /// </summary>
    private List<Color[]> _buttonsColorOrgnList = new List<Color[]>();    // 顏色1
    /// <summary>
    /// The same colours at half brightness with alpha kept, copied back when buying is switched
    /// off.
    /// </summary>
    private List<Color[]> _buttonsColorDarkList = new List<Color[]>();    // 顏色2

    /// <summary>
    /// Last enable flag that SetUI applied. Because it starts false, an enabled sale triggers
    /// SwitchBuyItemButtonClickable(true) on first fill, while a disabled one leaves the buttons as
    /// they are.
    /// </summary>
    private bool _lastButtonsEnable = false;

    public UITexture AdPicFromWebsiteTexture;

    /// <summary>
    /// Static, so the URL of the last fetched advert outlives this page. ReadyToDownloadPic skips
    /// the download when the next page's URL matches and s_ADPicLast still holds a texture.
    /// </summary>
    private static string s_ADPicURLLast = string.Empty;

    /// <summary>
    /// Chosen in ReadyToDownloadPic and read by both phases of Downloading. When it is false,
    /// Downloading moves straight on to DownloadComplete.
    /// </summary>
    private bool _needDownloadNewADPic = true;

    private FlashSaleInfo m_flashSaleinfo;

    /// <summary>
    /// Assigned again in Start, so the page uses whatever instance exists when it starts.
    /// </summary>
    private BuyCtrl m_buyCtrl = BuyCtrl.Instance;

    /// <summary>
    /// The current picture request. DownloadADPic disposes any earlier one before making a new one,
    /// and the Downloading state polls isDone on it each tick.
    /// </summary>
    private WWW _downloadADPicCtrl;

    /// <summary>
    /// Reset when a picture fetch starts. Each tick compares it with ArgsCtrl's
    /// m_fFlashSalePageLoadDefaultTextureTime to give up and use the packaged background.
    /// </summary>
    private Timer _downloadTimer = new Timer();

    /// <summary>
    /// Reset when an order is sent. WaitForBuyComplete compares it with WaitCtrl.WaitTimeBuySpecial
    /// to end the wait with an error message.
    /// </summary>
    private Timer _waitForBuyCompleteTimer = new Timer();

    /// <summary>
    /// Shared advert texture. Null makes GetTextureForADPic fall back to the packaged background
    /// for the layout, and a cached texture is destroyed when a newer download completes.
    /// </summary>
    private static Texture s_ADPicLast;

    /// <summary>
    /// Set by InitUI for flash sales and for every page in the fish hunter state. When it is null,
    /// Init does not wait for sale info and AdjustCountDownTime leaves the countdown alone.
    /// </summary>
    private FlashSaleRoot m_fsRoot = null;

    /// <summary>
    /// The local cached URL or the remote URL, whichever the Downloading entry chose. The timeout
    /// branch passes it to StopCoroutine.
    /// </summary>
    private string m_sFilePath = string.Empty;

    /// <summary>
    /// Makes InitUI take effect once per page; later calls return at once.
    /// </summary>
    private bool m_bHasInited = false;

    /// <summary>
    /// Passed on to the pop-up report, the order, the purchase result and the fish hunter log
    /// events.
    /// </summary>
    private bool m_bIsTaco = false;

    /// <summary>
    /// Raised from OnDestroy so listeners learn the page has gone.
    /// </summary>
    public static event VoidEmptyCallBack s_FinishCallback;

    public float CountDownTime { get { return _countDownTime; } }

    /// <summary>
    /// Shows the backdrop, freezes the lobby bar and raises s_ShowCallback(true) before building
    /// the page. InitUI and Layout must already be set because Init reads both. The back key is
    /// assigned with = and so replaces any handler already there; OnDestroy removes this one with
    /// -=.
    /// </summary>
    void Start()
    {
        ShowBlackScreenBlock(true);
        m_buyCtrl = BuyCtrl.Instance;
        EfficacyControler.SetLobbyBarPanelStatic(true);
        if (s_ShowCallback != null)
        {
            s_ShowCallback(true);
        }
        Init();
        AndroidStub.MonoRef.m_IsAndroidKeyEscapPressCallBack = PurchaseManagerGoNext;
    }

    /// <summary>
    /// Undoes what Start and a pending buy set up. It unhooks OnBuyItemComplete in case an order is
    /// still waiting, turns the super deal switch off and raises s_FinishCallback. It hides the
    /// backdrop and raises s_ShowCallback(false) only when no other pop-up message is showing, so a
    /// following message keeps its backdrop.
    /// </summary>
    void OnDestroy()
    {
        EfficacyControler.SetLobbyBarPanelStatic(false);
        m_fsRoot = null;
        BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;
        if (LobbyHost.MonoRef != null)
        {
            LobbyHost.MonoRef.SuperDealSwitch(false);
        }
        if (s_FinishCallback != null)
        {
            s_FinishCallback();
        }
        if (!PopUpMessageCtrl.IsNowShowMessage())
        { 
            ShowBlackScreenBlock(false);
            if (s_ShowCallback != null)
            {
                s_ShowCallback(false);
            }
        }
        // 捕魚機每日挑戰 獎勵影片品宣
        if (TacoCtrl.Instance.m_bIsTacoProcess && RewardAdCtrl.Instance.m_bIsEnable)
        {            
            // The message is built for the Taco unit kind, and the matching reward video click
            // event is logged.
            GameObject popWindow = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.REAWARD_AD_MESSAGE, null, true, true, false);            
            popWindow.GetComponent<RewardAdMsgCtrl>().Init(false, RewardAdMsgCtrl.Type.Normal, AdBanner.UnitKind.Taco);
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.GOOGLE_REWARD_VIDEO_ICON_CLICK_TACO);
        }
        // Cleared after the check above so a later page does not see this page's taco flow.
        TacoCtrl.Instance.m_bIsTacoProcess = false;
        if (AndroidStub.MonoRef != null)
        {
            AndroidStub.MonoRef.m_IsAndroidKeyEscapPressCallBack -= PurchaseManagerGoNext;
        }

        // ClickXButton is given is_buy false on every destroy, whether or not a purchase finished
        // while the page was open.
        JSON js = new JSON();
        js["is_buy"] = false;
        this.ClickXButton(js);
    }

    /// <summary>
    /// A named method, so the same delegate can be added in Start and removed in OnDestroy.
    /// </summary>
    private void PurchaseManagerGoNext()
    {
        PurchaseManager.GoNextState();
    }

    /// <summary>
    /// The labels only show this through SetUI, which runs once in Init, while Timer checks it for
    /// zero every second.
    /// </summary>
    public void ResetCanBuyNumber(int canBuyNum)
    {
        _canBuyNumber = canBuyNum;
    }

    /// <summary>
    /// Null labels are skipped, which lets callers pass widget arrays with empty slots.
    /// </summary>
    private void SetUILabelText(UILabel label, string s)
    {
        if (label == null)
        {
            return;
        }
        label.text = s;
        label.MonoUpdate();
    }

    /// <summary>
    /// The array itself must not be null; its null entries are skipped one by one.
    /// </summary>
    private void SetUILabelsText(UILabel[] labels, string s)
    {
        for (int i = 0; i < labels.Length; i++)
        {
            SetUILabelText(labels[i], s);
        }
    }
    /// <summary>
    /// Plays the root tween backwards and waits its length before ClickXButton(null), so the close
    /// animation is seen before the page goes.
    /// </summary>
    private IEnumerator WaitToDestroy(float waitSeconds)
    {
        UIRootTweener.PlayReverse();
        yield return new WaitForSeconds(waitSeconds);
        ClickXButton(null);
    }

    /// <summary>
    /// Handler for BuyCtrl's purchase result, hooked just before SendMakeOrder. It unhooks itself
    /// first so later purchases elsewhere do not reach this page. On success, the product from
    /// ObtainProductData goes to PurchaseManager with the taco flag, and any open buy-coin window
    /// refreshes its VIP bar. Success, third-party cancel and third-party error all hide the
    /// loading block and move to BuyComplete, which closes the page. Any other status leaves
    /// WaitForBuyComplete to its timeout.
    /// </summary>
    private void OnBuyItemComplete(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        TacoCtrl.Instance.m_bIsTacoProcess = false;
        Debug.LogError("FlashSalePage OnBuyItemComplete " + status);
        BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;
        Debug.LogError("FlashSalePage BuyCtrl.s_BuyProductCallback -= this.OnBuyItemComplete");
        if (status == ArkClient.ResultStatus.Succ)
        {
			Debug.LogError("FlashSalePage OnBuyItemComplete 2 " + status);
            GetProductData product = BuyCtrl.Instance.ObtainProductData;
            // If ObtainProductData is null on success, the state stays in WaitForBuyComplete, so
            // the timeout ends the wait.
            if (product != null)
            {
                product.m_bIsTaco = m_bIsTaco;
                PurchaseManager.PurchaseSuccess(product);
                ShowLoadingScreenBlock(false);

                _stateNow = States.BuyComplete;

                // Finds an open buy-coin pop-up by its type name so that it can show the new VIP
                // progress.
                GameObject popUpWindow = PopUpMessageCtrl.FindTheSmaePopUpWindow(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE.ToString());
                if (popUpWindow != null)
                {
                    BuyCoinWindow window = popUpWindow.GetComponent<BuyCoinWindow>();
                    window.UpdateVIPBarAndLabel(product);
                }
            }
        }
        else if (status == ArkClient.ResultStatus.ThirdPartyCancel || status == ArkClient.ResultStatus.ThirdPartyError)
        {
			Debug.LogError("FlashSalePage OnBuyItemComplete 2 " + status);
            ShowLoadingScreenBlock(false);
            _stateNow = States.BuyComplete;
        }
		Debug.LogError("FlashSalePage OnBuyItemComplete - end");
    }

    /// <summary>
    /// Turns buying on or off in three ways. Collider state decides whether clicks register, child
    /// widget colours swap between the saved and half-bright sets, and the light objects are shown
    /// or hidden. Buttons without a collider keep accepting clicks but still change colour.
    /// </summary>
    void SwitchBuyItemButtonClickable(bool isON)
    {
        UIButton[] btns = this.m_UsingUIWidgeLayout.BuyItemButtons;

        for (int i = 0; i < btns.Length; i++)
        {
            if (btns[i] == null)
            {
                continue; 
            }

            if (btns[i].GetComponent<Collider>() == null)
            {
                continue;
            }

            btns[i].GetComponent<Collider>().enabled = isON;
        }

        IList<Color[]> buttonColorList = null;
        if (isON)
            buttonColorList = this._buttonsColorOrgnList;
        else
            buttonColorList = this._buttonsColorDarkList;

        // Colour set i goes to button i and widget j gets colour j, stopping at the shorter list.
        // This relies on GetComponentsInChildren giving the widgets in the same order as when Init
        // saved them.
        for (int i = 0; i < buttonColorList.Count; i++)
        {
            if (i >= btns.Length)
            {
                break;
            }
            UIButton btn = btns[i];
            if (btn == null)
            {
                continue;
            }

            UIWidget[] widgets = btn.gameObject.GetComponentsInChildren<UIWidget>();
            if (widgets == null)
            {
                continue;
            }

            Color[] colors = buttonColorList[i];
            for (int j = 0; j < widgets.Length; j++)
            {
                if (j >= colors.Length)
                {
                    break;
                }
                widgets[j].color = colors[j];
                widgets[j].MonoUpdate();
            }
        }
        // Every light object is toggled, so entries in ButtonLightObjs must not be null.
        for (int j = 0; j < this.m_UsingUIWidgeLayout.ButtonLightObjs.Length; j++)
        {
            if (j >= this.m_UsingUIWidgeLayout.ButtonLightObjs.Length)
            {
                break;
            }
            this.m_UsingUIWidgeLayout.ButtonLightObjs[j].SetActive(isON);
        }
    }

    /// <summary>
    /// Uses the shared downloaded picture when there is one. Otherwise it picks a packaged
    /// background by layout, trying Resources first and the bundle second, and the result can be
    /// null. For example, PromoRate_3P with no cached picture tries Resources "AD/PromoRate_3P",
    /// then bundle object "AD_PromoRate_3P". Only the normal, promo-price and promo-rate layouts in
    /// 1P and 3P have a background name; other layouts log an error.
    /// </summary>
    Texture GetTextureForADPic()
    {
        Texture texture = null;
        if (s_ADPicLast != null)
        {
            texture = s_ADPicLast;
        }
        else
        {
            string subPath = string.Empty;
            switch (Layout)
            {
                case LayoutTypes.Normal_Layout1P:
                    {
                        subPath = NORMAL_BG1P_TEXTURE_NAME;
                        break;
                    }
                case LayoutTypes.Normal_Layout3P:
                    {
                        subPath = NORMAL_BG3P_TEXTURE_NAME;
                        break;
                    }
                case LayoutTypes.PromoPrice_1P:
                    {
                        subPath = PROMO_PRICE_BG1P_TEXTURE_NAME;
                        break;
                    }
                case LayoutTypes.PromoPrice_3P:
                    {
                        subPath = PROMO_PRICE_BG3P_TEXTURE_NAME;
                        break;
                    }
                case LayoutTypes.PromoRate_1P:
                    {
                        subPath = PROMO_RATE_BG1P_TEXTURE_NAME;
                        break;
                    }
                case LayoutTypes.PromoRate_3P:
                    {
                        subPath = PROMO_RATE_BG3P_TEXTURE_NAME;
                        break;
                    }
                default:
                    {
                        Debug.LogError("[SetPageLayout]  layout error: " + this.Layout);
                        break;
                    }
            }
            string fullPath = string.Format("AD/{0}", subPath);
            texture = Resources.Load(fullPath) as Texture;
            if (texture == null)
            {
                texture = BundleCtrl.Instance.GetResObject("AD_" + subPath) as Texture;
            }
        }
        return texture;
    }

    /// <summary>
    /// The setting's localPosition becomes the label position, and its localScale.y, truncated to
    /// int, becomes the font size. For example, a scale y of 36.8 gives font size 36. A null label
    /// or setting leaves the label unchanged.
    /// </summary>
    private void SetLabelLayout(UILabel label, Transform setting)
    {
        if (label == null)
        {
            return;
        }
        if (setting == null)
        {
            return;
        }

        label.transform.localPosition = setting.localPosition;
        label.fontSize = (int)setting.localScale.y;
        label.MonoUpdate();
    }

    /// <summary>
    /// Pairs labels with settings by index, and labels beyond the setting count are disabled. For
    /// example, three coin labels under a setting with one entry leave only the first shown. A null
    /// setting entry still enables its label but does not move it.
    /// </summary>
    private void SetLabelsLayout(UILabel[] labels, Transform[] setting)
    {
        for(int i = 0; i < labels.Length; i++)
        {
            if (i >= setting.Length)
            {
                if (labels[i] != null)
                {
                    labels[i].enabled = false;
                }
            }
            else
            {
                if (labels[i] != null)
                {
                    labels[i].enabled = true;
                }
                SetLabelLayout(labels[i], setting[i]);
            }
        }
    }

    /// <summary>
    /// The setting's localScale x and y become the pixel width and height, truncated to int. For
    /// example, a scale of (120.5, 40, 1) gives a 120 by 40 sprite.
    /// </summary>
    private void SetSpriteLayout(UISprite sprite, Transform setting)
    {
        if (sprite == null)
        {
            return;
        }
        if (setting == null)
        {
            return;
        }

        sprite.transform.localPosition = setting.localPosition;
        sprite.width = (int)setting.localScale.x;
        sprite.height = (int)setting.localScale.y;
        sprite.MonoUpdate();
    }

    /// <summary>
    /// Same index pairing as SetLabelsLayout: sprites with no matching setting are disabled, and
    /// the rest are enabled and placed.
    /// </summary>
    private void SetSpritesLayout(UISprite[] sprites, Transform[] setting)
    {
        for (int i = 0; i < sprites.Length; i++)
        {
            if (i >= setting.Length)
            {
                if (sprites[i] != null)
                {
                    sprites[i].enabled = false;
                }
            }
            else
            {
                if (sprites[i] != null)
                {
                    sprites[i].enabled = true;
                }
                SetSpriteLayout(sprites[i], setting[i]);
            }
        }
    }

    /// <summary>
    /// Unlike labels and sprites, buttons copy the setting's scale as their real scale, so the
    /// setting Transform's scale must be a sensible size factor.
    /// </summary>
    private void SetButtonLayout(UIButton button, Transform setting)
    {
        if (button == null)
        {
            return;
        }
        if (setting == null)
        {
            return;
        }

        button.transform.localPosition = setting.localPosition;
        button.transform.localScale = setting.localScale;
    }

    /// <summary>
    /// Extra buttons are deactivated as whole game objects, hiding their children and lights too,
    /// not just disabled.
    /// </summary>
    private void SetButtonsLayout(UIButton[] buttons, Transform[] setting)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            if (i >= setting.Length)
            {
                if (buttons[i] != null)
                {
                    buttons[i].gameObject.SetActive(false);
                }
            }
            else
            {
                if (buttons[i] != null)
                {
                    buttons[i].gameObject.SetActive(true);
                }
                SetButtonLayout(buttons[i], setting[i]);
            }
        }
    }

    /// <summary>
    /// Records the layout, picks its position setting and widget set, activates that set's root,
    /// and positions the shared rows and the style's extra rows. For an unknown layout the switch
    /// picks nothing, so m_UsingUIWidgeLayout keeps its earlier value, which is null on a fresh
    /// page.
    /// </summary>
    private void SetPageLayout(LayoutTypes layoutType)
    {
        this.Layout = layoutType;
        FlashSaleLayoutSetting layoutSetting = null;
        switch (layoutType)
        {
            case LayoutTypes.Normal_Layout1P:
                {
                    layoutSetting = this.m_NormalLayoutSetting1P;
                    this.m_UsingUIWidgeLayout = this.m_NormalUIWidges;

                    break;
                }
            case LayoutTypes.Normal_Layout3P:
                {
                    layoutSetting = this.m_NormalLayoutSetting3P;
                    this.m_UsingUIWidgeLayout = this.m_NormalUIWidges;
                    break;
                }
            case LayoutTypes.PromoPrice_1P:
                {
                    layoutSetting = this.m_PromoPriceLayoutSetting1P;
                    this.m_UsingUIWidgeLayout = this.m_PromoPriceUIWidges;
                    break;
                }
            case LayoutTypes.PromoPrice_2P:
                {
                    layoutSetting = this.m_PromoPriceLayoutSetting2P;
                    this.m_UsingUIWidgeLayout = this.m_PromoPriceUIWidges;
                    break;
                }
            case LayoutTypes.PromoPrice_3P:
                {
                    layoutSetting = this.m_PromoPriceLayoutSetting3P;
                    this.m_UsingUIWidgeLayout = this.m_PromoPriceUIWidges;
                    break;
                }
            case LayoutTypes.PromoRate_1P:
                {
                    layoutSetting = this.m_PromoRateLayoutSetting1P;
                    this.m_UsingUIWidgeLayout = this.m_PromoRateUIWidges;
                    break;
                }
            case LayoutTypes.PromoRate_3P:
                {
                    layoutSetting = this.m_PromoRateLayoutSetting3P;
                    this.m_UsingUIWidgeLayout = this.m_PromoRateUIWidges;
                    break;
                }
            case LayoutTypes.Normal_Layout2P:
                {
                    layoutSetting = this.m_NormalLayoutSetting2P;
                    this.m_UsingUIWidgeLayout = this.m_NormalUIWidges;
                    break;
                }
            case LayoutTypes.Discount_Layout1P:
                {
                    layoutSetting = this.m_DiscountLayoutSetting1P;
                    this.m_UsingUIWidgeLayout = this.m_DiscountUIWidges;
                    break;
                }
            case LayoutTypes.Discount_Layout2P:
                {
                    layoutSetting = this.m_DiscountLayoutSetting2P;
                    this.m_UsingUIWidgeLayout = this.m_DiscountUIWidges;
                    break;
                }
            case LayoutTypes.Discount_Layout3P:
                {
                    layoutSetting = this.m_DiscountLayoutSetting3P;
                    this.m_UsingUIWidgeLayout = this.m_DiscountUIWidges;
                    break;
                }
            case LayoutTypes.Together_Layout2P:
                {
                    layoutSetting = this.m_TogetherLayoutSetting2P;
                    this.m_UsingUIWidgeLayout = this.m_TogetherUIWidges;
                    break;
                }
            default:
                {
                    Debug.LogError("[SetPageLayout]  layout error: " + layoutType);
                    break;
                }
        }

        // A null setting here means the layout matched no case or its setting field is null. In
        // either case nothing is activated or positioned.
        if (layoutSetting == null)
        {
            return;
        }

        OpenUIWidgesLayout(this.m_UsingUIWidgeLayout);

        SetLabelsLayout(this.m_UsingUIWidgeLayout.CoinLabels, layoutSetting.CoinLabels);
        SetLabelsLayout(this.m_UsingUIWidgeLayout.VipPointLabels, layoutSetting.VipPointLabels);
        SetLabelsLayout(this.m_UsingUIWidgeLayout.PriceLabels, layoutSetting.PriceLabels);
        SetLabelLayout(this.m_UsingUIWidgeLayout.CountDownTimeLabel, layoutSetting.CountDownTimeLabel);
        SetLabelLayout(this.m_UsingUIWidgeLayout.CanBuyNumberLabel, layoutSetting.CanBuyNumLabel);
        SetLabelLayout(this.m_UsingUIWidgeLayout.CanBuyNumberPrefixLabel, layoutSetting.CanBuyNumPrefixLabel);


        // Extra rows for each style. Promo-price moves its price labels, XX sprites and clock.
        // Promo-rate moves its rate labels and clock, discount moves its coin labels and XX
        // sprites, and together reuses the promo-price labels.
        if (this.Layout == LayoutTypes.PromoPrice_1P || this.Layout == LayoutTypes.PromoPrice_2P || Layout == LayoutTypes.PromoPrice_3P)
        {
            SetLabelsLayout(this.m_UsingUIWidgeLayout.PromoPriceLabels, layoutSetting.PromoPriceLabels);
			SetSpritesLayout(this.m_UsingUIWidgeLayout.PromoPriceXXs, layoutSetting.PromoPriceXXs);
            SetTransfrom(this.m_UsingUIWidgeLayout.ClockTf, layoutSetting.Clock);
        }
		else if (this.Layout == LayoutTypes.PromoRate_1P || this.Layout == LayoutTypes.PromoRate_3P)
        {
			if (this.Layout == LayoutTypes.PromoRate_1P)
			{
			    SetSpecialPromoRate1PUI();
			}
            SetLabelsLayout(this.m_UsingUIWidgeLayout.PromoRateLabels, layoutSetting.PromoRateLabels);
            SetTransfrom(this.m_UsingUIWidgeLayout.ClockTf, layoutSetting.Clock);
        }
        else if (this.Layout == LayoutTypes.Discount_Layout1P || this.Layout == LayoutTypes.Discount_Layout2P || Layout == LayoutTypes.Discount_Layout3P)
        {
            SetLabelsLayout(this.m_UsingUIWidgeLayout.DiscountCoinLabels, layoutSetting.DicPriceLabels);
            SetSpritesLayout(this.m_UsingUIWidgeLayout.PromoPriceXXs, layoutSetting.PromoPriceXXs);
        }
        else if (this.Layout == LayoutTypes.Together_Layout2P)
        {
            SetLabelsLayout(this.m_UsingUIWidgeLayout.PromoPriceLabels, layoutSetting.PromoPriceLabels);
        }
        // The shared coin and VIP sprites and the buy buttons are placed last, whatever the style.
        SetSpritesLayout(this.m_UsingUIWidgeLayout.CoinSprites, layoutSetting.CoinSprites);
        SetSpritesLayout(this.m_UsingUIWidgeLayout.VipPointSprites, layoutSetting.VipPointSprites);
        SetButtonsLayout(this.m_UsingUIWidgeLayout.BuyItemButtons, layoutSetting.BuyItemButtons);
    }

	private void SetSpecialPromoRate1PUI()
	{
	    // Requires the promo-rate widget set to have at least one rate label.
	    this.m_UsingUIWidgeLayout.PromoRateLabels[0].transform.localRotation = Quaternion.Euler(PROMO_RATE_1P_SPEC_UI_V3);
	}

    /// <summary>
    /// Copies position only. MoveTf must not be null whenever ObjTf exists.
    /// </summary>
    private void SetTransfrom(Transform ObjTf , Transform MoveTf)
    {
        if (ObjTf != null)
        {
            ObjTf.localPosition = MoveTf.localPosition;
        }
    }

    /// <summary>
    /// Only activates the chosen set; nothing here deactivates the other widget sets.
    /// </summary>
    private void OpenUIWidgesLayout(UIWidgesLayout _UIWidgesLayout)
    {
        _UIWidgesLayout.Root.gameObject.SetActive(true);
    }

    /// <summary>
    /// Checks Layout against the known values before SetPageLayout. Anything else, including None,
    /// is logged and passed on as None, which sets Layout to None and applies nothing.
    /// </summary>
    private void SwitchPageLayout()
    {
        switch (this.Layout)
        {
            case LayoutTypes.Normal_Layout1P:
            case LayoutTypes.Normal_Layout3P:
            case LayoutTypes.PromoPrice_1P:
            case LayoutTypes.PromoPrice_3P:
            case LayoutTypes.PromoRate_1P:
            case LayoutTypes.PromoRate_3P:
            case LayoutTypes.PromoPrice_2P:           
            case LayoutTypes.Normal_Layout2P:
            case LayoutTypes.Discount_Layout1P:
            case LayoutTypes.Discount_Layout2P:
            case LayoutTypes.Discount_Layout3P:
            case LayoutTypes.Together_Layout2P:               
                {
                    SetPageLayout(this.Layout);
                    break;
                }
            default:
                {
                    Debug.LogError(string.Format("[SwitchPageLayout]  LayoutTypes Error: {0}", this.Layout));
                    SetPageLayout(LayoutTypes.None);
                    break;
                }
        }
    }

    /// <summary>
    /// Writes one field of each product, chosen by param, into the label at the same index using
    /// strFormat. Null products leave their label unchanged, and extra products stop the loop. A
    /// null content array blanks every label. For example, TOTAL_ITEM_COIN with "{0:N0}" and
    /// 1500000 coins shows "1,500,000", with the current culture's group separator.
    /// </summary>
    private void SetupLabelViaFlashSaleContent(UILabel[] labels, ProductInfo[] content, string param, string strFormat)
    {
        if (content != null)
        {
            for (int i = 0; i < content.Length; i++)
            {
                if (content[i] == null)
                {
                    continue;
                }
                if (i >= labels.Length)
                {
                    break;
                }
                switch (param)
                {
                    case PRICE:
                        {
                            if (Layout == LayoutTypes.PromoRate_3P)
                            {
                                // Local currency and price are shown only when the local currency
                                // is RMB; any other value falls back to the base currency name and
                                // price.
                                if (content[i].m_sLocalCurrencyName != string.Empty && content[i].m_sLocalCurrencyName == "RMB")
                                {
                                    // In PromoRate_3P, every slot except index 1 puts the price on
                                    // a second line. For example, slot 0 shows "USD\n4.99" and
                                    // slot 1 shows "USD 4.99".
                                    if(i==1)
                                    {
                                        SetUILabelText(labels[i], string.Format(strFormat, content[i].m_sLocalCurrencyName + " " + content[i].m_dLocalPrice));
                                    }
									else
									{
									    SetUILabelText(labels[i], string.Format(strFormat, content[i].m_sLocalCurrencyName + "\n" + content[i].m_dLocalPrice));
									}
                                }
                                else
                                {
                                    if (i == 1)
                                    {
                                        SetUILabelText(labels[i], string.Format(strFormat, content[i].m_sCurrencyName + " " + content[i].m_dPrice));
                                    }
                                    else
                                    {
                                        SetUILabelText(labels[i], string.Format(strFormat, content[i].m_sCurrencyName + "\n" + content[i].m_dPrice));
                                    }
                                }
                            }
                            else
                            {
                                if (content[i].m_sLocalCurrencyName != string.Empty && content[i].m_sLocalCurrencyName == "RMB")
                                {
                                    SetUILabelText(labels[i], string.Format(strFormat, content[i].m_sLocalCurrencyName + " " + content[i].m_dLocalPrice));
                                }
                                else
                                {
                                    SetUILabelText(labels[i], string.Format(strFormat, content[i].m_sCurrencyName + " " + content[i].m_dPrice));
                                }
                            }
                            break;
                        }
                    case TOTAL_ITEM_COIN:
                        {
                            SetUILabelText(labels[i], string.Format(strFormat, content[i].m_dTotalCoins));
                            break;
                        }
                    case TOTAL_ITEM_VIP_POINT:
                        {
                            SetUILabelText(labels[i], string.Format(strFormat, content[i].m_iTotalVP));
                            break;
                        }
                    // For RMB, the promo price is multiplied by ArgsCtrl's m_iUSD_To_RMB; for
                    // example, 2.5 with a factor of 7 shows "RMB 17.5". PRICE instead uses the
                    // stored local price directly.
                    case PROMO_PRICE:
                        {
                            if (content[i].m_sLocalCurrencyName != string.Empty && content[i].m_sLocalCurrencyName == "RMB")
                            {
                                SetUILabelText(labels[i], string.Format(strFormat, content[i].m_sLocalCurrencyName + " " + (content[i].m_fContentPromoPrice * ArgsCtrl.Instance.m_iUSD_To_RMB)));
                            }
                            else
                            {
                                SetUILabelText(labels[i], string.Format(strFormat, content[i].m_sCurrencyName + " " + content[i].m_fContentPromoPrice));
                            }
                            break;
                        }
                    case PROMO_RATE:
                        {
                            // The percent sign is added after formatting, so "{0}" with 30 gives
                            // "30%".
                            SetUILabelText(labels[i], string.Format(strFormat, content[i].m_fContentPromoRate) + "%");
                            break;
                        }
                    case PROMO_COIN:
                        {
                            SetUILabelText(labels[i], string.Format(strFormat, content[i].m_dContentPromoCoin));
                            break;
                        }
                    case TOGETHER:
                        {
                            // Each label gets the sum of the first two products' prices with its
                            // own product's currency name, so content must hold at least two
                            // products. For example, 1.5 and 2.5 show as "USD 4".
                            SetUILabelText(labels[i], string.Format(strFormat, content[i].m_sCurrencyName + " " + (content[0].m_dPrice + content[1].m_dPrice)));
                            break;
                        }
                    default:
                        {
                            // Unknown keys blank the label.
                            SetUILabelText(labels[i], string.Empty);
                            break;
                        }
                }
            }
        }
        else
        {
            SetUILabelsText(labels, string.Empty);
        }       
    }

    /// <summary>
    /// For each product that has a tag, it asks the tag whether the product's price qualifies. If
    /// so, it starts the tag's animation after half a second per index, so tag 0 waits 0.5 s and
    /// tag 2 waits 1.5 s. It then applies layout-specific sizes and positions and finishes with
    /// SnapByParentScale. The loop runs over content, and tags beyond the tag array are skipped.
    /// </summary>
    private void SetTreasureBowlUI(TreasureBowlTag[] _TagAry , ProductInfo[] content)
    {
        for (int i = 0; i < content.Length; i++)
        {
            if (i < _TagAry.Length && _TagAry[i] != null)
            {
                bool _IsShow = _TagAry[i].Check(content[i].m_dPrice);
                if (_IsShow)
                {
                    StartCoroutine(_TagAry[i].StartAnimation((i+1) * 0.5f));
                    if (Layout == LayoutTypes.PromoPrice_1P)
                    {
                        _TagAry[i].SetAnimationPosition(new Vector3(75f, 0f), new Vector3(95f, 0f));
                    }
					else if(this.Layout == LayoutTypes.Normal_Layout3P)
					{
                        if (i == 0)
                        {
                            _TagAry[i].SetUIWidgeSize(174 , 80);
                        }
                        if (i == 2)
                        {
                            _TagAry[i].SetUIWidgeSize(174 , 80);
                        }
					}
                    else if (this.Layout == LayoutTypes.PromoRate_3P)
                    {
                        if (i == 0)
                        {
                            _TagAry[i].SetUIWidgeSize(174, 80);
                            _TagAry[i].SetAnimationPosition(new Vector3(160f, 20f), new Vector3(180f, 20f));
                            _TagAry[i].transform.localPosition = new Vector3(160f , 20f);
                        }
                        if (i == 2)
                        {
                            _TagAry[i].SetUIWidgeSize(174, 80);
                            _TagAry[i].SetAnimationPosition(new Vector3(160f, 20f), new Vector3(180f, 20f));
                            _TagAry[i].transform.localPosition = new Vector3(160f, 20f);
                        }
                    }

                    _TagAry[i].SnapByParentScale();      
                }
            }
        }
    }

    /// <summary>
    /// Only starts the request and yields until it finishes. The Downloading state reads the result
    /// by polling _downloadADPicCtrl, not from this coroutine.
    /// </summary>
    private IEnumerator DownloadADPic(string fileURL)
    {
        if (_downloadADPicCtrl != null)
        {
            _downloadADPicCtrl.Dispose();
            _downloadADPicCtrl = null;
        }
        _downloadADPicCtrl = new WWW(fileURL);
        yield return _downloadADPicCtrl;
    }

    /// <summary>
    /// Called on entering Idle. It needs the sale root and its button controller; without them, the
    /// countdown keeps whatever ResetCountDownTime set.
    /// </summary>
    private void AdjustCountDownTime()
    {
        if (this.m_fsRoot == null)
	    {
	        return;
	    }
		
        if (this.m_fsRoot.FlashSaleButtonCtrl == null)
        {
            return;
        }
        //在魚機不走這邊
        if (DragonCtrl.State != DragonCtrl.DragonState.MACHINE)
        {
            this.ResetCountDownTime(this.m_fsRoot.FlashSaleButtonCtrl.CountDownTime);
        }       
    }

    /// <summary>
    /// Runs every 0.1 s from Init. isEnter is true on the first tick in a new state, so entry work
    /// runs once while the rest of each case repeats every tick. Most cases only set _stateNow and
    /// let the next tick act on it, so each step takes at least one tick.
    /// </summary>
    private void UpdateStatus()
    {
        // Missing sale info ends the page on the first tick.
        if (m_flashSaleinfo == null)
        {
            Debug.LogError("[UpdateStatus]  m_flashSaleinfo == null, destroy itself now");
            this.enabled = false;
            Destroy(this.gameObject);
            return;
        }

        bool isEnter = false;
        if (_stateNow != _stateLast)
        {
            isEnter = true;
            _stateLast = _stateNow;
        }

        switch (_stateNow)
        {
            case States.Init:
                {
                    if (isEnter)
                    {
                        ShowUIRoot(false);

                        // Reports the pop-up with the first product's sale ID and event type, and
                        // the taco flag as 1 or 0. The report is skipped when the content is empty
                        // or its first entry is null.
                        if (m_flashSaleinfo.product_content != null && m_flashSaleinfo.product_content.Length > 0 && m_flashSaleinfo.product_content[0] != null)
                        {
                            m_buyCtrl.SendFlashSalePopUp(this.m_flashSaleinfo.product_content[0].m_sFlashSaleID, m_flashSaleinfo.product_content[0].m_EventType, m_bIsTaco ? 1 : 0);
                        }
                        
                    }

                    // When a sale root exists but has not reached ReceiveInfo, the page waits at
                    // the loading circle; without a root it goes straight on.
                    if (m_fsRoot != null && m_fsRoot.NowStatus != FlashSaleRoot.State.ReceiveInfo)
                    {
                        _stateNow = States.StickAtLoadingCircle;
                    }
                    else
                    {
                        _stateNow = States.ReadyToDownloadPic;
                    }
                    break;
                }
            case States.ReadyToDownloadPic:
                {
                    // A disabled sale skips the picture and goes to Idle, whose entry destroys the
                    // page.
                    if (!m_flashSaleinfo.enable)
                    {
                        _stateNow = States.Idle;
                    }
                    else
                    {
                        // A download is needed when the URL changed or no texture is cached. For
                        // example, a second page with the same URL after a good fetch reuses the
                        // texture.
                        if (s_ADPicURLLast != m_flashSaleinfo.ad_pic_url || s_ADPicLast == null)
                        {
                            _needDownloadNewADPic = true;
                        }
                        else
                        {
                            _needDownloadNewADPic = false;
                        }
                        _stateNow = States.Downloading;
                    }
                    break;
                }
            case States.Downloading:
                {
                    if (isEnter)
                    {
                        if (_needDownloadNewADPic)
                        {
                            // A locally saved file is read through Downloader's local URL;
                            // otherwise the remote URL is fetched directly. The static URL is
                            // recorded as soon as the fetch starts, before it succeeds.
                            string sLocalFile = DragonCtrl.GetLocalFilename(m_flashSaleinfo.ad_pic_url);
                            if (string.IsNullOrEmpty(sLocalFile))
                            {
                                m_sFilePath = m_flashSaleinfo.ad_pic_url;
                            }else
                            {
                                m_sFilePath = Downloader.GetLocalURL(Downloader.FileType.ADPic, sLocalFile);
                            }
                            StartCoroutine(DownloadADPic(m_sFilePath));
                            s_ADPicURLLast = m_flashSaleinfo.ad_pic_url;

                            _downloadTimer.Reset();
                        }
                    }
                    else
                    {
                        if (_needDownloadNewADPic)
                        {
                            if (_downloadADPicCtrl.isDone)
                            {
                                // The old shared texture is destroyed before it is replaced, since
                                // only the static field refers to it here.
                                if (s_ADPicLast != null)
                                {
                                    Destroy(s_ADPicLast);
                                }

                                // Only PNG or JPG data is kept as the picture. Anything else
                                // leaves no cached texture, so the packaged background shows.
                                if (BaseFunc.IsPNG(_downloadADPicCtrl) || BaseFunc.IsJPG(_downloadADPicCtrl))
                                {
                                    s_ADPicLast = _downloadADPicCtrl.texture;
                                }
                                else
                                {
                                    s_ADPicLast = null;
                                }
                                // Saves the data under the last path segment of the URL; for
                                // example, "a/b/pic.png" gives "pic.png".
                                if (!string.IsNullOrEmpty(m_flashSaleinfo.ad_pic_url))
                                {
                                    string fileName = m_flashSaleinfo.ad_pic_url.Substring(m_flashSaleinfo.ad_pic_url.LastIndexOf('/') + 1);
                                    DragonCtrl.SavePicData(_downloadADPicCtrl, m_flashSaleinfo.ad_pic_url, fileName);
                                }
                                _stateNow = States.DownloadComplete;

                            }
                            else if (_downloadTimer.IsAbove(ArgsCtrl.Instance.m_fFlashSalePageLoadDefaultTextureTime))//loadtimeout, use default pic
                            {
                                // On timeout the request is disposed and the cached texture
                                // cleared, so the packaged background shows, and the page still
                                // moves on to DownloadComplete.
                                StopCoroutine(DownloadADPic(m_sFilePath));
                                _downloadADPicCtrl.Dispose();
                                _downloadADPicCtrl = null;

                                s_ADPicLast = null;

                                _stateNow = States.DownloadComplete;
                            }
                        }
                        else
                        {
                            _stateNow = States.DownloadComplete;
                        }
                    }
                    break;
                }
            case States.DownloadComplete:
                {
                    // Entry swaps the loading block for the black backdrop, shows the page root
                    // and starts sound.
                    if (isEnter)
                    {
                        ShowLoadingScreenBlock(false);
                        ShowBlackScreenBlock(true);
                        ShowUIRoot(true);
                        StartSound();
                    }

                    // Runs once, because the state moves to Idle in the same tick.
                    Texture texutre = GetTextureForADPic();

                    AdPicFromWebsiteTexture.mainTexture = texutre;

                    _stateNow = States.Idle;

                    break;
                }
            case States.Idle:
                {
                    if (isEnter)
                    {
						// A sale that became disabled ends the page on entering Idle; otherwise
						// the countdown is synced once.
						if (!m_flashSaleinfo.enable)
						{
						    Debug.LogError("flash sale is disable, destroy itself now");
						    this.enabled = false;
						    Destroy(this.gameObject);
						    return;
						}
                        AdjustCountDownTime();
                    }
                    break;
                }
            case States.WaitForBuyComplete:
                {
                    // Entry shows the loading block and disables the buy buttons so no second
                    // order can start. Each later tick checks the timeout, which shows an error
                    // message and moves to BuyComplete.
                    if (isEnter)
                    {
                        ShowLoadingScreenBlock(true);
                        SwitchBuyItemButtonClickable(false);
                    }
                    else
                    {
                        if (_waitForBuyCompleteTimer.IsAbove(WaitCtrl.WaitTimeBuySpecial))
                        {
                            ErrorInfo info = new ErrorInfo(ErrorType.CLIENT_PROTECT, 999, null, CMD.DEFAULT);
                            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, info);
                            _stateNow = States.BuyComplete;
                        }
                    }
                    break;
                }
            case States.BuyComplete:
                {
                    if (isEnter)
                    {
                        // The null sender makes the close handler log and fade out the page
                        // without raising s_ShowCallback(false) or advancing PurchaseManager.
                        OnXButtonClick(null, null);
                    }

                    break;
                }
            case States.StickAtLoadingCircle:
                {
                    // Holds the loading block until the sale root reports ReceiveInfo, then goes
                    // on to the picture. Without a root the page stays in this state.
                    if (isEnter)
                    {
                        ShowLoadingScreenBlock(true);
                    }

                    if (m_fsRoot == null)
                    {
                        return;
                    }

                    if (m_fsRoot.NowStatus == FlashSaleRoot.State.ReceiveInfo)
                    {
                        _stateNow = States.ReadyToDownloadPic;
                        ShowLoadingScreenBlock(false);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Order matters: SetUI picks m_UsingUIWidgeLayout, which the button wiring and colour saving
    /// read next. Each buy button's handler carries its index as ID, which OnBuyButtonClick uses as
    /// the product index. The page starts hidden; UpdateStatus then runs at once and every 0.1 s,
    /// and Timer starts after 1 s and runs every second.
    /// </summary>
    private void Init()
    {
        SetUI();
        _xButtonEventHandler = UIButtonEventSender.AddTo(XButton.gameObject, OnXButtonClick);
        UIButton[] btns = this.m_UsingUIWidgeLayout.BuyItemButtons;

        for (int i = 0; i < btns.Length; i++)
        {
            if (btns[i] == null)
            {
                continue;
            }
            UIButtonEventSender EH = UIButtonEventSender.AddTo(btns[i].gameObject, OnBuyButtonClick);
            EH.ID = i;
        }

        this._buttonsColorOrgnList.Clear();
        this._buttonsColorDarkList.Clear();
        for (int i = 0; i < btns.Length; i++)
        {
            UIButton btn = btns[i];
            if (btn == null)
            {
                continue;
            }

            UIWidget[] widgets = btn.GetComponentsInChildren<UIWidget>();
            Color[] colorList = new Color[widgets.Length];
            for (int j = 0; j < colorList.Length; j++)
            {
                colorList[j] = widgets[j].color;
            }
            this._buttonsColorOrgnList.Add(colorList);


            Color[] colorList1 = new Color[widgets.Length];
            for (int t = 0; t < colorList.Length; t++)
            {
                // Multiplying a Color by 0.5 also halves alpha, so the next line restores it. For
                // example, (1, 0.8, 0.2, 1) becomes (0.5, 0.4, 0.1, 1).
                colorList1[t] = (widgets[t].color * 0.5f);
                colorList1[t].a = widgets[t].color.a;
            }
            this._buttonsColorDarkList.Add(colorList1);
        }

        SortPanelDepth();

        ShowUIRoot(false);
        ShowLoadingScreenBlock(false);

        // 狀態改變
        InvokeRepeating("UpdateStatus", 0f, 0.1f);

        // 倒數計時
        InvokeRepeating("Timer", 1f, 1f);
    }

    #region Public interface
    /// <summary>
    /// Stores the sale data once per page and logs how the page opened. In the fish hunter state,
    /// every event type keeps the sale root and logs one event with the taco case and event type.
    /// Otherwise only Flash_Sale keeps the root; taco and resale events run without it, and unknown
    /// types are logged while the root stays unset.
    /// </summary>
    public void InitUI(FlashSaleInfo info, bool isTaco = false)
    {
        if (m_bHasInited)
	    { 
	        return;
	    }

        m_bHasInited = true;
        m_flashSaleinfo = info;
        m_bIsTaco = isTaco;

        if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
        {
            m_fsRoot = FlashSaleRoot.Instance;
            string LogCaseType = isTaco ? "TacoCall" : string.Empty;
            string eventType = info.m_EventType.ToString();
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_FLASH_SALE_PAGE_OPEN, LogCaseType, eventType);
            return;
        }

        switch(info.m_EventType)
        {
            case ProductInfo.EventKind.Flash_Sale:
                {
                    LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.VIEW_THE_PROMO_PACKAGE_SCREEN);
                    m_fsRoot = FlashSaleRoot.Instance;
                    break;
                }
            case ProductInfo.EventKind.Taco_Pre_First_Purchase:
            case ProductInfo.EventKind.Taco_Now_First_Purchase:
                {
                    LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.VIEW_TACO_FIRST_PURCHASE);
                    m_fsRoot = null;
                    break;
                }
            case ProductInfo.EventKind.Taco_Pre:
            case ProductInfo.EventKind.Taco_Now:
                {
                    LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.VIEW_POP_UP_TACO_PACKAGE_SCREEN);
                    m_fsRoot = null;
                    break;
                }
            case ProductInfo.EventKind.ReSale:
                {
                    // Resale logs a separate open event in the multiplayer game state.
                    if (DragonCtrl.State == DragonCtrl.DragonState.MULTI_PLAYER_GAME)
                    {
                        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.OC_OPEN_RESALE);
                    }
                    else
                    {
                        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.VIEW_RESALE);
                    }                    
                    m_fsRoot = null;
                    break;
                }
            default:
                {
                    Debug.LogError("FlashSale info.m_EventType: " + info.m_EventType);
                    break;
                }
        }

        
    }
    #endregion

    /// <summary>
    /// Applies the layout if Layout changed, then fills the buy count, coins, VIP points, prices
    /// and the style's extra row from m_flashSaleinfo. Rows are blanked when the info or its
    /// content is missing, and the buttons are synced with the sale's enable flag. With no widget
    /// set chosen, it calls ClickXButton(null) and stops.
    /// </summary>
    private void SetUI()
    {
        if (this._lastLayout != this.Layout)
        {
            SwitchPageLayout();
            this._lastLayout = this.Layout;
        }

        if (this.m_UsingUIWidgeLayout == null)
        {
            ClickXButton(null);
            return;
        }

        if (m_flashSaleinfo != null)
        {
            // Zero or more shows the number with its prefix, while a negative value such as -1
            // hides both.
            if (this._canBuyNumber >= 0)
            {
                if (this.m_UsingUIWidgeLayout.CanBuyNumberLabel != null)
                {
                    SetUILabelText(this.m_UsingUIWidgeLayout.CanBuyNumberLabel, _canBuyNumber.ToString());
                }
                if (this.m_UsingUIWidgeLayout.CanBuyNumberPrefixLabel != null)
                {
                    this.m_UsingUIWidgeLayout.CanBuyNumberPrefixLabel.enabled = true;
                }
            }
            else
            {
                if (this.m_UsingUIWidgeLayout.CanBuyNumberLabel != null)
                {
                    SetUILabelText(this.m_UsingUIWidgeLayout.CanBuyNumberLabel, string.Empty);
                }
                if (this.m_UsingUIWidgeLayout.CanBuyNumberPrefixLabel != null)
                {
                    this.m_UsingUIWidgeLayout.CanBuyNumberPrefixLabel.enabled = false;
                }
            }
        }
        else
        {
            if (this.m_UsingUIWidgeLayout.CanBuyNumberLabel != null)
            {
                SetUILabelText(this.m_UsingUIWidgeLayout.CanBuyNumberLabel, string.Empty);
            }
            if (this.m_UsingUIWidgeLayout.CanBuyNumberPrefixLabel != null)
            {
                this.m_UsingUIWidgeLayout.CanBuyNumberPrefixLabel.enabled = false;
            }
        }

        if (m_flashSaleinfo != null)
        {
            ProductInfo[] content = m_flashSaleinfo.product_content;
            if (content != null)
            {
                // Coin
                if (this.m_UsingUIWidgeLayout.CoinLabels != null)
                {
                    this.SetupLabelViaFlashSaleContent(this.m_UsingUIWidgeLayout.CoinLabels, content, TOTAL_ITEM_COIN, "{0:N0}");
                }
            }
            else
            {
                if (this.m_UsingUIWidgeLayout.CoinLabels != null)
                {
                    SetUILabelsText(this.m_UsingUIWidgeLayout.CoinLabels, string.Empty);
                }
            }
        }
        else 
        {
            SetUILabelsText(this.m_UsingUIWidgeLayout.CoinLabels, string.Empty);
        }

        if (m_flashSaleinfo != null)
        {
            ProductInfo[] cotent = m_flashSaleinfo.product_content;
            if (cotent != null)
            {
                // VipPoint
                if (this.m_UsingUIWidgeLayout.VipPointLabels != null)
                {
                    // VIP points get a VP prefix, so 2500 shows as "VP2,500".
                    this.SetupLabelViaFlashSaleContent(this.m_UsingUIWidgeLayout.VipPointLabels, cotent, TOTAL_ITEM_VIP_POINT, "VP{0:N0}");
                }           
            }
            else
            {
                if (this.m_UsingUIWidgeLayout.VipPointLabels != null)
                {
                    SetUILabelsText(this.m_UsingUIWidgeLayout.VipPointLabels, string.Empty);
                }
            }
        }
        else
        {
            if (this.m_UsingUIWidgeLayout.VipPointLabels != null)
            {
                SetUILabelsText(this.m_UsingUIWidgeLayout.VipPointLabels, string.Empty);
            }
        }

        if (m_flashSaleinfo != null)
        {
            ProductInfo[] content = m_flashSaleinfo.product_content;
            if (content != null)
            {
                this.SetupLabelViaFlashSaleContent(this.m_UsingUIWidgeLayout.PriceLabels, content, PRICE, "{0}");
                // Only the extra row that matches the current style is filled; the other styles'
                // rows keep their scene text.
                if (Layout == LayoutTypes.PromoPrice_1P || Layout == LayoutTypes.PromoPrice_2P || Layout == LayoutTypes.PromoPrice_3P)
                {
                    SetupLabelViaFlashSaleContent(this.m_UsingUIWidgeLayout.PromoPriceLabels, content, PROMO_PRICE, "{0}");                 
                }
                else if (Layout == LayoutTypes.PromoRate_1P || Layout == LayoutTypes.PromoRate_3P)
                {
                    SetupLabelViaFlashSaleContent(this.m_UsingUIWidgeLayout.PromoRateLabels, content, PROMO_RATE, "{0}");                    
                }
                else if (Layout == LayoutTypes.Discount_Layout1P || Layout == LayoutTypes.Discount_Layout2P || Layout == LayoutTypes.Discount_Layout3P)
                {
                    SetupLabelViaFlashSaleContent(this.m_UsingUIWidgeLayout.DiscountCoinLabels, content, PROMO_COIN, "{0:N0}");
                }
                else if (Layout == LayoutTypes.Together_Layout2P)
                {
                    SetupLabelViaFlashSaleContent(this.m_UsingUIWidgeLayout.PromoPriceLabels, content, TOGETHER, "{0}");
                }
            }
            else
            {
                SetUILabelsText(this.m_UsingUIWidgeLayout.PriceLabels, string.Empty);
            }
        }
        else
        {
            SetUILabelsText(this.m_UsingUIWidgeLayout.PriceLabels, string.Empty);
        }

        // For Buy Button Clickable
        if (m_flashSaleinfo != null)
        {
            // The buttons change only when the flag differs from the value last applied.
            bool isButtonsClickable = m_flashSaleinfo.enable;
            if (isButtonsClickable != _lastButtonsEnable)
            {
                SwitchBuyItemButtonClickable(isButtonsClickable);
            }
            _lastButtonsEnable = isButtonsClickable;
        }
    }

    /// <summary>
    /// Runs every second from Init. The count stops at zero, the label shows hours, minutes and
    /// seconds, and buying is greyed out once time is up or no purchases remain. Nothing here
    /// enables the buttons again.
    /// </summary>
    void Timer()
    {
        _countDownTime--;
        if (_countDownTime < 0)
        {
            _countDownTime = 0;
        }
        SetUILabelText(this.m_UsingUIWidgeLayout.CountDownTimeLabel, ParseSeconds2HrMinSecFormat(_countDownTime));

        if (_countDownTime <= 0 || _canBuyNumber == 0)
        {
            SwitchBuyItemButtonClickable(false);
        }
    }

    /// <summary>
    /// The int cast drops fractions, so 59.9 becomes 59. The label changes on the next Timer tick,
    /// which also subtracts one.
    /// </summary>
    public void ResetCountDownTime(float countdownTime)
    {
        _countDownTime = (int)countdownTime;
    }

    #region utils

    /// <summary>
    /// Negative input shows as zero, and hours do not wrap at 24: 90061 seconds gives "25:01:01".
    /// </summary>
    string ParseSeconds2HrMinSecFormat(int sec)
    {
        if (sec < 0)
        {
            sec = 0;
        }
        int seconds = sec % 60;
        int minute = (sec / 60) % 60;
        int hour = (sec / 3600);
        return string.Format("{0:00}:{1:00}:{2:00}", hour, minute, seconds);
    }

    #endregion

    #region Events

    /// <summary>
    /// Logs a close event chosen by game state and event type, so m_flashSaleinfo must not be null
    /// here. The fish hunter state logs one event carrying the taco case and event type for every
    /// kind. Only a real click, with a non-null sender, raises s_ShowCallback(false) and advances
    /// PurchaseManager. Every call then starts the fade-out and the delayed ClickXButton.
    /// </summary>
    void OnXButtonClick(object o, EventArgs e)
    {
        if (DragonCtrl.State == DragonCtrl.DragonState.MULTI_PLAYER_GAME)
        {
            switch (this.m_flashSaleinfo.m_EventType)
            {
                case ProductInfo.EventKind.Flash_Sale:
                    {
                        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.OC_CLICK_SALE_CLOSE);
                        break;
                    }
                case ProductInfo.EventKind.Taco_Pre_First_Purchase:
                case ProductInfo.EventKind.Taco_Now_First_Purchase:
                    {
                        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.OC_CLICK_TACO_FIRST_PURCHASE_CLOSE);
                        break;
                    }
                case ProductInfo.EventKind.Taco_Pre:
                case ProductInfo.EventKind.Taco_Now:
                    {
                        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.OC_CLICK_TACO_CLOSE);
                        break;
                    }
                case ProductInfo.EventKind.ReSale:
                    {
                        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.OC_CLICK_RESALE_CLOSE);
                        break;
                    }
                default:
                    {
                        Debug.LogError("FlashSale info.m_EventType: " + this.m_flashSaleinfo.m_EventType);
                        break;
                    }
            }
        }
        else if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
        {
            string LogCaseType = m_bIsTaco ? "TacoCall" : string.Empty;
            string eventType = m_flashSaleinfo.m_EventType.ToString();
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_FLASH_SALE_PAGE_CLOSE, LogCaseType, eventType);
        }
        else
        {
            switch (this.m_flashSaleinfo.m_EventType)
            {
                case ProductInfo.EventKind.Flash_Sale:
                    {
                        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLOSE_POP_UP_PROMO_PACKAGE_SCREEN);
                        break;
                    }
                case ProductInfo.EventKind.Taco_Pre_First_Purchase:
                case ProductInfo.EventKind.Taco_Now_First_Purchase:
                    {
                        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLOSE_TACO_FIRST_PURCHASE);
                        break;
                    }
                case ProductInfo.EventKind.Taco_Pre:
                case ProductInfo.EventKind.Taco_Now:
                    {
                        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLOSE_POP_UP_TACO_PACKAGE_SCREEN);
                        break;
                    }
                case ProductInfo.EventKind.ReSale:
                    {
                        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLOSE_RESALE);
                        break;
                    }
                default:
                    {
                        Debug.LogError("FlashSale info.m_EventType: " + this.m_flashSaleinfo.m_EventType);
                        break;
                    }
            }
        }

        if (o != null)
        {
            if (s_ShowCallback != null)
            {
                s_ShowCallback(false);
            }
            PurchaseManager.GoNextState();
        }

        StartCoroutine(WaitToDestroy(UIRootTweener.duration));
    }

    /// <summary>
    /// Accepts clicks only in Idle, so clicks during loading, download or a pending order are
    /// dropped. The sender's ID is the button index set in Init and picks the product at the same
    /// index. An index past the buttons or products, or a null product, is logged and ignored.
    /// </summary>
    void OnBuyButtonClick(object o, EventArgs e)
    {
        if (_stateNow != States.Idle)
        {
            return;
        }

        UIButtonEventSender.OnTriggerArgs ue = e as UIButtonEventSender.OnTriggerArgs;
        if (ue == null)
        {
            Debug.LogError("[OnBuyButtonClick]  UIButtonEventSender ue = e as UIButtonEventSender; ue == null");
            return;
        }
        int index = ue.ID;

        UIButton[] btns = this.m_UsingUIWidgeLayout.BuyItemButtons;

        if (index >= btns.Length)
        {
            Debug.LogError(string.Format("[OnBuyButtonClick]  index:{0} >= btns.Length:{1}", index, btns.Length));
            return;
        }

        ExtraLog.EvleTecDebug.LogWarning("Flash Sale BUYNOW button clicked, index: " + index);

        if (_stateNow != States.Idle)
        {
            Debug.LogWarning(string.Format("_stateNow[{0}] != States.Idle, not ready to buy", _stateNow));
            return;
        }

        if (m_flashSaleinfo == null)
        {
            Debug.LogError("[OnBuyButtonClick]  m_flashSaleinfo == null");
            return;
        }

        // product_content must be non-null here, since its length is read directly.
        if (index >= m_flashSaleinfo.product_content.Length)
        {
            Debug.LogError(string.Format("[OnBuyButtonClick]  index:{0} >= m_flashSaleinfo.product_content.Length:{1}", index, m_flashSaleinfo.product_content.Length));
            return;
        }

        ProductInfo content = m_flashSaleinfo.product_content[index];

        if (content == null)
        {
            Debug.LogError(string.Format("[OnBuyButtonClick]  FlashSaleInfo.Content content = m_flashSaleinfo.product_content[{0}] content == null", index));
            return;
        }

        // Hooked before the order is sent so the result cannot arrive before the handler is in
        // place; the handler unhooks itself when it runs.
        BuyCtrl.s_BuyProductCallback += OnBuyItemComplete;
        Debug.LogError("FlashSalePage BuyCtrl.s_BuyProductCallback += this.OnBuyItemComplete");
        m_buyCtrl.SendMakeOrder(content, m_bIsTaco);
        // The next UpdateStatus tick enters this state, shows the loading block and disables the
        // buttons.
        _stateNow = States.WaitForBuyComplete;
        _waitForBuyCompleteTimer.Reset();

        // The fish hunter state also logs the buy with the taco case and event type.
        if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
        {
            string LogCaseType = m_bIsTaco ? "TacoCall" : string.Empty;
            string eventType = m_flashSaleinfo.m_EventType.ToString();
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_FLASH_SALE_PAGE_BUY, LogCaseType, eventType);
        }
    }

    #endregion
}
