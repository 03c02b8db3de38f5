/*
 * A popup that lists past cards, one SLLuckyWinnersWindow panel per card. SetData shows the
 * loading screen and requests the card history. The reply handler unsubscribes itself and starts
 * CreateWindow, which instantiates one panel per entry a frame at a time and then opens the first
 * panel's winner list. Panels share m_SelectWindowCallBack, so opening one closes the one opened
 * before it.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

namespace ScratchLottory
{
	public class SLLuckyWinnersWindowCtrl : PopUpMessageBaseData
	{
		public GameObject m_LuckyWindowGobj;
		public UIGrid m_LuckyWindowGrid;
		public UIScrollView m_LuckyWindowScrollView;
		public GameObject m_NoDataGobj;
		[Header ("多少個(包含)Window以內不開啟ScrollView")]
		public int m_iScrollViewWindowNum;

		private Coroutine m_CreateWindowCo = null;
		public System.Action m_SelectWindowCallBack = null;

		public override void SetData(JSON Json)
		{
			LoadingScreen(true);
			SLCtrl.Instance.OnGetSLCardHistoryCallBack += GetSLCardHistoryCallBack;
			SLCtrl.Instance.SendGetSLCardHistory(Json);
		}



		public void GetSLCardHistoryCallBack(JSON Json)
		{
			SLCtrl.Instance.OnGetSLCardHistoryCallBack -= GetSLCardHistoryCallBack;
			JSON DataJson = Json.ToJSON ("data");

			// Without a data object, the error is logged and the loading screen shown by SetData
			// stays on.
			if (DataJson != null)
			{
				m_CreateWindowCo = StartCoroutine (CreateWindow (DataJson));
			}
			else
			{
				Debug.LogError ("SL:Winner List Server回傳的資料有問題，不做後續執行，可以點右上關掉視窗了!!");
			}
		}

		IEnumerator CreateWindow(JSON _Json)
		{
			JSON[] WindowJsonAry = _Json.ToArray<JSON>("card_history");
			// An empty history shows the no-data object and hides the loading screen here, because
			// no panel exists to do it.
			if (WindowJsonAry.Length == 0)
			{
				m_NoDataGobj.SetActive(true);
				LoadingScreen(false);
			}
			else
			{
				// The limit is inclusive: with m_iScrollViewWindowNum at 3, three panels keep
				// scrolling off and four turn it on.
				if (WindowJsonAry.Length <= m_iScrollViewWindowNum)
				{
					m_LuckyWindowScrollView.enabled = false;
				}
				else
					m_LuckyWindowScrollView.enabled = true;
				
				SLLuckyWinnersWindow FirstWindow = null;
				for(int i=0; i<WindowJsonAry.Length; i++)
				{
					GameObject TempGobj = GameObject.Instantiate(m_LuckyWindowGobj);
					TempGobj.transform.parent = m_LuckyWindowGrid.transform;
					TempGobj.transform.localPosition = Vector3.zero;
					TempGobj.transform.localScale = Vector3.one;
					TempGobj.SetActive(true);
					if (i == 0)
					{
						FirstWindow = TempGobj.GetComponent<SLLuckyWinnersWindow>();
						FirstWindow.SetData(WindowJsonAry[i], this);
					}
					else
					{
						TempGobj.GetComponent<SLLuckyWinnersWindow>().SetData(WindowJsonAry[i], this);
					}
					// Repositioning after each new panel lays out the grid as panels appear across
					// frames.
					m_LuckyWindowGrid.Reposition();
					yield return new WaitForEndOfFrame ();
				}

				if (FirstWindow != null)
					FirstWindow.LuckyWindowBtn();
				m_LuckyWindowGrid.Reposition();
			}
		}

		public void LoadingScreen(bool bActive)
		{
			ShowLoadingScreenBlock(bActive);
		}

		void OnDestroy()
		{
			if (m_CreateWindowCo != null)
			{
				StopCoroutine (m_CreateWindowCo);
				m_CreateWindowCo = null;
			}
			m_SelectWindowCallBack = null;
			// Unsubscribes in case the popup is destroyed before the history reply arrives.
			SLCtrl.Instance.OnGetSLCardHistoryCallBack -= GetSLCardHistoryCallBack;
		}
	}
}
