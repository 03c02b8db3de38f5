/*
 * Shows the arena result popup with the score and rank from ebg, a 30-second countdown that
 * returns to the lobby, and a re-entry section priced in gems, tickets or nothing.
 * UpdateBankAndReEntryFee reads the fee and sets up the layout. ClickReEntry checks the user's
 * balance, then either opens buying or calls EnterRoom. EnterRoom sets m_bIsEnterRoom and
 * subscribes ReceivedEnterRoomCallback to ArenaCtrl.s_ReceiveEnterRoom. The callback unsubscribes,
 * turns server error codes into messages, and on success enters the game: at once for a recovery,
 * or after a one-second fee animation for a new entry.
 */
using System.Collections;
using UnityEngine;

namespace Arena
{
	public class ArenaGameFinishedWindow : PopUpMessageBaseData
	{
		// 因介面分出遊戲內及大廳兩種情況，因此將文字與樣式設計為arena_A1_room_1(遊戲內)及arena_A1_room_2(大廳內)
		// 如需調整內容，請注意兩款再設調整
		[SerializeField] private MultLangBehaviour m_MultLangBehaviour;

		// Bank 及 重進房間需要的點數
		[SerializeField] private Transform m_BankLabel;
		[SerializeField] private Transform[] m_ReEntryCurrencyIconList;
		[SerializeField] private MultLangBehaviour m_ReEntryFeeMultLangBehaviour; 
		// 購買類型使用 - TP
		[SerializeField] private TournamentCenter.TournamentBuyTicket m_TournamentBuyTicket;
		// 鑽石類型使用 - OK
		[SerializeField] private TournamentCenter.TournamentAboutGem m_TournamentAboutGem;

		[SerializeField] private Transform m_BackToLobbyBtnTrans;

		// 購買按鈕
		[SerializeField] private UIButton m_BuyButton;

		/// <summary>
		/// Seconds left on the countdown. ClosingCDTimer decrements this field in place, so it runs
		/// down only once per window. From 30, the label shows 30 down to 1, and after the last
		/// one-second wait the window goes to the lobby.
		/// </summary>
		private int m_iCDTime = 30;

		/// <summary>
		/// Set by EnterRoom before the server request, and cleared only by error 714 in the
		/// callback. While true, it blocks ClickBuy, ClickReEntry and EnterRoom, and stops the
		/// countdown from returning to the lobby.
		/// </summary>
		private bool m_bIsEnterRoom;

		// 入場費用，三種貨幣
		private double m_dFeeTicket;
		private double m_dFeeGem;
		private double m_dFeeFreePass;

		/// <summary>
		/// The loading block is raised before SetupUI, which lowers it once the labels are filled.
		/// </summary>
		private void Start()
		{
			StartSound();
			ShowLoadingScreenBlock(true);
			SortPanelDepth();
			SetupUI();
		}

		private void SetupUI()
		{
			// Score is shown with N0 formatting, so 12345.6 displays as 12,346 in a culture that
			// uses comma grouping.
			double dScore = ebg.ToDouble("score");
			int iRank = ebg.ToInt("rank");

			m_MultLangBehaviour.SetLabelString("score", dScore.ToString("N0"));
			m_MultLangBehaviour.SetLabelStringFormat("rank", iRank.ToString());

			ShowLoadingScreenBlock(false);

			// Closing CD 倒數
			StartCoroutine(ClosingCDTimer());

			// 更新籌碼信息
			UpdateBankAndReEntryFee();
		}

		private IEnumerator ClosingCDTimer()
		{
			// The label's initial text is kept as the format template, so each tick formats from
			// it rather than from text that was already replaced.
			string _oriStr = m_MultLangBehaviour.FindLabel("secondsText").text;

			while (m_iCDTime > 0)
			{
				m_MultLangBehaviour.SetLabelString("secondsText", string.Format(_oriStr, m_iCDTime.ToString()));

				m_iCDTime--;
				yield return new WaitForSeconds(1f);
			}

			// Stay put if a room entry is already under way.
			if (!m_bIsEnterRoom)
				ClickToLobby();
		}

