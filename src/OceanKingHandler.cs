/*
 * Runs one table of a multiplayer fish-shooting game as a Unity component. Awake chooses a
 * language and Start subscribes to the socket login, error and shutdown events. The first
 * LateUpdate launches AsyncSetup, which waits for fish setup, connects and asks for game info.
 * GetGameInfoCallback then seats the player, sets m_bIsLogin and calls RegisterDelegateEvent,
 * which wires the UI, weapon, feature and socket events and starts three coroutines that drain the
 * fish, shoot and hit queues the socket callbacks fill. Local shots are charged at once and
 * tracked as live bullets until a hit request or an unload releases them, while server error codes
 * lead to the reconnect page, the coin store or rate-limited error logs. Watchdog timers catch
 * missing fish and stalled replies, and a pause taken with the store open tears the session down
 * and logs in again through BuyCoinAfterProccess.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnitySteer2D;
using UnitySteer2D.Behaviors;
using OceanKing;

public class OceanKingHandler : MonoBehaviour
{
	/// <summary>
	/// Added to negative error codes in FaFaFaSendLog so they fit a non-negative three-digit field;
	/// e.g. -2 becomes 98.
	/// </summary>
	const int FORMAT_TO_FAFAFA_LOG = 100;
	/// <summary>
	/// Seconds, measured against Time.time, that must pass before the same formatted error code can
	/// be logged again.
	/// </summary>
	const int m_ErrorResendInterval = 60; 

	/// <summary>
	/// JSON text of fish formations keyed "f" plus a three-digit number; it is loaded from
	/// Resources on first use if nothing was assigned in the inspector.
	/// </summary>
	public TextAsset   FishArrayConfig;
    public TextAsset[] fishGameScripts;

	public OceanKing_BuyCoins  m_BuyCoinsPage;
    public GameObject          m_LoadingPage;
    public SpriteRenderer      m_SpriteBG;
    public GameObject          m_WarningWifiObj;
    public GameObject          m_ReConnectPage;
    public GameObject          m_MsgPage;
    /// <summary>
    /// Mirrors the saved OC_GAME_INFO_AUTO_DISPLAY flag; it is set true on the very first visit, so
    /// the info page opens by itself.
    /// </summary>
    public bool                isGameInfoAutoDisplay = false;
    public OceanKing_UIOptionButton   m_UIOption;
    public OceanKing_GameInfo   m_OceanKing_GameInfo;
    public JackpotRoot m_JackpotRoot;
    private ArkSystem_Handler m_ArkSystemHandler;
	private FishMaintainer    m_FishMaintainer;
	private OceanKing_WeaponSystem   m_WeaponSystem;
	private PlayerInfoManager m_PlayerInfoManager;
    private OceanKing.OceanKingFeatureHandler m_FeatureHandler;
    private OceanKing_BuyCoins m_OceanKing_BuyCoins;
    private OceanKing_UIPlayerControl m_OceanKing_UIPlayerControl;
	private Timer             m_Timer;
    private OceanKingGameData m_OceanKingData;

    /// <summary>
    /// True from the first game-info reply until ClickExit, ClickReConnect or BuyCoinAfterProccess
    /// clears it; the three queue coroutines leave their loops the next time they test it.
    /// </summary>
    private bool m_bIsLogin = false;
    /// <summary>
    /// Guards ArkConnect so that AsyncSetup and BuyCoinAfterProccess each issue it only once per
    /// login attempt.
    /// </summary>
    private bool m_bIsRequestLogin;
	private bool m_bInitFinished = false;
	/// <summary>
	/// Set once the game-info request has been sent, which ends the loops that poll for a connected
	/// socket.
	/// </summary>
	private bool m_bIsGetGameInfo = false;
    private bool m_bEnableShoot = false;
	/// <summary>
	/// Raised by error 901 and reset two seconds later by DelayResetFlag; while it is set,
	/// IsEnableShoot reports false.
	/// </summary>
	private bool m_bIsCmdTimeOutFlag = false;
    /// <summary>
    /// True while a store or pop-up is showing; OnApplicationPause uses it to decide whether the
    /// session must be rebuilt on resume.
    /// </summary>
    private bool m_bIsBuyOpen = false;

	private int  m_iPlayerID;
    private int  m_iShootCount = 0;
	/// <summary>
	/// m_fSettingShootGap holds the server-given baseline, and m_fShootGap is the delay
	/// ShootRequest actually waits before re-enabling shooting.
	/// </summary>
	private float m_fSettingShootGap = 0.25f;
	private float m_fShootGap = 0.25f;
    private int m_BgSpriteIndex = -1;

    /// <summary>
    /// Seconds ActiveWaitingInvoke allows a pending reply before the reconnect page is shown.
    /// </summary>
    float m_fStartWaitingTime = 30f;
    /// <summary>
    /// Cap on unresolved local bullets; once it is reached, IsEnableShoot returns false.
    /// </summary>
    int m_iLimitLiveBullets = 20;
    /// <summary>
    /// Maps each unresolved local bullet ID to its bet, which BulletUnload can send back;
    /// RecordBullet creates it on first use.
    /// </summary>
    Dictionary<string, double> m_sLiveBulletDic = null;
    string m_strLangs = string.Empty;
    /// <summary>
    /// Reset on every fish creation; WatchFishInvoke reconnects if it runs past 20 seconds.
    /// </summary>
    Timer m_WatchFishTimer = new Timer();
    private bool m_bIsHintSeat = false;
	
	//Hit fish combination--
	List<int> m_HitFishs = new List<int>();
	/// <summary>
	/// Chances that a bullet touching two, or three or more, large-odds fish is reported as one
	/// multi-hit rather than one random fish; game info can override them, and m_MultiHitMax caps
	/// how many fish are collected.
	/// </summary>
	private float m_2HitRate = 0.3f;
	private float m_3HitRate = 0.5f;
	private int m_MultiHitMax = 3;

    /// <summary>
    /// Socket callbacks only enqueue JSON here; CoroutineFishCreate, CoroutineShoot and
    /// CoroutineHit drain these queues on the main loop in time-sliced batches.
    /// </summary>
    private Queue<JSON> m_FishsQueue = new Queue<JSON>();
    private Queue<JSON> m_HitQueue = new Queue<JSON>();
    private Queue<JSON> m_ShootQueue = new Queue<JSON>();
    /// <summary>
    /// Stops RegisterDelegateEvent from subscribing twice or starting duplicate coroutines.
    /// </summary>
    private bool m_bIsRegisterDelegate = false;
    private Timer m_WatingTimer = new Timer();
    private bool m_bIsWaiting = false;
    /// <summary>
    /// Drops further refresh requests until GetRefreshEnterGameCallback has answered.
    /// </summary>
    private bool m_IsRefreshing = false;

    public bool is_array_create;
    public bool is_specify_create;
    public bool is_script_create;
    public float gap;
    public int type;
    public int fishArrayIndex;
    private JSON m_fishArrayJson;

    /// <summary>
    /// Count how often errors 906 and 909 reopened the store; once a counter passes 3, the
    /// network-timeout message is shown instead.
    /// </summary>
    private int     m_iRetryReserveCnt = 0;
    private int     m_iRetryGetBalanceCnt = 0;

    public float TutorialAutoCloseInterval = 15;

	// error log send to faFaFa--
	Dictionary<string, float> m_ErrorCodeKeepDic;
    /// <summary>
    /// Set when the app is paused with the store open, so that resuming runs BuyCoinAfterProccess;
    /// m_bIsBuyCoinAfterProccess stops a second pause from scheduling another run while one is in
    /// progress.
    /// </summary>
    private bool m_bNeedProccessAfterPause = false;
    private bool m_bIsBuyCoinAfterProccess = false;


    /// <summary>
    /// Caps the frame rate at 30, keeps the game running in the background and stops the screen
    /// from sleeping, then maps the current language name to one of three OC_MultLang values.
    /// </summary>
    void Awake() {
        Application.targetFrameRate = 30;
        Application.runInBackground = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // add multLan pictures
        GameObject multLanPicManager = Resources.Load("MultLanPicManager_forOC") as GameObject;
        if (multLanPicManager != null) {
            GameObject factory = GameObject.Instantiate(multLanPicManager) as GameObject;
            factory.name = "MultLanPicManager_forOC";
        }

        // Stays "EN" if reading MultLang.NowLangType throws.
        m_strLangs = "EN";
        try
        {
            m_strLangs = MultLang.NowLangType.ToString();
        } catch (Exception err) { }
		OceanKingGameData.IsSoundOn = SoundCtrl.Instance.SoundSwitch;
		
        // Underscores become hyphens and the test ignores case, so "zh_Hant" becomes "ZH-HANT" and
        // maps to ZH_HANT; any name containing neither HANS nor HANT maps to EN.
        m_strLangs = m_strLangs.Replace('_', '-');
		if(m_strLangs.ToUpper().Contains("HANS"))
		{
			OceanKingGameData.MultLang = OC_MultLang.ZH_HANS;
		}
		else if(m_strLangs.ToUpper().Contains("HANT"))
		{
			OceanKingGameData.MultLang = OC_MultLang.ZH_HANT;
		}
		else
		{
			OceanKingGameData.MultLang = OC_MultLang.EN;
		}
    }

    // Use this for initialization
    void Start() {

        // Subscribes only to the login, error and shutdown events here; gameplay events wait for
        // game info, and the connection itself starts from the first LateUpdate.
        OC_ClickLog.Instance.Send(OC_ClickLog.ClickLog.EnterOceanKing);
        DragonCtrl.State = DragonCtrl.DragonState.MULTI_PLAYER_GAME;
        StartDataInit();
        //=== display loading ===
        Loading(true);

        //game info------------
        OceanKing_GameInfo.OnInfoButtonCloseEvent += CloseGameInfo;
        // CloseGameInfo is subscribed first, so closing an auto-opened info page still restarts
        // the jackpot bet check.
        StartCoroutine(GameInfoTutorialShow());
        // 第一次進來自動打開遊戲資訊OC_GAME_INFO_AUTO_DISPLAY
        //----socket設定----
        ArkSystem_Handler.SocketLoginCallback += SocketLogin;
        ArkSystem_Handler.ServerReturnErrorEvent += ServerReturnErrorEvent;
        ArkSystem_Handler.ShutdownEvent += ShutdownEventReceived;
    }

    /// <summary>
    /// With no saved preference, the info page opens after one second and the flag, now true, is
    /// saved, so a first-time player sees it. Otherwise the saved 1 or 0 decides between opening
    /// the page and starting the jackpot qualify check directly.
    /// </summary>
    IEnumerator GameInfoTutorialShow()
    {
        if(Local.HasKey(SaveType.OC_GAME_INFO_AUTO_DISPLAY) == false)
        {
            isGameInfoAutoDisplay = true;
            yield return new WaitForSeconds(1);
            ClickGameInfo(true);
            SaveAutoGameInfoEventToLocal();
        }
        else
        {
            isGameInfoAutoDisplay = Local.GetInt(SaveType.OC_GAME_INFO_AUTO_DISPLAY) == 1 ? true : false;
            yield return new WaitForSeconds(1);
            if (isGameInfoAutoDisplay == true) {
                ClickGameInfo(true);
            } else {
	            m_JackpotRoot.IntervalCheckQualifyBet(1f);
	        }
        }
    }

    /// <summary>
    /// Saves the flag as 1 or 0, the form GameInfoTutorialShow reads back.
    /// </summary>
    void SaveAutoGameInfoEventToLocal()
    {
        int isAutoDisplayInt = isGameInfoAutoDisplay == true ? 1 : 0;
        Local.SetInt(SaveType.OC_GAME_INFO_AUTO_DISPLAY, isAutoDisplayInt);
    }

    /// <summary>
    /// Puts the minutes into the first format slot of the localized template.
    /// </summary>
    void ShutdownEventReceived(float min) {
        string strMsg = OceanKingMultLang.Instance.GetString("shutdown msg");
        strMsg = string.Format(strMsg, min);
        ShowMsgWindow(strMsg);
    }

	void ShowNetworkTimeout() {
		string strMsg = OceanKingMultLang.Instance.GetString("network timeout");
		ShowMsgWindow(strMsg);
	}

    void ShowCoinNotEnough() {
        string strMsg = OceanKingMultLang.Instance.GetString("coin not enough");
        ShowMsgWindow(strMsg);
    }
	/// <summary>
	/// Does nothing for empty text, a missing page or a page already showing, so an earlier message
	/// is never overwritten; otherwise it writes the text into every child UILabel named "msg".
	/// </summary>
	void ShowMsgWindow(string strContent) {
        if (string.IsNullOrEmpty(strContent) || ((m_MsgPage == null) || m_MsgPage.activeSelf) ) return;
        m_MsgPage.SetActive(true);
        UILabel [] allLabels = m_MsgPage.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < allLabels.Length; i++) {
            if (allLabels[i].name == "msg") {
                allLabels[i].text = strContent;
            }
        }
    }

    /// <summary>
    /// Moves the bet index one step in the sign's direction, clamps it to the bet table, plays the
    /// max-bet sound at the top entry and returns the new bet. With bets {10,20,50} at index 2, a
    /// +1 stays at 2, plays _02_maxbet and returns 50. Zero keeps the index but still plays a sound
    /// and updates the bet. Returns 0 before game info has supplied the table.
    /// </summary>
    int OnBetChangeCallback(int iChangeNumber)
    {
                               
        if (m_PlayerInfoManager.m_nBetNumber == null) return 0;
        int iNewBetIndex = m_PlayerInfoManager.m_iBetIndex;

        if (iChangeNumber > 0) {
			iNewBetIndex++;
            OC_ClickLog.Instance.Send(OC_ClickLog.ClickLog.ClickBetAdd);
        }
		else if (iChangeNumber < 0) {
			iNewBetIndex--;
            OC_ClickLog.Instance.Send(OC_ClickLog.ClickLog.ClickBetMinus);
        }
        if (iNewBetIndex >= m_PlayerInfoManager.m_nBetNumber.Length)
        {
            iNewBetIndex = m_PlayerInfoManager.m_nBetNumber.Length - 1;
        }
        else if (iNewBetIndex < 0)
        {
            iNewBetIndex = 0;
        }
        if (iNewBetIndex == m_PlayerInfoManager.m_nBetNumber.Length - 1)
        {
            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._02_maxbet, 1f, false); 
        }
        else
        {
            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._02_betswitch, 1f, false);
        }
        m_PlayerInfoManager.m_iBetIndex = iNewBetIndex;

        m_PlayerInfoManager.m_iPlayerBet = m_PlayerInfoManager.m_nBetNumber[iNewBetIndex];

		m_JackpotRoot.CheckQualifyBet();
		
        return m_PlayerInfoManager.m_iPlayerBet;
    }

	void OnOptionGunMenuOpen(bool isOpen) {
		if (isOpen) {
			OC_ClickLog.Instance.Send(OC_ClickLog.ClickLog.ClickGunMenuOpen);
		}
	}

	public void OnAutoPressCallback(bool m_bAutoPlay)
	{
        if (m_bAutoPlay)
        {
            OC_ClickLog.Instance.Send(OC_ClickLog.ClickLog.ClickAutoPlayOn);
        }
        else
        {
            OC_ClickLog.Instance.Send(OC_ClickLog.ClickLog.ClickAutoPlayOff);
        }		
	}

    /// <summary>
    /// Removes every static subscription so the destroyed component is not called from static
    /// events later, then drops the cached singletons.
    /// </summary>
    void OnDestroy()
    {
        OceanKing_GameInfo.OnInfoButtonCloseEvent -= CloseGameInfo;
        UnRegisterStaticDelegateEvent();

        m_ArkSystemHandler = null;
        m_FishMaintainer   = null;
        m_WeaponSystem     = null;
        m_PlayerInfoManager = null;
        m_FeatureHandler    = null;
        m_OceanKing_UIPlayerControl = null;
    }

    /// <summary>
    /// Resets the session flags; m_iPlayerID of -1 means no socket login yet. Also tags the message
    /// page's parent "MessageRoot", which the store openers repeat.
    /// </summary>
    void StartDataInit() {

        m_OceanKingData = new OceanKingGameData();
        m_Timer = new Timer();

        m_bIsLogin = false;
        m_bEnableShoot = false;
        m_bInitFinished = false;
        m_bIsGetGameInfo = false;

        m_iPlayerID = -1;
        m_iShootCount = 0;
        m_MsgPage.transform.parent.tag = "MessageRoot";
    }

    /// <summary>
    /// Stores the socket login ID both in the shared game data and on this handler.
    /// </summary>
    void SocketLogin(int iPlayerID) {
        m_OceanKingData.PlayerID = iPlayerID;
        m_iPlayerID = iPlayerID;
    }

    /// <summary>
    /// Handles the first game-info reply. Server values of -1 keep the defaults, and the method
    /// unsubscribes itself so that later replies go only to refresh handling. It then seats the
    /// player and sets up the weapon, tutorials, scene and bet UI. m_bIsLogin must be true before
    /// RegisterDelegateEvent starts the queue coroutines, or their loops would end at once. Finally
    /// it opens the store if credit is zero or below one bet.
    /// </summary>
    void GetGameInfoCallback(string sTableID, string sPlayerUserID, int iPlayerSeatID, JSON [] table_player_info,
        int iBgIndex, int [] betOption, float fShootGap = -1, float fAutoCloseSettingPage = -1, 
        float fDialogShowChance = 0.2f, float fDialogHitChance = 0.2f, float f2HitRate = -1, float f3HitRate = -1)
    {
        m_2HitRate = f2HitRate != -1 ? f2HitRate : m_2HitRate;
        m_3HitRate = f3HitRate != -1 ? f3HitRate : m_3HitRate;
		m_ArkSystemHandler.ReceivedGameInfoCallback -= GetGameInfoCallback;
		m_PlayerInfoManager.m_nBetNumber = betOption;
		PlayerInfoManager.Instance.EnterMainGameRoom(sTableID, sPlayerUserID, iPlayerSeatID, table_player_info);
        SetSeatPosition();
        OceanKing_WeaponSystem.Instance.InitPlayerGunPoint();
        SetTutorialAutoCloseInterval();
        OceanKingSceneModule.Instance.CheckAndChangeScene(iBgIndex, false, false);
		FishMaintainer.Instance.SetDialogSetting(fDialogShowChance, fDialogHitChance);
        m_OceanKing_UIPlayerControl.SetUIPosition(m_PlayerInfoManager.m_iSeatID);
        m_OceanKing_UIPlayerControl.GetBetNumberLabel(m_PlayerInfoManager.m_iSeatID);
        m_OceanKing_UIPlayerControl.SetBetNumber( m_PlayerInfoManager.m_nBetNumber[m_PlayerInfoManager.m_iBetIndex] );

		m_bIsLogin = true;
        m_bEnableShoot = true;
		RegisterDelegateEvent();
		ActiveWaitingInvoke(false);
		ShowLoadingTip(false);
        Loading(false);
		// A shoot gap of zero or less keeps the 0.25-second defaults.
		if (fShootGap > 0)
		{
			m_fShootGap = fShootGap;
			m_fSettingShootGap = fShootGap;
		}

        if(m_PlayerInfoManager.m_dCredit <= 0 || m_PlayerInfoManager.m_dCredit < m_PlayerInfoManager.m_iPlayerBet) OpenStoreWithTaco(false, true);
		SetDialogByLocalConfig();
	}

    /// <summary>
    /// Asks for game info with 1 as the first argument (login sends 0) and routes the reply to
    /// GetRefreshEnterGameCallback, which updates only the other players; m_IsRefreshing drops
    /// repeat requests while one is outstanding.
    /// </summary>
    void RefreshEnterGameInfo( )
    {
        if(m_IsRefreshing) return;
        m_IsRefreshing = true;

        m_ArkSystemHandler.ReceivedGameInfoCallback += GetRefreshEnterGameCallback;
        m_ArkSystemHandler.GetGameInfo(1, m_strLangs, m_PlayerInfoManager.m_iPlayerBet);
	}

	/// <summary>
	/// Clears the refresh guard and unsubscribes before handling, so a later shot from a closed
	/// seat can start a new refresh; an empty player list changes nothing.
	/// </summary>
	void GetRefreshEnterGameCallback(string sTableID, string sPlayerUserID, int iPlayerSeatID, JSON [] table_player_info,
		int iBgIndex, int [] betOption, float fShootGap = -1, float fAutoCloseSettingPage = -1, 
		float fDialogShowChance = 0.2f, float fDialogHitChance = 0.2f, float f2HitRate = -1, float f3HitRate = -1)
	{
        m_IsRefreshing = false;
        m_ArkSystemHandler.ReceivedGameInfoCallback -= GetRefreshEnterGameCallback;
		if(table_player_info != null && table_player_info.Length > 0)
		{
			GetOtherPlayerInfo(table_player_info);
		}
	}

    void SetDialogByLocalConfig()
    {
        m_UIOption.SetDialogByLocalConfig();
    }

	void GetOtherPlayerInfo(JSON [] table_player_info)
	{
		PlayerInfoManager.Instance.UpdateAllPlayerData(table_player_info);		
	}
	
	/// <summary>
	/// Clears the seat, then releases any features still running for that seat.
	/// </summary>
	void OtherPlayerLeaveTable(int iSeat)
	{
		PlayerInfoManager.Instance.PlayerLeave(iSeat);

        // 釋放玩家特效
        OceanKing.OceanKingFeatureHandler.Instance.ReleaseFeatureBySeatID(iSeat);
	}

	/// <summary>
	/// Sets the players position.
	/// </summary>
	void SetSeatPosition() {
		if (m_PlayerInfoManager.m_iSeatID <= 1) {
			Vector3 Seatpos0 =	m_PlayerInfoManager.GetPlayerPosition(m_PlayerInfoManager.m_iSeatID).localPosition;
		} else {
			Vector3 Seatpos1 = m_PlayerInfoManager.GetPlayerPosition(m_PlayerInfoManager.m_iSeatID).localPosition;
		}
        // Mirrors feature positions when the player's seat is reversed, then tells the weapon
        // system which seat fires local bullets.
        if (m_PlayerInfoManager.IsReverseSeat)
        {
            m_FeatureHandler.ReversePlayerPos();
        }

        m_WeaponSystem.PlayerID = m_PlayerInfoManager.m_iSeatID;
	}

	/// <summary>
	/// Runs once per login, guarded by m_bIsRegisterDelegate. It starts the three queue coroutines,
	/// subscribes the UI, weapon, feature and socket events, starts polling the pop-up state and
	/// arms the 20-second fish watchdog. UnRegisterStaticDelegateEvent clears the guard, so
	/// BuyCoinAfterProccess can register again after reconnecting.
	/// </summary>
	void RegisterDelegateEvent() {
        if (!m_bIsRegisterDelegate)
        {
            m_bIsRegisterDelegate = true;
        }
        else {
            Debug.LogError("already register");
            return;
        }

        StartCoroutine(CoroutineFishCreate());
        StartCoroutine(CoroutineShoot());
        StartCoroutine(CoroutineHit());
        OceanKing_BuyCoins.ChangeCoinAmountEvent   += OnBringAmountClickEvent;
        OceanKing_WeaponSystem.OnShootEvent        += ShootRequest;
        OceanKing_WeaponSystem.OnExplosionEvent    += HitFishRequest;
        OceanKing_WeaponSystem.OnBulletUnload      += BulletUnload;
        OceanKing.OceanKingFeatureHandler.OnFeatureHitFishesEvent += FeatureHitRequest;
        OceanKing.OceanKingFeatureHandler.OnFeatureShootEvent     += FeatureShootRequest;
        OceanKing_UIPlayerControl.OnBetChangeEvent     += OnBetChangeCallback;
		OceanKing_UIPlayerControl.OnOptionGunMenuOpenEvent +=OnOptionGunMenuOpen;
		OceanKing_UIPlayerControl.OnAutoPlayPressEvent     +=OnAutoPressCallback;
        OceanKing_UIOptionButton.OnExitButtonEvent    += ClickExit;
        OceanKing_UIOptionButton.OnInfoButtonEvent    += ClickGameInfo;
        OceanKing_UIOptionButton.OnFishButtonEvent    += OpenCoinStore;
        OceanKing_UIOptionButton.OnDialogButtonEvent  += SwitchVoiceDialog;
        OceanKing_UIOptionButton.OnSaleButtonEvent    += OpenSaleStore;
        OceanKing_UIOptionButton.OnSideMenuOpenEvent  += SideMenuOpen;
        OceanKing_UIPlayerInfos.OnPlayerInfoOpenEvent += OpenPlayerInfo;


        // socket result event
        m_ArkSystemHandler.AsyncCreateFishHandler    += AsyncCreateFishCallback;
        m_ArkSystemHandler.AsyncHitCallbackEvent     += AsyncHitCallback;
        m_ArkSystemHandler.AsyncShootCallbackEvent   += AsyncShootCallback;
        m_ArkSystemHandler.FeatureShootRequestCallbackEvent += FeatureShootRequestCallback;
        m_ArkSystemHandler.FeatureHitRequestCallbackEvent   += FeatureHitRequestCallback;

        m_ArkSystemHandler.OtherPlayerJoinTableEvent += GetOtherPlayerInfo;
        m_ArkSystemHandler.OtherPlayerLeaveTableEvent += OtherPlayerLeaveTable;
        m_ArkSystemHandler.AsyncBackgroundHandler += ChangeBackground;
        m_ArkSystemHandler.SyncServerDataHandler += SyncServerDataProc;
        m_ArkSystemHandler.MarqueeCallbackEvent += ShowMarquee;
        
        StartCoroutine(CoroutineCheckSystemMsgOpen());
        FishMonitor(true);
	}

	/// <summary>
	/// Removes every subscription added by Start, AsyncSetup and RegisterDelegateEvent, including
	/// the login, error and shutdown handlers that BuyCoinAfterProccess subscribes again before
	/// reconnecting. It then stops the fish watchdog and clears the registration guard.
	/// </summary>
	void UnRegisterStaticDelegateEvent() {
        OceanKing_BuyCoins.ChangeCoinAmountEvent   -= OnBringAmountClickEvent;
        OceanKing_WeaponSystem.OnShootEvent        -= ShootRequest;
		OceanKing_WeaponSystem.OnExplosionEvent    -= HitFishRequest;
        OceanKing_WeaponSystem.OnBulletUnload      -= BulletUnload;
        OceanKing.OceanKingFeatureHandler.OnFeatureHitFishesEvent -= FeatureHitRequest;
        OceanKing.OceanKingFeatureHandler.OnFeatureShootEvent -= FeatureShootRequest;
        OceanKing_UIPlayerControl.OnBetChangeEvent     -= OnBetChangeCallback;
		OceanKing_UIPlayerControl.OnOptionGunMenuOpenEvent -=OnOptionGunMenuOpen;
		OceanKing_UIPlayerControl.OnAutoPlayPressEvent     -=OnAutoPressCallback;
        OceanKing_UIOptionButton.OnExitButtonEvent    -= ClickExit;
        OceanKing_UIOptionButton.OnInfoButtonEvent    -= ClickGameInfo;
        OceanKing_UIOptionButton.OnFishButtonEvent    -= OpenCoinStore;
        OceanKing_UIOptionButton.OnDialogButtonEvent  -= SwitchVoiceDialog;
        OceanKing_UIOptionButton.OnSaleButtonEvent    -= OpenSaleStore;
        OceanKing_UIOptionButton.OnSideMenuOpenEvent  -= SideMenuOpen;
        OceanKing_UIPlayerInfos.OnPlayerInfoOpenEvent -= OpenPlayerInfo;

        

        ArkSystem_Handler.SocketLoginCallback -= SocketLogin;
        ArkSystem_Handler.SocketLogoutCallbackEvent -= SocketLogoutCallbackEvent;
        ArkSystem_Handler.ServerReturnErrorEvent -= ServerReturnErrorEvent;
        ArkSystem_Handler.ShutdownEvent -= ShutdownEventReceived;
        StopCoroutine(CoroutineCheckSystemMsgOpen());

        if (m_ArkSystemHandler != null) {
            m_ArkSystemHandler.AsyncCreateFishHandler    -= AsyncCreateFishCallback;
            m_ArkSystemHandler.AsyncHitCallbackEvent     -= AsyncHitCallback;
            m_ArkSystemHandler.AsyncShootCallbackEvent   -= AsyncShootCallback;
            m_ArkSystemHandler.FeatureShootRequestCallbackEvent  -= FeatureShootRequestCallback;
            m_ArkSystemHandler.FeatureHitRequestCallbackEvent    -= FeatureHitRequestCallback;

            m_ArkSystemHandler.OtherPlayerJoinTableEvent -= GetOtherPlayerInfo;
            m_ArkSystemHandler.OtherPlayerLeaveTableEvent -= OtherPlayerLeaveTable;
            m_ArkSystemHandler.AsyncBackgroundHandler -= ChangeBackground;
            m_ArkSystemHandler.SyncServerDataHandler -= SyncServerDataProc;
            m_ArkSystemHandler.MarqueeCallbackEvent -= ShowMarquee;
        }

        StopCoroutine(CoroutineFishCreate());
        StopCoroutine(CoroutineShoot());
        StopCoroutine(CoroutineHit());
        m_bIsRegisterDelegate = false;
        FishMonitor(false);
    }

    /// <summary>
    /// Every 0.6 seconds, compares the pop-up state with the last value seen and calls
    /// CoinStoreCallback only when it changes.
    /// </summary>
    IEnumerator CoroutineCheckSystemMsgOpen()
    {
        bool isMsgShow = false;
        while (true) {
            yield return new WaitForSeconds(0.6f);
            if (isMsgShow != PopUpMessageCtrl.IsNowShowMessage()) {
                isMsgShow = PopUpMessageCtrl.IsNowShowMessage();
                CoinStoreCallback(isMsgShow);
            }
        }
    }

	/// <summary>
	/// Starts setup once, on the first LateUpdate, after Start has shown the loading page.
	/// </summary>
	void LateUpdate() {
		if (!m_bInitFinished) {
			m_bInitFinished = true;
			ShowLoadingTip(true);	
			StartCoroutine(AsyncSetup());
		}
	}

	/// <summary>
	/// Proceeds one frame at a time. It caches the singletons, runs the fish maintainer's setup and
	/// waits for FinishedSetup, and aborts to the reconnect page if no fish prefab was loaded. It
	/// then connects once and polls each frame until the socket is connected, sends the first
	/// game-info request with the lobby's initial bet and starts the 30-second wait timer.
	/// </summary>
	IEnumerator AsyncSetup()
	{
        Debug.LogWarning("AnsycSetup start,TIME:"+Time.timeSinceLevelLoad.ToString());
    	yield return null;

    	m_ArkSystemHandler = ArkSystem_Handler.Instance;
        m_FishMaintainer   = FishMaintainer.Instance;
        m_WeaponSystem     = OceanKing_WeaponSystem.Instance;
        m_PlayerInfoManager = PlayerInfoManager.Instance;
        m_FeatureHandler    = OceanKingFeatureHandler.Instance;
        m_OceanKing_UIPlayerControl = OceanKing_UIPlayerControl.Instance;
        yield return null;

        Debug.LogWarning("CorutineSetup start,TIME:"+Time.timeSinceLevelLoad.ToString());
		m_FishMaintainer.FinishedSetup = false;
		m_FishMaintainer.CorutineSetup();
    	yield return null;

    	while (!m_FishMaintainer.FinishedSetup)
    	{
			yield return null;
    	}
    	Debug.LogWarning("CorutineSetup end,TIME:"+Time.timeSinceLevelLoad.ToString());
    	yield return null;
		
		if ( m_FishMaintainer._FishPrefab == null)
		{
			// When this flag is set, the downloaded asset for the current machine is deleted
			// before the reconnect page appears.
			if(ArgsCtrl.Instance.m_isMachineCreateFailDelData)
			{
				AstHandler.Instance.DeleteAsset(DragonCtrl.s_sNowMachineName);
			}
			Reconnect(true, "create game fail, please re download");
			yield break;
		}
		
		// The loop above ends only when FinishedSetup is true, so this loop normally connects on
		// its first pass.
		while (m_bIsRequestLogin == false)
		{
			if (m_FishMaintainer.FinishedSetup) {
				m_bIsRequestLogin = true;
                Debug.LogWarning("ArkConnect start,TIME:"+Time.timeSinceLevelLoad.ToString());
                m_ArkSystemHandler.ArkConnect();
			}
		    
    		yield return null;
    	}

		while (m_bIsGetGameInfo == false)
		{
			if (m_ArkSystemHandler.IsSocketConnected && m_FishMaintainer.FinishedSetup)
			{
                Debug.LogWarning("ArkConnect end,TIME:"+Time.timeSinceLevelLoad.ToString());

				m_bIsGetGameInfo = true;
				// Logout handling is attached only once the socket is up.
				ArkSystem_Handler.SocketLogoutCallbackEvent += SocketLogoutCallbackEvent;
				m_ArkSystemHandler.ReceivedGameInfoCallback += GetGameInfoCallback;
                int _iPlayerBet = DragonCtrl.s_LobbyDataWithOceanKing.m_iInitBet;
                // The first argument is 0 here and 1 in RefreshEnterGameInfo.
                m_ArkSystemHandler.GetGameInfo(0, m_strLangs, _iPlayerBet);
				ActiveWaitingInvoke(true);
			}
			
    		yield return null;
		}
	}

    private void DelayLogin()
    {
        m_ArkSystemHandler.ArkConnect();
    }

    /// <summary>
    /// Runs in the socket callback and only enqueues, so fish are spawned later by
    /// CoroutineFishCreate; a null batch is ignored.
    /// </summary>
    void AsyncCreateFishCallback(JSON[] fishs) {
        if (fishs == null) return;
        for (int i = 0; i < fishs.Length; i++) m_FishsQueue.Enqueue(fishs[i]);
    }

    /// <summary>
    /// Every 0.01 seconds, drains the fish queue, pausing another 0.01 seconds whenever the current
    /// batch has taken more than 50 ms, so a large burst is spread over frames. A missing
    /// "background" field reads as 0.
    /// </summary>
    IEnumerator CoroutineFishCreate() {
        while (m_bIsLogin)
        {
            yield return new WaitForSeconds(0.01f);
            DateTime start_dt = DateTime.Now;
            while (m_FishsQueue.Count > 0)
            {
                JSON fish_info_data = m_FishsQueue.Dequeue();
                int iFishID = fish_info_data.ToInt("fish_id");
                int iFishType = fish_info_data.ToInt("fish_type");
                int iFeature = fish_info_data.ToInt("feature");
                int iFeaturePos = fish_info_data.ToInt("feature_position");
                int x = fish_info_data.ToInt("x");
                int y = fish_info_data.ToInt("y");
                int o = fish_info_data.ToInt("o");
                int iFishNum = fish_info_data.ToInt("fish_num");
                int iFishArray = fish_info_data.ToInt("fish_array");
                int iBgIndex = fish_info_data.fields.ContainsKey("background") ? fish_info_data.ToInt("background") : 0;
                FishCreate(iFishID, iFishType, iFeature, iFeaturePos, x, y, o, iFishNum, iFishArray, iBgIndex);
                if ((DateTime.Now - start_dt).TotalSeconds > 0.05f) { yield return new WaitForSeconds(0.01f); start_dt = DateTime.Now; }
            }
        }        
    }

    /// <summary>
    /// Resets the fish watchdog and hides the weak-network icon, since an arriving fish shows the
    /// stream is alive. fish_array 0 spawns fish_num fish at one point; any other value lays them
    /// out by a configured formation. In both cases only index feature_position carries the
    /// feature, so fish_num 3, feature_position 1 and feature 5 give {0,5,0}; a position outside 0
    /// to fish_num-1 gives no feature.
    /// </summary>
    private void FishCreate(int fish_id, int fish_type, int feature, int feature_position,
        float x, float y, float o, int fish_num, int fish_array, int iBackgroud) {
		    m_WatchFishTimer.Reset();
            WifiWeakWarning(false);

        // create fish
        if (fish_array == 0) {
            int [] features = new int [fish_num];
            for (var i = 0; i < fish_num; i++ ) {
                if (i == feature_position) {
                    features[i] = feature;
                } else {
                    features[i] = 0;
                }
            }
            m_FishMaintainer.FishActive((Fish2D.enumFishType)fish_type, x, y, o, features, fish_id ,fish_num);
        }
        // create fish array
        else {
            JSON fish_info = GetFishFormationArrayDataByKey(fish_array);
            float [] xs = fish_info.ToArray<float>("x");
            float [] ys = fish_info.ToArray<float>("y");
            // The formation's point count must equal fish_num; otherwise the group is logged and
            // not spawned.
            if (xs.Length != fish_num || ys.Length != fish_num) {
                Debug.LogError("[Fish Create] The number of the fish which pass by server is not corresponding with config file.");
                Debug.LogError("[Fish Create] fish_id:" + fish_id + ", fish_type:" + fish_type + ", feature:" + feature+ ", feature_position:" + feature_position+ ", fish_num:" + fish_num + ", fish_array:" + fish_array);
                return;
            }
            int [] features = new int [fish_num];
            for (var i = 0; i < fish_num; i++ ) {
                if (i == feature_position) {
                    features[i] = feature;
                } else {
                    features[i] = 0;
                }
            }
            m_FishMaintainer.FishArrayActive((Fish2D.enumFishType)fish_type, x, y, o, xs, ys, features, fish_id, -1);
        }
    }

    /// <summary>
    /// Parses the config once and caches it. The key is "f" plus the number padded to three digits,
    /// so 7 becomes "f007" and 123 becomes "f123".
    /// </summary>
    JSON GetFishFormationArrayDataByKey(int fish_array) {
        if (FishArrayConfig == null) {
            FishArrayConfig = Resources.Load ("fishArray") as TextAsset;
        }

        if (m_fishArrayJson == null ) {
            m_fishArrayJson = new JSON();
            m_fishArrayJson.serialized = FishArrayConfig.text;
        }
		string tmpstr = "f001";

		tmpstr = "f" + fish_array.ToString("000");
        return m_fishArrayJson.ToJSON(tmpstr);
    }
	/// <summary>
	/// Turns a local bullet's explosion into one hit request and ignores other seats. With no fish,
	/// the reserved bet is returned through BulletUnload(true). Otherwise the bullet is released
	/// and either one fish or a multi-hit group is sent.
	/// </summary>
	void HitFishRequest(string strBulletID, int iBulletType, List<int> dieFishList, int iSeatID)
    {
        if (iSeatID != m_PlayerInfoManager.m_iSeatID) return;

		m_HitFishs.Clear();
		if(dieFishList == null || dieFishList.Count == 0)
		{
			Debug.LogError("HitFishRequest dieFishList is null or empty ");
			BulletUnload ( strBulletID ,true);
			return;
		}
		BulletUnload(strBulletID);
		if(dieFishList.Count > 1)
		{
			#region  Calc multi fish
			// Any special or dragon fish among those touched stops the scan and forces a single
			// random pick. Otherwise up to m_MultiHitMax large-odds fish are collected. A group of
			// two survives with chance m_2HitRate and a larger one with m_3HitRate, and no group
			// is kept while a multi-hit is already being caught.
			bool isSpecialFish  = false;
			int oddFishCount = 0;
			for(int i=0; i<dieFishList.Count; i++)
			{
				GameObject FishGameObj = m_FishMaintainer.GetFishByServerID(dieFishList[i]);
				if(FishGameObj != null)
				{
					if(FishGameObj.GetComponent<Fish2D>().SubType != Fish2D.enumFishSubType.SpecialFish_None || 
						FishGameObj.GetComponent<Fish2D>().type == Fish2D.enumFishType.enumType_Dragon)
					{
						isSpecialFish = true;
						break;
					}
					if(FishGameObj.GetComponent<Fish2D>().isLargeOddFish)
					{
						if(m_HitFishs.Count < m_MultiHitMax) // 只取指定的魚
						{
							oddFishCount ++; //算魚的數量 
							m_HitFishs.Add(dieFishList[i]);
						}
					}
				}		
			}
			bool isCalcMultiHit = false;  //判斷是否有特殊魚  然後判斷是否為多命中
			//如果是特魚  就不需要算連吃
			if(isSpecialFish == false && oddFishCount >1 && FishCatchedBuilder.Instance.IsMultiHitCatching == false)
			{
				if(oddFishCount == 2 )
				{
					isCalcMultiHit = UnityEngine.Random.value < m_2HitRate ? true:false;
				}
				else
				{
					isCalcMultiHit = UnityEngine.Random.value < m_3HitRate ? true:false;
				}
			}
			// When no group is kept, any touched fish may be chosen, not only large-odds ones; for
			// 4 fish, Random.Range(0,4) returns 0 to 3.
			if(isCalcMultiHit == false)
			{
				m_HitFishs.Clear();
				int randomFish = 0;
				randomFish  = UnityEngine.Random.Range(0, dieFishList.Count);
				m_HitFishs.Add(dieFishList[randomFish]);
			}
			#endregion
		}
		else
		{
			m_HitFishs.Add(dieFishList[0]);
		}
		if(m_HitFishs == null || m_HitFishs.Count == 0)
		{
			Debug.LogError("HitFishRequest m_HitFishs is null or empty ");
			BulletUnload ( strBulletID ,true);
			return;
		}
		m_ArkSystemHandler.HitRequest(strBulletID, iBulletType, m_HitFishs);
	}

    #region hitcallback new
    /// <summary>
    /// Queued for CoroutineHit; null data is dropped.
    /// </summary>
    void AsyncHitCallback(JSON data)
    {
        if (data == null) return;
        m_HitQueue.Enqueue(data);
    }

    /// <summary>
    /// Drains hit results with the same 0.01-second and 50 ms time slicing as fish creation. A
    /// missing source_seat_id means the local seat. More than one kill for the local seat, while no
    /// multi-hit display is running, is grouped under the bullet ID so the kills play as one
    /// multi-hit.
    /// </summary>
    IEnumerator CoroutineHit()
    {
        while (m_bIsLogin)
        {
            yield return new WaitForSeconds(0.01f);
            DateTime start_dt = DateTime.Now;
            while (m_HitQueue.Count > 0)
            {
                JSON data = m_HitQueue.Dequeue();
                int source_seat_id = data.fields.ContainsKey("source_seat_id") ? data.ToInt("source_seat_id") : m_PlayerInfoManager.m_iSeatID;
                string strBulletID = data.ToString("bullet_id");
                int iBet = data.ToInt("bet");
                JSON [] kill_info_data = data.ToArray<JSON>("kill_info");
                string strDieGroup = null;
				bool isMultiHit = false;
                if(!OceanKingSceneModule.Instance.IsMultiHitIng && source_seat_id == m_PlayerInfoManager.m_iSeatID && kill_info_data.Length > 1)
                {
                   strDieGroup = strBulletID;
				   isMultiHit = true;
                }
                for (int i = 0; i < kill_info_data.Length; i++)
                {
                    DieFishData fish_data = new DieFishData();
                    fish_data.Sid  = kill_info_data[i].ToInt("fish_id");
                    fish_data.Wins = kill_info_data[i].ToInt("win");
                    GameObject _fishGO = m_FishMaintainer.GetFishByServerID(fish_data.Sid);
                    if (_fishGO != null)
                    {
                        Fish2D _fish = _fishGO.GetComponent<Fish2D>();
                        fish_data.Type = (int)_fish.type;
                        fish_data.SubType = (int)_fish.SubType;
                        fish_data.Odds = _fish.odds;
                        // The server's feature_type replaces the fish's own subtype, and without
                        // it the fish counts as ordinary; a nonzero result sends the kill to the
                        // feature handler, and zero sends it to a normal kill.
                        if (kill_info_data[i].fields.ContainsKey("feature_type"))
                        {
                            fish_data.SubType = kill_info_data[i].ToInt("feature_type");
                            fish_data.FeatureID = kill_info_data[i].ToString("feature_id");
                        }
                        else
                        {
                            fish_data.SubType = 0;
                            fish_data.FeatureID = string.Empty;
                        }
                        if (fish_data.SubType != 0 && fish_data.SubType != 0)
                        {
                            m_FeatureHandler.SpecialFishDead(fish_data.SubType, fish_data.FeatureID, fish_data, (Fish2D.enumFishKind)fish_data.Type, source_seat_id, iBet);
                        }
                        else
                        {
						
                            if (isMultiHit)//如果是連吃
                            {
                                // The alarm plays once per group, at the position of the first
                                // killed fish.
                                if (i == 0)
                                {
	                                OceanKingSceneModule.Instance.MultiHitAlarm(kill_info_data.Length, _fishGO.transform.localPosition);
								}
                                m_FishMaintainer.FishKilledByServerID(source_seat_id, iBet, fish_data, OceanKing_FeatureKind.NON, strDieGroup);
                            }
                            else
                            {
                                m_FishMaintainer.FishKilledByServerID(source_seat_id, iBet, fish_data, OceanKing_FeatureKind.NON, null);
                            }
                        }
                    }
                    else
                    {
                        // If the fish no longer exists on this client, the local player's win is
                        // still added straight to credit; wins for other seats are not applied
                        // here.
                        if (source_seat_id == m_PlayerInfoManager.m_iSeatID)
                        {
                            m_PlayerInfoManager.AddMyMoney(fish_data.Wins);
		                    Debug.LogWarning("[OceanKingHandler].HitFishRequestCallback._fishGO == null direct add, m_dCredit:" + m_PlayerInfoManager.m_dCredit);
                        }
                    }
                }
                if ((DateTime.Now - start_dt).TotalSeconds > 0.05f) { yield return new WaitForSeconds(0.01f); start_dt = DateTime.Now; }
            }
        }
    }

    #endregion

    void HitFishRequestCallback (double dFishCredit, string strBulletID, DieFishData [] dieFishArray, int iBet, int iSeatID = -1) {
                
        if (iSeatID == -1) iSeatID = m_PlayerInfoManager.m_iSeatID;
		if(dieFishArray == null || dieFishArray.Length == 0) return;
        string strDieGroup = null;
        bool isMultiHit = false;
        if(!OceanKingSceneModule.Instance.IsMultiHitIng && iSeatID == m_PlayerInfoManager.m_iSeatID && dieFishArray.Length > 1)
        {
            strDieGroup = strBulletID;
			isMultiHit = true;
        }
		List<DieFishData> FishDatas = new List<DieFishData>();
        for ( var i = 0; i < dieFishArray.Length; i++ ) {
            int sid  = dieFishArray[i].Sid;
            int wins = dieFishArray[i].Wins;
            int subType = dieFishArray[i].SubType;
            string featureID = dieFishArray[i].FeatureID;

			m_FishMaintainer.SetFishKillPlayerByServerID(sid, iSeatID);
			
            GameObject _fishGO = m_FishMaintainer.GetFishByServerID(sid);
			if (_fishGO != null) {
				//======== add wins ========
				Fish2D _fish =  _fishGO.GetComponent<Fish2D>();
				int fish_num = (int)_fish.type;
				int fish_SubType = (int)_fish.SubType;
				//===========================
				int odds = _fish.odds;

				DieFishData  fish_data = new DieFishData(fish_num, odds, wins, sid, fish_SubType, string.Empty);
                Debug.Log("[OceanKingHandler].HitFishRequestCallback():" + i + ", sid:" + fish_data.Sid + ", coin:" + fish_data.Odds + ", type:" + fish_data.Type + ", subType:" + fish_data.SubType + ", strBulletID:" + strBulletID + ", strFeatureID:" + featureID);
                if (subType != 0 && fish_data.SubType != 0) {
                    switch ((Fish2D.enumFishSubType)fish_data.SubType) {
                        case Fish2D.enumFishSubType.SpecialFish_Wind:
						    m_FeatureHandler.SpecialFishDead(OceanKing.OceanKing_FeatureKind.VortexFish,     featureID, fish_data, (Fish2D.enumFishKind)fish_data.Type, iSeatID, iBet);
                            break;
					    case Fish2D.enumFishSubType.SpecialFish_Flash:
						    m_FeatureHandler.SpecialFishDead(OceanKing.OceanKing_FeatureKind.LightningChain, featureID, fish_data, (Fish2D.enumFishKind)fish_data.Type, iSeatID, iBet);
						    break;
					    case Fish2D.enumFishSubType.SpecialFish_Laser:
						    m_FeatureHandler.SpecialFishDead(OceanKing.OceanKing_FeatureKind.ElecCrab,       featureID, fish_data, (Fish2D.enumFishKind)fish_data.Type, iSeatID, iBet);
						    break;
					    case Fish2D.enumFishSubType.SpecialFish_Drill:
						    m_FeatureHandler.SpecialFishDead(OceanKing.OceanKing_FeatureKind.DrillCrab,      featureID, fish_data, (Fish2D.enumFishKind)fish_data.Type, iSeatID, iBet);
						    break;
					    case Fish2D.enumFishSubType.SpecialFish_Bomb:
						    m_FeatureHandler.SpecialFishDead(OceanKing.OceanKing_FeatureKind.BombCrab,       featureID, fish_data, (Fish2D.enumFishKind)fish_data.Type, iSeatID, iBet);
						    break;
					    default:
						    break;
				    }
                } else
				{
				    if (i == 0 && isMultiHit)//如果是連吃
                    {
                        OceanKingSceneModule.Instance.MultiHitAlarm(dieFishArray.Length, _fishGO.transform.localPosition);
                    } 
				    FishDatas.Add(fish_data);
				}
			} else {
				Debug.LogWarning("[OceanKingHandler].HitFishRequestCallback._fishGO == null:" + i + ", sid:" + sid + ", subType:" + subType + ", strFeatureID:" + featureID);
				if (iSeatID == m_PlayerInfoManager.m_iSeatID) {
                    m_PlayerInfoManager.AddMyMoney(wins);
		            Debug.LogWarning("[OceanKingHandler].HitFishRequestCallback._fishGO == null direct add, m_dCredit:" + m_PlayerInfoManager.m_dCredit);
                }
            }
        }

        Debug.LogWarning("OC_Handler HitReqCallback now:"+System.DateTime.Now.Millisecond.ToString());
		if (FishDatas != null&& FishDatas.Count != 0)
		{
			if (isMultiHit)//如果是連吃
		    {
		    	m_FishMaintainer.FishKilledByServerIDs(iSeatID, iBet, FishDatas.ToArray(), OceanKing_FeatureKind.NON, strDieGroup);
		    }
		    else
		    {
		    	m_FishMaintainer.FishKilledByServerIDs(iSeatID, iBet, FishDatas.ToArray(), OceanKing_FeatureKind.NON);
		    }
		}
    }

    /// <summary>
    /// Handles a local shot. If credit cannot cover one bet, it opens the store and unlocks auto
    /// play. If shooting is disabled, it schedules SwitchEnableShootAndDelay after m_fShootGap and
    /// drops the shot. Otherwise it records a unique bullet ID, fires locally, deducts the bet and
    /// then sends the request; credit 100 with bet 20 shows 80 before any reply.
    /// </summary>
    void ShootRequest (int iMouseX, int iMouseY, int iGunType, int iBulletType, int iPlayerSeatID) {
        int iBet = m_PlayerInfoManager.m_iPlayerBet;
        if (m_PlayerInfoManager.m_dCredit <= 0 || m_PlayerInfoManager.m_dCredit < iBet) { 
            OpenStoreWithTaco(false, true);
            m_OceanKing_UIPlayerControl.UnLockAutoPlay();
            Debug.Log("---> ShootRequest coin not enough");
            return;
        }
        if (!IsEnableShoot()) {
            // SwitchEnableShootAndDelay cancels pending calls when it runs, but the next
            // IsEnableShoot check turns shooting off again while a timeout or the bullet cap still
            // holds.
            Invoke("SwitchEnableShootAndDelay", m_fShootGap);
            return;
        }

        string strBulletID = CreateBulletID(iPlayerSeatID, iBet);
        if (string.IsNullOrEmpty(strBulletID)) {
            return;
        }

		m_WeaponSystem.ShootBullet(new Vector3(iMouseX, iMouseY, 0f), iPlayerSeatID, strBulletID, iBulletType, iBet, string.Empty);
        m_PlayerInfoManager.m_dCredit -= iBet; // in steershooting 
        m_PlayerInfoManager.UpdatePlayerMoney(iPlayerSeatID, m_PlayerInfoManager.m_dCredit);

        m_ArkSystemHandler.ShootRequest(iMouseX, iMouseY, iBet, iGunType, iBulletType, strBulletID, false);
    }

    /// <summary>
    /// The ID is the seat, an underscore and the Unix time in milliseconds as a double. A repeat ID
    /// fails RecordBullet, and the empty result makes ShootRequest drop the shot.
    /// </summary>
    string CreateBulletID(int _iSeatID, double dBet) {
        double timeNow = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
        String bulletID = _iSeatID.ToString() + "_" + timeNow.ToString();
        if (RecordBullet(bulletID, dBet)) {
            return bulletID;
        }
        return string.Empty;    
    }

    /// <summary>
    /// Adds the ID with its bet for BulletUnload to send back if needed; empty or already-present
    /// IDs are rejected with false.
    /// </summary>
    bool RecordBullet(string strBulletID, double dBet) {
        if (m_sLiveBulletDic == null) {
            m_sLiveBulletDic = new Dictionary<string, double>(25);
        }
        if (strBulletID != string.Empty && !m_sLiveBulletDic.ContainsKey(strBulletID)) {
            m_sLiveBulletDic.Add(strBulletID, dBet); //reserve的遞回coin!!!
        } else {
            Debug.LogError("[RecordBullet].bullet id is exist");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Forgets a live bullet. With needReturnBet, it first sends a shoot request flagged true that
    /// carries the recorded bet with zero coordinates and types. Unknown or empty IDs are ignored,
    /// so a second unload does nothing.
    /// </summary>
    void BulletUnload(string strBulletID, bool needReturnBet = false) {
        if (m_sLiveBulletDic != null && strBulletID != string.Empty && m_sLiveBulletDic.ContainsKey(strBulletID)) {
            if (needReturnBet) {
                double _reserveBet = m_sLiveBulletDic[strBulletID];
                m_ArkSystemHandler.ShootRequest(0, 0, (int)_reserveBet, 0, 0, strBulletID, true);
            }
            m_sLiveBulletDic.Remove(strBulletID);
        }
    }

    /// <summary>
    /// True once unresolved bullets reach m_iLimitLiveBullets; with the limit of 20, a 21st shot
    /// waits until one resolves.
    /// </summary>
    bool BulletOutOfLimit() {
        if (m_sLiveBulletDic != null && m_sLiveBulletDic.Count >= m_iLimitLiveBullets) {
            return true;
        }
        return false;
    }

    void ShootRequestCallback (int iMouseX, int iMouseY, int iBulletType, string strBulletID, double dFishCredit, int iBet, int iSeatID, double dResponseTimeMS) {
        if (iSeatID == -1) {
            iSeatID = m_PlayerInfoManager.m_iSeatID;
		TunerShootGap(dResponseTimeMS);
        } else {
			m_WeaponSystem.ShootBullet(new Vector3(iMouseX, iMouseY, 0f), iSeatID, strBulletID, iBulletType, iBet, string.Empty);
            m_PlayerInfoManager.UpdatePlayerMoney(iSeatID, dFishCredit);
        }
    }

    /// <summary>
    /// Queued for CoroutineShoot; null data is dropped.
    /// </summary>
    void AsyncShootCallback(JSON data) {
        if (data == null) return;
        m_ShootQueue.Enqueue(data);
    }

    /// <summary>
    /// Replays each shot the server reports for its source seat and sets that seat's balance. A
    /// shot from a seat this client holds as closed calls RefreshEnterGameInfo instead, which loads
    /// the newly seated player. Time-sliced like the other queues.
    /// </summary>
    IEnumerator CoroutineShoot() {
        while (m_bIsLogin) {
            yield return new WaitForSeconds(0.01f);
            DateTime start_dt = DateTime.Now;
            while (m_ShootQueue.Count > 0) {
                JSON data = m_ShootQueue.Dequeue();
                double dCurCredit = data.ToDouble("balance");
                string strBulletID = data.ToString("bullet_id");
                int iBulletType = data.ToInt("bullet_type");
                int iLocationX = data.ToInt("x");
                int iLocationY = data.ToInt("y");
                int iBet = data.ToInt("bet");
                int iSeatID = data.ToInt("source_seat_id");
                m_WeaponSystem.ShootBullet(new Vector3(iLocationX, iLocationY, 0f), iSeatID, strBulletID, iBulletType, iBet, string.Empty);
                if (m_PlayerInfoManager.IsSeatClosed(iSeatID))
                {
                    RefreshEnterGameInfo();
                } else
                {
                    m_PlayerInfoManager.UpdatePlayerMoney(iSeatID, dCurCredit);
                }
                if ((DateTime.Now - start_dt).TotalSeconds > 0.05f) { yield return new WaitForSeconds(0.01f); start_dt = DateTime.Now; }
            }
        }
    }

	void TunerShootGap(double dResponseTimeMS)
	{
		if (dResponseTimeMS <= 250){
			m_fShootGap = m_fSettingShootGap;
		}
		else if (dResponseTimeMS <= 500){
			m_fShootGap = 0.50f;
		}
		else if (dResponseTimeMS <= 750){
			m_fShootGap = 0.75f;
		}
		else {
			m_fShootGap = 1.00f;
		}
	}

    /// <summary>
    /// Sends a feature shot and registers a 5-second timeout watch for it on the local seat;
    /// FeatureShootRequestCallback removes the watch when the reply arrives.
    /// </summary>
    void FeatureShootRequest(int _iFeatureType, string _sFeatureID, int iMouseX = 0, int iMouseY = 0, int iGunType = 0, int iBulletType = 0) {
        m_ArkSystemHandler.FeatureShootRequest(_iFeatureType, _sFeatureID, iMouseX, iMouseY, iGunType, iBulletType);
        m_FeatureHandler.AddToCheckFeatureTimeOut(5f, (OceanKing_FeatureKind)_iFeatureType, _sFeatureID, m_PlayerInfoManager.m_iSeatID);
    }

    void FeatureShootRequestCallback (int iFeatureType, string strFeatureID, int iOdds, int iMouseX = 0, int iMouseY = 0) {
        m_FeatureHandler.FeatureShootRequestCallback(iFeatureType, strFeatureID, iOdds, iMouseX, iMouseY);
        m_FeatureHandler.RemoveCheckFeatureTimeOut(strFeatureID);
    }

    void FeatureHitRequest(string feature_id, string feature_type, int stage, List<int> veciFishID) {
        m_ArkSystemHandler.FeatureHitRequest(feature_id, feature_type, stage, veciFishID);
    }

    /// <summary>
    /// An empty kill list still advances the feature to _stage with no fish. Otherwise each kill is
    /// credited to the feature's seat, and fish still on screen go to Play with their type, odds
    /// and win. A fish already gone adds its win directly only when that seat is the local
    /// player's.
    /// </summary>
    void FeatureHitRequestCallback (double dFishCredit, string feature_id, DieFishData [] dieFishArray, int _stage) {
        if ((dieFishArray == null || dieFishArray.GetLength(0) <= 0)) {
            m_FeatureHandler.Play(feature_id, null, 0, _stage);
		} else {
			List<DieFishData>   FishDatas = new List<DieFishData>();
	        for ( var i = 0; i < dieFishArray.Length; i++ ) {
	            int sid  = dieFishArray[i].Sid;
	            int wins = dieFishArray[i].Wins;
				int iSeatID = -1;
				m_FeatureHandler.m_feature_seat.TryGetValue(feature_id, out iSeatID);
				if (iSeatID != -1) {
					m_FishMaintainer.SetFishKillPlayerByServerID(sid, iSeatID);
				}
				GameObject _fishGO = FishMaintainer.Instance.GetFishByServerID(sid);
				if (_fishGO != null) {
					//======== add wins ========
					Fish2D _fish =  _fishGO.GetComponent<Fish2D>();
					int fish_num = (int)_fish.type;
					int fish_SubType = (int)_fish.SubType;
					//===========================
					int odds = _fish.odds;

					DieFishData  fish_data = new DieFishData(fish_num, odds, wins, sid, fish_SubType, string.Empty);
					FishDatas.Add(fish_data);
				} else {
					if (iSeatID == m_PlayerInfoManager.m_iSeatID) {
		                m_PlayerInfoManager.AddMyMoney(wins);
		                Debug.LogWarning("[OceanKingHandler].FeatureHitFishRequestCallback._fishGO == null direct add, m_dCredit:" + m_PlayerInfoManager.m_dCredit);
	                }
	            }
	        }
			
	        m_FeatureHandler.Play(feature_id, FishDatas.ToArray(), 0, _stage);
		}
    }


    /// <summary>
    /// Each check can only clear m_bEnableShoot, never set it, so once false it stays false until
    /// SwitchEnableShootAndDelay or a new game-info reply sets it again.
    /// </summary>
    bool IsEnableShoot() {
		if (m_bIsCmdTimeOutFlag) {
            m_bEnableShoot = false;
			Debug.LogWarning("IsEnableShoot:false because m_bIsCmdTimeOutFlag true");
		}
		if (!m_bIsLogin) {
			m_bEnableShoot = false;
		}
        if (BulletOutOfLimit()) {
            m_bEnableShoot = false;
        }
        return m_bEnableShoot;
    }

    /// <summary>
    /// Cancels any other pending calls first, so several rejected shots collapse into one
    /// re-enable.
    /// </summary>
    void SwitchEnableShootAndDelay() {
        CancelInvoke("SwitchEnableShootAndDelay");
        m_bEnableShoot = true;
	}

	/// <summary>
	/// Asks the server to settle the current credit and shows loading with the 30-second wait.
	/// Clearing m_bIsLogin ends the queue coroutines and blocks shooting, and
	/// ResolveFishCoinCallback finishes the exit.
	/// </summary>
	public void ClickExit() {
        OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._02_betswitch, 1f, false);
        m_ArkSystemHandler.ResolveFishCoinCallbackEvent += ResolveFishCoinCallback;
        m_ArkSystemHandler.ResolveFishCoinRequest(m_PlayerInfoManager.m_dCredit);
        Loading(true);
        ActiveWaitingInvoke(true);
        m_bIsLogin = false;
	}

	public void ClickGameInfo(bool isShowDontDisplayNext) {
        OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._02_betswitch, 1f, false);
		m_OceanKing_GameInfo.OpenPage(isShowDontDisplayNext);
        OC_ClickLog.Instance.Send(OC_ClickLog.ClickLog.ClickInfoOpen);
	}

	/// <summary>
	/// Closing the info page starts the jackpot qualify check after one second, the same call
	/// GameInfoTutorialShow makes when the page is not shown.
	/// </summary>
	public void CloseGameInfo() {
    OC_ClickLog.Instance.Send(OC_ClickLog.ClickLog.ClickInfoClose);
    m_JackpotRoot.IntervalCheckQualifyBet(1f);
	}

    public void OpenCoinStore(bool playSound = true)  {
        OpenStoreWithTaco(playSound, false);
	}

    /// <summary>
    /// Opens the buy-coin pop-up. It unlocks auto play, sets m_bIsBuyOpen and switches UI events to
    /// 2D on the current camera, or on the scene's UI camera when none is current. bTacoCall
    /// travels in the pop-up data as "taco_call"; the calls made for low credit pass true.
    /// </summary>
    public void OpenStoreWithTaco(bool playSound = true, bool bTacoCall = false) {
        OC_ClickLog.Instance.Send(OC_ClickLog.ClickLog.ClickBuyOpen);
        if(playSound)
        {   
            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._02_betswitch, 1f, false);
        }
        m_OceanKing_UIPlayerControl.UnLockAutoPlay();
        m_bIsBuyOpen = true;

        if(UICamera.current == null)
            OceanKingSceneModule.Instance.m_UICamera.GetComponent<UICamera>().eventType = UICamera.EventType.UI_2D;
        else
            UICamera.current.eventType = UICamera.EventType.UI_2D;

        m_MsgPage.transform.parent.tag = "MessageRoot";
        JSON data = new JSON();
        data["taco_call"] = bTacoCall;
        PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE, data, true);
	}

    /// <summary>
    /// Called by CoroutineCheckSystemMsgOpen when a pop-up appears or disappears; closing any
    /// pop-up clears m_bIsBuyOpen and returns UI events to 3D.
    /// </summary>
    void CoinStoreCallback(bool active) {
        if (!active) {
            m_bIsBuyOpen = false;
            OceanKingSceneModule.Instance.m_UICamera.GetComponent<UICamera>().eventType = UICamera.EventType.UI_3D;
        }
        else
        {
            m_bIsBuyOpen = true;
            OceanKingSceneModule.Instance.m_UICamera.GetComponent<UICamera>().eventType = UICamera.EventType.UI_2D;
        }
    }

    /// <summary>
    /// Prepares the camera and tag like the coin store, then opens the flash sale; without a
    /// FlashSaleRoot instance, it only unlocks auto play and sets m_bIsBuyOpen.
    /// </summary>
    public void OpenSaleStore(bool playSound = true) {
        OC_ClickLog.Instance.Send(OC_ClickLog.ClickLog.ClickSaleOpen);
        m_OceanKing_UIPlayerControl.UnLockAutoPlay();
        m_bIsBuyOpen = true;
           if(FlashSaleRoot.Instance != null) {
		    if(UICamera.current == null)
                OceanKingSceneModule.Instance.m_UICamera.GetComponent<UICamera>().eventType = UICamera.EventType.UI_2D;
            else
                UICamera.current.eventType = UICamera.EventType.UI_2D;

            m_MsgPage.transform.parent.tag = "MessageRoot";
  			FlashSaleRoot.Instance.FlashSaleButtonCtrl.ClickButton();
		}
	}

    public void SideMenuOpen(bool isOpen) {
        if (isOpen) {
            OC_ClickLog.Instance.Send(OC_ClickLog.ClickLog.ClickOptionMenuOpen);
        } else {
            OC_ClickLog.Instance.Send(OC_ClickLog.ClickLog.ClickOptionMenuClose);
        }
    }

    public void OpenPlayerInfo()
    {
        OC_ClickLog.Instance.Send(OC_ClickLog.ClickLog.ClickPlayerInfoOpen);
    }

    /// <summary>
    /// Removes logout handling before closing the socket, so a logout event raised by the close
    /// does not bring up the reconnect page; then it returns to the lobby.
    /// </summary>
    public void ClickReConnect() {
        OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._02_betswitch, 1f, false);
        Loading(true);
        ActiveWaitingInvoke(false);
        ArkSystem_Handler.SocketLogoutCallbackEvent -= SocketLogoutCallbackEvent;
        m_ArkSystemHandler.CloseSocketConnect();
        m_bIsLogin = false;
        GotoLobby();
	}

    public void ClickOK(GameObject sender) {
        if (sender != null) {
            sender.SetActive(false);
        }
    }
	/// <summary>
	/// Finishes an exit. It stops the wait timer, unsubscribes, closes the socket and hands the
	/// server's result to the lobby in a new LobbyDataWithOceanKing; with a null result, the lobby
	/// data stays null.
	/// </summary>
	void ResolveFishCoinCallback (JSON resultData) {
        ActiveWaitingInvoke(false);
        ArkSystem_Handler.SocketLogoutCallbackEvent -= SocketLogoutCallbackEvent;
        m_ArkSystemHandler.ResolveFishCoinCallbackEvent -= ResolveFishCoinCallback;
        m_ArkSystemHandler.CloseSocketConnect();
        DragonCtrl.s_LobbyDataWithOceanKing = null;
        if (resultData != null) {
            DragonCtrl.s_LobbyDataWithOceanKing = new LobbyDataWithOceanKing();
            DragonCtrl.s_LobbyDataWithOceanKing.m_ExtraDataJson = resultData;
        }
        GotoLobby();
	}

	void GetBalanceCallback(double myCredits, float fPercentSetting) {
    }

    void OnBringAmountClickEvent(double bringAmount) {
	}

    void OnReserveCallbackEvent(double fish_coin) {
    }

    /// <summary>
    /// A dropped socket shows the reconnect page with the localized "disconnected" text.
    /// </summary>
    void SocketLogoutCallbackEvent() {
        Debug.Log("### Socket Logout ###");
        Reconnect(true, "disconnected");
    }

	/// <summary>
	/// Does nothing while a level is already loading, so repeated exits start only one load.
	/// </summary>
	void GotoLobby() {
        if(!Application.isLoadingLevel) {
	         OC_ClickLog.Instance.Send(OC_ClickLog.ClickLog.ExitOceanKing);
	         LoadSceneManager.Instance.LoadScene(SceneState.Loading,SceneState.Lobby,true);
		}
	}

    void ReloadOceanKing() {
        if(!Application.isLoadingLevel) {
	             LoadSceneManager.Instance.LoadScene(SceneState.Loading,SceneState.Lobby,true);

	}
    }

    void ChangeBackground(int index)
    {
        OceanKingSceneModule.Instance.CheckAndChangeScene(index, true, true);
    }

    /// <summary>
    /// Adds the server's coin difference to the local credit rather than replacing it.
    /// </summary>
    void SyncServerDataProc(double dDiffCoin) {
        m_PlayerInfoManager.AddMyMoney(dDiffCoin);
    }

    /// <summary>
    /// Maps server error codes to reactions. 3 opens the store, and several codes show the
    /// reconnect page. 906 and 909 reopen the store up to four times before showing the timeout
    /// message. 901 blocks shooting for two seconds with the weak-network icon, 5 ends a running
    /// feature of play type 3 or 4, and any other code shows the timeout message. Every code then
    /// goes to FaFaFaSendLog.
    /// </summary>
    void ServerReturnErrorEvent(int code, string msg = "") {
        if (code == 3) {
            OpenStoreWithTaco(false, true);
        }
        else if(code == 907 || code == -2 || code == 908) {// ServerBusy = 907 / NotLogin = -2, reload scene!!!
            ShowLoadingTip(false);
            Reconnect(true, msg);
        } else if (code == 903) {
            Reconnect(true, string.IsNullOrEmpty(msg) ? "Login Fail" : msg);
        } else if (code == 904){
            Reconnect(true, "Enter Game Fail");
        } else if (code == -3) {//ArkSystem_Handler.AGENT.
            Reconnect(true, msg);
        } else if (code == -1) {//ArkSystem_Handler.AGENT.
            Reconnect(true, msg);
        } else if (code == -2 ) {
            Reconnect(true, msg);
        } else if (code == 906) { // Reserve?
            if (m_iRetryReserveCnt > 3) {
                ShowNetworkTimeout();
                Loading(false);
            } else {
                OpenCoinStore(false);
                m_iRetryReserveCnt ++;
            }
        } else if (code == 909) {  // GetBalance
            if (m_iRetryGetBalanceCnt > 3) {
                ShowNetworkTimeout();
                Loading(false);
            } else {
                OpenCoinStore(false);
                m_iRetryGetBalanceCnt ++;
            }
        } else if (code == 901) {//ArkSystem_Handler.CMD_TIMEOUT
            m_bIsCmdTimeOutFlag = true;
            StartCoroutine(DelayResetFlag(2f, false));
            WifiWeakWarning(true);
        }
        else if (code == -4) {//ArkSystem_Handler.VERSION_NOT_MATCH_ERR
            Reconnect(true, "Version Not Match");
        }
        else if (code == -5) {
            Reconnect(true, "player already in table");
        }
        else if (code == 5) {
            // Ends the feature only if the weapon system holds its ID, then releases the feature
            // weapon.
            if (PlayerInfoManager.Instance.IsFeaturePlaying)
            {
                if (PlayerInfoManager.Instance.FeaturePlayType == 3 || PlayerInfoManager.Instance.FeaturePlayType == 4) {
                    if (!string.IsNullOrEmpty(m_WeaponSystem.PlayingFeatureID))
                    {
                        m_FeatureHandler.End(m_WeaponSystem.PlayingFeatureID);
                        m_WeaponSystem.ReleaseFeatureWeapon();
                    }
                }
            }
        }
        else {
            ShowNetworkTimeout();
        }
        FaFaFaSendLog(code);
	}

	// error log send to faFaFa--
	void FaFaFaSendLog(int code) {
		// The logged string is the error type number, then 800, then the ErrorInfo's code, the
		// last two padded to three digits; if that code is 901, the string ends in "800901". It is
		// logged and shown only when the same string was not logged in the last 60 seconds.
		if (code < 0)
		{
			code += FORMAT_TO_FAFAFA_LOG;
		}
        ErrorInfo error = new ErrorInfo(ErrorType.OCEAN_KING, code, null, CMD.OCEAN_KING);
		string errorCode = string.Format( "{0}{1:000}{2:000}" , (int)error.m_ErrorType , 800 , error.m_iErrorCode);
		bool canResend = isErrorLogCanSend(errorCode);
		if(canResend)
		{
			AddErrorLogToKeepDic(errorCode);
			LogCtrl.Instance.AddErrorLog(Convert.ToInt32(errorCode));
			LogCtrl.Instance.SendDisplayErrorLogToParner(errorCode);
		}
	}

	void CheckErrorLogKeepDicIsInit()
	{
		if(m_ErrorCodeKeepDic == null)
		{
			m_ErrorCodeKeepDic = new Dictionary<string , float>(); 
		}
	}

	/// <summary>
	/// True for an unseen code or one logged at least 60 seconds ago; a code logged at 10 seconds
	/// is blocked until Time.time reaches 70.
	/// </summary>
	bool isErrorLogCanSend(string _sCode){
		CheckErrorLogKeepDicIsInit();
		bool isCanSend = false;
		float curTime = Time.time;
		if(m_ErrorCodeKeepDic.ContainsKey(_sCode)){
			if(m_ErrorCodeKeepDic[_sCode] + m_ErrorResendInterval > curTime){
				
				isCanSend = false;
			}
			else{
				isCanSend =  true;
			}
			
		}
		else{
			isCanSend =  true;
		}
		return isCanSend;
	}

	/// <summary>
	/// Stamps the code with the current Time.time, adding a new entry or refreshing the existing
	/// one.
	/// </summary>
	void AddErrorLogToKeepDic(string _sCode){
		CheckErrorLogKeepDicIsInit();
		if(m_ErrorCodeKeepDic.ContainsKey(_sCode))
		{
			ReflashErrorLogFormKeepDic(_sCode);
		}
		else{
			float timeNow = Time.time; 
			m_ErrorCodeKeepDic.Add(_sCode , timeNow);
		}
	}


	bool RemoveErrorLogFromKeepDic(string _sCode){
		CheckErrorLogKeepDicIsInit();
		if(m_ErrorCodeKeepDic.ContainsKey(_sCode))
		{
			m_ErrorCodeKeepDic.Remove(_sCode);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns false without adding anything when the code is absent.
	/// </summary>
	bool ReflashErrorLogFormKeepDic(string _sCode){
		CheckErrorLogKeepDicIsInit();
		if(m_ErrorCodeKeepDic.ContainsKey(_sCode))
		{
			m_ErrorCodeKeepDic[_sCode] =  Time.time;
			return true;
		}
		return false;
	}

	void CleanErrorLogKeepDic(){
		if(m_ErrorCodeKeepDic != null)
		{
			m_ErrorCodeKeepDic.Clear();
			m_ErrorCodeKeepDic = null;
		}
	}

	void WifiWeakWarning(bool active) {
		if (m_WarningWifiObj.activeSelf != active) {
			m_WarningWifiObj.SetActive(active);
		}
	}

    /// <summary>
    /// Error 901 uses this to clear the timeout flag after the delay and hide the weak-network
    /// icon; if 901 repeats, the delay that finishes first clears the flag.
    /// </summary>
    IEnumerator DelayResetFlag(float fDelayTime, bool bFlag) {
     	yield return new WaitForSeconds(fDelayTime);
		m_bIsCmdTimeOutFlag = bFlag;
		WifiWeakWarning(false);
	}

	void Loading(bool active) {
		if (m_LoadingPage.activeSelf != active) {
			m_LoadingPage.SetActive(active);
		}
	}

	/// <summary>
	/// Affects only the first child label named "title", inactive ones included. Showing also turns
	/// the loading page on and writes the localized "Preparing Scene" text, while hiding leaves the
	/// page itself as it is.
	/// </summary>
	void ShowLoadingTip(bool active) {
		if (active) {
			if (!m_LoadingPage.activeSelf) {m_LoadingPage.SetActive(true);}
            UILabel [] allLabels = m_LoadingPage.GetComponentsInChildren<UILabel>(true);
            for (int i = 0; i < allLabels.Length; i++) {
                if (allLabels[i].name == "title") {
					string strTitle = OceanKingMultLang.Instance.GetString("Preparing Scene");
                    allLabels[i].text = strTitle;
                    allLabels[i].gameObject.SetActive(true);
                    break;
                }
			}
		} else {
            UILabel [] allLabels = m_LoadingPage.GetComponentsInChildren<UILabel>(true);
            for (int i = 0; i < allLabels.Length; i++) {
                if (allLabels[i].name == "title") {
                    allLabels[i].gameObject.SetActive(false);
                    break;
                }
            }
		}
	}

	/// <summary>
	/// Cancels first, so starting twice never leaves two repeating checks; starting also resets the
	/// timer and then checks once a second after a one-second delay.
	/// </summary>
	void FishMonitor(bool start) {
		if (!start) {
			CancelInvoke("WatchFishInvoke");
		} else {
			CancelInvoke("WatchFishInvoke");
            m_WatchFishTimer.Reset();
			InvokeRepeating("WatchFishInvoke", 1f, 1f);
		}
	}

    /// <summary>
    /// Twenty seconds without a fish creation shows the reconnect page and stops the checks.
    /// </summary>
    void WatchFishInvoke() {
        if (m_WatchFishTimer.IsAbove(20f, false))
        {
            Debug.Log("Fish not Create over 20 sec");
            Reconnect(true, string.Empty);
            FishMonitor(false);
        }
    }

	/// <summary>
	/// Starting while already waiting only restarts the timer; an actual change starts or cancels
	/// the 0.1-second checks.
	/// </summary>
	void ActiveWaitingInvoke(bool active) {
        Debug.Log("ActiveWaitingInvoke:" + active);
		if (m_bIsWaiting == active) {
			if (active) {
				m_WatingTimer.Reset();
			}
		} else {
			m_bIsWaiting = active;
			if (active) {
				m_WatingTimer.Reset();
				InvokeRepeating("StartWaitingInvoke", 0.1f, 0.1f);
			} else {
				CancelInvoke("StartWaitingInvoke");
			}
		}
	}

    /// <summary>
    /// Shows the reconnect page once m_fStartWaitingTime seconds pass without
    /// ActiveWaitingInvoke(false), for instance when a game-info or exit reply never arrives.
    /// </summary>
    void StartWaitingInvoke() {
        if (m_WatingTimer.IsAbove(m_fStartWaitingTime, false))
        {
            Debug.Log("Waiting:" + m_fStartWaitingTime);
            Reconnect(true, string.Empty);
            CancelInvoke("StartWaitingInvoke");
        }
    }

    /// <summary>
    /// Showing the page hides any open message window. The message is looked up among the localized
    /// strings, used unchanged when there is no translation, and written to every label named
    /// "title"; an empty message keeps the old title. Showing also hides loading and stops the wait
    /// timer, while active false only hides the page.
    /// </summary>
    void Reconnect(bool active, string msg = "") {
        if (m_ReConnectPage.activeSelf != active) {
            m_ReConnectPage.SetActive(active);
        }
        
        if (active) {
			//show re connect
			m_MsgPage.SetActive(false);
			if (!string.IsNullOrEmpty(msg)) {
				UILabel [] allLabels = m_ReConnectPage.GetComponentsInChildren<UILabel>();
				if(allLabels != null)
				{
					string strMsg = OceanKingMultLang.Instance.GetString(msg);
					if(!string.IsNullOrEmpty(strMsg))
					{
						for (int i = 0; i < allLabels.Length; i++) {
							if (allLabels[i].name == "title") {
								allLabels[i].text = strMsg;
							}
						}
					}
					else{
						for (int i = 0; i < allLabels.Length; i++) {
							if (allLabels[i].name == "title") {
								allLabels[i].text = msg;
							}
						}
					}
				}
			}

      Loading(false);
	  ActiveWaitingInvoke(false);
        }
    }

    /// <summary>
    /// Expects the text under data.msg, with optional gap_time that defaults to -1; missing data, a
    /// missing message or a missing scene module drops the marquee.
    /// </summary>
    void ShowMarquee(JSON jsonData)
    {
        if (jsonData == null) return;
        JSON data = jsonData.ToJSON("data");
        if (data == null || !data.fields.ContainsKey("msg") || OceanKingSceneModule.Instance == null) return;

        float gapTime = data.fields.ContainsKey("gap_time") ? data.ToFloat("gap_time") : -1;
        OceanKingSceneModule.Instance.AddServerBrocastMsg(data.ToString("msg"), gapTime);
    }

    void ShowSceneAlarm(int id) {
        Debug.LogError("ShowSceneAlarm : " + id);
	}

    public void SwitchVoiceDialog(bool _isPlaySound) {
        OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._02_betswitch, 1f, false);
        m_FishMaintainer.SwitchVoiceDialog(_isPlaySound);
    }

    /// <summary>
    /// The option menu and the player control get the same auto-close interval before their
    /// tutorials start.
    /// </summary>
    void SetTutorialAutoCloseInterval()
    {
        m_UIOption.SetTutorialAutoCloseInterval(TutorialAutoCloseInterval);
        m_UIOption.StartTutorial();
        m_OceanKing_UIPlayerControl.SetTutorialAutoCloseInterval(TutorialAutoCloseInterval);
        m_OceanKing_UIPlayerControl.StartTutorial();
    }

    /// <summary>
    /// Only a pause with the store open matters. Assigning null clears every subscriber to the
    /// static logout and error events, not just this handler's, so neither can fire while the app
    /// is away; auto play is unlocked and the fish watchdog stops. On resume, a flagged pause
    /// starts the rebuild.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if(pause == true)
        {
            if(m_bIsBuyOpen == true)
            {
                ArkSystem_Handler.SocketLogoutCallbackEvent = null;
                ArkSystem_Handler.ServerReturnErrorEvent = null;
                m_OceanKing_UIPlayerControl.UnLockAutoPlay();
                FishMonitor(false);
                if(m_bIsBuyCoinAfterProccess == false)
                {
                    m_bNeedProccessAfterPause = true;
                }
            }
        }
        else
        {
            if( m_bNeedProccessAfterPause == true)
            {
                m_bNeedProccessAfterPause = false;
                m_bIsBuyCoinAfterProccess = true;
                ShowLoadingTip(true);
                // Keeps the current bet, so the new game-info request restores it instead of the
                // lobby's initial bet.
                m_PlayerInfoManager.m_iInitBet = m_PlayerInfoManager.m_iPlayerBet;
                StartCoroutine(BuyCoinAfterProccess());
            }
        }
    }

    /// <summary>
    /// Rebuilds the session after a pause. It clears the login flags, settles credit and waits a
    /// second if still connected, closes the socket, and clears seats, queues, fish, features,
    /// weapons, live bullets, sounds, scores and drops. After the store closes, it unregisters
    /// every event, waits a second, reconnects with fresh login, error and shutdown subscriptions
    /// and asks for game info with the kept bet; GetGameInfoCallback then restarts play.
    /// </summary>
    IEnumerator BuyCoinAfterProccess()
    {
        bool bIsCloseSocket = false;
        m_bIsGetGameInfo = false;
        m_bIsRequestLogin = false;
        m_bIsLogin = false;
        m_bEnableShoot = false;
        m_IsRefreshing = false;

        // bIsCloseSocket makes the teardown run once while the loop keeps polling m_bIsBuyOpen
        // each frame.
        while(true)
        {
            if(bIsCloseSocket == false)
            {
                bIsCloseSocket = true;
                if(m_ArkSystemHandler.IsSocketConnected == true)
                {
                    m_ArkSystemHandler.ResolveFishCoinRequestNoCallback(m_PlayerInfoManager.m_dCredit);
                    yield return new WaitForSeconds(1);
                }
				m_ArkSystemHandler.CloseSocketConnect();

                m_PlayerInfoManager.CloseAllSeat();
                m_FishsQueue.Clear();
                m_ShootQueue.Clear();
                m_HitQueue.Clear();
                m_FishMaintainer.ResetFishData();
                m_FeatureHandler.ResetFeatureData();
                m_WeaponSystem.ResetInitialize();
                if(m_sLiveBulletDic != null) m_sLiveBulletDic.Clear();
                OceanKing_AudioManager.Instance.StopAllSound();
                OceanKing_CoinNumHandler.Instance.DespawnAllCountingScore();
                OceanKing_DropItemSystem.Instance.DespawnAll();
            }

            if (!m_bIsBuyOpen)
            {
	            UnRegisterStaticDelegateEvent();
                yield return new WaitForSeconds(1);

                // m_bIsRequestLogin was cleared at the start of this coroutine, so the connect
                // runs here once.
                if (m_bIsRequestLogin == false)
                {
                    m_bIsRequestLogin = true;
                    Debug.LogWarning("ArkConnect start,TIME:"+Time.timeSinceLevelLoad.ToString());
                    ArkSystem_Handler.SocketLoginCallback += SocketLogin;
                    ArkSystem_Handler.ServerReturnErrorEvent += ServerReturnErrorEvent;
                    ArkSystem_Handler.ShutdownEvent += ShutdownEventReceived;
                    m_ArkSystemHandler.ArkConnect();
                    yield return null;
                }

                // Same wait as in AsyncSetup; m_bIsLogin stays false until GetGameInfoCallback, so
                // the queue coroutines do not run meanwhile.
                while (m_bIsGetGameInfo == false)
                {
                    if (m_ArkSystemHandler.IsSocketConnected && m_FishMaintainer.FinishedSetup)
                    {
                        Debug.LogWarning("ArkConnect end,TIME:"+Time.timeSinceLevelLoad.ToString());

                        m_bIsGetGameInfo = true;
                        ArkSystem_Handler.SocketLogoutCallbackEvent += SocketLogoutCallbackEvent;
                        m_ArkSystemHandler.ReceivedGameInfoCallback += GetGameInfoCallback;
                        m_ArkSystemHandler.GetGameInfo(0, m_strLangs, m_PlayerInfoManager.m_iInitBet);
                        ActiveWaitingInvoke(true);
                    }
                    
                    yield return null;
                }
                // Clearing the flag lets a later pause with the store open schedule another
                // rebuild.
                m_bIsBuyCoinAfterProccess = false;
                yield break;
            }
            yield return null;
        }
    }
}
