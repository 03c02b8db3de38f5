/*
 * Drives the game's top bar. A single instance, published through MonoRef from Awake until
 * OnDestroy, decides which buttons show for the current DragonCtrl.State and routes button presses
 * to pop-up panels and scene loads. It also forwards coin, experience and gem values to its child
 * widgets. Mail box and event red dots are recomputed from SocialNoticeBroadcastCtrl counts when
 * that controller raises its broadcast event, which is listened to only while enabled.
 * StartTopbarNotice runs a timed sequence of gift, daily-mission and mystery-store pop-ups, each a
 * Resources prefab placed under the shared message root.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PKTournament;

public class TopBarManager : MonoBehaviour {
    /// <summary>
    /// Set by Init during Awake and cleared in OnDestroy, so MonoRef is null before the first Awake
    /// and after this object is destroyed; a later instance's Awake overwrites it.
    /// </summary>
    private static TopBarManager s_monoRef = null;

    public enum m_Type {
        LOADING,
        LOBBY,
        MACHINE,
        CUSTOM,
        HRC_LOBBY
    }

    public Transform m_TopBarUIDisplayRoot;

    public TopBarExpManager m_ExpBarManager;
    public TopBarCoinBank m_CoinBank;
    public GameObject m_MailBoxButtonObj;
    public GameObject m_BackButtonObj;
    public GameObject m_ToolButtonObj;
    public GameObject m_CoinButtonObj;
    public UIButton[] m_CoinUIButtonAry;
    public UIButton[] m_JackpotScreenAry;
    public GameObject m_FlashSaleButtonObj;
    public GameObject m_FeedbackButtonObj;
    public GameObject m_EventSystemButtonObj;
    public NetStatusMono m_NetStatusObj;
    public GameObject m_SuperDealUI;
    public TweenPosition m_SuperDealUITweenPosition;
    public GameObject m_BuyCoinUI;
    public TweenPosition m_BuyCoinUITweenPosition;
    public UIWidget[] m_BuyCoinUIWidget;

    public GameObject m_LeagueHintObj;
    [SerializeField] UILabel m_GemLabel;
    [SerializeField] Transform m_GemUIObj;
    [SerializeField] Transform m_JPUIObj;
    [SerializeField] CollectRewardSubObject m_CollectRewardSubObject;
    /// <summary>
    /// Filled in Init from the nearest UIPanel on this object or a parent; it may stay null, which
    /// SetMainPanelStatic tolerates.
    /// </summary>
    private UIPanel m_MainPanel;

    public BoxCollider m_DebugModeBtnCollider;

    [SerializeField] UIAnchor m_UIAnchor;
    /// <summary>
    /// Ordered list whose depths SetPanelDepthStartWith assigns consecutively; GetPanelFinelDepth
    /// reads the last entry.
    /// </summary>
    [SerializeField] UIPanel[] m_PanelAry;

    public m_Type _type;

    public static TopBarManager MonoRef {
        get { return s_monoRef; }
    }

    public RedDotNotification m_MailBoxNotice;
    public RedDotNotification m_EventNotice;

    [Header("For Portrait")]
    [SerializeField]
    private Transform m_DetailBtnPanel;
    [SerializeField]
    private Transform m_OpenDetailBtn;
    [SerializeField]
    private Transform m_CloseDetailBtn;
    public Transform m_InfoButtonObj;

    public LobbyGiftSale m_FuBagSale;

    void Awake()  {
        Init();
    }

    void OnDestroy() {
        s_monoRef = null;
    }

    /// <summary>
    /// The subscription added here is removed in OnDisable, so each enable adds the handler once;
    /// the event red dot starts hidden and the debug button collider disabled every time the bar is
    /// enabled.
    /// </summary>
    void OnEnable() {
        m_EventNotice.SetActive(false);
        SocialNoticeBroadcastCtrl.Instance.OnGetSocialNoticeBroadcast += OnGetSocialNoticeBroadcast;
        m_DebugModeBtnCollider.enabled = false;
    }


    void OnDisable() {
        SocialNoticeBroadcastCtrl.Instance.OnGetSocialNoticeBroadcast -= OnGetSocialNoticeBroadcast;
    }

    /// <summary>
    /// Clears the event red dot, then opens the event panel with an empty JSON payload, except
    /// while the beginners guide is in its "MachineIntro" collection, where the payload carries
    /// event = daily_mission and the guide transits to its next step before the panel opens.
    /// </summary>
    public void PopupEventWindow() {
        if (m_EventNotice != null) {
            m_EventNotice.SetActive(false);
        }

        JSON _Json = new JSON();

        if (BeginnersGuide.BeginnersGuideController.MonoRef.m_CurrentCollectionsName == "MachineIntro") {
            _Json["event"] = "daily_mission";
            BeginnersGuide.BeginnersGuideController.MonoRef.Transit("StepMI-BigWinAndRecieveMission");
        }

        PopUpMessageCtrl.ShowToolMessage(PopUpMessageCtrl.ToolPanelType.EVENT_SYSTEM_MESSAGE, _Json);
    }

    /// <summary>
    /// Picks the scene to return to from DragonCtrl.State, always loading through the Loading
    /// scene; from a machine, MachineState decides, e.g. MACHINE with MachineState RICH_LOBBY loads
    /// RichLobby. Any unmatched state or machine origin falls back to Lobby and logs an error.
    /// </summary>
    public void BackToLobby() {
        if (DragonCtrl.State == DragonCtrl.DragonState.RICH_LOBBY ||  DragonCtrl.State == DragonCtrl.DragonState.CENTER_LOBBY) {
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Lobby, true, string.Empty);
        }

        else if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE) {
            if (DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY) {
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Lobby, true, string.Empty);
            }
            else if (DragonCtrl.MachineState == DragonCtrl.DragonState.RICH_LOBBY) {
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.RichLobby, true, string.Empty);
            }
            else {
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Lobby, true, string.Empty);
                Debug.LogError("BackToLobby DragonCtrl.State: " + DragonCtrl.MachineState.ToString());
            }
        }
        else if(DragonCtrl.State == DragonCtrl.DragonState.GAME_CENTER_MACHINE) {
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.GameCenterLobby, true, string.Empty);
        }
        else if (DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY ||
            DragonCtrl.State == DragonCtrl.DragonState.ARENA_LOBBY) { 
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.TournamentCenter, true, string.Empty);
        }
        else if (DragonCtrl.State == DragonCtrl.DragonState.SCRATCHLOTTERYLOBBY) {
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.GameCenterLobby, true, string.Empty);
        }
        else if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY) {
            // Returns to the Fish Hunter lobby only when the controller exists and its recorded
            // entry scene is FishHunterLobby; otherwise, including a missing controller, it goes
            // to the tournament center.
            if (FHPKTourCtrl.Instance != null &&
                FHPKTourCtrl.Instance.m_EntryState == SceneState.FishHunterLobby) {
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.FishHunterLobby, true, string.Empty);
            }
            else {
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.TournamentCenter, true, string.Empty);
            }
        }
        else {
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Lobby, true, string.Empty);
            Debug.LogError("BackToLobby DragonCtrl.State: " + DragonCtrl.MachineState.ToString());
        }
    }

    public void OpenMailBoxWindow() {
        if (m_MailBoxNotice != null) {
            m_MailBoxNotice.SetActive(false);
        }
        PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.MAIL_BOX_MESSAGE);
    }

    public void OpenNewsWindow() {
        // The news panel returned by the pop-up call is expected to contain a NewsWeb component,
        // whose web view is opened in its big-window style.
        GameObject _newsMessage = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE);
        _newsMessage.GetComponentInChildren<NewsWeb>().OpenWebView(null, false, NewsWeb.NEWS_WEB_STYLE.BIG_WINDOW);
    }

    public void OpenToolWindow() {
        PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.SETTING_MESSAGE);
    }


    /// <summary>
    /// Passes taco_call and page (default "coin") to the buy-coin panel, choosing the landscape or
    /// portrait variant from the current screen orientation, then asks the collect-reward sub
    /// object, if assigned, to send its reward request.
    /// </summary>
    public void OpenCoinShopWindow(bool bTacoCall = false, string _sPage = "coin") {
        JSON _Json = new JSON();
        _Json["taco_call"] = bTacoCall;
        _Json["page"] = _sPage;

        if (ScreenCtrl.Instance.IsScreenLandscape) {
            PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE, _Json);
        }
        else {
            PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE_PORTRAIT, _Json);
        }

        if (m_CollectRewardSubObject != null) {
            m_CollectRewardSubObject.SendCollectReward();
        }
    }

    /// <summary>
    /// Hides the report red dot, then builds the feedback address only when a report URL is
    /// configured; an empty one opens nothing.
    /// </summary>
    public void OpenFeedbackWindow() {
        
        if (m_ReportNotice != null) {
            m_ReportNotice.SetActive(false);
        }
        
        string _surl = ArgsCtrl.Instance.m_sReportUrl;
        if (!string.IsNullOrEmpty(_surl)) {
            // The configured URL is a format string: {0} takes the user's ArkID and {1} the web
            // language key, then "/" plus the VIP level is appended before DragonCtrl adds its
            // parameters; e.g. "base/{0}/{1}" with ID A1, key en and VIP 3 becomes "base/A1/en/3".
            _surl = string.Format(_surl, UserData.Instance.m_sArkID, BaseFunc.GetWebUseLangKey());
            _surl = _surl + "/" + UserData.Instance.m_iVIPLv;
            _surl = DragonCtrl.GetFeedbackUrlWithParams(_surl);
            // Web view callbacks reach this component through this GameObject's name and the
            // "setWebviewCallback" method.
            AndroidStub.MonoRef.ShowWebView(_surl, gameObject.name, "setWebviewCallback", UserData.Instance.m_sArkID, true);
        }
    }

    /// <summary>
    /// Swaps the open button for the close button, plays the close button's animation when it has
    /// one, shows the detail panel, and recomputes both red dots so they reflect the current counts
    /// as the panel appears.
    /// </summary>
    public void OpenDetailPanelForPortrait() {
        m_OpenDetailBtn.gameObject.SetActive(false);
        m_CloseDetailBtn.gameObject.SetActive(true);
        Animation _Ani = m_CloseDetailBtn.gameObject.GetComponent<Animation>();
        if (_Ani != null) {
            _Ani.Play();
        }
        m_DetailBtnPanel.gameObject.SetActive(true);
        OnGetSocialNoticeBroadcast();
    }

    /// <summary>
    /// Reverse of OpenDetailPanelForPortrait, playing the open button's animation instead.
    /// </summary>
    public void ClosePanelForPortrait() {
        m_OpenDetailBtn.gameObject.SetActive(true);
        Animation _Ani = m_OpenDetailBtn.gameObject.GetComponent<Animation>();
        if (_Ani != null) {
            _Ani.Play();
        }
        m_CloseDetailBtn.gameObject.SetActive(false);
        m_DetailBtnPanel.gameObject.SetActive(false);
    }

    public void SetTopBarState() {
        SetTopBarDisplay();
    }

    public RedDotNotification m_ReportNotice;


    /// <summary>
    /// Hides the network status and stops PK notifications before choosing visibility, so every
    /// call resets those even for states the switch does not list; such states leave the buttons as
    /// they were. Only LOBBY shows the mail box and hides the back button, and only LOBBY tags the
    /// PK controllers as entered from the lobby.
    /// </summary>
    public void SetTopBarDisplay() {
        ShowNetStatus(false);
        if (PKTournament.PKTourCtrl.Instance != null) {
            PKTournament.PKTourCtrl.Instance.StopAllNotify();
        }

        switch (DragonCtrl.State) {
            case DragonCtrl.DragonState.LOBBY:
                m_TopBarUIDisplayRoot.gameObject.SetActive(true);
                m_BackButtonObj.gameObject.SetActive(false);
                m_MailBoxButtonObj.gameObject.SetActive(true);               
                m_EventSystemButtonObj.SetActive(true);
                if (PKTournament.PKTourCtrl.Instance != null) {
                    PKTournament.PKTourCtrl.Instance.ReqGetPkWinnerList();
                    PKTournament.PKTourCtrl.Instance.ReqGetPkBattleList();
                    PKTournament.PKTourCtrl.Instance.SetLobbyToPKLobbyTag(true);
                }

                if (FHPKTourCtrl.Instance != null) {
                    FHPKTourCtrl.Instance.SetLobbyToPKLobbyTag(true);
                }
                break;

            case DragonCtrl.DragonState.MACHINE:

                m_TopBarUIDisplayRoot.gameObject.SetActive(true);
                m_BackButtonObj.gameObject.SetActive(true);
                m_MailBoxButtonObj.gameObject.SetActive(false);               
                m_EventSystemButtonObj.SetActive(true);
                // Inside a machine reached from the PK tournament lobby, the winner and battle
                // lists are not requested.
                if (PKTournament.PKTourCtrl.Instance != null &&
                    DragonCtrl.MachineState != DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY) {
                    PKTournament.PKTourCtrl.Instance.ReqGetPkWinnerList();
                    PKTournament.PKTourCtrl.Instance.ReqGetPkBattleList();
                }
                break;

            case DragonCtrl.DragonState.RICH_LOBBY:
            case DragonCtrl.DragonState.FISH_HUNTER_LOBBY:
            case DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY:
            case DragonCtrl.DragonState.CENTER_LOBBY:
            case DragonCtrl.DragonState.ARENA_LOBBY:
            case DragonCtrl.DragonState.GAME_CENTER:
            case DragonCtrl.DragonState.GAME_CENTER_MACHINE:
            case DragonCtrl.DragonState.SCRATCHLOTTERYLOBBY:
            case DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY:
                m_TopBarUIDisplayRoot.gameObject.SetActive(true);
                m_BackButtonObj.gameObject.SetActive(true);
                m_MailBoxButtonObj.gameObject.SetActive(false);               
                m_EventSystemButtonObj.SetActive(true);
                if (PKTournament.PKTourCtrl.Instance != null && DragonCtrl.State != DragonCtrl.DragonState.FISH_HUNTER) {
                    PKTournament.PKTourCtrl.Instance.ReqGetPkWinnerList();
                    PKTournament.PKTourCtrl.Instance.ReqGetPkBattleList();
                }
                break;
        }
    }

    public void SetLevel(int iLevel) {
        m_ExpBarManager.SetLevel(iLevel);
    }

    public void UpdateExp(double dMin, double dCurrent, double dTarget, double dMax) {
        m_ExpBarManager.SetExp(dMin, dCurrent, dTarget, dMax);
    }

    public void UpdateExpContinue(double dMin, double dTarget, double dMax) {
        m_ExpBarManager.SetExpContinune(dMin, dTarget, dMax);

    }

    public void UpdateCoin(double dTarget, bool isAnimation) {
        m_CoinBank.UpdateCoin(dTarget, isAnimation);
    }

    public void UpdateCoinAdd(double dAdd, bool isAnimation = true) {
        m_CoinBank.UpdateCoinAdd(dAdd, isAnimation);
    }

    /// <summary>
    /// With no label nothing happens; with a NumberAnimation on the label the value either animates
    /// toward dTarget or is set at once, and without one the call does nothing.
    /// </summary>
    public void UpdateGem(double dTarget, bool isAnimation) {
        if (m_GemLabel == null) {
            return;
        }

        NumberAnimation _NumberAnimation = m_GemLabel.GetComponent<NumberAnimation>();
        if (isAnimation == true) {
            if (_NumberAnimation != null) {
                _NumberAnimation.SetTargetNumberWithAnumation(dTarget);
            }
        }
        else {
            if (_NumberAnimation != null) {
                _NumberAnimation.SetNowNumber(dTarget);
            }
        }
    }

    /// <summary>
    /// Gem and jackpot displays are mutually exclusive: showing one hides the other, each only if
    /// assigned.
    /// </summary>
    public void SetGemUIShow(bool _isEnable) {
        if (m_GemUIObj != null) {
            m_GemUIObj.gameObject.SetActive(_isEnable);
        }
        if (m_JPUIObj != null) {
            m_JPUIObj.gameObject.SetActive(!_isEnable);
        }
    }

    /// <summary>
    /// Returns false and logs when the coin bank is unassigned, so callers treat a missing bank as
    /// not animating.
    /// </summary>
    public bool IsCoinPlaying() {
        if (m_CoinBank == null) {
            Debug.LogError("IsCoinPlaying m_CoinBank: " + m_CoinBank);
            return false;
        }
        return m_CoinBank.IsPlaying();
    }

    
    public void SetDebug() {
    }

    public void SetAnchorToTop() {
        m_UIAnchor.enabled = true;      
    }

    /// <summary>
    /// Publishes the singleton first, then activates the network status object but leaves it
    /// disabled and hidden, hides the league hint, and enables the anchor that pins the bar to the
    /// top.
    /// </summary>
    void Init() {

        s_monoRef = this;
        m_MainPanel = GetComponentInParent<UIPanel>();

        if (m_NetStatusObj != null) {
            m_NetStatusObj.gameObject.SetActive(true);
            m_NetStatusObj.SetEnable(false);
        }

        if (m_LeagueHintObj != null) {
            m_LeagueHintObj.SetActive(false);
        }

        ShowNetStatus(false);

        SetAnchorToTop();
    }

    /// <summary>
    /// Runs in Start, after the scene's Awake calls have finished, rather than in Init; if
    /// TopBarMainRoot or the sub object is missing, no fly-coin target is set.
    /// </summary>
    void Start() {
        if (m_CollectRewardSubObject != null && TopBarMainRoot.MonoRef != null) {
            m_CollectRewardSubObject.SetFlyCoinTargetTf(TopBarMainRoot.MonoRef.GetCoinSymbolTransform());
        }
    }

    public void SetLeagueHintEnable(bool bEnable) {
        if (m_LeagueHintObj != null) {
            m_LeagueHintObj.gameObject.SetActive(bEnable);
        }
    }

    public void SetMainPanelStatic(bool _isStatic) {
        if (m_MainPanel != null) {
            m_MainPanel.widgetsAreStatic = _isStatic;
        }
    }

    /// <summary>
    /// The mail box dot shows when any message or gift is waiting. The event dot shows for
    /// uncollected daily missions, or for unfinished ones until the unfinished pop-up has been
    /// shown: e.g. 0 uncollected, 2 unfinished and the shown flag false gives a dot; after
    /// ShowDailyMissionUnfinishPop sets the flag, the same counts give none.
    /// </summary>
    public void OnGetSocialNoticeBroadcast() {
        int _iGiftCount = SocialNoticeBroadcastCtrl.Instance.GiftCount;
        int _iMsgCount = SocialNoticeBroadcastCtrl.Instance.MsgCount;
        if (m_MailBoxNotice != null) {
            if (_iMsgCount > 0 || _iGiftCount > 0) {
                m_MailBoxNotice.SetActive(true);

            } else {
                m_MailBoxNotice.SetActive(false);
            }
            
        }

        int _iDailyMissionUncollectCount = SocialNoticeBroadcastCtrl.Instance.iDailyMissionUncollectCount;
        int _iDailyMissionUnfinishCount = SocialNoticeBroadcastCtrl.Instance.iDailyMissionUnfinishCount;
        bool _isShowUnfinishRedDotBefore = SocialNoticeBroadcastCtrl.Instance.m_isShowUnfinishRedDotBefore;
        bool _isNeedRedDot = _iDailyMissionUncollectCount > 0 || (_iDailyMissionUnfinishCount> 0 && !_isShowUnfinishRedDotBefore);
        if (m_EventNotice != null) {
            m_EventNotice.SetActive(_isNeedRedDot);
        }
    }

    /// <summary>
    /// Handle to the running notice sequence; StartTopbarNotice stops it before starting another so
    /// two sequences never overlap.
    /// </summary>
    Coroutine m_NoticeCor;
    public void StartTopbarNotice() {
        if(m_NoticeCor != null) {
            StopCoroutine(m_NoticeCor);
            m_NoticeCor = null;
        }
        m_NoticeCor = StartCoroutine(StartTopbarNoticeCor());
    }

    /// <summary>
    /// Waits 2 seconds, then tries each pop-up in turn, pausing 6 seconds only after one that
    /// reports it was shown; e.g. gift and store shown, mission not: gift at 2 s, store at 8 s.
    /// </summary>
    public IEnumerator StartTopbarNoticeCor() {
        yield return new WaitForSeconds(2);
        // 觸發每日禮物的跳板
        bool _isGiftNotice = CheckAndTriggerGiftNoticePop();
        if (_isGiftNotice) {
            yield return new WaitForSeconds(6);
        }

        // 觸發每日任務的跳板
        bool _isDailyMissionNotice = CheckAndTriggerDailyMissionNoticePop();
        if (_isDailyMissionNotice) {
            yield return new WaitForSeconds(6);
        }

        // 觸發神秘商店更新的按紐跳板
        bool _isMysteryStoreNotice = ChrckAndTriggerMysteryStoreNoticePop();
        if (_isMysteryStoreNotice) {
            yield return new WaitForSeconds(6);
        }
    }

    /// <summary>
    /// GiftNoticeFinish is set before the prefab loads, so the gift pop-up is attempted at most
    /// once while that flag stays set, even if the prefab is missing; only a shown pop-up returns
    /// true.
    /// </summary>
    public bool CheckAndTriggerGiftNoticePop() {
        int _iGiftCount = SocialNoticeBroadcastCtrl.Instance.GiftCount;
        if (_iGiftCount > 0 && !SocialNoticeBroadcastCtrl.Instance.GiftNoticeFinish) {
            // 讀取物件  
            SocialNoticeBroadcastCtrl.Instance.GiftNoticeFinish = true;

            Object objResource = Resources.Load("GIFT_NOTICE_POP");
            if (objResource != null) {
                GameObject _TheObj = Instantiate(objResource) as GameObject;
                // Assigning the parent keeps the world transform, so local scale and position are
                // reset afterwards to centre the pop-up at unit size under the message root.
                _TheObj.transform.parent = PopUpMessageCtrl.GetMessageRoot("MessageRoot");
                _TheObj.transform.localScale = new Vector3(1f, 1f, 1f);
                _TheObj.transform.localPosition = new Vector3(0f, 0f, 0f);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Uncollected missions take priority: the unfinished pop-up appears only when none are
    /// uncollected, some are unfinished and it has not been shown before; uncollected missions show
    /// the finish pop-up and turn on the event dot.
    /// </summary>
    bool CheckAndTriggerDailyMissionNoticePop() {
        int _iDailyMissionUncollectCount = SocialNoticeBroadcastCtrl.Instance.iDailyMissionUncollectCount;
        int _iDailyMissionUnfinishCount = SocialNoticeBroadcastCtrl.Instance.iDailyMissionUnfinishCount;
        bool _isShowUnfinishRedDotBefore = SocialNoticeBroadcastCtrl.Instance.m_isShowUnfinishRedDotBefore;
        // 第一次觸發未完成的紅點
        if(_iDailyMissionUnfinishCount > 0 && !_isShowUnfinishRedDotBefore && _iDailyMissionUncollectCount <= 0) {
            return ShowDailyMissionUnfinishPop();
        }
        else if(_iDailyMissionUncollectCount > 0) {
            ShowDailyMissionFinishPop();
            SetDailyMissionNotice(true);
        }
        return false;
    }

    /// <summary>
    /// Needs both the refresh flag and a started event; the flag is cleared before loading so the
    /// store pop-up is tried once per refresh, and the event dot is turned on only when the prefab
    /// loads.
    /// </summary>
    bool ChrckAndTriggerMysteryStoreNoticePop() {
        bool _isUpdateMysteryStore = SocialNoticeBroadcastCtrl.Instance.isMysteryStoreRefreshNotice;
        bool _isNoticePop = _isUpdateMysteryStore && ArgsCtrl.Instance.m_isEventStart;
        if (_isNoticePop) {
            SocialNoticeBroadcastCtrl.Instance.isMysteryStoreRefreshNotice = false;
            Object objResource = Resources.Load("MYSTERY_STORE_REFRESH_NOTICE_POP");
            if(objResource != null) {
                GameObject _TheObj = Instantiate(objResource, PopUpMessageCtrl.GetMessageRoot("MessageRoot")) as GameObject;
                _TheObj.transform.localScale = new Vector3(1f, 1f, 1f);
                _TheObj.transform.localPosition = new Vector3(0f, 0f, 0f);
                m_EventNotice.SetActive(_isUpdateMysteryStore);
                return true;
            }
        }
        return false;
    }

    public bool ShowDailyMissionUnfinishPop() {
        // The flag is set before loading, so even a missing prefab stops unfinished missions from
        // lighting the event dot in OnGetSocialNoticeBroadcast.
        SocialNoticeBroadcastCtrl.Instance.m_isShowUnfinishRedDotBefore = true;
        Object objResource = Resources.Load("DAILY_MISSION_UNFINISH_NOTICE_POP");
        if (objResource != null) {
            GameObject _TheObj = Instantiate(objResource, PopUpMessageCtrl.GetMessageRoot("MessageRoot")) as GameObject;
            _TheObj.transform.localScale = new Vector3(1f, 1f, 1f);
            _TheObj.transform.localPosition = new Vector3(0f, 0f, 0f);
            m_EventNotice.SetActive(true);
            return true;
        }
        return false;
    }

    void SetDailyMissionNotice(bool _isEnable) {
        m_EventNotice.SetActive(_isEnable);
    }

    /// <summary>
    /// Instantiates the finish pop-up under the message root and lights the event dot; when the
    /// prefab is missing it does neither and returns false.
    /// </summary>
    bool ShowDailyMissionFinishPop() {
        Object objResource = Resources.Load("DAILY_MISSION_FINISH_NOTICE_POP");
        if (objResource != null) {
            GameObject _TheObj = Instantiate(objResource, PopUpMessageCtrl.GetMessageRoot("MessageRoot")) as GameObject;
            _TheObj.transform.localScale = new Vector3(1f, 1f, 1f);
            _TheObj.transform.localPosition = new Vector3(0f, 0f, 0f);
            SetDailyMissionNotice(true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows the finish pop-up only when the payload's daily_mission_complete_count is above zero.
    /// </summary>
    public void ResolveDailyMissionFinishPop(JSON _Js) {
        int _iDailyMissionCompleteCount = _Js.ToInt("daily_mission_complete_count");
        if (_iDailyMissionCompleteCount > 0) {
            ShowDailyMissionFinishPop();
        }
    }

    /// <summary>
    /// Gives panels consecutive depths from _iDepth in array order: 10 with three panels yields 10,
    /// 11 and 12. A null entry is skipped but still uses up its depth.
    /// </summary>
    public void SetPanelDepthStartWith(int _iDepth) {
        if (m_PanelAry == null) {
            Debug.LogError("m_PanelAry is null");
            return;
        }

        for (int i = 0; i < m_PanelAry.Length; i++) {
            if (m_PanelAry[i] != null) {
                m_PanelAry[i].depth = _iDepth + i;
            }
        }
    }

    /// <summary>
    /// Depth of the last panel, e.g. 12 after the example above; the array must be non-empty with a
    /// non-null last entry.
    /// </summary>
    public int GetPanelFinelDepth {
        get {
            int _iLastDepth = m_PanelAry[m_PanelAry.Length - 1].depth;
            return _iLastDepth;
        }
    }

    public void ShowNetStatus(bool bIsShow) {
        m_NetStatusObj.ShowNetStatus(bIsShow);
    }

    /// <summary>
    /// When any of the four objects is unassigned, logs them and changes nothing. Otherwise the
    /// flash sale button, super deal UI and buy-coin UI follow _isOn and the coin button takes the
    /// opposite state; each is toggled only when its activeInHierarchy differs from the wanted
    /// state.
    /// </summary>
    public void SetSuperDealDisplay(bool _isOn) {
        if (m_FlashSaleButtonObj == null || m_SuperDealUI == null || m_BuyCoinUI == null || m_CoinButtonObj == null) {
            Debug.LogError("SetSuperDealDisplay  m_FlashSaleButtonObj: " + m_FlashSaleButtonObj + ", m_SuperDealUI: " + m_SuperDealUI + ", m_BuyCoinUI: " + m_BuyCoinUI + ", m_CoinButtonObj: " + m_CoinButtonObj);
            return;
        }

        if (m_FlashSaleButtonObj.activeInHierarchy != _isOn) {
            m_FlashSaleButtonObj.SetActive(_isOn);
        }
        if (m_SuperDealUI.activeInHierarchy != _isOn) {
            m_SuperDealUI.SetActive(_isOn);
        }
        if (m_BuyCoinUI.activeInHierarchy != _isOn) {
            m_BuyCoinUI.SetActive(_isOn);
        }
        if(m_CoinButtonObj.activeInHierarchy == _isOn) {
            m_CoinButtonObj.SetActive(!_isOn);
        }
    }

    void SetOffSuperDealUI() {
        if (m_SuperDealUI == null) {
            Debug.LogError("SetOffSuperDealUI  m_SuperDealUI: " + m_SuperDealUI);
            return;
        }

        m_SuperDealUI.SetActive(false);
    }

    void SetOffBuyCoinUI() {
        if (m_BuyCoinUI == null) {
            Debug.LogError("SetOffBuyCoinUI  m_BuyCoinUI: " + m_BuyCoinUI);
            return;
        }

        m_BuyCoinUI.SetActive(false);
    }
}
