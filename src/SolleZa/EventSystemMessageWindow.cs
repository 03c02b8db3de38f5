/*
 * Hosts the event panel: it shows the player's coin, gem and ticket totals, a menu of events, and
 * one event page at a time. Start subscribes to the controller and UserData callbacks and requests
 * the panel info. On success the menu is built, the totals are shown, and the default or first
 * entry is clicked. Each menu click asks the controller for that event's data. The reply either
 * builds the page prefab from the bundle or resets the existing page, and layers the firework and
 * loading panels above it. The window also plays flying-reward and counting-label animations, and
 * pages call into it for these.
 */
using System.Collections;
using UnityEngine;

namespace SolleZa
{   
    //活動面版
	public class EventSystemMessageWindow : PopUpMessageBaseData 
    {
        /// <summary>
        /// Controller singleton, assigned in Init. It stays null until Start runs, which is why
        /// UnregisterEvent and OnDestroy check it.
        /// </summary>
        private EventSystemCtrl m_Ctrl;
        
        /// <summary>
        /// Blocking overlay shown while a page loads. Each new page moves its depth above that
        /// page.
        /// </summary>
        [SerializeField]
        private UIPanel m_LoadingPanel;
        /// <summary>
        /// Total displays. SetUserInfo sets them through SetNumber from the controller's UserInfo.
        /// SetCoin, SetGem, SetTicket and the Update coroutines call Play with the new total.
        /// </summary>
        [SerializeField]
        private NumberAnimationCurve m_CoinLabel;
        [SerializeField]
        private NumberAnimationCurve m_TicketLabel;
        [SerializeField]
        private NumberAnimationCurve m_GemLabel;
        /// <summary>
        /// Its MenuItemAry is built by CreateMenu from the controller's menu data, and
        /// GetMenuItemByCmd searches it by command.
        /// </summary>
        [SerializeField]
        private EventSystemEventMenu m_Menu;
        /// <summary>
        /// Parent transform for the instantiated event page prefab.
        /// </summary>
        [SerializeField]
        private Transform m_EventPageRoot;
        /// <summary>
        /// Its depth is set one above the current page's sorted depth so fireworks draw over the
        /// page.
        /// </summary>
        [SerializeField]
        private UIPanel m_FireworkRootPanel;

        /// <summary>
        /// Each flyer is aimed per call: the start goes to the source position and worldPath[1] to
        /// the matching symbol.
        /// </summary>
        [SerializeField]
        private FireworkManager m_CoinFlyer;
        [SerializeField]
        private FireworkManager m_GemFlyer;
        [SerializeField]
        private FireworkManager m_TicketFlyer;
        [SerializeField]
        private FireworkManager m_BagItemFlyer;

        /// <summary>
        /// Shown only when the controller reports isSpecialBg.
        /// </summary>
        [SerializeField]
        private Transform m_SpecialBgTf;
        [SerializeField]
        private Transform m_SpecialBgLightTf;

        /// <summary>
        /// End points for the flyers, exposed through the Get*Symbol properties.
        /// </summary>
        [SerializeField]
        private Transform m_CoinSymbol;
        [SerializeField]
        private Transform m_GemSymbol;
        [SerializeField]
        private Transform m_TicketSymbol;
        [SerializeField]
        private Transform m_BagItemSymbol;

        /// <summary>
        /// Shown when the bundle has no prefab for the requested page.
        /// </summary>
        [SerializeField]
        private Transform m_NoPageContentLabel;

        [SerializeField]
        private UIButton m_BagBtn;

        /// <summary>
        /// Page currently instantiated under m_EventPageRoot. It is reused when the next reply
        /// names the same page.
        /// </summary>
        private EventSystemPageBase m_NowEventPage;

        /// <summary>
        /// Menu item that currently has focus. ReGetSpecialPAnalInfo clicks it again.
        /// </summary>
        private EventSystemEventMenuItem m_NowFocusMenuBtn;

        /// <summary>
        /// extra_data waiting for the next page build. It is merged into that page's JSON and then
        /// cleared.
        /// </summary>
        private JSON m_ExtraDataJs;

