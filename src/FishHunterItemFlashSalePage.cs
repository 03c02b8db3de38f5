/*
 * Shows a one-product flash-sale pop-up and moves it through a state machine that is polled on a
 * timer. InitUI stores the sale info and fills the price, coin and VP labels. It must run before
 * Start, because Start's Init builds the item icons from that info and then starts calling
 * UpdateStatus every 0.1 seconds. UpdateStatus reports the pop-up, fetches or reuses the ad
 * picture, and then waits in Idle. A buy click subscribes OnBuyItemComplete to BuyCtrl and waits
 * for that result or a timeout, then closes the page. The ad picture and its URL are cached in
 * static fields shared by every instance, and a countdown coroutine closes the page when time runs
 * out unless a purchase is pending.
 */
using Ark;
using Items;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 超值組合／超值特惠
/// </summary>
public class FishHunterItemFlashSalePage : PopUpMessageBase
{
    /// <summary>
    /// Raised from OnDestroy every time a page is destroyed, whichever path closed it.
    /// </summary>
    public static event VoidEmptyCallBack s_FinishCallback;

    #region [VAR]

    /// <summary>
    /// Set only by InitUI, and only when it is given a non-null callback. It runs on the X button,
    /// when the countdown ends, and on every UpdateStatus tick while the sale info is null or
    /// disabled.
    /// </summary>
    private Action m_CloseCallBack;

    public TweenScale UIRootTweener = null;

    private FlashSaleInfo m_flashSaleinfo = null;

    private BuyCtrl m_buyCtrl = BuyCtrl.Instance;

    //---

    [SerializeField]
    private GameObject m_CoinRoot = null;

    public UILabel m_coinLabel;
    public UILabel m_vpLabel;
    public UILabel m_priceLabel;
    public UIButton m_buyItemButton;
    public GameObject m_buyItemBtnLight;

    public UITexture m_AdPicFromWebsiteTexture;

    public Transform m_itemIconCenterTrans;

    /// <summary>
    /// Shared by all pages. A later page with the same URL and a live cached texture skips the
    /// download.
    /// </summary>
    private static string s_ADPicURLLast = string.Empty;  // ADPic網址

    private static Texture s_ADPicLastTexture = null;
    private const string DEFAULT_TEXTURE_NAME = "ocean_so_us";

    //---

    private WWW m_downloadADPicCtrl;
    /// <summary>
    /// The address actually fetched: a local file path when DragonCtrl knows one for the ad URL,
    /// otherwise the ad URL itself.
    /// </summary>
    private string m_sFilePath = string.Empty;

    /// <summary>
    /// Reset when a download starts, and read by the Downloading state to enforce the fallback
    /// time.
    /// </summary>
    private Timer m_downloadTimer = new Timer();
    private Timer m_waitForBuyCompleteTimer = new Timer();

    private bool m_bHasInited = false;
    private bool m_bIsTacoCall = false;


    /// <summary>
    /// Colors of each child widget of the buy button, in GetComponentsInChildren order. Init
    /// captures them once so the button can be dimmed and restored by index.
    /// </summary>
    private Color[] m_btnOriginalColors;
    private Color[] m_btnDarkColors;

    //--- 計時器
    [SerializeField]
    private UILabel m_LeftTimeLabel = null;
    private Coroutine m_CountDownCo = null;

    /// <summary>
    /// Makes sure ClickXButton is called only once when UpdateStatus finds no usable sale info.
    /// </summary>
    private bool m_bCloseWindowForNull = false;

    /// <summary>
    /// The usual order is Init, ReadyToDownloadPic, Downloading (or straight to DownloadComplete),
    /// DownloadComplete, Idle. A buy adds WaitForBuyComplete and then BuyComplete. Close is set
    /// only when the sale info is missing or disabled.
    /// </summary>
    public enum States
    {
        Init = 0,
        ReadyToDownloadPic,
        Downloading,
        DownloadComplete,
        Idle,
        WaitForBuyComplete,
        BuyComplete,
        Close,
    }
    private States _stateNow = States.Init;
    public States StateNow
    {
        get { return _stateNow; }
    }

