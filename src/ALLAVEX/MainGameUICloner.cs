/*
 * Builds the in-game slot-machine UI when this component wakes. Awake creates a "FaFaFaUiRoot"
 * holder under the scene's UICamera and adds the machine components. It then runs CreateCommonUI
 * at once and starts the SetupUI coroutine, which loads prefabs mainly from Resources and, for the
 * PK, arena and community pieces, from BundleCtrl. Most clones are parented to that holder, with
 * panel depths layered so that message windows sit above the league window, which sits above the
 * top bar. In PK and arena lobbies, handlers are subscribed to machine-host events during setup,
 * and OnDestroy removes them again.
 */
using UnityEngine;
using System.Collections;
using ALLAVEX;
using League;

namespace ALLAVEX
{
    public class MainGameUICloner : MonoBehaviour
    {
        private readonly string TOP_BAR_PREFAB_NAME = "MainTopBar";

        //For Depth
        readonly int MINIJP_DEPTH = 60;
        /// <summary>
        /// Start depth handed to TopBarManager; the MultiJPRoot panel uses one less (64) so it
        /// draws just beneath the top bar.
        /// </summary>
        readonly int TOP_BAR_DEPTH = 65;

        private readonly string MESSAGEROOT_PREFAB_NAME = "MessageRoot";

        /// <summary>
        /// Depth for both message-root panels, above the league window (2950) and the top bar
        /// range.
        /// </summary>
        readonly int MESSAGEROOT_DEPTH = 3010;
        /// <summary>
        /// Cached UIPanel on this GameObject, filled lazily by SetDynamicPanelDepth.
        /// </summary>
        UIPanel m_DynamicUIBarPanel;

        private GameObject _topBarPrefab;

        private readonly string MULTLANG_PIC_MANAGER_PREFAB_NAME = "MultLanPicManager_Machine";
        private readonly string ACHIEVEMENT_HUD_ROOT_PREFAB_NAME = "AchievementHUDRoot_Machine";

        private readonly string COIN_EFFECT = "CoinEffect";
        private readonly string MACHINE_TUTORIAL = "MachineTutorial";

        //for pk
        private GameObject _pkTopBarPrefab;
        //for ARENA
        private GameObject _arenaTopBarPrefab;

        private GameObject _lowPartPrefab;

        private GameObject _coinEffectPrefab;
        private GameObject _machineTutorialPrefab;

        /// <summary>
        /// Main top bar clone; CreatePK and CreateArena read it, so it must be created before they
        /// run.
        /// </summary>
        private GameObject m_TopBarObject;

        private GameObject m_CoinEffectObject;
        private GameObject m_MachineTutorialObject;

        /// <summary>
        /// Stays null when m_IsCreateMachineHost is false; CreateCommonUI, CreatePK, CreateArena
        /// and OnDestroy then fall through to the MachineHostEx or generic host paths.
        /// </summary>
        private MachineHost m_MachineHost = null;
        private SlotAchievementCalculatorMonoTimer m_SlotAchievementCalculatorMonoTimer = null;

        /// <summary>
        /// Parent for most clones; each assignment falls back to this GameObject's transform only
        /// if it is null.
        /// </summary>
        private Transform _RootTf;

        //for League
        readonly int LEAGUE_WINDOW_DEPTH = 2950;
        readonly string LEAGUE_WINDOW_PREFAB_NAME = "LeagueIngameRacingWindow";

        /// <summary>
        /// Inspector switches that each gate one piece of UI; clearing one skips both the load and
        /// the instantiation.
        /// </summary>
        public bool m_bIsCreateTopBar = true;
        public bool m_bIsCreateLowerBar = true;
        public bool m_IsCreateMessageRoot = true;
        public bool m_isCreateMultLangPicManager = true;
        public bool m_isCreateAchievementHudRoot = true;
        public bool m_bIsCreatCoinEffect = true;
        
        public bool m_bIsCreatTutorial = true;
        public bool m_IsCreateLeagueTournament = true;
        public bool m_IsCreateMachineHost = true;

       

