/*
 * Shows a paged info screen. OpenPage activates the object at page 0, and the next and previous
 * buttons wrap around the page array. ClosePageBtn hides every page and the object, then raises a
 * static close event for listeners. A check toggle saves whether the screen opens by itself,
 * stored locally as 1 or 0.
 */
using UnityEngine;

public class OceanKing_GameInfo : MonoBehaviour
{
	//UI
	public GameObject[]	m_gameInfoPage;		//每一頁都要設定

	public GameObject DontDisplayObj = null;			//滑下去才會出來
	public GameObject DontDisplayCheckObj = null;

	//資料
	int		iPageIdx;

	//事件:通知外部資訊畫面已關閉
	public delegate void InfoCloseAction();
	public static event InfoCloseAction OnInfoButtonCloseEvent;


	//function
	void UpdatePage()
	{
		// Leaves exactly the page at iPageIdx active and every other page inactive.
		for (int i = 0; i < m_gameInfoPage.Length; i++) 
		{
			if(i == iPageIdx)
				m_gameInfoPage[i].SetActive(true);
			else
				m_gameInfoPage[i].SetActive(false);
		}
	}

	#region	--public--
	
	/// <summary>
	/// button呼叫打開第一頁
	/// </summary>
	public void OpenPage(bool isShowDontDisplayNext = false)
	{
		iPageIdx = 0;
		gameObject.SetActive(true);

		DontDisplayObj.SetActive(isShowDontDisplayNext);

		UpdatePage();
	}

	public void NextPageBtn()
	{
		// Wraps around, so pressing next on the last page returns to page 0.
		if (iPageIdx+1 < m_gameInfoPage.Length) 
		{
			iPageIdx++;
			UpdatePage();
		}
		else 
		{
			iPageIdx = 0;
			UpdatePage();
		}
	}

	public void PrevPageBtn()
	{
		if (iPageIdx-1 >= 0) 
		{
			iPageIdx--;
			UpdatePage();
		}
		else 
		{
			// Pressing previous on page 0 wraps to the last page.
			iPageIdx = m_gameInfoPage.Length - 1;
			UpdatePage();
		}
	}

	public void ClosePageBtn()
	{
		iPageIdx = 0;
		for (int i = 0; i < m_gameInfoPage.Length; i++)
		{
			m_gameInfoPage[i].SetActive(false);
		}

		gameObject.SetActive(false);

		if (OnInfoButtonCloseEvent != null)
			OnInfoButtonCloseEvent();
	}

	public void ToggleNotDisplay()
	{
		// A visible check mark means "don't show again", so hiding it turns auto display back on
		// and showing it turns auto display off.
		if (DontDisplayCheckObj.activeSelf)
		{
			DontDisplayCheckObj.SetActive(false);
			SetAutoGameInfoDisplay(true);
		}
		else
		{
			DontDisplayCheckObj.SetActive(true);
			SetAutoGameInfoDisplay(false);
		}
	}
	/// <summary>
	/// 設定是否開啟時就自動開啟遊戲資訊畫面
	/// </summary>
	public void SetAutoGameInfoDisplay(bool isAutoDisplay)
	{
		int saveInt = isAutoDisplay ? 1 : 0;
		Local.SetInt(SaveType.OC_GAME_INFO_AUTO_DISPLAY, saveInt);
	}
	#endregion


}
