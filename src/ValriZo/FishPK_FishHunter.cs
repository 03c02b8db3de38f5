using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JallaNia;

namespace ValriZo
{
    /// <summary>
    /// PK duel table scene controller: joins the battle chosen in the PK lobby, opens the fish
    /// screen after all loading signals arrive, and returns to the PK lobby on exit or error.
    /// The end of the duel itself is run by FishPK_GameSystem ("end_game").
    /// </summary>
    public class FishPK_FishHunter : MonoBehaviour
    {
        public EffectPreloadHandler preloadhandler;

        public string ServerURL = "http://127.0.0.1:8280/";
        public string Name = "test001";
        public string Table = "pk";
        public bool Demo = false;

        public bool flag_TableUpdate = false;
        public bool flag_PreLoad = false;
        public bool flag_FishsyncProcess = false;
        private Coroutine WaitingCoroutine;

        private float delayTime_Opnesceen = 1f;
        private float m_Original_fixedDeltatime = 0.2f;
        private Dictionary<int, string> MSG_content = new Dictionary<int, string>();

        void Awake()
        {
            // Same pacing as the normal table: 30 fps, physics about 30 steps per second.
            Application.targetFrameRate = 30;
            QualitySettings.vSyncCount = 0;
            m_Original_fixedDeltatime = Time.fixedDeltaTime;
            Time.fixedDeltaTime = 0.0333f;
        }

        void Start()
        {
            // In the fish game (the PK windows and FHPKTourCtrl read it; the PK lobby is kept as the machine state).
            DragonCtrl.State = DragonCtrl.DragonState.FISH_HUNTER;
            Global.Instance.Name = Name;
            Global.Instance.Demo = Demo;

            GameClient.Instance.getWeaponSystem().NetworkErrorEvent += OnNetworkErrorEvent;
            GameClient.Instance.getGameSystem().OnJoinTableFail += OnJoinTableFail;
            preloadhandler.OnPreloadFinish += OnPreloadFinish;
            UnitySteer2D.Behaviors.FishMaintainer.Instance.InitFishScripDone += OnFishsyncProcess;
            GameClient.Instance.getPlayerSystem().OnUpdateTableAction += OnUpdateTableAction;

            InitMSGContentDict();
            EnterGame();
        }

        /// <summary>
        /// From the PK lobby the round FHPKTourCtrl asked for is joined; without a lobby the device
        /// login path joins table "pk" (GameClient then enters a test battle).
        /// </summary>
        void EnterGame()
        {
            if (NetCnct.Instance != null && GameLogic_Lobby.Instance != null && PKTournament.FHPKTourCtrl.Instance != null)
            {
                Ark.ArkClient ArkClient = new Ark.ArkClient();
                bool isCN = GameLogic_Lobby.Instance.GetIPCountry() == "CN";
                ArkClient.clone(NetCnct.Instance.ArkClient, isCN ? GameLogic_Lobby.Instance.ServerCNUrl : GameLogic_Lobby.Instance.ServerUrl);
                GameLogic_Lobby.Instance.m_isHideTW_flag = isCN;

                // The battle is joined now that the table is up (ReqJoinRound: PK_JOIN_ROUND, then the wait for the
                // opponent); the battle id it hands over opens the duel table.
                PKTournament.FHPKTourCtrl.s_JoinRoundCallBack = battleId => Global.Instance.GameClient().EnterPKGame(ArkClient, GameLogic_Lobby.Instance.GetChooseRoom(), GameClientCallback, battleId);
                PKTournament.FHPKTourCtrl.Instance.ReqJoinRound();
            }
            else
            {
                StartCoroutine(WaitTableEnter());
            }
        }

        IEnumerator WaitTableEnter()
        {
            while (!TableLoader.Instance.IsTableReady)
                yield return null;

            Global.Instance.GameClient().EnterLobby(ServerURL, Global.Instance.Name, Table, GameClientCallback);
        }

        /// <summary>Same callback codes as FishHunter: 0 error, 3 and 4 message and leave, 5 and 6 warning panel.</summary>
        void GameClientCallback(JSON msg)
        {
            if (PopWindow_Global.Instance == null)
                return;

            int callback = msg.ToInt("callback");
            if (callback == 0)
            {
                JSON data = msg.ToJSON("data");
                int status = data == null ? 97 : data.ToInt("status");
                GameLogic_Lobby.Instance.LogServerError(data == null ? "S97" : "Server", status.ToString());
                Global.Instance.GameClient().ExitGame(status);
                SceneLoading.instance.ShowErrorMsg(MSG_content.ContainsKey(status) ? MSG_content[status] : MSG_content[97]);
            }
            else if (callback == 2)
            {
                Global.DebugLog("GameClientCallback SOCKET_CLOSE_GAME flag:" + msg.ToInt("data"));
            }
            else if (callback == 3 || callback == 4)
            {
                WeaponManager.Instance.m_bAutoShootOn = false;
                if (PopWindow_Global.Instance.WarningPanel.activeInHierarchy)
                    PopWindow_Global.Instance.WarningPanel.SetActive(false);
                ShowMsgAndExit(callback == 4 ? 0 : 7);
            }
            else if (callback == 5 || callback == 6)
            {
                // 5: the warning shows while the money sum is 10000 or more; 6: shown at once.
                bool show = callback == 6 || msg.ToFloat("data") >= 10000f;
                if (PopWindow_Global.Instance.WarningPanel.activeInHierarchy != show)
                    PopWindow_Global.Instance.WarningPanel.SetActive(show);
            }
        }

