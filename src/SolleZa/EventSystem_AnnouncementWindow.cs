/*
 * Runs the announcement carousel window. Root or ResetUI creates the controller once, resets it
 * and parses the JSON; the controller's ParserDataSuccess event calls InitUI, which starts
 * downloading every picture, builds the page dots and shows the first entry. Two page views
 * alternate: SetPage flips which one is active, slides it in while the other slides out, and fills
 * it through ShowUI. Page turns are locked by m_isEventDelay for a short time after each change;
 * when the lock clears, an automatic next-page call is scheduled, so swipes and the timer drive
 * the same DoNextAnnouncement path. Clicking the page button dispatches on the shown entry's type
 * to scene loads, lobby buttons, the shop or an event pop-up.
 */
using System.Collections;
using UnityEngine;
namespace SolleZa
{
    public class EventSystem_AnnouncementWindow : EventSystemPageBase
    {
        private EventSystem_AnnouncementCtrl m_Ctrl;
        private bool m_isInit = false;
        /// <summary>
        /// Lets the first call to ShowUI run its one-time steps.
        /// </summary>
        private bool m_isFirstTimeToShow = true;
        /// <summary>
        /// Starts at 2 so the first SetPage flips it to 1 and the first entry goes on page 1.
        /// </summary>
        private int m_iNowUsingPage = 2;
        /// <summary>
        /// While true, DoNextAnnouncement and DoPreviousAnnouncement ignore calls, so a turn cannot
        /// start while the previous slide is still settling.
        /// </summary>
        private bool m_isEventDelay = true;
        private float m_fEventDelayTime = 0.25f;
        private AnnouncementMessageData m_NowShowingData;
        private float m_fCarouselTime = 4f;
        /// <summary>
        /// Direction of the next slide; PageTweenPos reads it and then sets it back to NONE.
        /// </summary>
        private Force m_ForceType;
        /// <summary>
        /// Set only when there are at least two entries, so a single announcement ignores swipes.
        /// </summary>
        private bool m_isCanSlice;
        private Coroutine m_DownloadCor;
        public Transform m_UIRoot;
        public Transform m_NoConntentLabelTf;

        public TweenPosition m_PageTP_1;
        public TweenPosition m_PageTP_2;

        public EventSystem_AnnouncementPage m_PageCtrl_1;
        public EventSystem_AnnouncementPage m_PageCtrl_2;

        public SliceControl m_SliceControl;
        public AnnouncementDotCtrl m_AnnouncementDotCtrl;

        public GameObject m_ArrowObj;

        private int m_iPageIndex = -1;
        public Transform m_LoadingCircle;
        public void Init()
        {
            // Guards against creating a second controller and subscribing InitUI twice when Launch
            // runs again.
            if (m_isInit) { return; }
            m_isInit = true;
            m_Ctrl = new EventSystem_AnnouncementCtrl();
            Register();
        }

        private void Register()
        {
            m_Ctrl.ParserDataSuccess += InitUI;
            if (m_SliceControl != null)
            {
                m_SliceControl.OnEventHappening = OnSlice;
            }
        }

        private void UnRegister()
        {
            m_Ctrl.ParserDataSuccess -= InitUI;
            if (m_SliceControl != null)
            {
                m_SliceControl.OnEventHappening = null;
            }
            // Must run before m_Ctrl is set to null, because CleanData reads the controller's
            // list.
            CleanData();
            m_Ctrl = null;
        }

        public override void Clean()
        {
            base.Clean();
            m_Ctrl.Clean();
        }

        public override void Root(JSON _JsData, EventSystemMessageWindow _EventSystemMessageWindow)
        {
            base.Root(_JsData, _EventSystemMessageWindow);

            Launch(_JsData);
            if (m_OnSetUIFinish != null)
            {
                m_OnSetUIFinish();
            }
        }

