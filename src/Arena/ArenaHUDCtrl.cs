/*
 * Turns arena server pushes into queued HUD messages: Register subscribes two handlers to
 * ArenaCtrl's static events, and UnRegister removes them. The champion-list handler keeps a
 * seen-list of announced champions that lives across calls, so each winner is shown at most once
 * while it stays in the list. The new-result handler keeps the last event time it acted on. Both
 * hand off to AddHUD, which maps the internal HUD kind to a HUDManager message with arena
 * priority.
 */
using System.Collections.Generic;
using System;
using static HUDManager;

namespace Arena
{
	public class ArenaHUDCtrl {
		/// <summary>
		/// Internal HUD kind; AddHUD maps RESULT to the result HUD and anything else to the winner
		/// HUD.
		/// </summary>
		private enum HUDType : int{
			RESULT,
			WINNER,
		}

		/// <summary>
		/// Time of the newest result event already acted on; starting at -1 lets any non-negative
		/// first time pass the strictly-greater check.
		/// </summary>
		private double m_dLastNewResultEventTime = -1;
		/// <summary>
		/// Announced champion keys (user id followed by room id), newest first, trimmed from the
		/// end once longer than 20 per month key.
		/// </summary>
		private List<string> m_sChampionAlreadyShowList = new List<string>();
		/// <summary>
		/// While true, announced champions are only recorded as seen, so champions already known at
		/// the first fetch raise no HUD.
		/// </summary>
		private bool m_isFirstGetChampiomList = true;

		public ArenaHUDCtrl() {

		}

		public void Register() {
			ArenaCtrl.s_ReceiveAllChampionList += new VoidJSONCallBack(ReceiveGetAllChampionList);
			ArenaCtrl.s_ReceiveNewResult += new VoidJSONCallBack(ReciveGetNewResult);
		}

		public void UnRegister() {
			// Delegates built from the same method on the same instance compare equal, so these
			// new instances remove the ones added in Register.
			ArenaCtrl.s_ReceiveAllChampionList -= new VoidJSONCallBack(ReceiveGetAllChampionList);
			ArenaCtrl.s_ReceiveNewResult -= new VoidJSONCallBack(ReciveGetNewResult);
		}

		public void ReceiveGetAllChampionList(JSON _DataJSRes) {
			JSON _dataJS = _DataJSRes.ToJSON("data");
			if(_dataJS.fields.ContainsKey("center_champion_data")) {
				JSON _centerJS = _dataJS.ToJSON("center_champion_data");
				List<string> _monthKeyList = new List<string>(_centerJS.fields.Keys);
				string _sUserID = string.Empty;
				string _sRoomID = string.Empty;
				string _sKeyID = string.Empty;
				double _dLastestCoin = -1;
				JSON _LastestWinnerJS = null;
				// The seen-list cap grows with the number of months returned: 3 month keys give a
				// cap of 60 entries.
				int _iShowHUDCountMax = _monthKeyList.Count * 20;
				for(int i = 0; i < _monthKeyList.Count; ++i) {
					List<LeaderBoardPlayerData> _ListDataAry = new List<LeaderBoardPlayerData>();
					JSON[] _DataAry = _centerJS.ToArray<JSON>(_monthKeyList[i]);
					// 判斷中心賽優勝者資訊
					for(int j = 0; j < _DataAry.Length; ++j) {
						if(!_DataAry[j].ToBoolean("announce_flag")) {
							continue;
						}
						_sUserID = _DataAry[j].ToString("user_id");
						_sRoomID = _DataAry[j].ToString("room_id");
						_sKeyID = _sUserID + _sRoomID;

						// On the first fetch, every announced entry is pushed to the front and
						// trimmed, then skipped before the duplicate and prize checks.
						if(m_isFirstGetChampiomList) {
							m_sChampionAlreadyShowList.Insert(0, _sKeyID);
							if(m_sChampionAlreadyShowList.Count > _iShowHUDCountMax) {
								m_sChampionAlreadyShowList.RemoveAt(m_sChampionAlreadyShowList.Count - 1);
							}
							continue;
						}

						if(m_sChampionAlreadyShowList.Contains(_sKeyID)) {
							continue;
						}

						// A newly seen champion is recorded before its prize is read, so it counts
						// as shown even if another winner wins the single HUD.
						m_sChampionAlreadyShowList.Insert(0, _sKeyID);
						if(m_sChampionAlreadyShowList.Count > _iShowHUDCountMax) {
							m_sChampionAlreadyShowList.RemoveAt(m_sChampionAlreadyShowList.Count - 1);
						}

						double _dCoin = _DataAry[j].ToJSON("prize").ToDouble("coin");						
						// Across all months, only the new winner with the highest prize coin is
						// kept; the start value of -1 lets a zero prize qualify, and on a tie the
						// first one found stays.
						if(_dCoin > _dLastestCoin) {
							_dLastestCoin = _dCoin;
							_LastestWinnerJS = _DataAry[j];
						}
					} //end for
				} // end for

				if(_LastestWinnerJS != null) {
					AddHUD(HUDType.WINNER, _LastestWinnerJS);
				}

				Debug.Log("[arena] m_sChampionAlreadyShowList.count : " + m_sChampionAlreadyShowList.Count, Debug.PrintLevel.all);

				// Cleared only when the response carried champion data, so a response without it
				// leaves the next call still in recording mode.
				m_isFirstGetChampiomList = false;
			}
		}

		public void ReciveGetNewResult(JSON _DataJS) {
			if(_DataJS == null) {
				return;
			}

			JSON _dataJS = _DataJS.ToJSON("data");

			if(_dataJS == null) {
				return;
			}

			// A missing or zero count means nothing new, so the event time is neither read nor
			// stored.
			int _iEventCount = _dataJS.ToInt("new_event_count");

			if(_iEventCount > 0) {
				double _dNewEventTime = _dataJS.ToDouble("last_event_time");
				// The time is stored even when the player is in the arena lobby and no HUD is
				// added, so the same event never raises a HUD later.
				if(_dNewEventTime > m_dLastNewResultEventTime) {
					m_dLastNewResultEventTime = _dNewEventTime;
					if(DragonCtrl.State != DragonCtrl.DragonState.ARENA_LOBBY) {
						AddHUD(HUDType.RESULT, null);
					}
				}
			}
		}

		private void AddHUD(HUDType _HUDType, JSON _DataJS) {
			HUD_MSG_GOBJ_NAME _HUDMSG = HUD_MSG_GOBJ_NAME.NONE;
			if(_HUDType == HUDType.RESULT) {
				_HUDMSG = HUD_MSG_GOBJ_NAME.ARENA_RESULT_HUD;
			}else {
				_HUDMSG = HUD_MSG_GOBJ_NAME.ARENA_WINNER_HUD;
			}
			
			HUDMsgInfo _HUDMsgInfo = new HUDMsgInfo(_HUDMSG, _DataJS, HUD_MSG_PRIORITY_SEQUENCE.ARENA, false);
			HUDManager.Instance.AddHUDMsg(_HUDMsgInfo, false);
		}
	}
}
