/*
 * Runs a paid lucky-wheel popup from the offer to the payout. InitUI must be called first: it
 * stores the product, and a coroutine picks the wheel template, sets up the wheel and the music,
 * and shows the offer page once its pictures are ready (Update polls for the download). Buying
 * sends an order; BuyProductCallback, subscribed while enabled, parses the reply into
 * m_resultProduct and spins to the hit slot, after which the result page, the multiplier and the
 * counting coin total appear on timers. A result already in the initial data skips buying and
 * spins directly. Destroying the popup reports the purchase, in a way that depends on the wheel
 * kind and on whether a result exists.
 */
using UnityEngine;
using System.Collections;
using Ark;
using FortuneWheel;

public class RouletteMono : PopUpMessageBase {
    #region Global Variables
    /// <summary>
    /// Invoked with true when the wheel's own music starts and with false from OnDestroy, so a
    /// listener can mute and later restore the lobby music.
    /// </summary>
    public delegate void CloseLobbyBGM(bool _bIsOn);
    public static CloseLobbyBGM OnCloseLobbyBGM;

    /// <summary>
    /// Offer page and result page; ShowPrefaceUI and ShowResultUI each activate one and hide the
    /// other.
    /// </summary>
    public GameObject m_PagePrefaceObj, m_PageResultObj;

    public UISprite m_TitleSp;

    public UITexture m_PrefaceTexture;
    public UIButton m_SpinBtn;
    public UIButton m_XBtn;
    public UILabel m_BaseCoinLabel, m_MaxMultiplierLabel, m_PriceLabel, m_VPLabel;

    public UITexture m_ResultTexture;
    public UILabel m_ResultBaseCoinLabel;
    public UILabel m_ResultMultiplierLabel;
    public TweenScale m_ResultMultiplierLabelTS;
    public NumberAnimationCurve m_ResultFinalCoinNumber;
    public UIButton m_OKBtn;

    public FortuneWheelCtrl m_Wheel;
    public UILabel m_RecoveryFirstBuyCoinAlreadyAddLabel;

    public AudioCtrlManager m_AudioCtrlManager;

    /// <summary>
    /// Decorations shown only when the data lacks the pair of custom preface and result textures.
    /// </summary>
    public GameObject[] m_DefaultGroupAry;
    /// <summary>
    /// Background per template: index 0 for Scroll, 1 for Dragon and 2 for None, so at least three
    /// entries are needed.
    /// </summary>
    public Texture[] m_BGTexture;
    
    [Header("Flash Sale Setting - 銀轉輪包設定")]
    public GameObject m_FlashSaleInfo;
    public CountDownTimer m_CDTimer;

    public UILabel m_LeftNumber;

    /// <summary>
    /// m_resultProduct stays null until a purchase reply arrives or a result is recovered from the
    /// initial data; OnDestroy chooses how to report the purchase by that null check.
    /// </summary>
    private GetProductData m_initProduct, m_resultProduct;
    private RouletteData m_initData, m_resultData;
    
    public static int s_iAssignHitIndex = -1;

    /// <summary>
    /// Set by ShowPrefaceUI so that Update stops polling for the download and the page is not set
    /// up twice.
    /// </summary>
    private bool m_bShowPrefaceUI = false;

    /// <summary>
    /// Chosen in DelayCallInitUI and again in ShowResultUI; it selects the backgrounds, the music,
    /// the spin sound and the wheel's look.
    /// </summary>
    FortuneWheelCtrl.TemplateType templateType = FortuneWheelCtrl.TemplateType.None;

    private bool m_bIsSilverWheel = false;
    #endregion Global Variables

    #region Initialize
    /// <summary>
    /// Raised from OnDestroy, right after the lobby music listener.
    /// </summary>
    public static event VoidEmptyCallBack s_FinishCallback;
    /// <summary>
    /// Must run before Start, because Start reads m_initData. The UI setup itself waits for the end
    /// of the frame in DelayCallInitUI. The discount-sale request is skipped for the silver lucky
    /// wheel.
    /// </summary>
    public void InitUI(GetProductData vProduct) {
        SortPanelDepth();
        m_initProduct = vProduct;
        m_initData = vProduct.m_RouletteData;
        StartCoroutine(DelayCallInitUI());

        if(m_initData.GetProduct().m_EventType != ProductInfo.EventKind.silver_lucky_wheel) {
            BuyCtrl.Instance.SendGetDiscountSale();
        }
    }

