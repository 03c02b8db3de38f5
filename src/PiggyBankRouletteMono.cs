/*
 * Sells a roulette purchase in a popup and plays out its result. InitUI stores the product and, at
 * the end of the frame, shows the preface page with price, VP, base coins and top multiplier.
 * BuyRouletteSale sends the order, and BuyProductCallback turns the server reply into
 * m_resultProduct before SpinWheel turns the wheel to the hit segment. When the wheel stops, the
 * result page shows the multiplier and then counts the coin total up. If the initial data already
 * holds a result, the preface copies the product and spins by itself without a new order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ark;

public class PiggyBankRouletteMono : PopUpMessageBase
{
    public static int s_iAssignHitIndex = -1;

    /// <summary>
    /// Despite the prefix this is an instance field: Start calls it with true, and OnDestroy calls
    /// it with false and then clears it.
    /// </summary>
    public System.Action<bool> s_isPopUpCallback; //true is open, false is close

    public GameObject m_PagePrefaceObj;
    public GameObject m_PageResultObj;

    public UISprite m_TitleSp;
    public UISprite m_BG;
    public GameObject m_PrefaceWords;
    public UITexture m_PrefaceTexture;
    public UIButton m_SpinBtn;
    public UIButton m_XBtn;
    public UILabel m_BaseCoinLabel;
    public UILabel m_MaxMultiplierLabel;
    public UILabel m_PriceLabel;
    public UILabel m_VPLabel;

    public GameObject m_ResultWords;
    public UITexture m_ResultTexture;
    public UILabel m_ResultBaseCoinLabel;
    public UILabel m_ResultMultiplierLabel;
    public TweenScale m_ResultMultiplierLabelTS;
    public NumberAnimationCurve m_ResultFinalCoinNumber;
    public UIButton m_OKBtn;

    public RouletteWheelMono m_Wheel;

    public UILabel m_RecoveryFirstBuyCoinAlreadyAddLabel;

    public AudioCtrlManager m_AudioCtrlManager;

    public TreasureBowlTag m_TreasureBowlTag;

    /// <summary>
    /// The init pair comes from InitUI. The result pair is set either in ShowPrefaceUI, when a
    /// result already exists, or in BuyProductCallback. A non-null m_resultProduct at destroy time
    /// is reported as a purchase.
    /// </summary>
    GetProductData m_initProduct;
    GetProductData m_resultProduct;
    RouletteData m_initData;
    RouletteData m_resultData;

    /// <summary>
    /// Stops Update from showing the preface again once it has been shown.
    /// </summary>
    bool m_bShowPrefaceUI = false;

    /// <summary>
    /// Start and Update read m_initData, so this must be called before the popup's first frame.
    /// </summary>
    public void InitUI(GetProductData vProduct) {
        m_initProduct = vProduct;
        m_initData = vProduct.m_RouletteData;
        StartCoroutine(DelayCallInitUI());
    }

    IEnumerator DelayCallInitUI() {
        yield return new WaitForEndOfFrame();

        if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE) {
            m_AudioCtrlManager.PlayMusic("RouletteBgm", true, true);
        }

        // If either ad URL is missing, the preface shows now with the default art. If both
        // downloads are done, it also shows now. Otherwise it waits up to 2 seconds, and Update
        // shows it sooner if the download finishes first.
        if (string.IsNullOrEmpty(m_initData.m_sAdPrefacePicUrl) || string.IsNullOrEmpty(m_initData.m_sAdResultPicUrl)) {
            ShowPrefaceUI();
        } else if (m_initData.IsDownloadDone()) {
            ShowPrefaceUI();
        } else {
            Invoke("ShowPrefaceUI", 2f);
        }

        // The wheel gets its segment list whichever branch ran above.
        m_Wheel.InitData(m_initData.m_ArgsList);
    }

    void ShowPrefaceUI() {
        m_bShowPrefaceUI = true;

        m_PagePrefaceObj.SetActive(true);
        m_PageResultObj.SetActive(false);

        // The custom image is used only when both textures are loaded. ShowResultUI makes the same
        // test, so both pages always use the same style.
        if (m_initData.m_PrefaceTexture != null && m_initData.m_ResultTexture != null) {
            m_PrefaceTexture.gameObject.SetActive(true);
            m_PrefaceTexture.mainTexture = m_initData.m_PrefaceTexture;

            m_TitleSp.gameObject.SetActive(false);
            m_BG.gameObject.SetActive(false);
            m_PrefaceWords.SetActive(false);
        } else {
            m_PrefaceTexture.gameObject.SetActive(false);

            m_TitleSp.gameObject.SetActive(true);
            m_BG.gameObject.SetActive(true);
            m_PrefaceWords.SetActive(true);
        }

        // A max rate of 5 prints as x5 with N0, and 2.5 prints as x2.5 with N1.
        string strRate = BaseFunc.isIntegerNumber(m_initData.m_fMaxRate.ToString()) ? "N0" : "N1";
        m_MaxMultiplierLabel.text = "x" + m_initData.m_fMaxRate.ToString(strRate);
        m_PriceLabel.text = "$" + m_initData.GetProduct().m_dPrice;
        m_VPLabel.text = "VP" + m_initData.GetProduct().m_iTotalVP;
        // If the data already carries a result, both buttons stay locked and the wheel spins after
        // 1 second without a buy order.
        bool bResult = m_initData.IsResult();
        BaseFunc.SetButtonEnble(m_SpinBtn, !bResult);
        BaseFunc.SetButtonEnble(m_XBtn, !bResult);
        if (bResult) {
            m_BaseCoinLabel.text = m_initData.GetBaseProduct().m_dBaseCoins.ToString("N0");

            m_resultProduct = new GetProductData(m_initProduct);
            m_resultData = m_resultProduct.m_RouletteData;
            // The coin value is overwritten only after the copy above has been made.
            m_initProduct.m_dCoin = m_initData.GetBaseProduct().m_dBaseCoins;

            Invoke("SpinWheel", 1f);
        } else {
            m_BaseCoinLabel.text = m_initData.GetProduct().m_dBaseCoins.ToString("N0");
        }

        if (m_RecoveryFirstBuyCoinAlreadyAddLabel != null) m_RecoveryFirstBuyCoinAlreadyAddLabel.gameObject.SetActive(bResult);

        // Awake left the root hidden, so the page first becomes visible here, behind the black
        // screen block.
        ShowLoadingScreenBlock(false);
        ShowBlackScreenBlock(true);
        m_UIRoot.SetActive(true);
    }

    void ShowResultUI() {
        m_PagePrefaceObj.SetActive(false);
        m_PageResultObj.SetActive(true);
        // OK stays locked until ShowResultMultiplierLabel unlocks it after the wheel stops.
        BaseFunc.SetButtonEnble(m_OKBtn, false);

        if (m_initData.m_PrefaceTexture != null && m_initData.m_ResultTexture != null) {
            m_ResultTexture.gameObject.SetActive(true);
            m_ResultTexture.mainTexture = m_initData.m_ResultTexture;

            m_TitleSp.gameObject.SetActive(false);
            m_BG.gameObject.SetActive(false);
            m_ResultWords.SetActive(false);
        } else {
            m_ResultTexture.gameObject.SetActive(false);

            m_TitleSp.gameObject.SetActive(true);
            m_BG.gameObject.SetActive(true);
            m_ResultWords.SetActive(true);
        }

        // The base product's coins are used when positive; otherwise the product's own base coins
        // are used.
        if (m_initData.GetBaseProduct().m_dBaseCoins > 0) {
            m_ResultBaseCoinLabel.text = m_initData.GetBaseProduct().m_dBaseCoins.ToString("N0");
        } else {
            m_ResultBaseCoinLabel.text = m_initData.GetProduct().m_dBaseCoins.ToString("N0");
        }

        // Both stay hidden until the wheel finishes spinning.
        m_ResultMultiplierLabel.gameObject.SetActive(false);
        m_ResultFinalCoinNumber.gameObject.SetActive(false);
    }

    /// <summary>
    /// Music drops to half volume and both buttons lock. The reply comes back through
    /// BuyProductCallback, which unlocks them again on a cancel or error.
    /// </summary>
    public void BuyRouletteSale() {
        if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE) {
            m_AudioCtrlManager.SetMusiceVolume("RouletteBgm", 0.5f);
        }

        BaseFunc.SetButtonEnble(m_SpinBtn, false);
        BaseFunc.SetButtonEnble(m_XBtn, false);
        BuyCtrl.Instance.SendMakeOrder(m_initData.GetProduct(), false);
    }

    /// <summary>
    /// The result page is scheduled 1.5 seconds after the spin starts, while the wheel is still
    /// turning, and the wheel calls SpinWheelFinish when it stops. Any exception here is only
    /// logged.
    /// </summary>
    void SpinWheel() {
        try {
            BaseFunc.SetButtonEnble(m_SpinBtn, false);
            m_XBtn.gameObject.SetActive(false);
            if (m_resultProduct == null) { Debug.LogError("m_resultProduct == null"); }
            else if (m_resultProduct.m_RouletteData == null) { Debug.LogError("m_resultProduct.m_RouletteData == null"); }
            m_Wheel.TurnOn(m_resultProduct.m_RouletteData.m_iHitIndex, SpinWheelFinish);
            Invoke("ShowResultUI", 1.5f);

        // The purchase is logged only for these two event kinds.
        if (m_initData.GetBaseProduct().m_EventType == ProductInfo.EventKind.piggy_bank_wheel) {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.PIGGY_ROULETTE_BUY, string.Empty, string.Empty, false);
        } else if (m_initData.GetBaseProduct().m_EventType == ProductInfo.EventKind.activity_mission_wheel) {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.ACTIVITY_MISSION_ROULETTE_BUY, string.Empty, string.Empty, false);
        }
        } catch (System.Exception e) {
            Debug.LogError(e.ToString());
        }
    }

    /// <summary>
    /// The multiplier appears as soon as the wheel stops, and the coin count starts 2 seconds
    /// later.
    /// </summary>
    void SpinWheelFinish() {
        ShowResultMultiplierLabel();
        Invoke("ShowResultFinalCoinNumber", 2f);
    }

    void ShowResultMultiplierLabel() {
        BaseFunc.SetButtonEnble(m_OKBtn, true);
        m_ResultMultiplierLabel.gameObject.SetActive(true);
        // The hit segment's multiplier uses the same format rule as the preface maximum.
        string strRate = BaseFunc.isIntegerNumber(m_resultData.m_ArgsList[m_resultData.m_iHitIndex].m_fMultiplier.ToString()) ? "N0" : "N1";
        m_ResultMultiplierLabel.text = m_resultData.m_ArgsList[m_resultData.m_iHitIndex].m_fMultiplier.ToString(strRate);
        m_ResultMultiplierLabelTS.enabled = true;
    }

    void ShowResultFinalCoinNumber() {
        m_ResultFinalCoinNumber.gameObject.SetActive(true);
        m_ResultFinalCoinNumber.SetAnimationTime(2f);
        // Counts from 0 to the result coin total over the 2 seconds set above, while a looping
        // sound plays.
        m_ResultFinalCoinNumber.Play(0, m_resultProduct.m_dCoin);
        m_AudioCtrlManager.PlaySound("ResultNumberCount", true, true);

        StartCoroutine(ResultNumberCounFinish());
    }

    IEnumerator ResultNumberCounFinish() {
        // This wait matches the 2-second animation, so the looping count sound stops as the number
        // lands.
        yield return new WaitForSeconds(2);

        m_AudioCtrlManager.PauseSound("ResultNumberCount");
        m_AudioCtrlManager.PlaySound("ResultNumberCountFinish", true, false);
        if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE) {
            m_AudioCtrlManager.SetMusiceVolume("RouletteBgm", 1f);
        }
    }

    /// <summary>
    /// Skips any pending reveal, shows the final number without animating it, and closes the popup
    /// after 0.3 seconds. Closing runs OnDestroy, which reports the purchase.
    /// </summary>
    public void CollectCoin() {
        CancelInvoke("ShowResultMultiplierLabel");
        CancelInvoke("ShowResultFinalCoinNumber");
        m_ResultMultiplierLabel.gameObject.SetActive(true);
        m_ResultFinalCoinNumber.gameObject.SetActive(true);
        m_ResultFinalCoinNumber.SetNumber(m_resultProduct.m_dCoin);

        Invoke("PopUpGetProduct", 0.3f);
    }

    void PopUpGetProduct() {
        PopUpMessageCtrl.DestroyPopUpMessageMult(gameObject);
    }

    public void BuyProductCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData) {
        Debug.Log("RouletteMono BuyProductCallback", Debug.PrintLevel.all);

        ShowLoadingScreenBlock(false);

        // A cancel or error from the third-party payment leaves no result product, so the player
        // can try again or close.
        if (status == ArkClient.ResultStatus.ThirdPartyCancel || status == ArkClient.ResultStatus.ThirdPartyError) {
            BaseFunc.SetButtonEnble(m_SpinBtn, true);
            BaseFunc.SetButtonEnble(m_XBtn, true);
            return;
        }

        m_resultProduct = new GetProductData();

        JSON jData = cmdData.ToJSON("data");
        JSON jGame = jData.ToJSON("game");

        // When the reply has both keys, lucky_wheel_data is replaced before parsing with an
        // item_sum_up object built from product_item's coin, gem and vip_point values.
        if (jGame.fields.ContainsKey("lucky_wheel_data") && jGame.fields.ContainsKey("product_item")) {
            JSON jProductItem = jGame.ToJSON("product_item");
            JSON jItemSumUp = new JSON();
            jItemSumUp["coin"] = jProductItem.ToDouble("coin");
            jItemSumUp["gem"] = jProductItem.ToDouble("gem");
            jItemSumUp["vip_point"] = jProductItem.ToDouble("vip_point");
            JSON jGourmetWheelData = new JSON();
            jGourmetWheelData["item_sum_up"] = jItemSumUp;
            jGame["lucky_wheel_data"] = jGourmetWheelData;
        }

        // Parses using the initial product's type.
        BuyCtrl.ParseProductDataRef_Deep(ref m_resultProduct, jGame, m_initProduct.m_type);

        m_resultProduct.m_RouletteData.SetRouletteResultPiggyDataResoult(jData);
        m_resultProduct.m_sEventName = m_resultProduct.m_RouletteData.GetProduct().m_EventType.ToString();

        m_resultData = m_resultProduct.m_RouletteData;
        // The coin count on the result page ends at this base coin value.
        m_resultProduct.m_dCoin = m_resultProduct.m_RouletteData.GetProduct().m_dBaseCoins;

        // Only a reply that carries a result spins the wheel; otherwise both buttons unlock again
        // and the player sees an error.
        if (m_resultData.IsResult()) {
            Invoke("SpinWheel", 0.5f);
        } else {
            BaseFunc.SetButtonEnble(m_SpinBtn, true);
            BaseFunc.SetButtonEnble(m_XBtn, true);
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, Txt.ERROR_UNEXPECTED, Txt.OK);
        }
    }

    void Awake() {
        // The black screen and loading circle prefabs become siblings of m_UIRoot, with unit scale
        // and zero position. The base class's show methods use them through the stored fields.
        GameObject oBlackScreenBlock = Instantiate(Resources.Load("BlackScreenBlock")) as GameObject;
        oBlackScreenBlock.transform.parent = m_UIRoot.transform.parent.transform;
        oBlackScreenBlock.transform.localScale = new Vector3(1, 1, 1);
        oBlackScreenBlock.transform.localPosition = new Vector3(0, 0, 0);
        m_BlackScreenBlock = oBlackScreenBlock;

        GameObject oLoadingScreenBlock = Instantiate(Resources.Load("LoadingCircle")) as GameObject;
        oLoadingScreenBlock.transform.parent = m_UIRoot.transform.parent.transform;
        oLoadingScreenBlock.transform.localScale = new Vector3(1, 1, 1);
        oLoadingScreenBlock.transform.localPosition = new Vector3(0, 0, 0);
        m_LoadingScreenBlock = oLoadingScreenBlock;

        // Stays hidden until ShowPrefaceUI activates it.
        m_UIRoot.SetActive(false);
    }

    void Start() {
        SortPanelDepth();
        // The flash sale popup is sent only when the product has a flash sale ID.
        if (string.IsNullOrEmpty(m_initData.GetProduct().m_sFlashSaleID) == false)
            BuyCtrl.Instance.SendFlashSalePopUp(m_initData.GetProduct().m_sFlashSaleID, m_initData.GetProduct().m_EventType);

        if (s_isPopUpCallback != null) {
            s_isPopUpCallback(true);
        }
    }

    void Update() {
        // Cancels the pending 2-second invoke first, because the flag set in ShowPrefaceUI does
        // not stop that invoke from showing the preface a second time.
        if (!m_bShowPrefaceUI && m_initData.IsDownloadDone()) {
            CancelInvoke("ShowPrefaceUI");
            ShowPrefaceUI();
        }
    }

    void OnDestroy() {
        // This also runs for a result that came with the initial data, not only for a new
        // purchase.
        if (m_resultProduct != null) {
            PurchaseManager.PurchaseSuccess(m_resultProduct);
        }

        if (s_isPopUpCallback != null) {
            s_isPopUpCallback(false);
        }
        s_isPopUpCallback = null;

        // Lets the next queued reward show once this popup is gone.
        RewardMessageCtrl.Instance.ShowNextReward();
    }

    void OnEnable() {
        // Replies are received only while the popup is enabled; OnDisable removes the handler.
        BuyCtrl.s_BuyProductCallback += BuyProductCallback;
    }

    void OnDisable() {
        BuyCtrl.s_BuyProductCallback -= BuyProductCallback;
    }
}