		/// <summary> 點擊購買 </summary>
		/// <remarks> TP付費房會更新所需道具的物件來顯示購買介面 </remarks>
		public void ClickBuy()
		{
			if (m_bIsEnterRoom){
				return;
			}

			// Only ticket fees lead anywhere. With a gem fee this does nothing, so ClickReEntry
			// with too few gems simply returns.
			if (m_dFeeTicket != 0)
			{
				m_TournamentBuyTicket.OnClickBuyTicket(AfterButTicketCallback);
			}
		}

		// 回傳購買數量
		private void AfterButTicketCallback(double _dTicketNum)
		{
		}

		/// <summary> 回到Lobby </summary>
		/// <remarks> 回到Lobby來進行房間查詢並選擇房間 </remarks>
		public void ClickToLobby()
		{
			ArenaCtrl.s_monoRef.ToArenaLobby();
		}

		// 控制隱藏系統按鈕
		public void ActiveLoading(bool bActive)
		{
			ShowLoadingScreenBlock(bActive);
		}

		/// <summary> 點擊再入場 - OK </summary>
		public void ClickReEntry()
		{
			// 防連點進入錯誤
			if (m_bIsEnterRoom){
				return;
			}

			// Ticket fee is tested before gem fee. With both nonzero, only the ticket balance is
			// compared.
			if (m_dFeeTicket != 0)
			{
				if (UserData.Instance.m_dTicket < m_dFeeTicket)
				{
					ClickBuy();
					return;
				}
			}
			else if (m_dFeeGem != 0)
			{
				if (UserData.Instance.m_dGemNum < m_dFeeGem)
				{
					ClickBuy();
					return;
				}
			}
			// With both fees zero, a free room, no balance check happens before entering.
			EnterRoom(ArenaCtrl.s_monoRef.m_strEnterRoomID);
		}

		// 更新入場費用
		public void UpdateBankAndReEntryFee()
		{
			string strUpdateIcon = string.Empty;
			bool bShowRefillMODE = false;

			// When "fee" is absent, the fee fields keep their earlier values, which are 0 on first
			// use, and the free layout below is chosen.
			if (ebg != null && ebg.fields.Count > 0 && ebg.fields.ContainsKey("fee"))
			{
				JSON feeJson = ebg.ToJSON("fee");
				m_dFeeTicket = feeJson.ToDouble("ticket");
				m_dFeeGem = feeJson.ToDouble("gem");
			}

			// OK付費房設定
			// Bank Ticket設定
			if (m_dFeeGem != 0){
				bShowRefillMODE = true;
				strUpdateIcon = "Gem";

				m_BankLabel.GetComponent<UILabel>().text = UserData.Instance.m_dGemNum.ToString();
				m_ReEntryFeeMultLangBehaviour.SetLabelString("re_entry_fee", m_dFeeGem.ToString());

				// 入場費設定
				m_TournamentBuyTicket.gameObject.SetActive(false);

				// OK付費房設定
				if (m_TournamentAboutGem != null){
					m_TournamentAboutGem.gameObject.SetActive(true);
				}

				// 關閉購買按鈕
				if (m_BuyButton != null){
					m_BuyButton.gameObject.SetActive(false);
				}
			}
			
			// TP付費房設定
			// Bank Ticket設定
			else if (m_dFeeTicket != 0)
			{
				bShowRefillMODE = true;
				strUpdateIcon = "room_Ticket";

				m_BankLabel.GetComponent<UILabel>().text = UserData.Instance.m_dTicket.ToString();
				m_ReEntryFeeMultLangBehaviour.SetLabelString("re_entry_fee", m_dFeeTicket.ToString());

				// 入場費設定
				m_TournamentBuyTicket.gameObject.SetActive(true);

				// OK付費房設定
				if (m_TournamentAboutGem != null){
					m_TournamentAboutGem.gameObject.SetActive(false);
				}

				// 開啟購買按鈕
				if (m_BuyButton != null){
					m_BuyButton.gameObject.SetActive(true);
				}
			}
			
			// 再設及Bank控制
			if (bShowRefillMODE){
				// Null entries, and entries without a UISprite, are skipped. Only the gem sprite
				// is resized with MakePixelPerfect.
				for (int i = 0; i < m_ReEntryCurrencyIconList.Length; ++i)
				{
					if (m_ReEntryCurrencyIconList[i] != null && m_ReEntryCurrencyIconList[i].GetComponent<UISprite>() != null)
					{
						m_ReEntryCurrencyIconList[i].GetComponent<UISprite>().spriteName = strUpdateIcon;
						if (strUpdateIcon.Equals("Gem"))
							m_ReEntryCurrencyIconList[i].GetComponent<UISprite>().MakePixelPerfect();
					}
				}
			}
			else{
				// Free room: the fee label and the bank's parent are hidden, and the lobby button
				// moves to (0, -125, 0) to fill the space.
				m_ReEntryFeeMultLangBehaviour.gameObject.SetActive(false);
				m_BankLabel.parent.gameObject.SetActive(false);
				m_BackToLobbyBtnTrans.transform.localPosition = new Vector3(0f, -125f, 0f);
			}
			
		}