    /// <summary>
    /// Starts out different from _stateNow, so the first UpdateStatus tick treats Init as newly
    /// entered and runs its one-time work.
    /// </summary>
    private States _stateLast = States.Idle;

    #endregion

    #region [SYS]
    private void Start()
    {
        m_buyCtrl = BuyCtrl.Instance;
        EfficacyControler.SetLobbyBarPanelStatic(true);
        Init();

        //AndroidStub.MonoRef是Singleton,於OnDestory()，在結束時再刪除監聽
        AndroidStub.MonoRef.m_IsAndroidKeyEscapPressCallBack = PurchaseManagerGoNext;
    }

    private void OnDestroy()
    {
        // Stops the 0.1-second polling first, so no state step runs while the page is being torn
        // down.
        CancelInvoke("UpdateStatus");

        EfficacyControler.SetLobbyBarPanelStatic(false);
        // Also removes the buy callback here, in case the page closes before BuyCtrl reports a
        // result.
        BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;

        //---
        if (s_FinishCallback != null)
        {
            s_FinishCallback();
        }

        if (m_CountDownCo != null)
        {
            StopCoroutine(m_CountDownCo);
        }

        ShowBlackScreenBlock(false);

        if (AndroidStub.MonoRef != null)
        {
            AndroidStub.MonoRef.m_IsAndroidKeyEscapPressCallBack -= PurchaseManagerGoNext;
        }

        // The cached s_ADPicLastTexture and the bundle default texture are shared, so only a
        // texture that is neither is destroyed here.
        Texture shownTexture = this.m_AdPicFromWebsiteTexture.mainTexture;
        if (shownTexture != null && shownTexture != s_ADPicLastTexture &&
            shownTexture != (BundleCtrl.Instance.GetResObject(DEFAULT_TEXTURE_NAME) as Texture))
        {
            Destroy(this.m_AdPicFromWebsiteTexture.mainTexture);
        }

        this.m_CloseCallBack = null;
    }
    #endregion

    #region [FUNC]

    public void InitUI(FlashSaleInfo info, JSON data, Action CloseCallBack)
    {
        if (CloseCallBack != null)
        {
            m_CloseCallBack = CloseCallBack;
        }

        // Runs on every call, even after the first, using BuyCtrl's current remaining time in
        // seconds.
        m_CountDownCo = StartCoroutine(CountDownTime(BuyCtrl.Instance.m_iNowRemainTime));

        // Only the first call stores the info and fills the labels. Later calls just replace the
        // close callback and start the countdown.
        if (m_bHasInited)
        {
            return;
        }

        m_bHasInited = true;

        if (data.fields.ContainsKey("TacoCall"))
        {
            m_bIsTacoCall = data.ToBoolean("TacoCall");
        }

        m_flashSaleinfo = info;      

        ProductInfo product_info = info.product_content[0];

        // The coin row is shown only when the product grants coins. A product with 0 coins hides
        // it.
        if (product_info.m_dTotalCoins > 0)
        {
            SetUILabelText(m_coinLabel, string.Format("{0:N0}", product_info.m_dTotalCoins));

            if (m_CoinRoot != null)
            {
                if (m_CoinRoot.activeInHierarchy == false)
                {
                    m_CoinRoot.SetActive(true);
                }
            }
        }
        else
        {
            if (m_CoinRoot != null)
            {
                if (m_CoinRoot.activeInHierarchy == true)
                {
                    m_CoinRoot.SetActive(false);
                }
            }
        }

        SetUILabelText(m_vpLabel, string.Format("VP{0:N0}", product_info.m_iTotalVP));

        // Only the RMB local currency shows the local price. Every other case shows the base
        // currency name and price.
        if (!String.IsNullOrEmpty(product_info.m_sLocalCurrencyName) && product_info.m_sLocalCurrencyName == "RMB")
        {
            SetUILabelText(m_priceLabel, string.Format(product_info.m_sLocalCurrencyName + " " + product_info.m_dLocalPrice));
        }
        else
        {
            SetUILabelText(m_priceLabel, string.Format(product_info.m_sCurrencyName + " " + product_info.m_dPrice));
        }
    }