        public override void ResetUI(JSON _JsData)
        {
            base.ResetUI(_JsData);

            Launch(_JsData);

            if (m_OnSetUIFinish != null)
            {
                m_OnSetUIFinish();
            }
        }

        public override void OnExtraMessage(JSON _JsData)
        {
            base.OnExtraMessage(_JsData);
        }

        /// <summary>
        /// Reset has to come before ParserData because the controller appends entries instead of
        /// replacing them; ParserData then calls InitUI synchronously through the event.
        /// </summary>
        private void Launch(JSON _JsData)
        {
            Init();
            m_Ctrl.Reset();
            m_Ctrl.ParserData(_JsData);
        }

        private void OnDestroy()
        {
            UnRegister();
        }

        /// <summary>
        /// Destroys both pages' texture components and every downloaded picture; called only from
        /// UnRegister when the window is destroyed.
        /// </summary>
        private void CleanData()
        {
            if (m_PageCtrl_1 != null && m_PageCtrl_1.m_UITexture != null)
            {
                UnityEngine.Object.Destroy(m_PageCtrl_1.m_UITexture);
            }

            if (m_PageCtrl_2 != null && m_PageCtrl_2.m_UITexture != null)
            {
                UnityEngine.Object.Destroy(m_PageCtrl_2.m_UITexture);
            }

            if (m_Ctrl.AnnounceDataList != null)
            {
                for (int i = 0; i < m_Ctrl.AnnounceDataList.Count; i++)
                {
                    if (m_Ctrl.AnnounceDataList[i].m_Pic != null)
                    {
                        UnityEngine.Object.Destroy(m_Ctrl.AnnounceDataList[i].m_Pic);
                    }
                }
            }
        }

        public void InitUI(bool _isSuccess)
        {
            // A failed parse hides the carousel, shows the no-content label and hides the spinner.
            if (!_isSuccess)
            {
                m_UIRoot.gameObject.SetActive(false);
                m_NoConntentLabelTf.gameObject.SetActive(true);
                ShowLoadingCircle(false);
                Debug.Log("[announcement] data error", Debug.PrintLevel.all);
                return;
            }
            else
            {
                if (!m_UIRoot.gameObject.activeInHierarchy)
                {
                    m_UIRoot.gameObject.SetActive(true);
                }

                if (m_NoConntentLabelTf.gameObject.activeInHierarchy)
                {
                    m_NoConntentLabelTf.gameObject.SetActive(false);
                }
            }

            m_fCarouselTime = m_Ctrl.fCarouselTime;
            int count = m_Ctrl.iAnnounceCount;
            if (count > 0)
            {
                m_iPageIndex = 0;
                // Stops a download coroutine left over from an earlier parse, so two loops do not
                // download at the same time.
                if (m_DownloadCor != null)
                {
                    StopCoroutine(m_DownloadCor);
                    m_DownloadCor = null;
                }
                m_DownloadCor = StartCoroutine(StartDownloadPic());
                SetAnnouncementPageDot();
                // The first page slides in from the right like a normal next step; GetNextData
                // moves the cursor from -1 to 0.
                m_ForceType = Force.NEXT;
                SetPage(m_Ctrl.GetNextData());

                if (count > 1)
                {
                    m_isCanSlice = true;
                }
                else
                {
                    if (m_ArrowObj != null)
                    {
                        m_ArrowObj.SetActive(false);
                    }
                }
            }
            else
            {
                return;
            }
        }

        private void ShowUI(AnnouncementMessageData _Data)
        {
            // On the first display only, records that the announcement has been seen and schedules
            // one more unlock, besides the one SetPage already scheduled.
            if (m_isFirstTimeToShow)
            {
                WorkOrderCtrl.Instance.m_isShowAnnouncementBefore = true;
                m_isFirstTimeToShow = false;
                Invoke(InvokeFunctionName.CancelEventDelay.ToString(), m_fEventDelayTime);
            }

            if (m_iNowUsingPage == 1)
            {
                m_PageCtrl_1.SetPageUI(_Data);
            }
            else if (m_iNowUsingPage == 2)
            {
                m_PageCtrl_2.SetPageUI(_Data);
            }
            // The spinner stays up until the shown entry has its picture; WhenDownloadPicFinish
            // hides it.
            if (_Data.m_Pic != null)
            {
                ShowLoadingCircle(false);
            }
            else
            {
                ShowLoadingCircle(true);
            }
        }