        void Update()
        {
            Global.Instance.GameClient().Update();
        }

        void OnDestroy()
        {
            GameClient.Instance.getPlayerSystem().OnUpdateTableAction -= OnUpdateTableAction;
            GameClient.Instance.getWeaponSystem().NetworkErrorEvent -= OnNetworkErrorEvent;
            GameClient.Instance.getGameSystem().OnJoinTableFail -= OnJoinTableFail;
            if (UnitySteer2D.Behaviors.FishMaintainer.Instance != null)
                UnitySteer2D.Behaviors.FishMaintainer.Instance.InitFishScripDone -= OnFishsyncProcess;
            preloadhandler.OnPreloadFinish -= OnPreloadFinish;
            GameClient.Instance.getWeaponSystem().ClearTimeoutMap();
            Time.fixedDeltaTime = m_Original_fixedDeltatime;
        }

        /// <summary>Leaves the duel for the PK lobby; FHPKTourCtrl closes the socket.</summary>
        public void ExitGame()
        {
            SceneLoading.instance.gameObject.SetActive(true);
            if (PKTournament.FHPKTourCtrl.Instance != null)
                PKTournament.FHPKTourCtrl.Instance.BackToPKLobby();
            else
                Global.Instance.GameClient().ExitGame((int)FishHunter.ExitGameType.gotolobby);
        }

        void ShowMsgAndExit(int msgKey)
        {
            PopWindow_Global.Instance.MSGPanel.UpdateMSG(MSG_content[msgKey], Msg_behavior_advance.TMsgType.High, delegate (GameObject obj) {
                ExitGame();
                PopWindow_Global.Instance.MSGPanel.CloseWindow(null);
            });
        }

        void OnUpdateTableAction()
        {
            flag_TableUpdate = true;
            CheckOpenScreenStart();
        }

        void OnPreloadFinish()
        {
            flag_PreLoad = true;
            CheckOpenScreenStart();
        }

        void OnFishsyncProcess()
        {
            flag_FishsyncProcess = true;
            CheckOpenScreenStart();
        }

        void CheckOpenScreenStart()
        {
            if (WaitingCoroutine == null)
                WaitingCoroutine = StartCoroutine(CheckOpenScreen());
        }

        IEnumerator CheckOpenScreen()
        {
            while (!flag_FishsyncProcess || !flag_PreLoad || !flag_TableUpdate || PlayerUIManager.Instance.IsInitFish_JP_Leaderboard() != 0)
                yield return null;

            flag_FishsyncProcess = flag_PreLoad = flag_TableUpdate = false;
            WaitingCoroutine = null;

            yield return new WaitForSeconds(delayTime_Opnesceen);
            if (SceneLoading.instance != null)
                SceneLoading.instance.Restriction = true;
            MainGameHandler.Instance.OpenFishScreen();
            if (GameLogic_Lobby.Instance != null)
                GameLogic_Lobby.Instance.LogEnterGame();
        }

        private void OnNetworkErrorEvent()
        {
            GameClient.Instance.ExitGame((int)FishHunter.ExitGameType.networkErrorEvent);
            ShowMsgAndExit((int)FishHunter.ExitGameType.networkErrorEvent);
        }

        private void OnJoinTableFail()
        {
            GameClient.Instance.ExitGame((int)FishHunter.ExitGameType.onJoinTableFail);
            ShowMsgAndExit((int)FishHunter.ExitGameType.onJoinTableFail);
        }

        void InitMSGContentDict()
        {
            foreach (int key in new int[] { 0, 1, 2, 4, 5, 6, 7, -1, -2, 97, 98 })
                MSG_content[key] = LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR" + key);
            MSG_content[(int)FishHunter.ExitGameType.networkErrorEvent] = LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR14");
            MSG_content[(int)FishHunter.ExitGameType.onJoinTableFail] = LanguageManager.Instance.GetStaticString("SYS_SOCKET_ERROR15");
        }
    }
}
