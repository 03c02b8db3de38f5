/*
 * Runs a one-product flash sale popup from a FlashSaleInfo that InitUI must supply before Start.
 * Start calls Init, which starts two repeating invokes: UpdateStatus every 0.1 s and Timer every
 * second. UpdateStatus runs a state machine. It reports the popup to BuyCtrl, loads the advert
 * picture from a static cache, a download or a bundled default, shows the page, and waits for a
 * buy. OnBuyButtonClick places the order, and OnBuyItemComplete or a timeout moves the page to
 * BuyComplete, which closes it through the reverse tween. The advert texture and its URL are
 * static, so later instances reuse a picture that has already loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FishHunterTacoPage : PopUpMessageBase
{
    public UILabel m_coinLabel;
    public UILabel m_vpLabel;
    public UILabel m_priceLabel;
    public UILabel m_countdownLabel;
    public UILabel m_leftNumLabel;
    public UILabel m_leftNumPrefixLabel;

    public UIButton m_buyItemButton;
    public GameObject m_buyItemBtnLight;

    public UIButton m_XButton;
    
    public UITexture m_AdPicFromWebsiteTexture;
    public Transform m_itemIconCenterTrans;

    public TweenScale UIRootTweener;

    /// <summary>
    /// URL of the last picture requested; a later instance compares against it to decide whether to
    /// download again.
    /// </summary>
    static string s_ADPicURLLast = string.Empty;

    string m_sFilePath = string.Empty;

    WWW m_downloadADPicCtrl = null;
    /// <summary>
    /// Shared across instances so a reopened page can show the picture without fetching it again;
    /// replaced or destroyed when a new download finishes.
    /// </summary>
    static Texture s_ADPicLastTexture = null;
    const string DEFAULT_TEXTURE_NAME = "ocean_taco_us";

    public static event VoidBoolCallBack s_ShowCallback = null;
    public static event VoidEmptyCallBack s_FinishCallback = null;

    public enum States
    {
        Init,
        ReadyToDownloadPic,
        Downloading,
        DownloadComplete,
        Idle,
        WaitForBuyComplete,
        BuyComplete,
    }

    FlashSaleInfo m_FHTacoSaleinfo = null;

    States _stateNow = States.Init;
    /// <summary>
    /// Starts different from _stateNow so the first UpdateStatus tick sees Init as a freshly
    /// entered state.
    /// </summary>
    States _stateLast = States.Idle;

    bool m_bHasInited = false;

    Timer m_downloadTimer = new Timer();

    float m_fCountDownTime = 0;

    /// <summary>
    /// Assigned again in Start from BuyCtrl.Instance.
    /// </summary>
    BuyCtrl m_buyCtrl = BuyCtrl.Instance;

    /// <summary>
    /// Colors of the buy button's child widgets, by index, captured once in Init; the dark set is
    /// the same colors at half brightness.
    /// </summary>
    Color[] m_btnOriginalColors;
    Color[] m_btnDarkColors;

    Timer m_waitForBuyCompleteTimer = new Timer();

    /// <summary>
    /// A negative value hides the remaining-count labels, as SetLetfNumberUI shows.
    /// </summary>
    int m_iCanBuyNum;

    public States StateNow
    {
        get
        {
            return _stateNow;
        }
    }

    public float CountDownTime
    {
        get
        {
            return this.m_fCountDownTime;
        }
    }

    void Start()
    {
        m_buyCtrl = BuyCtrl.Instance;

        EfficacyControler.SetLobbyBarPanelStatic(true);

        if (null != s_ShowCallback)
        {
            s_ShowCallback(true);
        }

        Init();

        // Lets the Android escape key advance the PurchaseManager while this page is open;
        // OnDestroy removes it.
        AndroidStub.MonoRef.m_IsAndroidKeyEscapPressCallBack = this.PurchaseManagerGoNext;
    }

    void OnDestroy()
    {
        // Stops the repeating invokes that Init started before the rest of the teardown runs.
        CancelInvoke("UpdateStatus");
        CancelInvoke("Timer");

        EfficacyControler.SetLobbyBarPanelStatic(false);

        BuyCtrl.s_BuyProductCallback -= this.OnBuyItemComplete;
        if (null != s_FinishCallback)
        {
            s_FinishCallback();
        }

        ShowBlackScreenBlock(false);

        if (null != s_ShowCallback)
        {
            s_ShowCallback(false);
        }
        if (AndroidStub.MonoRef != null)
        {
            AndroidStub.MonoRef.m_IsAndroidKeyEscapPressCallBack -= this.PurchaseManagerGoNext;
        }
        
        // Reports the close to the base class with is_buy set to false, whatever the state was.
        JSON data = new JSON();
        data["is_buy"] = false;
        ClickXButton(data);
    }

    public void InitUI(FlashSaleInfo info)
    {
        if (info == null)
        {
            return;
        }
        // Only the first non-null info is taken; later calls are ignored.
        if (m_bHasInited)
        {
            return;
        }
        m_bHasInited = true;

        m_FHTacoSaleinfo = info;
        m_fCountDownTime = m_FHTacoSaleinfo.left_time;

        Debug.LogError("FlashSale info.m_EventType: " + info.m_EventType);

        // Reads the first product without a length check, so product_content must hold at least
        // one entry.
        var v = info.product_content[0];

        SetUILabelText(m_coinLabel, string.Format("{0:N0}", v.m_dTotalCoins));
        SetUILabelText(m_vpLabel, string.Format("VP{0:N0}", v.m_iTotalVP));
        // RMB prices use the local currency name and local price, and every other currency uses
        // m_sCurrencyName and m_dPrice, e.g. "USD 4.99".
        if (!string.IsNullOrEmpty(v.m_sLocalCurrencyName) && v.m_sLocalCurrencyName == "RMB")
        {
            SetUILabelText(m_priceLabel, string.Format(v.m_sLocalCurrencyName + " " + v.m_dLocalPrice));
        }
        else
        {
            SetUILabelText(m_priceLabel, string.Format(v.m_sCurrencyName + " " + v.m_dPrice));

        }
    }

    /// <summary>
    /// Sets how many of the product can still be bought and refreshes the labels at once.
    /// </summary>
    public void ResetCanBuyNumber(int _canBuyNum)
    {
        this.m_iCanBuyNum = _canBuyNum;
        SetLetfNumberUI();
    }

    /// <summary>
    /// The widget colors are read here, before any dimming, so the button can later be restored to
    /// its original look.
    /// </summary>
    void Init()
    {
        InitItemIcon();
        SortPanelDepth();
        ShowUIRoot(false);
        ShowLoadingScreenBlock(false);

        UIWidget[] widget = this.m_buyItemButton.GetComponentsInChildren<UIWidget>();
        m_btnOriginalColors = new Color[widget.Length];
        for (int i = 0; i < m_btnOriginalColors.Length; i++)
        {
            m_btnOriginalColors[i] = widget[i].color;
        }
        m_btnDarkColors = new Color[widget.Length];

        for (int i = 0; i < m_btnDarkColors.Length; i++)
        {
            // Only RGB is halved and alpha is kept, e.g. (0.8, 0.6, 0.4, 1) becomes (0.4, 0.3,
            // 0.2, 1).
            m_btnDarkColors[i] = m_btnOriginalColors[i] * 0.5f;
            m_btnDarkColors[i].a = m_btnOriginalColors[i].a;
        }

        InvokeRepeating("UpdateStatus", 0.0f, 0.1f);
        InvokeRepeating("Timer", 0.0f, 1.0f);
    }

    /// <summary>
    /// Reads m_FHTacoSaleinfo without a null check, so InitUI must have run before Start. It
    /// creates one item icon per entry of the first product and lays them out with a UIGrid on the
    /// same transform.
    /// </summary>
    void InitItemIcon()
    {
        GameObject prefab = BundleCtrl.Instance.GetResObject("Item") as GameObject;
        List<Items.ItemInfo> itemList = new List<Items.ItemInfo>();
        if (m_FHTacoSaleinfo.product_content != null && m_FHTacoSaleinfo.product_content.Length > 0)
        {
            itemList = m_FHTacoSaleinfo.product_content[0].m_ItemDataList;
        }
        if (prefab != null && itemList != null && itemList.Count > 0)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                Items.ItemObjCtrl itemObj = GameObject.Instantiate(prefab, this.m_itemIconCenterTrans).GetComponent<Items.ItemObjCtrl>();
                itemObj.transform.localScale = Vector3.one * 1.1f;
                itemObj.transform.localPosition = Vector3.zero;
                itemObj.SetItem(itemList[i].m_StaticData, itemList[i].m_DynamicData, Items.ItemObjCtrl.ClickEvent.ShowPopUpHint, false, null);
            }

            UIGrid grid = this.m_itemIconCenterTrans.GetComponent<UIGrid>();
            if (grid != null)
            {
                grid.Reposition();
            }
        }
    }

    /// <summary>
    /// Runs every 0.1 s. bOnEnter is true on the first tick after a state change, so entry actions
    /// run once and a state set in one tick is handled on the next.
    /// </summary>
    void UpdateStatus()
    {
        if (this.m_FHTacoSaleinfo == null)
        {
            Debug.LogError("[UpdateStatus]  m_FHTacoSaleinfo == null, destroy itself now");
            base.enabled = false;
            GameObject.Destroy(base.gameObject);
            return;
        }

        bool bOnEnter = false;
        if (this._stateNow != this._stateLast)
        {
            bOnEnter = true;
            this._stateLast = this._stateNow;
        }

        switch (this._stateNow)
        {

            case States.Init:
                {
                    if (bOnEnter)
                    {
                        ShowUIRoot(false);

                        // Tells BuyCtrl that the popup was shown, using the first product's sale
                        // ID and event type.
                        if (m_FHTacoSaleinfo.product_content != null
                            && m_FHTacoSaleinfo.product_content.Length > 0
                            && m_FHTacoSaleinfo.product_content[0] != null)
                        {
                            m_buyCtrl.SendFlashSalePopUp(m_FHTacoSaleinfo.product_content[0].m_sFlashSaleID
                                , m_FHTacoSaleinfo.product_content[0].m_EventType);
                        }

                        this._stateNow = States.ReadyToDownloadPic;
                    }

                    break;
                }
            case States.ReadyToDownloadPic:
                {
                    // IsGettingTextureForADPic starts a download only when needed; otherwise the
                    // page goes straight to showing the cached or default picture.
                    if (this.IsGettingTextureForADPic())
                    {
                        this._stateNow = States.Downloading;
                    }
                    else
                    {
                        this._stateNow = States.DownloadComplete;
                    }

                    break;
                }
            case States.Downloading:
                {
                    if (m_downloadADPicCtrl.isDone)
                    {
                        if (s_ADPicLastTexture != null)
                        {
                            GameObject.Destroy(s_ADPicLastTexture);
                        }
                        // A response of 10 bytes or less counts as a failed download and leads to
                        // the default picture.
                        if (string.IsNullOrEmpty(m_downloadADPicCtrl.error) && m_downloadADPicCtrl.size > 10)
                        {
                            s_ADPicLastTexture = m_downloadADPicCtrl.texture;

                            if (!string.IsNullOrEmpty(m_FHTacoSaleinfo.ad_pic_url))
                            {
                                // The local file is named after the last segment of the URL, e.g.
                                // ".../ads/taco.png" gives "taco.png".
                                string sFilename = m_FHTacoSaleinfo.ad_pic_url.Substring(m_FHTacoSaleinfo.ad_pic_url.LastIndexOf('/') + 1);
                                DragonCtrl.SavePicData(m_downloadADPicCtrl, m_FHTacoSaleinfo.ad_pic_url, sFilename);
                            }
                        }
                        else
                        {
                            StopCoroutine(DownloadADPic(m_sFilePath));
                            m_downloadADPicCtrl.Dispose();
                            m_downloadADPicCtrl = null;

                            // Clearing the cache makes GetTextureForADPic fall back to the bundled
                            // default texture.
                            s_ADPicLastTexture = null;
                        }
                        this._stateNow = States.DownloadComplete;
                    }
                    else
                    {
                        // The download is given up after the configured wait, measured from the
                        // reset in IsGettingTextureForADPic.
                        if (m_downloadTimer.IsAbove(ArgsCtrl.Instance.m_fFlashSalePageLoadDefaultTextureTime))
                        {
                            StopCoroutine(DownloadADPic(m_sFilePath));
                            m_downloadADPicCtrl.Dispose();
                            m_downloadADPicCtrl = null;

                            s_ADPicLastTexture = null;

                            this._stateNow = States.DownloadComplete;
                        }
                    }
                    break;
                }
            case States.DownloadComplete:
                {
                    if (bOnEnter)
                    {
                        ShowLoadingScreenBlock(false);
                        ShowBlackScreenBlock(true);
                        ShowUIRoot(true);
                        this.StartSound();
                    }

                    var tex = GetTextureForADPic();

                    m_AdPicFromWebsiteTexture.mainTexture = tex;
                    // The countdown restarts from the sale's left_time once the page becomes
                    // visible.
                    ResetCountDownTime(m_FHTacoSaleinfo.left_time);
                    this._stateNow = States.Idle;
                    break;
                }

            case States.Idle:
                {
                    if (bOnEnter)
                    {
                        // A sale that arrives disabled closes the page as soon as it reaches Idle.
                        if (m_FHTacoSaleinfo.enable == false)
                        {
                            Debug.LogError("flash sale is disable, destroy itself now");
                            base.enabled = false;
                            GameObject.Destroy(base.gameObject);
                        }
                    }

                    break;
                }


            case States.WaitForBuyComplete:
                {
                    if (bOnEnter)
                    {
                        ShowLoadingScreenBlock(true);
                        SwitchBuyItemButtonClickable(false);
                    }
                    else
                    {
                        // No result within the wait time shows a client-side error and closes the
                        // page through BuyComplete. The timer is reset in OnBuyButtonClick.
                        if (m_waitForBuyCompleteTimer.IsAbove(WaitCtrl.WaitTimeBuySpecial))
                        {
                            ErrorInfo errInfo = new ErrorInfo(ErrorType.CLIENT_PROTECT, 999);
                            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, errInfo, true);
                            this._stateNow = States.BuyComplete;
                        }
                    }
                    break;
                }
            case States.BuyComplete:
                {
                    if (bOnEnter)
                    {
                        // A null sender closes the page without advancing the PurchaseManager or
                        // logging a close event.
                        this.OnXButtonClick(null, null);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Called once per second by InvokeRepeating. It lowers the countdown by one, clamps it at
    /// zero, and dims and disables the buy button when it runs out.
    /// </summary>
    void Timer()
    {
        this.m_fCountDownTime--;
        if (m_fCountDownTime < 0)
        {
            m_fCountDownTime = 0;
        }
        this.SetUILabelText(this.m_countdownLabel, this.ParseSeconds2HrMinSecFormat((int)this.m_fCountDownTime));

        if (m_fCountDownTime <= 0)
        {
            SwitchBuyItemButtonClickable(false);
        }
    }

    public void ResetCountDownTime(float countdownTime)
    {
        // Drops the fraction, e.g. 12.7 becomes 12, so the per-second decrements land on whole
        // numbers.
        this.m_fCountDownTime = (int)countdownTime;
    }

    /// <summary>
    /// Hours are not wrapped at 24, e.g. 3725 gives "01:02:05" and 90000 gives "25:00:00"; negative
    /// input shows "00:00:00".
    /// </summary>
    string ParseSeconds2HrMinSecFormat(int sec)
    {
        if (sec < 0)
            sec = 0;
        int s = sec % 60;
        int m = (sec / 60) % 60;
        int h = (sec / (60 * 60));

        return string.Format("{0:00}:{1:00}:{2:00}", h, m, s);
    }

    void SetLetfNumberUI()
    {
        if (this.m_iCanBuyNum >= 0)
        {
            this.SetUILabelText(this.m_leftNumLabel, this.m_iCanBuyNum.ToString());

            if (this.m_leftNumPrefixLabel != null)
            {
                this.m_leftNumPrefixLabel.enabled = true;
            }
        }
        else // hide
        {
            if (this.m_leftNumLabel != null)
            {
                this.m_leftNumLabel.enabled = false;
            }
            if (this.m_leftNumPrefixLabel != null)
            {
                this.m_leftNumPrefixLabel.enabled = false;
            }
        }
    }

    /// <summary>
    /// BuyCtrl callback for the order placed in OnBuyButtonClick. It unsubscribes first so one
    /// order produces one callback. Any status other than OK, ThirdPartyCancel or ThirdPartyError
    /// leaves the page waiting for the timeout.
    /// </summary>
    void OnBuyItemComplete(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        Debug.LogError("FlashSalePage OnBuyItemComplete " + status);
        BuyCtrl.s_BuyProductCallback -= this.OnBuyItemComplete;
        Debug.LogError("FlashSalePage BuyCtrl.s_BuyProductCallback -= this.OnBuyItemComplete");

        if (status == Ark.ArkClient.ResultStatus.OK)
        {
            Debug.LogError("FlashSalePage OnBuyItemComplete 2 " + status);
            var productData = BuyCtrl.Instance.ObtainProductData;
            // Without product data an OK result does not change state, and the timeout closes the
            // page.
            if (productData != null)
            {
                PurchaseManager.PurchaseSuccess(productData);
                ShowLoadingScreenBlock(false);
                this._stateNow = States.BuyComplete;
            }
        }
        else if (status == Ark.ArkClient.ResultStatus.ThirdPartyCancel
            || status == Ark.ArkClient.ResultStatus.ThirdPartyError)
        {
            Debug.LogError("FlashSalePage OnBuyItemComplete 2 " + status);
            ShowLoadingScreenBlock(false);
            this._stateNow = States.BuyComplete;
        }

        Debug.LogError("FlashSalePage OnBuyItemComplete - end");
    }

    void SwitchBuyItemButtonClickable(bool isON)
    {
        if (m_buyItemButton != null)
        {
            m_buyItemButton.GetComponent<Collider>().enabled = isON;
        }

        // Colors are applied by child index, so the button's child widgets must match those
        // captured in Init; extra widgets keep their current color.
        UIWidget[] widget = this.m_buyItemButton.GetComponentsInChildren<UIWidget>();
        if (widget != null)
        {
            Color[] usedColors = isON ? m_btnOriginalColors : m_btnDarkColors;
            for (int i = 0; i < widget.Length; i++)
            {
                if (i >= usedColors.Length)
                {
                    break;
                }
                widget[i].color = usedColors[i];
                widget[i].MonoUpdate();
            }
        }

        if (this.m_buyItemBtnLight != null)
        {
            this.m_buyItemBtnLight.SetActive(isON);
        }
    }

    void PurchaseManagerGoNext()
    {
        PurchaseManager.GoNextState();
    }

    /// <summary>
    /// A non-null sender marks a real button press, which advances the PurchaseManager and logs the
    /// close. Internal calls pass null.
    /// </summary>
    public void OnXButtonClick(object o, System.EventArgs e)
    {
        if (o != null)
        {
            PurchaseManager.GoNextState();
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_TACO_CLOSE);
        }
        StartCoroutine(WaitToDestroy(this.UIRootTweener.duration));
    }

    /// <summary>
    /// Plays the open tween in reverse and closes through the base class only after the tween has
    /// had its full duration.
    /// </summary>
    IEnumerator WaitToDestroy(float waitSeconds)
    {
        UIRootTweener.PlayReverse();
        yield return new WaitForSeconds(waitSeconds);
        base.ClickXButton(null);
    }


    public void OnBuyButtonClick(object o, System.EventArgs e)
    {

        // Clicks count only in Idle, so repeated clicks during a purchase place no second order.
        if (this._stateNow == States.Idle)
        {
            var productData = m_FHTacoSaleinfo.product_content[0];
            BuyCtrl.s_BuyProductCallback += this.OnBuyItemComplete;
            Debug.LogError("FishHunterTacoPage BuyCtrl.s_BuyProductCallback += this.OnBuyItemComplete");
            m_buyCtrl.SendMakeOrder(productData, false);
            this._stateNow = States.WaitForBuyComplete;
            this.m_waitForBuyCompleteTimer.Reset();

            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_TACO_BUY);
        }
    }

    /// <summary>
    /// Disposes any earlier request before starting a new one, so only one WWW is held at a time.
    /// </summary>
    IEnumerator DownloadADPic(string fileURL)
    {
        if (m_downloadADPicCtrl != null)
        {
            m_downloadADPicCtrl.Dispose();
            m_downloadADPicCtrl = null;
        }

        m_downloadADPicCtrl = new WWW(fileURL);
        yield return m_downloadADPicCtrl;
    }

    bool IsGettingTextureForADPic()
    {
        if (m_FHTacoSaleinfo == null || m_FHTacoSaleinfo.enable == false)
        {
            return false;
        }

        string sADPicURL = m_FHTacoSaleinfo.ad_pic_url;
        // A reload is needed when the URL changed or nothing is cached. Because the URL is
        // recorded before the download finishes, a failed download still reloads next time, since
        // the texture is null.
        bool bNeedReload = (s_ADPicURLLast != sADPicURL || s_ADPicLastTexture == null);

        if (!bNeedReload)
        {
            return false;
        }

        string sFileName = DragonCtrl.GetLocalFilename(sADPicURL);

        // When DragonCtrl returns a local filename, the picture is read from the Downloader's
        // local path; otherwise it is fetched straight from ad_pic_url.
        if (string.IsNullOrEmpty(sFileName))
        {
            m_sFilePath = sADPicURL;
        }
        else
        {
            m_sFilePath = Downloader.GetLocalURL(Downloader.FileType.ADPic, sFileName);
        }

        s_ADPicURLLast = sADPicURL;

        StartCoroutine(DownloadADPic(m_sFilePath));

        m_downloadTimer.Reset();

        return true;
    }

    Texture GetTextureForADPic()
    {
        Texture tex = null;
        if (s_ADPicLastTexture != null)
        {
            tex = s_ADPicLastTexture;
        }
        else
        {
            tex = BundleCtrl.Instance.GetResObject(DEFAULT_TEXTURE_NAME) as Texture;
        }

        return tex;
    }

    /// <summary>
    /// Null labels are skipped so optional inspector fields can stay empty.
    /// </summary>
    void SetUILabelText(UILabel label, string s)
    {
        if (label == null)
        {
            return;
        }
        label.text = s;
        label.MonoUpdate();
    }
}
