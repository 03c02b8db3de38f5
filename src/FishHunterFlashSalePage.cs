/*
 * Runs a flash-sale purchase popup. InitUI picks a layout template from the product count and
 * layout type and fills each product card, while UpdateStatus, polled every 0.1 seconds from Init,
 * drives a state machine from Init through picture download to Idle. The download coroutine,
 * button handlers and BuyCtrl callbacks change _stateNow from outside, and UpdateStatus reacts on
 * its next tick. A buy waits in WaitForBuyComplete for OnBuyItemComplete or a timeout, and a
 * refresh re-requests the sale info and restarts at Init. UpdateStatus closes the page if the sale
 * info is missing or disabled, and OnDestroy unsubscribes its handlers and frees downloaded
 * textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Items;

//////////////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// 漁獵首購
/// </summary>
//////////////////////////////////////////////////////////////////////////////////////////
public class FishHunterFlashSalePage : PopUpMessageBase
{
    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 漁獵首購頁面開關事件
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    public static event VoidBoolCallBack s_ShowCallback;

    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 漁獵首購關閉結束事件
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    public static event VoidEmptyCallBack s_FinishCallback;

    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 商品UI參數群組
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    [System.Serializable]
    public class ProductUIGroup
    {
        /// <summary>
        /// Shown only when the product's total coins are above zero; SetProductUIData hides it
        /// otherwise.
        /// </summary>
        public GameObject m_coinRoot;           //! 金幣組件Root
        public UILabel m_coinLabel;             //! 金幣數值Lebel
        public UILabel m_vpLabel;               //! 商品VP數值Lebel
        public UILabel m_priceLabel;            //! 商品價錢
        public UIButton m_buyItemButton;        //! 商品購買按鈕
        public GameObject m_buyItemBtnLight;    //! 商品購買按鈕上的光
        public Transform m_itemIconCenterTrans; //! 道具圖示群Root
        /// <summary>
        /// Applied as a uniform local scale to each newly instantiated item icon; icons reused from
        /// m_ItemObjList keep the scale they were created with.
        /// </summary>
        public float m_fIconScale = 1.1f;       //! 道具圖示縮放大小
        /// <summary>
        /// The grid cell width is m_fMaxIconWidth while the icon count stays below m_iMaxIconCount
        /// and m_fMinIconWidth at or above it, so with the defaults three items get 130 and four
        /// get 100.
        /// </summary>
        public float m_fMaxIconWidth = 130f;    //! 道具圖示少時顯示的間距
        public float m_fMinIconWidth = 100f;    //! 道具圖示多時顯示的間距
        /// <summary>
        /// Threshold for switching to the narrower cell width; under a THREE_IN sale, more items
        /// than this are split into two rows.
        /// </summary>
        public int m_iMaxIconCount = 4;         //! 允許顯示最大數量
        /// <summary>
        /// Grows lazily as products need more icons; surplus entries are deactivated rather than
        /// destroyed, so a later fill can reuse them.
        /// </summary>
        [HideInInspector]
        public List<ItemObjCtrl> m_ItemObjList;  //! 實際使用的圖標清單
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 商品類型
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    private enum ProductType
    {
        /// <summary>
        /// Chosen in InitUI from the smaller of the product count and the template's card count;
        /// only THREE_IN changes icon layout in SetProductUIData.
        /// </summary>
        TWO_IN,                                 //! 2商品型
        THREE_IN,                               //! 3商品型
        FOUR_IN,                                //! 4商品型
        OTHER                                   //! 其它
    }

    /// <summary>
    /// Selects which UITexture receives the advertising picture: TEXTURE_V2 routes it to
    /// m_TextureFor3And4, anything else to m_AdPicFromWebsiteTexture.
    /// </summary>
    [Serializable]
    public enum TextureType
    {
        TEXTURE_V1,                            //! 版號 1 原本廣告圖做法      
        TEXTURE_V2                             //! 版號 2 拆成兩張後面有圖示
    }

    /// <summary>
    /// InitUI indexes m_SaleLayOuts by product count minus one, so entry 0 is for one product,
    /// entry 1 for two, and so on.
    /// </summary>
    [Serializable]
    public class SaleLayOutSetting
    {
        /// <summary>
        /// Indexed by the sale JSON's layout_type value; only the template at that index inside the
        /// chosen entry is activated.
        /// </summary>
        public List<TemplateSetting> m_TemplateList = new List<TemplateSetting>(); //! 依照商品數量及平台選出版型
    }

    [Serializable]
    public class TemplateSetting
    {
        /// <summary>
        /// Activated for the matching template and deactivated for every other template in InitUI.
        /// </summary>
        public GameObject m_UIRoot;                                     //! 根 
        public TextureType m_TextureType;                               //! 0:原本廣告圖做法 1:拆成兩張後多做一種圖片
        /// <summary>
        /// Cards are filled in product order; cards beyond the product count are left as they were.
        /// </summary>
        public List<ProductUIGroup> m_productUIGroup = new List<ProductUIGroup>(); //! 商品列表
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 漁獵首購狀態
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    public enum States
    {
        Init,                               //! 初始
        ReadyToDownloadPic,                 //! 準備下載AD圖
        Downloading,                        //! 下載中
        DownloadComplete,                   //! 下載完成
        /// <summary>
        /// Set by OnClickReFreshBtn while new sale info is requested; UpdateStatus has no case for
        /// it, so nothing happens until OnReceiveFlashSale resets the state to Init.
        /// </summary>
        Refresh,
        Idle,                               //! 閒置中
        WaitForBuyComplete,                 //! 等待購買成功訊息
        BuyComplete,                        //! 購買完成訊息
        BuyCancel,                          //! 中斷購買(第3方取消)
        /// <summary>
        /// UpdateStatus has no case for Close, so once set the state machine stops acting while the
        /// closing tween runs.
        /// </summary>
        Close                               //! 關閉中
    }

    // TweenScale Component 需要自動進場, 退場
    public TweenScale UIRootTweener;    //! UI Root 的 Tweener
    public GameObject m_buyItemBtnLight;

    /// <summary>
    /// 背景AD的圖
    /// </summary>
    public UITexture m_AdPicFromWebsiteTexture;     //! 商品左半邊的圖片
    /// <summary>
    /// Enabled instead of m_AdPicFromWebsiteTexture when the chosen template is TEXTURE_V2.
    /// </summary>
    [SerializeField]
    UITexture m_TextureFor3And4;                    //! 當選取模板二時用來切換顯示圖片
    [SerializeField]
    GameObject m_LoadingCircle;                     //! 讀取中圖示
    /// <summary>
    /// Disabled while a purchase is pending and re-enabled in OnBuyItemComplete.
    /// </summary>
    [SerializeField]
    UIButton m_XBtn;                                //! controll the switch of Btn Click

    // runtime data
    private FlashSaleInfo m_flashSaleinfo;                                      //! FlashSale dataa
    /// <summary>
    /// Set by DownloadADPic on success; null makes GetTextureForADPic fall back to the bundled
    /// default.
    /// </summary>
    private Texture m_ADPicLastTexture;                                         //! AD圖檔

    /// <summary>
    /// Start reads BuyCtrl.Instance again, so the page uses the instance present at Start time.
    /// </summary>
    private BuyCtrl m_buyCtrl = BuyCtrl.Instance;                               //! 購買控制物件

    /// <summary>
    /// URL handed to DownloadADPic: either the remote ad_pic_url or a local-file URL for a cached
    /// copy.
    /// </summary>
    private string m_sFilePath = String.Empty;                                  //! m_AdPicFromWebsiteTexture 的路徑
    /// <summary>
    /// Set only when a cached copy exists; DownloadADPic deletes that file if the load returns too
    /// few bytes.
    /// </summary>
    [SerializeField]
    private string m_sLocalFilePath = String.Empty;                             //! 快取AD圖的的路徑

    /// <summary>
    /// Bundle resource name loaded by GetTextureForADPic when no downloaded picture is available.
    /// </summary>
    private const string DEFAULT_TEXTURE_NAME = "ocean_so_us";                  //! 預設的AD圖名稱
    /// <summary>
    /// Reset when the download starts; Downloading gives up once it exceeds ArgsCtrl's
    /// m_fFlashSalePageLoadDefaultTextureTime.
    /// </summary>
    private Timer m_downloadTimer = new Timer();                                //! 下載物件
    /// <summary>
    /// Kept so a timed-out download can be stopped before it writes m_ADPicLastTexture or the
    /// state.
    /// </summary>
    private Coroutine m_downloadCoroutine;                                      //! 下載中的協程
    /// <summary>
    /// Byte-count threshold: responses of this size or less are treated as failed downloads.
    /// </summary>
    private float m_MinPicBytes = 200.0f;
    /// <summary>
    /// Read by SetProductUIData for the icon grid, so it must be final before the cards are filled,
    /// as InitUI arranges.
    /// </summary>
    private ProductType m_SaleType = ProductType.OTHER;                         //! 商品型式:2,3或4商品型
    /// <summary>
    /// Makes InitUI run once; OnReceiveFlashSale clears it to allow a refill after a refresh.
    /// </summary>
    private bool m_bHasInited;
    /// <summary>
    /// Read from the optional TacoCall field of InitUI's JSON and passed as an extra string to the
    /// close and buy log events.
    /// </summary>
    private bool m_bIsTacoCall;
    private List<UIButton> m_buyItemBtns;               //! 商品按鈕框
    /// <summary>
    /// Flat list with one entry per UIWidget under every buy button, in layout order;
    /// SwitchBuyItemButtonClickable walks the buttons in the same order so the indices line up.
    /// </summary>
    private List<Color> m_btnOriginalColors;            //! 商品按鈕框原始顏色
    private List<Color> m_btnDarkColors;                //! 商品按鈕框更暗的顏色
    /// <summary>
    /// Copied from the chosen template's TextureType in InitUI and read in DownloadComplete to pick
    /// the target texture.
    /// </summary>
    private bool m_bIsTextureTwo;
    /// <summary>
    /// Reset when a buy is sent; WaitForBuyComplete shows an error and ends the buy once it exceeds
    /// WaitCtrl.WaitTimeBuySpecial.
    /// </summary>
    private Timer m_waitForBuyCompleteTimer = new Timer();//! 等購買完成的Timer

    /// <summary>
    /// True only when no cached file name was found, so a successful remote download is written to
    /// the ADPic cache.
    /// </summary>
    private bool m_bSvaePic;
    private bool m_bIsRefresh;                          //! 用來在刷新時重新播放動畫
    /// <summary>
    /// Enabled at Start from BuyCtrl's m_bFHFlashCanRefresh, disabled on click, and re-enabled by
    /// RefreshTimeEnd.
    /// </summary>
    [SerializeField]
    UIButton m_RefreshBtn;
    /// <summary>
    /// 漁獵首購的版型設定
    /// </summary>
    [SerializeField]
    private List<SaleLayOutSetting> m_SaleLayOuts = new List<SaleLayOutSetting>();
    /// <summary>
    /// True when the shown picture is the bundled default, so the destroy steps in OnDestroy and
    /// DownloadComplete skip it.
    /// </summary>
    private bool m_bUseDefault;
    ///<summary>
    ///目前的狀態機狀態
    /// </summary>
    private States _stateNow = States.Init;                            //! 目前的狀態;
    /// <summary>
    /// Starts different from _stateNow so the first UpdateStatus tick sees Init as a state change
    /// and runs its entry step.
    /// </summary>
    private States _stateLast = States.Idle;                           //! 上一個狀態

    /// <summary>
    /// Read-only view for other code; all writes go through _stateNow inside this class.
    /// </summary>
    public States StateNow
    {
        get { return _stateNow; }
    }
    /// <summary>
    /// Latches the close triggered by missing or disabled sale info, so UpdateStatus, which keeps
    /// running every 0.1 seconds, calls ClickXButton just once.
    /// </summary>
    private bool m_bCloseWindowForNull;
    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 初始
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    void Start()
    {
        // Sets up the shared BuyCtrl flags and subscriptions before Init starts polling, and
        // routes the Android escape key to PurchaseManagerGoNext.
        m_buyCtrl = BuyCtrl.Instance;
        // Paired with SetLobbyBarPanelStatic(false) in OnDestroy.
        EfficacyControler.SetLobbyBarPanelStatic(true);

        // Listeners hear true here and false in OnDestroy.
        if (s_ShowCallback != null) { s_ShowCallback(true); }
        if(m_buyCtrl.m_bFHFlashCanRefresh)
        {
            m_RefreshBtn.isEnabled = true;
        }
        else
        {
            m_RefreshBtn.isEnabled = false;
        }
        // Removed in OnDestroy; RefreshTimeEnd re-enables the refresh button when this event
        // fires.
        m_buyCtrl.m_FHRefreshEvent += RefreshTimeEnd;
        // Cleared in OnDestroy, and temporarily in OnClickReFreshBtn while a refresh is pending.
        m_buyCtrl.m_bIsShowingFHFlashSalePage = true;
        Init();
        // Plain assignment replaces any handler already there; OnDestroy removes it with -=.
        AndroidStub.MonoRef.m_IsAndroidKeyEscapPressCallBack = PurchaseManagerGoNext;
    }

	//////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// 銷毀時要重設的
	/// </summary>
	//////////////////////////////////////////////////////////////////////////////////////////
	void OnDestroy()
    {
        // Stops the polled state machine and any download or close coroutine first, so neither
        // touches the page during or after teardown.
        CancelInvoke("UpdateStatus");
        StopAllCoroutines();

        EfficacyControler.SetLobbyBarPanelStatic(false);
        // The buy and refresh subscriptions are removed even when no buy or refresh was started,
        // which removing an absent handler allows.
        BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;
        BuyCtrl.FHFlashSaleInfoCallback -= OnReceiveFlashSale;
        m_buyCtrl.m_FHRefreshEvent -= RefreshTimeEnd;
        m_buyCtrl.m_bIsShowingFHFlashSalePage = false;
        // s_FinishCallback fires before s_ShowCallback(false).
        if (s_FinishCallback != null) { s_FinishCallback(); }

        ShowBlackScreenBlock(false);
        if (s_ShowCallback != null) s_ShowCallback(false);

        if (AndroidStub.MonoRef != null)
        {
            AndroidStub.MonoRef.m_IsAndroidKeyEscapPressCallBack -= PurchaseManagerGoNext;
        }
        // Downloaded textures are destroyed here; when m_bUseDefault is set the current picture is
        // the bundled default and is left alone.
        if(!m_bUseDefault)
        {
            if (m_AdPicFromWebsiteTexture.mainTexture != null)
            {
                GameObject.Destroy(m_AdPicFromWebsiteTexture.mainTexture);
            }
            if(m_TextureFor3And4.mainTexture != null)
            {
                GameObject.Destroy(m_TextureFor3And4.mainTexture);
            }
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 初始化UI
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    public void InitUI(FlashSaleInfo info, JSON data)
    {
        // Repeat calls are ignored until OnReceiveFlashSale clears m_bHasInited.
        if (m_bHasInited)
        {
            return;
        } 
        m_bHasInited = true;
        // TacoCall is optional; when absent, m_bIsTacoCall keeps its previous value.
        if (data != null && data.fields.ContainsKey("TacoCall"))
        {
            m_bIsTacoCall = data.ToBoolean("TacoCall");
        }
        m_flashSaleinfo = info;
        // Only Fish_Hunter_Sale is expected; any other kind is logged as an error but still
        // rendered.
        switch (info.m_EventType)
        {
            case ProductInfo.EventKind.Fish_Hunter_Sale:
                break;
            default:
                Debug.LogError("FishHunter FlashSale Page info.m_EventType: " + info.m_EventType);
                break;
        }

        if (info.product_content != null && info.product_content.Length > 0)
        {
            // Row in m_SaleLayOuts: 2 products select index 1, 4 products index 3.
            int iPage = info.product_content.Length - 1;
            // Column in that row's template list, read from the sale JSON.
            int iLayout = info.m_JSON.ToInt("layout_type");//1 的意義4個1, 2:4個2 
            if (m_SaleLayOuts != null && m_SaleLayOuts.Count > 0)
            {
                // Walks every template of every row so the single matching one is shown and all
                // others are hidden; if iPage or iLayout is out of range, no template is shown.
                for (int i = 0; i < m_SaleLayOuts.Count; i++)
                {
                    for (int j = 0; j < m_SaleLayOuts[i].m_TemplateList.Count; j++)
                    {
                        var temp = m_SaleLayOuts[i].m_TemplateList[j];
                        //! 找到需要秀的page
                        if (i == iPage && j == iLayout)
                        {
                            //! 把region開啟
                            if (temp.m_UIRoot.activeSelf == false) { temp.m_UIRoot.SetActive(true); }
                            if (temp.m_productUIGroup != null)
                            {
                                if(temp.m_TextureType == TextureType.TEXTURE_V2)
                                {
                                    m_bIsTextureTwo = true;
                                }
                                else
                                {
                                    m_bIsTextureTwo = false;
                                }
                                //! 3種商品數
                                int iProductCount = Mathf.Min(info.product_content.Length, temp.m_productUIGroup.Count);

                                //! 決定商品型態
                                switch (iProductCount)
                                {
                                    case 2: { m_SaleType = ProductType.TWO_IN; } break;
                                    case 3: { m_SaleType = ProductType.THREE_IN; } break;
                                    case 4: { m_SaleType = ProductType.FOUR_IN; } break;
                                    default: { m_SaleType = ProductType.OTHER; } break;
                                }

                                // 4商品型的Template 顯示成3商品型的處理
                                if (iLayout == 1)
                                {
                                    m_SaleType = ProductType.THREE_IN;
                                }
                                // 依商品填入UI
                                for (int ii = 0; ii < iProductCount; ii++)
                                {
                                    SetProductUIData(info.product_content[ii], temp.m_productUIGroup[ii]);
                                }
                            }
                        }
                        else
                        {
                            if (temp.m_UIRoot.activeSelf) { temp.m_UIRoot.SetActive(false); }
                        }
                    }
                }
            }
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 點XBtn 折返
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    public void OnXButtonClick(object o, EventArgs e)
    {
        // Setting Close first leaves UpdateStatus with nothing to do while the tween plays.
        _stateNow = States.Close;
        if (o != null) //! 這地方若為空的表示是用XButton以外的方式關閉
        {
            // Only a real X press advances PurchaseManager and logs the close; internal closes
            // such as a finished buy or a failed refresh pass null.
            PurchaseManager.GoNextState();
            string sTacoCall = m_bIsTacoCall ? "TacoCall" : string.Empty;
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_FIRSTPURCHASE_CLOSE, sTacoCall, String.Empty, false);
        }
        // Plays the scale tween backwards and closes the page after its duration.
        StartCoroutine(WaitToDestroy(UIRootTweener.duration));
    }

    /// <summary>
    /// 什麼狗屁事情啊,不會寫成陣列啊
    /// </summary>
    /// <param name="o"></param>
    /// <param name="e"></param>
    public void OnBuyButtonClick_0(object o, EventArgs e) { OnBuyButtonClick(0); }
    /// <summary>
    /// Each wrapper forwards a fixed card index to OnBuyButtonClick, matching product_content
    /// order.
    /// </summary>
    public void OnBuyButtonClick_1(object o, EventArgs e) { OnBuyButtonClick(1); }
    public void OnBuyButtonClick_2(object o, EventArgs e) { OnBuyButtonClick(2); }
    public void OnBuyButtonClick_3(object o, EventArgs e) { OnBuyButtonClick(3); }
    /////////////////////////////////////////////////////////////////////////////////////////
    ///// <summary>
    ///// 商品按鈕
    ///// </summary>
    /////////////////////////////////////////////////////////////////////////////////////////
    public void OnBuyButtonClick(int iProductIdx)
    {
        // A buy is accepted only from Idle, so taps during download or a pending buy are ignored,
        // and an index past the product list is dropped.
        if (_stateNow != States.Idle || iProductIdx >= m_flashSaleinfo.product_content.Length)
            return;

        m_LoadingCircle.SetActive(true);                        //! Wait
        m_XBtn.isEnabled = false;
        ProductInfo info = m_flashSaleinfo.product_content[iProductIdx];
        // Subscribed per purchase; OnBuyItemComplete removes it on the first result.
        BuyCtrl.s_BuyProductCallback += OnBuyItemComplete;
        Debug.LogError("FishHunterFlashSalePage BuyCtrl.s_BuyProductCallback += this.OnBuyItemComplete");
        m_buyCtrl.SendMakeOrder(info, false);                   // Buy it!!
        // UpdateStatus picks this up on its next tick, dims the buttons and starts checking the
        // timer reset below.
        _stateNow = States.WaitForBuyComplete;                  // Wait for buy complete
        m_waitForBuyCompleteTimer.Reset();  // 重設 _waitForBuyCompleteTimer
        string sTacoCall = m_bIsTacoCall ? "TacoCall" : string.Empty;
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_FIRSTPURCHASE_BUY, sTacoCall, String.Empty, false);
    }

    public void OnClickReFreshBtn()
    {
        // Refresh is allowed only from Idle.
        if (_stateNow != States.Idle) { return; }
        _stateNow = States.Refresh;
        // Hides the page at once; Idle replays the scale tween after the new info arrives.
        m_UIRoot.transform.localScale = Vector3.zero;
        m_LoadingCircle.SetActive(true);
        // Polling stops until OnReceiveFlashSale restarts it, so the old info can neither close
        // nor advance the page in the meantime.
        CancelInvoke("UpdateStatus");
        // The button stays disabled until m_FHRefreshEvent calls RefreshTimeEnd.
        m_RefreshBtn.isEnabled = false;
        // Cleared while the request is pending and set back to true in OnReceiveFlashSale.
        m_buyCtrl.m_bIsShowingFHFlashSalePage = false;

        BuyCtrl.FHFlashSaleInfoCallback += OnReceiveFlashSale;
        m_buyCtrl.SendGetFHFlashSale(false);
        m_buyCtrl.FHRefreshBtnTimer();
    }
    //////////////////////////////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////////////////////////////
    //! 功能函式
    //////////////////////////////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////////////////////////////

    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 修正有些場景沒有調整頁面排序
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    void Init()
    {
        // A zero offset keeps the root's own vertical position.
        if (m_UIRoot != null && m_buyCtrl.m_fFHFlashSalePageOffset != 0)
        {
            Vector3 pos = m_UIRoot.transform.localPosition;
            pos.y = m_buyCtrl.m_fFHFlashSalePageOffset;
            m_UIRoot.transform.localPosition = pos;
        }
        SortPanelDepth();                                   //! 調整Depth到最上層

        // Kept hidden behind the loading circle until the state machine reaches DownloadComplete.
        ShowUIRoot(false);
        m_LoadingCircle.SetActive(true);                    //! 顯示伺服器連線中資訊
        //! 找出 buyButton 的clildren
        m_buyItemBtns = new List<UIButton>();
        m_btnOriginalColors = new List<Color>();
        for (int i = 0; i < m_SaleLayOuts.Count; i++)
        {
            for (int j = 0; j < m_SaleLayOuts[i].m_TemplateList.Count; j++)
            {
                for (int ii = 0; ii < m_SaleLayOuts[i].m_TemplateList[j].m_productUIGroup.Count; ii++)
                {
                    UIButton btn = m_SaleLayOuts[i].m_TemplateList[j].m_productUIGroup[ii].m_buyItemButton;
                    m_buyItemBtns.Add(btn);
                    // GetComponentsInChildren also returns a widget on the button itself; this
                    // order must match the later walk in SwitchBuyItemButtonClickable.
                    UIWidget[] widgets = btn.GetComponentsInChildren<UIWidget>();
                    for (int iii = 0; iii < widgets.Length; iii++)
                    {
                        m_btnOriginalColors.Add(widgets[iii].color);
                    }
                }
                
            }
        }
        m_btnDarkColors = new List<Color>();
        for (int i = 0; i < m_btnOriginalColors.Count; i++)
        {
            // Halves RGB and keeps alpha, e.g. (1, 0.8, 0.4, 1) becomes (0.5, 0.4, 0.2, 1).
            Color c = m_btnOriginalColors[i] * 0.5f;
            c.a = m_btnOriginalColors[i].a;
            m_btnDarkColors.Add(c);
        }

        // start update status
        InvokeRepeating("UpdateStatus", 0.0f, 0.1f);
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 設定商品資訊到購買按鈕上
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    void SetProductUIData(ProductInfo info, ProductUIGroup productUI)
    {
        GameObject coinRoot = productUI.m_coinRoot;
        // Coins are shown only for a positive total.
        bool bIsCoinExist = info.m_dTotalCoins > 0 ? true : false;
        if (bIsCoinExist)
        {
            // N0 adds group separators and drops decimals, e.g. 1234567 shows as 1,234,567 under a
            // culture that uses commas.
            SetUILabelText(productUI.m_coinLabel, string.Format("{0:N0}", info.m_dTotalCoins));
            if (coinRoot != null && !coinRoot.activeInHierarchy)
            {
                coinRoot.SetActive(true);
            }
        }
        else
        {
            if (coinRoot != null && coinRoot.activeInHierarchy)
            {
                coinRoot.SetActive(false);
            }
        }
        SetUILabelText(productUI.m_vpLabel, string.Format("VP{0:N0}", info.m_iTotalVP));
        // Only RMB uses the local currency name and local price; any other currency shows
        // m_sCurrencyName with m_dPrice.
        if(!string.IsNullOrEmpty(info.m_sLocalCurrencyName) && info.m_sLocalCurrencyName == "RMB")
        {
            SetUILabelText(productUI.m_priceLabel, string.Format(info.m_sLocalCurrencyName + " " + info.m_dLocalPrice));
        }
        else
        {
            SetUILabelText(productUI.m_priceLabel, string.Format(info.m_sCurrencyName + " " + info.m_dPrice));
        }
        
        // The item prefab comes from BundleCtrl; if it is missing, or the product has no items,
        // the existing icons are left as they were.
        GameObject itemPrefab = BundleCtrl.Instance.GetResObject("Item") as GameObject;
        List<Items.ItemInfo> itemDataList = info.m_ItemDataList;
        //! 開始填寫Item
        if (itemPrefab != null)
        {
            if (itemDataList != null && itemDataList.Count > 0)
            {
                if (productUI.m_itemIconCenterTrans != null)
                {
                    if (productUI.m_ItemObjList == null) productUI.m_ItemObjList = new List<ItemObjCtrl>();
                    // 如果 新資料的Count小於舊的話,把多餘的關掉
                    for (int i = itemDataList.Count; i < productUI.m_ItemObjList.Count; ++i)
                    {
                        if (productUI.m_ItemObjList[i].gameObject.activeSelf)
                        {
                            productUI.m_ItemObjList[i].gameObject.SetActive(false);
                        }
                    }

                    // 套用上去
                    for (int i = 0; i < itemDataList.Count; ++i)
                    {
                        // Reuses an existing icon when one exists at this index, otherwise
                        // instantiates a new one under the grid.
                        if (i < productUI.m_ItemObjList.Count)
                        {
                            if (!productUI.m_ItemObjList[i].gameObject.activeSelf)
                            {
                                productUI.m_ItemObjList[i].gameObject.SetActive(true);
                            }

                            productUI.m_ItemObjList[i].SetItem(itemDataList[i].m_StaticData, itemDataList[i].m_DynamicData,
                                ItemObjCtrl.ClickEvent.ShowPopUpHint);
                        }
                        else
                        {
                            ItemObjCtrl itemCtrl = GameObject.Instantiate(itemPrefab, productUI.m_itemIconCenterTrans).GetComponent<ItemObjCtrl>();
                            itemCtrl.transform.localScale = Vector3.one * productUI.m_fIconScale;
                            itemCtrl.transform.localPosition = Vector3.zero;
                            itemCtrl.SetItem(itemDataList[i].m_StaticData, itemDataList[i].m_DynamicData,
                                ItemObjCtrl.ClickEvent.ShowPopUpHint);
                            productUI.m_ItemObjList.Add(itemCtrl);
                        }

                    }

                    //! 調整 Icon間距
                    UIGrid grid = productUI.m_itemIconCenterTrans.GetComponent<UIGrid>();
                    if (grid != null)
                    {
                        // Under THREE_IN with more items than m_iMaxIconCount, items split over
                        // two rows: with defaults, 5 items give ceil(5/2) = 3 per line and width
                        // 130, while 8 items give 4 per line and width 100.
                        if(m_SaleType == ProductType.THREE_IN && itemDataList.Count > productUI.m_iMaxIconCount)
                        {
                            //! 4 道具在3道具下顯示的處理
                            int iMaxPerLine = Mathf.CeilToInt(((float)itemDataList.Count) / 2);
                            grid.maxPerLine = iMaxPerLine;
                            
                            if(iMaxPerLine >= productUI.m_iMaxIconCount)
                            {
                                grid.cellWidth = productUI.m_fMinIconWidth;
                            }
                            else
                            {
                                grid.cellWidth = productUI.m_fMaxIconWidth;
                            }
                        }
                        else
                        {
                            // Otherwise the item count alone decides the width (with defaults, 4
                            // or more items use 100 and fewer use 130), and maxPerLine keeps its
                            // current value.
                            if (itemDataList.Count >= productUI.m_iMaxIconCount)
                            {
                                grid.cellWidth = productUI.m_fMinIconWidth;
                            }
                            else
                            {
                                grid.cellWidth = productUI.m_fMaxIconWidth;
                            }
                        }
                        
                        // Lays the icons out again with the new cell width.
                        grid.Reposition();
                    }
                }
            }
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 狀態機更新
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    void UpdateStatus()
    {
        // Missing or disabled sale info closes the page once, before any state is handled, with a
        // null sender to ClickXButton.
        if (m_flashSaleinfo == null || !m_flashSaleinfo.enable)
        {
            if (!m_bCloseWindowForNull)
            {
                m_bCloseWindowForNull = true;
                _stateNow = States.Close;
                ClickXButton(null);
            }
            return;
        }
        // A state counts as entered only on the first tick after _stateNow changes; entry actions
        // run then, while other checks repeat every tick.
        bool bChgState = false;                                 //! 判斷狀態使否有改變
        if (_stateNow != _stateLast)
        {
            bChgState = true;
            _stateLast = _stateNow;
        }

        // States set from outside, by the download coroutine, buy callback or refresh, take effect
        // here on the next tick; Refresh and Close have no case and simply wait.
        switch (_stateNow)
        {
            case States.Init:
                {
                    if (bChgState)
                    {
                        ShowUIRoot(false);
                        // Sends the popup log for the first product only.
                        if (m_flashSaleinfo.product_content != null && m_flashSaleinfo.product_content.Length > 0)
                        {
                            if (m_flashSaleinfo.product_content[0] != null)
                            {
                                m_buyCtrl.SendFlashSalePopUp(m_flashSaleinfo.product_content[0].m_sFlashSaleID,
                                    m_flashSaleinfo.product_content[0].m_EventType, 0);               //! 發送log
                            }
                        }
                        _stateNow = States.ReadyToDownloadPic;                  //! 下一狀態
                    }
                }
                break;
            case States.ReadyToDownloadPic:
                {
                    // IsGettingTextureForADPic returns false only for missing or disabled info,
                    // which the check at the top already handles, so this normally moves to
                    // Downloading.
                    if (IsGettingTextureForADPic())
                    {
                        _stateNow = States.Downloading;                     // 下載大圖中, 讀進度條畫面
                    }
                    else
                    {
                        _stateNow = States.DownloadComplete;                // 沒有要下載, case已經結束
                    }
                }
                break;
            case States.Downloading:
                {
                    // Waits for DownloadADPic to set DownloadComplete itself; if the timer passes
                    // the limit first, the coroutine is stopped and the default texture is used.
                    if (m_downloadTimer.IsAbove(ArgsCtrl.Instance.m_fFlashSalePageLoadDefaultTextureTime))
                    {
                        // 下載超時,用預設的圖
                        if (m_downloadCoroutine != null)
                        {
                            StopCoroutine(m_downloadCoroutine);
                            m_downloadCoroutine = null;
                        }
                        m_ADPicLastTexture = null;
                        _stateNow = States.DownloadComplete;// 下載結束
                    }
                }
                break;
            case States.DownloadComplete:
                {
                    if (bChgState)
                    {
                        m_LoadingCircle.SetActive(false);
                        ShowBlackScreenBlock(true);             //! 顯示黑幕
                        ShowUIRoot(true);                       //! 秀出來
                        StartSound();                           //! 播放聲音
                    }
                    // 釋放之前的圖
                    if (m_bUseDefault)
                    {
                        m_bUseDefault = false;
                    }
                    else
                    {
                        if (m_AdPicFromWebsiteTexture.mainTexture != null)
                        {
                            GameObject.Destroy(m_AdPicFromWebsiteTexture.mainTexture);
                        }
                        if(m_TextureFor3And4.mainTexture != null)
                        {
                            GameObject.Destroy(m_TextureFor3And4.mainTexture);
                        }
                    }
                    // 套用大圖
                    Texture tRegion = GetTextureForADPic();
                    // TEXTURE_V2 templates show the picture on m_TextureFor3And4 and hide the
                    // other texture.
                    if (m_bIsTextureTwo)
                    {
                        m_TextureFor3And4.mainTexture = tRegion;
                        m_AdPicFromWebsiteTexture.enabled = false;
                        m_TextureFor3And4.enabled = true;
                    }
                    else
                    {
                        m_AdPicFromWebsiteTexture.mainTexture = tRegion;
                        m_AdPicFromWebsiteTexture.enabled = true;
                        m_TextureFor3And4.enabled = false;
                    }
                
                    _stateNow = States.Idle;
                }
                break;
            case States.Idle:
                {
                    // After a refresh, the hidden root is brought back by replaying the scale
                    // tween from its start.
                    if (bChgState && m_bIsRefresh)
                    {
                        m_bIsRefresh = false;
                        UIRootTweener.ResetToBeginning(true);
                        UIRootTweener.PlayForward();
                    }
                }
                break;
            case States.WaitForBuyComplete:
                {
                    // On entry the buy buttons are disabled and dimmed; later ticks only check the
                    // timer.
                    if (bChgState)
                    {
                        SwitchBuyItemButtonClickable(false);
                    }
                    //! 如果timeout沒收到就要拿掉關掉購買窗
                    else if (m_waitForBuyCompleteTimer.IsAbove(WaitCtrl.WaitTimeBuySpecial))
                    {
                        // On timeout an error popup is shown and the state goes to BuyComplete,
                        // which closes the page.
                        ErrorInfo info = new ErrorInfo(ErrorType.CLIENT_PROTECT, 999, null, CMD.DEFAULT);
                        PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, info, true);
                        _stateNow = States.BuyComplete;
                    }
                }
                break;
            case States.BuyCancel:
                {
                    if (bChgState)      //! 第3方取消
                    {
                        m_LoadingCircle.SetActive(false);
                        SwitchBuyItemButtonClickable(true);
                    }
                    // Returns to Idle on the same tick, so a cancelled buy can be retried.
                    _stateNow = States.Idle;
                }
                break;
            case States.BuyComplete:
                {
                    if (bChgState)      //! 購買完成
                    {
                        // A finished buy, a failed one or a timeout closes the page through the
                        // internal path, without PurchaseManager.GoNextState or the close log.
                        OnXButtonClick(null, null);
                    }
                }
                break;
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 購物完成的回呼
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    void OnBuyItemComplete(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        // Unsubscribes on the first result, so later purchase results do not reach this page.
        BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;
        // Code200 leads to BuyComplete only when BuyCtrl has product data; otherwise the state
        // stays WaitForBuyComplete until the timeout.
        if (status == Ark.ArkClient.ResultStatus.Code200)
        {
            GetProductData product = m_buyCtrl.ObtainProductData;
            if (product != null)
            {
                PurchaseManager.PurchaseSuccess(product, null);
                _stateNow = States.BuyComplete;
            }
        }
        else if(status == Ark.ArkClient.ResultStatus.ThirdPartyCancel)
        {
            _stateNow = States.BuyCancel;
        }
        else
        {
            _stateNow = States.BuyComplete;
        }
        // The loading circle and X button are restored for every result.
        m_LoadingCircle.SetActive(false);

        m_XBtn.isEnabled = true;
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 切換buyItemButton的 Clickable
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    void SwitchBuyItemButtonClickable(bool isON)
    {
        // Does nothing before Init has built the button list.
        if (m_buyItemBtns == null) return;
        // One running index into the flat color list, matching the order in which Init filled it.
        int iColorIndex = 0;
        for (int i = 0; i < m_buyItemBtns.Count; i++)
        {
            // Toggling the collider is what blocks or allows clicks.
            m_buyItemBtns[i].GetComponent<Collider>().enabled = isON;

            List<Color> curColorList = isON ? m_btnOriginalColors : m_btnDarkColors;
            if (curColorList == null || curColorList.Count == 0) { break; }
            UIWidget[] widgets = m_buyItemBtns[i].GetComponentsInChildren<UIWidget>();
            for (int j = 0; j < widgets.Length; j++)
            {
                // Stops at the end of the list if a button now has more widgets than colors were
                // recorded.
                if (iColorIndex >= curColorList.Count) { break; }
                widgets[j].color = curColorList[iColorIndex];
                widgets[j].MonoUpdate();
                iColorIndex++;
            }
        }
        // Turns every card's button light on or off, including cards in inactive templates.
        for (int i = 0; i < m_SaleLayOuts.Count; i++)                   //! 送審需設定
        {
            for (int j = 0; j < m_SaleLayOuts[i].m_TemplateList.Count; j++)
            {
                for (int ii = 0; ii < m_SaleLayOuts[i].m_TemplateList[j].m_productUIGroup.Count; ii++)
                {
                    m_SaleLayOuts[i].m_TemplateList[j].m_productUIGroup[ii].m_buyItemBtnLight.SetActive(isON);
                }
            }
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 進入購買流程的下一個狀態
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    void PurchaseManagerGoNext()
    {
        // Installed as the Android escape-key handler in Start.
        PurchaseManager.GoNextState();
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 下載AD圖檔
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    IEnumerator DownloadADPic(string fileURL)
    {
        // The same request loads either a remote URL or the local URL of a cached file.
        UnityWebRequest _req = UnityWebRequestTexture.GetTexture(fileURL);
        yield return _req.SendWebRequest();

        // An error, a network error, or a body of m_MinPicBytes or fewer bytes counts as a
        // failure, and the default texture is then used.
        if (_req.error != null || _req.isNetworkError || _req.downloadHandler.data.Length <= m_MinPicBytes)
        {
            // 有找到舊的快取資料就刪掉
            if (!String.IsNullOrEmpty(m_sLocalFilePath) && _req.downloadHandler.data.Length < m_MinPicBytes)
            {
                bool iRtn = BaseFunc.DeleteFileRecursiveFromDevice(m_sLocalFilePath);
            }
            m_ADPicLastTexture = null;
        }
        else
        {
            m_ADPicLastTexture = ((DownloadHandlerTexture)_req.downloadHandler).texture;
            // Saved only for remote loads; the file name is the URL text after the last slash,
            // e.g. a/b/sale.png saves as sale.png.
            if (!String.IsNullOrEmpty(fileURL) && m_bSvaePic)
            {
                // save file
                string sFileName = fileURL.Substring(fileURL.LastIndexOf('/') + 1);
                BaseFunc.SaveFileToDevice(_req.downloadHandler.data, Downloader.GetLocalPath(Downloader.FileType.ADPic,
                    String.Empty), sFileName);
            }
        }

        // Signals UpdateStatus; a coroutine stopped by the timeout never reaches this line.
        _stateNow = States.DownloadComplete;
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 取得ADPic並檢查是否需要雖在檔案
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    bool IsGettingTextureForADPic()
    {
        // Returns false only for missing or disabled info; otherwise a download is always started.
        if (m_flashSaleinfo == null || !m_flashSaleinfo.enable) { return false; }

        string sOrgPath = m_flashSaleinfo.ad_pic_url;

        m_bSvaePic = false;
        // When GetLocalFilename returns a name, the local URL and path for it are used and nothing
        // is saved; when it is empty, the remote URL is loaded and saved after success.
        string sFile = DragonCtrl.GetLocalFilename(sOrgPath);

        m_sLocalFilePath = String.Empty;
        if (String.IsNullOrEmpty(sFile))
        {
            m_sFilePath = sOrgPath;
            m_bSvaePic = true;
        }
        else
        {
            m_sFilePath = Downloader.GetLocalURL(Downloader.FileType.ADPic, sFile);
            m_sLocalFilePath = Downloader.GetLocalPath(Downloader.FileType.ADPic, sFile);
        }

        // download texture
        m_downloadCoroutine = StartCoroutine(DownloadADPic(m_sFilePath));
        // 開始計時
        m_downloadTimer.Reset();
        // The timer reset above bounds how long Downloading waits for this coroutine.
        return true;
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 取得ADPic
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    Texture GetTextureForADPic()
    {
        Texture tRegion = null;
        // Prefers the downloaded texture and records in m_bUseDefault whether the bundle default
        // was used, which the destroy steps rely on.
        m_bUseDefault = false;
        // 使用最後的下載= Downloader類的Texture
        if (m_ADPicLastTexture != null) tRegion = m_ADPicLastTexture;
        // Boss預設資料 = Bundle資源
        else
        {
            // May be null if the bundle has no such resource.
            tRegion = BundleCtrl.Instance.GetResObject(DEFAULT_TEXTURE_NAME) as Texture;
            m_bUseDefault = true;
        }
        return tRegion;
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 設定Label文字
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    void SetUILabelText(UILabel label, string s)
    {
        // Lets cards with unassigned labels be filled without errors.
        if (label == null) { return; }
        label.text = s;
        label.MonoUpdate();
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 等一段時間後關閉
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    IEnumerator WaitToDestroy(float waitSeconds)
    {
        // Plays the entry tween backwards, waits its duration, then closes through ClickXButton
        // with a null sender.
        UIRootTweener.PlayReverse();
        yield return new WaitForSeconds(waitSeconds);
        ClickXButton(null);
    }
    //////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 收首購收回呼
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////////////////
    void OnReceiveFlashSale(object o, System.EventArgs e)
    {
        // Restores the flag cleared by OnClickReFreshBtn and unsubscribes, so only this response
        // is handled.
        m_buyCtrl.m_bIsShowingFHFlashSalePage = true;
        BuyCtrl.FHFlashSaleInfoCallback -= OnReceiveFlashSale;
        // If a sale is still available, the machine restarts from Init with _stateLast set apart
        // so Init's entry step runs, polling resumes, and InitUI refills from
        // BuyCtrl.s_FHFlashSaleInfo; otherwise the page closes internally.
        if (m_buyCtrl.IsFHFlashSaleAvailable())
        {
            _stateLast = States.Idle;
            _stateNow = States.Init;
            m_bIsRefresh = true;
            InvokeRepeating("UpdateStatus", 0.0f, 0.1f);
            // Must be cleared before InitUI, or InitUI would return at once.
            m_bHasInited = false;
            InitUI(BuyCtrl.s_FHFlashSaleInfo, null);
        }
        else
        {
            OnXButtonClick(null,null);
        }
    }

    /// <summary>
    /// Handler for BuyCtrl's m_FHRefreshEvent, subscribed in Start and removed in OnDestroy.
    /// </summary>
    void RefreshTimeEnd()
    {
        m_RefreshBtn.isEnabled = true;
    }
}
