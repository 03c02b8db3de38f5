/*
 * Runs a slide-out winner list for one scratch card. SetData stores the card ID and snapshots the
 * clipping panel's position and clip offset. HonorRankBtnClick plays the background tween forward
 * or in reverse depending on m_bTweenIsPlay. ScrollViewTweenFinished flips that flag and the
 * arrow; on opening it either sends one list request through SLCtrl or re-shows rows already
 * built. The reply is handled by HonorWindowCallBack, which builds one row per frame in a
 * coroutine and moves the local player's rows to the top.
 */
using UnityEngine;
using System.Collections;

namespace ScratchLottory
{
	public class HonorWindow : MonoBehaviour
	{
		public	TweenPosition	m_BackgroundTween;
		public	UIPanel			m_WinnerPanel;
		public	UIGrid			m_WinnerGrid;
		public	UIScrollView	m_WinnerScrollView;        
		public	GameObject		m_WinnerItemGobjNo1;
		public	GameObject		m_WinnerItemGobj;
		public	GameObject		m_LoadingCircleGobj;   
		public	GameObject		m_ArrowGobj;
		public GameObject   m_TitleGobj;
		public GameObject   m_PrizeGobj;
		public	UILabel			m_PrizeLabel;
		public	UIWidgetGrid	m_PrizeWidget;
		 

		/// <summary>
		/// True while the window is open: set when an opening tween finishes and cleared when a
		/// closing tween finishes.
		/// </summary>
		private bool    m_bTweenIsPlay;
		private string  m_strCardID = string.Empty;
		private PanelParameter m_ScrollPanel;
		private HonorWindowItem[] m_ItemClass = new HonorWindowItem[0];
		public int   m_iLabelNum;
		/// <summary>
		/// Set once a winner list has arrived, so later openings show the built rows instead of
		/// sending another request.
		/// </summary>
		private bool    m_bisLoad;
		Coroutine m_CreateListCo;

