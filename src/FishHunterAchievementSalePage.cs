/*
 * Runs a pop-up page that offers an achievement sale with either one or three product cells, loads
 * an ad picture, counts down the remaining time and handles a purchase. InitUI must run before
 * Start, because Init lays out and fills the group chosen by m_iTypeIndex from m_flashSaleinfo.
 * Init then starts UpdateStatus every 0.1 s and Timer every second. UpdateStatus is a state
 * machine: Init, then picture download, then Idle, then WaitForBuyComplete, then BuyComplete or
 * BuyCancel. OnBuyButtonClick, DownloadADPic and OnBuyItemComplete only set _stateNow, and the
 * next tick acts on the change. OnDestroy writes the remaining time back into
 * BuyCtrl.s_FHAchievementSaleInfo and reports the outcome through s_FinishCallback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class FishHunterAchievementSalePage : PopUpMessageBase
{
    /// <summary>
    /// Raised from OnDestroy: false when the player closed the page and no purchase completed, true
    /// when a purchase succeeded and the sale still has items left.
    /// </summary>
    public static event VoidBoolCallBack s_FinishCallback;

    [System.Serializable]
    public class GroupLayout{
        public UITexture m_Pic;
        public GameObject m_GroupRoot;
        public List<GroupCell> m_CellList = new List<GroupCell>();
    }

    [System.Serializable]
    public class GroupCell {
        public UIWidgetGrid m_CoinGrid;
        public GameObject m_BtnLight;
        public UILabel m_CoinLabel;
        public UILabel m_VPLabel;
        public UILabel m_PriceLabel;
        public UIGrid m_ItemGrid;
        public UIButton m_buyItemButton;
        public FH_NGUIButtonEventID m_ButtonEvent;
        /// <summary>
        /// Uniform scale applied to every item instance spawned into m_ItemGrid.
        /// </summary>
        public float m_fItemScale = 1f;
    }

    public enum States
    {
        Init,
        ReadyToDownloadPic,
        Downloading,
        DownloadComplete,
        Idle,
        WaitForBuyComplete,
        BuyComplete,
        BuyCancel,
        Close
    }

    /// <summary>
    /// Its values serve only as indexes into m_GroupList.
    /// </summary>
    enum UIType
    {
        ONE,
        THREE_IN_ONE
    }

    public TweenScale UIRootTweener;
    private int m_iTypeIndex;
    private UnityEngine.GameObject m_ItemPrefab;

    #region CountDown
    [Header("Count down")]
    public UILabel m_countdownLabel;
    /// <summary>
    /// Seconds left in the sale; Timer lowers it by one each second and clamps it at zero.
    /// </summary>
    private float m_fCountDownTime;
    #endregion

    #region Other
    [Header("Other")]
    [SerializeField]
    private GameObject m_LoadingCircle;
    [SerializeField]
    private UIButton m_XBtn;
    #endregion

    private FlashSaleInfo m_flashSaleinfo;
    private Texture m_PicTexture;
    private BuyCtrl m_buyCtrl = BuyCtrl.Instance;
    private string m_sFilePath = string.Empty;
    [SerializeField]
    [Header("Group Layout")]
    private List<GroupLayout> m_GroupList = new List<GroupLayout>();
    [Header("Only Check path, don't set")]
    [SerializeField]
    private string m_sLocalFilePath = string.Empty;
    /// <summary>
    /// True when the picture is fetched from the remote URL, so a good download is saved to the
    /// device.
    /// </summary>
    private bool m_bSvaePic;
    const string DEFAULT_TEXTURE_NAME = "fh_achievement_sale";
    /// <summary>
    /// Set when the bundled default texture is shown, so OnDestroy destroys only downloaded
    /// textures.
    /// </summary>
    bool m_bUseDefault;
    /// <summary>
    /// A download whose data is not larger than this many bytes counts as failed.
    /// </summary>
    private float m_MinPicBytes = 200f;
    private bool m_bHasInited;
    /// <summary>
    /// Makes the close for missing or disabled sale info happen once, although UpdateStatus keeps
    /// repeating.
    /// </summary>
    private bool m_bCloseWindowForNull;
    private Timer m_downloadTimer = new Timer();
    private Timer m_waitForBuyCompleteTimer = new Timer();
    private Coroutine m_downloadCoroutine;
    public float CountDownTime { get { return m_fCountDownTime; } }
    private bool m_BuySuccessful;
    /// <summary>
    /// Starts at Idle while _stateNow defaults to Init, so the first UpdateStatus tick counts as a
    /// first entry into Init.
    /// </summary>
    FishHunterAchievementSalePage.States _stateLast = FishHunterAchievementSalePage.States.Idle;
    private States _stateNow;

    public States StateNow { get { return _stateNow; } }

    void Start ()
    {
        m_buyCtrl = BuyCtrl.Instance;
        // Relies on InitUI having already set m_flashSaleinfo and m_iTypeIndex, because Init reads
        // both.
        EfficacyControler.SetLobbyBarPanelStatic(true);
        Init();
        // The Android back key advances PurchaseManager while this page exists; OnDestroy removes
        // the handler.
        AndroidStub.MonoRef.m_IsAndroidKeyEscapPressCallBack = PurchaseManagerGoNext;
    }

    void OnDestroy()
    {
        // Stops the repeating invokes by name and any running download before state is written
        // back.
        CancelInvoke("UpdateStatus");
        CancelInvoke("Timer");
        StopAllCoroutines();
        // Keeps the remaining seconds in the shared sale info after the page is gone.
        BuyCtrl.s_FHAchievementSaleInfo.left_time = m_fCountDownTime;
        EfficacyControler.SetLobbyBarPanelStatic(false);
        BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;
        // A default texture comes from the bundle and is left alone; only a downloaded texture is
        // destroyed.
        if (m_GroupList[m_iTypeIndex].m_Pic.mainTexture != null && !m_bUseDefault)
        {
            Destroy(m_GroupList[m_iTypeIndex].m_Pic.mainTexture);
        }
        if (s_FinishCallback != null) {
            // For example, if left_number is 1, a successful purchase lowers it to 0 and neither
            // branch fires, so no callback is sent.
            if ((BuyCtrl.Instance.m_bIsFHAchievementSalePageClosed == true) && (_stateNow != States.BuyComplete))
            {
                s_FinishCallback(false);
            }
            else if((BuyCtrl.s_FHAchievementSaleInfo.left_number > 0)&&(m_BuySuccessful))
            {
                s_FinishCallback(true);
            }
        }
        ShowBlackScreenBlock(false);
        if (AndroidStub.MonoRef != null)
        {
            AndroidStub.MonoRef.m_IsAndroidKeyEscapPressCallBack -= PurchaseManagerGoNext;
        }
    }
    
    public void InitUI(FlashSaleInfo info)
    {
        // Only the first call takes effect; later calls are ignored.
        if (m_bHasInited==true)
        {
            return;
        }
        m_bHasInited = true;
        m_flashSaleinfo = info;
        // Exactly three products select THREE_IN_ONE; any other count, including 2, selects the
        // single-product layout.
        if(m_flashSaleinfo.product_content.Length == 3)
        {
            m_iTypeIndex = (int)UIType.THREE_IN_ONE;
        }
        else
        {
            m_iTypeIndex = (int)UIType.ONE;
        }
        m_fCountDownTime = m_flashSaleinfo.left_time;
    }

    public void OnXButtonClick(object o, System.EventArgs e)
    {
        // A non-null sender means a real click, which marks the page closed, advances
        // PurchaseManager and logs the event; the null sender used by BuyComplete skips all three.
        if (o != null)
        {
            BuyCtrl.Instance.m_bIsFHAchievementSalePageClosed = true;
            PurchaseManager.GoNextState();
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_ACHIEVEMENT_SALE_CLOSE, string.Empty, string.Empty, false);
        }
        // Plays the open tween in reverse and closes the page once the tween's duration has
        // passed.
        StartCoroutine(WaitToDestroy(UIRootTweener.duration));
    }

    public void OnBuyButtonClick(int iBtnIndex)
    {
        // Ignores clicks outside Idle, for example while another order is pending, and indexes
        // with no product.
        if (_stateNow != States.Idle || iBtnIndex >= m_flashSaleinfo.product_content.Length)
        {
            return;
        }
        m_LoadingCircle.SetActive(true);
        // The close button stays disabled until OnBuyItemComplete or BuyCancel enables it again.
        m_XBtn.isEnabled = false;
        ProductInfo buyProduct = m_flashSaleinfo.product_content[iBtnIndex];
        // Subscribes before the order is sent, so the result is received; OnBuyItemComplete
        // unsubscribes itself.
        BuyCtrl.s_BuyProductCallback += OnBuyItemComplete;
        m_buyCtrl.SendMakeOrder(buyProduct, false);
        _stateNow = States.WaitForBuyComplete;
        // Starts the timeout that WaitForBuyComplete checks against WaitCtrl.WaitTimeBuySpecial.
        m_waitForBuyCompleteTimer.Reset();
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_ACHIEVEMENT_SALE_BUY, string.Empty, string.Empty, false);
    }

    void Init()
    {
        SetUIType();
        SetUIContent();
        SortPanelDepth();
        // The page stays hidden behind the loading circle until the picture step reaches
        // DownloadComplete.
        ShowUIRoot(false);
        m_LoadingCircle.SetActive(true);
        SwitchBuyItemButtonClickable(true);
        JallaNia.AudioManager.Instance.PlayOneShot("Achievement_Open");
        InvokeRepeating("UpdateStatus", 0, 0.1f);
        InvokeRepeating("Timer", 0f, 1f);
    }

    void SetUIType()
    {
        // Only the group at m_iTypeIndex is active; null entries are skipped.
        for (int i = 0; i < m_GroupList.Count; ++i)
        {
            if (m_GroupList[i] == null)
            {
                continue;
            }
            if(i == m_iTypeIndex)
            {
                if(m_GroupList[i].m_GroupRoot.activeSelf == false)
                {
                    m_GroupList[i].m_GroupRoot.SetActive(true);
                }
            }
            else
            {
                if (m_GroupList[i].m_GroupRoot.activeSelf == true)
                {
                    m_GroupList[i].m_GroupRoot.SetActive(false);
                }
            }
        }
    }

    void SetUIContent()
    {
        for (int i = 0; i < m_GroupList[m_iTypeIndex].m_CellList.Count; ++i)
        {
            if (i < m_flashSaleinfo.product_content.Length)
            {
                m_GroupList[m_iTypeIndex].m_CellList[i].m_ButtonEvent.SetIntClickEvent(OnBuyButtonClick);
                // The coin row appears only when the product gives coins, and InitSize re-sizes
                // the grid after its label changes.
                if (m_flashSaleinfo.product_content[i].m_dTotalCoins > 0f)
                {
                    m_GroupList[m_iTypeIndex].m_CellList[i].m_CoinLabel.text = string.Format("{0:N0}", m_flashSaleinfo.product_content[i].m_dTotalCoins);
                    if (!m_GroupList[m_iTypeIndex].m_CellList[i].m_CoinGrid.gameObject.activeSelf)
                    {
                        m_GroupList[m_iTypeIndex].m_CellList[i].m_CoinGrid.gameObject.SetActive(true);
                    }
                    m_GroupList[m_iTypeIndex].m_CellList[i].m_CoinGrid.InitSize();
                }
                else
                {
                    if (m_GroupList[m_iTypeIndex].m_CellList[i].m_CoinGrid.gameObject.activeSelf)
                    {
                        m_GroupList[m_iTypeIndex].m_CellList[i].m_CoinGrid.gameObject.SetActive(false);
                    }
                }
                m_GroupList[m_iTypeIndex].m_CellList[i].m_VPLabel.text = string.Format("VP{0:N0}", m_flashSaleinfo.product_content[i].m_iTotalVP);
                // For RMB, the local currency name and local price are shown; otherwise the
                // default currency name and price are used.
                if (!string.IsNullOrEmpty(m_flashSaleinfo.product_content[i].m_sLocalCurrencyName) && (m_flashSaleinfo.product_content[i].m_sLocalCurrencyName == "RMB"))
                {
                    m_GroupList[m_iTypeIndex].m_CellList[i].m_PriceLabel.text = string.Format(m_flashSaleinfo.product_content[i].m_sLocalCurrencyName + " " + m_flashSaleinfo.product_content[i].m_dLocalPrice);
                }
                else
                {
                    m_GroupList[m_iTypeIndex].m_CellList[i].m_PriceLabel.text = string.Format(m_flashSaleinfo.product_content[i].m_sCurrencyName + " " + m_flashSaleinfo.product_content[i].m_dPrice);
                }

                // The item prefab is loaded from the bundle once and reused for every cell.
                if (m_ItemPrefab == null)
                {
                    m_ItemPrefab = BundleCtrl.Instance.GetResObject("Item") as GameObject;
                }

                List<Items.ItemInfo> data = m_flashSaleinfo.product_content[i].m_ItemDataList;
                if(m_ItemPrefab != null && data != null && data.Count > 0)
                {
                    // Each item is scaled by the cell's m_fItemScale and placed at the origin, and
                    // Reposition then lays the grid out.
                    Vector3 scale = Vector3.one * m_GroupList[m_iTypeIndex].m_CellList[i].m_fItemScale;
                    for (int f = 0; f < data.Count; ++f)
                    {
                        GameObject _Obj = Instantiate(m_ItemPrefab, m_GroupList[m_iTypeIndex].m_CellList[i].m_ItemGrid.transform);
                        Items.ItemObjCtrl _ItemObj = _Obj.GetComponent<Items.ItemObjCtrl>();
                        _ItemObj.transform.localScale = scale;
                        _ItemObj.transform.localPosition = Vector3.zero;
                        _ItemObj.SetItem(data[f].m_StaticData, data[f].m_DynamicData, Items.ItemObjCtrl.ClickEvent.ShowPopUpHint);
                    }
                    m_GroupList[m_iTypeIndex].m_CellList[i].m_ItemGrid.Reposition();
                }
            }
            else
            {
                m_GroupList[m_iTypeIndex].m_GroupRoot.SetActive(false);
            }
        }
    }

    void UpdateStatus()
    {
        // Missing or disabled sale info closes the page once through ClickXButton and stops all
        // further state handling.
        if((m_flashSaleinfo == null) || !m_flashSaleinfo.enable)
        {
            if(!m_bCloseWindowForNull)
            {
                m_bCloseWindowForNull = true;
                _stateNow = States.Close;
                ClickXButton(null);
            }
            return;
        }

        bool isStateFirstEnter = false;
        // isStateFirstEnter is true only on the first tick after _stateNow changes, so entry
        // actions run once per entry.
        if (_stateNow != _stateLast)
        {
            isStateFirstEnter = true;
            _stateLast = _stateNow;
        }

        switch (_stateNow)
        {
            case States.Init:
                {
                    if (isStateFirstEnter)
                    {
                        ShowUIRoot(false);

                      
                            if (m_flashSaleinfo.product_content != null && m_flashSaleinfo.product_content.Length > 0 && m_flashSaleinfo.product_content[0] != null)
                            {
                                // Reports the pop-up using the first product's flash sale ID and
                                // event type.
                                m_buyCtrl.SendFlashSalePopUp(m_flashSaleinfo.product_content[0].m_sFlashSaleID, m_flashSaleinfo.product_content[0].m_EventType);
                            }
                        

                        _stateNow = States.ReadyToDownloadPic;
                    } 
                }
                break;
            case States.ReadyToDownloadPic:
                {
                    // It returns false only when the sale info is missing or disabled, so a
                    // download is normally started here.
                    if (IsGettingTextureForADPic())
                    {
                        _stateNow = States.Downloading;
                    }
                    else
                    {
                        _stateNow = States.DownloadComplete;
                    }
                }
                break;
            case States.Downloading:
                {
                    // If the download takes too long, the coroutine is stopped and a null picture
                    // makes GetTextureForADPic fall back to the default texture.
                    if(m_downloadTimer.IsAbove(ArgsCtrl.Instance.m_fFlashSalePageLoadDefaultTextureTime))
                    {
                        if (m_downloadCoroutine != null)
                        {
                            StopCoroutine(m_downloadCoroutine);
                            m_downloadCoroutine = null;
                        }
                        m_PicTexture = null;
                        _stateNow = States.DownloadComplete;
                    }
                }
                break;
            case States.DownloadComplete:
                {
                    if(isStateFirstEnter)
                    {
                        m_LoadingCircle.SetActive(false);
                        ShowBlackScreenBlock(true);
                        ShowUIRoot(true);
                        StartSound();
                    }
                    // Runs for a single tick, because the state moves on to Idle right away.
                    Texture tex = GetTextureForADPic();
                    m_GroupList[m_iTypeIndex].m_Pic.mainTexture = tex;
                    _stateNow = States.Idle;
                }
                break;
            case States.Idle:
                break;
            case States.WaitForBuyComplete:
                {
                    if(isStateFirstEnter)
                    {
                        SwitchBuyItemButtonClickable(false);
                    }
                    else
                    {
                        // A purchase result that never arrives shows a client error and goes to
                        // BuyComplete, which closes the page.
                        if (m_waitForBuyCompleteTimer.IsAbove(WaitCtrl.WaitTimeBuySpecial))
                        {
                            ErrorInfo timeoutErrorInfo = new ErrorInfo(ErrorType.CLIENT_PROTECT, 999, null, CMD.DEFAULT);
                            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, timeoutErrorInfo);
                            _stateNow = States.BuyComplete;
                        }
                    }
                }
                break;
            case States.BuyCancel:
                {
                    if(isStateFirstEnter)
                    {
                        m_LoadingCircle.SetActive(false);
                        m_XBtn.isEnabled = true;
                        SwitchBuyItemButtonClickable(true);
                    }
                    // Brings back the buttons and returns to Idle, so the player can try again.
                    _stateNow = States.Idle;
                }
                break;
            case States.BuyComplete:
                {
                    if(isStateFirstEnter)
                    {
                        // Closes with a null sender, so the closed flag and GoNextState are
                        // skipped.
                        OnXButtonClick(null, null);
                    }
                }
                break;
        }
    }

    void OnBuyItemComplete(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        // One result per order: the handler unsubscribes before it looks at the status.
        BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;
        if (status == Ark.ArkClient.ResultStatus.Success)
        {
            // left_number drops on success even when productData is null. In that case the state
            // stays WaitForBuyComplete until its timeout.
            BuyCtrl.s_FHAchievementSaleInfo.left_number -= 1;
            GetProductData productData = BuyCtrl.Instance.ObtainProductData;
            if (productData != null)
            {
                m_BuySuccessful = true;
                PurchaseManager.PurchaseSuccess(productData);
                m_LoadingCircle.SetActive(false);
                _stateNow = States.BuyComplete;
            }
        }
        else if(status == Ark.ArkClient.ResultStatus.ThirdPartyCancel)
        {
            _stateNow = States.BuyCancel;
        }
        else
        {
            // Any failure other than a third-party cancel also ends in BuyComplete and closes the
            // page.
            _stateNow = States.BuyComplete;
        }
        m_XBtn.isEnabled = true;
    }

    void SwitchBuyItemButtonClickable(bool isON)
    {
        // Toggles every buy button of the active layout together with its highlight.
        for (int i = 0; i < m_GroupList[m_iTypeIndex].m_CellList.Count; ++i)
        {
            m_GroupList[m_iTypeIndex].m_CellList[i].m_buyItemButton.isEnabled = isON;
            m_GroupList[m_iTypeIndex].m_CellList[i].m_BtnLight.SetActive(isON);
        }
    }

    void PurchaseManagerGoNext()
    {
        PurchaseManager.GoNextState();
    }

    IEnumerator DownloadADPic(string fileURL)
    {
        // fileURL is either the remote URL or a local file URL, as chosen by
        // IsGettingTextureForADPic.
        UnityWebRequest _req = UnityWebRequestTexture.GetTexture(fileURL);
        yield return _req.SendWebRequest();
        if (null == _req.error && false == _req.isNetworkError && _req.downloadHandler.data.Length > m_MinPicBytes)
        {
            m_PicTexture = ((DownloadHandlerTexture)_req.downloadHandler).texture;
            if (!string.IsNullOrEmpty(fileURL) && m_bSvaePic)
            {
                // The saved name is the text after the last slash; for example, ".../ads/sale.png"
                // is saved as "sale.png".
                string fileName = fileURL.Substring(fileURL.LastIndexOf('/') + 1);
                BaseFunc.SaveFileToDevice(_req.downloadHandler.data, Downloader.GetLocalPath(Downloader.FileType.ADPic, string.Empty), fileName);
            }
        }
        else
        {
            // A short or empty cached file is deleted, so the next page loads the picture from the
            // remote URL instead.
            if(!string.IsNullOrEmpty(m_sLocalFilePath)&&(_req.downloadHandler.data.Length<m_MinPicBytes))
            {
                bool isSuccess = BaseFunc.DeleteFileRecursiveFromDevice(m_sLocalFilePath);
            }
            m_PicTexture = null;
        }
        // Clearing the handle keeps the Downloading timeout from stopping a finished coroutine.
        m_downloadCoroutine = null;
        _stateNow = States.DownloadComplete;
    }

    bool IsGettingTextureForADPic()
    {
        if((m_flashSaleinfo==null)||!m_flashSaleinfo.enable)
        {
            return false;
        }
        string adPicURL = m_flashSaleinfo.ad_pic_url;
        m_bSvaePic = false;
        // A known local filename means the picture is cached and read from disk; otherwise it is
        // fetched remotely and saved.
        string localFilename = DragonCtrl.GetLocalFilename(adPicURL);
        m_sLocalFilePath = string.Empty;
        if (string.IsNullOrEmpty(localFilename))
        {
            m_sFilePath = adPicURL;
            m_bSvaePic = true;
        }
        else
        {
            m_sFilePath = Downloader.GetLocalURL(Downloader.FileType.ADPic, localFilename);
            m_sLocalFilePath = Downloader.GetLocalPath(Downloader.FileType.ADPic, localFilename);
        }
        m_downloadCoroutine = StartCoroutine(DownloadADPic(m_sFilePath));
        m_downloadTimer.Reset();
        return true;
    }

    Texture GetTextureForADPic()
    {
        Texture _texture = null;
        // Falls back to the bundled default texture when no picture was loaded and records that
        // choice in m_bUseDefault.
        m_bUseDefault = false;
        if (m_PicTexture != null)
        {
            _texture = m_PicTexture;
        }
        else
        {
            m_bUseDefault = true;
            _texture = BundleCtrl.Instance.GetResObject(DEFAULT_TEXTURE_NAME) as Texture;
        }
        return _texture;
    }

    void SetUILabelText(UILabel label, string s)
    {
        // A missing label is skipped; otherwise the text is set and MonoUpdate is called on the
        // label.
        if (label == null)
            return;
        label.text = s;
        label.MonoUpdate();
    }

    void Timer()
    {
        // Repeats every second, shows the time left and keeps the buy buttons disabled once it
        // reaches zero.
        m_fCountDownTime--;
        if (m_fCountDownTime < 0)
        {
            m_fCountDownTime = 0;
        }
        SetUILabelText(m_countdownLabel, ParseSeconds2HrMinSecFormat((int)m_fCountDownTime));
        if (m_fCountDownTime <= 0)
        {
            SwitchBuyItemButtonClickable(false);
        }
    }

    public void ResetCountDownTime(float countdownTime)
    {
        // Drops the fraction, so 12.7 becomes 12.
        m_fCountDownTime = (int)countdownTime;
    }

    string ParseSeconds2HrMinSecFormat(int sec)
    {
        if (sec < 0)
        {
            sec = 0;
        }
        // For example, 3725 gives 01:02:05; hours are not wrapped, so 90000 gives 25:00:00.
        int second = sec % 60;
        int min = (sec / 60) % 60;
        int hour = sec / 3600;
        return string.Format("{0:00}:{1:00}:{2:00}", hour, min, second);
    }

    IEnumerator WaitToDestroy(float waitSeconds)
    {
        UIRootTweener.PlayReverse();
        yield return new WaitForSeconds(waitSeconds);
        // Calls the base close only after the reverse tween has finished.
        base.ClickXButton(null);
    }
}
