/*
 * Drives the in-match league overlay from the league controller's state. Rank and tip events call
 * UpdateUI, which compares the controller's state with the last one seen and, on each change,
 * slides the main window and its racing or pre-racing sub-window in or out. A one-second Timer
 * coroutine counts down a local copy of the remaining time and reloads it from the controller at a
 * set interval. During a contest it also plays the last-ten-seconds alarm and shows the finished
 * label. AppBack subtracts time spent while the app was away from both counters, and panel
 * enabling is deferred through one restartable coroutine so the newest On or Off wins.
 */
using UnityEngine;
using System.Collections;

namespace League
{
    // the panel will appear when a match begin
    public class LGIngameMainWindow : MonoBehaviour 
    {
        /// <summary>
        /// Values are passed to the audio controller as int indices, so their order from zero
        /// matters.
        /// </summary>
        public enum SoundIndex
        {
            TOP_AND_CURRENT_TAB_CHANGE = 0,
            LEAGUE_WINDOW_IN,
            LEAGUE_WINDOW_OUT,
            RACING_END_ALARM,
            RACING_END_ALARM_FIN,
        }

        public LGDisplayWindow                    m_DefaultDisplayWindowType;
        /// <summary>
        /// Which sub-window is current; ClickPopupBtn dispatches on it and SetDisPlayWindowType
        /// skips work when it is unchanged.
        /// </summary>
        private LGDisplayWindow                   m_DisplayWindowType;

        [SerializeField]
        private UIAnchor                          m_UIAnchor;
        [SerializeField]
        private AudioCtrlManager                  m_AudioCtrl;

        [SerializeField]
        private UIPanel[]                         m_UIPanelAry;
        [SerializeField]
		private LGIngameRacingWindow              m_RacingWindow;
		[SerializeField]
		private LGIngamePreRacingWindow           m_PreRacingWindow;
        [SerializeField]
        private Transform                         m_UIRoot;
        [SerializeField]
        private UILabel                           m_TipLabel;  // time
        [SerializeField]
        private TweenPosition                     m_MainWindowTweenPosition;
        [SerializeField]
        private UITweener[]                       m_TipLabelTweenPositionAry;
        [SerializeField]
        private Transform                         m_GameFinishedLabelRoot;  // "Game Over"
        [SerializeField]
        private UITweener                         m_GamePreFinishTween;    // full screen red tween

        /// <summary>
        /// Tracks whether the main window is slid in, so On and Off only play the slide tween on a
        /// real change.
        /// </summary>
        private bool                              m_isMainWindowShowing = false;
		/// <summary>
		/// Whether each sub-panel is currently shown; the popup methods flip these and use them to
		/// choose between showing and hiding.
		/// </summary>
		private bool                              m_isShowingRacingPanel = true;
		private bool                              m_isShowingPreRacingPanel = true;
        /// <summary>
        /// The state seen at the end of the last UpdateUI; a difference from the controller's state
        /// is what triggers the enter actions.
        /// </summary>
        private LGState                           m_LastState = default (LGState);
        private Coroutine                         m_Timer;
        private LGCtrl                            m_Ctrl;

		/// <summary>
		/// Seconds between resynchronisations of the local countdown; Init replaces it with the
		/// controller's SynchronizeTime.
		/// </summary>
		private float                             m_fLocalTimeUpdateSetting = 10f;        
        /// <summary>
        /// Drops by one per Timer tick; at zero or below, the local time is reloaded from the
        /// controller.
        /// </summary>
        private float                             m_fLocalTimeUpdateTimer   = 10f;
        /// <summary>
        /// Whole seconds left as shown on the tip label, decremented locally between
        /// resynchronisations.
        /// </summary>
        private int                               m_iLocalTime;


        void Start()
        {
            Init();
            // Five seconds later the anchor is switched off, leaving the position it set in place.
            StartCoroutine(AnchorDisable());

		}

