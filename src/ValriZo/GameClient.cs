/*
 * Holds one lazily created client that owns the game's subsystems and the table socket. EnterLobby
 * logs in over HTTP and then, by table type, either fetches a theme first or joins a normal or PK
 * table through EnterGame or EnterPKGame. Socket open and close events become JSON payloads passed
 * to m_CallBack. Messages go to the registered system named by their "sys" field. Update must run
 * each frame: it ticks the systems in registration order, keeps the socket alive with echo
 * requests, closes it after repeated timeouts and reports echo latency once a minute.
 * CloseGameClient tears everything down and clears the singleton.
 */
using System;
using Ark;
using System.Collections.Generic;
using UnityEngine;
using Lib;
namespace ValriZo
{
    public class GameClient
    {
        static GameClient _instance = null;
        /// <summary>
        /// The first access builds the instance and runs Init_GameClient. CloseGameClient sets
        /// _instance back to null, so a later access builds a fresh client with new systems.
        /// </summary>
        public static GameClient Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameClient();
                    _instance.Init_GameClient();
                }     
                return _instance;
            }
        }

        protected ArkSocketClient m_SocketClient;
        protected ArkClient m_HttpClient;
        protected GameSystem m_GameSystem;
        protected PlayerSystem m_PlayerSystem;
        protected FishSystem m_FishSystem;
        private ItemSystem m_ItemSystem;
        private JallaNia.SkillSystem m_SkillSystem;
        protected JallaNia.WeaponSystem m_WeaponSystem;
        private FishPK_WeaponSystem m_FishPK_WeaponSystem;
        private JackpotSystem m_JackpotSystem;
        private GameMarqueeSystem m_GameMarqueeSystem;
        private DailyRankSystem m_DailyRankSystem;
        protected TableSystem m_Tablesystem;
        private TournamentRankSystem m_TournamentRankSystem;
        private MissionSystem m_MissionSystem;
        private StickerSystem m_StickerSystem;
        private FishPK_GameSystem m_FishPK_GameSystem;

        /// <summary>
        /// Filled only by Register. m_SystemsName keeps the same names in registration order, and
        /// Update uses that list to tick systems in a fixed order.
        /// </summary>
        protected Dictionary<string, BaseSystem> m_Systems = new Dictionary<string, BaseSystem>();
        private List<string> m_SystemsName = new List<string>();

        private string m_LocalServerUrl = "http://127.0.0.1:8080/";
        private string m_TableType = "default";

        /// <summary>
        /// Constructs every system with this client, then calls Init on whatever m_Systems holds at
        /// that point, so Init runs only after all constructors have finished.
        /// </summary>
        private void Init_GameClient()
        {
            m_GameSystem = new GameSystem(this);
            m_PlayerSystem = new PlayerSystem(this);
            m_FishSystem = new FishSystem(this);
            m_ItemSystem = new ItemSystem(this);
            m_SkillSystem = new JallaNia.SkillSystem(this);
            m_WeaponSystem = new JallaNia.WeaponSystem(this);
            m_JackpotSystem = new JackpotSystem(this);
            m_GameMarqueeSystem = new GameMarqueeSystem(this);
            m_DailyRankSystem = new DailyRankSystem(this);
            m_Tablesystem = new TableSystem(this);
            m_TournamentRankSystem = new TournamentRankSystem(this);
            m_MissionSystem = new MissionSystem(this);
            m_StickerSystem = new StickerSystem(this);
            m_FishPK_GameSystem = new FishPK_GameSystem(this);
            m_FishPK_WeaponSystem = new FishPK_WeaponSystem(this);
            InitSystem();
        }

        public void InitSystem()
        {
            foreach (var each in m_Systems.Values)
            {
                each.Init();
            }
        }

        /// <summary>
        /// Records the server URL, table type and callback, creates a new HTTP client and logs in.
        /// The table join happens later, from DeviceLogincallback.
        /// </summary>
        public void EnterLobby(string serverUrl,string name,string table_type,Callback callback)
        {
            m_LocalServerUrl = serverUrl;
            m_HttpClient = new ArkClient();
            m_TableType = table_type;
            m_CallBack = callback;
            LocalLogin(name);
        }

        /// <summary>
        /// True only between a matching OnSocketOpen and a close. While it is false, Alive sends no
        /// echo and EchoLog sends no report.
        /// </summary>
        private bool m_IsSocketConnect = false;
        /// <summary>
        /// Reason code given to ExitGame and sent as data in close callbacks. A value above 0 marks
        /// a close started by the game.
        /// </summary>
        private int m_CloseFlag = 0;
        /// <summary>
        /// Seconds since the last echo was sent or last re-sent, accumulated from Time.deltaTime in
        /// Alive.
        /// </summary>
        private float m_EchoUpdateTime = 0;
        /// <summary>
        /// False while an echo awaits its reply. onCallback_Alive sets it back to true on both
        /// success and error.
        /// </summary>
        private bool m_EchoFinish = true;
        private int m_EchoTimeOutCount = 0;
        /// <summary>
        /// Echo latency stats in whole milliseconds, reset after each EchoLog period. A value of 0
        /// means no sample yet for the minimum and the average.
        /// </summary>
        private int m_EchoMaxTime = 0;
        private int m_EchoMinTime = 0;
        private int m_EchoAveTime = 0;

        /// <summary>
        /// Suppose no reply ever arrives. The first echo goes out 3 s after connect, and each
        /// further stretch of more than 10 s adds one timeout and re-sends. The sixth timeout, and
        /// Close, therefore come about 63 s after connect.
        /// </summary>
        private int ECHO_TIMEOUT_ERROR = 6; //容忍communication_timeout超时次数>6,才进行断线重连
        private int ECHO_TIME_WARNING = 10; //通信超时时间>10s 
        private int ECHO_TIME = 3;  //发送echo间隔为3s

        /// <summary>
        /// Countdown in seconds. It runs whether or not a socket is connected.
        /// </summary>
        private float m_EchoMinuteTime = 60;    //echo信息汇报时间(60s汇报一次)

        /// <summary>
        /// Joins a normal table over a new WebSocket client. If a socket already exists, it logs a
        /// connect error, closes that socket through ExitGame and returns, so no join is attempted
        /// on that call.
        /// </summary>
        public void EnterGame(ArkClient httpClient, string table_type, Callback callback,JSON exdata = null)
        {
            if (m_SocketClient != null)
            {
                JallaNia.GameLogic_Lobby.Instance.LogConnectError();
                ExitGame();
                return;
            }
            m_CallBack = callback;
            // Resets echo state so the first echo is sent ECHO_TIME after the socket opens, and a
            // stale pending echo or the last socket's timeouts cannot raise a warning or a close.
            m_CloseFlag = 0;
            m_EchoUpdateTime = 0f;
            m_EchoFinish = true;
            m_EchoTimeOutCount = 0;

            JSON json = new JSON();
            //仅传3位版本号
            string game_version = Application.version;

            try
            {
                string[] _temp = game_version.Split(new char[] { '.' });
                if (_temp.Length >= 3)
                    game_version = string.Format("{0}.{1}.{2}", _temp[0], _temp[1], _temp[2]);
                else
                    game_version = Application.version;

                Debug.Log("Version:" + game_version + ",Application.version:" + Application.version, Debug.PrintLevel.all);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            json["ver"] = game_version;

            // Falls back to "CN" when no lobby instance exists.
            if (JallaNia.GameLogic_Lobby.Instance != null)
            {
                json["ip_country"] = JallaNia.GameLogic_Lobby.Instance.GetIPCountry();
            }
            else
            {
                json["ip_country"] = "CN";
            }
                
            // Arguments in constructor order: 1024-byte buffer, 30000 ms timeout, 10000 ms alive
            // timeout, WebSocket on, 10000 ms connect timeout, protocol ver2, no IP map, no-delay
            // off.
            m_SocketClient = new ArkSocketClient(httpClient, 1024, 30000, 10000, true, 10000, SocketProtocalVersion.ver2, null, false);
            // Version and country travel as exdata. OnSocketOpen, onSocketMsg and onSocketClose
            // receive the outcome.
            m_SocketClient.tableFastJoin(OnSocketOpen, onSocketMsg, onSocketClose, table_type, json);
        }

        /// <summary>
        /// Same steps as EnterGame, but it builds a FishPK_ArkSocketClient and adds battle_id to
        /// the exdata. That client reads battle_id from exdata in tableAny and from m_exdata in
        /// getConnectInfo.
        /// </summary>
        public void EnterPKGame(ArkClient httpClient, string table_type, Callback callback,string battleid)
        {
            if (m_SocketClient != null)
            {
                JallaNia.GameLogic_Lobby.Instance.LogConnectError();
                ExitGame();
                return;
            }
            m_CallBack = callback;
            m_CloseFlag = 0;
            m_EchoUpdateTime = 0f;
            m_EchoFinish = true;
            m_EchoTimeOutCount = 0;

            JSON json = new JSON();
            //仅传3位版本号
            string game_version = Application.version;

            try
            {
                string[] _temp = Application.version.Split(new char[] { '.' });
                if (_temp.Length >= 3)
                    game_version = string.Format("{0}.{1}.{2}", _temp[0], _temp[1], _temp[2]);
                else
                    game_version = Application.version;

                Debug.Log("Version:" + game_version + ",Application.version:" + Application.version, Debug.PrintLevel.all);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            json["ver"] = game_version;

            if (JallaNia.GameLogic_Lobby.Instance != null)
            {
                json["ip_country"] = JallaNia.GameLogic_Lobby.Instance.GetIPCountry();
            }
            else
            {
                json["ip_country"] = "CN";
            }
            json["battle_id"] = battleid;
            
            
            m_SocketClient = new FishPK_ArkSocketClient(httpClient, 1024, 30000, 10000, true, 10000, SocketProtocalVersion.ver2, null, false);
            m_SocketClient.tableFastJoin(OnSocketOpen, onSocketMsg, onSocketClose, table_type, json);
        }

        public GameSystem getGameSystem()
        {
            return m_GameSystem;
        }

        public ItemSystem getItemSystem()
        {
            return m_ItemSystem;
        }

        public FishSystem getFishSystem()
        {
            return m_FishSystem;
        }

        public JallaNia.SkillSystem getSkillSystem()
        {
            return m_SkillSystem;
        }

        public JackpotSystem getJackpotSystem()
        {
            return m_JackpotSystem;
        }

        public PlayerSystem getPlayerSystem()
        {
            return m_PlayerSystem;
        }

        public JallaNia.WeaponSystem getWeaponSystem()
        {
            return m_WeaponSystem;
        }

        public FishPK_WeaponSystem getPKWeaponSystem()
        {
            return m_FishPK_WeaponSystem;
        }

        public DailyRankSystem getDailyRankSystem()
        {
            return m_DailyRankSystem;
        }

        public TableSystem getTableSystem()
        {
            return m_Tablesystem;
        }

        public TournamentRankSystem getTournamentRankSystem()
        {
            return m_TournamentRankSystem;
        }

        public MissionSystem getMissionSystem()
        {
            return m_MissionSystem;
        }

        public StickerSystem getStickerSystem()
        {
            return m_StickerSystem;
        }

        public FishPK_GameSystem getPKGameSystem()
        {
            return m_FishPK_GameSystem;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate name, and the name is then not added to
        /// m_SystemsName either, so both collections stay in step.
        /// </summary>
        public void Register(string name, BaseSystem system)
        {
            m_Systems.Add(name, system);
            m_SystemsName.Add(name);
        }

        /// <summary>
        /// Returns null for an unknown name.
        /// </summary>
        public BaseSystem getSystem(string name)
        {
            BaseSystem system = null;
            if (m_Systems.TryGetValue(name, out system))
            {
                return system;
            }
            return system;
        }

        /*以下GameClient与小游戏数据交互，签名尽量保持一致*/
        public void OnSocketOpen(ArkSocketClient client, JSON json)
        {
            // A null client reports SOCKET_OPEN_ERROR with the received json. A client that is not
            // the current m_SocketClient, such as one left over after Close, is ignored. Otherwise
            // SOCKET_OPEN_SUCCESS is reported and echo keep-alive is enabled.
            var open_data_callback = new JSON();
            if (client == null)
            {
                open_data_callback["callback"] = GameClientCallBack.SOCKET_OPEN_ERROR;
                open_data_callback["type"] = "open error";
                open_data_callback["data"] = json;

                if (m_CallBack != null)
                {
                    m_CallBack(open_data_callback);
                }
            }
            else
            {
                if (this.m_SocketClient == client)
                {
                    open_data_callback["callback"] = GameClientCallBack.SOCKET_OPEN_SUCCESS;
                    open_data_callback["type"] = "open success";
                    open_data_callback["data"] = null;

                    if (m_CallBack != null)
                    {
                        m_CallBack(open_data_callback);
                    }
                    // Set after the callback, so Alive starts sending echoes from the next Update.
                    m_IsSocketConnect = true;
                }
            }
        }

        public void onSocketMsg(ArkSocketClient client, JSON json)
        {
            // Messages tagged with "sys" go to the system registered under that name. Names with
            // no registered system are dropped.
            if (json.fields.ContainsKey("sys"))
            {
                string sys = json.ToString("sys"); 
                BaseSystem system;
                if (m_Systems.TryGetValue(sys, out system))
                {
                    system.onMessqge(json);
                }
            }
            else
            {
                // Untagged echo payloads stop here. Of the other untagged messages, only a
                // shutdown command is acted on, by passing its data to the table system.
                if (json.fields.ContainsKey("data") && json.ToString("data") == "echo")
                {
                    return;
                }

                if (json.fields.ContainsKey("cmd") && json.ToString("cmd") == "shutdown")
                {
                    //关闭
                    m_Tablesystem.onShutdownInfo(json.ToJSON("data"));
                }
            }
        }

        public void onSocketClose(ArkSocketClient client)
        {
            // There are three cases. If the current client closed, a server close is reported with
            // m_CloseFlag. If there is no current client, the state after Close has cleared it, a
            // game close is reported when m_CloseFlag > 0 and a client close otherwise. A close
            // from any other client comes from a stale socket and is ignored.
            if(this.m_SocketClient == client)
            {
                JSON close_data_callback = new JSON();
                close_data_callback["callback"] = GameClientCallBack.SOCKET_CLOSE_SERVER;
                close_data_callback["type"] = "server close";
                close_data_callback["data"] = m_CloseFlag;
                Global.DebugLog("onSocketClose Success" );

                if (m_CallBack != null)
                {
                    m_CallBack(close_data_callback);
                }
                m_IsSocketConnect = false;
            }
            else if(m_SocketClient == null)
            {
                JSON close_data_callback = new JSON();
                if (m_CloseFlag > 0)
                {
                    close_data_callback["callback"] = GameClientCallBack.SOCKET_CLOSE_GAME;
                    close_data_callback["type"] = "game close";
                }
                else
                {
                    close_data_callback["callback"] = GameClientCallBack.SOCKET_CLOSE_CLIENT;
                    close_data_callback["type"] = "client close";
                }
                close_data_callback["data"] = m_CloseFlag;
                Global.DebugLog("onSocketClose Success");

                if (m_CallBack != null)
                {
                    m_CallBack(close_data_callback);
                }
                m_IsSocketConnect = false;
            }          
        }

        //内部原因关闭
        public void ExitGame(int closeFlag = 0)
        {
            // The flag is stored before closing so that the close callback that follows can report
            // it.
            this.m_CloseFlag = closeFlag;
            this.Close();
        }

        private void Close()
        {
            // m_SocketClient is cleared right after closeSocket, so a close event delivered after
            // this point takes onSocketClose's null-client branch. Send also returns false from
            // then on.
            if(m_SocketClient!=null)
            {
                m_SocketClient.closeSocket();
                m_SocketClient = null;
                m_IsSocketConnect = false;
            }
        }


        /// <summary>
        /// Returns false when there is no socket. True only means the command was passed to
        /// sendCmd.
        /// </summary>
        public bool Send(string cmd,JSON json, string sys)
        {
            bool _return = false;
            if(m_SocketClient != null)
            {
                m_SocketClient.sendCmd(cmd, json, sys);
                _return = true;
            }
            return _return;
        }

        public void Update()
        {
            // Systems tick in registration order. The indexer relies on every listed name still
            // being in m_Systems, which Register and CloseGameClient keep true.
            for (int i = 0; i < m_SystemsName.Count; i++)
            {
                m_Systems[m_SystemsName[i]].Update();
            }
            Alive();    //主动发送echo
            EchoLog();  //汇报通信状况
        }

        //echo保活
        private void Alive()
        {
            if (m_IsSocketConnect)
            {
                this.m_EchoUpdateTime += Time.deltaTime;

                if (m_EchoFinish)   //上一echo返回,发送下一个
                {
                    if (this.m_EchoUpdateTime >= ECHO_TIME)
                    {
                        m_SocketClient.sendCmd("echo", "echo", null, onCallback_Alive);
                        m_EchoUpdateTime = 0;
                        m_EchoFinish = false;
                    }
                }
                else  //上次echo未返回
                {
                    // More than 10 s without a reply counts one timeout, re-sends an echo and
                    // shows the warning panel. m_EchoFinish stays false, so a reply to any of
                    // these echoes clears it.
                    if (this.m_EchoUpdateTime > ECHO_TIME_WARNING)  //通信超时 发送
                    {
                        ++this.m_EchoTimeOutCount;      //通信状况评估
                        m_EchoUpdateTime = 0;

                        m_SocketClient.sendCmd("echo", "echo", null, onCallback_Alive);
                        if (JallaNia.PopWindow_Global.Instance)
                        {
                            JallaNia.PopWindow_Global.Instance.WarningPanel.SetActive(true);
                            Debug.LogError("[Alive] Warning  " + m_EchoTimeOutCount);
                        }
                    }
                }

                // Close() stops further echoes and later triggers onSocketClose;
                // m_EchoTimeOutCount is reset by the next table join, not here.
                if (m_EchoTimeOutCount >= ECHO_TIMEOUT_ERROR)   //通信异常
                {
                    Debug.LogError("[Alive] Close  " + m_EchoTimeOutCount);
                    if (JallaNia.PopWindow_Global.Instance)
                    {
                        JallaNia.PopWindow_Global.Instance.WarningPanel.SetActive(false);
                    }
                    Close();
                }
            }
        }

        //==========================================================
        //echo回调处理
        private void onCallback_Alive(ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS)
        {
            // Only a successful reply under 10000 ms resets the timeout count. An error reply does
            // not, but both kinds end the pending echo.
            if (errorCode == 0)  //成功收到推送(即会发一条数据:普通的echo推送)
            {
                var callback_data = new JSON();
                callback_data["callback"] = GameClientCallBack.ECHO_SUCCESS;
                callback_data["type"] = "echo success";
                callback_data["data"] = costTimeMS;

                if (costTimeMS < 10000)     
                    m_EchoTimeOutCount = 0;
                
                if (m_CallBack != null)
                {
                    m_CallBack(callback_data);
                }
            }
            else
            {
                var callback_data = new JSON();
                callback_data["callback"] = GameClientCallBack.ECHO_TIMEOUT_WARNING;
                callback_data["type"] = "echo warning";
                callback_data["data"] = costTimeMS;
                if (m_CallBack != null)
                {
                    m_CallBack(callback_data); ;
                }
                if (json == null)
                {
                    Global.DebugLog("onCallback_Echo Timeout Warning: json == null" + ",   Times :" + costTimeMS);
                }
            }

            m_EchoFinish = true;

            if (costTimeMS > m_EchoMaxTime)
            {
                m_EchoMaxTime = (int)costTimeMS;
            }
            // A zero minimum counts as unset, so the first sample after a reset always becomes the
            // minimum.
            if (m_EchoMinTime == 0 || costTimeMS < m_EchoMinTime)
            {
                m_EchoMinTime = (int)costTimeMS;
            }

            // The running average moves halfway toward each new sample: an average of 100 ms and a
            // 300 ms reply give (100 + 300) / 2 = 200 ms. A zero average counts as no sample, so
            // the next reply replaces it outright.
            if (m_EchoAveTime == 0)
            {
                m_EchoAveTime = (int)costTimeMS;
            }
            else
            {
                m_EchoAveTime += (int)costTimeMS;
                m_EchoAveTime = (int)(m_EchoAveTime * 0.5f);
            }
        }

        //echo信息发送 60s 汇报一次
        private void EchoLog()
        {
            m_EchoMinuteTime -= Time.deltaTime;

            // A report is sent only when a lobby instance exists and the socket is live, but the
            // stats are reset every 60 s either way.
            if (m_EchoMinuteTime <= 0f)
            {
                m_EchoMinuteTime = 60;
                if (JallaNia.GameLogic_Lobby.Instance != null && m_IsSocketConnect)
                {
                    string osName = SystemInfo.operatingSystem;
                    // Keeps at most the first 20 characters of the OS name.
                    osName = osName.Substring(0, osName.Length > 20 ? 20 : osName.Length);

                    JSON json = new JSON();
                    json["Max"] = m_EchoMaxTime;
                    json["Min"] = m_EchoMinTime;
                    json["Average"] = m_EchoAveTime;
                    json["publish_ver"] = DeviceInfo.GameRealVersion();
                    json["sys_ver"] = ArkUtility.StringToUTF8(osName);
                    json["network"] = ArkLog.GetNetwork();
                    json["ip"] = PingHost.MonoRef.m_PlayerIP;
                    JallaNia.GameLogic_Lobby.Instance.LogFishSingal(json);
                }
                m_EchoMaxTime = m_EchoAveTime = m_EchoMinTime = 0;
            }
        }


        private void LobbyLogin()
        {
        }

        private void LocalLogin(string name = "")
        {
            // An empty name falls back to ArkUtility.MacIDFV. The login result goes to
            // DeviceLogincallback.
            if (name == string.Empty)
                name = ArkUtility.MacIDFV;
            m_HttpClient.Login(DeviceLogincallback, m_LocalServerUrl, ArkClient.LoginType.Device, 5.0f,null, string.Empty,string.Empty, name);
        }

        //登录回调
        private void DeviceLogincallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            //失败
            if (status != ArkClient.ResultStatus.RequestSuccess)
            {
                // A failed login is only logged. m_CallBack is not invoked, so the caller receives
                // no callback.
                Debug.LogError("Login Failure arkType=" + arkType + " arkStatus=" + status.ToString() + " error=" + (www == null ? "www null" : www.error));
                return;
            }

            Global.DebugLog("Login OK");
            // Routes by the table type given to EnterLobby. "lobby" fetches a theme first, "pk"
            // joins a PK table with a fixed battle id, and any other type joins directly.
            if (m_TableType == "lobby")
            {
                m_HttpClient.SendCmd("theme", "get_theme", new JSON(), get_theme_callback);
            }
            else if(m_TableType == "pk")
            {
                EnterPKGame(m_HttpClient, m_TableType, m_CallBack, "0002");
            }
            else
            {
                EnterGame(m_HttpClient, m_TableType, m_CallBack);
            }
        }

        void get_theme_callback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            if (status != ArkClient.ResultStatus.RequestSuccess)
            {
                Debug.LogError("get_theme_callback Failure arkType=" + arkType + " arkStatus=" + status.ToString() + " error=" + (www == null ? "www null" : www.error));
            }
            else
            {
                // A successful reply with a theme replaces m_TableType. On failure, or without a
                // theme, the join still goes ahead with the current type.
                if(arkData.fields.ContainsKey("theme"))
                {
                    m_TableType = arkData.ToString("theme");
                }
            }
            EnterGame(m_HttpClient, m_TableType, m_CallBack);
        }

        /// <summary>
        /// Every payload passed here carries "callback" (a GameClientCallBack code), a readable
        /// "type" and "data".
        /// </summary>
        public delegate void Callback(JSON data);
        public Callback m_CallBack = null;

        /// <summary>
        /// Closes the socket and logs any failure, calls OnDestroy on each system, empties both
        /// collections and nulls every reference including _instance. The next Instance access
        /// therefore builds a fresh client and reruns Init_GameClient.
        /// </summary>
        public void CloseGameClient()
        {
            try
            {
                if (m_SocketClient != null)
                {
                    m_SocketClient.closeSocket();
                    m_IsSocketConnect = false;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[GameClient] Close Game Client Error "+e);
                m_IsSocketConnect = false;
            }

            foreach (var one in m_Systems.Values)
            {
                one.OnDestroy();
            }

            m_Systems.Clear();
            m_SystemsName.Clear();

            // Nulled outside the try, so the reference is cleared even if closeSocket throws.
            m_SocketClient = null;
            m_HttpClient = null;
            m_GameSystem = null;
            m_PlayerSystem = null;
            m_FishSystem = null;
            m_ItemSystem = null;
            m_SkillSystem = null;
            m_WeaponSystem = null;
            m_FishPK_WeaponSystem = null;
            m_JackpotSystem = null;
            m_GameMarqueeSystem = null;
            m_DailyRankSystem = null;
            m_Tablesystem = null;
            m_TournamentRankSystem = null;
            m_MissionSystem = null;
            m_StickerSystem = null;
            m_FishPK_GameSystem = null;
            _instance = null;
        }

        public ArkSocketClient getSocketClient()
        {
            return m_SocketClient;
        }
        public bool GetAchievementFlag = false;
    }
}
