/*
 * Keeps a pool of leaderboard rows under a grid. Rows are reused by index, new ones come from the
 * prefab only when the data outgrows the pool, and surplus rows are closed rather than destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace PKTournament
{
	/// <summary>
	/// Plain data for one leaderboard row, passed to PKTourLeaderBoardItem.SetPlayerData.
	/// </summary>
	public class LeaderBoardPlayerData
	{
		public string				m_strBattleID;
		public string 				m_strUserID;
		public string 				m_strName;
		public ThirdPartyType 		m_ThirdPartyType;
		public string 				m_strrThirdPartyID;
		public string				m_strThirdPartyPicUrl;
		public string				m_strCountry;
		public MatchRoomType		m_matchRoomType;
	}
	
	public class PKTourLeaderBoardCtrl : MonoBehaviour
	{
		public GameObject			m_LeaderPlayerPrefab;
		
		public UIGrid				m_Grid;
		public UIScrollView			m_ScrollView;
		
		public GameObject			m_EmptyTextGO;
		
		private List<PKTourLeaderBoardItem>		m_LeaderBoardItemList;

		private void Awake()
		{
			m_LeaderBoardItemList = new List<PKTourLeaderBoardItem>();

			m_EmptyTextGO.SetActive(true);
		}
		
		public void UpdateData(LeaderBoardPlayerData[] _leaderBoardPlayerData)
		{
			// Empty data closes every pooled row and shows the empty text, leaving the grid and
			// the scroll view as they were.
			if(_leaderBoardPlayerData.Length == 0)
			{
				m_EmptyTextGO.SetActive(true);
				
				for(int Index = 0; Index < m_LeaderBoardItemList.Count; Index++)
				{
					m_LeaderBoardItemList[Index].Close();
				}
				
				return;
			}
			
			m_EmptyTextGO.SetActive(false);
			
			// Rows beyond the new data length are closed after the loop, but kept for reuse.
			for(int Index = 0; Index < _leaderBoardPlayerData.Length; Index++)
			{
				if(Index < m_LeaderBoardItemList.Count)
				{
					m_LeaderBoardItemList[Index].gameObject.SetActive(true);
					m_LeaderBoardItemList[Index].SetPlayerData(_leaderBoardPlayerData[Index]);
				}
				else
				{
					GameObject _Item = GameObject.Instantiate(m_LeaderPlayerPrefab);
					// Setting parent keeps the world transform, so local scale and position are
					// reset to seat the row in the grid.
					_Item.transform.parent = m_Grid.transform;	
					_Item.transform.localScale = Vector3.one;
					_Item.transform.localPosition = Vector3.zero;
					_Item.gameObject.SetActive(true);
					
					PKTourLeaderBoardItem _LeaderPlayerItem = _Item.GetComponent<PKTourLeaderBoardItem>();
					_LeaderPlayerItem.SetPlayerData(_leaderBoardPlayerData[Index]);
					m_LeaderBoardItemList.Add(_LeaderPlayerItem);
				}
			}
			
			for(int Index = _leaderBoardPlayerData.Length; Index < m_LeaderBoardItemList.Count; Index++)
			{
				m_LeaderBoardItemList[Index].Close();
			}
			
			m_Grid.Reposition();
			
			// The count includes closed rows, since the pool never shrinks; scrolling turns on
			// only once more than five rows have ever been created.
			if(m_LeaderBoardItemList.Count <= 5)
			{
				m_ScrollView.enabled = false;
			}
			else
			{
				m_ScrollView.enabled = true;
			}
		}
	}
}