		/// <summary> 進入房間裡，開始比賽 - TP & OK & FREE</summary>
		/// <remarks> 不論是進入免費房，還是付費房，流程都是一樣 </remarks>
		/// <param name="strEnterRoomID"> Server回傳房間內的ID，新進入給搶room_id，Recovery進入則使用enter_room_id </param>
		public void EnterRoom(string strEnterRoomID, int iUseFreePass = 0)
		{
			if (m_bIsEnterRoom)return;

			// 顯示UIBlock
			ActiveLoading(true);

			// 更換Flag及設定註冊CallBack事件
			m_bIsEnterRoom = true;
			// Subscribed before sending the request so the reply is caught. The callback removes
			// itself first thing, so each EnterRoom handles one reply.
			ArenaCtrl.s_ReceiveEnterRoom += ReceivedEnterRoomCallback;
			// 如果有使用FreePass則帶入 - 0(ObjectUserHold)，1(UserFreePass)
			ArenaCtrl.s_monoRef.EnterArenaRoom(strEnterRoomID, iUseFreePass);
		}

		private void ReceivedEnterRoomCallback(JSON jsonValue)
		{
			// 進入房間回來後處理及取消註冊
			ArenaCtrl.s_ReceiveEnterRoom -= ReceivedEnterRoomCallback;

			// 檢查Server回傳的錯誤碼
			int iErrorCode = ArenaCtrl.s_monoRef.GetErrorCode(jsonValue);
			// Codes 712, 715 and 716 report an unavailable room, and 713 a full room. Codes 722
			// and 723 report a free pass problem, and 28 an account already in another game. Each
			// of these shows a message whose callback, CloseRoomWindow, returns to the lobby. Code
			// 714 clears the entry flag and opens buying. Any other code goes to HandleErrorCode.
			if (iErrorCode != 0)
			{
				Debug.LogError("Server回傳狀態錯誤，請檢查流程");
				if (iErrorCode == 712)
				{
					ActiveLoading(false);
					ArenaCtrl.s_monoRef.ShowStringMsg(MultLang.GetText(MultLangSet.Comm, Txt.ARENA_ROOM_IS_NOT_AVAILABLE_TO_ENTER), gameObject, "CloseRoomWindow");
					return;
				}
				if (iErrorCode == 713)
				{
					ActiveLoading(false);
					ArenaCtrl.s_monoRef.ShowStringMsg(MultLang.GetText(MultLangSet.Comm, Txt.ARENA_ROOM_IS_FULL), gameObject, "CloseRoomWindow");
					return;
				}
				if (iErrorCode == 714)
				{
					m_bIsEnterRoom = false;
					ActiveLoading(false);
					Debug.LogError("開購票頁！");
					ClickBuy();
					return;
				}
				if (iErrorCode == 716 || iErrorCode == 715)
				{
					ActiveLoading(false);
					ArenaCtrl.s_monoRef.ShowStringMsg(MultLang.GetText(MultLangSet.Comm, Txt.ARENA_ROOM_IS_NOT_AVAILABLE_TO_ENTER), gameObject, "CloseRoomWindow");
					return;
				}
				if (iErrorCode == 722)
				{
					ActiveLoading(false);
					Debug.LogError("FreePass不夠啦，建議升銀拿FreePass");
					ArenaCtrl.s_monoRef.ShowStringMsg(MultLang.GetText(MultLangSet.Comm, Txt.FREE_PASS_TICKET_ERROR), gameObject, "CloseRoomWindow");
					return;
				}
				if (iErrorCode == 723)
				{
					ActiveLoading(false);
					Debug.LogError("此館不支援FreePass，可能要檢查為啥會用FreePass來玩");
					ArenaCtrl.s_monoRef.ShowStringMsg(MultLang.GetText(MultLangSet.Comm, Txt.FREE_PASS_TICKET_ERROR), gameObject, "CloseRoomWindow");
					return;
				}
				if (iErrorCode == 28)
				{
					ActiveLoading(false);
					Debug.LogError("play ocenking2 now");
					ArenaCtrl.s_monoRef.ShowStringMsg(MultLang.GetText(MultLangSet.Comm, Txt.ERROR_ACCOUNT_ALREADY_IN_OCEAN_KING), gameObject, "CloseRoomWindow");
					return;
				}
				ActiveLoading(false);
				ArenaCtrl.s_monoRef.HandleErrorCode(iErrorCode, CMD.ENTER_ARENA_ROOM);
				return;
			}

			// A null reply that passed the error-code check is reported as command error 999.
			if (jsonValue == null){
				PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(ErrorType.CMD_ERROR, 999, null, CMD.ENTER_ARENA_ROOM), true);
				Debug.LogError("ReceivedEnterRoomCallback資料錯誤，請處理錯誤");
				return;
			}