        void Awake()
        {
           
            // Switches to portrait only when the app wants portrait and the current view
            // orientation differs; a landscape app is left as is.
            if (ScreenCtrl.Instance.AppOrientation != ScreenCtrl.Instance.ScreenViewOrientation && ScreenCtrl.Instance.AppOrientation == ScreenOrientation.Portrait)
            {
                ScreenCtrl.Instance.ScreenPortrait(true);
            }
            DragonCtrl.State = DragonCtrl.DragonState.MACHINE;

            // Must precede CreateCommonUI and SetupUI, which parent their clones to this root.
            _RootTf = CreateFaFaFaUiRoot();

            if (m_IsCreateMachineHost)
            {
                // Added before CreateCommonUI because that method checks m_MachineHost to decide
                // which host receives the MultiJPRoot.
                m_MachineHost = gameObject.AddComponent<MachineHost>();
            }

            m_SlotAchievementCalculatorMonoTimer = gameObject.AddComponent<SlotAchievementCalculatorMonoTimer>();

            // Common UI is built synchronously in Awake; the rest comes from the coroutine, whose
            // first part runs before StartCoroutine returns and whose remainder resumes a frame
            // later in PK or arena lobbies.
            CreateCommonUI();
            StartCoroutine(SetupUI());

            DeviceInfo.SendGamePlayToAppier(DragonCtrl.s_sNowMachineName);
        }

