/*
 * Remembers in local storage, as JSON strings, which winner and finish popups were already shown,
 * and queues popups on the HUD manager at high priority.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PKTournament
{
	public class PKTourPopUpHUDCtrl : MonoBehaviour
	{
		private HUDManager m_HUDManager;

		private GameObject m_PopUpPrefab;

		public List<string> GetAlreadyShowWinnerList()
		{
			string data = Local.GetString(SaveType.PK_TOUR_WINNER_LIST_SHOW);
			JSON jsonData = new JSON();
			
			List<string> winnerList = new List<string>();
			
			// When nothing is saved, the result is an empty list.
			if (data != string.Empty)
			{
				jsonData.serialized = data;
				
				string[] WinnerListShow = jsonData.ToArray<string>("winner_list_show");
				
				for (int index = 0; index < WinnerListShow.Length; index++)
				{
					winnerList.Add(WinnerListShow[index]);
				}
			}

			return winnerList;
		}
		
		public void SetAlreadyShowWinnerList(List<string> _winnerListShow)
		{
			JSON jsonData = new JSON();
			// Overwrites the whole saved list under winner_list_show, the key
			// GetAlreadyShowWinnerList reads back.
			jsonData["winner_list_show"] = _winnerListShow;
			
			Local.SetString(SaveType.PK_TOUR_WINNER_LIST_SHOW, jsonData.serialized);
		}

		public Dictionary<string,int> GetAlreadyShowFinishList()
		{
			string data = Local.GetString(SaveType.PK_TOUR_FINISH_LIST_SHOW);
			
			JSON jsonData = new JSON();
			
			Dictionary<string,int> finishList = new Dictionary<string, int>();
			
			if (data != string.Empty)
			{
				jsonData.serialized = data;
				
				JSON[] WinnerListShow = jsonData.ToArray<JSON>("finish_list_show");
				
				for (int index = 0; index < WinnerListShow.Length; index++)
				{
					// Each saved entry maps a bid to its status; a repeated bid makes
					// Dictionary.Add throw.
					finishList.Add(WinnerListShow[index].ToString("bid"),WinnerListShow[index].ToInt("status"));
				}
			}
			
			return finishList;
		}
		
		public void SetAlreadyShowFinishList(Dictionary<string,int> _winnerListShow)
		{
			// Writes the whole dictionary back as an array of bid and status objects, the shape
			// GetAlreadyShowFinishList reads.
			List<JSON> finish_list = new List<JSON>();
			
			foreach (KeyValuePair<string,int> data in _winnerListShow)
			{
				JSON _JSON = new JSON();
				_JSON["bid"] = data.Key;
				_JSON["status"] = data.Value;
				finish_list.Add(_JSON);
			}
			
			JSON jsonData = new JSON();
			
			jsonData["finish_list_show"] = finish_list;
			
			Local.SetString(SaveType.PK_TOUR_FINISH_LIST_SHOW, jsonData.serialized);
		}

		public void ShowPopUp(HUDManager.HUD_MSG_GOBJ_NAME msgname, JSON _data)
		{
			m_HUDManager = HUDManager.Instance;
			// Without a HUD manager instance the popup is dropped.
			if (m_HUDManager != null)
			{
				HUDManager.HUDMsgInfo m_HUDMsgInfo = new HUDManager.HUDMsgInfo(msgname,_data, HUDManager.HUD_MSG_PRIORITY_SEQUENCE.HIGH,true);
				m_HUDManager.AddHUDMsg(m_HUDMsgInfo,false);
			}
		}
	}
}