    public void OnXBtnClickCallBack(object o, EventArgs e)
    {
        if (m_CloseCallBack != null)
        {
            m_CloseCallBack();
        }

        OnXButtonClick(o, e);
    }

    /// <summary>
    /// A non-null sender marks a real click, and only then is PurchaseManager advanced and the
    /// close logged. Code paths pass null and simply close.
    /// </summary>
    public void OnXButtonClick(object o, EventArgs e)
    {
        if (o != null)
        {
            PurchaseManager.GoNextState();

            //--- Log
            string tag = m_bIsTacoCall ? "TacoCall" : string.Empty;
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_INGAME_ITEM_FLASH_SALE_COLSE, tag);
        }

        // Plays the opening tween backwards, then calls ClickXButton once the tween's full
        // duration has passed.
        StartCoroutine(WaitToDestroy(this.UIRootTweener.duration));
    }

    public void OnBuyButtonClick(object o, EventArgs e)
    {
        // Ignores clicks until the picture step has reached Idle, and also while a purchase is in
        // progress.
        if (_stateNow != States.Idle)
        {
            return;
        }

        ProductInfo product_info = m_flashSaleinfo.product_content[0];

        // Subscribed before the order is sent, so the result cannot arrive unheard.
        // OnBuyItemComplete removes it again.
        BuyCtrl.s_BuyProductCallback += OnBuyItemComplete;
        Debug.LogError("FishHunterFlashSalePage BuyCtrl.s_BuyProductCallback += this.OnBuyItemComplete");

        //發出購物請求
        m_buyCtrl.SendMakeOrder(product_info, false);
        _stateNow = States.WaitForBuyComplete;
        // The WaitForBuyComplete timeout is measured from this reset.
        m_waitForBuyCompleteTimer.Reset();

        //--- Log
        string tag = m_bIsTacoCall ? "TacoCall" : string.Empty;
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_INGAME_ITEM_FLASH_SALE_BUY, tag);
    }

    #endregion

    #region [METHOD]

    private void Init()
    {
        InitItemIcon();

        SortPanelDepth();
        ShowUIRoot(false);
        ShowLoadingScreenBlock(false);

        //---

        UIWidget[] btnUIWidgets = m_buyItemButton.GetComponentsInChildren<UIWidget>();

        m_btnOriginalColors = new Color[btnUIWidgets.Length];

        //設置原本顏色
        for (int i = 0; i < m_btnOriginalColors.Length; i++)
        {
            m_btnOriginalColors[i] = btnUIWidgets[i].color;
        }

        //設置深色
        m_btnDarkColors = new Color[btnUIWidgets.Length];
        for (int i = 0; i < m_btnDarkColors.Length; i++)
        {
            // Halves each channel but keeps the alpha. For example, (1, 0.8, 0.6, 1) becomes (0.5,
            // 0.4, 0.3, 1).
            m_btnDarkColors[i] = m_btnOriginalColors[i] * 0.5f;
            m_btnDarkColors[i].a = m_btnOriginalColors[i].a;
        }

        //---

        InvokeRepeating("UpdateStatus", 0, 0.1f);
    }

    private void InitItemIcon()
    {
        // Reads the sale info stored by InitUI. An empty product list creates no icons.
        GameObject Item = BundleCtrl.Instance.GetResObject("Item") as GameObject;
        if (m_flashSaleinfo.product_content == null || m_flashSaleinfo.product_content.Length <= 0)
        {
            return;
        }
        var vList = m_flashSaleinfo.product_content[0].m_ItemDataList;
        if (Item != null && vList != null && vList.Count > 0)
        {
            for (int i = 0; i < vList.Count; i++)
            {
                ItemObjCtrl Itemcs = Instantiate(Item, m_itemIconCenterTrans).GetComponent<ItemObjCtrl>();
                Itemcs.transform.localScale = Vector3.one * 1.1f;
                Itemcs.transform.localPosition = Vector3.zero;
                Itemcs.SetItem(vList[i].m_StaticData, vList[i].m_DynamicData, ItemObjCtrl.ClickEvent.ShowPopUpHint);
            }

            // Repositions once, after every icon has been added at the local origin, so the grid
            // lays them all out together.
            UIGrid vGrid = m_itemIconCenterTrans.GetComponent<UIGrid>();
            if (vGrid != null)
            {
                vGrid.Reposition();
            }
        }
    }

    private void UpdateStatus()
    {
        if (m_flashSaleinfo == null || m_flashSaleinfo.enable == false)
        {
            Debug.LogError("[UpdateStatus]  m_flashItemSaleinfo == null, destroy itself now");

            //需要先調InitFlashSale取得新值後才顯示下一個,否則會得到未清空或被Buy刪除的舊值
            if (m_CloseCallBack != null)
            {
                m_CloseCallBack();
            }

            if (!m_bCloseWindowForNull)
            {
                m_bCloseWindowForNull = true;
                _stateNow = States.Close;
                ClickXButton(null);
            }

            return;
        }

        bool bState = false;
        // bState is true only on the first tick after a state change. Entry work hangs off it, so
        // that work runs once per entry.
        if (_stateNow != _stateLast)
        {
            bState = true;
            _stateLast = _stateNow;
        }

        switch (_stateNow)
        {
            case States.Init:
                if (bState)
                {
                    ShowUIRoot(false);

                    // Reports the pop-up to the server with the sale ID and event type, but only
                    // when the first product exists.
                    if (this.m_flashSaleinfo.product_content != null &&
                        this.m_flashSaleinfo.product_content.Length > 0 &&
                        this.m_flashSaleinfo.product_content[0] != null)
                    {
                        m_buyCtrl.SendFlashSalePopUp(this.m_flashSaleinfo.product_content[0].m_sFlashSaleID,
                            this.m_flashSaleinfo.product_content[0].m_EventType,
                            0);
                    }

                    _stateNow = States.ReadyToDownloadPic;
                }
                break;
            case States.ReadyToDownloadPic:
                // IsGettingTextureForADPic starts a download only when one is needed. Otherwise
                // the cached texture is used at once.
                if (IsGettingTextureForADPic() == true)
                {
                    _stateNow = States.Downloading;
                }
                else
                {
                    _stateNow = States.DownloadComplete;
                }
                break;
            case States.Downloading:
                if (m_downloadADPicCtrl.isDone == true)
                {
                    // The old cached texture is destroyed before it is replaced or cleared.
                    if (s_ADPicLastTexture != null)
                    {
                        Destroy(s_ADPicLastTexture);
                    }
                    // A response of 10 bytes or less counts as a failure, the same as an error.
                    if (string.IsNullOrEmpty(m_downloadADPicCtrl.error) && m_downloadADPicCtrl.size > 10)
                    {
                        s_ADPicLastTexture = m_downloadADPicCtrl.texture;

                        if (!string.IsNullOrEmpty(m_flashSaleinfo.ad_pic_url))
                        {
                            // Keeps only the last path segment as the local file name. For
                            // example, a URL ending in /pics/sale.png is saved as sale.png.
                            string localFilePath = m_flashSaleinfo.ad_pic_url.Substring(m_flashSaleinfo.ad_pic_url.LastIndexOf('/') + 1);
                            DragonCtrl.SavePicData(this.m_downloadADPicCtrl, this.m_flashSaleinfo.ad_pic_url, localFilePath);
                        }
                    }
                    else
                    {
                        StopCoroutine(DownloadADPic(m_sFilePath));
                        m_downloadADPicCtrl.Dispose();
                        m_downloadADPicCtrl = null;

                        // With the cache cleared, GetTextureForADPic falls back to the bundle
                        // default, and the next page downloads again even for the same URL.
                        s_ADPicLastTexture = null;
                    }

                    _stateNow = States.DownloadComplete;
                }
                else
                {
                    // Gives up once the configured time has passed since m_downloadTimer was reset
                    // in IsGettingTextureForADPic. The page then shows the default texture.
                    if (m_downloadTimer.IsAbove(ArgsCtrl.Instance.m_fFlashSalePageLoadDefaultTextureTime) == true)
                    {
                        StopCoroutine(DownloadADPic(m_sFilePath));
                        m_downloadADPicCtrl.Dispose();
                        m_downloadADPicCtrl = null;

                        s_ADPicLastTexture = null;

                        _stateNow = States.DownloadComplete;
                    }
                }
                break;
            case States.DownloadComplete:
                // The UI is revealed only now, after the picture step, so the page never appears
                // before its texture is chosen.
                if (bState)
                {
                    ShowLoadingScreenBlock(false);
                    ShowBlackScreenBlock(true);
                    ShowUIRoot(true);

                    StartSound();
                }

                Texture ADPicTexture = GetTextureForADPic();
                this.m_AdPicFromWebsiteTexture.mainTexture = ADPicTexture;

                // DownloadComplete always moves on to Idle after a single tick.
                _stateNow = States.Idle;
                break;
            case States.Idle:
                break;
            case States.WaitForBuyComplete:
                if (bState)
                {
                    // On entry, the loading block covers the page and the buy button is dimmed and
                    // made unclickable.
                    ShowLoadingScreenBlock(true);
                    SwitchBuyItemButtonClickable(false);
                }
                else
                {
                    // On later ticks, only the timeout is checked. Past it, an error is shown and
                    // the purchase is treated as finished, which closes the page.
                    if (m_waitForBuyCompleteTimer.IsAbove(WaitCtrl.WaitTimeBuySpecial))
                    {
                        //若超過一定時間,則視同購買完成
                        ErrorInfo errInfo = new ErrorInfo(ErrorType.CLIENT_PROTECT, 999, null, CMD.DEFAULT);
                        PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, errInfo, true);

                        _stateNow = States.BuyComplete;
                    }
                }
                break;
            case States.BuyComplete:
                if (bState)
                {
                    // Closes with a null sender, so PurchaseManager is not advanced and no close
                    // is logged.
                    OnXButtonClick(null, null);
                }
                break;
        }
    }

    private void OnBuyItemComplete(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        Debug.LogError("ItemFlashSalePage OnBuyItemComplete " + status);

        // Unsubscribed first, so a later purchase started elsewhere does not call into this page.
        BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;
        Debug.LogError("ItemFlashSalePage BuyCtrl.s_BuyProductCallback -= this.OnBuyItemComplete");

        if (status == ArkClient.ResultStatus.Success)
        {
            Debug.LogError("ItemFlashSalePage OnBuyItemComplete 2 " + status);
            GetProductData product_data = BuyCtrl.Instance.ObtainProductData;
            // With Success but no product data, the state stays WaitForBuyComplete until the
            // timeout. Statuses other than Success and ThirdPartyCancel also wait for that
            // timeout.
            if (product_data != null)
            {
                PurchaseManager.PurchaseSuccess(product_data);

                ShowLoadingScreenBlock(false);
                _stateNow = States.BuyComplete;
            }
        }
        else if (status == ArkClient.ResultStatus.ThirdPartyCancel)
        {
            Debug.LogError("ItemFlashSalePage OnBuyItemComplete 2 " + status);
            // A third-party cancel closes the page just like a completed purchase.
            ShowLoadingScreenBlock(false);
            _stateNow = States.BuyComplete;
        }

        Debug.LogError("ItemFlashSalePage OnBuyItemComplete - end");
    }

    private void SwitchBuyItemButtonClickable(bool isON)
    {
        if (m_buyItemButton != null)
        {
            // Disabling the collider is what blocks clicks. The color change below is only visual.
            m_buyItemButton.GetComponent<Collider>().enabled = isON;
        }

        //---

        UIWidget[] btnUIWidgets = m_buyItemButton.GetComponentsInChildren<UIWidget>();

        if (btnUIWidgets != null)
        {
            Color[] btnColors = isON ? m_btnOriginalColors : m_btnDarkColors;

            //---

            for (int i = 0; i < btnUIWidgets.Length; i++)
            {
                // Stops if the button now has more widgets than colors captured in Init.
                if (i >= btnColors.Length)
                {
                    break;
                }

                btnUIWidgets[i].color = btnColors[i];
                btnUIWidgets[i].MonoUpdate();
            }
        }

        //---

        if (this.m_buyItemBtnLight != null)
        {
            this.m_buyItemBtnLight.SetActive(isON);
        }
    }

    private void PurchaseManagerGoNext()
    {
        PurchaseManager.GoNextState();
    }

    //---

    private IEnumerator DownloadADPic(string fileURL)
    {
        // Disposes any earlier request before replacing it. UpdateStatus polls isDone on the
        // stored request and does not wait on this coroutine.
        if (m_downloadADPicCtrl != null)
        {
            m_downloadADPicCtrl.Dispose();
            m_downloadADPicCtrl = null;
        }

        m_downloadADPicCtrl = new WWW(fileURL);

        yield return m_downloadADPicCtrl;
    }

    private bool IsGettingTextureForADPic()
    {
        if (m_flashSaleinfo == null || m_flashSaleinfo.enable == false)
        {
            return false;
        }

        string adPicURL = m_flashSaleinfo.ad_pic_url;

        // A download is needed when the URL differs from the last one, or when the cached texture
        // has been cleared.
        bool isNeedToDownload = (s_ADPicURLLast != adPicURL) || (s_ADPicLastTexture == null);

        if (isNeedToDownload == false)
        {
            return false;
        }

        // Prefers a previously saved local copy and uses the remote URL only when no local name is
        // known.
        string localFilePath = DragonCtrl.GetLocalFilename(adPicURL);
        if (string.IsNullOrEmpty(localFilePath))
        {
            m_sFilePath = adPicURL;
        }
        else
        {
            m_sFilePath = Downloader.GetLocalURL(Downloader.FileType.ADPic, localFilePath);
        }

        // The URL is recorded before the outcome is known. A failure still leaves the texture
        // null, so the next page retries.
        s_ADPicURLLast = adPicURL;

        StartCoroutine(DownloadADPic(m_sFilePath));

        m_downloadTimer.Reset();

        return true;
    }

    private Texture GetTextureForADPic()
    {
        Texture tex = null;

        if (s_ADPicLastTexture != null)
        {
            tex = s_ADPicLastTexture;
        }
        else
        {
            // Used when no picture was cached, including after a failed or timed-out download.
            tex = BundleCtrl.Instance.GetResObject(DEFAULT_TEXTURE_NAME) as Texture;
        }

        return tex;
    }

    private void SetUILabelText(UILabel label, string s)
    {
        if (label == null)
        {
            return;
        }

        label.text = s;
        label.MonoUpdate();
    }

    private IEnumerator WaitToDestroy(float waitSeconds)
    {
        UIRootTweener.PlayReverse();
        yield return new WaitForSeconds(waitSeconds);
        ClickXButton(null);
    }

    /// <summary>
    /// 該時間表落後server一個客戶端執行的時間
    /// </summary>
    private IEnumerator CountDownTime(int iLeftTime)
    {
        // The label lags the server by however long the client takes to run. For example, a start
        // of 3 shows 3, 2, 1, 0 one second apart, then 00:00:00 again before closing.
        while (iLeftTime >= 0)
        {
            if (m_LeftTimeLabel != null)
            {
                m_LeftTimeLabel.text = ParseSeconds2HrMinSecFormat(iLeftTime);
            }
            iLeftTime--;
            yield return new WaitForSeconds(1);
        }
        if (m_LeftTimeLabel != null)
        {
            m_LeftTimeLabel.text = ParseSeconds2HrMinSecFormat(0);
        }

        //--- 在超值組合等待購買的時候，不能關閉這個頁面
        if (_stateNow != States.WaitForBuyComplete && _stateNow != States.BuyComplete)
        {
            // Closes with a null sender: the close callback runs, but nothing is logged and
            // PurchaseManager is not advanced.
            OnXBtnClickCallBack(null, null);
        }
    }

    /// <summary>
    /// 解析秒數成時分秒格式的文字
    /// </summary>
    private string ParseSeconds2HrMinSecFormat(int sec)
    {
        if (sec < 0)
        {
            sec = 0;
        }

        // Example: 3725 seconds gives 5 seconds, 3725/60=62 then 62%60=2 minutes, and 1 hour,
        // which formats as 01:02:05. Hours are not capped at 24.
        int iSec = sec % 60;
        int iMin = sec / 60 % 60;
        int iHr = sec / 3600;
        return string.Format("{0:00}:{1:00}:{2:00}", iHr, iMin, iSec);
    }
    #endregion
}