        private void CreateCommonUI()
        {
            //for multipic manager
            if (m_isCreateMultLangPicManager)
            {
                GameObject multipicmanager_go = Resources.Load(MULTLANG_PIC_MANAGER_PREFAB_NAME) as GameObject;
                if (multipicmanager_go != null)
                {
                    GameObject multipicmanager = Instantiate(multipicmanager_go) as GameObject;
                    // The picture manager is given zero scale, so it is present in the hierarchy
                    // but draws nothing visible.
                    multipicmanager.transform.parent = _RootTf != null ? _RootTf : gameObject.transform;

                    multipicmanager.transform.localScale = Vector3.zero;
                }
            }

            if (m_IsCreateMessageRoot)
            {
                GameObject MessageRootPrefab = Resources.Load(MESSAGEROOT_PREFAB_NAME) as GameObject;
                if (MessageRootPrefab != null)
                {
                    GameObject MessageRootClone = Instantiate(MessageRootPrefab) as GameObject;
                    MessageRootClone.transform.parent = _RootTf != null ? _RootTf : gameObject.transform;
                    // Pad devices get 0.9, others 1; in portrait this is then multiplied by the
                    // 1920x1080 factor, so a pad in portrait with a factor of 0.5 ends at 0.45.
                    MessageRootClone.transform.localScale = Vector3.one * (BaseFunc.IsPadScale ? 0.9f : 1f);
                    MessageRootClone.GetComponent<UIPanel>().depth = MESSAGEROOT_DEPTH;
                    if (ScreenCtrl.Instance.IsScreenPortrait)
                    {
                        MessageRootClone.transform.localScale *= BaseFunc.s_f1920x1080ScaleSize;
                    }
                }
                // In portrait a second, landscape-fitted message root is also created at the same
                // depth, so two message roots exist.
                if (ScreenCtrl.Instance != null && ScreenCtrl.Instance.IsScreenPortrait)
                {
                    GameObject msgRootPrefab = Resources.Load("MessageRoot_PortraitToLandscape") as GameObject;
                    if (msgRootPrefab != null)
                    {
                        GameObject msgRoot = Instantiate(msgRootPrefab) as GameObject;
                        msgRoot.transform.parent = _RootTf != null ? _RootTf : gameObject.transform;
                        msgRoot.transform.localScale = GetFitHight640LanscapeScale();
                        msgRoot.GetComponent<UIPanel>().depth = MESSAGEROOT_DEPTH;
                    }
                }
            }

            //for MultiJPRoot
            GameObject goMultiJPRoot = new GameObject();
            goMultiJPRoot.name = "MultiJPRoot";
            UIPanel mp = goMultiJPRoot.AddComponent<UIPanel>();
            mp.depth = TOP_BAR_DEPTH - 1;

            UIAnchor ma = goMultiJPRoot.AddComponent<UIAnchor>();
            ma.uiCamera = Camera.main;
            ma.side = UIAnchor.Side.Top;
            ma.runOnlyOnce = true;
            goMultiJPRoot.transform.parent = _RootTf != null ? _RootTf : gameObject.transform;
            goMultiJPRoot.transform.localScale = Get1136Scale();
            goMultiJPRoot.transform.localPosition = new Vector3(0f, 228f, 0f);
            // Host choice runs in priority order: the added MachineHost, then MachineHostEx, then
            // MachineHostGeneric; only the first match is used.
            if (m_MachineHost != null)
            {
                m_MachineHost.m_MultiJPRoot = goMultiJPRoot.transform;
            }
            else if (MachineHostEx.isMachineHostEx)
            {
                MachineHostEx.Instance.m_MultiJPRoot = goMultiJPRoot.transform;

                string JP = "SlotWinEffectManager";
                // The win-effect prefab name gets "_Portrait" appended in portrait, so both
                // variants must exist in Resources.
                if (ScreenCtrl.Instance != null && ScreenCtrl.Instance.IsScreenPortrait)
                {
                    JP += "_Portrait";
                  
                }
                GameObject jp = Resources.Load(JP) as GameObject;
                if (jp != null)
                {
                    GameObject jpjp = Instantiate(jp) as GameObject;
                    // The win-effect manager is parented to this GameObject rather than the UI
                    // root and kept at unit scale.
                    jpjp.transform.parent = gameObject.transform;
                    jpjp.transform.localPosition = Vector3.zero;
                    jpjp.transform.localScale = _CheckScreenScale();
                    MachineHostEx.Instance.SetSlotAwardEffect(jpjp);
                }
            }else if (MachineHostGeneric.Instance.IsMachineGeneric())
            {
                string jpname = "SlotWinEffectManager";
                if (ScreenCtrl.Instance != null && ScreenCtrl.Instance.IsScreenPortrait)
                {
                    jpname += "_Portrait";

                }
                GameObject jp = Resources.Load(jpname) as GameObject;
                if (jp != null)
                {
                    GameObject jpjp = Instantiate(jp) as GameObject;
                    jpjp.transform.parent = gameObject.transform;
                    jpjp.transform.localPosition = Vector3.zero;
                    jpjp.transform.localScale = _CheckScreenScale();

                    // The generic host receives only the SlotAwardManager component, and only when
                    // the prefab carries one.
                    SlotAwardManager sam = jpjp.GetComponent<SlotAwardManager>();
                    if (sam != null) {
                        MachineHostGeneric.Instance.SetAwardManager(sam);
                    }

                }

            }
        }

