/*
 * Runs a two-tab popup: an event page that lists items the player can guess a code for, and a
 * storage page that lists the player's own products. Clicks on the pages and child windows come
 * back here through callbacks, and this class turns them into requests on MeowBossCtrl. The
 * replies arrive on the delegates set in RegisterAction, which hide the loading block, update the
 * pages and animate the coin and gem counters. Init must run before any request, because it
 * creates the controller and wires the callbacks. OnDestroy unhooks them and cleans up the
 * controller.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public class MeowBossMainWindow : PopUpMessageBaseData
{
    [SerializeField] private NumberAnimationCurve m_CoinValueLabel;
    [SerializeField] private NumberAnimationCurve m_GemValueLabel;
    [SerializeField] private FireworkManager m_CoinFlyer;
    [SerializeField] private FireworkManager m_GemFlyer;
    [SerializeField] private Transform m_CoinSpriteTf;
    [SerializeField] private Transform m_GemSpriteTf;
    [SerializeField] private MeowBossEventPage m_EventPage;
    [SerializeField] private MeowBossStoragePage m_StoragePage;
    [SerializeField] private Transform m_MakeItemBtnTf;
    [SerializeField] private Transform m_SearchItemBtnTf;
    [SerializeField] private UIButton m_SearchBtn;
    [SerializeField] private NGUIWebGLNativeInputField m_SearchInputBox;
    [SerializeField] private MeowBossGuessWindow m_GuessWindow;
    [SerializeField] private MeowBossMakeProductWindow m_MakeProductWindow;
    [SerializeField] private MeowBossMyProductInfoWindow m_MyProductInfoWindow;
    [SerializeField] private MeowBossStringMsgWindow m_StringMsgWindow;
    [SerializeField] private MeowBossRewardMsgWindow m_RewardMsgWindow;
    [SerializeField] private UITweener[] m_DeltaCoinTweenerAry;
    [SerializeField] private UILabel m_DeltaCoinValueLabel;
    [SerializeField] private UITweener[] m_DeltaGemTweenerAry;
    [SerializeField] private UILabel m_DeltaGemValueLabel;

    /// <summary>
    /// Holds the pending reload coroutine so that a new event-page reply, or a switch to the
    /// storage tab, can stop it before it fires.
    /// </summary>
    private Coroutine m_AutoRefleshEventPageCor = null;

    private MeowBossCtrl m_Ctrl = null;
    /// <summary>
    /// Sn of the item whose guess request is in flight. It is set before sending and read by
    /// OnGuessCatShopProduct to collect the item or to fill the wrong-code message, then cleared.
    /// </summary>
    private string m_sGuessItemSn = string.Empty;
    /// <summary>
    /// Sn kept across the remove request so that OmRemoveProductData knows which storage item to
    /// drop on success.
    /// </summary>
    private string m_sRemoveItemSn = string.Empty;

    /// <summary>
    /// Init must come first because StartEventPage sends through m_Ctrl, which Init creates.
    /// </summary>
    private void Start()
    {
        Init();
        StartEventPage();
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.MEOW_BOSS_POPUP_WINDOW, string.Empty, string.Empty, true);
    }

    private void Init()
    {
        SortPanelDepth();
        m_Ctrl = new MeowBossCtrl();
        RegisterAction();
        // Counters start at the stored totals, so later UpdateCoin and UpdateGem deltas are
        // measured from these values.
        m_CoinValueLabel.SetNumber(UserData.Instance.m_dCoinNum);
        m_GemValueLabel.SetNumber(UserData.Instance.m_dGemNum);
        m_SearchInputBox.defaultText = MultLang.GetText(Txt.MEOW_BOSS_ENTER_ID);
    }

    /// <summary>
    /// Routes every controller reply and every page or window click to a handler here. The purchase
    /// callback is a static event, which keeps this instance referenced until UnregisterAction
    /// removes it.
    /// </summary>
    private void RegisterAction()
    {
        m_Ctrl.OnGetCatShopInfo = OnGetEventPageData;
        m_Ctrl.OnGetStorageInfo = OnGetStoragePageData;
        m_Ctrl.OnGuessCatShopProduct = OnGuessCatShopProduct;
        m_Ctrl.OnGetSearchCatShopProduct = OnGetSearchProductData;
        m_Ctrl.OnShowErrorStringMsg = OnShowStringMsg;
        m_Ctrl.OnGetCreateProductData = OnCreateProductInfoData;
        m_Ctrl.OnGetRemoveCatShopProductData = OmRemoveProductData;

        m_EventPage.OnClickEventItem = OnOpenGuessWindow;

        m_StoragePage.OnClickStorageItem = OnOpenMyProductInfoWindow;
        m_StoragePage.OnClickCreateProductBtn = OnOpenCreateProductWindow;
        m_StoragePage.OnError = TriggerErrorCode;

        m_GuessWindow.OnSendGuess = OnClickGuessBtn;

        m_MakeProductWindow.OnMakeProductConfirm = OnClickMakeProductConfirmBtn;

        m_MyProductInfoWindow.OnClickRemoveBtn = OnClickRemoveItemBtn;
        m_MyProductInfoWindow.OnClickCopyBtn = OnClickCopyBtn;

        BuyCtrl.s_BuyProductCallback += PurchaseCallback;
    }

    /// <summary>
    /// Each reference is checked first, because during teardown the serialized windows may already
    /// be destroyed.
    /// </summary>
    private void UnregisterAction()
    {
        if (m_Ctrl != null)
        {
            m_Ctrl.OnGetCatShopInfo = null;
            m_Ctrl.OnGetStorageInfo = null;
            m_Ctrl.OnGuessCatShopProduct = null;
            m_Ctrl.OnGetSearchCatShopProduct = null;
            m_Ctrl.OnShowErrorStringMsg = null;
            m_Ctrl.OnGetCreateProductData = null;
        }

        if (m_EventPage != null)
        {
            m_EventPage.OnClickEventItem = null;
        }

        if (m_StoragePage != null)
        {
            m_StoragePage.OnClickStorageItem = null;
            m_StoragePage.OnClickCreateProductBtn = null;
            m_StoragePage.OnError = null;
        }

        if (m_GuessWindow != null)
        {
            m_GuessWindow.OnSendGuess = null;
        }

        if (m_MakeProductWindow != null)
        {
            m_MakeProductWindow.OnMakeProductConfirm = null;
        }

        BuyCtrl.s_BuyProductCallback -= PurchaseCallback;
    }

    /// <summary>
    /// Unhooks the callbacks first, then lets the controller clean up and drops the reference.
    /// </summary>
    private void OnDestroy()
    {
        UnregisterAction();
        m_Ctrl.Clean();
        m_Ctrl = null;
    }

    /// <summary>
    /// Index 0 selects the event page and 1 the storage page; any other value does nothing.
    /// </summary>
    public void ClickTab(int _iIndex)
    {
        if (_iIndex == 0)
        {
            StartEventPage();
        }
        else if (_iIndex == 1)
        {
            StartStoragePage();
        }
    }

    /// <summary>
    /// The event tab shows the search button instead of the make button. Search stays disabled
    /// while the input box is empty, matching OnSearchValueChange. The loading block stays up until
    /// EventPageShowProcssFinish runs.
    /// </summary>
    private void StartEventPage()
    {
        m_MakeItemBtnTf.gameObject.SetActive(false);
        m_SearchItemBtnTf.gameObject.SetActive(true);
        if (string.IsNullOrEmpty(m_SearchInputBox.value) == true)
        {
            BaseFunc.SetButtonEnble(m_SearchBtn, false);
        }
        m_StoragePage.ClearItem();
        m_Ctrl.SendGetCatShopInfo();
        ShowLoadingScreenBlock(true);
    }

    /// <summary>
    /// On success the items are shown and any pending reload is replaced by one due in
    /// _iLeftUpdateTime seconds; a value of zero or less schedules none. On failure the whole popup
    /// closes through ClickCancelButton.
    /// </summary>
    private void OnGetEventPageData(bool _isSuccess, int _iLeftUpdateTime, MeowBossCtrl.ItemData[] _ItemDataAry)
    {
        if (_isSuccess == true)
        {
            ShowEventPage(_ItemDataAry);
            // The old coroutine is stopped first so that two reloads never run at once.
            if (m_AutoRefleshEventPageCor != null)
            {
                StopCoroutine(m_AutoRefleshEventPageCor);
            }

            if (_iLeftUpdateTime > 0)
            {
                m_AutoRefleshEventPageCor = StartCoroutine(ReloadEventPage(_iLeftUpdateTime));
            }
        }
        else
        {
            ClickCancelButton(null);
        }
    }

    /// <summary>
    /// After the delay, checks once per frame until no child window is open, then reloads exactly
    /// once. For example, if the guess window is open when the timer expires, the reload waits
    /// until it closes.
    /// </summary>
    private IEnumerator ReloadEventPage(float _fDelayTime)
    {
        yield return new WaitForSeconds(_fDelayTime);
        WaitForEndOfFrame _WaitFrame = new WaitForEndOfFrame();
        bool _Repeat = true;

        while (_Repeat == true)
        {
            if (IsElseMsgEnable == false)
            {
                _Repeat = false;
                StartEventPage();
            }
            yield return _WaitFrame;
        }
        m_AutoRefleshEventPageCor = null;
    }

    private void ShowEventPage(MeowBossCtrl.ItemData[] _ItemDataAry)
    {
        m_EventPage.ShowEventPage(_ItemDataAry, EventPageShowProcssFinish);
    }

    private void EventPageShowProcssFinish()
    {
        ShowLoadingScreenBlock(false);
    }

    /// <summary>
    /// Keeps the search button enabled only while the box holds text.
    /// </summary>
    public void OnSearchValueChange()
    {
        if (string.IsNullOrEmpty(m_SearchInputBox.value) == true)
        {
            BaseFunc.SetButtonEnble(m_SearchBtn, false);
        }
        else
        {
            BaseFunc.SetButtonEnble(m_SearchBtn, true);
        }
    }

    /// <summary>
    /// Stops the pending reload because ReloadEventPage calls StartEventPage, which would switch
    /// the view back to the event tab while storage is shown.
    /// </summary>
    private void StartStoragePage()
    {
        if (m_AutoRefleshEventPageCor != null)
        {
            StopCoroutine(m_AutoRefleshEventPageCor);
        }
        m_MakeItemBtnTf.gameObject.SetActive(true);
        m_SearchItemBtnTf.gameObject.SetActive(false);
        m_EventPage.ClearItem();

        m_Ctrl.SendGetMyCatShopInfo();
        ShowLoadingScreenBlock(true);
    }

    /// <summary>
    /// The loading block is hidden here and again in StoragePageShowProcssFinish. A gem refund
    /// above zero is announced after the list is shown. On failure the popup closes.
    /// </summary>
    private void OnGetStoragePageData(bool _isSuccess, MeowBossCtrl.CreateProductInfo _Data, MeowBossCtrl.ItemData[] _ItemDataAry, double _dGemReturn)
    {
        ShowLoadingScreenBlock(false);
        if (_isSuccess == true)
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.MEOW_BOSS_SHOW_MY_SHOP, string.Empty, string.Empty, true);
            m_StoragePage.ShowStoragePage(_Data, _ItemDataAry, StoragePageShowProcssFinish);
            if (_dGemReturn > 0d)
            {
                GemReturn(_dGemReturn);
            }
        }
        else
        {
            ClickCancelButton(null);
        }
    }

    private void GemReturn(double _dGemReturn)
    {
        // For example, a refund of 1500 shows the localized text followed by 1,500, since N0 adds
        // group separators in the current culture.
        string _sMsg = MultLang.GetText(Txt.MEOW_BOSS_GEM_RETURN) + _dGemReturn.ToString("N0");
        m_StringMsgWindow.ShowAndUpdateUI(_sMsg, GemRetrunConfirm);
    }

    /// <summary>
    /// The gem total is not written here, so UpdateGem animates toward whatever UserData already
    /// holds.
    /// </summary>
    private void GemRetrunConfirm()
    {
        FlyGem(transform);
        UpdateGem();
    }

    private void StoragePageShowProcssFinish()
    {
        ShowLoadingScreenBlock(false);
    }

    private void OnOpenGuessWindow(MeowBossCtrl.ItemData _Data)
    {
        m_GuessWindow.ShowUpdateUI(_Data);
    }

    private void OnOpenCreateProductWindow(MeowBossCtrl.MakeItemInfoData _Data)
    {
        m_MakeProductWindow.ShowAndUpdateUI(_Data);
    }

    private void OnOpenMyProductInfoWindow(MeowBossCtrl.ItemData _Data, double _dLeftTime)
    {
        m_MyProductInfoWindow.ShowAndUpdateUI(_Data, _dLeftTime);
    }

    /// <summary>
    /// Builds three lines (sn, coin reward, password) for the clipboard; the localized COPIED text
    /// is passed along with them.
    /// </summary>
    private void OnClickCopyBtn(MeowBossCtrl.ItemData _Data)
    {
        StringBuilder _Builder = new StringBuilder();
        _Builder.Append(MultLang.GetText(Txt.MEOW_BOSS_SN)).Append(_Data.m_BasicData.m_sSn).Append("\n");
        _Builder.Append(MultLang.GetText(Txt.MEOW_BOSS_COIN)).Append(_Data.m_BasicData.m_dCoinReward.ToString("N0")).Append("\n");
        _Builder.Append(MultLang.GetText(Txt.MEOW_BOSS_PW)).Append(_Data.m_BasicData.m_sPw);

        AndroidStub.MonoRef.CopyToClipboard(_Builder.ToString(), MultLang.GetText(Txt.COPIED));
    }

    /// <summary>
    /// The loading block stays up until OmRemoveProductData runs.
    /// </summary>
    private void OnClickRemoveItemBtn(MeowBossCtrl.ItemData _Data)
    {
        m_sRemoveItemSn = _Data.m_BasicData.m_sSn;
        m_Ctrl.SendRemoveCatShopProduct(_Data.m_BasicData.m_sSn);
        ShowLoadingScreenBlock(true);
    }

    /// <summary>
    /// The info window closes, and any create info is applied, whether or not the removal
    /// succeeded. A negative user gem value leaves the total unchanged, and the gem flight plays
    /// only when gems were returned.
    /// </summary>
    private void OmRemoveProductData(bool _isSuccess, double _dReturnGem, double _dUserGem, MeowBossCtrl.CreateProductInfo _CreateInfo)
    {
        ShowLoadingScreenBlock(false);
        m_MyProductInfoWindow.CloseWindow();
        if (_CreateInfo != null)
        {
            m_StoragePage.SetCreateInfo(_CreateInfo);
        }
        if (_isSuccess == true)
        {
            m_StoragePage.RemoveItemBySn(m_sRemoveItemSn);
            m_sRemoveItemSn = string.Empty;
            if (_dUserGem >= 0d)
            {
                UserData.Instance.m_dGemNum = _dUserGem;
                UpdateGem();
            }
            if (_dReturnGem > 0d)
            {
                FlyGem(transform);
            }
        }
    }

    /// <summary>
    /// Opens the about page in a news web popup, using the current language name to pick the url.
    /// With no url it logs an error and stops.
    /// </summary>
    public void ClickAboutBtn()
    {
        string _sUrl = ArgsCtrl.Instance.GetAboutMeowBossUrl(LanguageCtrl.Instance._LanguageType.ToString());
        if (string.IsNullOrEmpty(_sUrl) == true)
        {
            Debug.LogError("OnClickAbout no url");
            return;
        }

        GameObject _WebWindowObj = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE, null, true);
        _WebWindowObj.GetComponentInChildren<NewsWeb>().OpenWebView(_sUrl, false, NewsWeb.NEWS_WEB_STYLE.BIG_WINDOW);
    }

    /// <summary>
    /// Checks the whole cost before sending. For example, a unit cost of 50 with 3 items needs 150
    /// gems; holding 120 raises code 900, with the purchase window as the follow-up. No loading
    /// block is shown for this request.
    /// </summary>
    private void OnClickMakeProductConfirmBtn(double _dUnitCostGem, double _dUnitCoinReward, int _iNum, string _sPw)
    {
        if (UserData.Instance.m_dGemNum < _dUnitCostGem * _iNum)
        {
            TriggerErrorCode(900, OpenPurchaseWindow);
        }
        else
        {
            m_Ctrl.SendCreateCatShopProduct(_dUnitCostGem, _dUnitCoinReward, _iNum, _sPw);
        }
    }

    /// <summary>
    /// Only the coin cost of this one guess is checked. A shortfall raises code 21 and offers the
    /// purchase window.
    /// </summary>
    private void OnClickGuessBtn(MeowBossCtrl.ItemData _ItemData, string _sCode)
    {
        if (UserData.Instance.m_dCoinNum < _ItemData.m_BasicData.m_dCoinCost)
        {
            TriggerErrorCode(21, OpenPurchaseWindow);
        }
        else
        {
            m_sGuessItemSn = _ItemData.m_BasicData.m_sSn;
            m_Ctrl.SendGuessCatShopProduct(m_sGuessItemSn, _sCode);
            ShowLoadingScreenBlock(true);
        }
    }

    private void OpenPurchaseWindow()
    {
        MonoSingleton<TopBarMainRoot>.Instance.TriggerBuyCoin();
    }

    /// <summary>
    /// On success the guess window closes, the reward window opens and the item leaves the event
    /// page; coins are applied only when the reward is confirmed. A failure with error code 0 is a
    /// wrong code: the returned coin total applies at once, and the message adds the remaining
    /// guesses when that count is 0 or more. Any other failure only hides the loading block here.
    /// </summary>
    private void OnGuessCatShopProduct(MeowBossCtrl.GuessCallbackData _Data)
    {
        ShowLoadingScreenBlock(false);

        if (_Data != null)
        {
            if (_Data.m_isSuccess == true)
            {
                m_GuessWindow.Close();
                m_RewardMsgWindow.ShowAndUpdateUI(_Data.m_dRewardCoin, _Data.m_dUserCoin, OnRewardMsgWindowClickConfirm);
                m_EventPage.CollectItem(m_sGuessItemSn);
            }
            else if (_Data.m_isSuccess == false && _Data.m_iErrorCode == 0)
            {
                UserData.Instance.m_dCoinNum = _Data.m_dUserCoin;
                UpdateCoin();
                TopBarMainRoot.MonoRef.UpdateCoinBank(UserData.Instance.m_dCoinNum, true);
                string _sMsg = string.Format(MultLang.GetText(Txt.MEOW_BOSS_WRONG_GUESS_CODE), m_sGuessItemSn);
                if (_Data.m_iLeftGuessTime >= 0)
                {
                    _sMsg = _sMsg + "\n" + string.Format(MultLang.GetText(Txt.MEOW_BOSS_LAST_GUESS_TIME), _Data.m_iLeftGuessTime.ToString());
                }
                m_StringMsgWindow.ShowAndUpdateUI(_sMsg, null);
            }
        }
        m_sGuessItemSn = string.Empty;
    }

    /// <summary>
    /// The coin flight starts at the transform supplied by the reward window, and the top bar bank
    /// is updated to the same total.
    /// </summary>
    private void OnRewardMsgWindowClickConfirm(double _dUserCoin, Transform _FlyCoinStartTf)
    {
        FlyCoin(_FlyCoinStartTf);
        UserData.Instance.m_dCoinNum = _dUserCoin;
        UpdateCoin();
        TopBarMainRoot.MonoRef.UpdateCoinBank(UserData.Instance.m_dCoinNum, true);
    }

    private void OnShowStringMsg(string _sMsg, Action _Callback = null)
    {
        m_StringMsgWindow.ShowAndUpdateUI(_sMsg, _Callback);
    }

    /// <summary>
    /// Adds the new item and the create info only when they are present. The gem total is always
    /// set from _dGem, and the make window closes.
    /// </summary>
    private void OnCreateProductInfoData(MeowBossCtrl.CreateProductInfo _Info, MeowBossCtrl.ItemData _ItemData, double _dGem)
    {
        if (_ItemData != null)
        {
            m_StoragePage.AddItem(_ItemData);
        }
        if (_Info != null)
        {
            m_StoragePage.SetCreateInfo(_Info);
        }
        UserData.Instance.m_dGemNum = _dGem;
        UpdateGem();
        m_MakeProductWindow.CloseWindow();
    }

    /// <summary>
    /// Sends the sn it is given, without reading the input box itself.
    /// </summary>
    public void ClickSearchBtn(string _sSn)
    {
        m_Ctrl.SendSearchCatShopProduct(_sSn);
        ShowLoadingScreenBlock(true);
    }

    /// <summary>
    /// A null result means no product matched, so a message is shown instead of the guess window.
    /// </summary>
    private void OnGetSearchProductData(MeowBossCtrl.ItemData _Data)
    {
        ShowLoadingScreenBlock(false);
        if (_Data == null)
        {
            m_StringMsgWindow.ShowAndUpdateUI(MultLang.GetText(Txt.MEOW_BOSS_NO_ITEM), null);
        }
        else
        {
            OnOpenGuessWindow(_Data);
        }
    }

    /// <summary>
    /// Hands the code and an optional follow-up action to the controller's error handler.
    /// </summary>
    public void TriggerErrorCode(int _iCode, Action _Callback)
    {
        m_Ctrl.ErrorCodeHandler(_iCode, _Callback);
    }

    public void ClickXBtn()
    {
        ClickXButton(null);
    }

    /// <summary>
    /// True while any of the five child windows is active; ReloadEventPage waits on this.
    /// </summary>
    private bool IsElseMsgEnable
    {
        get
        {
            if (m_GuessWindow.gameObject.activeInHierarchy == true ||
                m_MakeProductWindow.gameObject.activeInHierarchy == true ||
                m_MyProductInfoWindow.gameObject.activeInHierarchy == true ||
                m_StringMsgWindow.gameObject.activeInHierarchy == true ||
                m_RewardMsgWindow.gameObject.activeInHierarchy == true)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Refreshes both counters from UserData for every purchase result, whatever its status.
    /// </summary>
    private void PurchaseCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        UpdateCoin();
        UpdateGem();
    }

    /// <summary>
    /// The delta is the target minus the number shown. For example, if 1000 is shown and the new
    /// total is 1250, it shows 250, then animates to 1250; a drop shows a negative value.
    /// </summary>
    private void UpdateCoin()
    {
        ShowCoinDeltaValue(UserData.Instance.m_dCoinNum - m_CoinValueLabel.GetNowNumber);
        m_CoinValueLabel.Play(UserData.Instance.m_dCoinNum);
    }

    private void UpdateGem()
    {
        ShowGemDeltaValue(UserData.Instance.m_dGemNum - m_GemValueLabel.GetNowNumber);
        m_GemValueLabel.Play(UserData.Instance.m_dGemNum);
    }

    /// <summary>
    /// Moves the flyer's start to _From's position, then plays it.
    /// </summary>
    private void FlyCoin(Transform _From)
    {
        m_CoinFlyer.ResetStartLocalPosition(_From.position);
        m_CoinFlyer.Play(.1f, true);
    }

    private void FlyGem(Transform _From)
    {
        m_GemFlyer.ResetStartLocalPosition(_From.position);
        m_GemFlyer.Play(.1f, true);
    }

    /// <summary>
    /// Each tween is reset before PlayForward, so a new delta restarts the animation even if one is
    /// still playing.
    /// </summary>
    private void ShowCoinDeltaValue(double _dDeltaValue)
    {
        m_DeltaCoinValueLabel.text = _dDeltaValue.ToString("N0");
        for (int i = 0; i < m_DeltaCoinTweenerAry.Length; i++)
        {
            m_DeltaCoinTweenerAry[i].Reset();
            m_DeltaCoinTweenerAry[i].PlayForward();
        }
    }

    private void ShowGemDeltaValue(double _dDeltaValue)
    {
        m_DeltaGemValueLabel.text = _dDeltaValue.ToString("N0");
        for (int i = 0; i < m_DeltaGemTweenerAry.Length; i++)
        {
            m_DeltaGemTweenerAry[i].Reset();
            m_DeltaGemTweenerAry[i].PlayForward();
        }
    }
}
