/*
 * Runs the fish table scene from entering the server to leaving it. Start attaches handlers to the
 * game client, the effect preloader and the fish maintainer. EnterGame then either clones the
 * lobby's Ark client to join the chosen room, or waits for TableLoader and enters through
 * ServerURL. Three loading signals set flags and share one CheckOpenScreen coroutine, which also
 * polls the jackpot and leaderboard init before DelayOpenScreen opens the fish screen. Server
 * callbacks and error events show localized text from MSG_content, which Start fills before
 * EnterGame runs, and the panel-confirmed and lobby-button exits all end in ExitGame loading the
 * lobby through ChangeSceneToLobby.
 */
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using JallaNia;

using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace ValriZo
{
    /// <summary>
    /// Game table scene controller: enters the game server, opens the fish screen after all loading
    /// signals arrive, and returns to the lobby on exit or error.
    /// </summary>
    public class FishHunter : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned in the scene, because Start and OnDestroy attach and detach
        /// OnPreloadFinish without a null check.
        /// </summary>
        public EffectPreloadHandler preloadhandler;

        /// <summary>
        /// Only the WaitTableEnter path sends this URL. EnterGame replaces it with the lobby's URL
        /// whenever a lobby exists.
        /// </summary>
        public string ServerURL = "http://127.0.0.1:8280/";
        public string Name = "test001";
        /// <summary>
        /// Start replaces this with the lobby's game level name, so GameLevel.rookie becomes
        /// "rookie". It is sent with Name only on the direct EnterLobby path.
        /// </summary>
        public string Table = "normal";
        public bool Demo = false;
        /// <summary>
        /// Set only after EnterLobby has been called in WaitTableEnter.
        /// </summary>
        private bool bLobbyEnter = false;

        /// <summary>
        /// Each loading flag is set by its own handler, and CheckOpenScreen clears all three
        /// together once everything has arrived.
        /// </summary>
        public bool flag_TableUpdate = false;
        public bool flag_PreLoad = false;
        public bool flag_FishsyncProcess = false;
        /// <summary>
        /// Holds the running CheckOpenScreen wait. It is reset to null when that wait finishes, so
        /// a later signal can start a new one.
        /// </summary>
        private Coroutine WaitingCoroutine;

        /// <summary>
        /// Pause in seconds between the end of loading and the opening of the fish screen.
        /// </summary>
        private float delayTime_Opnesceen = 1f;

        /// <summary>
        /// Awake replaces the initializer value with the physics step it finds, and OnDestroy puts
        /// that step back.
        /// </summary>
        private float m_Original_fixedDeltatime = 0.2f;

        /// <summary>
        /// Keys mix server status codes with ExitGameType values. Direct indexer lookups elsewhere
        /// use keys 0, 7, 97, 14 and 15, and each of these is added by InitMSGContentDict.
        /// </summary>
        private Dictionary<int, string> MSG_content = new Dictionary<int, string>();

        /// <summary>
        /// Exit codes passed to GameClient.ExitGame. The values 11, 14 and 15 also key their
        /// messages in MSG_content.
        /// </summary>
        public enum ExitGameType : int
        {
            gotolobby = 10,
            retryConnectFail = 11,
            applicationQuit = 12,
            changeLevel = 13,
            networkErrorEvent = 14,
            onJoinTableFail = 15,
        }

        #region Unity function
        void Awake()
        {
            // Frame rate is capped at 30 with vsync off, and physics steps at about 30 per second
            // to match. The old step is restored in OnDestroy.
            Application.targetFrameRate = 30;
            QualitySettings.vSyncCount = 0;
            m_Original_fixedDeltatime = Time.fixedDeltaTime;
            Time.fixedDeltaTime = 0.0333f;
        }

        void Start()
        {
            // The inspector name and demo setting are copied into Global before any entry call
            // reads them.
            Global.Instance.Name = Name;
            if (GameLogic_Lobby.Instance != null)
                Table = GameLogic_Lobby.Instance.gameLevel.ToString();
            Global.Instance.Demo = Demo;

            // The error handlers are attached before EnterGame starts joining the table.
            GameClient.Instance.getWeaponSystem().NetworkErrorEvent += OnNetworkErrorEvent;
            GameClient.Instance.getGameSystem().OnJoinTableFail += OnJoinTableFail;
            preloadhandler.OnPreloadFinish += OnPreloadFinish;
            UnitySteer2D.Behaviors.FishMaintainer.Instance.InitFishScripDone += OnFishsyncProcess;

            // Rookie tables do not wait for effect preloading, so the preload flag is set at once.
            if (GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.rookie)
                OnPreloadFinish();

            // Must run before EnterGame, because the callback and error handlers index MSG_content
            // directly.
            InitMSGContentDict();
            EnterGame();
            GameClient.Instance.getPlayerSystem().OnUpdateTableAction += OnUpdateTableAction;

            // UnLoadScene removes itself on the first scene unload of any kind.
            SceneManager.sceneUnloaded += UnLoadScene;

            // Sends an echo request every 300 seconds, starting 300 seconds after Start.
            InvokeRepeating("SendEchoHttp", 300, 300);
        }
        /// <summary>
        /// Picks the entry path. When both the lobby and NetCnct exist, a new Ark client is cloned
        /// from the lobby connection with the chosen server URL and joins the lobby's chosen room.
        /// Otherwise the scene waits for TableLoader.
        /// </summary>
        void EnterGame()
        {
            if (GameLogic_Lobby.Instance != null)
                ServerURL = GameLogic_Lobby.Instance.ServerUrl;

            // Without a lobby and network connection, the table is entered directly after
            // TableLoader is ready.
            if (NetCnct.Instance != null && GameLogic_Lobby.Instance != null)
            {
                // A fresh client is built so the cloned game connection can point at a different
                // URL from the lobby's own client.
                Ark.ArkClient ArkClient = new Ark.ArkClient();

                // Players located in CN connect through the CN server address; every other country
                // uses the normal address.
                if (GameLogic_Lobby.Instance.GetIPCountry() == "CN")
                {
                    ArkClient.clone(NetCnct.Instance.ArkClient, GameLogic_Lobby.Instance.ServerCNUrl);
                    if (GameLogic_Lobby.Instance != null)
                        GameLogic_Lobby.Instance.m_isHideTW_flag = true;
                }
                else
                {
                    ArkClient.clone(NetCnct.Instance.ArkClient, GameLogic_Lobby.Instance.ServerUrl);
                    if (GameLogic_Lobby.Instance != null)
                        GameLogic_Lobby.Instance.m_isHideTW_flag = false;
                }

                // Every server reply on this path is routed to GameClientCallback.
                Global.Instance.GameClient().EnterGame(ArkClient, GameLogic_Lobby.Instance.GetChooseRoom(), GameClientCallback, null);
            }
            else
            {
                StartCoroutine(WaitTableEnter());
            }
        }

        /// <summary>
        /// Polls once per frame with no timeout, then enters with ServerURL, Name and Table.
        /// </summary>
        IEnumerator WaitTableEnter()
        {
            while (!TableLoader.Instance.IsTableReady)
                yield return null;

            Global.Instance.GameClient().EnterLobby(ServerURL, Global.Instance.Name, Table, GameClientCallback);
            bLobbyEnter = true;
        }

        /// <summary>
        /// Without a PopWindow_Global the callback returns before reading msg, so nothing is shown
        /// and no exit happens.
        /// </summary>
        void GameClientCallback(JSON msg)
        {
            if (PopWindow_Global.Instance == null)
            {
                return;
            }

            // Callback codes: 0 error with a status, 2 socket closed, 3 and 4 show a message and
            // leave, 5 and 6 show the warning panel.
            int callback = msg.ToInt("callback");
            string type = msg.ToString("type");

            if (callback == 0)
            {
                JSON data = msg.ToJSON("data");
                if (data == null)
                {
                    // A callback 0 with no data still exits the game with code 1 and shows the
                    // general message under key 97.
                    Global.Instance.GameClient().ExitGame(1);
                    GameLogic_Lobby.Instance.LogServerError("S97");
                    SceneLoading.instance.ShowErrorMsg(MSG_content[97]);
                }
                else
                {
                    int status = data.ToInt("status");
                    GameLogic_Lobby.Instance.LogServerError("Server", status.ToString());
                    // For example, status 5 shows MSG_content[5], while status 3 has no entry and
                    // falls back to MSG_content[97].
                    Global.Instance.GameClient().ExitGame(status);
                    // The server status indexes MSG_content; a status missing from
                    // InitMSGContentDict shows the general error message instead.
                    SceneLoading.instance.ShowErrorMsg(MSG_content.ContainsKey(status) ? MSG_content[status] : MSG_content[97]);
                }
            }
            else if (callback == 1)
            {
            }
            else if (callback == 2)
            {
                // A socket close is only logged here. The scene stays open.
                int closeFlag = msg.ToInt("data");
                Global.DebugLog("GameClientCallback SOCKET_CLOSE_GAME flag:" + closeFlag);
            }
            else if (callback == 4)
            {
                // Auto shooting is turned off and the warning panel hidden before the
                // high-priority message appears. Confirming that message calls ExitGame and closes
                // the panel.
                WeaponManager.Instance.m_bAutoShootOn = false;
                if(PopWindow_Global.Instance.WarningPanel.activeInHierarchy)
                    PopWindow_Global.Instance.WarningPanel.SetActive(false);
                
                // The S0 log carries the current Restriction value, which DelayOpenScreen sets
                // once the fish screen opens.
                GameLogic_Lobby.Instance.LogServerError("S0", SceneLoading.instance.Restriction.ToString());
                PopWindow_Global.Instance.MSGPanel.UpdateMSG(MSG_content[0], Msg_behavior_advance.TMsgType.High, delegate (GameObject obj) {
                    this.ExitGame();
                    PopWindow_Global.Instance.MSGPanel.CloseWindow(null);
                });
            }
            else if (callback == 3)
            {
                // Same flow as callback 4 but with message 7 and the S7 log. Here the log is
                // written before the warning panel is hidden.
                WeaponManager.Instance.m_bAutoShootOn = false;
                GameLogic_Lobby.Instance.LogServerError("S7");
                if(PopWindow_Global.Instance.WarningPanel.activeInHierarchy)
                    PopWindow_Global.Instance.WarningPanel.SetActive(false);

                PopWindow_Global.Instance.MSGPanel.UpdateMSG(MSG_content[7], Msg_behavior_advance.TMsgType.High, delegate (GameObject obj) {
                    this.ExitGame();
                    PopWindow_Global.Instance.MSGPanel.CloseWindow(null);
                });
            }
            else if (callback == 5)
            {
                // For example, 9999.5 hides the panel and 10000 shows it.
                float money = msg.ToFloat("data");
                if (PopWindow_Global.Instance)
                {
                    // The warning panel shows at 10000 or more and hides below that.
                    if (money >= 10000f)
                    {
                        if (!PopWindow_Global.Instance.WarningPanel.activeInHierarchy)
                            PopWindow_Global.Instance.WarningPanel.SetActive(true);
                    }
                    else
                    {
                        if (PopWindow_Global.Instance.WarningPanel.activeInHierarchy)
                            PopWindow_Global.Instance.WarningPanel.SetActive(false);
                    }
                }
            }
            else if (callback == 6)
            {
                if (PopWindow_Global.Instance)
                {
                    // The error is logged only when the panel turns on, so repeated callback 6
                    // messages log once while it stays visible.
                    if (!PopWindow_Global.Instance.WarningPanel.activeInHierarchy)
                    {
                        PopWindow_Global.Instance.WarningPanel.SetActive(true);

                        Debug.LogError("[ GameClientCallback ] Warning  ");
                    }
                }
            }
        }

        void Update()
        {
            // Drives the game client once per frame.
            Global.Instance.GameClient().Update();
        }

        /// <summary>
        /// Invoked by name through InvokeRepeating, so renaming this method would stop the echo
        /// without any compile error.
        /// </summary>
        private void SendEchoHttp()
        {
            if (GameLogic_Lobby.Instance != null)
            {
                GameLogic_Lobby.Instance.SendEchoHttp();
            }
        }

        /// <summary>
        /// Unsubscribes from the long-lived game client events so they do not call into a destroyed
        /// scene object.
        /// </summary>
        void OnDestroy()
        {
            GameClient.Instance.getPlayerSystem().OnUpdateTableAction -= OnUpdateTableAction;
            GameClient.Instance.getWeaponSystem().NetworkErrorEvent -= OnNetworkErrorEvent;
            GameClient.Instance.getGameSystem().OnJoinTableFail -= OnJoinTableFail;
            preloadhandler.OnPreloadFinish -= OnPreloadFinish;
            if (UnitySteer2D.Behaviors.FishMaintainer.Instance != null)
                UnitySteer2D.Behaviors.FishMaintainer.Instance.InitFishScripDone -= OnFishsyncProcess;
            // Clears the weapon system's timeout map when the scene goes away.
            GameClient.Instance.getWeaponSystem().ClearTimeoutMap();

            if (PopWindow_Global.Instance != null && PopWindow_Global.Instance.SignalPanel != null)
            {
                PopWindow_Global.Instance.SignalPanel.SetActive(false);
            }

            // Restores the physics step that Awake replaced.
            Time.fixedDeltaTime = m_Original_fixedDeltatime;
        }

        void OnApplicationQuit()
        {
            // Only the direct-lobby path sets bLobbyEnter, so quitting after the other entry path
            // sends no exit.
            if (bLobbyEnter)
                Global.Instance.GameClient().ExitGame((int)ExitGameType.applicationQuit);
        }
        #endregion

        #region CheckQuit function

        /// <summary>
        /// Matches the message panel callback signature. Cancelling only closes the window.
        /// </summary>
        void OnCancelQuit(GameObject Go)
        {
            PopWindow_Global.Instance.MSGPanel.CloseWindow(null);
        }

        /// <summary>
        /// Accepting quits through GotoLobby, which tells the server and then loads the lobby.
        /// </summary>
        void OnAcceptQuit(GameObject Go)
        {
            GotoLobby();
        }
        #endregion

        #region Btn function
        public void OnClickGoToLobby()
        {
            // A click that IsCanClick refuses does nothing, so no online time is logged.
            if (!Global.Instance.IsCanClick())
                return;

            // Log Player online time.
            GameClient.Instance.getPlayerSystem().SetPlayerOnlineTimeLog();
            GotoLobby();
        }
        #endregion

        #region GotoRoom function
        /// <summary>
        /// Sends exit code 10 to the server first, then starts the local scene change.
        /// </summary>
        public void GotoLobby()
        {
            Global.Instance.GameClient().ExitGame((int)ExitGameType.gotolobby);
            ExitGame();
        }
        /// <summary>
        /// Only loads the lobby. It sends no exit code, so callers that must tell the server call
        /// GameClient.ExitGame themselves before this.
        /// </summary>
        public void ExitGame()
        {
            SceneLoading.instance.gameObject.SetActive(true);
            // The loading screen is activated before the coroutine's 0.1 second wait and the
            // unload.
            StartCoroutine(ChangeSceneToLobby());
        }

        private void UnLoadScene(Scene unloadedScene)
        {
            // Detaching here means the handler runs at most once per subscription.
            SceneManager.sceneUnloaded -= UnLoadScene;
        }

        #endregion

        /// <summary>
        /// Each of the three loading signals sets its flag and starts one shared wait coroutine;
        /// the null check keeps a second one from starting.
        /// </summary>
        void OnUpdateTableAction()
        {
            Global.DebugLog("OnUpdateTableAction !!!");
            flag_TableUpdate = true;
            if (WaitingCoroutine == null)
                WaitingCoroutine = StartCoroutine(CheckOpenScreen());
        }

        void OnPreloadFinish()
        {
            Global.DebugLog("OnPreloadFinish !!!");
            flag_PreLoad = true;
            if (WaitingCoroutine == null)
                WaitingCoroutine = StartCoroutine(CheckOpenScreen());
        }

        void OnFishsyncProcess()
        {
            Global.DebugLog("OnFishsyncProcess !!!");
            flag_FishsyncProcess = true;
            if (WaitingCoroutine == null)
                WaitingCoroutine = StartCoroutine(CheckOpenScreen());
        }

        IEnumerator CheckOpenScreen()
        {
            // Waits for fish sync, preload, table update and the jackpot and leaderboard init,
            // which reports 0 when finished.
            while (!flag_FishsyncProcess || !flag_PreLoad || !flag_TableUpdate || PlayerUIManager.Instance.IsInitFish_JP_Leaderboard() != 0)
                yield return null;

            // Flags are cleared so a later round of loading signals must arrive again before the
            // screen opens.
            flag_FishsyncProcess = flag_PreLoad = flag_TableUpdate = false;
            WaitingCoroutine = null;

            // Run as a separate coroutine so the logging and sale picture download below happen
            // right away, not after the delay.
            StartCoroutine(DelayOpenScreen());

            if (GameLogic_Lobby.Instance != null)
            {
                GameLogic_Lobby.Instance.LogEnterGame();
                GameLogic_Lobby.Instance.LobbySalePictureDownload(gameObject);
            }
        }

        IEnumerator DelayOpenScreen()
        {
            // Once the delay has passed, Restriction is set before the fish screen opens, and
            // later S0 logs report it as true.
            yield return new WaitForSeconds(delayTime_Opnesceen);

            if (SceneLoading.instance != null)
                SceneLoading.instance.Restriction = true;
            MainGameHandler.Instance.OpenFishScreen();
        }

        private void OnNetworkErrorEvent()
        {
            // Tells the server the exit code 14, then shows message 14. Confirming the message
            // leaves for the lobby.
            GameClient.Instance.ExitGame((int)ExitGameType.networkErrorEvent);
            PopWindow_Global.Instance.MSGPanel.UpdateMSG(MSG_content[(int)ExitGameType.networkErrorEvent], Msg_behavior_advance.TMsgType.High, delegate (GameObject o) {
                this.ExitGame();
                PopWindow_Global.Instance.MSGPanel.CloseWindow(null);
            });
        }
        private void OnJoinTableFail()
        {
            // Same flow as the network error, with code and message 15.
            GameClient.Instance.ExitGame((int)ExitGameType.onJoinTableFail);
            PopWindow_Global.Instance.MSGPanel.UpdateMSG(MSG_content[(int)ExitGameType.onJoinTableFail], Msg_behavior_advance.TMsgType.High, delegate (GameObject o) {
                this.ExitGame();
                PopWindow_Global.Instance.MSGPanel.CloseWindow(null);
            });
        }
        
        IEnumerator ChangeSceneToLobby()
        {
            // Waits 0.1 seconds, then asks the lobby to unload this scene. Without a lobby, the
            // loading screen stays on and nothing is unloaded.
            WaitForSeconds scds = new WaitForSeconds(0.1f);
            yield return scds;
            if (GameLogic_Lobby.Instance != null)
                GameLogic_Lobby.Instance.GotoUnloadScene();
        }

        /// <summary>
        /// Builds a code for the loading steps still missing, e.g. no preload and leaderboard
        /// pending gives "PR".
        /// </summary>
        public string GetTimeOutReason()
        {
            string reason = "";
            if (!flag_FishsyncProcess)
                reason += "F";
            if (!flag_PreLoad)
                reason += "P";
            if (!flag_TableUpdate)
                reason += "T";
            // The init status is read up to three times. Codes 3, 2 and 1 add JR, R and J, and any
            // other value adds nothing, so all flags false with status 3 gives "FPTJR".
            if (PlayerUIManager.Instance.IsInitFish_JP_Leaderboard() == 3)
                reason += "JR";
            else if (PlayerUIManager.Instance.IsInitFish_JP_Leaderboard() == 2)
                reason += "R";
            else if (PlayerUIManager.Instance.IsInitFish_JP_Leaderboard() == 1)
                reason += "J";

            return reason;
        }

        /// <summary>
        /// Keys match the callback statuses and ExitGameType values. Calling this twice throws on
        /// duplicate keys.
        /// </summary>
        public void InitMSGContentDict()
        {
            // Negative statuses -1 and -2 and the codes 97 and 98 get their own entries next to
            // the small statuses.
            MSG_content.Add(0, LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR0"));
            MSG_content.Add(1, LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR1"));
            MSG_content.Add(2, LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR2"));
            MSG_content.Add(4, LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR4"));
            MSG_content.Add(5, LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR5"));
            MSG_content.Add(6, LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR6"));
            MSG_content.Add(7, LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR7"));
            MSG_content.Add(-1, LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR-1"));
            MSG_content.Add(-2, LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR-2"));
            MSG_content.Add(97, LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR97"));
            MSG_content.Add(98, LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR98"));
            // Keys 11, 14 and 15 come from the enum, so changing an ExitGameType value moves its
            // message key too.
            MSG_content.Add((int)ExitGameType.retryConnectFail, LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR11"));
            MSG_content.Add((int)ExitGameType.networkErrorEvent, LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR14"));
            MSG_content.Add((int)ExitGameType.onJoinTableFail, LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR15"));
        }

        public void RookieGoToNormal()
        {
            Debug.LogError("RookieGoToNormal");
            if (GameLogic_Lobby.Instance != null)
                GameLogic_Lobby.Instance.isRookieGoToNormalFlag = true;

            // The shared DragonCtrl data is created on first use and then overwritten with the new
            // room and bet.
            if (DragonCtrl.sFishHunterData == null)
                DragonCtrl.sFishHunterData = new FishHunterData();

            // A VIP level above 1 moves the rookie to the vip room; otherwise normal, with a bet
            // of 500.
            DragonCtrl.sFishHunterData.sChooseRoom = UserData.Instance.m_iVIPLv > 1 ? "vip" : "normal";
            DragonCtrl.sFishHunterData.iChooseBet = 500;
            // Leaves the table the same way as the lobby button, exit code 10 included, with the
            // flag and the room choice already stored.
            GotoLobby();
        }
    }
}