        /// <summary>
        /// Runs the ordered setup: league window, top bar, coin effect, achievement HUD, lower bar,
        /// lobby-specific UI and then social features. The achievement HUD reads the top bar's
        /// depth, and CreatePK or CreateArena read m_TopBarObject, so this order matters.
        /// </summary>
        IEnumerator SetupUI()
        {

            if (m_IsCreateLeagueTournament)
            {
                // The league window is shown only outside the PK and arena lobbies and only for
                // players above level 1.
                if (DragonCtrl.MachineState != DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY &&
                    DragonCtrl.MachineState != DragonCtrl.DragonState.ARENA_LOBBY &&
                    UserData.Instance.m_iLv > 1)
                {
                    // for League 
                    GameObject ingamePrefab = Resources.Load(LEAGUE_WINDOW_PREFAB_NAME) as GameObject;
                    if (ingamePrefab != null)
                    {
                        GameObject ingameWindow = Instantiate(ingamePrefab) as GameObject;
                        ingameWindow.transform.parent = _RootTf != null ? _RootTf : gameObject.transform;
                        ingameWindow.transform.localScale = Get1136Scale();
                        ingameWindow.GetComponent<League.LGIngameMainWindow>().SetPanelDetph(LEAGUE_WINDOW_DEPTH);

                        if (ScreenCtrl.Instance != null && ScreenCtrl.Instance.IsScreenPortrait)
                        {

                            UIAnchor anchor = ingameWindow.GetComponent<UIAnchor>();
                            if (anchor != null)
                            {
                                // In portrait the anchor is pushed down by 4% of the screen height
                                // and enabled so the offset is applied.
                                anchor.relativeOffset = new Vector2(0, 0.04f);
                                anchor.enabled = true;
                            }
                        }
                    }
                }
            }
            //for TopBar
            if (m_bIsCreateTopBar)
            {
                // Portrait uses the "_Portrait" prefab with GetPortraitScale; landscape uses the
                // base prefab at 0.9 on pads and 1 elsewhere.
                Vector3 scale;
                if (ScreenCtrl.Instance != null && ScreenCtrl.Instance.IsScreenPortrait)
                {

                    _topBarPrefab = Resources.Load(TOP_BAR_PREFAB_NAME + "_Portrait") as GameObject;
                    scale = GetPortraitScale();
                }
                else
                {
                    _topBarPrefab = Resources.Load(TOP_BAR_PREFAB_NAME) as GameObject;
                    if (BaseFunc.IsPadScale)
                    {
                        scale = new Vector3(0.9f, 0.9f, 0.9f);
                    }
                    else
                    {
                        scale = Vector3.one;
                    }
                }
                if (_topBarPrefab != null)
                {
                    m_TopBarObject = Instantiate(_topBarPrefab) as GameObject;
                    m_TopBarObject.transform.parent = _RootTf != null ? _RootTf : gameObject.transform;
                    m_TopBarObject.transform.localScale = scale;

                    // The top bar is configured through the TopBarManager singleton rather than
                    // through the clone, so that singleton must be live once the prefab is
                    // instantiated.
                    TopBarManager tbm = TopBarManager.MonoRef;
                    tbm.SetAnchorToTop();
                    tbm.SetPanelDepthStartWith(TOP_BAR_DEPTH);
                    tbm.SetTopBarDisplay();
                }
                else
                {
                    Debug.LogError("MainTopBar is null");
                }
            }

            if (m_bIsCreatCoinEffect)
            {
                _coinEffectPrefab = Resources.Load(COIN_EFFECT) as GameObject;
                if (_coinEffectPrefab != null)
                {
                    m_CoinEffectObject = Instantiate(_coinEffectPrefab) as GameObject;
                    m_CoinEffectObject.transform.parent = _RootTf != null ? _RootTf : gameObject.transform;
                    m_CoinEffectObject.transform.localScale = new Vector3(BaseFunc.s_f1920x1080ScaleSize, BaseFunc.s_f1920x1080ScaleSize, BaseFunc.s_f1920x1080ScaleSize);


                }
                else
                {
                    Debug.LogError("CoinEffect is null");
                }

            }

            //for AchievementHudRoot
            if (m_isCreateAchievementHudRoot)
            {
                GameObject achievementHudRootPrefab = Resources.Load(ACHIEVEMENT_HUD_ROOT_PREFAB_NAME) as GameObject;
                if (achievementHudRootPrefab != null)
                {
                    GameObject achievementHudRootClone = Instantiate(achievementHudRootPrefab) as GameObject;
                    achievementHudRootClone.transform.parent = _RootTf != null ? _RootTf : gameObject.transform;
                    achievementHudRootClone.transform.localPosition = Vector3.zero;
                    achievementHudRootClone.transform.localScale = Get1136Scale();
                    // Sits 10 above the top bar's final panel depth. With the top bar absent,
                    // the prefab's own panel depth is kept.
                    if (TopBarMainRoot.MonoRef != null)
                    {
                        int finalDepth = TopBarMainRoot.MonoRef.GetPanelFinelDepth;
                        achievementHudRootClone.GetComponent<UIPanel>().depth = (finalDepth + 10);
                    }
                }
            }

            //for Lower Bar
            GameObject _InGameDownbar = null;
            if (m_bIsCreateLowerBar)
            {
                
                _lowPartPrefab = Resources.Load("InGameDownBar_Robin") as GameObject;
                if (_lowPartPrefab != null)
                {
                    _InGameDownbar = Instantiate(_lowPartPrefab) as GameObject;
                    // Parented to this GameObject, not the UI root.
                    _InGameDownbar.transform.parent = gameObject.transform;
                    _InGameDownbar.transform.localPosition = Vector3.zero;
                    _InGameDownbar.transform.localScale = _CheckScreenScale();

                    // In tournaments the lower bar is still created but is hidden.
                    if (GameData.Instance.IsTournament)
                    {
                        _InGameDownbar.SetActive(false);
                    }
                }
            }

            if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
            {
                CreatePK();
                // The rest of setup resumes at the end of the frame, after the lobby UI has had
                // one frame to initialize.
                yield return new WaitForEndOfFrame();

            }
            else if ( DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY ) {

                CreateArena();
                yield return new WaitForEndOfFrame();
            }

            // Social and event extras appear only outside the bonus scene and the lobbies, for
            // machine IDs without "BingoBingo", above level 1 and not on low-end Android devices.
            if (LoadSceneManager.Instance.NowState != SceneState.Machine_Bonus && DragonCtrl.MachineState != DragonCtrl.DragonState.ARENA_LOBBY && DragonCtrl.MachineState != DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
            {
                if (!DragonCtrl.s_sNowMachineID.Contains("BingoBingo"))
                {
                    if (UserData.Instance.m_iLv > 1)
                    {
                        if(!(Application.platform == RuntimePlatform.Android &&  ArgsCtrl.Instance.IsLowEndDevice))
                        {
                            //加入遊戲內互動裝置上去
                            CreateInGameCommunity();

                            // for GroupCompetition
                            if (SocialNoticeBroadcastCtrl.Instance.CheckEventArrival("group_competition"))
                            {
                                GameObject prefabObject = BundleCtrl.Instance.GetResObject("GameSleigh") as GameObject;
                                if (prefabObject != null)
                                {
                                    GameObject groupCompetitionEffect = Instantiate(prefabObject, gameObject.transform) as GameObject;
                                    if (ScreenCtrl.Instance != null && ScreenCtrl.Instance.IsScreenPortrait)
                                    {
                                        // The sleigh effect's position differs between portrait
                                        // and landscape; both offsets are relative to this
                                        // GameObject.
                                        groupCompetitionEffect.transform.localPosition = new Vector3(-214f, -391f, 0);
                                    }
                                    else
                                    {
                                        groupCompetitionEffect.transform.localPosition = new Vector3(-286, -187f, 0);
                                    }
                                    groupCompetitionEffect.transform.localScale = Vector3.one;
                                }
                            }

                            if (SocialNoticeBroadcastCtrl.Instance.CheckEventArrival("event_activity_store") || SocialNoticeBroadcastCtrl.Instance.CheckEventArrival("event_monopoly"))
                            {
                                // The item controller is initialized with the lower bar's
                                // transform when that bar exists and with null otherwise.
                                SolleZa.EventSystem_GotItemCtrl ctrl = gameObject.AddComponent<SolleZa.EventSystem_GotItemCtrl>();
                                if (ctrl != null)
                                {
                                    if (_InGameDownbar != null)
                                    {
                                        ctrl.Init(_InGameDownbar.transform);
                                    }
                                    else
                                    {
                                        ctrl.Init(null);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Runs last, so in lobbies the panel depth is applied one frame after the other UI.
            SetDynamicPanelDepth();
        }

        /// <summary>
        /// Looks up and caches this GameObject's UIPanel once, then sets its depth from the global
        /// in-game dynamic depth; it does nothing if no panel is present.
        /// </summary>
        void SetDynamicPanelDepth()
        {
            if (m_DynamicUIBarPanel == null)
            {
                m_DynamicUIBarPanel = gameObject.GetComponent<UIPanel>();
            }
            if (m_DynamicUIBarPanel != null)
            {
                m_DynamicUIBarPanel.depth = DragonCtrl.s_iInGameDynamicPanelDepth;
            }
        }

        /// <summary>
        /// Builds the PK tournament lobby: the window handler with its message root, the PK top bar
        /// bound to the UI camera, and event links from the machine host to PKTourCtrl that
        /// OnDestroy later removes.
        /// </summary>
        void CreatePK()
        {
            //for PKLobby
            GameObject PKLobbyPrefab = BundleCtrl.Instance.GetResObject("PKWindowHandler") as GameObject;
            if (PKLobbyPrefab != null)
            {
                GameObject PKLobbyClone = Instantiate(PKLobbyPrefab) as GameObject;
                PKLobbyClone.transform.parent = gameObject.transform;
                PKLobbyClone.transform.localPosition = Vector3.zero;
                PKLobbyClone.transform.localScale = Vector3.one;

                Transform msgRoot = GameObject.FindGameObjectWithTag("Message").transform;
                // Adds a download process only when none exists yet, so only one instance is
                // created.
                if (PKTournament.PKTourDownloadProc.Instance == null)
                {
                    PKLobbyClone.AddComponent<PKTournament.PKTourDownloadProc>();
                }

                if (msgRoot != null)
                {
                    PKLobbyClone.GetComponent<PKTournament.PKTourWindowHandler>().m_MsgRoot = msgRoot;
                }
                else
                {
                    Debug.LogError("Message root is missing");
                }
            }

            _pkTopBarPrefab = BundleCtrl.Instance.GetResObject("PKTopBar2017") as GameObject;
            if (_pkTopBarPrefab != null)
            {
                GameObject pkTopBarClone = Instantiate(_pkTopBarPrefab);

                // for machine animators to show information directly
                pkTopBarClone.transform.parent = gameObject.transform;
                pkTopBarClone.transform.localPosition = Vector3.zero;
                pkTopBarClone.transform.localScale = _CheckScreenScale();
                pkTopBarClone.SetActive(true);
                // ScreenControl is added only when MachineHostEx is the active host.
                if (MachineHostEx.isMachineHostEx)
                {
                    pkTopBarClone.AddComponent<ScreenControl>();
                }
                
                
                // Uses m_TopBarObject, and is skipped when the main top bar was not created.
                if (m_TopBarObject != null)
                {
                    UIAnchor anchor = m_TopBarObject.GetComponent<UIAnchor>();
                    // Sets the main top bar's anchor offset to 10 screen heights, as CreateArena
                    // does too.
                    anchor.relativeOffset = new Vector2(0, 10f);
                }

                try
                {
                    // Failures while binding the anchor camera are logged and do not stop the host
                    // subscriptions below.
                    PKTournament.PKTourContestTopBarCtrl topbar = pkTopBarClone.GetComponent<PKTournament.PKTourContestTopBarCtrl>();
                    topbar.m_Anchor.uiCamera = NGUITools.GetRoot(pkTopBarClone).GetComponentInChildren<Camera>();
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e.ToString());
                    Debug.LogError("set TopBarCtrl.m_Anchor.uiCamera error");
                }
            }

            if (m_MachineHost != null)
            {
                // MachineHost receives both the round-presend and win-count-start handlers;
                // MachineHostEx only the win-count handler. OnDestroy must mirror this split.
                m_MachineHost.m_EventRoundPresend += PKTournament.PKTourCtrl.Instance.ReceiveMainGameRoundPresend;
                m_MachineHost.m_EventWinCountingStart += PKTournament.PKTourCtrl.Instance.ReceiveMainGameWinCountStarted;
          
            }
            else if (MachineHostEx.isMachineHostEx)
            {
                MachineHostEx.Instance.m_EventWinCountingStart += PKTournament.PKTourCtrl.Instance.ReceiveMainGameWinCountStarted;
            }
        }


        /// <summary>
        /// Builds the arena top bar, loading it from the bundle first and from Resources as a
        /// fallback, binds its camera and starts arena data updates, then links round-presend
        /// events to ArenaCtrl.
        /// </summary>
        void CreateArena()
        {
            _arenaTopBarPrefab = BundleCtrl.Instance.GetResObject("ArenaTopBar") as GameObject;
            if (_arenaTopBarPrefab == null)
            {
                _arenaTopBarPrefab = Resources.Load("ArenaTopBar") as GameObject;
            }
            if (_arenaTopBarPrefab != null)
            {
                GameObject arenaTopBarClone = Instantiate(_arenaTopBarPrefab);

                // for machine animators to show information directly
                arenaTopBarClone.transform.parent = gameObject.transform;
                arenaTopBarClone.transform.localPosition = Vector3.zero;
                arenaTopBarClone.transform.localScale = _CheckScreenScale();
                arenaTopBarClone.SetActive(true);
                if (MachineHostEx.isMachineHostEx)
                {
                    arenaTopBarClone.AddComponent<ScreenControl>();
                }

                if (m_TopBarObject != null)
                {
                    UIAnchor anchor = m_TopBarObject.GetComponent<UIAnchor>();
                    // Hides the main top bar the same way as in the PK lobby, when it exists.
                    anchor.relativeOffset = new Vector2(0, 10f);
                }

                try
                {
                    Arena.ArenaTopBar topbar = arenaTopBarClone.GetComponent<Arena.ArenaTopBar>();
                    topbar.m_TopLeftButtonAnchor.uiCamera = NGUITools.GetRoot(arenaTopBarClone).GetComponentInChildren<Camera>();
                    // Starts top bar data updates inside the try, so a failure before it means no
                    // updates begin.
                    Arena.ArenaCtrl.s_monoRef.EnterGameAndStartToUpdateTopBarData(topbar);
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e.ToString());
                    Debug.LogError("Set Arena TopBarCtrl.m_Anchor.uiCamera error");
                }
            }

            if (m_MachineHost != null)
            {
                // Only MachineHost is subscribed here; the other host types get no arena round
                // events.
                m_MachineHost.m_EventRoundPresend += Arena.ArenaCtrl.s_monoRef.ReceiveRoundPresend;
            }
        }   

        /// <summary>
        /// Sets up the in-game community feature: loads the table controller for the current
        /// orientation, registers it, and joins the room when the community switch is on. It
        /// returns at once if ScreenCtrl is not available.
        /// </summary>
        void CreateInGameCommunity()
        {
            if (ScreenCtrl.Instance == null)
            {
                return;
            }

            GameObject Prefab = null;

            if (ScreenCtrl.Instance.IsScreenPortrait)
            {
                Prefab = BundleCtrl.Instance.GetResObject("TABLE_CONTROLLER_PORTRAIT") as GameObject;
            }
            else
            {
                Prefab = BundleCtrl.Instance.GetResObject("TABLE_CONTROLLER_LANDSCAPE") as GameObject;
            }

            if (Prefab != null)
            {
                GameObject TC_Clone = Instantiate(Prefab) as GameObject;
                TC_Clone.transform.parent = gameObject.transform;
                TC_Clone.transform.localPosition = Vector3.zero;
                TC_Clone.transform.localScale = _CheckScreenScale();
                TC_Clone.SetActive(true);
                InGameCommunity.TableController tc = TC_Clone.GetComponent<InGameCommunity.TableController>();
                // Registration happens only if the prefab loaded; the connect and join below run
                // either way.
                InGameCommunity.InGameRoomSystem.Instance.RegisterTable(tc);
                
            }

            if (InGameCommunityCtrl.Instance.InGameCommunitySwitch)
            {
                InGameCommunity.InGameRoomSystem.Instance.Connect();
                InGameCommunity.InGameRoomSystem.Instance.JoinRoom();

                // The switch command is sent only once per device: the local flag is set to 1
                // before the first send and blocks later sends.
                if (Local.GetInt(SaveType.FIRST_USE_IN_GAME_COMMUNITY) != 1)
                {
                    Local.SetInt(SaveType.FIRST_USE_IN_GAME_COMMUNITY, 1);
                    JSON json = new JSON();
                    json["switch_type"] = 1;
                    NetCnct.Instance.SendCmd(CMD.PLAYING_TOGETHER_SWITCH, json);
                }
            }
        }

        /// <summary>
        /// Removes the handlers added in CreatePK or CreateArena. It branches on
        /// DragonCtrl.MachineState at destroy time, so that state must still match the one used
        /// during setup, or the handlers remain attached.
        /// </summary>
        void OnDestroy()
        {
            if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
            {

                if (m_MachineHost != null && PKTournament.PKTourCtrl.Instance != null)
                {
                    m_MachineHost.m_EventRoundPresend -= PKTournament.PKTourCtrl.Instance.ReceiveMainGameRoundPresend;
                    m_MachineHost.m_EventWinCountingStart -= PKTournament.PKTourCtrl.Instance.ReceiveMainGameWinCountStarted;
                }
                else if(MachineHostEx.isMachineHostEx && PKTournament.PKTourCtrl.Instance != null)
                {
                    MachineHostEx.Instance.m_EventWinCountingStart -= PKTournament.PKTourCtrl.Instance.ReceiveMainGameWinCountStarted;
                }
            } else if( DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY ) {

                if (m_MachineHost != null && Arena.ArenaCtrl.s_monoRef != null)
                {
                    m_MachineHost.m_EventRoundPresend -= Arena.ArenaCtrl.s_monoRef.ReceiveRoundPresend;
                }
            }
        }

        /// <summary>
        /// Returns unit scale for the clones parented directly to this GameObject.
        /// </summary>
        private Vector3 _CheckScreenScale()
        {
            float scale = 1f;
            return new Vector3(scale, scale, scale);
        }

        /// <summary>
        /// Portrait squares the 1136x640 factor (for example 0.8 gives 0.64); landscape multiplies
        /// the resize rate for 1.5 by the 1920x1080 factor.
        /// </summary>
        private Vector3 Get1136Scale()
        {
            if (ScreenCtrl.Instance != null && ScreenCtrl.Instance.IsScreenPortrait)
            {

                float scaleRate = BaseFunc.s_f1136x640ScaleSize;
                scaleRate *= scaleRate;
                return new Vector3(scaleRate, scaleRate, scaleRate);

            }
            else
            {
                float scaleRate = BaseFunc.GetResizeRate(1.5f) * BaseFunc.s_f1920x1080ScaleSize;
                return new Vector3(scaleRate, scaleRate, scaleRate);
            }
        }

        private Vector3 GetPortraitScale()
        {
            float scaleRate = BaseFunc.GetResizeRatePortrait(1.5f);
            return new Vector3(scaleRate, scaleRate, scaleRate);
        }


        /// <summary>
        /// Uniform 1136x640 scale, except that on pads only the x axis is reduced by 0.9; for
        /// example, a factor of 1 gives (0.9, 1, 1).
        /// </summary>
        private Vector3 GetFitHight640LanscapeScale()
        {
            float scaleRate = BaseFunc.s_f1136x640ScaleSize;
            if (BaseFunc.IsPadScale)
            {
                return new Vector3(scaleRate * 0.9f, scaleRate, scaleRate);
            }
            return new Vector3(scaleRate, scaleRate, scaleRate);
        }

        /// <summary>
        /// Creates an empty GameObject under the first UICamera found in the scene and returns its
        /// transform, so a UICamera must exist when Awake runs.
        /// </summary>
        private Transform CreateFaFaFaUiRoot()
        {
            GameObject FaFaFaUiRoot = new GameObject();
            Transform trans = FaFaFaUiRoot.transform;
            trans.parent = FindObjectOfType<UICamera>().transform;
          
            trans.localScale = Vector3.one;
            trans.name = "FaFaFaUiRoot";

            return trans;

        }
    }

}
