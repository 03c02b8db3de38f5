/*
 * Runs the arena lobby screen. Start publishes the instance in the static MonoRef, builds the top
 * bar, subscribes to ArenaCtrl events and schedules the first lobby request, and every server
 * reply comes back through those handlers. A lobby reply rebuilds the center tabs and room list,
 * copies the user status into UserData and asks for the champion list. Clicking a room opens its
 * info popup, enters directly for recovery, or shows a closed message. EnterRoom moves Status to
 * ENTER_ROOM so repeated requests are ignored until an error reply or a refresh sets it back to
 * IDLE. A successful reply updates the entry cost display and hands off to ArenaCtrl.EnterGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TournamentCenter;

namespace Arena
{
	public class ArenaLobby : MonoBehaviour
	{
		/// <summary>
		/// IDLE accepts room clicks and EnterRoom calls. ENTER_ROOM ignores both while an enter
		/// request is outstanding or after it has succeeded.
		/// </summary>
		enum Status
		{
			IDLE,
			ENTER_ROOM,
		}

		public ArenaTabManager			m_ArenaTabManager;
		public ArenaLobbyRoomManager	m_ArenaLobbyRoomManager;
		public GameObject				m_Loading;
		public Transform				m_TopbarRoot;
		public FireworkManager			m_CoinCreator;
		public TournamentBuyTicket		m_TournamentBuyTicket;
		public VoidIntCallBack			m_CostCurrencyEnterGameCallback;
		public ArenaLobbyWinnerManager	m_ArenaLobbyWinnerManager;
		public AudioCtrlManager			m_AudioCtrlManager;

		public RedDotNotification		m_HistoryNotify;

		public ArenaTutorialCtrl		m_ArenaTutorialCtrl;

		private string			m_strPreEnterRoomID	= null;
		/// <summary>
		/// Filled from the reply's now_center_id or from a tab click. While it is null or empty,
		/// RefreshNowLobbyInfo repeats the first, center-less request.
		/// </summary>
		private string			m_strNowCenterID	= null;
		private string			m_strNowCenterName	= null;
		/// <summary>
		/// Position of the current center in center_list. It is passed to the room manager and to
		/// the room info popup.
		/// </summary>
		private int				m_iNowCenterIndex	= 0;
		private Status			m_Status			= Status.IDLE;
		private GameObject		m_TopBarObject		= null;

		/// <summary>
		/// Refresh interval in seconds. It starts at 30 and is replaced by refresh_inteval whenever
		/// a lobby reply carries that key.
		/// </summary>
		private float			m_fRefreshTimeSet	= 30.0f;
		private Timer			m_Timer				= new Timer();
		/// <summary>
		/// Threshold given to m_Timer.IsAbove in HaveRoomCloseCallback. It starts at 0 and becomes
		/// m_fRefreshTimeSet after each refresh that the callback triggers.
		/// </summary>
		private float			m_fRefreshTime;

		/// <summary>
		/// Room list from the last lobby reply. It is null when the server sent no rooms, and room
		/// clicks then find nothing to match.
		/// </summary>
		private JSON[]			m_RoomJsonAry = null;

		/// <summary>
		/// Room chosen by the last click. Every refresh and room rebuild clears it. The enter flow
		/// reads it for the entry price and for the buy prompt.
		/// </summary>
		private RoomData		m_PreEnterRoomData = null;

		/// <summary>
		/// Set in Start and cleared in OnDestroy. Other arena windows, such as the prize window,
		/// reach the lobby's audio and coin animation through it.
		/// </summary>
		public static ArenaLobby MonoRef = null;

		public System.Action m_ArenaRoomInfoClickBuy;
		public Action<bool> m_SetArenaTutorialScrollView;

		public string GetCurrentCenterID
		{
			get { return m_strNowCenterID; }
		}

		private void Start()
		{
			// The coin count stays 0 until UpdateUserData copies the balance from the first lobby
			// reply.
			UserData.Instance.m_dCoinNum = 0;
			MonoRef		= this;

			ActiveLoading(true);
			CreateTopbar();
			Register();
			PopUpHowToPlayMessage();

			// The loading cover is already shown while the first request waits one second.
			// OnDestroy cancels the request if the lobby goes away first.
			Invoke("RequestLobbyInfo", 1.0f);
			Invoke("InvokePlayBGM", 0.5f);
		}

		void Register()
		{
			ArenaCtrl.s_ReceiveAllChampionList += ReceivedChampionList;
			ArenaCtrl.s_ReceiveLobby += ReceivedLobbyInfo;
			ArenaCtrl.s_ReceiveNewResult += ReciveGetNewResult;

			m_TournamentBuyTicket.Action_OnSendBuyTicket += ActiveLoading;
		}

		void UnRegister()
		{
			ArenaCtrl.s_ReceiveAllChampionList	-= ReceivedChampionList;
			ArenaCtrl.s_ReceiveLobby			-= ReceivedLobbyInfo;
			ArenaCtrl.s_ReceiveNewResult		-= ReciveGetNewResult;

			m_TournamentBuyTicket.Action_OnSendBuyTicket -= ActiveLoading;

			// The enter-room handler is also detached, in case a request was still pending. The
			// public actions are cleared so outside delegates are dropped with the lobby.
			ArenaCtrl.s_ReceiveEnterRoom -= ReceivedEnterRoomCallback;
			m_ArenaRoomInfoClickBuy = null;
			m_SetArenaTutorialScrollView = null;
		}

		void InvokePlayBGM()
		{
			m_AudioCtrlManager.PlayMusic("arena_lobbybgm", true, true);
		}

		void OnDestroy()
		{
			UnRegister();
			MonoRef = null;

			CancelInvoke("RequestLobbyInfo");
		}

		private void CreateTopbar()
		{
			GameObject maintopbarPrefab = Resources.Load(GameConfig.Instance.TOP_BAR_PREFAB_NAME) as GameObject;
			if (maintopbarPrefab != null)
			{
				m_TopBarObject = UnityEngine.Object.Instantiate(maintopbarPrefab);
				// The top bar is parented without keeping world position, so it takes the root's
				// layout. It is then anchored and given a depth that starts at the configured
				// value.
				m_TopBarObject.transform.SetParent(m_TopbarRoot, false);
				m_TopBarObject.transform.localScale = Vector3.one;

				TopBarManager topBar = TopBarManager.MonoRef;
				topBar.SetAnchorToTop();
				topBar.SetPanelDepthStartWith(GameConfig.Instance.TOP_BAR_DEPTH);
				topBar.SetTopBarDisplay();
			}
			else
			{
				Debug.LogError("MainTopBar is null");
			}
		}

		private void PopUpHowToPlayMessage()
		{
			// The how-to-play popup opens only while the saved value is null or empty.
			if (string.IsNullOrEmpty(Local.GetString(SaveType.AR_HOW_TO_PLAY_TUTORIAL_SHOW)))
			{
				PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.ARENA_HOW_TO_PLAY_WINDOE, null, true, true, false);
			}
		}

		public void ActiveLoading(bool bActive)
		{
			if (m_Loading != null)
			{
				m_Loading.SetActive(bActive);
			}
		}

		/// <summary>
		/// Disables every UISprite under the loading object without deactivating the object itself,
		/// so the object stays active while its sprites are hidden.
		/// </summary>
		private void CloseLoadingBlack()
		{
			if (m_Loading != null)
			{
				UISprite[] uiSpriteAry = m_Loading.GetComponentsInChildren<UISprite>();

				if (uiSpriteAry != null)
				{
					for (int i=0;i<uiSpriteAry.Length;i++)
					{
						uiSpriteAry[i].enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// Resets the enter state and the chosen room. With no center known yet, it repeats the
		/// first request; otherwise it clears the rooms and reloads the current center.
		/// </summary>
		public void RefreshNowLobbyInfo()
		{
			m_Status			= Status.IDLE;
			m_PreEnterRoomData	= null;

			if (string.IsNullOrEmpty(m_strNowCenterID))
			{
				RequestLobbyInfo();
			}
			else
			{
				RefreshLobbyInfo(m_strNowCenterID);
			}
		}

		private void RequestLobbyInfo()
		{
			// The empty string sends the lobby request with no center. The new-result request
			// fills the history badge through ReciveGetNewResult.
			ArenaCtrl.s_monoRef.EnterArenaLobby(string.Empty);
			ArenaCtrl.s_monoRef.GetArenaNewResult();
		}

		private void RefreshLobbyInfo(string strCenterID)
		{
			m_PreEnterRoomData = null;
			m_ArenaLobbyRoomManager.Clean();
			ArenaCtrl.s_monoRef.EnterArenaLobby(strCenterID);
			
		}

		private void ReceivedChampionList(JSON cmdData)
		{
			m_ArenaLobbyWinnerManager.UpdateData();
		}

		public void ReciveGetNewResult(JSON _DataJS)
		{
			if (null == _DataJS)
			{
				return;
			}

			JSON Data = _DataJS.ToJSON("data");

			if (null == Data)
			{
				return;
			}

			// The server's new_event_count becomes the count on the history red dot.
			int historyNum = Data.ToInt("new_event_count");
			m_HistoryNotify.SetCount(historyNum);

		}

		private void ReceivedLobbyInfo(JSON cmdData)
		{
			JSON jsonData = cmdData.ToJSON("data");

			// The tabs are built first so that m_iNowCenterIndex already matches this reply when
			// CreateRoom passes it to the room manager.
			CreateCenterTab(jsonData);
			CreateRoom(jsonData);

			UpdateUserData(jsonData);
            // The key is checked first, so a reply without it keeps the previous interval.
            if (jsonData.fields.ContainsKey("refresh_inteval"))
            {
                m_fRefreshTimeSet = jsonData.ToFloat("refresh_inteval");
            }

			bool special_sale = jsonData.ToBoolean("is_special_sale");	//傳回是否為折扣模式

			m_TournamentBuyTicket.UpdateTicketAmount(UserData.Instance.m_dTicket);
			m_TournamentBuyTicket.SetSpecialButton(special_sale);

			// The champion list is requested after every lobby reply. Its reply only tells the
			// winner manager to update.
			ArenaCtrl.s_monoRef.GetArenaAllChampionList();
		}

		private void UpdateUserData(JSON jsonData)
		{
			JSON user_status	= jsonData.ToJSON("user_status");
			UserData.Instance.m_dTicket		= user_status.ToDouble("ticket");
            UserData.Instance.m_iLv         = user_status.ToInt("game_level");
            UserData.Instance.m_dCoinNum	= user_status.ToDouble("coin");	//籌碼
			TopBarMainRoot.MonoRef.UpdateCoinBank(UserData.Instance.m_dCoinNum, false);
		}

		private void CreateRoom(JSON jsonData)
		{
			m_PreEnterRoomData = null;
			
			JSON[] jsonAry = jsonData.ToArray<JSON>("arena_room_list");

			// With no rooms, the stored list is dropped and the loading cover is hidden here.
			// Setup, which would report completion through RoomSetupFinished, is not called in
			// this branch.
			if (jsonAry == null || jsonAry.Length <= 0)
			{
				Debug.LogError("Server沒開房間");

				if (m_RoomJsonAry != null)
				{
					m_RoomJsonAry = null;
				}
				ActiveLoading(false);
			}
			else
			{
				m_RoomJsonAry = jsonAry;

				m_ArenaLobbyRoomManager.Setup(jsonAry, RoomEnterClickCallback, m_iNowCenterIndex, ArenaCtrl.s_monoRef.m_strEnterRoomID, RoomSetupFinished, HaveRoomCloseCallback);
				// Whether the lobby tutorial appears depends only on the fee of the first room in
				// the list.
				ShowArenaLobbyTutorial(jsonAry[0], ToturialType.LOBBY);
			}
		}

		private void ShowArenaLobbyTutorial(JSON FeeJson, ToturialType TourType)
		{
			if (UserData.Instance.m_bIsArenaTutorialOpenFromServer)
			{
				// The tutorial needs the server flag, a saved key that is either absent or
				// non-zero, and a fee of 0 tickets with free_pass 1. A saved 0 suppresses it.
				if (!Local.HasKey(SaveType.ARENA_LOBBY_TUTORIAL_SHOW) || (Local.HasKey(SaveType.ARENA_LOBBY_TUTORIAL_SHOW) && Local.GetInt(SaveType.ARENA_LOBBY_TUTORIAL_SHOW) != 0))
				{
					if (FeeJson.ToJSON("fee").ToDouble("ticket") == 0 && FeeJson.ToJSON("fee").ToDouble("free_pass") == 1)
					{
						if (m_ArenaTutorialCtrl != null)
						{
							m_ArenaLobbyRoomManager.SetArenmaRoomGridForTutorial();
							m_ArenaTutorialCtrl.ShowToturialStage(TourType);
							if (null != m_SetArenaTutorialScrollView && ToturialType.LOBBY == TourType)
							{
								m_SetArenaTutorialScrollView(false);
							}
						}
					}
				}
			}
		}

		private void HaveRoomCloseCallback(bool bClose)
		{
			// A refresh runs only when m_Timer.IsAbove reports true for the current threshold. The
			// threshold then becomes the configured interval.
			if(m_Timer.IsAbove(m_fRefreshTime, true))
			{
				m_fRefreshTime = m_fRefreshTimeSet;
				ActiveLoading(true);
				RefreshNowLobbyInfo();
			}
            
        }

        private void RoomSetupFinished(bool bFinish)
		{
			ActiveLoading(false);
		}

		private void RoomEnterClickCallback(JSON jsonData)
		{
			if (m_Status == Status.ENTER_ROOM)
			{
				return;
			}

			m_AudioCtrlManager.PlaySound("DailyB_OpenAni_v01", true, false);

			m_strPreEnterRoomID		= jsonData.ToString("room_id");
			bool bWindow			= jsonData.ToBoolean("window");

			// The integer room_status is cast straight to RoomStatus.
			RoomStatus roomStatus	= (RoomStatus)jsonData.ToInt("room_status");

			if (m_RoomJsonAry != null)
			{
				for (int i = 0; i < m_RoomJsonAry.Length; i++)
				{
					// The clicked room is matched by room_id against the stored list. Its entry
					// price is copied to ArenaCtrl whichever branch follows.
					if (m_RoomJsonAry[i].ToString("room_id") == m_strPreEnterRoomID)
					{
						m_PreEnterRoomData = new RoomData(m_RoomJsonAry[i]);
						ArenaCtrl.s_monoRef.m_EntryPriceData = m_PreEnterRoomData.m_EntryPriceData;

						// JOIN or the window flag opens the info popup with the room, the center
						// and the current balances. RECOVERY enters directly, CLOSED shows a
						// message, and any other status only keeps the room data.
						if (roomStatus == RoomStatus.JOIN || bWindow)
						{
							JSON popUpJson = new JSON();
							popUpJson["room_info"]		= m_RoomJsonAry[i];
							popUpJson["center_Name"]	= m_strNowCenterName;
							popUpJson["center_index"]	= m_iNowCenterIndex;
							popUpJson["ticket"]			= UserData.Instance.m_dTicket;
							popUpJson["gem"]			= UserData.Instance.m_dGemNum;
							popUpJson["coin"]			= UserData.Instance.m_dCoinNum;

							PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.ARENA_ROOM_INFO_WINDOW, popUpJson, true, true, false);

							ShowArenaLobbyTutorial(m_RoomJsonAry[i], ToturialType.ROOMINFO);
						}
						else if (roomStatus == RoomStatus.RECOVERY)
						{
							EnterRoom(m_strPreEnterRoomID);
						}
						else if (roomStatus == RoomStatus.CLOSED)
						{
							Debug.LogError("room is closed");
							ArenaCtrl.s_monoRef.ShowStringMsg(MultLang.GetText(MultLangSet.Comm, Txt.ARENA_ROOM_IS_NOT_AVAILABLE_TO_ENTER), null, string.Empty);
						}						
					}
				}
			}
		}

		public void EnterRoom(string strEnterRoomID, int iUseFreePass = 0)
		{
			if (m_Status == Status.ENTER_ROOM)
			{
				return;
			}
			ActiveLoading(true);
			// Status is set and the handler attached before the request goes out, so a second
			// click or call returns at the top.
			m_Status = Status.ENTER_ROOM;
			ArenaCtrl.s_ReceiveEnterRoom += ReceivedEnterRoomCallback;
			ArenaCtrl.s_monoRef.EnterArenaRoom(strEnterRoomID, iUseFreePass);
		}

		private void ReceivedEnterRoomCallback(JSON jsonValue)
		{
			// The handler detaches itself first, so each EnterRoom call gets at most one reply
			// here.
			ArenaCtrl.s_ReceiveEnterRoom -= ReceivedEnterRoomCallback;

			// A non-zero code puts Status back to IDLE so the player can try again. Each listed
			// code hides the loading cover and returns; several also refresh the lobby, which
			// clears the chosen room.
			int iErrorCode = ArenaCtrl.s_monoRef.GetErrorCode(jsonValue);
			if (iErrorCode != 0)
			{
				m_Status = Status.IDLE;
				Debug.LogError("Server回傳狀態錯誤，請檢查流程");

				//server說前端強制顯示訊息並且關閉此視窗
				if (iErrorCode == 712)	//不存在或非開放房間
				{
					ActiveLoading(false);
					RefreshNowLobbyInfo();
					ArenaCtrl.s_monoRef.ShowStringMsg(MultLang.GetText(MultLangSet.Comm, Txt.ARENA_ROOM_IS_NOT_AVAILABLE_TO_ENTER), gameObject, "CloseRoomWindow");    //因房間已關閉無法進入，請返回上一頁
					return;
				}
				//強制顯示訊息並且關閉此進房前視窗
				else if (iErrorCode == 713)	//該房間人數已滿
				{
					ActiveLoading(false);
					RefreshNowLobbyInfo();
					ArenaCtrl.s_monoRef.ShowStringMsg(MultLang.GetText(MultLangSet.Comm, Txt.ARENA_ROOM_IS_FULL), gameObject, "CloseRoomWindow");           //人數已滿，請返回上一頁
					return;
				}
				//彈購票
				else if (iErrorCode == 714)	//籌碼不足以入場
				{
					ActiveLoading(false);
					Debug.LogError("開購票頁啊！兄弟！");
                    // The buy prompt opens only when a room was chosen and a listener has been
                    // assigned to m_ArenaRoomInfoClickBuy.
                    if (m_PreEnterRoomData != null && m_ArenaRoomInfoClickBuy != null)
                    {
                        m_ArenaRoomInfoClickBuy();
                    }
					return;
				}
				else if (iErrorCode == 716 || iErrorCode == 715 )	//活動還沒開始
				{
					ActiveLoading(false);
					ArenaCtrl.s_monoRef.ShowStringMsg(MultLang.GetText(MultLangSet.Comm, Txt.ARENA_ROOM_IS_NOT_AVAILABLE_TO_ENTER), gameObject, "CloseRoomWindow");    //因房間已關閉無法進入，請返回上一頁
					return;
				}
				//FreePass使用錯誤
				else if (iErrorCode == 722)
				{
					ActiveLoading(false);
					RefreshNowLobbyInfo();
					Debug.LogError("FreePass不夠啦，建議升銀拿FreePass");
					ArenaCtrl.s_monoRef.ShowStringMsg(MultLang.GetText(MultLangSet.Comm, Txt.FREE_PASS_TICKET_ERROR), gameObject, "CloseRoomWindow");
					return;
				}
				else if (iErrorCode == 723)
				{
					ActiveLoading(false);
					Debug.LogError("此館不支援FreePass，可能要檢查為啥會用FreePass來玩");
					RefreshNowLobbyInfo();
					ArenaCtrl.s_monoRef.ShowStringMsg(MultLang.GetText(MultLangSet.Comm, Txt.FREE_PASS_TICKET_ERROR), gameObject, "CloseRoomWindow");
					return;
				}
				//已參與海王賽2
				else if (iErrorCode == 28)
				{
					ActiveLoading(false);
					Debug.LogError("play ocenking2 now");
					RefreshNowLobbyInfo();
					ArenaCtrl.s_monoRef.ShowStringMsg(MultLang.GetText(MultLangSet.Comm, Txt.ERROR_ACCOUNT_ALREADY_IN_OCEAN_KING), gameObject, "CloseRoomWindow");
					return;
				}

				// Any other non-zero code goes to ArenaCtrl's generic error handling for the
				// enter-room command.
				ActiveLoading(false);
				ArenaCtrl.s_monoRef.HandleErrorCode(iErrorCode, CMD.ENTER_ARENA_ROOM);
				return;
			}

			if (jsonValue == null)
			{
				PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(ErrorType.CMD_ERROR, 999, null, CMD.ENTER_ARENA_ROOM), true);
				Debug.LogError("ReceivedEnterRoomCallback資料錯誤，請處理錯誤");
				return;
			}

			JSON jsonData			= jsonValue.ToJSON("data");
			JSON user_status		= jsonData.ToJSON("user_status");
			JSON arenaInfo			= jsonData.ToJSON("arena_info");
			string strGameName		= arenaInfo.ToString("game_name");
			string strGameID		= arenaInfo.ToString("game_id");
			string strSeatSn		= arenaInfo.ToString("seat_sn");
			string strRoomID		= arenaInfo.ToString("room_id");

			// The ticket balance is updated from the reply when user_status is present.
			if (user_status != null)
			{
				UserData.Instance.m_dTicket = user_status.ToDouble("ticket");
			}

			// The four identifying fields are removed after being read, so EnterGame receives them
			// as separate arguments, and the JSON passed with them holds only the remaining arena
			// info.
			arenaInfo.fields.Remove("game_name");
			arenaInfo.fields.Remove("game_id");
			arenaInfo.fields.Remove("seat_sn");
			arenaInfo.fields.Remove("room_id");

			// A recovery reply enters the game at once. Otherwise the loading sprites are hidden
			// and the coroutine enters one second later.
			bool bRecoveryFlag = jsonData.ToBoolean("recovery_flag");
			if (bRecoveryFlag)
			{
				ArenaCtrl.s_monoRef.EnterGame(strGameID, strGameName, strSeatSn, strRoomID, arenaInfo);
			}
			else
			{
				CloseLoadingBlack();
				StartCoroutine(WaitToEnterGameCoroutine(strGameID, strGameName, strSeatSn, strRoomID, arenaInfo));
			}
		}

		IEnumerator WaitToEnterGameCoroutine(string strGameID, string strGameName, string strSeatSn, string strRoomID, JSON roomJson)
		{
			if (m_PreEnterRoomData != null)
			{
				// The ticket price wins over the gem price. Ticket 5 with gem 10 reports 5, ticket
				// 0 with gem 10 reports 10, and both 0 skip the callback. The int cast drops
				// fractions, so 2.5 becomes 2.
				if (m_TournamentBuyTicket != null && 0 < m_PreEnterRoomData.m_EntryPriceData.m_dTicket)
				{
					m_TournamentBuyTicket.UpdateTicketAndCost(UserData.Instance.m_dTicket, m_PreEnterRoomData.m_EntryPriceData.m_dTicket);
				}

				if (m_CostCurrencyEnterGameCallback != null)
				{
					if (0 < m_PreEnterRoomData.m_EntryPriceData.m_dTicket)
					{
						m_CostCurrencyEnterGameCallback((int)m_PreEnterRoomData.m_EntryPriceData.m_dTicket);
					}
					else if (0 < m_PreEnterRoomData.m_EntryPriceData.m_dGem)
					{
						m_CostCurrencyEnterGameCallback((int)m_PreEnterRoomData.m_EntryPriceData.m_dGem);
					}
				}
			}

			yield return new WaitForSeconds(1.0f);

			// The room list is cleared before leaving. Status stays ENTER_ROOM, so no further room
			// click is handled here.
			m_ArenaLobbyRoomManager.Clean();
			ArenaCtrl.s_monoRef.EnterGame(strGameID, strGameName, strSeatSn, strRoomID, roomJson);
		}

		private void CloseRoomWindow()
		{
			// Found by name, because the error messages pass this gameObject and the string
			// "CloseRoomWindow" to ShowStringMsg.
			ArenaCtrl.s_monoRef.CloseAllMsg();
		}

		private void CreateCenterTab(JSON jsonData)
		{
			JSON[] jsonAry = jsonData.ToArray<JSON>("center_list");

			if (jsonAry == null || jsonAry.Length <= 0)
			{
				Debug.LogError("頁籤資料錯誤，請處理錯誤");
			}
			else
			{
				// The index and name come from the entry whose center_id matches. If none matches,
				// the previous values stay.
				m_strNowCenterID = jsonData.ToString("now_center_id");
				for (int i = 0; i < jsonAry.Length; i++)
				{
					string strCenterID = jsonAry[i].ToString("center_id");
					if (m_strNowCenterID == strCenterID)
					{
						m_iNowCenterIndex	= i;
						m_strNowCenterName	= jsonAry[i].ToString("center_name");
					}
				}

				m_ArenaTabManager.InitData(jsonAry, m_strNowCenterID, TapCenterCallback);
			}
		}

		private void TapCenterCallback(JSON jsonData)
		{
			// The lobby record in ArenaCtrl is cleared before the new center's rooms are
			// requested.
			ArenaCtrl.s_monoRef.CleanLobbyRecord();

			m_AudioCtrlManager.PlaySound("Btn_Page_v01", true, false);
			m_strNowCenterID = jsonData.ToString("center_id");
			ActiveLoading(true);
			RefreshLobbyInfo(m_strNowCenterID);
		}

		public void OnClickHistoryBtn()
		{
			m_AudioCtrlManager.PlaySound("Btn_Confirm_v02", true, false);
			// A one-shot subscription: GetPlayerHistoryCallback detaches itself when the reply
			// arrives.
			ArenaCtrl.s_ReceiveUserHistory += GetPlayerHistoryCallback;
			ArenaCtrl.s_monoRef.GetArenaUserHistory();

			ActiveLoading(true);
		}

		public void GetPlayerHistoryCallback(JSON _jsonData)
		{
			ArenaCtrl.s_ReceiveUserHistory -= GetPlayerHistoryCallback;
			ActiveLoading(false);

			// An already open history window is updated in place instead of opening a second one.
			GameObject windowObj = PopUpMessageCtrl.FindTheSmaePopUpWindow(PopUpMessageCtrl.SocialPanelMessageType.ARENA_HISTORY_PLAYER_WINDOW.ToString());
			if (windowObj == null)
			{
				PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.ARENA_HISTORY_PLAYER_WINDOW, _jsonData, true, true, false);
			}
			else
			{
				ArenaPlayerHistory historyWindow = windowObj.GetComponent<ArenaPlayerHistory>();
				historyWindow.SetData(_jsonData);
			}
		}

		/// <summary> 噴金幣用 </summary>
		public void CreateCoinCollectAnima(Vector3 startPos , double _playerCoin)
		{
			// Only path points 0 and 2 are set: the start at the caller's position and the end at
			// the top bar's coin icon. Point 1 keeps its existing value.
			m_CoinCreator.worldPath[0].position = startPos;
			m_CoinCreator.worldPath[2].position = TopBarMainRoot.MonoRef.GetCoinSymbolTransform().position;
			StartCoroutine(CoinCreatorRoutine());
			StartCoroutine(UpdateTopBarCoin(_playerCoin));
		}

		IEnumerator CoinCreatorRoutine()
		{
			// Ten bursts 0.15 s apart, with true passed to Play only for the first, take 10 × 0.15
			// = 1.5 s. That matches the delay in UpdateTopBarCoin.
			for (int i = 0; i < 10; i++)
			{
				yield return new WaitForSeconds(0.15f);
				if (i == 0)
				{
					m_CoinCreator.Play(true);
				}
				else
				{
					m_CoinCreator.Play(false);
				}
			}
		}

		IEnumerator UpdateTopBarCoin(double _playerCoin)
		{
			// The top bar changes to the new balance after 1.5 s, when the last coin burst fires.
			yield return new WaitForSeconds(1.5f);
			UserData.Instance.m_dCoinNum = _playerCoin;
			TopBarMainRoot.MonoRef.UpdateCoinBank(UserData.Instance.m_dCoinNum, true);
		}

		/// <summary> 按下關於按鈕的動作 </summary>
		public void ClickAboutBtn()
		{
			// The URL depends on the current language. Nothing opens when it is null or empty.
			string webURL = ArgsCtrl.Instance.GetAboutArenaUrl(LanguageCtrl.Instance._LanguageType.ToString());
			if (!string.IsNullOrEmpty(webURL))
			{
				GameObject windowGO = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE, null, true);
                if (BaseFunc.IsPadScale)
                {
                    // On pad-scaled screens the news window is shrunk to 0.99 × 0.9.
                    windowGO.transform.localScale = new Vector3(0.99f, 0.9f, 1);
                }

                windowGO.GetComponentInChildren<NewsWeb>().OpenWebView(webURL, false, NewsWeb.NEWS_WEB_STYLE.BIG_WINDOW);	//開啟WEB連結
			}
		}

		public void ElseBGMStartOnWindow(bool _isOn)
		{
			if (m_AudioCtrlManager != null)
			{
				// PlayMusic's second argument is the inverse of _isOn.
				m_AudioCtrlManager.PlayMusic("arena_lobbybgm", !_isOn, true);
			}
		}
	}
}