        /// <summary>
        /// Tweens of the floating delta labels. Only the latest one per currency is kept for its
        /// Clean*Delta method.
        /// </summary>
        private TweenPosition m_DeltaCoinTP;
        private TweenPosition m_DeltaGemTP;
        private TweenPosition m_DeltaTicketTP;

        /// <summary>
        /// Raised with true at the end of Start's setup and with false in OnDestroy.
        /// </summary>
        public static event VoidBoolCallBack s_ShowCallback;

        /// <summary>
        /// Command of the menu entry to open once the menu exists. Empty means the first entry.
        /// </summary>
        private string m_sDefaultEvent = string.Empty;

        /// <summary>
        /// Handles a message sent to the window while it is open. "event" is read before "force",
        /// so a forced switch uses the new command, or the previous one if no "event" key came.
        /// extra_data goes straight to the current page if one exists. It is also kept for the next
        /// page build.
        /// </summary>
        public void ExtraMessage(JSON _JSON)
        {
            if(_JSON != null)
            {
                if(_JSON.fields.ContainsKey("event"))
                {
                    m_sDefaultEvent = _JSON.ToString("event");
                }

                if(_JSON.fields.ContainsKey("force"))
                {
                    ForceToCmd(m_sDefaultEvent);
                }

                if(_JSON.fields.ContainsKey("extra_data"))
                {
                    m_ExtraDataJs = _JSON.ToJSON("extra_data");
                    if(m_NowEventPage != null)
                    {
                        m_NowEventPage.OnExtraMessage(m_ExtraDataJs);
                    }
                }
            }
        }
        
        /// <summary>
        /// Stores only the default event and extra data. No request is sent here: Start sends it,
        /// and the stored values are consumed when its replies arrive.
        /// </summary>
        public override void Root(JSON _JSON)
        {
            base.Root(_JSON);

            ShowBlackScreenBlock(true);

            if(_JSON != null)
            {
                if(_JSON.fields.ContainsKey("event"))
                {
                    m_sDefaultEvent = _JSON.ToString("event");
                }

                if(_JSON.fields.ContainsKey("extra_data"))
                {
                    m_ExtraDataJs = _JSON.ToJSON("extra_data");
                }
            }

        }

        // 幫 ChangeBankWindow 拉用
        public void CoinBankListenUserData(bool _isListen)
        {
            // Passing true adds the coin and gem handlers, copies the current UserData totals into
            // the controller's UserInfo, and refreshes the labels. C# counts each += separately,
            // so each true call needs a matching false call to remove it.
            if(_isListen)
            {
				UserData.Instance.OnUpdateCoinCallBack += OnCoinValueChange;
                UserData.Instance.OnUpdateGemCallBack += OnGemValueChange;

                UpdateUserInfoByUserData();
                SetUserInfo();
			}
			else
			{
				UserData.Instance.OnUpdateCoinCallBack -= OnCoinValueChange;
                UserData.Instance.OnUpdateGemCallBack -= OnGemValueChange;
            }
        }

        /// <summary>
        /// After the base close, tells the beginners guide to move past its close-daily-mission
        /// step.
        /// </summary>
        public override void ClickXButton(JSON js = null)
        {
            base.ClickXButton(js);

            BeginnersGuide.BeginnersGuideController.MonoRef.Transit("StepMI-CloseDailyMission", 0, null);
        }

        /// <summary>
        /// Init must come first: it assigns m_Ctrl and subscribes to its callbacks before
        /// SendGetEventPanelInfo, so the reply reaches OnGetEventPanelInfoCallback.
        /// </summary>
        private void Start()
        {
            Init();

			if(s_ShowCallback != null)
			{
				s_ShowCallback(true);
			}

            m_Ctrl.SendGetEventPanelInfo();

            // On iPhone, for low-end devices while DragonCtrl is in the MACHINE state, the bag
            // button is disabled.
            if(Application.platform == RuntimePlatform.IPhonePlayer && ArgsCtrl.Instance.IsLowEndDevice && DragonCtrl.State == DragonCtrl.DragonState.MACHINE)
            {
                SetBagBtnEnable(false);
            }
        }

