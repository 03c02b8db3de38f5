/*
 * Shows a jackpot winner list picked by an index taken from one of two machine hosts. The first
 * winner goes in a fixed box and the rest go in rows under a scroll content, which are reused or
 * cloned from a template. Start hooks the host's list callback and calls OnInit once, so the
 * current data shows before any update arrives. The drag events pass the cached list index on to
 * SlotGDK handlers. OnDestroy removes the same handlers.
 */
using ALLAVEX;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UGUI_JPListRootCtrl : MonoBehaviour {
	private enum MachineType {
		MachineHostEx,
		MachineHostGeneric,
	}

	/// <summary>
	/// Lists with fewer winners than this are shifted into place and have scrolling turned off.
	/// </summary>
	private const int NoScrollWinnerAmount = 5;

	[SerializeField]
	private JPWinnerListScrollRect m_RootScrollView;
	[SerializeField]
	private RectTransform m_ContentTransform;

	[SerializeField]
	private MachineType m_Type;

	public UGUI_InGameJPWinnerBox m_FirstWinnerBox;
	/// <summary>
	/// Template cloned for every winner after the first. Clone k is the child at index k-1 of the
	/// content.
	/// </summary>
	public UGUI_InGameJPWinnerBox m_WinnerBox;

	/// <summary>
	/// Set by each OnInit call and sent unchanged by both drag handlers.
	/// </summary>
	private int JPWinnerListIndex;

	public Text m_NoWinnerLabel;

	private void Start() {
		switch(m_Type) {
			case MachineType.MachineHostEx: {
				MachineHostEx.m_GetJPWinnerListCallBack += OnInit;
				break;
			}
			case MachineType.MachineHostGeneric: {
				MachineHostGeneric.m_GetJPWinnerListCallBack += OnInit;
				break;
			}
			default: {
				break;
			}
		}
		
		m_RootScrollView.Event_OnBeginDrag += OnPressEvent;
		m_RootScrollView.Event_OnEndDrag += OnReleaseEvent;
		// Called now because the callback only fires on later list changes.
		OnInit();
	}

	public void OnInit() {
		try{
			List<List<InGameJackpotWinnerBoxCtrl.JPWinnerInfo>> wininfolist = null;
			switch(m_Type){
				case MachineType.MachineHostEx: {
					JPWinnerListIndex = MachineHostEx.Instance.JPWinnerListIndex;
					wininfolist = MachineHostEx.Instance.m_WinnerInfoList;
					break;
				}
				case MachineType.MachineHostGeneric: {
					JPWinnerListIndex = MachineHostGeneric.Instance.JPWinnerListIndex;
					wininfolist = MachineHostGeneric.Instance.m_WinnerInfoList;
					break;
				}
				default: {
					break;
				}
			}
			if(wininfolist == null) {
				return;
			}

			// A bad index or a null row throws. The catch below logs the error, so the view is
			// left partly updated.
			int count = wininfolist[JPWinnerListIndex].Count;
			// Starts at count-1 because rows hold winners 1 and up. With count 3, children 0 and 1
			// stay and the rest are hidden. With count 0, every child is hidden.
			for (int j = Mathf.Max(count - 1, 0); j < m_ContentTransform.childCount; j++)
				m_ContentTransform.GetChild(j).gameObject.SetActive(false);
			if(count == 0) {
				m_FirstWinnerBox.gameObject.SetActive(false);
				m_NoWinnerLabel.gameObject.SetActive(true);
				return;
			}
			else{
				m_NoWinnerLabel.gameObject.SetActive(false);
			}

			// Rows left from a longer earlier list were hidden above, so none shows old data.
			m_ContentTransform.anchoredPosition = Vector2.zero;

			m_FirstWinnerBox.gameObject.SetActive(true);
			m_FirstWinnerBox.SetWinnerData(wininfolist[JPWinnerListIndex][0]);
			for (int i = 1; i < count; i++) {
				InGameJackpotWinnerBoxCtrl.JPWinnerInfo wInfo = wininfolist[JPWinnerListIndex][i];
					
				GameObject winnerBox;

				if (m_ContentTransform.childCount <= i - 1) {
					//Creat subWinnerBox
					winnerBox = Instantiate(m_WinnerBox.gameObject);
					winnerBox.transform.parent = m_ContentTransform;
					winnerBox.transform.localScale = Vector3.one;
					RectTransform rect = winnerBox.GetComponent<RectTransform>();
					// With a row height of 100, the first clone sits at y -50 and the second at y
					// -150.
					winnerBox.transform.localPosition = new Vector3(0, -(rect.sizeDelta.y * (i - 0.5f)));
				} else {
					winnerBox = m_ContentTransform.GetChild(i - 1).gameObject;	
				}

				winnerBox.SetActive(true);
				UGUI_InGameJPWinnerBox sub = winnerBox.GetComponent<UGUI_InGameJPWinnerBox>();
				sub.SetWinnerData(wInfo);

				VerticalLayoutGroup VLG = m_ContentTransform.GetComponent<VerticalLayoutGroup>();
				VLG.enabled = false;
				if (m_RootScrollView != null) {
					if (count < NoScrollWinnerAmount) {
						Vector2 vec = m_ContentTransform.anchoredPosition;
						RectTransform rect = winnerBox.GetComponent<RectTransform>();
						// Runs once per added row. With count 3 and height 100, y ends at -100.
						vec.y -= rect.sizeDelta.y * 0.5f;
						m_ContentTransform.anchoredPosition = vec;
						m_RootScrollView.enabled = false;
					} else {
						m_ContentTransform.localPosition = Vector2.zero;
						m_RootScrollView.enabled = true;
					}
				}
				//強制刷新更改後的StackView 因為兩邊 Scrollrect 的關係他會直接把下方的Layout同時刷新。
				VLG.enabled = true;
			}
			// Runs after all boxes are filled; short lists keep the position set inside the loop.
			if (m_RootScrollView == null || count >= NoScrollWinnerAmount) {
				m_ContentTransform.anchoredPosition = Vector2.one;
			}
		}
		catch(Exception e) {
			Debug.LogError(e.ToString());
		}
	}

	public void OnPressEvent() {
		if (SlotGDK.Instance.Event_ClickJPWinnerListContent != null) {
			SlotGDK.Instance.Event_ClickJPWinnerListContent(JPWinnerListIndex);
		}
	}

	public void OnReleaseEvent() {
		if (SlotGDK.Instance.Event_ReleaseJPWinnerListContent != null) {
			SlotGDK.Instance.Event_ReleaseJPWinnerListContent(JPWinnerListIndex);
		}
	}

	#region ----- 刪除紀錄之類-----
	/// <summary>
	/// The host events are static. Without removing the handlers, they would keep calling OnInit on
	/// this destroyed object.
	/// </summary>
	void OnDestroy() {
		m_RootScrollView.Event_OnBeginDrag -= OnPressEvent;
		m_RootScrollView.Event_OnEndDrag -= OnReleaseEvent;

		switch(m_Type) {
			case MachineType.MachineHostEx: {
				MachineHostEx.m_GetJPWinnerListCallBack -= OnInit;
				break;
			}
			case MachineType.MachineHostGeneric: {
				MachineHostGeneric.m_GetJPWinnerListCallBack -= OnInit;
				break;
			}
			default: {
				break;
			}
		}
	}
	#endregion
}