        private void SetPage(AnnouncementMessageData _Data)
        {
            // Locks page turns and unlocks them after m_fEventDelayTime; the unlock in turn
            // schedules the next automatic turn. Invoke finds methods by name, so renaming
            // CancelEventDelay or Carousel breaks the timer.
            m_isEventDelay = true;
            Invoke(InvokeFunctionName.CancelEventDelay.ToString(), m_fEventDelayTime);

            // Flip first so PageTweenPos and ShowUI both act on the incoming page.
            m_iNowUsingPage = m_iNowUsingPage == 1 ? 2 : 1;
            PageTweenPos();

            ShowUI(_Data);
            if (_Data != null)
            {
                _Data.PicDownloadFinish = null;
            }
            m_NowShowingData = _Data;
            // Hooks the download callback of the entry now on screen so its picture, if it arrives
            // later, fades into the active page.
            m_NowShowingData.PicDownloadFinish = WhenDownloadPicFinish;
            if (m_AnnouncementDotCtrl != null)
            {
                m_AnnouncementDotCtrl.SetPage(m_Ctrl.iNowDataIndex);
            }
        }

        private void WhenDownloadPicFinish()
        {
            Debug.Log("[announcement] when download pic finish", Debug.PrintLevel.all);
            ShowLoadingCircle(false);

            if (m_iNowUsingPage == 1)
            {
                m_PageCtrl_1.SetTextureAndSmoothIn(m_NowShowingData.m_Pic);
            }
            else
            {
                m_PageCtrl_2.SetTextureAndSmoothIn(m_NowShowingData.m_Pic);
            }
        }

        /// <summary>
        /// Restarts both tweens and moves them in opposite directions. For NEXT the offset is 700:
        /// the incoming page moves from x = 700 to 0 and the outgoing page from 0 to -700; PREVIIUS
        /// uses -700 and mirrors this. With NONE both offsets are 0, so nothing visibly moves.
        /// </summary>
        private void PageTweenPos()
        {
            m_PageTP_1.ResetToBeginning(true);
            m_PageTP_2.ResetToBeginning(true);
            int moveOffset = 0;
            if (m_ForceType == Force.NEXT)
            {
                moveOffset = 700;
            }
            else if (m_ForceType == Force.PREVIIUS)
            {
                moveOffset = -700;
            }
            if (m_iNowUsingPage == 1)
            {
                SetTweenPos(m_PageTP_1, new Vector3(moveOffset, 0), Vector3.zero);
                SetTweenPos(m_PageTP_2, Vector3.zero, new Vector3(-moveOffset, 0));
                // Clears the incoming page's old picture and hides its button before ShowUI fills
                // it.
                m_PageCtrl_1.CleanTexture();

            }
            else
            {
                SetTweenPos(m_PageTP_1, Vector3.zero, new Vector3(-moveOffset, 0));
                SetTweenPos(m_PageTP_2, new Vector3(moveOffset, 0), Vector3.zero);
                m_PageCtrl_2.CleanTexture();
            }

            m_ForceType = Force.NONE;
        }

        /// <summary>
        /// Downloads pictures one at a time in list order: each entry's download coroutine must
        /// finish before the next one starts.
        /// </summary>
        private IEnumerator StartDownloadPic()
        {
            WaitForSeconds _Wait = new WaitForSeconds(0.1f);
            if (m_Ctrl.AnnounceDataList == null)
            {
                yield break;
            }
            else
            {
                for (int i = 0; i < m_Ctrl.AnnounceDataList.Count; i++)
                {
                    if (m_Ctrl.AnnounceDataList[i] != null)
                    {
                        yield return m_Ctrl.AnnounceDataList[i].StartDownloadPicCor();
                    }

                
                }
            }
        }