        /// <summary>
        /// Teardown: the page is cleaned and the coin sound stopped. The top bar gets the final
        /// UserData coin total, then all callbacks are removed, listeners are told false, and the
        /// controller is cleaned. Lobby announcements are switched off last.
        /// </summary>
        private void OnDestroy()
        {
            CleanNowEventPageData();

            if(CommSound.Instance)
            {
                // 關閉這個音效不要讓他還在背景播
                CommSound.Instance.StopSound(CommSound.SOUND_ID.COIN_BLING);
            }

            if(TopBarMainRoot.MonoRef != null)
            {
                TopBarMainRoot.MonoRef.UpdateCoinBank(UserData.Instance.m_dCoinNum, true);
            }
            
            UnregisterEvent();

			if(s_ShowCallback != null)
			{
				s_ShowCallback(false);
			}

            if(m_Ctrl != null)
            {
                m_Ctrl.Clean();
            }

            if(LobbyHost.MonoRef != null)
            {
                LobbyHost.MonoRef.AnnouncementSwitch(false);
            }
        }

        /// <summary>
        /// The loading block raised here is lowered by OnEventPageSetUIFinish or by the error and
        /// no-page paths.
        /// </summary>
        private void Init()
        {
            ShowLoadingScreenBlock(true);
            m_Ctrl = EventSystemCtrl.Instance;
            
            RegisterEvent();

            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.EVENT_SYSTEM_OPEN_MAIN_PAGE, string.Empty, string.Empty);
        }

        /// <summary>
        /// Every handler added here is removed in UnregisterEvent.
        /// </summary>
        private void RegisterEvent()
        {
            m_Ctrl.m_OnGetEventPanelInfoCallback   += OnGetEventPanelInfoCallback;
            m_Ctrl.m_OnGetSpecialEventInfoCallback += OnGetSpecialEventInfoCallback;
            
			UserData.Instance.OnUpdateCoinCallBack += OnCoinValueChange;
			UserData.Instance.OnUpdateGemCallBack +=  OnGemValueChange;
        }

        /// <summary>
        /// Guards each side because OnDestroy can run without Start having assigned m_Ctrl.
        /// </summary>
        private void UnregisterEvent()
        {
            if(m_Ctrl != null)
            {
                m_Ctrl.m_OnGetEventPanelInfoCallback   -= OnGetEventPanelInfoCallback;
                m_Ctrl.m_OnGetSpecialEventInfoCallback -= OnGetSpecialEventInfoCallback;
            }
            
            if(UserData.Instance != null)
            {
                UserData.Instance.OnUpdateCoinCallBack -= OnCoinValueChange;
                UserData.Instance.OnUpdateGemCallBack -= OnGemValueChange;
            }
        }

        private void OnGemValueChange()
        {
            SetGem(UserData.Instance.m_dGemNum);
        }

        private void OnCoinValueChange()
        {
			SetCoin(UserData.Instance.m_dCoinNum);
        }

        public void OnPageError()
        {
            ClickXButton(null);
        }

        /// <summary>
        /// Reads the controller's UserInfo, not UserData, so it shows whatever the last server
        /// reply or UpdateUserInfoByUserData put there. Unassigned labels are skipped.
        /// </summary>
        public void SetUserInfo()
        {
            if(m_CoinLabel != null)
            {
                m_CoinLabel.SetNumber(m_Ctrl.m_UserInfo.m_dUserCoin);
            }

            if(m_TicketLabel != null)
            {
                m_TicketLabel.SetNumber(m_Ctrl.m_UserInfo.m_dUserTicket);
            }

            if(m_GemLabel != null)
            {
                m_GemLabel.SetNumber(m_Ctrl.m_UserInfo.m_dUserGem);
            }
        }