    /// <summary>
    /// Shows the flash-sale panel and counts down _cdTimer; when the countdown ends, the spin
    /// button is greyed out and can no longer be clicked.
    /// </summary>
    public void SetCDTimer(float _cdTimer) {
        if (m_CDTimer != null && m_FlashSaleInfo != null) {
            m_FlashSaleInfo.gameObject.SetActive(true);
            m_CDTimer.SetCountDownTime(_cdTimer, OnTimerCountDownOverCallback);
            m_CDTimer.StartCounting();
        }
    }

    void OnTimerCountDownOverCallback() {
        UISprite[] spriteAry = m_SpinBtn.GetComponentsInChildren<UISprite>();
        for (int i = 0; i < spriteAry.Length; i++) {
            spriteAry[i].color = Color.gray;
        }

        UILabel[] labelAry = m_SpinBtn.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < labelAry.Length; i++) {
            labelAry[i].color = Color.gray;
        }

        // The grey colors only change the look; disabling the collider is what stops clicks.
        m_SpinBtn.GetComponent<Collider>().enabled = false;
    }

    /// <summary>
    /// Shows _totalNumber when it is positive, otherwise _leftNumber when that is positive,
    /// otherwise nothing. For example, (10, 3) shows "10", (0, 3) shows "3" and (0, 0) shows an
    /// empty label.
    /// </summary>
    public void SetLeftNumber(int _totalNumber, int _leftNumber) {
        if (m_LeftNumber != null && m_FlashSaleInfo != null) {
            m_FlashSaleInfo.gameObject.SetActive(true);
            if (_totalNumber > 0) {
                 m_LeftNumber.text = _totalNumber.ToString();
            }
            else if (_leftNumber > 0) {
                m_LeftNumber.text = _leftNumber.ToString();
            }
            else {
                m_LeftNumber.text = string.Empty;
            }
           
        }
    }


    /// <summary>
    /// Runs at the end of the frame in which InitUI started it.
    /// </summary>
    IEnumerator DelayCallInitUI() {
        yield return new WaitForEndOfFrame();

        if (m_initData.GetProduct().m_EventType == ProductInfo.EventKind.silver_lucky_wheel) {
            m_bIsSilverWheel = true;
        }

        // Layout 0 gives Scroll, 1 gives Dragon and any other non-negative value gives None. A
        // negative layout gives None for the silver wheel; otherwise price decides: with a
        // threshold of 50, a price of 49.99 gives Scroll and 50 gives Dragon.
        if(m_initData.m_iWheelLayout >= 0) {
            if(m_initData.m_iWheelLayout == 0) {
                templateType = FortuneWheelCtrl.TemplateType.Scroll;
            }
            else if(m_initData.m_iWheelLayout == 1) {
                templateType = FortuneWheelCtrl.TemplateType.Dragon;
            } else {
                templateType = FortuneWheelCtrl.TemplateType.None;
           }
        } else {
            if(m_initData.GetProduct().m_EventType == ProductInfo.EventKind.silver_lucky_wheel) {
                templateType = FortuneWheelCtrl.TemplateType.None;
            } else {
                double dDragonWheelThreshold = ArgsCtrl.Instance.m_dDragonWheelThreshold;

                if(m_initData.GetProduct().m_dPrice >= dDragonWheelThreshold) {
                    templateType = FortuneWheelCtrl.TemplateType.Dragon;
                }
                else {
                    templateType = FortuneWheelCtrl.TemplateType.Scroll;
                }
            }
        }

        // If either ad picture URL is missing, there is nothing to wait for. Otherwise the page
        // shows at once when the download is done, or after 2 seconds, or sooner if Update sees
        // the download finish.
        if (string.IsNullOrEmpty(m_initData.m_sAdPrefacePicUrl) || string.IsNullOrEmpty(m_initData.m_sAdResultPicUrl)) {
            ShowPrefaceUI();

        } else if (m_initData.IsDownloadDone()) {
            ShowPrefaceUI();

        } else {
            Invoke("ShowPrefaceUI", 2);
        }

        // The wheel data is set up even while the offer page is still waiting for its pictures.
        m_Wheel.InitWheelData(m_initData.m_ArgsList, templateType, m_AudioCtrlManager);

        if (OnCloseLobbyBGM != null) {
            OnCloseLobbyBGM(true);
        }

        if(templateType == FortuneWheelCtrl.TemplateType.Dragon) {
            m_AudioCtrlManager.PlayMusic("DragonBGM", true, true);
        } else {
            m_AudioCtrlManager.PlayMusic("ScrollBGM", true, true);
        }
    }

    /// <summary>
    /// Can be reached from DelayCallInitUI, from the 2-second Invoke or from Update; the flag set
    /// first keeps Update from calling it again.
    /// </summary>
    void ShowPrefaceUI() {
        m_bShowPrefaceUI = true;
        m_PagePrefaceObj.SetActive(true);
        m_PageResultObj.SetActive(false);

        //是否有指定圖
        if (m_initData.m_PrefaceTexture != null && m_initData.m_ResultTexture != null) {
            m_PrefaceTexture.gameObject.SetActive(true);
            m_PrefaceTexture.mainTexture = m_initData.m_PrefaceTexture;

            for (int i = 0; i < m_DefaultGroupAry.Length; i++) {
                m_DefaultGroupAry[i].SetActive(false);
            }

        } else {

            // The final else is reached only by a template value other than these three.
            if (templateType == FortuneWheelCtrl.TemplateType.Scroll) {
                m_PrefaceTexture.mainTexture = m_BGTexture[0];

            } else if (templateType == FortuneWheelCtrl.TemplateType.Dragon) {
                m_PrefaceTexture.mainTexture = m_BGTexture[1];

            } else if(templateType == FortuneWheelCtrl.TemplateType.None) {
                m_PrefaceTexture.mainTexture = m_BGTexture[2];
            } else {
                m_PrefaceTexture.mainTexture = m_BGTexture[0];
            }

            for (int i = 0; i < m_DefaultGroupAry.Length; i++) {
                m_DefaultGroupAry[i].SetActive(true);
            }
        }

        // One decimal place is used only for a rate that is not an integer: 5 shows "x5" and 2.5
        // shows "x2.5".
        string sStringFormat = BaseFunc.isIntegerNumber(m_initData.m_fMaxRate.ToString()) ? "N0" : "N1";
        m_MaxMultiplierLabel.text = "x" + m_initData.m_fMaxRate.ToString(sStringFormat);

        // Only the currency name RMB shows the local price with ¥; any other name, including an
        // empty one, shows the base price with $.
        if (!string.IsNullOrEmpty(m_initData.GetProduct().m_sLocalCurrencyName) && m_initData.GetProduct().m_sLocalCurrencyName == "RMB") {
            m_PriceLabel.text = "¥" + m_initData.GetProduct().m_dLocalPrice;
        } else {
            m_PriceLabel.text = "$" + m_initData.GetProduct().m_dPrice;
        }
        
        if (m_VPLabel != null) {
            m_VPLabel.text = "VP" + m_initData.GetProduct().m_iBaseVP;
        }

        // A result already in the initial data skips buying: both buttons stay locked, a result
        // product is copied from the initial one, and the wheel spins after 1 second.
        bool bGetResult = m_initData.IsResult();

        BaseFunc.SetButtonEnble(m_SpinBtn, !bGetResult);
        BaseFunc.SetButtonEnble(m_XBtn, !bGetResult);

        if (bGetResult) {
            // In this case the coins come from the base product, and m_initProduct.m_dCoin is set
            // to them, so the initial product that OnDestroy reports carries that amount.
            m_BaseCoinLabel.text = m_initData.GetBaseProduct().m_dBaseCoins.ToString("N0");
            m_resultProduct = new GetProductData(m_initProduct);
            m_resultData = m_resultProduct.m_RouletteData;
            m_initProduct.m_dCoin = m_initData.GetBaseProduct().m_dBaseCoins;
            Debug.LogError("m_initProduct.m_dCoin: " + m_initProduct.m_dCoin);
            Debug.LogError("bGetResult: " + bGetResult + ", SpinWheel");
            Invoke("SpinWheel", 1);

        } else {
            m_BaseCoinLabel.text = m_initData.GetProduct().m_dBaseCoins.ToString("N0");
        }

        if (m_RecoveryFirstBuyCoinAlreadyAddLabel != null) {
            // The already-added notice appears only in this recovered-result case.
            m_RecoveryFirstBuyCoinAlreadyAddLabel.gameObject.SetActive(bGetResult);
        }

        // The UI root, hidden in Awake, becomes visible only here, behind the black screen block.
        ShowLoadingScreenBlock(false);
        ShowBlackScreenBlock(true);
        m_UIRoot.SetActive(true);
    }

    /// <summary>
    /// Invoked 1.5 seconds into the spin, so the result page replaces the offer page while the
    /// wheel is still turning; OK stays locked until the multiplier is shown.
    /// </summary>
    void ShowResultUI() {
        m_PagePrefaceObj.SetActive(false);
        m_PageResultObj.SetActive(true);

        BaseFunc.SetButtonEnble(m_OKBtn, false);

        if (m_initData.GetProduct().m_EventType == ProductInfo.EventKind.silver_lucky_wheel) {
            m_bIsSilverWheel = true;
        }

        //轉盤模板指定
        if (m_initData.m_iWheelLayout >= 0) {
            // Same template rules as in DelayCallInitUI; both places must change together.
            if (m_initData.m_iWheelLayout == 0) {
                templateType = FortuneWheelCtrl.TemplateType.Scroll;
            }
            else if (m_initData.m_iWheelLayout == 1) {
                templateType = FortuneWheelCtrl.TemplateType.Dragon;
            } else {
                templateType = FortuneWheelCtrl.TemplateType.None;
            }
        } else {
            if (m_initData.GetProduct().m_EventType == ProductInfo.EventKind.silver_lucky_wheel) {
                templateType = FortuneWheelCtrl.TemplateType.None;
            } else {
                double dDragonWheelThreshold = ArgsCtrl.Instance.m_dDragonWheelThreshold;

                if (m_initData.GetProduct().m_dPrice >= dDragonWheelThreshold) {
                    templateType = FortuneWheelCtrl.TemplateType.Dragon;
                } else {
                    templateType = FortuneWheelCtrl.TemplateType.Scroll;
                }
            }
        }

        //是否有指定圖
        if (m_initData.m_PrefaceTexture != null && m_initData.m_ResultTexture != null) {
            m_ResultTexture.mainTexture = m_initData.m_ResultTexture;

            for(int i = 0; i < m_DefaultGroupAry.Length; i++) {
                m_DefaultGroupAry[i].SetActive(false);
            }
        } else {
            for (int i = 0; i < m_DefaultGroupAry.Length; i++) {
                m_DefaultGroupAry[i].SetActive(true);
            }

            if (templateType == FortuneWheelCtrl.TemplateType.Scroll) {
                m_ResultTexture.mainTexture = m_BGTexture[0];

            } else if (templateType == FortuneWheelCtrl.TemplateType.Dragon) {
                m_ResultTexture.mainTexture = m_BGTexture[1];

            } else if (templateType == FortuneWheelCtrl.TemplateType.None) {
                m_ResultTexture.mainTexture = m_BGTexture[2];
            } else {
                m_ResultTexture.mainTexture = m_BGTexture[0];
            }

        }

        // The base product's coins are shown when positive; otherwise the product's own base coins
        // are shown.
        if (m_initData.GetBaseProduct().m_dBaseCoins > 0) {
            Debug.LogError("m_initData.GetBaseProduct().m_dBaseCoins: " + m_initData.GetBaseProduct().m_dBaseCoins);
            m_ResultBaseCoinLabel.text = m_initData.GetBaseProduct().m_dBaseCoins.ToString("N0");
        }
        else {
            m_ResultBaseCoinLabel.text = m_initData.GetProduct().m_dBaseCoins.ToString("N0");
        }

        // Both stay hidden until the spin ends: the multiplier appears in SpinWheelFinish and the
        // total 2 seconds later.
        m_ResultMultiplierLabel.gameObject.SetActive(false);

        m_ResultFinalCoinNumber.gameObject.SetActive(false);
    }
    #endregion Initialize

    #region UI
    /// <summary>
    /// Halves the music volume, locks both buttons so that no second order can be sent, and sends
    /// the order; the reply arrives in BuyProductCallback.
    /// </summary>
    public void BuyRouletteSale() {
        // The RouletteBgm volume is lowered only when the dragon state is MACHINE.
        if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE) {
            m_AudioCtrlManager.SetMusiceVolume("RouletteBgm", 0.5f);
        }

        if(templateType == FortuneWheelCtrl.TemplateType.Dragon) {
            m_AudioCtrlManager.SetMusiceVolume("DragonBGM", 0.5f);
        } else {
            m_AudioCtrlManager.SetMusiceVolume("ScrollBGM", 0.5f);
        }
        BaseFunc.SetButtonEnble(m_SpinBtn, false);
        BaseFunc.SetButtonEnble(m_XBtn, false);
        BuyCtrl.Instance.SendMakeOrder(m_initData.GetProduct(), m_initProduct.m_bIsTaco);  
    }

    /// <summary>
    /// Reached by Invoke from ShowPrefaceUI (a recovered result) or from BuyProductCallback;
    /// m_resultProduct must hold roulette data by then.
    /// </summary>
    void SpinWheel() {
        try {
            BaseFunc.SetButtonEnble(m_SpinBtn, false);
            m_XBtn.gameObject.SetActive(false);

            if (m_resultProduct == null) {
                Debug.LogError("m_resultProduct == null");
            } else if (m_resultProduct.m_RouletteData == null) {
                Debug.LogError("m_resultProduct.m_RouletteData == null");
            }

            // Range(0, 100) yields 0 to 99, so 20 of the 100 values (a one-in-five chance) request
            // the special spin.
            bool bIsSpecial = UnityEngine.Random.Range(0, 100) < 20;

            // The wheel calls SpinWheelFinish when it stops; the switch to the result page is
            // timed separately.
            m_Wheel.Spin(m_resultProduct.m_RouletteData.m_iHitIndex, SpinWheelFinish, bIsSpecial, templateType);
            Invoke("ShowResultUI", 1.5f);
            if (templateType == FortuneWheelCtrl.TemplateType.Dragon) {
                m_AudioCtrlManager.PlaySound("DragonSpin", true, false);
            } else {
                m_AudioCtrlManager.PlaySound("ScrollSpin", true, false);
            }

        } catch (System.Exception e) {
            Debug.LogError(e.ToString());
        }
    }

    /// <summary>
    /// Plays the stop sound and shows the multiplier now, then starts the coin count 2 seconds
    /// later.
    /// </summary>
    void SpinWheelFinish() {
        m_AudioCtrlManager.PlaySound("WheelStop", true, false);
        ShowResultMultiplierLabel();
        Invoke("ShowResultFinalCoinNumber", 2);
    }

    void ShowResultMultiplierLabel() {
        BaseFunc.SetButtonEnble(m_OKBtn, true);

        m_ResultMultiplierLabel.gameObject.SetActive(true);

        // Reads the hit slot's multiplier, so m_iHitIndex must be a valid index into m_ArgsList.
        string sStringFormat = BaseFunc.isIntegerNumber(m_resultData.m_ArgsList[m_resultData.m_iHitIndex].m_fMultiplier.ToString()) ? "N0" : "N1";
        m_ResultMultiplierLabel.text = m_resultData.m_ArgsList[m_resultData.m_iHitIndex].m_fMultiplier.ToString(sStringFormat);
        m_ResultMultiplierLabelTS.enabled = true;

        m_AudioCtrlManager.PlayMusic("ResultBGM", true, true);
    }

    void ShowResultFinalCoinNumber() {
        m_ResultFinalCoinNumber.gameObject.SetActive(true);
        m_ResultFinalCoinNumber.SetAnimationTime(2);
        // Counts from 0 up to the result's base coins over 2 seconds, which matches the 2-second
        // wait in ResultNumberCounFinish.
        m_ResultFinalCoinNumber.Play(0, m_resultProduct.m_RouletteData.GetProduct().m_dBaseCoins);
        m_AudioCtrlManager.PlaySound("ResultNumberCount", true, true);
        StartCoroutine(ResultNumberCounFinish());
    }

    /// <summary>
    /// Stops the looping count sound and puts the music back at full volume, undoing the 0.5 set
    /// when buying.
    /// </summary>
    IEnumerator ResultNumberCounFinish() {
        yield return new WaitForSeconds(2);

        m_AudioCtrlManager.PauseSound("ResultNumberCount");
        m_AudioCtrlManager.PlaySound("ResultNumberCountFinish", true, false);

        if (templateType == FortuneWheelCtrl.TemplateType.Dragon) {
            m_AudioCtrlManager.SetMusiceVolume("DragonBGM", 1f);
        } else {
            m_AudioCtrlManager.SetMusiceVolume("ScrollBGM", 1f);
        }
    }

    /// <summary>
    /// Cancels any reveal still pending and shows the multiplier and the final total at once,
    /// without the count animation. It then closes the popup after 0.3 seconds, and closing runs
    /// OnDestroy, which reports the purchase.
    /// </summary>
    public void CollectCoin() {
        CancelInvoke("ShowResultMultiplierLabel");
        CancelInvoke("ShowResultFinalCoinNumber");
        m_ResultMultiplierLabel.gameObject.SetActive(true);
        m_ResultFinalCoinNumber.gameObject.SetActive(true);
        m_ResultFinalCoinNumber.SetNumber(m_resultProduct.m_RouletteData.GetProduct().m_dBaseCoins);

        Invoke("PopUpGetProduct", 0.3f);
    }

    void PopUpGetProduct() {
        PopUpMessageCtrl.DestroyPopUpMessageMult(this.gameObject);
    }
    #endregion UI

    #region Server
    /// <summary>
    /// Any status other than a third-party cancel or error is treated as a reply that carries
    /// product data under "data".
    /// </summary>
    public void BuyProductCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData) {
        Debug.Log("RouletteMono BuyProductCallback");


        ShowLoadingScreenBlock(false);
        // A cancelled or failed third-party payment only unlocks the buttons, so the player can
        // try again or close the popup.
        if (status == ArkClient.ResultStatus.ThirdPartyCancel || status == ArkClient.ResultStatus.ThirdPartyError) {
            BaseFunc.SetButtonEnble(m_SpinBtn, true);
            BaseFunc.SetButtonEnble(m_XBtn, true);

        } else {
            m_resultProduct = new GetProductData();
            JSON m_cJsonData = cmdData.ToJSON("data");

            // Parsed with the initial product's type into a fresh m_resultProduct, which replaces
            // any earlier one.
            BuyCtrl.ParseProductDataRef(ref m_resultProduct, m_cJsonData, m_initProduct.m_type);
            m_resultData = m_resultProduct.m_RouletteData;

            if (m_resultData.IsResult()) {
                Invoke("SpinWheel", 0.5f);
            } else {
                // A reply with no wheel result unlocks both buttons again and shows the error
                // message.
                BaseFunc.SetButtonEnble(m_SpinBtn, true);
                BaseFunc.SetButtonEnble(m_XBtn, true);
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE
                , Txt.ERROR_UNEXPECTED
                , Txt.OK);
            }

           

        }
    }
    #endregion Server
   

    #region Mono
    /// <summary>
    /// Both blocks are created as siblings of m_UIRoot, so hiding the root does not hide them; they
    /// are stored in the inherited block fields.
    /// </summary>
    private void Awake() {
        GameObject tBlackScreenBlock = Instantiate(Resources.Load("BlackScreenBlock")) as GameObject;
        tBlackScreenBlock.transform.parent = m_UIRoot.transform.parent.transform;
        tBlackScreenBlock.transform.localScale = new Vector3(1f, 1f, 1f);
        tBlackScreenBlock.transform.localPosition = new Vector3(0f, 0f, 0f);

        m_BlackScreenBlock = tBlackScreenBlock;

        GameObject tLoadingScreenBlock = Instantiate(Resources.Load("LoadingCircle")) as GameObject;
        tLoadingScreenBlock.transform.parent = m_UIRoot.transform.parent.transform;
        tLoadingScreenBlock.transform.localScale = new Vector3(1f, 1f, 1f);
        tLoadingScreenBlock.transform.localPosition = new Vector3(0f, 0f, 0f);

        m_LoadingScreenBlock = tLoadingScreenBlock;

        // Stays hidden until ShowPrefaceUI.
        m_UIRoot.SetActive(false);
    }

    // Use this for initialization
    void Start() {
        SortPanelDepth();

        //檢查是否檯智運送包優惠促銷
        if (!string.IsNullOrEmpty(m_initData.GetProduct().m_sFlashSaleID)) {
            BuyCtrl.Instance.SendFlashSalePopUp(m_initData.GetProduct().m_sFlashSaleID
                , m_initData.GetProduct().m_EventType
                , m_initProduct.m_bIsTaco ? 1 : 0);
        }
    }

    /// <summary>
    /// Polls each frame until the preface is shown; once the download is done, it cancels the
    /// pending 2-second Invoke and shows the page at once.
    /// </summary>
    void Update() {
        if (!m_bShowPrefaceUI && m_initData != null && m_initData.IsDownloadDone()) {
            CancelInvoke("ShowPrefaceUI");
            ShowPrefaceUI();
        }
    }

    void OnDestroy() {
        if (OnCloseLobbyBGM != null) {
            OnCloseLobbyBGM(false);
        }

        if (s_FinishCallback != null) {
            s_FinishCallback();
        }

        // Silver wheel: a result is reported on its own; without one, the purchase state moves on
        // and each lobby host that exists rechecks. Other wheels: the result takes its roulette
        // product's VP and coins and is reported together with the initial product; without a
        // result, the initial product is reported alone.
        if(m_bIsSilverWheel) {
            if (m_resultProduct != null) {
                PurchaseManager.PurchaseSuccess(m_resultProduct, null);
            }
            else {
                PurchaseManager.GoNextState();

                if (LobbyHost.MonoRef != null) {
                    LobbyHost.MonoRef.RemoteCheckWork();
                }

                if (RichLobbyHost.MonoRef != null) {
                    RichLobbyHost.MonoRef.RemoteCheckWork();
                }
            }

        } else {
            if (m_resultProduct != null) {
                m_resultProduct.m_iVPAdd = m_resultProduct.m_RouletteData.GetProduct().m_iBaseVP;
                m_resultProduct.m_dCoin = m_resultProduct.m_RouletteData.GetProduct().m_dBaseCoins;
                PurchaseManager.PurchaseSuccess(m_resultProduct, m_initProduct);
            }
            else {
                PurchaseManager.PurchaseSuccess(m_initProduct, null);
            }
        }
        
        // The preface and result textures are destroyed together with the popup.
        if(m_initData.m_PrefaceTexture != null) {
            Destroy(m_initData.m_PrefaceTexture);
        }

        if(m_initData.m_ResultTexture != null) {
            Destroy(m_initData.m_ResultTexture);
        }

        TacoCtrl.Instance.m_bIsTacoProcess = false;
    }

    /// <summary>
    /// The callback is attached only while the popup is enabled, so a disabled popup receives no
    /// purchase replies.
    /// </summary>
    void OnEnable() {
        BuyCtrl.s_BuyProductCallback += BuyProductCallback;
    }

    void OnDisable() {
        BuyCtrl.s_BuyProductCallback -= BuyProductCallback;
    }
    #endregion
}