        public void DoNextAnnouncement()
        {
            if (m_isEventDelay)
            {
                return;
            }
            m_ForceType = Force.NEXT;
            SetPage(m_Ctrl.GetNextData());
        }

        public void DoPreviousAnnouncement()
        {
            if (m_isEventDelay)
            {
                return;
            }
            m_ForceType = Force.PREVIIUS;
            SetPage(m_Ctrl.GetPreviousData());
        }

        /// <summary>
        /// A swipe to the right goes to the previous entry and a swipe to the left goes to the
        /// next; the weight is not used.
        /// </summary>
        private void OnSlice(SliceControl.SliceType _Type, float _fWeight)
        {
            if (!m_isCanSlice) { return; }

            switch (_Type)
            {
                case SliceControl.SliceType.RIGHT:
                    DoPreviousAnnouncement();
                    break;

                case SliceControl.SliceType.LEFT:
                    DoNextAnnouncement();
                    break;
            }
        }

        /// <summary>
        /// Unlocks page turns and restarts the auto-advance timer. Cancelling first keeps only one
        /// pending Carousel call, so after a manual swipe the full carousel time counts again from
        /// the new page.
        /// </summary>
        private void CancelEventDelay()
        {
            m_isEventDelay = false;
            CancelInvoke(InvokeFunctionName.Carousel.ToString());
            Invoke(InvokeFunctionName.Carousel.ToString(), m_fCarouselTime);
        }

        /// <summary>
        /// Goes through the same path as a swipe, so every automatic turn re-locks and re-schedules
        /// itself: roughly one page every m_fEventDelayTime plus m_fCarouselTime seconds.
        /// </summary>
        private void Carousel()
        {
            DoNextAnnouncement();
        }

        /// <summary>
        /// Builds one dot per entry and marks the current cursor, 0 right after InitUI.
        /// </summary>
        private void SetAnnouncementPageDot()
        {
            if (m_AnnouncementDotCtrl != null)
            {
                m_AnnouncementDotCtrl.CreatDot(AnnouncementCount);
                m_AnnouncementDotCtrl.SetPage(m_Ctrl.iNowDataIndex);
            }
        }

        public void ClickOkButton()
        {
            if (m_NowShowingData == null)
            {
                Debug.LogError("[announcement] m_NowShowingData is error!!!!");
                return;
            }

            // The click is logged only for entries that carry an ID, and the action for the type
            // then runs in either case.
            if (!string.IsNullOrEmpty(m_NowShowingData.m_sID))
            {
                LogCtrl.Instance.SendClickAnnouncement(m_NowShowingData.m_sID);
            }
            switch (m_NowShowingData.m_AnnounceType)
            {
                case AnnouncementMessageData.AnnouncementType.NONE:
                    break;

                case AnnouncementMessageData.AnnouncementType.MACHINE:
                    StartMachine();
                    break;

                case AnnouncementMessageData.AnnouncementType.WEB:
                    LinkToWeb();
                    break;

                case AnnouncementMessageData.AnnouncementType.PRODUCT:
                    OpenProductWindow();
                    break;

                case AnnouncementMessageData.AnnouncementType.SCRATCH_LOTTERY:
                    GoToScratchLotteryLobby();
                    break;

                case AnnouncementMessageData.AnnouncementType.HR_LOBBY:
                    GoToHighRollerLobby();
                    break;

                case AnnouncementMessageData.AnnouncementType.FISH_HUNTER_LOBBY:
                    GoToFishHunterLobby();
                    break;

                case AnnouncementMessageData.AnnouncementType.TOURNAMENT_LOBBY:
                    GoToTournamentLobby();
                    break;

                case AnnouncementMessageData.AnnouncementType.GAME_CENTER_LOBBY:
                    GoToGameCenterLobby();
                    break;

                case AnnouncementMessageData.AnnouncementType.MYSTERY_STORE:
                    OpenEventMessage("mystery_store");
                    break;

                case AnnouncementMessageData.AnnouncementType.PIGGY_BANK:
                    OpenEventMessage("piggy_bank");
                    break;

                case AnnouncementMessageData.AnnouncementType.DRAGON_BOAT:
                    OpenEventMessage("dragon_boat");
                    break;

                case AnnouncementMessageData.AnnouncementType.NOVICE_LOGIN_MISSION:
                    OpenEventMessage("novice_login_mission");
                    break;

                case AnnouncementMessageData.AnnouncementType.NOVICE_LOGIN_MISSION_2:
                    OpenEventMessage("novice_login_mission_2");
                    break;

                case AnnouncementMessageData.AnnouncementType.NOVICE_LEVEL_MISSION:
                    OpenEventMessage("novice_level_mission");
                    break;

                case AnnouncementMessageData.AnnouncementType.FIFA_WORLD_CUP:
                    OpenEventMessage("fifa_world_cup");
                    break;
                default:
                    break;
            }
        }

