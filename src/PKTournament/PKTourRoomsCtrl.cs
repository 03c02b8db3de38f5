/*
 * Holds the tournament's room list and turns clicks on room cards into window requests. Init
 * stores each RoomData under its string ID, hands it to the card slot for its room type, then lays
 * out the grid again. Start adds this object's handlers to PKTourRoomItem's static events and
 * OnDestroy removes them. Card clicks arrive with a room ID, which is looked up in the stored data
 * to build JSON for the TicketPay or PrizeInfo window.
 */
using FishCore;
using System.Collections.Generic;
using UnityEngine;

namespace PKTournament {
	/// <summary>
	/// One extension tier: the round it begins at, its ticket cost and a sale flag; both numbers
	/// default to -1.
	/// </summary>
	public class ExtendTicket
	{
		public int m_iBeginRound = -1;
		public int m_iTicket = -1;
		public bool m_bIsSale = false;
	}

	/// <summary>
	/// Per-room data. Several numeric fields default to -1, and the card shows those as "-" or uses
	/// them to skip the countdown and the tutorial update.
	/// </summary>
	public class RoomData {
		public int m_iRoomID = -1;
		public string m_sRoomID = string.Empty;
		public MatchRoomType m_matchRoomType;
		public string m_sRoomName = string.Empty;
		public int m_iNeedTicket = -1;
		public double m_dPrizePool = -1.0d;
		public int m_iFreePassLeftTime = -1;
		public int m_iGetTicketInterval = -1;
		public int m_iFreePassMaxLimit = -1;
		public double[] m_dPrizeAry;
		public ExtendTicket[] m_ExtendTicket;
		public double m_dFreePassFinalDate;
		public bool m_bFreePassRunOut;
		public int m_iCombineTicket;
		public int m_iCombineFreePass;
	}

	public class PKTourRoomsCtrl : MonoBehaviour {
		public GameObject[] m_RoomItemObj;
		public UIGrid m_RoomGrid;

		private BattleType m_BattleType;
		private Dictionary<string, RoomData> m_RoomItemData = new Dictionary<string, RoomData>();

		private enum Sound {
			BUTTON_CLICK = 3,
		}


		public void Start() {
			RegisterDelegateEvent();
		}

		/// <summary>
		/// Static events outlive this object, so the handlers are removed here; otherwise the
		/// events would keep calling into a destroyed controller.
		/// </summary>
		public void OnDestroy() {
			UnRegisterStaticDelegateEvent();
		}

		/// <summary>
		/// Register delegate event from other class.
		/// </summary>
		private void RegisterDelegateEvent() {
			PKTourRoomItem.OnClickJoinRoomBtnEvent += ClickJoinRoomBtn;
			PKTourRoomItem.OnClickPrizeInfoBtnEvent += ClickPrizeInfo;
		}

		/// <summary>
		/// Remove static delegate event.
		/// </summary>
		private void UnRegisterStaticDelegateEvent() {
			PKTourRoomItem.OnClickJoinRoomBtnEvent -= ClickJoinRoomBtn;
			PKTourRoomItem.OnClickPrizeInfoBtnEvent -= ClickPrizeInfo;
		}

		public void Init(BattleType _battleType, RoomData[] _roomData) {
			if (_roomData == null) {
				Debug.LogError("[PKTourRoomsCtrl] Init Error :  _roomData is null");
				return;
			}

			m_BattleType = _battleType;

			for (int i = 0; i < _roomData.Length; i++) {//Store the info of each room and display in each room item.
				// A repeated room ID replaces the earlier entry instead of throwing, so the latest
				// data wins.
				if (!m_RoomItemData.ContainsKey(_roomData[i].m_sRoomID)) {
					m_RoomItemData.Add(_roomData[i].m_sRoomID, _roomData[i]);
				} else {
					m_RoomItemData[_roomData[i].m_sRoomID] = _roomData[i];
				}

				// Cards sit in fixed slots: High is 0, Middle 1, Low 2. Any other type is stored
				// but shown on no card.
				if (_roomData[i].m_matchRoomType == MatchRoomType.High) {
					PKTourRoomItem tempItem = m_RoomItemObj[0].GetComponent<PKTourRoomItem>();
					tempItem.UpdateRoomDisplay(_roomData[i]);
				} else if (_roomData[i].m_matchRoomType == MatchRoomType.Middle) {
					PKTourRoomItem tempItem = m_RoomItemObj[1].GetComponent<PKTourRoomItem>();
					tempItem.UpdateRoomDisplay(_roomData[i]);
				} else if (_roomData[i].m_matchRoomType == MatchRoomType.Low) {
					PKTourRoomItem tempItem = m_RoomItemObj[2].GetComponent<PKTourRoomItem>();
					tempItem.UpdateRoomDisplay(_roomData[i]);
				}
			}

			// Lay the grid out again now that cards may have just been activated.
			m_RoomGrid.repositionNow = true;
			m_RoomGrid.Reposition();
		}

		public void ClickJoinRoomBtn(string _sRoomID) {
			PlayButtonClickSound();
			// Joining requires a lobby instance whose app version check passes; otherwise the
			// click only plays the sound.
			bool enableJoin = CheckEnableJoin();
			if (enableJoin) {
				OpenTicketPayWindow(_sRoomID);
			}
		}

		private bool CheckEnableJoin() {
			if (PKTourLobby.Instance != null && PKTourLobby.Instance.IsAppVersionVerify())
				return true;
			return false;
		}

		private void OpenTicketPayWindow(string _targetRoomID){
			RoomData roomData = FindRoomItemObjByID(_targetRoomID);

			JSON jsonData = new JSON();
			jsonData["start_round_one_need_tickets"] = roomData.m_iCombineTicket;
			jsonData["start_round_one_need_freepass"] = roomData.m_iCombineFreePass;
			jsonData["player_current_tickets_count"] = UserData.Instance.m_dTicket;
			jsonData["room_id"] = _targetRoomID;

			// Extension tiers are flattened into numbered keys, so two tiers give extend_round_0,
			// extend_round_ticket_0 and extend_round_sale_0, then the same keys with _1.
			for(int i=0; i<roomData.m_ExtendTicket.Length ; i++)
			{
				jsonData["extend_round_"+ i] = roomData.m_ExtendTicket[i].m_iBeginRound;
				jsonData["extend_round_ticket_"+ i] = roomData.m_ExtendTicket[i].m_iTicket;
				jsonData["extend_round_sale_"+ i] = roomData.m_ExtendTicket[i].m_bIsSale;
			}
			jsonData["room_type"] = m_BattleType.ToString();
			
			PKTourWindowHandler.Instance.OpenMsg("TicketPay", jsonData, null);
		}

		public void ClickPrizeInfo(string _targetRoomID) {
			PlayButtonClickSound();

			RoomData roomData = FindRoomItemObjByID(_targetRoomID);

			JSON jsonData = new JSON();
			jsonData["prize_ary"] = roomData.m_dPrizeAry;

			PKTourWindowHandler.Instance.OpenMsg("PrizeInfo", jsonData, null);
		}

		private void PlayButtonClickSound() {
			PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.BUTTON_CLICK, false);
		}

		/// <summary>
		/// Logs an error and returns null when Init never stored the ID.
		/// </summary>
		public RoomData FindRoomItemObjByID(string _sRoomID) {
			RoomData _roomData;
			if (m_RoomItemData.TryGetValue(_sRoomID, out _roomData)) {
				return _roomData;
			}

			Debug.LogError("[BattleTourRoomCtrl] Can not find the specified room id.");
			return null;
		}
	}
}