        void Init()
        {
            // The slide-out offset depends on orientation: 90 in portrait, 151 otherwise.
            if (ScreenCtrl.Instance.IsScreenPortrait)
            {
                m_MainWindowTweenPosition.from = new Vector3(90 , 0, 0);
            }
            else
            {
                m_MainWindowTweenPosition.from = new Vector3(151, 0, 0);
            }

			m_Ctrl = LGCtrl.s_monoRef;

			m_RacingWindow.Init();

            // Starts hidden; Off also resets the tip label to a dash.
            Off();

            RegisterDelegate();

            // Applies the current controller state once without waiting for an event; since
            // m_LastState starts at the enum default, any other state counts as a change.
            UpdateUI(null);

            // Stopping an earlier Timer keeps a repeated Init from running two countdowns.
            if (m_Timer != null)
            {
                StopCoroutine(m_Timer);
            }

            m_Timer = StartCoroutine(Timer());

			// This is read after Timer starts, and the coroutine runs synchronously up to its
			// first yield, so a resync in that first pass reloads the interval with the initial
			// value of 10.
			m_fLocalTimeUpdateSetting = LGCtrl.s_monoRef.SynchronizeTime;

            // In portrait the root is reset to unit scale and the window is shifted 60 units left.
            if (ScreenCtrl.Instance.IsScreenPortrait)
            {
                m_UIRoot.localScale = Vector3.one;
                Vector3 v = new Vector3(gameObject.transform.localPosition.x - 60, gameObject.transform.localPosition.y, 0);
                gameObject.transform.localPosition = v;
            }

        }


        void OnDestroy()
        {
            // The controller events are static, so without this the destroyed window would stay
            // subscribed.
            UnregisterDelegate();
        }

        void RegisterDelegate()
        {
            // Both rank and tip events route to the same UpdateUI, which ignores its JSON argument
            // and reads state from the controller.
            LGCtrl.s_ReceiveLGRank += UpdateUI;
            LGCtrl.s_ReceiveLGTip += UpdateUI;
            AppActiveStatus.s_DurationCallback += AppBack;

        }

        void UnregisterDelegate()
        {
            LGCtrl.s_ReceiveLGRank -= UpdateUI;
            LGCtrl.s_ReceiveLGTip -= UpdateUI;
            AppActiveStatus.s_DurationCallback -= AppBack;
        }


        /// <summary>
        /// Enter actions run only on a state change, but COMING and CONTEST refresh their
        /// sub-window on every call. Example: going from READY to COMING inits and shows the
        /// pre-racing window and slides the main window in; a later COMING call only updates it.
        /// </summary>
        void UpdateUI(JSON _JsData)
        {
            bool _isChangeState = (m_LastState != m_Ctrl.State);

            if(m_Ctrl.State == LGState.OFFLINE)
			{
				if(_isChangeState)
				{
					Off();
				}
			}
			else if(m_Ctrl.State == LGState.READY)
			{
				if(_isChangeState)
				{
					m_PreRacingWindow.Init();
					Off();
				}
			}
			else if(m_Ctrl.State == LGState.COMING)
			{
				if(_isChangeState)
				{
					m_PreRacingWindow.Init();
                    m_PreRacingWindow.On();
					On();
				}		
				m_PreRacingWindow.UpdateUI();
				SetDisPlayWindowType(LGDisplayWindow.PRE_RACING_WINDOW);
            }
            else if(m_Ctrl.State == LGState.CONTEST)
            {
                if(_isChangeState)
                {
					m_RacingWindow.Init();
					m_RacingWindow.On();
					On();
				}
				SetDisPlayWindowType(LGDisplayWindow.RACING_WINDOW);
				m_RacingWindow.UpdateUI();
			}
			else if(m_Ctrl.State == LGState.END)
			{
				if(_isChangeState)
				{
					m_PreRacingWindow.Init();
					Off();
				}
			}

            // Zeroing the sync counter makes the next Timer tick reload the remaining time right
            // after any state change.
            if(_isChangeState)
            {
                m_fLocalTimeUpdateTimer = 0;
            }

            // Recorded last so the comparison above uses the previous state.
            m_LastState = m_Ctrl.State;
        }