        private void SetHighRollerAutoOpenMachine(string _sMachineName)
        {


        }

        private void CancleHighRollerAutoOpenMachine()
        {
        }

        private void GoToScratchLotteryLobby()
        {
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.ScratchLotteryLobby, true, string.Empty);
        }
        private void GoToHighRollerLobby()
        {
            if (LobbyHost.MonoRef == null)
            {
                return;
            }

            bool isGoLobby = LobbyHost.MonoRef.GotoHRCLobbyByAnnouncement();

            if (!isGoLobby)
            {
                CancleHighRollerAutoOpenMachine();
            }
        }

        private void GoToFishHunterLobby()
        {
            if (LobbyHost.MonoRef != null && LobbyHost.MonoRef.m_LobbyLeftPinWindow != null)
            {
                LobbyHost.MonoRef.m_LobbyLeftPinWindow.ClickTreasureOfDeepSeaBtn();
            }
        }

        private void GoToTournamentLobby()
        {
            if (LobbyHost.MonoRef != null && LobbyHost.MonoRef.m_LobbyLeftPinWindow != null)
            {
                LobbyHost.MonoRef.m_LobbyLeftPinWindow.ClickTournamentCenterBtn();
            }
        }

        private void GoToGameCenterLobby()
        {
            if (LobbyHost.MonoRef != null && LobbyHost.MonoRef.m_LobbyLeftPinWindow != null)
            {
                LobbyHost.MonoRef.m_LobbyLeftPinWindow.ClickGemCenterBtn();
            }
        }

        private void OpenEventMessage(string _event)
        {
            // Event pop-ups open only while events are running; otherwise the click only does the
            // logging.
            if (!ArgsCtrl.Instance.m_isEventStart)
            {
                return;
            }

            var go = PopUpMessageCtrl.FindTheSmaePopUpWindow(PopUpMessageCtrl.ToolPanelType.EVENT_SYSTEM_MESSAGE.ToString());
            JSON _js = new JSON();
            // If the event pop-up is already open, it is redirected to the event with a force
            // flag; otherwise a new pop-up is opened for that event.
            if (go != null)
            {
                _js["event"] = _event;
                _js["force"] = true;
                go.SendMessage("ExtraMessage", _js);
            }
            else
            {
                _js["event"] = _event;
                PopUpMessageCtrl.ShowToolMessage(PopUpMessageCtrl.ToolPanelType.EVENT_SYSTEM_MESSAGE, _js, true, false);
            }

        }

        private void OpenProductWindow()
        {
            MonoSingleton<TopBarMainRoot>.Instance.ClickCoinButton(false, "coin");
        }