		public void SetData(string strCardID)
		{
			this.transform.localPosition = Vector3.zero;
			TitleOpen(false);
			// An empty ID logs an error and returns before the panel snapshot is taken.
			if (strCardID != string.Empty) {
				m_strCardID = strCardID;
			} else {
				Debug.LogError("HonroWindow:CardID is null!!!!!!!");
				return;
			}
			// Snapshot of the panel's starting position and clip offset, restored by
			// ScrollViewReSet when the window closes so the list reopens at its starting scroll
			// position.
			m_ScrollPanel = new PanelParameter();
			if (m_ScrollPanel != null) {
				m_ScrollPanel.Initialization = true;
				m_ScrollPanel.Trasnform = m_WinnerPanel.transform.localPosition;
				m_ScrollPanel.Offset = m_WinnerPanel.clipOffset;                
			}
		}
		public void HonorRankBtnClick()
		{
			if (m_bTweenIsPlay == false) {
				LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.SCRATCH_CARD_WINNER_LIST);
				m_BackgroundTween.PlayForward();
			} else {
				if (m_bTweenIsPlay == true) {
					// SpringPanel is disabled first so it cannot keep moving the panel after
					// ScrollViewReSet puts it back.
					SpringPanel TempComponent = m_WinnerPanel.gameObject.GetComponent<SpringPanel>();
					if (TempComponent != null) {
						TempComponent.enabled = false;
					}
					m_WinnerScrollView.gameObject.SetActive(false);
					ScrollViewReSet();
					m_BackgroundTween.PlayReverse();
				}
			}
		}
		public void ScrollViewTweenFinished()
		{
            
			// Flips the arrow vertically on every finish, so it points the other way after each
			// open or close.
			m_ArrowGobj.transform.localScale = new Vector3(m_ArrowGobj.transform.localScale.x, m_ArrowGobj.transform.localScale.y * -1, m_ArrowGobj.transform.localScale.z);
			if (m_bTweenIsPlay == true) {
				m_bTweenIsPlay = false;       
				m_TitleGobj.SetActive(true);
				m_PrizeGobj.SetActive(false);
			} else {
				if (m_bTweenIsPlay == false) {
					LoaingOnOff(true);
					m_bTweenIsPlay = true;
					if (!m_bisLoad) {
						// Removing before adding keeps a single subscription even if this runs
						// again before the reply arrives.
						SLCtrl.Instance.OnGetSLCardWinnerListCallBack -= HonorWindowCallBack;
						SLCtrl.Instance.OnGetSLCardWinnerListCallBack += HonorWindowCallBack;
						SLCtrl.Instance.SendGetSLCardWinnerList(m_strCardID);
					} else {
						m_WinnerScrollView.gameObject.SetActive(true);
						TitleOpen(true);
						LoaingOnOff(false);
					}
				}
			}
		}
		public void HonorWindowCallBack(JSON WinnerJson)
		{
			m_bisLoad = true;
			// Unsubscribes at once so the handler runs only for the request it was added for.
			SLCtrl.Instance.OnGetSLCardWinnerListCallBack -= HonorWindowCallBack;
			CreateWinners(WinnerJson);
		}
		void CreateWinners(JSON WinnerJson)
		{           
			JSON DataJson = WinnerJson.ToJSON("data");
			// N0 formats grand_coin with group separators and no decimals; e.g. 1234567 shows as
			// 1,234,567 under an English culture.
			m_PrizeLabel.text = DataJson.ToDouble("grand_coin").ToString("N0");
			TitleOpen(true);
			// The coroutine handle is kept so OnDestroy can stop row creation part way through.
			m_CreateListCo = StartCoroutine(CreateWinnersCo(DataJson));
			LoaingOnOff(false);
		}
		IEnumerator CreateWinnersCo(JSON _WinnerData)
		{
			JSON[] WinnerJsonAry = _WinnerData.ToArray<JSON>("winner_list");
			m_iLabelNum = WinnerJsonAry.Length;
			// With four or fewer rows the scroll view is disabled; e.g. 3 winners turns it off and
			// 6 turns it on.
			if (m_iLabelNum <= 4) {
				m_WinnerScrollView.enabled = false;
			} else {
				m_WinnerScrollView.enabled = true;
			}
			m_ItemClass = new HonorWindowItem[m_iLabelNum];
            
			System.Collections.Generic.List<int> iTopPlayerList = new System.Collections.Generic.List<int>();
            
			for (int i = 0; i < m_iLabelNum; i++) {
				GameObject TempGobj;
				// Rows whose user_id matches the local player use the separate prefab, and their
				// indexes are remembered for reordering.
				if (WinnerJsonAry[i].ToString("user_id") == UserData.Instance.m_sArkID) {
					TempGobj = Instantiate(m_WinnerItemGobjNo1);
					iTopPlayerList.Add(i);
				} else {
					TempGobj = Instantiate(m_WinnerItemGobj);                    
				}               
				TempGobj.transform.parent = m_WinnerGrid.gameObject.transform;
				TempGobj.transform.localScale = Vector3.one;
				TempGobj.transform.localPosition = Vector3.zero;
				TempGobj.SetActive(true);
				m_ItemClass[i] = TempGobj.GetComponent<HonorWindowItem>();
				m_ItemClass[i].StartSet(WinnerJsonAry[i]);
				// Creates one row per frame rather than all at once.
				yield return new WaitForEndOfFrame();
			}
			// Walking the remembered indexes backward and moving each to sibling 0 puts the
			// player's rows first in their original order; e.g. indexes 2 and 5 end as siblings 0
			// (row 2) and 1 (row 5) before the grid repositions.
			for (int i = iTopPlayerList.Count - 1; i >= 0; i--) {
				m_ItemClass[iTopPlayerList[i]].transform.SetSiblingIndex(0);
			}
			m_WinnerGrid.Reposition();
		}
		void LoaingOnOff(bool bActive)
		{
			m_LoadingCircleGobj.SetActive(bActive);
		}
		void TitleOpen(bool bIsOpen)
		{
			// The title and the prize display are shown one at a time, never together.
			m_TitleGobj.SetActive(!bIsOpen);
			m_PrizeGobj.SetActive(bIsOpen);
			m_PrizeWidget.InitSize();
		}
		void ScrollViewReSet()
		{
			if (m_ScrollPanel.Initialization) {
				m_WinnerPanel.transform.localPosition = m_ScrollPanel.Trasnform;
				m_WinnerPanel.clipOffset = m_ScrollPanel.Offset;
			}
		}
		void OnDestroy()
		{
			if (m_CreateListCo != null) {
				StopCoroutine(m_CreateListCo);
				m_CreateListCo = null;
			}
			// Destroys the rows built so far and drops the subscription in case the window goes
			// away while a request is pending.
			Clean();
			SLCtrl.Instance.OnGetSLCardWinnerListCallBack -= HonorWindowCallBack;
		}
		void Clean()
		{
			for (int i = 0; i < m_ItemClass.Length; i++) {
				// Slots stay null when creation stopped before reaching them, so those are
				// skipped.
				if (m_ItemClass[i] != null) {
					Destroy(m_ItemClass[i].gameObject);
				}
			}
		}
		/// <summary>
		/// Holds the panel snapshot; Initialization marks that real values were captured, so the
		/// reset does nothing when no snapshot was taken.
		/// </summary>
		public class PanelParameter
		{
			private Vector2 m_OffsetV2;
			private Vector3 m_TransformV3;
			private bool m_bIsInit;
			public PanelParameter()
			{
				m_OffsetV2    = Vector2.zero;
				m_TransformV3 = Vector3.zero;
				m_bIsInit   = false;
			}
			public Vector2 Offset {
				get {
					return m_OffsetV2;    
				}
				set {
					m_OffsetV2 = value; 
				}
			}
			public Vector3 Trasnform {
				get {
					return m_TransformV3;    
				}
				set {
					m_TransformV3 = value; 
				}
			}
			public bool Initialization {
				get {
					return m_bIsInit;    
				}
				set {
					m_bIsInit = value; 
				}
			}
		}

	}
}