        /// <summary>
        /// The slide tween and sub-window hiding run only if the window is currently showing, but
        /// the tip label, sound and panel disabling happen on every call.
        /// </summary>
        void Off()
        {
            if(m_isMainWindowShowing)
            {
                m_isMainWindowShowing = false;
                m_MainWindowTweenPosition.PlayForward();

				m_RacingWindow.Off();
				m_PreRacingWindow.Off();
            }

            SetTipLabel(false);
            SetLabelText(m_TipLabel, "-");
            PlaySound(SoundIndex.LEAGUE_WINDOW_OUT);

            // Panels are disabled two seconds later, not immediately; see SetUIPanelAryActiveCor.
            SetUIPanelAryActive(false);
        }


        /// <summary>
        /// Mirror of Off: PlayReverse slides the window in, and panels are enabled at the end of
        /// the frame.
        /// </summary>
        void On()
        {
            if(!m_isMainWindowShowing)
            {
                m_isMainWindowShowing = true;
                m_MainWindowTweenPosition.PlayReverse();
            }


            SetTipLabel(true);
            PlaySound(SoundIndex.LEAGUE_WINDOW_IN);

            SetUIPanelAryActive(true);
        }

        /// <summary>
        /// Sets the panel detph when other window is popup.
        /// </summary>
        public void SetPanelDetph(int _iDepth)
        {
            // Panels get consecutive depths from the given base, keeping their relative order; for
            // example, base 10 with three panels gives 10, 11 and 12.
            for(int i = 0; i < m_UIPanelAry.Length; i++)
            {
                m_UIPanelAry[i].depth = _iDepth + i;
            }
        }

        /// <summary>
        /// Routes the shared popup button to whichever sub-window SetDisPlayWindowType last chose.
        /// </summary>
        public void ClickPopupBtn()
        {
            if(m_DisplayWindowType == LGDisplayWindow.RACING_WINDOW)
            {
            	PopupRacingWindow();
            }
            else if(m_DisplayWindowType == LGDisplayWindow.PRE_RACING_WINDOW)
            {
            	PopupPreRacingWindow();
            }
        }

        public void ClickAboutLeagueBtn()
        {
            // The URL is looked up for the current language; an empty result logs an error and
            // opens nothing.
            string sUrl = ArgsCtrl.Instance.GetAboutZalneLinLeagueUrl(LanguageCtrl.Instance._LanguageType.ToString());

            if (string.IsNullOrEmpty(sUrl))
            {
                Debug.LogError("ClickAboutLeagueBtn no url");
                return;
            }

            GameObject showMessage;
            showMessage = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE, null, true);
            // The web view is found among the popup's children and given the URL.
            NewsWeb _newsWeb = showMessage.GetComponentInChildren<NewsWeb>();
            _newsWeb.OpenWebView(sUrl);
        }

