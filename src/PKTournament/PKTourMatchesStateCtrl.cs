/*
 * Keeps a grid of match rows in step with the latest MatchStateData array, keyed by battle ID.
 * UpdateData reuses, reorders, creates and destroys rows, toggles the empty text and the scroll
 * view, and then repositions the grid after the frame ends. Row button clicks arrive through
 * static events on PKTourMatchStateItem and are forwarded to the PKTourLobby or PKTourCtrl
 * singletons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PKTournament
{
	public class PKTourMatchesStateCtrl : MonoBehaviour
	{
		public GameObject m_MatchStatePrefab;
		public GameObject m_GridObj;
		public GameObject m_EmptyTextGO;
		public UIScrollView m_ScrollView;
		private UIGrid m_Grid;
		private Dictionary<string, GameObject> m_MatchStateItemData = new Dictionary<string, GameObject>();

		/// <summary>
		/// The events are static and outlive this instance, so OnDestroy must remove these
		/// handlers, or clicks would still reach a destroyed controller.
		/// </summary>
		private void RegisterDelegateEvent()
		{
			PKTourMatchStateItem.OnClickResultBtnEvent += ClickResultBtn;
			PKTourMatchStateItem.OnClickRetryBtnEvent += ClickRetryBtn;
			PKTourMatchStateItem.OnClickResumeBtnEvent += ClickResumeBtn;
		}

		private void UnRegisterStaticDelegateEvent()
		{
			PKTourMatchStateItem.OnClickResultBtnEvent -= ClickResultBtn;
			PKTourMatchStateItem.OnClickRetryBtnEvent -= ClickRetryBtn;
			PKTourMatchStateItem.OnClickResumeBtnEvent -= ClickResumeBtn;
		}

		public void Start()
		{
			RegisterDelegateEvent();
			m_EmptyTextGO.SetActive(false);
			// m_Grid is only set here, so GridReposition depends on Start having run before
			// UpdateData.
			m_Grid = m_GridObj.GetComponent<UIGrid>();
		}

		public void OnDestroy()
		{
			UnRegisterStaticDelegateEvent();
			if (m_MatchStateItemData != null)
			{
				foreach (string key in m_MatchStateItemData.Keys)
				{
					if(m_MatchStateItemData[key] != null)
						GameObject.Destroy(m_MatchStateItemData[key]);
				}
				m_MatchStateItemData.Clear();
				m_MatchStateItemData = null;
			}
		}

		public void UpdateData(MatchStateData[] _matchesData)
		{
			if(_matchesData == null)
			{
				Debug.LogError("[PKTourMatchesStateCtrl] Init Error :  _matchesData is null");
				return;
			}

			// Every current key starts as a removal candidate. Keys found in the new data are
			// struck off, leaving only rows whose battle is gone.
			List<string> removeDataKeys = new List<string> ();
			foreach (string key in m_MatchStateItemData.Keys)
			{
				removeDataKeys.Add (key);
			}

			for(int i = 0;i < _matchesData.Length;i ++)
			{
				// A duplicate battle ID reuses the same row, which ends at the later index and
				// shows the later data.
				string dataKey = _matchesData[i].m_strBattleID;
				GameObject itemGO;
				bool isNewCreate = false;
				if(m_MatchStateItemData.ContainsKey(dataKey) == true)
				{
					itemGO = m_MatchStateItemData[dataKey];
					// Setting the sibling index makes the child order follow the array order.
					itemGO.transform.SetSiblingIndex(i);
					removeDataKeys.Remove(dataKey);
				}
				else
				{
					itemGO = GameObject.Instantiate(m_MatchStatePrefab);
					// Assigning parent keeps the world transform, so local position and scale are
					// reset afterwards.
					itemGO.transform.parent = m_GridObj.transform;
					itemGO.transform.localPosition = Vector3.zero;
					itemGO.transform.localScale = Vector3.one;
					itemGO.transform.SetSiblingIndex(i);
					m_MatchStateItemData.Add(dataKey, itemGO);

					isNewCreate = true;
				}

				PKTourMatchStateItem itemObj = itemGO.GetComponent<PKTourMatchStateItem>();
				itemObj.UpdateMatchDisplay(_matchesData[i] , isNewCreate);
			}

			foreach(string removeKey in removeDataKeys)
			{
				GameObject removeGO = m_MatchStateItemData[removeKey];
				GameObject.Destroy(removeGO);
				m_MatchStateItemData.Remove(removeKey);
			}

			if(_matchesData.Length == 0)
				m_EmptyTextGO.SetActive(true);
			else
				m_EmptyTextGO.SetActive(false);


			//scrollview can move only item count is more than 4, or it has a lot of bug
			if ( _matchesData.Length <= 4) {
				m_ScrollView.enabled = false;
			}
			else {
				m_ScrollView.enabled = true;
			}

			// Destroy is deferred, so repositioning waits for the end of the frame, when the
			// removed rows are gone.
			StartCoroutine(GridReposition());
		}

		private IEnumerator GridReposition()
		{
			yield return new WaitForEndOfFrame();
			m_Grid.Reposition();
		}

		public void ClickResultBtn(string _strBattleID)
		{
			PKTourLobby.Instance.ShowBattleResultCmd(_strBattleID);
		}

		public void ClickRetryBtn(string _strBattleID)
		{
			// Retry clicks open the same battle result view as result clicks.
			PKTourLobby.Instance.ShowBattleResultCmd(_strBattleID);
		}

		public void ClickResumeBtn(string _strBattleID, string _strResumeGameID ,string _strResumeGameName)
		{
			PKTourCtrl.Instance.ResumeRound(_strBattleID, _strResumeGameID , _strResumeGameName);
		}
	}
}
