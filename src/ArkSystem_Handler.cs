/*
 * Connects the game scenes to a table socket server. It logs in through an ArkClient, reusing
 * NetCnct's client when that one is already logged in, then opens an ArkSocketClient with
 * tableFastJoin. From then on it turns game actions into socket commands, and turns server JSON
 * back into typed delegate calls. Replies and server pushes both enter through onSocketMsg: "ret"
 * messages are routed through m_retCallback and "cmd" messages through m_cmdCallback, while each
 * request also hands its own callback to sendCmd. ArkConnect must run first, since it fills both
 * routing tables and starts the login chain that ends in onSocketConnected.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Ark;

/// <summary>
/// A single scene component, reached through Instance, that carries all fish-table server traffic.
/// Subscribers must attach to its delegate fields before the matching request reply or push
/// arrives, or the data is dropped.
/// </summary>
public class ArkSystem_Handler : MonoBehaviour {
	/// <summary>
	/// A default of -1 marks a value the enter_game reply did not contain. EnterGameInfoCallback
	/// keeps -1, and 0.2 for the two dialog chances, whenever the key is absent.
	/// </summary>
	public delegate void GetGameInfoDelegate(string sTableID, string sPlayerUserID, int iPlayerSeatID, JSON[] table_player_info, int iBackgroud, int[] iBetOptions, float fShootGap = -1f, float fAutoCloseSettingPageInterval = -1f, float fDialogShowChance = 0.2f, float fDialogHitChance = 0.2f, float f2HitRate = -1f, float f3HitRate = -1f);
	/// <summary>
	/// Declared as an event, so outside code can only add or remove handlers. Most handlers below
	/// are plain public delegate fields instead, where an outside assignment with = replaces every
	/// handler already attached.
	/// </summary>
	public event GetGameInfoDelegate ReceivedGameInfoCallback;

	public delegate void CreateFishDelegate(int fish_id, int fish_type, int feature, int feature_position, float x, float y, float o, int fish_num, int fish_array, int iBackgroud);
	public CreateFishDelegate CreateFishHandler;

	/// <summary>
	/// iSeatID stays -1 for this client's own hit results and carries the shooter's seat for hits
	/// forwarded from another player.
	/// </summary>
	public delegate void HitFishRequestCallbackDelegate(double dFishCredit, string strBulletID, OceanKing.DieFishData[] dieFishList, int iBet, int iSeatID = -1);
	public HitFishRequestCallbackDelegate HitFishRequestCallback;

	/// <summary>
	/// ShootRequestCallback always passes -1 as iSeatID and the request's round-trip costTimeMS as
	/// dResponseTime.
	/// </summary>
	public delegate void ShootRequestCallbackDelegate(int iMouseX, int iMouseY, int iBulletType, string strBulletID, double dFishCredit, int iBet, int iSeatID, double dResponseTime);
	public ShootRequestCallbackDelegate ShootRequestCallbackEvent;

	public delegate void FeatureShootRequestCallbackDelegate(int iFeatureType, string strFeatureID, int iOdds, int iMouseX = 0, int iMouseY = 0);
	public FeatureShootRequestCallbackDelegate FeatureShootRequestCallbackEvent;

	public delegate void FeatureHitRequestCallbackDelegate(double dFishCredit, string sFeatureID, OceanKing.DieFishData[] dieFishArray, int stage);
	public FeatureHitRequestCallbackDelegate FeatureHitRequestCallbackEvent;

	public delegate void BuyCoinRequestCallback(double nFishCoin);
	public BuyCoinRequestCallback ReserveCoinRequestCallbackEvent;

	public delegate void GetFishCoinInfoRequestCallback(double[] credits, double[] fish_coins);
	public GetFishCoinInfoRequestCallback GetFishCoinInfoRequestCallbackEvent;

	public delegate void GetBalanceRequestCallback(double credits, float reserve_percent_setting);
	public GetBalanceRequestCallback GetBalanceRequestCallbackEvent;

	public delegate void SocketLoginDelegate(int iPlayerID);
	/// <summary>
	/// Static, so its handlers outlive any single handler instance until OnDestroy sets it to null.
	/// </summary>
	public static SocketLoginDelegate SocketLoginCallback = null;

	public delegate void ResolveFishCoinRequestCallback(JSON resultData);
	public ResolveFishCoinRequestCallback ResolveFishCoinCallbackEvent;

	public delegate void SocketLogoutCallback();
	public static SocketLogoutCallback SocketLogoutCallbackEvent;

	/// <summary>
	/// Values 0 to 7 and the negative codes match the status numbers read from server replies. The
	/// 9xx codes are errorCode values or local failures passed to SocketServerReturnError, and
	/// ShootRequestCallback compares 901 directly as the request timeout.
	/// </summary>
	public enum FishStatusCode {
		GAME_IS_PLAYING = -5,
		VERSION_NOT_MATCH = -4,
		INVALID_CMD_FORMAT = -3,
		EXCEPTION = -2,
		ERROR = -1,
		OK = 0,
		INVALID_FISH = 1,
		INVALID_BULLET = 2,
		BALANCE_NOT_ENOUGH = 3,
		INVALID_FEATURE_ID = 4,
		FEATURE_FIRED = 5,
		FEATURE_NOT_FIRED = 6,
		BULLET_ID_EXIST = 7,
		TIME_OUT = 901,
		GET_KEY_FAIL = 902,
		SOCKET_LOGIN_FAIL = 903,
		ENTER_GAME_FAIL = 904,
		GET_RESERVE_FISH_COIN_INFO_FAIL = 905,
		RESERVE_FISH_COIN_FAIL = 906,
		SOCKET_LOGOUT = 907,
		SOCKET_DISCONNECT = 908,
		GET_BALANCE_FAIL = 909,
	}

	public delegate void ServerReturnError(int code, string msg = "");
	/// <summary>
	/// Static sink for every error that SocketServerReturnError does not filter out. The code is
	/// the int value of a FishStatusCode or a raw server status number.
	/// </summary>
	public static ServerReturnError ServerReturnErrorEvent;

	/// <summary>
	/// Set true only by the success branches of onSocketConnected. Failures, onSocketClose and
	/// CloseSocketConnect set it back to false.
	/// </summary>
	[HideInInspector]
	public bool IsSocketConnected = false;
	/// <summary>
	/// Set after the game server LOGIN succeeds, or when NetCnct already holds a logged-in client.
	/// ConnectSocket refuses to run while it is false.
	/// </summary>
	[HideInInspector]
	public bool IsGameServerLogin = false;
	public delegate void ShutdownDelegate(float time);
	public static ShutdownDelegate ShutdownEvent;

	/// <summary>
	/// Raised by an enter_game message in its "fw" form, which carries the full table_player_info
	/// after another player sits down.
	/// </summary>
	public event OtherPlayerJoinTableDelegate OtherPlayerJoinTableEvent;
	public delegate void OtherPlayerJoinTableDelegate(JSON[] table_player_info);

	/// <summary>
	/// Raised by the exit_game push, with the seat number the player left.
	/// </summary>
	public event OtherPlayerLevelTableDelegate OtherPlayerLeaveTableEvent;
	public delegate void OtherPlayerLevelTableDelegate(int seat);

	public delegate void AsyncCreateFishDelegate(JSON[] fishData);
	public AsyncCreateFishDelegate AsyncCreateFishHandler;

	public delegate void AsyncShootDelegate(JSON fishData);
	public AsyncShootDelegate AsyncShootCallbackEvent;

	public delegate void AsyncBackgroundDelegate(int backgroundIndex);
	public AsyncBackgroundDelegate AsyncBackgroundHandler;

	public delegate void SyncServerDataEventDelegate(double diffCoin);
	public SyncServerDataEventDelegate SyncServerDataHandler;

	public delegate void AsyncHitDelegate(JSON fishData);
	public AsyncHitDelegate AsyncHitCallbackEvent;

	public delegate void Marquee(JSON fishData);
	public Marquee MarqueeCallbackEvent;

	public delegate void GetPersonalInfoDelegate(JSON data);
	public GetPersonalInfoDelegate GetPersonalInfoCallbackEvent;

	public delegate void GetJackpotWinnerDelegate(JSON data);
	public GetJackpotWinnerDelegate GetJackpotWinnerCallbackEvent;

	public delegate void ReceiveJackpotWinInfoDelegate(JSON data);
	public ReceiveJackpotWinInfoDelegate ReceiveJackpotWinInfoCallbackEvent;

	public delegate void ReceiveJackpotPoolUpdateDelegate(JSON data);
	public ReceiveJackpotPoolUpdateDelegate ReceiveJackpotPoolUpdateCallbackEvent;

	public delegate void GetUserDisplayDelegate(JSON data);
	public GetUserDisplayDelegate GetUserDisplayCallbackEvent;

	private string ServerUrl;
	private Ark.ArkClient arkclient;
	private static ArkSystem_Handler instance;
	private Ark.ArkSocketClient m_socketclient;
	/// <summary>
	/// Holds the latest successful round-trip time in milliseconds. Shoot and hit replies also keep
	/// their own copies in the fields below.
	/// </summary>
	private double fAvgResponseTime;
	private double fLastReponseTime;
	private double fShootResponseTime;
	private double fHitReponseTime;
	/// <summary>
	/// Counts reconnect attempts after connect failures that carry no reason. ArkConnect and every
	/// successful connect reset it to 0.
	/// </summary>
	private int m_iRetrySocketConnect;
	/// <summary>
	/// Counts consecutive shoot timeouts (errorCode 901). Any successful shoot reply sets it back
	/// to 0, and CheckTimeout also reads and bumps it.
	/// </summary>
	private int m_TimeoutCount;
	/// <summary>
	/// Server pushes, keyed by the message's "cmd" field and filled in ArkConnect.
	/// </summary>
	private SortedDictionary<string, Ark.ArkSocketClient.CallBackSocketWithError> m_cmdCallback = new SortedDictionary<string, Ark.ArkSocketClient.CallBackSocketWithError>();
	/// <summary>
	/// Replies, keyed by the message's "ret" field. SortedDictionary.Add throws ArgumentException
	/// on a key already present, so both tables must be emptied before ArkConnect runs again;
	/// CloseSocketConnect empties them.
	/// </summary>
	private SortedDictionary<string, Ark.ArkSocketClient.CallBackSocketWithError> m_retCallback = new SortedDictionary<string, Ark.ArkSocketClient.CallBackSocketWithError>();
	/// <summary>
	/// Seconds between the echo commands sent from FixedUpdate; a value of 0 or less turns the echo
	/// off.
	/// </summary>
	private float m_KeepGameServerAlive = 300f;
	/// <summary>
	/// Request timeout and keep-alive timeout in milliseconds, both handed to the ArkSocketClient
	/// constructor in ConnectSocket.
	/// </summary>
	private int m_iReqTimeoutMS = 3000;
	private int m_iAliveTimeoutMS = 5000;
	/// <summary>
	/// With a limit of 2, a connect that keeps failing without a reason is tried three times in all
	/// before SOCKET_LOGIN_FAIL is reported.
	/// </summary>
	private readonly int m_iRetrySocketConnectMaxCnt = 2;
	private string m_FishScriptName = string.Empty;
	private NetCnct m_NetCnct = NetCnct.Instance;
	private LogCtrl m_LogCtrl = LogCtrl.Instance;
	private Timer m_TimeoutTimer = new Timer();
	private Timer m_KeepGameServerAliveTimer = new Timer();

	public static ArkSystem_Handler Instance {
		get {
			// Looks up the scene object named ArkSystemHandler on first use. If no such object
			// exists, GameObject.Find returns null and the GetComponent call throws
			// NullReferenceException. Start and OnDestroy set and clear the cached instance.
			if (instance == null) {
				instance = GameObject.Find ("ArkSystemHandler").GetComponent<ArkSystem_Handler> ();
			}
			return instance;
		}
	}

	/// <summary>
	/// Detaches every subscriber, including the static delegates that would otherwise keep
	/// references to destroyed objects. It then closes a live socket and drops both routing tables,
	/// so onSocketMsg finds no handler for any late message.
	/// </summary>
	void OnDestroy(){
		GetUserDisplayCallbackEvent = null;
		ReceiveJackpotPoolUpdateCallbackEvent = null;
		ReceiveJackpotWinInfoCallbackEvent = null;
		GetJackpotWinnerCallbackEvent = null;
		GetPersonalInfoCallbackEvent = null;
		MarqueeCallbackEvent = null;
		AsyncHitCallbackEvent = null;
		AsyncShootCallbackEvent = null;
		AsyncCreateFishHandler = null;
		ReceivedGameInfoCallback = null;
		SocketLoginCallback = null;
		CreateFishHandler = null;
		HitFishRequestCallback = null;
		ShootRequestCallbackEvent = null;
		ReserveCoinRequestCallbackEvent = null;
		GetFishCoinInfoRequestCallbackEvent = null;
		ResolveFishCoinCallbackEvent = null;
		SocketLogoutCallbackEvent = null;
		ServerReturnErrorEvent = null; 
		OtherPlayerJoinTableEvent = null;
		OtherPlayerLeaveTableEvent = null;
		FeatureShootRequestCallbackEvent = null;
		FeatureHitRequestCallbackEvent = null;
		ShutdownEvent = null;
		if (m_socketclient != null && m_socketclient.IsConnected) {
			m_socketclient.closeSocket ();
		}
		m_socketclient = null;
		arkclient = null;
		instance = null;
		if(m_cmdCallback != null) {
			m_cmdCallback.Clear ();
			m_cmdCallback = null;
		}
		
		if(m_retCallback != null) {
			m_retCallback.Clear ();
			m_retCallback = null;
		}
		AsyncBackgroundHandler = null;
		SyncServerDataHandler = null;

		// Stops the repeating duration report that onSocketConnected started.
		CancelInvoke ("SendCmdDuration");
	}
	/// <summary>
	/// Zeroes the keep-alive timer and the delay counter kept in LogCtrl. The socket flag stays
	/// false until onSocketConnected succeeds.
	/// </summary>
	void Start() {
		instance = this;
		m_KeepGameServerAliveTimer.Reset ();
		IsSocketConnected = false;
		this.m_LogCtrl.FishDelayTimes = 0;
	}
	/// <summary>
	/// Registers the push and reply handlers, then picks one of three ways in. Call it once per
	/// connection, because the tables reject duplicate keys.
	/// </summary>
	public void ArkConnect() {
		// new_fish, exit_game, shutdown, marquee, sync, win_jp and jp_pool arrive as unrequested
		// pushes carrying a "cmd" field.
		m_cmdCallback.Add ("new_fish", new Ark.ArkSocketClient.CallBackSocketWithError (CreateFish));
		m_cmdCallback.Add ("exit_game", new Ark.ArkSocketClient.CallBackSocketWithError (ReceivePlayerLeave));
		m_cmdCallback.Add ("shutdown", new Ark.ArkSocketClient.CallBackSocketWithError(ShutdownEventReceived));
		m_cmdCallback.Add ("marquee", new Ark.ArkSocketClient.CallBackSocketWithError(MarqueeReceived));
		m_cmdCallback.Add ("sync", new Ark.ArkSocketClient.CallBackSocketWithError(SyncServerData));
		m_cmdCallback.Add("win_jp", new Ark.ArkSocketClient.CallBackSocketWithError(ReceivedJackpotWinInfo));
		m_cmdCallback.Add("jp_pool", new Ark.ArkSocketClient.CallBackSocketWithError(ReceivedJackpotPoolUpdate));

		// The handlers for this client's own replies are also passed as per-request callbacks by
		// their senders, so a reply can reach them either way.
		m_retCallback.Add ("shoot", new Ark.ArkSocketClient.CallBackSocketWithError (ShootRequestCallback));
		m_retCallback.Add ("hit", new Ark.ArkSocketClient.CallBackSocketWithError (HitRequestCallback));
		m_retCallback.Add ("enter_game", new Ark.ArkSocketClient.CallBackSocketWithError (EnterGameInfoCallback));
		m_retCallback.Add ("feature_shoot", new Ark.ArkSocketClient.CallBackSocketWithError(FeatureShootRequestCallback));
		m_retCallback.Add ("feature_hit", new Ark.ArkSocketClient.CallBackSocketWithError(FeatureHitRequestCallback));
		this.m_iRetrySocketConnect = 0;
		// Path one: this handler is already logged in, so only the socket is opened. Path two:
		// borrow NetCnct's logged-in ArkClient and skip both login steps. Path three: a fresh
		// ArkClient runs device login, then game server LOGIN, then ConnectSocket.
		if (IsGameServerLogin && arkclient != null) {
			ConnectSocket ();
		}else if (m_NetCnct!=null && m_NetCnct.ArkClient != null && m_NetCnct.IsLogin) {
			this.arkclient = m_NetCnct.ArkClient;
			this.IsGameServerLogin = true;
            ConnectSocket();
		}else {
			arkclient = new Ark.ArkClient ();
			ArkLogin ();
		}
	}

	#region ArkLogin
	// ARK登入
	private void ArkLogin() {
		// Starts the chain DeviceLogincallback, GameServerLogin, GameServerLoginCallback and
		// finally ConnectSocket, each step running only if the one before succeeds.
		arkclient.Login(DeviceLogincallback,ServerUrl,Ark.ArkClient.LoginType.Device);
	}
	private void DeviceLogincallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData){
		if (status != Ark.ArkClient.ResultStatus.SUCCESS) {
			Debug.LogError("裝置登入失敗 從這實作失敗後的動作    arkType=" + arkType + " arkStatus=" + status.ToString() + " error=" + (www != null ? www.error : "www null"));
			// A device login failure is reported as -1 (ERROR), not as SOCKET_LOGIN_FAIL like the
			// later login steps.
			this.SocketServerReturnError(-1);
		}else{
			Debug.Log("[SocketClientLog] 裝置登入成功");
			GameServerLogin ();
		}
	}
	/// <summary>
	/// 登入game伺服器
	/// </summary>
	private void GameServerLogin() {
		// Builds the LOGIN payload from fixed device fields plus the device id. LogCtrl then adds
		// its session fields before the command goes out under the "game" system.
		JSON install_source = new JSON ();
		string installSource = string.Empty;
		install_source["install_source"] =installSource;
		install_source["install_date"] = 0;
		install_source["dev_country"] = "TW";
		install_source["dev_lang"] = "en";
		install_source["app_lang"] = "en";
		install_source["dev_token"] = string.Empty;
		install_source["device_id"] = Ark.ArkUtility.MacIDFV;
		install_source["device_type"] = "1";
		install_source = LogCtrl.Instance.AddSessionActiveData (install_source);
		arkclient.SendCmd ("game", "LOGIN", install_source, GameServerLoginCallback,"1");
	}
	private void GameServerLoginCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
	{
		if(status != Ark.ArkClient.ResultStatus.SUCCESS)
		{
			Debug.LogError ("GameServer登入失敗 從這實作失敗後的動作  arkStatus=" + status.ToString()+ " error=" + (www!=null? www.error : "www null"));
			this.SocketServerReturnError((int)FishStatusCode.SOCKET_LOGIN_FAIL);
		}else{
			Debug.Log ("CmdLoginCallback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " arkData=" + cmdData.serialized + " sn=" + sSN);
			// The flag must be set before ConnectSocket runs, because ConnectSocket checks it and
			// otherwise reports SOCKET_LOGIN_FAIL.
			this.IsGameServerLogin = true;
			ConnectSocket();
			Debug.Log ("GameServer登入 登入成功");
		}
	}
	#endregion

	#region  socketserver連線
	//送出第一次登入資料
	void sendCreateAccount(){
		// Tags the log API with AutoId first. Once the server accepts the account-create log, the
		// callback switches the id to ArkId and starts the log scheduler.
		Ark.ArkLog.API.Inst.SetUserId(arkclient.AutoId);

		JSON createData = Ark.ArkLog.API.Inst.GetAccountCreateData(Ark.ArkLog.GetOpenType(arkclient.FromType),
			arkclient.FromId, string.Empty, string.Empty, Ark.ArkLog.Gender.Unknown, 19000101, null);

		arkclient.SendCmd("log","send_account_create",createData,sendCreateAccountCallback);
		arkclient.SavePlayerData ();
	}

	//第一次登入資料callback
	void sendCreateAccountCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
	{
		if(status != Ark.ArkClient.ResultStatus.SUCCESS)
		{
			Debug.LogError("sendCreateAccountCallback callback: arkType="+arkType+" arkStatus="+status.ToString()+" error="+(www!=null? www.error : "www null")) ;
			this.SocketServerReturnError((int)FishStatusCode.SOCKET_LOGIN_FAIL);
			return ;
		}
		Ark.ArkLog.Inst.StartSendSchduler(arkclient,300,5,true);
		Ark.ArkLog.API.Inst.SetUserId(arkclient.ArkId);
	}

	//開啟socketserver 開連線
	public void ConnectSocket(){
		// Precondition: game server login has succeeded and an ArkClient exists. This method is
		// called directly, and also later through Invoke from RetryConnect.
		if (!this.IsGameServerLogin || arkclient == null) {
			Debug.LogError ("ArkSystem_Handler GameServer NOT Login");
			this.SocketServerReturnError((int)FishStatusCode.SOCKET_LOGIN_FAIL, "Game Server Not Login");
			return;
		}
		try {
				// A new socket client replaces any previous one. tableFastJoin later reports
				// through onSocketConnected, then through onSocketMsg for each message and
				// onSocketClose when the link drops. An exception from the constructor or the join
				// is reported as SOCKET_LOGIN_FAIL, with no retry.
				m_socketclient = new Ark.ArkSocketClient(arkclient, 1024, m_iReqTimeoutMS, m_iAliveTimeoutMS, false);
				m_socketclient.tableFastJoin(onSocketConnected, onSocketMsg, onSocketClose);
		} catch (Exception e) {
			Debug.LogError (e.ToString ());
			this.SocketServerReturnError ((int)FishStatusCode.SOCKET_LOGIN_FAIL);
		}
	}
	// 連線 callback
	void onSocketConnected(Ark.ArkSocketClient client, JSON json)
    {
		// The flag is cleared first, so every failure path below leaves it false; only the success
		// branches set it true.
		this.IsSocketConnected = false;
        // A null client means the join produced no socket. json then holds a data.status (0 counts
        // as success), or a top-level msg giving the reason, or nothing, and only the cases with
        // no reason retry.
        if (client == null)
        { // connect fail. json may be error message
			if(json != null) {
				Debug.LogError ("onSocketConnected received:" + json.serialized);
				JSON data = json.ToJSON("data");
				if(data != null && data.fields.ContainsKey("status")) {
					int status = data.ToInt("status");
					// A status of 0 counts as connected: the flag, the retry counter and the
					// keep-alive timer are set, and the method returns at once.
					if(status == 0) {
						Debug.Log ("onSocketConnected success 1:" + json.serialized);
						m_KeepGameServerAliveTimer.Reset();
						this.IsSocketConnected = true;
						this.m_iRetrySocketConnect = 0;
						return;
					}else {//connect 成功 status有非0的訊息
						Debug.LogError ("onSocketConnected Error 1:有連到server return status not 0");
						string msg = data.ToString("msg");
						// An empty msg is reported without text, so subscribers get the default
						// empty message.
						if(String.IsNullOrEmpty(msg)){
							this.SocketServerReturnError ((int)FishStatusCode.SOCKET_LOGIN_FAIL);
						}else{
							this.SocketServerReturnError ((int)FishStatusCode.SOCKET_LOGIN_FAIL, msg);
						}
					}
				}else if(json.fields.ContainsKey("msg")) { // 連接失敗不是由status判斷
					Debug.LogError ("onSocketConnected Error 2:沒有連到server 有原因");
					string msg = json.ToString("msg");
					if(String.IsNullOrEmpty(msg)){
						this.SocketServerReturnError ((int)FishStatusCode.SOCKET_LOGIN_FAIL);
					}else{
						this.SocketServerReturnError ((int)FishStatusCode.SOCKET_LOGIN_FAIL, msg);
					}
				}else{
					Debug.LogError ("onSocketConnected Error 3:沒有連到server 沒有原因，所以重試");
					//if no data try re connect
					if(this.m_iRetrySocketConnect < m_iRetrySocketConnectMaxCnt) {
						this.m_iRetrySocketConnect++;
						this.RetryConnect();
					}else{
						// return error to UI
						this.SocketServerReturnError ((int)FishStatusCode.SOCKET_LOGIN_FAIL);
					} 
				}
			}else{
				Debug.LogError ("onSocketConnected Error 4:有arkclient，但開連線失敗了沒有json資料，重試");
				//if no data try re connect
				if(this.m_iRetrySocketConnect < m_iRetrySocketConnectMaxCnt) {
					this.m_iRetrySocketConnect++;
					this.RetryConnect();
				}else{
					// return error to UI
					this.SocketServerReturnError ((int)FishStatusCode.SOCKET_LOGIN_FAIL);
				}
			}
        }else{
			// A client that arrives with no json is treated as a broken join and retried under the
			// same limit.
			if(json == null) {
				Debug.LogError ("onSocketConnected Error 5:沒有json資料，壞掉了？重試");
				//if no data try re connect
				if(this.m_iRetrySocketConnect < m_iRetrySocketConnectMaxCnt) {
					this.m_iRetrySocketConnect++;
					this.RetryConnect();
				}else{
					// return error to UI
					this.SocketServerReturnError ((int)FishStatusCode.SOCKET_LOGIN_FAIL);
				} 
			}else{// success
				Debug.Log ("onSocketConnected success 3");
				m_KeepGameServerAliveTimer.Reset();
				this.IsSocketConnected = true;
				this.m_iRetrySocketConnect = 0;
			}
		}
		// After a success with a client, records the server address in LogCtrl. It then starts
		// reporting command durations every LogCtrl gap interval, the first report after 0.1
		// seconds.
		if (this.IsSocketConnected) {
			if (null != client) {
				this.m_LogCtrl.FishServerSite = client.ConnectionIP;
			}
			InvokeRepeating ("SendCmdDuration", 0.1f, this.m_LogCtrl.GetFishDurationGapTime ());
		}
	}
	/// <summary>
	/// InvokeRepeating keeps the interval it was started with. So when LogCtrl reports a changed
	/// gap, the repeat is cancelled and restarted with the new interval.
	/// </summary>
	void SendCmdDuration() {
		this.m_LogCtrl.PolingSendFishCmdDuration ();
		if (this.m_LogCtrl.SetFishDurationGapTime ()) {
			CancelInvoke ("SendCmdDuration");
			InvokeRepeating ("SendCmdDuration", 0.1f, this.m_LogCtrl.GetFishDurationGapTime ());
		}
	}
	/// <summary>
	/// Closes and drops the current socket, then schedules ConnectSocket in 0.5 seconds. Cancelling
	/// first keeps at most one retry pending.
	/// </summary>
	void RetryConnect() {
		if (m_socketclient != null && m_socketclient.IsConnected) {
			m_socketclient.closeSocket();
		}
		m_socketclient = null;
		CancelInvoke("ConnectSocket");
		Invoke("ConnectSocket",0.5f);
	}
	// send command to server
	void SendCmdToSocket(string cmd, object data = null, string sysname = null, Ark.ArkSocketClient.CallBackSocketWithError callback = null) {
		// A command sent while no socket is connected is dropped without calling its callback, so
		// the caller gets neither a reply nor an error.
		if (m_socketclient != null && m_socketclient.IsConnected) {
			m_socketclient.sendCmd(cmd, data, sysname, callback);
		}
	}

	/// <summary>
	/// Starts CheckTimeout by name, so StopCheckTimeout can stop it with the same string.
	/// </summary>
	void StartCheckTimeout() {
		StartCoroutine ("CheckTimeout");
	}
	void StopCheckTimeout() {
		StopCoroutine ("CheckTimeout");
	}
	IEnumerator CheckTimeout() {
		while (true) {
			// The first frame with a zero count starts the timer and bumps the count to 1. After
			// that, SOCKET_DISCONNECT is reported once the count exceeds 3 and Timer.IsAbove
			// reports more than 2 seconds, and the loop ends.
			if (this.m_TimeoutCount == 0) {
				this.m_TimeoutTimer.Reset ();
				this.m_TimeoutCount += 1;
			} else if (this.m_TimeoutTimer.IsAbove (2f, true) && this.m_TimeoutCount > 3) {
				this.SocketServerReturnError (FishStatusCode.SOCKET_DISCONNECT);
				yield break;
			}
			yield return null;
		}
	}
	/// <summary>
	/// 回報送到機台server錯誤
	/// </summary>
	/// <param name="status">Status.</param>
	/// <param name="msg">Message.</param>
	void SocketServerReturnError (FishStatusCode status, string msg = "") {
		// TIME_OUT is counted in LogCtrl and still forwarded. The per-shot statuses listed next
		// are dropped without logging, unlike in the int overload.
		if (FishStatusCode.TIME_OUT == status) {
			this.AddFishDelayTimes ();
		}

		if (FishStatusCode.INVALID_FISH == status || 
			FishStatusCode.INVALID_BULLET == status || 
			FishStatusCode.INVALID_FEATURE_ID == status || 
			FishStatusCode.FEATURE_FIRED == status || 
			FishStatusCode.FEATURE_NOT_FIRED == status || 
			FishStatusCode.BULLET_ID_EXIST == status // 逾時response來的同bullet_id 
		){
			return;
		}
		if (null != ServerReturnErrorEvent) {
			ServerReturnErrorEvent ((int)status, msg);
		}

	}
	/// <summary>
	/// Applies the same filter to raw ints. Example: 901 adds one delay and reaches
	/// ServerReturnErrorEvent as (901, ""); 3 (BALANCE_NOT_ENOUGH) is forwarded; 2 is only logged.
	/// </summary>
	void SocketServerReturnError (int status, string msg = "") {
		if ((int)FishStatusCode.TIME_OUT == status) {
			this.AddFishDelayTimes ();
		}
		//ignore gameserver的失敗 因為無法要求gameserver提供特定error只ignore這些
		if (1 == status || 2 == status || 4 == status || 5 == status || 6 == status || 7 == status){
			Debug.LogError("[ArkSystem_Handler].SocketServerReturnError:" + (FishStatusCode)status) ;
			return;
		}
		if (null != ServerReturnErrorEvent) {
			ServerReturnErrorEvent (status, msg);
		}
	}
	/// <summary>
	/// Entry point for every message the socket delivers. A "ret" field marks a reply and is routed
	/// only when sys is "game"; a "cmd" field marks a push and is routed for sys "game" or "table".
	/// Handlers reached this way get errorCode 0, a null cmd_json and a cost of 0, and names not in
	/// the tables are ignored.
	/// </summary>
	void onSocketMsg(Ark.ArkSocketClient client, JSON json) {
		if (json.fields.ContainsKey ("ret")) { // 這return結果有兩種ret和cmd格式 都要注意
			string retCmd = json.ToString ("ret");
			Ark.ArkSocketClient.CallBackSocketWithError onSocketMsgRet;
			string sysCmd = json.ToString ("sys");
			if (sysCmd != null && sysCmd.Equals ("game")) {
				if (retCmd != null && null != m_retCallback && m_retCallback.TryGetValue (retCmd, out onSocketMsgRet)) {
					onSocketMsgRet (client, json, 0, null, 0);
				}
			}
		} else if (json.fields.ContainsKey ("cmd")) {
			string cmd = json.ToString ("cmd");
			Ark.ArkSocketClient.CallBackSocketWithError onSocketMsgCmd;
			string sysCmd = json.ToString ("sys");
			if (sysCmd != null && sysCmd.Equals("game")){
				if (cmd != null && null != m_cmdCallback && m_cmdCallback.TryGetValue (cmd, out onSocketMsgCmd)) {
					onSocketMsgCmd (client, json, 0, null, 0);
				}
			}else if (sysCmd != null && sysCmd.Equals("table")){//遊戲半途加入新玩家
				if (cmd != null && null != m_cmdCallback && m_cmdCallback.TryGetValue (cmd, out onSocketMsgCmd)) {
					onSocketMsgCmd (client, json, 0, null, 0);
				}
			}
		}
	}
	/// <summary>
	/// Called by the socket client when the link closes. It drops the socket so later sends are
	/// skipped, then tells SocketLogoutCallbackEvent subscribers.
	/// </summary>
	void onSocketClose(Ark.ArkSocketClient client) {
		Debug.Log ("socket throw [onSocketClose]");
		this.IsSocketConnected = false;
		this.m_socketclient = null;
		if (null != SocketLogoutCallbackEvent) {
			SocketLogoutCallbackEvent ();
		}
	}
	#endregion
	#region Handle Logic
	// GetGameInfo 從server拿點數 點數單位，底注選項，timeout倍數，補充殘彈數
	public void GetGameInfo(int refresh, string lang, int initBet) {
		// Sends enter_game with identity, channel, locale, cookie and version. refresh goes as a
		// string and default_bet as the local bet, and the reply lands in EnterGameInfoCallback.
		JSON data = new JSON ();
		string udid = LogCtrl.GetUDID();
		string country = UserData.Instance.m_sCountry;
		int channel = (int)UserData.Instance.m_Channel;
		string dalverex_cookie = this.m_NetCnct.DALVEREXCookie;
		string publish_ver =  DeviceInfo.GameRealVersion ();
		string refreshForServer = refresh.ToString ();
		// When NetCnct holds no cookie, a fixed cookie string is sent in its place.
		if (string.IsNullOrEmpty (dalverex_cookie)) {
			Debug.LogError ("Error igscookie is empty will get enter_game fail status 2");
			dalverex_cookie = "FishGame:FishGame_Shard_2|UserSession:UserSession_Shard_2|HoneyMoonSharding:HoneyMoon_Shard_2|MutexSharding:GameMutex_Shard_1|ResendSharding:Resend_Shard_2";
		}
		data ["udid"] = udid;
		data ["channel"] = channel; // Android or IOS or Amazon/Saudo
		data ["country"] = country; // CN or TW or jp  key
		data ["lang"] = lang;
		data ["dalverex_cookie"] = dalverex_cookie;
		data ["publish_ver"] = publish_ver;
		data ["refresh"] = refreshForServer;
		data ["default_bet"] = initBet; //本機的bet值

		Debug.Log ("enter_game parm :" + data.serialized);
		SendCmdToSocket ("enter_game", data,"game", EnterGameInfoCallback);
	}
	//fishgame收到送去server的GetGameInfo結果
	private void EnterGameInfoCallback(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS) {
		// Handles two reply shapes: "re" answers this client's own enter_game, while "fw" reports
		// another player joining the table.
		if (errorCode != 0) {
			Debug.LogError ("EnterGameInfoCallback Timeout:" + cmd_json.serialized);
			this.SocketServerReturnError (errorCode);
		} else {
			if(json != null) {  
				Debug.LogWarning ("[ArkSystem_Handler].EnterGameInfoCallback data:" + json.serialized);
			}
			JSON data = json.ToJSON ("data");
			if (data.fields.ContainsKey ("re")) {
				JSON re_Info = data.ToJSON ("re");
				int status = re_Info.ToInt ("status");
				if (0 != status) {
					Debug.LogError ("Get GameInfo error : " +re_Info.serialized);
					// A server status of -4 maps to VERSION_NOT_MATCH, and any other non-zero
					// status maps to ENTER_GAME_FAIL.
					if (-4 == status) {
						this.SocketServerReturnError ((int)FishStatusCode.VERSION_NOT_MATCH);
					}else{
						this.SocketServerReturnError ((int)FishStatusCode.ENTER_GAME_FAIL);
					}
					return;
				}
				this.RecordFishCmdDuration (costTimeMS);

				int[] iBetOptions = re_Info.ToArray<int> ("bet_options");
				string sTableID = re_Info.ToString ("table_id");
				string sPlayerUserID = re_Info.ToString ("user_id");
				int[] iBulletOptions = re_Info.ToArray<int> ("bullet_options");
				double balance = re_Info.ToDouble ("balance");
				//解析recover中的資料，做殘彈補充
				bool hasRecover = false;
				if (re_Info.fields.ContainsKey ("recover")) {
					JSON recoverInfo = re_Info.ToJSON ("recover");
					JSON featureInfo = recoverInfo.ToJSON ("feature_info");
					int featureType = featureInfo.ToInt ("feature_type");
					int featureBet = featureInfo.ToInt ("bet");
					hasRecover = true;
				}
				
				// The player's seat is found by matching user_id against table_player_info.
				// Example: a matching entry at seat_id 2 gives iCurrentSeatID 2, while no match
				// leaves -1 and ends in ENTER_GAME_FAIL.
				int iCurrentSeatID = -1;
				JSON[] table_player_infos = re_Info.ToArray<JSON>("table_player_info");
				for (int i = 0; i < table_player_infos.Length; i++) {
					int iSeatID = table_player_infos[i].ToInt("seat_id");
					string sUserID = table_player_infos[i].ToString("user_id");
					if (sPlayerUserID == sUserID) {
						iCurrentSeatID = iSeatID;
						break;
					}
				}
				if (-1 == iCurrentSeatID) {
					Debug.LogError ("Get GameInfo data error. Player id is not in the table player info : " + re_Info.serialized);
					this.SocketServerReturnError ((int)FishStatusCode.ENTER_GAME_FAIL);
					return;
				}

				// Optional keys fall back to these defaults when absent, and the game info
				// delegate receives them unchanged.
				int iBackgroud = 0;
				float shootGap = -1;
				float autoCloseSettingPageInterval = -1;
				float dlgShowChance = 0.2f;
				float dlgHitChance = 0.2f;

				if (re_Info.fields.ContainsKey ("background")) {
					iBackgroud = re_Info.ToInt("background");
				}
				if (re_Info.fields.ContainsKey ("shoot_gap")) {
					shootGap = re_Info.ToFloat ("shoot_gap");
				}
				if (re_Info.fields.ContainsKey ("dlg_show_chance")) {
					dlgShowChance = re_Info.ToFloat ("dlg_show_chance");
				}
				if (re_Info.fields.ContainsKey ("dlg_hit_chance")) {
					dlgHitChance = re_Info.ToFloat ("dlg_hit_chance");
				}
				if (re_Info.fields.ContainsKey ("auto_close_setting_page_interval")) {
					autoCloseSettingPageInterval = re_Info.ToFloat ("auto_close_setting_page_interval");
				}
				//2倍以及3倍中獎率
				float rate2Hit = -1f;
				float rate3Hit = -1f;
				// mul_hit maps the keys "2" and "3" to the double-hit and triple-hit rates;
				// without mul_hit both stay -1.
				if (re_Info.fields.ContainsKey ("mul_hit")) {
					JSON arkMulHit = re_Info.ToJSON ("mul_hit");
					rate2Hit = arkMulHit.ToFloat ("2");
					rate3Hit = arkMulHit.ToFloat ("3");
				}
				if (ReceivedGameInfoCallback != null) {
					ReceivedGameInfoCallback (sTableID, sPlayerUserID, iCurrentSeatID, table_player_infos, iBackgroud, iBetOptions, shootGap, autoCloseSettingPageInterval,dlgShowChance, dlgHitChance, rate2Hit, rate3Hit);
				}
			} else if (data.fields.ContainsKey ("fw")) {
				// A failing fw status is only logged, and no error goes to the UI.
				JSON fw_Info = data.ToJSON ("fw");
				int status = fw_Info.ToInt("status");
				if (0 != status) {
					Debug.LogError ("Get GameInfo error : " +fw_Info.serialized);
					return;
				}
				//取得玩家資訊
				int iCurrentSeatID = fw_Info.ToInt("source_seat_id");
				string sUserID = fw_Info.ToString("user_id");
				JSON[] table_player_infos = fw_Info.ToArray<JSON>("table_player_info");
				// A seat of -1 or a missing player list drops the join notice.
				if (-1 == iCurrentSeatID || null == table_player_infos) {
					Debug.LogError ("[fw]==>Get GameInfo data error. Player id is not in the table player info : " + fw_Info.serialized);
					return;
				}
				if (OtherPlayerJoinTableEvent != null) {
					OtherPlayerJoinTableEvent(table_player_infos);
				}
			}
		}
	}
	
	//玩家離開房間通知
	private void ReceivePlayerLeave(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS) {
		// Push handler for exit_game. A non-zero status is logged and no leave event is raised.
		if (errorCode != 0) {
			Debug.LogError ("ReceivePlayerLeave error:" + cmd_json.serialized);
		}else{
			// 範例 {"s":0,"cmd":"exit_game","data":{"seat_id":3,"status":0,"t":1475898258.952111,"exec_time":5.555152893066406e-05}}
			JSON data = json.ToJSON ("data");
			int status = data.ToInt ("status");
			if (0 != status) {
				Debug.LogError ("Create fish error : " + data.serialized);
				return;
			}
			int seatID = data.ToInt ("seat_id");
			//收到玩家離開通知 通知UI
			if (OtherPlayerLeaveTableEvent != null) {
				OtherPlayerLeaveTableEvent(seatID);
			}
		}
	}
	
	//請求原子池儲備資訊
	public void GetFishCoinInfoRequest() {
		// Sends an empty string as data; the reply arrives in GetFishCoinInfoCallback.
		SendCmdToSocket("get_reserve_fish_coin_info", string.Empty , "game", GetFishCoinInfoCallback);
	}
	
	//原子池儲備資訊
	private void GetFishCoinInfoCallback(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS) {
		if (errorCode != 0) {
			if (json != null) {
				Debug.LogError ("[ArkSystemHandler] Result Error Code " + errorCode + " : " + json.serialized);
			} else {
				Debug.LogError ("[ArkSystemHandler] Result Error Code " + errorCode );
			}
			this.SocketServerReturnError ((int)FishStatusCode.GET_RESERVE_FISH_COIN_INFO_FAIL);
		} else {
			this.RecordFishCmdDuration (costTimeMS);
			fLastReponseTime = costTimeMS;

			JSON data = json.ToJSON("data");
			if(data.fields.ContainsKey("re")) {
				JSON re = data.ToJSON("re");
				int status = re.ToInt("status");
				if(status != 0) {
					Debug.LogError ("Get Fish Coin Info Call Back error (response) : " + re.serialized);
					this.SocketServerReturnError ((int)FishStatusCode.GET_RESERVE_FISH_COIN_INFO_FAIL);
					return;
				}
				
				JSON[] reserve_coin_info_array = re.ToArray<JSON>("reserve_coin_info");
				// Both arrays are sized by the entry count and indexed by reserve_coin_id, so ids
				// must run from 0 to count-1. Example: three entries with ids 0, 2 and 3 fill
				// slots 0 and 2 and report GET_RESERVE_FISH_COIN_INFO_FAIL for id 3. Slot 1 stays
				// 0, and the event is still raised.
				double[] prefect_credits = new double[reserve_coin_info_array.Length];
				double[] prefect_fish_coins = new double[reserve_coin_info_array.Length];
				for(int i=0; i<reserve_coin_info_array.Length; i++) {
					JSON reserve_coin_info = reserve_coin_info_array[i];
					int reserve_coin_id = reserve_coin_info.ToInt("reserve_coin_id");
					
					if(reserve_coin_id < prefect_credits.Length && reserve_coin_id < prefect_fish_coins.Length) {
						prefect_credits[reserve_coin_id] = reserve_coin_info.ToDouble("reserve_coin");
						prefect_fish_coins[reserve_coin_id] = reserve_coin_info.ToDouble("resolve_fish_coin");
					}else {
						Debug.LogError ("Get Fish Coin Info Call Back data error (response) : " + data.serialized);
						this.SocketServerReturnError ((int)FishStatusCode.GET_RESERVE_FISH_COIN_INFO_FAIL);
					}
				}
				if(GetFishCoinInfoRequestCallbackEvent != null) {
					GetFishCoinInfoRequestCallbackEvent(prefect_credits, prefect_fish_coins);
				}
			}
		}
	}
	
	//reserveCoin 要求增加倍率
	public void ReserveCoinRequest(int index, double credit) {
		// This overload names a reserve slot by index and the next one asks for an amount. Both
		// send reserve_fish_coin and answer through ReserveCoinCallback.
		JSON data = new JSON();
		data["reserve_coin_id"] = index;
		SendCmdToSocket("reserve_fish_coin", data ,"game", ReserveCoinCallback);
	}
	public void ReserveCoinRequest(double credit) {
		JSON data = new JSON();
		data["amount"] = credit;
		SendCmdToSocket("reserve_fish_coin", data ,"game", ReserveCoinCallback);
	}
	
	//reserveCoin 要求callback
	private void ReserveCoinCallback(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS) {
		if (errorCode != 0) {
			if (json != null) {
				Debug.LogError ("[ArkSystemHandler] Result Error Code " + errorCode + " : " + json.serialized);
			} else {
				Debug.LogError ("[ArkSystemHandler] Result Error Code " + errorCode );
			}
			this.SocketServerReturnError ((int)FishStatusCode.RESERVE_FISH_COIN_FAIL);
		} else {
			this.RecordFishCmdDuration (costTimeMS);
			this.fLastReponseTime = costTimeMS;

			JSON data = json.ToJSON("data");
			if(data.fields.ContainsKey("re")) {
				JSON re = data.ToJSON("re");
				int status = re.ToInt("status");
				if(status != 0) {
					Debug.LogError ("Get Fish Coin Info Call Back error (response) : " + re.serialized);
					this.SocketServerReturnError ((int)FishStatusCode.RESERVE_FISH_COIN_FAIL);
					return;
				}
				// Of the reply, only balance is passed on to subscribers.
				int seat_id = re.ToInt("seat_id");
				int user_id = re.ToInt("user_id");
				double balance = re.ToDouble("balance");
				int bullet_type = re.ToInt("bullet_type");
				if(ReserveCoinRequestCallbackEvent != null) {
					ReserveCoinRequestCallbackEvent(balance);
				}
			}
		}
	}
	//要求現在自己帳號餘額
	public void GetBalanceRequest() {
		// Sends get_balance with empty data; GetBalanceCallback passes on the balance and the
		// reserve percentage.
		SendCmdToSocket ("get_balance", string.Empty, "game", GetBalanceCallback);
	}
	
	//要求現在自己帳號餘額Callback
	private void GetBalanceCallback(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS) {
		if (errorCode != 0) {
			if (json != null) {
				Debug.LogError ("[ArkSystemHandler] Result Error Code " + errorCode + " : " + json.serialized);
			} else {
				Debug.LogError ("[ArkSystemHandler] Result Error Code " + errorCode );
			}
			this.SocketServerReturnError ((int)FishStatusCode.GET_BALANCE_FAIL);
		} else {
			this.RecordFishCmdDuration (costTimeMS);
			fLastReponseTime = costTimeMS;
			JSON data = json.ToJSON("data");
			if(data.fields.ContainsKey("re")) {
				JSON re = data.ToJSON("re");
				int status = re.ToInt("status");
				if(status != 0) {
					Debug.LogError ("Get Fish Coin Info Call Back error (response) : " + re.serialized);
					this.SocketServerReturnError ((int)FishStatusCode.GET_BALANCE_FAIL);
					return;
				}
				
				double balance = re.ToDouble("balance");
				
				float reserve_percent_setting = 0.05f;//default 是5%
				if(re.fields.ContainsKey("reserve_percent_setting")) {
					reserve_percent_setting = re.ToFloat("reserve_percent_setting");
				}
				
				if(GetBalanceRequestCallbackEvent != null) {
					GetBalanceRequestCallbackEvent(balance, reserve_percent_setting);
				}
			}
		}
	}
	//射擊
	public void ShootRequest(int iMouseX, int iMouseY, int ibet, int iGunType, int iBulletType, string strBullletID ,bool bCancel = false) {
		// bullet_type travels as a string, and bullet_id comes back in the reply so the shot can
		// be matched. bCancel adds cancel=1 to the payload.
		JSON data = new JSON();
		data["x"] = iMouseX;
		data["y"] = iMouseY;
		data["bet"] = ibet;
		data["bullet_type"] = iBulletType.ToString();
		data["bullet_id"] = strBullletID;
		if (bCancel) {
			data["cancel"] = 1;
		}
		SendCmdToSocket("shoot", data ,"game", ShootRequestCallback);
		Debug.LogWarning ("[ArkSystemHandler].ShootRequest Json data : " + data.serialized);
	}
	private void ShootRequestCallback(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS) {
		// Every error goes to SocketServerReturnError. For 901 the consecutive count also rises,
		// and from the 100th timeout in a row each further one also reports SOCKET_DISCONNECT.
		if (errorCode != 0) {
			Debug.LogError ("ShootRequestCallback Timeout:" + cmd_json.serialized);
			this.SocketServerReturnError (errorCode);
			if (901 == errorCode) {
				this.m_TimeoutCount += 1;
				if (this.m_TimeoutCount > 99) {
					this.SocketServerReturnError ((int)FishStatusCode.SOCKET_DISCONNECT);
				}
			}
		} else {
			this.m_TimeoutCount = 0;//正常回到生命線 就該歸零
			JSON data = json.ToJSON("data");
			// A fw reply is another player's shot. source_seat_id from the outer data is copied
			// into the forwarded JSON before AsyncShootCallbackEvent gets it, and with no
			// subscriber the message is dropped.
			if(data.fields.ContainsKey("fw")) {
				JSON re = data.ToJSON("fw");
				int status = re.ToInt("status");
				if(status != 0) {
					Debug.LogError ("Shoot Request Call Back error (forward) : " + re.serialized);
					return;
				}
				if(AsyncShootCallbackEvent != null) {
					re["source_seat_id"] = data.ToInt("source_seat_id");
					AsyncShootCallbackEvent(re);
				}
				return;
			}else if(data.fields.ContainsKey("re")) {
				// A re reply is this client's own shot. Durations are recorded before the status
				// check, so a rejected shot still counts toward the timing.
				this.RecordFishCmdDuration (costTimeMS);
				fLastReponseTime = costTimeMS;
				fShootResponseTime = costTimeMS;

				JSON re = data.ToJSON("re");
				int status = re.ToInt("status");
				if(status != 0) {
					Debug.LogError ("Shoot Request Call Back error (forward) : " + re.serialized);
					return;
				}
				double balance = re.ToDouble("balance");
				string bullet_id = re.ToString("bullet_id");
				int bullet_type = re.ToInt("bullet_type");
				int mouse_x = re.ToInt("x");
				int mouse_y = re.ToInt("y");
				int iBet = re.ToInt("bet");
				int source_seat_id = -1;
				double responseTime = costTimeMS;
				if(ShootRequestCallbackEvent != null) {
					ShootRequestCallbackEvent(mouse_x, mouse_y, bullet_type, bullet_id, balance, iBet, source_seat_id ,responseTime);
				}
				if(re.fields.ContainsKey("cancel_bet")) { //請求鎖定成功時會有返回一個cancel_bet的值 但瞄準鎖定請求失敗時卻不會有
					int cancelBet = re.ToInt(("cancel_bet"));
					// cancel_bet is credited back to the local money through PlayerInfoManager.
					PlayerInfoManager.Instance.AddMyMoney (cancelBet);
				}
			}
		}
	}
	
	// 發送擊殺魚
	public void HitRequest(string strBulletID, int iBulletType, List<int> veciFishID) {
		// A null or empty fish list is rejected before anything is sent.
		if (null == veciFishID || 0 == veciFishID.Count) {
			Debug.LogError ("[ArkSystemHandler]HitRequest fish id list is null");
			return;
		}
		JSON data = new JSON();
		data["bullet_id"] = strBulletID;
		data["bullet_type"] = iBulletType;
		// All fish ids go as a single array under fish_id.
		data["fish_id"] = veciFishID;
		SendCmdToSocket("hit", data ,"game", HitRequestCallback);
	}

	private void HitRequestCallback(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS) {
		if (errorCode != 0) {
			Debug.LogError ("HitRequestCallback :" + cmd_json.serialized);
			this.SocketServerReturnError (errorCode);
		} else {
			//取出戰報資料
			JSON data = json.ToJSON("data");
			if(data.fields.ContainsKey("re")) {
				JSON re = data.ToJSON("re");
				int status = re.ToInt("status");
				// A rejected hit is never forwarded to the UI: INVALID_BULLET and INVALID_FISH
				// stay silent, and other statuses are only logged.
				if(status != 0) {
					switch((FishStatusCode)status) {
					  case FishStatusCode.INVALID_BULLET: {
						break;
						}
					  case FishStatusCode.INVALID_FISH: {
						break;
						}
					  default : {
						Debug.LogError ("Hit Request Call Back error status:" +(FishStatusCode)status + "(response) : " + re.serialized);
						break;
						}
					}
					return;
				}
				//取出玩家當前Credit
				double balance = re.ToDouble("balance");
				this.RecordFishCmdDuration (costTimeMS);
				fLastReponseTime = costTimeMS;
				fHitReponseTime = costTimeMS;
				// When AsyncHitCallbackEvent is set, it gets the raw reply and the typed
				// HitFishRequestCallback path is skipped.
				if(AsyncHitCallbackEvent != null) {
					AsyncHitCallbackEvent(re);
				}else {
					string bullet_id = re.ToString("bullet_id");
					int iBet = re.ToInt("bet");
					JSON[] kill_info_array = re.ToArray<JSON>("kill_info");
					// Each kill_info entry becomes one DieFishData. Entries without feature_type
					// get SubType 0 and an empty FeatureID.
					OceanKing.DieFishData[] dieFishArray = new OceanKing.DieFishData[kill_info_array.Length];
					for(int i=0; i<kill_info_array.Length; i++) {
						OceanKing.DieFishData pDieFish = new OceanKing.DieFishData();
						pDieFish.Sid = kill_info_array[i].ToInt("fish_id");
						pDieFish.Wins = kill_info_array[i].ToInt("win");
						if(kill_info_array[i].fields.ContainsKey("feature_type")) {
							pDieFish.SubType = kill_info_array[i].ToInt("feature_type");
							pDieFish.FeatureID = kill_info_array[i].ToString("feature_id");
						}else {
							pDieFish.SubType = 0;
							pDieFish.FeatureID = string.Empty;
						}
						dieFishArray[i] = pDieFish;
					}
					if(HitFishRequestCallback != null) {
						HitFishRequestCallback(balance, bullet_id, dieFishArray, iBet);
					}
				}
				
			} else if(data.fields.ContainsKey("fw")) {
				JSON re = data.ToJSON("fw");
				int status = re.ToInt("status");
				if(status != 0) {
					Debug.LogError("Hit Request Call Back error (forward) : " + re.serialized);
					return;
				}
				// A forwarded hit gets source_seat_id copied in before the raw handler sees it;
				// otherwise it goes to the typed handler together with that seat.
				if(AsyncHitCallbackEvent != null) {
					re["source_seat_id"] = data.ToInt("source_seat_id");
					AsyncHitCallbackEvent(re);
					return;
				}
				int source_seat_id = data.ToInt("source_seat_id");
				double balance = re.ToDouble("balance");
				string bullet_id = re.ToString("bullet_id");
				int iBet = re.ToInt("bet");
				JSON[] kill_info_array = re.ToArray<JSON>("kill_info");
				OceanKing.DieFishData[] dieFishArray = new OceanKing.DieFishData[kill_info_array.Length];
				for(int i=0; i<kill_info_array.Length; i++) {
					OceanKing.DieFishData pDieFish = new OceanKing.DieFishData();
					pDieFish.Sid = kill_info_array[i].ToInt("fish_id");
					pDieFish.Wins = kill_info_array[i].ToInt("win");
					if(kill_info_array[i].fields.ContainsKey("feature_type")) {
						pDieFish.SubType = kill_info_array[i].ToInt("feature_type");
						pDieFish.FeatureID = kill_info_array[i].ToString("feature_id");
					}else {
						pDieFish.SubType = 0;
						pDieFish.FeatureID = string.Empty;
					}
					dieFishArray[i] = pDieFish;
				}
				if(HitFishRequestCallback != null) {
					HitFishRequestCallback(balance, bullet_id, dieFishArray, iBet, source_seat_id);
				}
			}
		}
	}
	//個人特殊功能射擊
	public void FeatureShootRequest(int feature_type, string feature_id, int iMouseX, int iMouseY, int iGunType, int iBulletType) {
		// Unlike ShootRequest, this sends no bet and no bullet_id; the feature is named by its
		// type and id.
		JSON data = new JSON();
		data["feature_type"] = feature_type;
		data["feature_id"] = feature_id;
		data["x"] = iMouseX;
		data["y"] = iMouseY;
		data["bullet_type"] = iBulletType.ToString();
		SendCmdToSocket ("feature_shoot", data, "game", FeatureShootRequestCallback);
		Debug.Log ("[ArkSystemHandler].FeatureShootRequest Json data : " + data.serialized);
	}
	
	//個人特殊功能射擊的Callback
	public void FeatureShootRequestCallback(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS) {
		if (errorCode != 0) {
			Debug.LogError ("FeatureShootRequestCallback Timeout:" + cmd_json.serialized);
			this.SocketServerReturnError (errorCode);
		} else {
			JSON data = json.ToJSON("data");
			Debug.Log ("[ArkSystemHandler].FeatureShootRequestCallback Json data : " + data.serialized);
			if(data.fields.ContainsKey("re")) {
				JSON re = data.ToJSON("re");
				int status = re.ToInt("status");
				// A rejected feature shot is only logged, in both the re and fw shapes.
				if(status != 0) {
					Debug.LogError ("Feature Shoot Request Call Back error (response) : " + (FishStatusCode)status + "," + re.serialized);
					return;
				}
				this.RecordFishCmdDuration (costTimeMS);
				fLastReponseTime = costTimeMS;
				// feature_type is read as a string and parsed to int when the event is raised. x
				// and y stay 0 unless both are present.
				string feature_type = re.ToString("feature_type");
				string feature_id = re.ToString("feature_id");
				int iOdds = re.ToInt("odds");
				int mouse_x = 0;
				int mouse_y = 0;
				if(re.fields.ContainsKey("x") && re.fields.ContainsKey("y")) {
					mouse_x = re.ToInt("x");
					mouse_y = re.ToInt("y");
				}
				if(FeatureShootRequestCallbackEvent != null) {
					FeatureShootRequestCallbackEvent(int.Parse(feature_type), feature_id, iOdds, mouse_x, mouse_y);
				}
				
			}else if(data.fields.ContainsKey("fw")) {
				JSON re = data.ToJSON("fw");
				int status = re.ToInt("status");
				if(status != 0) {
					Debug.LogError ("Feature Shoot Request Call Back error (response) : " + (FishStatusCode)status + "," + re.serialized);
					return;
				}
				string feature_type = re.ToString("feature_type");
				string feature_id = re.ToString("feature_id");
				int iOdds = re.ToInt("odds");
				int mouse_x = 0;
				int mouse_y = 0;
				if(re.fields.ContainsKey("x") && re.fields.ContainsKey("y")) {
					mouse_x = re.ToInt("x");
					mouse_y = re.ToInt("y");
				}
				if(FeatureShootRequestCallbackEvent != null) {
					FeatureShootRequestCallbackEvent(int.Parse(feature_type), feature_id, iOdds, mouse_x, mouse_y);
				}
			}
		}
	}
	
	//個人特殊功能擊殺魚
	public void FeatureHitRequest(string feature_id, string feature_type, int stage, List<int> veciFishID) {
		JSON data = new JSON();
		data["feature_id"] = feature_id;
		data["feature_type"] = feature_type;
		// stage is sent as a string, while the reply's stage is read back as an int.
		data["stage"] = stage.ToString();
		data["fish_id"] = veciFishID;
		SendCmdToSocket ("feature_hit", data, "game", FeatureHitRequestCallback);
		Debug.Log ("[ArkSystemHandler].FeatureHitRequest Json data : " + data.serialized);
	}
	
	public void FeatureHitRequestCallback(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS) {
		if (errorCode != 0) {
			Debug.LogError ("FeatureShootRequestCallback Timeout:" + cmd_json.serialized);
			this.SocketServerReturnError (errorCode);
		} else {
			JSON data = json.ToJSON("data");
			Debug.Log ("[ArkSystemHandler].FeatureHitRequestCallback Json data : " + data.serialized);
			if(data.fields.ContainsKey("re")) {
				JSON re = data.ToJSON("re");
				int status = re.ToInt("status");
				// re failures go through SocketServerReturnError, so statuses 1, 2 and 4 to 7 stay
				// silent and the others reach the UI. fw failures report only BALANCE_NOT_ENOUGH.
				if(status != 0) {
					Debug.LogError ("Feature Hit Request Call Back error (response) : " + re.serialized);
					this.SocketServerReturnError (status);
					return;
				}
				this.RecordFishCmdDuration (costTimeMS);
				fLastReponseTime = costTimeMS;
				double balance = re.ToDouble("balance");
				string feature_id = re.ToString("feature_id");
				JSON[] kill_info_array = re.ToArray<JSON>("kill_info");
				OceanKing.DieFishData[] dieFishArray = new OceanKing.DieFishData[kill_info_array.Length];
				// Feature kills fill only the fish id and win; SubType and FeatureID are not set
				// here.
				for(int i=0; i<kill_info_array.Length; i++) {
					OceanKing.DieFishData pDieFish = new OceanKing.DieFishData();
					pDieFish.Sid = kill_info_array[i].ToInt("fish_id");
					pDieFish.Wins = kill_info_array[i].ToInt("win");
					dieFishArray[i] = pDieFish;
				}

				int stage = re.ToInt("stage");
				if(FeatureHitRequestCallbackEvent != null) {
					FeatureHitRequestCallbackEvent(balance, feature_id, dieFishArray, stage);
				}
				
			} else if(data.fields.ContainsKey("fw")) {
				JSON re = data.ToJSON("fw");
				int status = re.ToInt("status");
				if(status != 0) {
					Debug.LogError ("Feature Hit Request Call Back error (response) : " + re.serialized);
					if(status == (int)FishStatusCode.BALANCE_NOT_ENOUGH){
						this.SocketServerReturnError (status);
					}
					return;
				}
				double balance = re.ToDouble("balance");
				string feature_id = re.ToString("feature_id");
				JSON[] kill_info_array = re.ToArray<JSON>("kill_info");
				OceanKing.DieFishData[] dieFishArray = new OceanKing.DieFishData[kill_info_array.Length];
				for(int i=0; i<kill_info_array.Length; i++) {
					OceanKing.DieFishData pDieFish = new OceanKing.DieFishData();
					pDieFish.Sid = kill_info_array[i].ToInt("fish_id");
					pDieFish.Wins = kill_info_array[i].ToInt("win");
					dieFishArray[i] = pDieFish;
				}
				int stage = re.ToInt("stage");
				if(FeatureHitRequestCallbackEvent != null) {
					FeatureHitRequestCallbackEvent(balance, feature_id, dieFishArray, stage);
				}
			}
		}
	}
	//建立魚訊息
	public void CreateFish(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS) {
		// Push handler for new_fish. Any error code or non-zero status is reported as -1 with the
		// text Create Fish Error.
		if (errorCode != 0) {
			Debug.LogError ("HitRequestCallback Timeout:" + cmd_json.serialized);
			this.SocketServerReturnError (-1, "Create Fish Error");
			return;
		}
		JSON data = json.ToJSON("data");
		int status = data.ToInt("status");
		if (0 != status) {
			Debug.LogError ("Create fish error : " + data.serialized);
			this.SocketServerReturnError (-1, "Create Fish Error");
			return;
		}
		JSON[] fish_infos = data.ToArray<JSON> ("fish_info");
		// Fish data goes to AsyncCreateFishHandler as raw JSON, and only when fish_info is
		// present.
		if (fish_infos != null && null != this.AsyncCreateFishHandler) {
			this.AsyncCreateFishHandler(fish_infos);
		}
		// A background switch is raised only when the push carries a background key.
		if (this.AsyncBackgroundHandler != null && data.fields.ContainsKey("background")) {
			int background = data.ToInt ("background");
			this.AsyncBackgroundHandler (background);
		}
	}
	
	//結帳要求
	public void ResolveFishCoinRequest(double nowCoin) {
		// Settles the client's coin count with the server. ResolveFishCoinCallback treats any
		// failure as a logout.
		JSON data = new JSON();
		data["client_coin"] = nowCoin;
		SendCmdToSocket ("resolve_fish_coin", data, "game", ResolveFishCoinCallback);
	}

	//結帳要求
	public void ResolveFishCoinRequestNoCallback(double nowCoin) {
		// Sends the same request with an empty callback, for moments when no reply can be handled,
		// as in OnApplicationQuit.
		JSON data = new JSON();
		data["client_coin"] = nowCoin;
		SendCmdToSocket ("resolve_fish_coin", data, "game", ResolveFishCoinCallbackDoNothing);
	}

	//結帳Callback(什麼事都不做)
	private void ResolveFishCoinCallbackDoNothing(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS) {}

	//結帳Callback
	private void ResolveFishCoinCallback(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS) {
		// An errorCode with a null json logs nothing and raises nothing.
		if (errorCode != 0) {
			if (json != null) {
				Debug.LogError ("[ArkSystemHandler] ResolveFishCoinCallback Error Code " + errorCode + " : " + json.serialized);
				if (null != SocketLogoutCallbackEvent) {
					SocketLogoutCallbackEvent ();
				}
			}
		} else {
			this.RecordFishCmdDuration (costTimeMS);
			fLastReponseTime = costTimeMS;

			JSON data = json.ToJSON("data");
			// The resolve reply keeps its status directly in data rather than inside a re object.
			if (data.ToInt ("status") != 0) {
				Debug.LogError ("[ArkSystemHandler] ResolveFishCoinCallback Error : " + json.serialized);
				if (null != SocketLogoutCallbackEvent) {
					SocketLogoutCallbackEvent ();
				}
			}else {
				if(ResolveFishCoinCallbackEvent != null) {
					Debug.LogError ("[ArkSystemHandler] Resolve arkData  : " + data.serialized);
					ResolveFishCoinCallbackEvent(data);
				}
			}
		}
	}
	#endregion
	#region Marquee
	//與server斷線
	private void ShutdownEventReceived (Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS) {
		// Push handler for shutdown. On success data.min goes to ShutdownEvent, and failures raise
		// SocketLogoutCallbackEvent, as in the resolve reply.
		if (errorCode != 0) {
			if (json != null) {
				Debug.LogError ("[ArkSystemHandler] ShutdownEventReceived Error Code " + errorCode + " : " + json.serialized);
				if (null != SocketLogoutCallbackEvent) {
					SocketLogoutCallbackEvent ();
				}
			}
		} else {
			JSON data = json.ToJSON("data");
			if (data.ToInt ("status") != 0) {
				Debug.LogError ("[ArkSystemHandler] ShutdownEventReceived Error : " + json.serialized);
				if (null != SocketLogoutCallbackEvent) {
					SocketLogoutCallbackEvent ();
				}
			}else {
				if(ShutdownEvent != null) {
					float min = data.ToFloat ("min");
					ShutdownEvent(min);
				}
			}
		}
	}
	
	//Maquee跑馬燈功能
	private void MarqueeReceived (Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS) {
		// Marquee push: the whole data object goes to MarqueeCallbackEvent, and failures are only
		// logged.
		if (errorCode != 0) {
			if (json != null) {
				Debug.LogError ("[ArkSystemHandler] ServerBroacastMsgReceived Error Code " + errorCode + " : " + json.serialized);
			}
		} else {
			JSON data = json.ToJSON("data");
			if (data.ToInt ("status") != 0) {
				Debug.LogError ("[ArkSystemHandler] ServerBroacastMsgReceived Error : " + json.serialized);
			}else {
				if(MarqueeCallbackEvent != null) {
					MarqueeCallbackEvent(data);
				}
			}
		}
	}
	private void SyncServerData(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS) {

		if (errorCode != 0) {
			if (json != null) {
				Debug.LogError ("[ArkSystemHandler] ShutdownEventReceived Error Code " + errorCode + " : " + json.serialized);
			}
		} else {
			JSON data = json.ToJSON("data");
			if (data.ToInt ("status") != 0) {
				Debug.LogError ("[ArkSystemHandler] ShutdownEventReceived Error : " + json.serialized);
			}else {
				if(SyncServerDataHandler != null) {
					// diff_coin is read through ToFloat, so it carries only float precision before
					// widening to double.
					double diffCoin = data.ToFloat ("diff_coin");
					SyncServerDataHandler(diffCoin);
				}
			}
		}
	}

	#endregion

	#region 查詢個人資料 
	/// <summary>
	/// Sends get_personal_info for target_id; GetPersonalInfo passes on only the re object.
	/// </summary>
	public void GetPersonalInfoRequest(string strTarget_id){
		JSON data = new JSON();
		data["target_id"] = strTarget_id;

		SendCmdToSocket("get_personal_info", data, "game", GetPersonalInfo);
	}

	private void GetPersonalInfo(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS) {
		if (errorCode != 0) {
			Debug.LogError ("[ArkSystemHandler] GetPersonalInfo Error Code " + errorCode);
			if (json != null) {
				Debug.LogError ("[ArkSystemHandler] GetPersonalInfo : " + json.serialized);
			}
		} else {
			this.RecordFishCmdDuration (costTimeMS);
			JSON data = json.ToJSON("data");

			if (data.ToInt("status") != 0) {
				Debug.LogError ("[ArkSystemHandler] GetPersonalInfo status : " + json.serialized);
				return;
			}

			// Only a non-null re object is passed on.
			JSON re = data.ToJSON("re");
			if (re != null && GetPersonalInfoCallbackEvent != null) {
				GetPersonalInfoCallbackEvent(re);
			}
		}
	}
	#endregion
	#region jackpot
	/// <summary>
	/// Sends jp_winner with an empty object; the reply's re object goes to
	/// GetJackpotWinnerCallbackEvent.
	/// </summary>
	public void RequestJackpotWinner()
	{
		JSON data = new JSON();
		SendCmdToSocket("jp_winner", data, "game", ReceivedJackpotWinner);
	}

	private void ReceivedJackpotWinner(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS) {
		if (errorCode != 0) {
			Debug.LogError ("[ArkSystemHandler] ReceivedJackpotWinner Error Code " + errorCode);
			if (json != null) {
				Debug.LogError ("[ArkSystemHandler] ReceivedJackpotWinner : " + json.serialized);
			}
		} else {
			this.RecordFishCmdDuration (costTimeMS);
			JSON data = json.ToJSON("data");
			if (data.ToInt("status") != 0) {
				Debug.LogError ("[ArkSystemHandler] ReceivedJackpotWinner status : " + json.serialized);
				return;
			}
			
			JSON re = data.ToJSON("re");
			if (re != null && GetJackpotWinnerCallbackEvent != null) {
				GetJackpotWinnerCallbackEvent(re);
			}
		}
	}

	//得知 獲獎大玩家資訊
	private void ReceivedJackpotWinInfo(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS)
	{
		// win_jp push: unlike the winner request, the whole data object is passed on and no
		// duration is recorded.
		if (errorCode != 0) {
			Debug.LogError ("[ArkSystemHandler] ReceivedJackpotWinInfo Error Code " + errorCode);
			if (json != null) {
				Debug.LogError ("[ArkSystemHandler] ReceivedJackpotWinInfo : " + json.serialized);
			}
		} else {
			JSON data = json.ToJSON("data");
			if (data.ToInt("status") != 0) {
				Debug.LogError ("[ArkSystemHandler] ReceivedJackpotWinInfo status : " + json.serialized);
				return;
			}

			if (data != null && ReceiveJackpotWinInfoCallbackEvent != null) {
				ReceiveJackpotWinInfoCallbackEvent(data);
			}
		}
	}
	
	//得知 獎池最新狀態
	private void ReceivedJackpotPoolUpdate(Ark.ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS)
	{
		// jp_pool push, handled the same way as win_jp.
		if (errorCode != 0) {
			Debug.LogError ("[ArkSystemHandler] ReceivedJackpotPoolUpdate Error Code " + errorCode);
			if (json != null) {
				Debug.LogError ("[ArkSystemHandler] ReceivedJackpotPoolUpdate : " + json.serialized);
			}
		} else {
			JSON data = json.ToJSON("data");
			if (data.ToInt("status") != 0) {
				Debug.LogError ("[ArkSystemHandler] ReceivedJackpotPoolUpdate status : " + json.serialized);
				return;
			}
			
			if (data != null && ReceiveJackpotPoolUpdateCallbackEvent != null) {
				ReceiveJackpotPoolUpdateCallbackEvent(data);
			}
		}
	}
	#endregion

	#region 取得玩家特定顯示資訊
	//取得玩家顯示ID 和 大頭照
	public void SeneGetUserDisplay(string _sFriendCode){
		// Goes through NetCnct rather than the table socket, so it does not depend on
		// IsSocketConnected.
		JSON objData = new JSON ();
		objData ["user_id"] = _sFriendCode;
		this.m_NetCnct.SendCmd (CMD.GET_USER_DISPLAY_INFO, objData, GetUserDisplayCallback, CmdData.LEVEL.NOMRAL);//加NOMRAL是確保有加data進cmddata
	}

	public void GetUserDisplayCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData){
		// Requires SUCCESS, a non-null reply and a data field; only data is then passed on.
		if (status != Ark.ArkClient.ResultStatus.SUCCESS || cmdData == null || !cmdData.fields.ContainsKey ("data")) {//先判斷臨界狀況 無此data 等
			if (cmdData != null) {
				Debug.LogError ("[ArkSystemHandler] GetUserDisplayCallback status : " + status.ToString () + " " + cmdData.serialized);
			} else {
				Debug.LogError ("[ArkSystemHandler] GetUserDisplayCallback status : " + status.ToString ());
			}
			return;
		}

		if (GetUserDisplayCallbackEvent != null) {
			GetUserDisplayCallbackEvent (cmdData.ToJSON ("data"));
		}
	}
	#endregion
	//trigger the socket to close
	public void CloseSocketConnect() {
		// Closes and forgets the socket and empties both routing tables, so a later ArkConnect can
		// add its handlers again. Until then onSocketMsg finds no handler.
		if (this.m_socketclient != null) {
			this.m_socketclient.closeSocket ();
		}
		this.m_socketclient = null;
		if(m_cmdCallback != null) {
			m_cmdCallback.Clear();
		}

		if(m_retCallback != null) {
			m_retCallback.Clear();
		}
		this.IsSocketConnected = false;
	}
	
	void OnApplicationQuit() {
		// 直接關閉遊戲時先結帳，避免與server金流不同步
		double nowmoney = 0;
		// With no PlayerInfoManager, the coin count sent is 0.
		if (PlayerInfoManager.Instance != null) {
			nowmoney = PlayerInfoManager.Instance.m_dCredit;
		}
		// The resolve must go out before the socket is closed, since SendCmdToSocket skips every
		// send once m_socketclient is null.
		this.ResolveFishCoinRequestNoCallback (nowmoney);
		this.CloseSocketConnect ();
	}
	//遊戲暫停時store online時間
	float intervaltime = -1;
	void OnApplicationPause() {
		// Stores the real time at pause in intervaltime.
		intervaltime = Time.realtimeSinceStartup;
	}
	void FixedUpdate() {
		// While logged in with a NetCnct client, sends an ECHO at IGNORE level whenever the
		// keep-alive timer reports more than m_KeepGameServerAlive seconds.
		if (m_NetCnct.ArkClient != null && this.IsGameServerLogin) {
			if (m_KeepGameServerAlive > 0 && this.m_KeepGameServerAliveTimer.IsAbove (m_KeepGameServerAlive, true)) {
				m_NetCnct.SendCmd (CMD.ECHO, null, this.EchoCallback,CmdData.LEVEL.IGNORE);
			}
		}
	}

	private void EchoCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData) {
		Debug.Log ("EchoCallback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " arkData=" + cmdData.serialized + " sn=" + sSN);
	}

	private void KeepGameServerAlive(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
	{
		// A failed request is reported as GET_KEY_FAIL; success is only logged.
		if (status != Ark.ArkClient.ResultStatus.SUCCESS) {
			Debug.LogError ("KeepGameServerAlive error=" + (www != null ? www.error : "www null"));
			this.SocketServerReturnError((int)FishStatusCode.GET_KEY_FAIL);
		} else {
			Debug.Log("[ArkSystem_Handler].KeepGameServerAlive 成功");
		}
	}
	//新增紀錄目前的百分比
	private void RecordFishCmdDuration(double costTime) {
		// Narrows the cost in milliseconds to float for LogCtrl's duration records.
		this.m_LogCtrl.AddFishCmdDuration ((float)costTime);
	}
	
	//增加延遲次數
	private void AddFishDelayTimes(){
		// Counts one delay for every TIME_OUT passed to either SocketServerReturnError overload.
		this.m_LogCtrl.FishDelayTimes++;
	}
	
	public void TriggerDebugWindow()
	{
	}
}