        public void ClickLeaderBoardBtn()
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.LG_CLICK_IN_GAME_LEADERBOARD_WINDOW);

            // The leaderboard's default tab is set before the popup is shown, so it opens on
            // today's league points.
            LeaderBoardMessageWindow.SetDefaultState(LeaderBoardMessageWindow.State.TODAY_LEAGUE_POINT);
            GameObject showMessage;

            showMessage = PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.LEADER_BOARD_MESSAGE, null, true);
        }

        public void ClickUpgradeBtn()
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.LG_CLICK_HOW_UPGRADE);

            GameObject showMessage;

            showMessage = PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.LEAGUE_UPGRADE_MESSAGE, null, true);
        }

        /// <summary>
        /// Switching marks the chosen panel as shown and the other as hidden, and slides one in and
        /// the other out. A repeat of the current type returns at once, so calling this on every
        /// COMING or CONTEST update does no extra work.
        /// </summary>
        void SetDisPlayWindowType(LGDisplayWindow _Type)
        {
            if(m_DisplayWindowType == _Type )
            {
                return ;
            }

            m_DisplayWindowType = _Type;

            switch(_Type)
            {
            case LGDisplayWindow.RACING_WINDOW:
                {	
					m_isShowingRacingPanel = true;
					m_isShowingPreRacingPanel = false;
					m_PreRacingWindow.Off();
					m_RacingWindow.On();
                }
                break;

            case LGDisplayWindow.PRE_RACING_WINDOW:
                {
                    m_isShowingRacingPanel = false;
                    m_isShowingPreRacingPanel = true;
                    m_PreRacingWindow.On();
					m_RacingWindow.Off();
                }
                break;
            }
        }
			
        void MoveOutRacingPanel()
        {
            m_RacingWindow.Off();
        }

        void MoveOutPreRacingPanel()
        {
            m_PreRacingWindow.Off();
        }


        /// <summary>
        /// pop Up panel which display prize, rank, LG etc.
        /// </summary>
        public void PopupRacingWindow()
        {
            // The current flag is passed before it is flipped. The tip label is shown when the
            // panel is being hidden and hidden when the panel is being shown.
            m_RacingWindow.ChangeDisplayPanel(m_isShowingRacingPanel);
            SetTipLabel(!m_isShowingRacingPanel);

            m_isShowingRacingPanel = !m_isShowingRacingPanel;  
        }


        /// <summary>
        /// PlayReverse brings the tip label tweens in and PlayForward sends them out, each with its
        /// matching sound.
        /// </summary>
        void SetTipLabel(bool _isIn)
        {
            if(_isIn)
            {
                for(int i = 0; i < m_TipLabelTweenPositionAry.Length; i++)
                {
                    m_TipLabelTweenPositionAry[i].PlayReverse();
                }

				PlaySound(SoundIndex.LEAGUE_WINDOW_IN);
            }
            else
            {
                for(int i = 0; i < m_TipLabelTweenPositionAry.Length; i++)
                {
                    m_TipLabelTweenPositionAry[i].PlayForward();
                }

				PlaySound(SoundIndex.LEAGUE_WINDOW_OUT);
            }
        }
			
        /// <summary>
        /// Logs a switch-off or switch-on event and moves the panel. It shows the tip label when
        /// the panel leaves, then flips the flag.
        /// </summary>
        public void PopupPreRacingWindow()
        {
            if(m_isShowingPreRacingPanel)
            {
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.LG_SWITCH_OFF_IN_GAME_RANK);

				m_PreRacingWindow.MoveOut();
            }
            else
            {
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.LG_SWITCH_ON_IN_GAME_RANK);

				m_PreRacingWindow.MoveIn();
            }

            SetTipLabel(!m_isShowingPreRacingPanel);
            m_isShowingPreRacingPanel = !m_isShowingPreRacingPanel;
        }
			
        /// <summary>
        /// Runs once per second for the life of the component. Each tick counts down the sync
        /// counter, reloads if it is due, then decrements. Example: a resync with LeftTime 125.7
        /// gives 125, which is decremented to 124 and shown. With an interval of 10, the label
        /// shows 115 nine ticks later, and the tick after that reloads.
        /// </summary>
        IEnumerator Timer()
        {
			m_iLocalTime = (int)m_Ctrl.LeftTime;

            while(true)
            {
            	// synchronize time
				m_fLocalTimeUpdateTimer--;

				if(m_fLocalTimeUpdateTimer <= 0)
				{
					m_iLocalTime = (int)m_Ctrl.LeftTime;              
					m_fLocalTimeUpdateTimer = m_fLocalTimeUpdateSetting;
				}

				// local timer, update every 1 sec
            	m_iLocalTime--;
				// From 10 down to 0 in a contest, each tick replays the alarm and restarts the red
				// flash from its beginning.
				if(m_iLocalTime <= 10 && m_iLocalTime >= 0 && m_Ctrl.State == LGState.CONTEST)
				{
					PlaySound(SoundIndex.RACING_END_ALARM);
					m_GamePreFinishTween.ResetToBeginning(true);
					m_GamePreFinishTween.PlayForward();
				}

				// Red during the final ten seconds of a contest, green otherwise.
				if(m_iLocalTime <= 10 && m_Ctrl.State == LGState.CONTEST)
				{
					m_TipLabel.color = Color.red;
				}
				else
				{
					m_TipLabel.color = Color.green;
				}

				// Clamped at zero so the label never shows negative time. The finished label
				// appears only in a contest, and its sound plays only on the tick that actually
				// shows it.
				if(m_iLocalTime <= 0)
				{
					m_iLocalTime = 0;

					if(m_Ctrl.State == LGState.CONTEST)
					{
						bool labelChanged = SetGameFinishedLabelEnabled(true);
						if(labelChanged == true)
						{
							PlaySound(SoundIndex.RACING_END_ALARM_FIN);
						}
					}
					else
					{
						SetGameFinishedLabelEnabled(false);
					}
				}
				else
				{
					SetGameFinishedLabelEnabled(false);
				}

				SetLabelText(m_TipLabel, BaseFunc.getTimeString_ms(m_iLocalTime));				

                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Returns true only when the finished root's active state actually changes, while the tip
        /// label is always set to the opposite visibility. activeInHierarchy is used, so an
        /// inactive parent counts as hidden.
        /// </summary>
        bool SetGameFinishedLabelEnabled(bool _isEnabled)
        {
			m_TipLabel.enabled = !_isEnabled;

        	if(m_GameFinishedLabelRoot.gameObject.activeInHierarchy == !_isEnabled)
            {
            	m_GameFinishedLabelRoot.gameObject.SetActive(_isEnabled);
				return true;
            }

			return false;
        }

        void SetTipLabel(string _sText)
        {
            SetLabelText(m_TipLabel, _sText);
        }

        void SetLabelText(UILabel _Label, string _sText)
        {
            _Label.text = _sText;
        }
			
        void PlaySound(SoundIndex _Index)
        {
            // The enum value is the index passed to the audio controller.
            m_AudioCtrl.PlaySound((int)_Index, true);
        }

        /// <summary>
        /// Subtracts the time spent away. The local time loses whole seconds only, so 3.8 removes
        /// 3, while the sync counter loses the full 3.8, which can bring the next reload forward.
        /// </summary>
        public void AppBack(float _fDeltaTime)
        {
            m_iLocalTime -= (int)_fDeltaTime;
            m_fLocalTimeUpdateTimer -= _fDeltaTime;
        }
			
        IEnumerator AnchorDisable()
        {
            yield return new WaitForSeconds(5f);
            if (m_UIAnchor != null)
            {
                m_UIAnchor.enabled = false; ;
            }
        }

        /// <summary>
        /// Holds the pending enable or disable so that a newer request can cancel it.
        /// </summary>
        Coroutine m_SetUIPanelAryActiveCor;
        void SetUIPanelAryActive(bool _isActive)
        {
            // Stopping the pending coroutine means the latest call wins: Off followed by On within
            // two seconds cancels the delayed disable.
            if (m_SetUIPanelAryActiveCor != null)
            {
                StopCoroutine(m_SetUIPanelAryActiveCor);
                m_SetUIPanelAryActiveCor = null;
            }
            m_SetUIPanelAryActiveCor = StartCoroutine(SetUIPanelAryActiveCor(_isActive));
        }

        /// <summary>
        /// Enabling waits only until the end of the frame. Disabling waits two seconds, so panels
        /// stay enabled for two seconds after Off starts the slide-out tween.
        /// </summary>
        IEnumerator SetUIPanelAryActiveCor(bool _isActive)
        {
            if (_isActive)
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                yield return new WaitForSeconds(2f);
            }

            for (int i = 0; i < m_UIPanelAry.Length; i++)
            {
                m_UIPanelAry[i].enabled = _isActive;
            }
        }
    
	}
}