        /// <summary>
        /// Chooses how to open the machine by name: names containing "_high" go through the
        /// high-roller lobby, the two fish-hunter names open the deep-sea button, and any other
        /// name is started from the lobby machine icons when one matches.
        /// </summary>
        private void StartMachine()
        {
            if (IsHRCMachine)
            {
                SetHighRollerAutoOpenMachine(m_NowShowingData.m_iMachineName);
                GoToHighRollerLobby();
            }
            else if (m_NowShowingData.m_iMachineName == "FishHunter_vip" || m_NowShowingData.m_iMachineName == "FishHunter_normal")
            {
                if (LobbyHost.MonoRef != null && LobbyHost.MonoRef.m_LobbyLeftPinWindow != null)
                {
                    LobbyHost.MonoRef.m_LobbyLeftPinWindow.ClickTreasureOfDeepSeaBtn();
                }
            }
            else
            {
                MachineIcon _targetMachine = GetMachine(m_NowShowingData.m_iMachineName);

                if (_targetMachine != null)
                {
                    MachineIconMenuManager.MonoRef.RemoteStartMachine(_targetMachine.m_MachineData);
                    // Marks the icon as auto-started after the remote start request.
                    _targetMachine.IsAutoStart = true;
                }
            }
        }

        /// <summary>
        /// True when the shown entry's machine name contains "_high".
        /// </summary>
        private bool IsHRCMachine
        {
            get
            {
                string machineName = m_NowShowingData.m_iMachineName;
                bool isContain = machineName.Contains("_high");
                if (isContain) { return true; }
                return false;
            }
        }

        private void LinkToWeb()
        {
            if (!string.IsNullOrEmpty(m_NowShowingData.m_sWebUrl))
            {
                Application.OpenURL(m_NowShowingData.m_sWebUrl);
            }
        }

        private int AnnouncementCount { get { return m_Ctrl.AnnounceDataList.Count; } }

        /// <summary>
        /// Changes the spinner only when its visibility differs from the requested state.
        /// </summary>
        private void ShowLoadingCircle(bool _isShow)
        {
            if (m_LoadingCircle.gameObject.activeInHierarchy != _isShow)
            {
                m_LoadingCircle.gameObject.SetActive(_isShow);
            }
        }

        /// <summary>
        /// Sets both ends before enabling and playing, so each slide starts from the given point
        /// rather than from where the tween last stopped.
        /// </summary>
        private void SetTweenPos(TweenPosition _TP, Vector3 _Form, Vector3 _To)
        {
            _TP.from = _Form;
            _TP.to = _To;
            _TP.enabled = true;
            _TP.Play();
        }

        /// <summary>
        /// Scans every icon without stopping early, so when several share the name the last match
        /// is returned; null when the menu, the builder or a match is missing.
        /// </summary>
        private MachineIcon GetMachine(string _iMachineName)
        {
            MachineIcon tmp = null;
            MachineIcon[] machineAry = null;
            if (MachineIconMenuManager.MonoRef != null && MachineIconMenuManager.MonoRef.m_MachineIconBuilder != null)
            {
                machineAry = MachineIconMenuManager.MonoRef.m_MachineIconBuilder.m_MachineIconAry;
                if (machineAry != null && machineAry.Length > 0)
                {
                    for (int i = 0; i < machineAry.Length; i++)
                    {
                        if (machineAry[i] != null && machineAry[i].m_sMachineName == _iMachineName)
                        {
                            tmp = machineAry[i];
                        }
                    }
                }

                return tmp;
            }
            else
                return null;
        }

        private enum Force
        {
            NONE,
            NEXT,
            PREVIIUS,
        }

        /// <summary>
        /// Names of methods called through Invoke and CancelInvoke; each value must match a method
        /// name exactly.
        /// </summary>
        enum InvokeFunctionName
        {
            DownloadTimeOut,
            CancelEventDelay,
            Carousel,
            WaitForOtherWindow
        }

    }
}