        /// <summary>
        /// Copies the local UserData totals into the controller's UserInfo so SetUserInfo shows
        /// them. Does nothing before Init has set m_Ctrl.
        /// </summary>
        private void UpdateUserInfoByUserData()
        {
            if (m_Ctrl == null) return;

            m_Ctrl.m_UserInfo.m_dUserCoin   = UserData.Instance.m_dCoinNum;
            m_Ctrl.m_UserInfo.m_dUserGem    = UserData.Instance.m_dGemNum;
            m_Ctrl.m_UserInfo.m_dUserTicket = UserData.Instance.m_dTicket;
        }

        /// <summary>
        /// Flight targets for the Play* methods.
        /// </summary>
        public Transform GetCoinSymbol
        {
            get{ return m_CoinSymbol; }
        }

        public Transform GetGemSymbol
        {
            get{ return m_GemSymbol; }
        }

        public Transform GetTicketSymbol
        {
            get{ return m_TicketSymbol; }
        }

        public Transform GetBagItemSymbol
        {
            get{ return m_BagItemSymbol; }
        }

        public void SetBagBtnEnable(bool _isEnable)
        {
            m_BagBtn.isEnabled = _isEnable;
        }

        // 取得活動面板後
        private void OnGetEventPanelInfoCallback(bool _isSuccess)
        {
            if(_isSuccess)
            {
                SetSpecialBg();
                m_Menu.CreateMenu(m_Ctrl.EventMenuDataList);
                SetUserInfo();
                SendFirstEventCmdInEventMenu();
            }
            else
            {
                string sMessage = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED);
				PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, sMessage, null, null, false, true);
                ClickXButton(null);
            }
        }

        private void SetSpecialBg()
        {
            // Shown only with the special background. On pad scale its light is moved to local (0,
            // 70, 0).
            m_SpecialBgTf.gameObject.SetActive(m_Ctrl.isSpecialBg);

            if (m_Ctrl.isSpecialBg && BaseFunc.IsPadScale)
                m_SpecialBgLightTf.localPosition = new Vector3(0, 70, 0);
        }

        // 沒有指定CMD就點選第一個活動，否則切到指定的CMD
        private void SendFirstEventCmdInEventMenu()
        {
            // The first-item branch needs MenuItemAry to hold at least one item.
            if(string.IsNullOrEmpty(m_sDefaultEvent))
            {
                m_Menu.MenuItemAry[0].ClickMenuItem();
            }
            else
            {
                ForceToCmd(m_sDefaultEvent);
            }
        }

        /// <summary>
        /// The reply's "page" value gives two names: the bare value is compared with the current
        /// page's GetPageName, and "Event_" plus the value is the bundle key. For example,
        /// "ActivityMission" with a battle_pass_sale_info field sets both names to
        /// "Event_BattlePassActivityMission". A null reply shows an error popup, closes the window
        /// and lowers the loading block.
        /// </summary>
        private void OnGetSpecialEventInfoCallback(JSON _JsData)
        {
            if(_JsData != null)
            {
                string sPageName = _JsData.ToString("page");
                string sPageNameInJson = "Event_" + _JsData.ToString("page");

                if(sPageNameInJson.Equals("Event_ActivityMission") && _JsData.fields.ContainsKey("battle_pass_sale_info"))
                {
                    Debug.Log("battle pass\n" + _JsData.ToJSON("battle_pass_sale_info").serialized, Debug.PrintLevel.all);

                    sPageNameInJson = "Event_BattlePassActivityMission";
                    sPageName = "Event_BattlePassActivityMission";
                }
                
                // Same page name means the existing page is reset instead of rebuilt.
                bool isNeedCreate = true;

                if(m_NowEventPage != null && sPageName == m_NowEventPage.GetPageName)
                {
                    isNeedCreate = false;
                }

                // 同一個頁面就直接重設
                if(isNeedCreate)
                {
                    // The old page's actions are unregistered and its object destroyed before the
                    // new prefab is built.
                    if(m_NowEventPage != null)
                    {
                        if(m_NowEventPage.gameObject != null)
                        {
                            m_NowEventPage.UnregisterAction();

                            Destroy(m_NowEventPage.gameObject);
                            m_NowEventPage = null;
                        }
                    }
                    
                    GameObject pgPage = BundleCtrl.Instance.GetResObject(sPageNameInJson) as GameObject;

                    if(pgPage != null)
                    {
                        // The instance is parented under the page root and given identity scale,
                        // position and rotation.
                        Transform pageTrans = Instantiate(pgPage, m_EventPageRoot).transform;

                        pageTrans.localScale    = Vector3.one;
                        pageTrans.localPosition = Vector3.zero;
                        pageTrans.localRotation = Quaternion.Euler(Vector3.zero);

                        m_NowEventPage = pageTrans.GetComponent<EventSystemPageBase>();
                        
                        // The page calls this when its UI is ready, and that hides the loading
                        // block.
                        m_NowEventPage.m_OnSetUIFinish = OnEventPageSetUIFinish;

                        // Depth layering starts from the last entry of m_UIPanelSortList. If
                        // SortPanel returns 14, the fireworks get 15 and the loading panel 16.
                        int iPanelDepth = m_UIPanelSortList[m_UIPanelSortList.Count - 1].depth;
                        int iNewDepth = m_NowEventPage.SortPanel(iPanelDepth) + 1;

                        SetFireworkPanelDepth(iNewDepth);

                        // 動畫途中不要讓下一個page的畫面被看到
                        m_LoadingPanel.depth = iNewDepth + 1;

                        // Pending extra data is attached before Root and then cleared, so only
                        // this page receives it.
                        if(m_ExtraDataJs != null)
                        {
                            _JsData["extra_data"] = m_ExtraDataJs;
                            m_ExtraDataJs = null;
                        }
                        
                        m_NowEventPage.Root(_JsData, this);

                        m_NoPageContentLabel.gameObject.SetActive(false);
                    }
                    else
                    {
                        // No prefab means no page will report it is finished, so the loading block
                        // is lowered here.
                        m_NoPageContentLabel.gameObject.SetActive(true);

                        SetLoadingScreenBlock(false);
                    }
                }
                else
                {
                    // Reused page: the new data is applied and the fireworks re-layered. The
                    // loading panel keeps the depth set when the page was built.
                    m_NowEventPage.ResetUI(_JsData);
                    int iPanelDepth = m_UIPanelSortList[m_UIPanelSortList.Count - 1].depth;
                    int iNewDepth = m_NowEventPage.SortPanel(iPanelDepth) + 1;

                    SetFireworkPanelDepth(iNewDepth);
                }
            }
            else
            {
                string sMessage = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED);
				PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, sMessage, null, null, false, true);
                ClickXButton(null);

                SetLoadingScreenBlock(false);
            }
        }

        // 外部強塞CMD
        public void ForceToCmd(string _MenuCmd)
        {
            //先引掉目前Menu
            if(m_NowFocusMenuBtn != null)
            {
                // The current focus is dropped before switching.
                m_NowFocusMenuBtn.CancleFocus();
            }

            // If the command is not in the menu, the default is cleared and the first item is
            // clicked. The cleared default stops SendFirstEventCmdInEventMenu from calling back
            // into this method.
            EventSystemEventMenuItem TargetMenu = GetMenuItemByCmd(_MenuCmd);

            if(TargetMenu != null)
            {
                TargetMenu.ClickMenuItem();
            }
            else
            {
                m_sDefaultEvent = string.Empty;
                
                SendFirstEventCmdInEventMenu();
            }

            // The loading block is raised and the current page cleaned whichever item was chosen.
            // The log records the requested command, even when the fallback item was used.
            SetLoadingScreenBlock(true);

            CleanNowEventPageData();

            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.EVENTSYSTEM_CLICK_MENU, _MenuCmd, string.Empty, false);
        }

        private EventSystemEventMenuItem GetMenuItemByCmd(string _sCmd)
        {
            // Returns null if the menu is not built yet. Otherwise the first item whose sCmd
            // equals the command is returned.
            if(m_Menu == null || m_Menu.MenuItemAry == null) return null;

            for(int i = 0;i < m_Menu.MenuItemAry.Length; i++)
            {
                if(m_Menu.MenuItemAry[i].GetData.sCmd.Equals(_sCmd))
                {
                    return m_Menu.MenuItemAry[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Moves the focus to this item and requests its event data; the reply arrives in
        /// OnGetSpecialEventInfoCallback. The loading block stays up and the current page is
        /// cleaned while waiting.
        /// </summary>
        public void ClickMenuBtn(EventSystemEventMenuItem _Btn)
        {
            if(m_NowFocusMenuBtn != null)
            {
                m_NowFocusMenuBtn.CancleFocus();
            }

            m_NowFocusMenuBtn = _Btn;
            m_NowFocusMenuBtn.Focus();

            m_Ctrl.SendGetSpecialEventInfo(_Btn.GetData.sCmd);
            
            SetLoadingScreenBlock(true);

            CleanNowEventPageData();

            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.EVENTSYSTEM_CLICK_MENU, _Btn.GetData.sCmd, string.Empty, false);
            LogEvnet(_Btn.GetData.sCmd);
        }

        private void LogEvnet(string strCmd)
        {
            // Commands not listed here get only the generic menu-click log.
            if(strCmd == "daily_mission")
            {
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.EVENTPAGE_DAILY_MISSION, string.Empty, string.Empty, false);
            }
            else if(strCmd == "mystery_store")
            {
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.EVENTPAGE_MYSTERY_STORE, string.Empty, string.Empty, false);
            }
            else if(strCmd == "novice_level_mission")
            {
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.EVENTPAGE_NOVICE_LEVEL_MISSION, string.Empty, string.Empty, false);
            }
            else if(strCmd == "novice_login_mission")
            {
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.EVENTPAGE_NOVICE_LOGIN_MISSION, string.Empty, string.Empty, false);
            }
            else if(strCmd == "novice_login_mission_2")
            {
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.EVENTPAGE_NOVICE_LOGIN_MISSION_2, string.Empty, string.Empty, false);
            }
            else if(strCmd == "piggy_bank")
            {
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.EVENTPAGE_PIGGY_BANK, string.Empty, string.Empty, false);
            }
            else if(strCmd == "dragon_boat")
            {
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.EVENTPAGE_DRAGON_BOAT, string.Empty, string.Empty, false);
            }
            else if(strCmd == "fifa_world_cup")
            {
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.EVENTPAGE_FIFA_WORLD_CUP, string.Empty, string.Empty, false);
            }
        }

        private void CleanNowEventPageData()
        {
            // Cleans the current page without destroying it. The object is destroyed only when a
            // different page replaces it.
            if(m_NowEventPage != null)
            {
                m_NowEventPage.Clean();
            }
        }

        private void OnEventPageSetUIFinish()
        {
            SetLoadingScreenBlock(false);
        }

        public void ClickBagBtn()
        {
            // Opens the bag window with an empty JSON payload.
            JSON js = new JSON();

            PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.BAG_WINDOW, js, true, true);
        }

        public void SetLoadingScreenBlock(bool _isEnable)
        {
            // Toggles the overlay only when its active state differs from the request.
            if(m_LoadingPanel.gameObject.activeInHierarchy != _isEnable)
            {
                m_LoadingPanel.gameObject.SetActive(_isEnable);
            }
        }
        
        // return 是否需要進行點選動作
        public bool ReGetSpecialPAnalInfo()
        {
            // Sends the focused item's request again through ClickMenuBtn. Returns false when
            // nothing has focus, for example before the menu is built.
            if(m_NowFocusMenuBtn != null)
            {
                ClickMenuBtn(m_NowFocusMenuBtn);
                return true;
            }
            return false;
        }

		public void SetFireworkPanelDepth(int _iDepth)
		{
			m_FireworkRootPanel.depth = _iDepth;
		}
		
		/// <summary>
		/// With the update flag set, the UserData total rises at once and the label and top bar
		/// follow one second later. For example, 1000 coins plus 250 make UserData 1250
		/// immediately, and the label plays to 1250 after the delay. Without the flag only the
		/// flight plays.
		/// </summary>
		public void PlayFlyCoin(Transform _From, double _deltaValue, bool _isUpdateCoin = true)
        {
			if(_isUpdateCoin)
            {
				UserData.Instance.m_dCoinNum += _deltaValue;
			}
			
			m_CoinFlyer.ResetStartLocalPosition(_From.position);

            // worldPath[1] is the end of the flight path.
            m_CoinFlyer.worldPath[1] = GetCoinSymbol;

            m_CoinFlyer.Play(0.1f);
			
			if(_isUpdateCoin)
            {
				StartCoroutine(UpdateCoin());
			}
        }
        
        /// <summary>
        /// Same flow as PlayFlyCoin for gems, except the delayed update touches only the gem label.
        /// </summary>
        public void PlayFlyGem(Transform _From, double _deltaValue, bool _isUpdateGem = true)
        {
			if(_isUpdateGem)
            {
				UserData.Instance.m_dGemNum += _deltaValue;
			}
			
			m_GemFlyer.ResetStartLocalPosition(_From.position);

            m_GemFlyer.worldPath[1] = GetGemSymbol;
            
            m_GemFlyer.Play(0.1f);
			
			if(_isUpdateGem)
            {
				StartCoroutine(UpdateGem());
			}
        }
        
        /// <summary>
        /// Same flow as PlayFlyCoin for tickets, except the delayed update touches only the ticket
        /// label.
        /// </summary>
        public void PlayFlyTicket(Transform _From, double _deltaValue, bool _isUpdateTicket = true)
        {
			if(_isUpdateTicket)
            {
				UserData.Instance.m_dTicket += _deltaValue;
			}
			
			m_TicketFlyer.ResetStartLocalPosition(_From.position);

            m_TicketFlyer.worldPath[1] = GetTicketSymbol;
            
            m_TicketFlyer.Play(0.1f);
			
			if(_isUpdateTicket)
            {
				StartCoroutine(UpdateTicket());
			}
        }

        // 飛的時候無法點到背包內容，所以直接先送 => 取得來源位置, 強制設定終點
        public void PlayFlyItem(Transform _From)
        {
            // Bag items change no totals; only the flight to the bag symbol plays.
            m_BagItemFlyer.ResetStartLocalPosition(_From.position);

            m_BagItemFlyer.worldPath[1] = GetBagItemSymbol;

            m_BagItemFlyer.Play(0.1f);
        }
        
        private IEnumerator UpdateCoin()
        {
            // The one-second wait lets the flyer travel before the totals change.
            yield return new WaitForSeconds(1.0f);
            
            if(m_CoinLabel != null)
            {
                m_CoinLabel.Play(UserData.Instance.m_dCoinNum);
            }

            if(TopBarMainRoot.MonoRef != null)
            {
                TopBarMainRoot.MonoRef.UpdateCoinBank(UserData.Instance.m_dCoinNum, true);
            }
        }
        
        private IEnumerator UpdateGem()
        {
            // One-second wait, then the gem label plays to the UserData total.
            yield return new WaitForSeconds(1.0f);
            
            if(m_GemLabel != null)
            {
                m_GemLabel.Play(UserData.Instance.m_dGemNum);
            }
        }
        
        private IEnumerator UpdateTicket()
        {
            // One-second wait, then the ticket label plays to the UserData total.
            yield return new WaitForSeconds(1.0f);
            
            if(m_TicketLabel != null)
            {
				m_TicketLabel.Play(UserData.Instance.m_dTicket);
            }
        }

        public void SetCoin(double _dValue, bool _isUpdateTopbar = false)
		{
			// The top bar is updated only when asked; OnCoinValueChange passes the default false.
			m_CoinLabel.Play(_dValue);

            if(TopBarMainRoot.MonoRef != null && _isUpdateTopbar)
            {
                TopBarMainRoot.MonoRef.UpdateCoinBank(_dValue, true);
            }
        }

        public void SetGem(double _dValue)
		{
			// Called by OnGemValueChange with the UserData total.
			m_GemLabel.Play(_dValue);
		}

        public void SetTicket(double _dValue)
        {
            // Plays the ticket label to the given value.
            m_TicketLabel.Play(_dValue);
        }

        //
        // gem場景，扣除賞金or負賞金
        //
        public void JumpGemNumber(double dCostCnt)
        {
            // A clone of the gem label's action label is placed beside it and shows the amount.
            // Zero or more is white, and a negative such as -50 is orange-red (1, 0.3, 0). The
            // clone rises 20 units above the label over one second.
            UILabel NumberBoard = Instantiate(m_GemLabel.m_ActionLabel);

            NumberBoard.transform.SetParent(m_GemLabel.transform.parent, false);

            NumberBoard.text = dCostCnt.ToString();
            NumberBoard.color = dCostCnt >= 0 ? new Color(1, 1, 1) : new Color(1, 0.3f, 0);
            m_DeltaGemTP = TweenPosition.Begin(NumberBoard.gameObject, 1.0f,
                                new Vector3(m_GemLabel.transform.localPosition.x,
                                            m_GemLabel.transform.localPosition.y + 20,
                                            m_GemLabel.transform.localPosition.z));
            // TweenPosition calls this method by its string name on eventReceiver when finished,
            // so renaming CleanGemDelta breaks the cleanup.
            m_DeltaGemTP.callWhenFinished = "CleanGemDelta";
            m_DeltaGemTP.eventReceiver = this.gameObject;
        }
        public void CleanGemDelta()
        {
            // Destroys the object of the latest stored gem tween.
            if(m_DeltaGemTP != null)
            {
                Destroy(m_DeltaGemTP.gameObject);
            }
        }

        public void JumpCoinNumber(double dCostCnt)
        {
            // Same floating label as JumpGemNumber, placed beside the coin label.
            UILabel NumberBoard = Instantiate(m_CoinLabel.m_ActionLabel);
            NumberBoard.transform.SetParent(m_CoinLabel.transform.parent, false);

            NumberBoard.text = dCostCnt.ToString();
            NumberBoard.color = dCostCnt >= 0 ? new Color(1, 1, 1) : new Color(1, 0.3f, 0);
            m_DeltaCoinTP = TweenPosition.Begin(NumberBoard.gameObject, 1.0f,
                                new Vector3(m_CoinLabel.transform.localPosition.x,
                                            m_CoinLabel.transform.localPosition.y + 20,
                                            m_CoinLabel.transform.localPosition.z));
            // Called by name when the tween finishes.
            m_DeltaCoinTP.callWhenFinished = "CleanCoinDelta";
            m_DeltaCoinTP.eventReceiver = this.gameObject;
        }
        public void CleanCoinDelta()
        {
            // Destroys the object of the latest stored coin tween.
            if(m_DeltaCoinTP != null)
            {
                Destroy(m_DeltaCoinTP.gameObject);
            }
        }

        public void JumpTicketNumber(double dCostCnt)
        {
            // Same floating label as JumpGemNumber, placed beside the ticket label.
            UILabel NumberBoard = Instantiate(m_TicketLabel.m_ActionLabel);
            NumberBoard.transform.SetParent(m_TicketLabel.transform.parent, false);

            NumberBoard.text = dCostCnt.ToString();
            NumberBoard.color = dCostCnt >= 0 ? new Color(1, 1, 1) : new Color(1, 0.3f, 0);
            m_DeltaTicketTP = TweenPosition.Begin(NumberBoard.gameObject, 1.0f,
                                new Vector3(m_TicketLabel.transform.localPosition.x,
                                            m_TicketLabel.transform.localPosition.y + 20,
                                            m_TicketLabel.transform.localPosition.z));
            // Called by name when the tween finishes.
            m_DeltaTicketTP.callWhenFinished = "CleanTicketDelta";
            m_DeltaTicketTP.eventReceiver = this.gameObject;
        }
        public void CleanTicketDelta()
        {
            // Destroys the object of the latest stored ticket tween.
            if(m_DeltaTicketTP != null)
            {
                Destroy(m_DeltaTicketTP.gameObject);
            }
        }
    }
}