			// 取房間幾個重要參數
			JSON dataJson = jsonValue.ToJSON("data");
			JSON userHoldStatus = dataJson.ToJSON("user_status");
			// The ticket balance is refreshed here, so the fee animation in
			// WaitToEnterGameCoroutine uses the post-entry amount.
			if (userHoldStatus != null)
				UserData.Instance.m_dTicket = userHoldStatus.ToDouble("ticket");

			// 取Arena遊戲資訊
			JSON arenaInfoJson = dataJson.ToJSON("arena_info");
			string strGameName = arenaInfoJson.ToString("game_name");
			string strGameID = arenaInfoJson.ToString("game_id");
			string strSeatSn = arenaInfoJson.ToString("seat_sn");
			string strRoomID = arenaInfoJson.ToString("room_id");

			// 拿出Json區域化
			arenaInfoJson.fields.Remove("game_name");
			arenaInfoJson.fields.Remove("game_id");
			arenaInfoJson.fields.Remove("seat_sn");
			arenaInfoJson.fields.Remove("room_id");

			// 是否由房間中進入(新進入或Recovery進入)
			// ture = 由Recovery進入 看結算結果相關資訊(房間資訊都存在)
			// false = 由新的房間進入
			bool bRecoveryFlag = dataJson.ToBoolean("recovery_flag");
			// A recovery enters immediately. A new entry waits so the fee deduction can be shown
			// first.
			if (bRecoveryFlag)
			{
				ArenaCtrl.s_monoRef.EnterGame(strGameID, strGameName, strSeatSn, strRoomID, arenaInfoJson);
			}
			else
			{
				// 等一秒鐘來更新再進入遊戲
				StartCoroutine(WaitToEnterGameCoroutine(strGameID, strGameName, strSeatSn, strRoomID, arenaInfoJson));
			}
		}

		private IEnumerator WaitToEnterGameCoroutine(string strGameID, string strGameName, string strSeatSn, string strRoomID, JSON roomJson)
		{
			// 扣掉入場費的動畫秀出來
			if (m_TournamentBuyTicket != null && m_dFeeTicket > 0){
				m_TournamentBuyTicket.UpdateTicketAndCost(UserData.Instance.m_dTicket, m_dFeeTicket);
			}
			else if (m_TournamentAboutGem != null && m_dFeeGem > 0){
				m_TournamentAboutGem.UpdateGemAndCost(m_dFeeGem);
			}
			// The one-second wait gives the fee deduction animation time to play before the scene
			// changes.
			yield return new WaitForSeconds(1f);

			// 進入遊戲
			ArenaCtrl.s_monoRef.EnterGame(strGameID, strGameName, strSeatSn, strRoomID, roomJson);
		}

		// Error版面的callback使用
		private void CloseRoomWindow()
		{
			// Called by name through ShowStringMsg, using the string "CloseRoomWindow", so
			// renaming this method breaks the error popups.
			ArenaCtrl.s_monoRef.ToArenaLobby();
		}
	}
}
