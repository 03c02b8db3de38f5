/*
 * Runs a paged tutorial popup. After the first frame it plays the open tween and decides whether
 * the optional page at index 7 is included. It then shows only the first page and sets the page
 * counter. Next and back call ChangePage, which moves the list index, skips index 7 when that page
 * is excluded, and clamps both the list index and the shown number. The end arrows are then
 * toggled. m_iCurrentPageIndex indexes the list, while m_iTextNowIndex is the 1-based number
 * shown, and the two stop being offset by one once index 7 is skipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FH_LobbyTutorialInfoManager : PopUpMessageBase {

	[SerializeField] List<GameObject>		m_PageGobjList;
	[SerializeField] TweenScale				m_RootTween;
	[SerializeField] UILabel				m_PageCountText;
	[SerializeField] GameObject				m_NextPageBtnGobj;
	[SerializeField] GameObject				m_BackPageBtnGobj;

	private int								m_iCurrentPageIndex;
	/// <summary>
	/// Total shown in the counter, which counts the special page only when it applies.
	/// </summary>
	private int 							m_iShowInfoNum;
	/// <summary>
	/// -1 means the page at index 7 is excluded from paging.
	/// </summary>
	private int								m_iShowIndex = -1;
	private int								m_iTextNowIndex = 1;

	private void Start ()
	{
		StartCoroutine (Initialization ());
	}

	IEnumerator Initialization()
	{
		yield return new WaitForEndOfFrame();

		StartSound ();
		if(m_RootTween != null)
			m_RootTween.PlayForward();
		m_iShowIndex = -1;
		if(DragonCtrl.sFishHunterData != null)
		{
			// Only SpecialInfo value 7 is tested, and the upper-cased room name must equal that
			// enum member's name.
			for(int i=7;i<8;i++)
			{	
				if(DragonCtrl.sFishHunterData.sSpecialRoom.ToUpper() == ((FishHunterData.SpecialInfo)i).ToString())
				{
					m_iShowIndex = i;
					break;
				}
			}
		}
		// With 10 pages the counter total is 9 without the special page and 10 with it.
		m_iShowInfoNum = m_PageGobjList.Count - 1;
		if(m_iShowIndex != -1)
		{
			m_iShowInfoNum++;
		}
		m_iCurrentPageIndex = 0;
		if(m_PageGobjList[m_iCurrentPageIndex] != null && !m_PageGobjList[m_iCurrentPageIndex].activeInHierarchy)
		{
			m_PageGobjList[m_iCurrentPageIndex].SetActive (true);
		}
		for(int i=1;i<m_PageGobjList.Count;i++)
		{
			if(m_PageGobjList[i] != null &&  m_PageGobjList[i].activeInHierarchy)
			{
				m_PageGobjList[i].SetActive (false);
			}
		}
		if(m_BackPageBtnGobj != null && m_BackPageBtnGobj.activeInHierarchy)
		{
			m_BackPageBtnGobj.SetActive (false);
		}
		if(m_PageCountText != null)
		{
			m_PageCountText.text = m_iTextNowIndex + "/" + m_iShowInfoNum;
		}
	}

	public void ClickNextBtn()
	{
		ChangePage(1);
		// Next hides on the last list entry; otherwise Back appears once past the first page.
		if(m_iCurrentPageIndex == m_PageGobjList.Count - 1 && m_NextPageBtnGobj.activeInHierarchy)
		{
			m_NextPageBtnGobj.SetActive(false);
		}
		else if(m_iCurrentPageIndex != 0 && !m_BackPageBtnGobj.activeInHierarchy)
		{
			m_BackPageBtnGobj.SetActive (true);
		}
	}

	public void ClickBackBtn()
	{
		ChangePage(-1);
		if(m_iCurrentPageIndex == 0 && m_BackPageBtnGobj.activeInHierarchy)
		{
			m_BackPageBtnGobj.SetActive(false);
		}
		else if(m_iCurrentPageIndex != m_PageGobjList.Count - 1 && !m_NextPageBtnGobj.activeInHierarchy)
		{
			m_NextPageBtnGobj.SetActive (true);
		}

	}

	public void ClickCloseBtn()
	{
		ClickXButton(null);
	}

	private void ChangePage(int iIndex)
	{
		m_PageGobjList[m_iCurrentPageIndex].SetActive (false);
		m_iCurrentPageIndex = m_iCurrentPageIndex + iIndex;

		m_iTextNowIndex = m_iTextNowIndex + iIndex;

		// With the page excluded, landing on 7 jumps to 8 going forward or 6 going back: from
		// index 6 (shown 7), Next lands on 8 and shows 8.
		if(m_iShowIndex == -1 && m_iCurrentPageIndex > 6 && m_iCurrentPageIndex < 8)
		{
			if(iIndex == 1)
			{
				m_iCurrentPageIndex = 8;
			}
			else
			{
				m_iCurrentPageIndex = 6;
			}
		}
		// Clamping keeps the index inside the list and the counter between 1 and the total even
		// when a button is pressed at an end.
		m_iCurrentPageIndex = Mathf.Clamp (m_iCurrentPageIndex, 0, m_PageGobjList.Count - 1);
		m_iTextNowIndex = Mathf.Clamp (m_iTextNowIndex, 1, m_iShowInfoNum);

		m_PageGobjList[m_iCurrentPageIndex].SetActive (true);
		if(m_PageCountText != null)
		{
			m_PageCountText.text = m_iTextNowIndex + "/" + m_iShowInfoNum;
		}
	}
}
