/*
 * Arena prize list panel built on a wrapping grid that reuses a few row objects for many prizes.
 * Awake hooks the row callback, which fills a reused row from the prize at its real index.
 * SetPrizeListData turns the JSON list into ranked PrizeData, lays out a template row for one
 * frame to read its coin x position, then sets the grid count so rows are filled with the coin
 * aligned at that x. On and Off play the panel tweens forward or back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Arena
{
	public class ArenaPrizeListWindow : MonoBehaviour
	{
		#region Property

		[SerializeField] private GameObject m_PrizeItem;
		[SerializeField] private UIScrollView m_ScrollView;
		[SerializeField] private UIGridWrapContent m_GridWrapContent;
		/// <summary>
		/// Tweens that open the panel when played forward and close it when played in reverse.
		/// </summary>
		[SerializeField] private UITweener[] m_PrizePanelTweenAry;

		private Coroutine m_CreateItemCor;

		private List<PrizeData> m_PrizeDataAry = new List<PrizeData>();
		private List<GameObject> m_ItemObjList = new List<GameObject>();
		/// <summary>
		/// Coin icon x read from the laid-out template row and applied to every row.
		/// </summary>
		private float m_CoinPosX;
		#endregion

		#region InitCallback

		private void Awake()
		{
			// Set in Awake so the callback is in place before any SetTotalCount call from Start or
			// the data routine.
			m_GridWrapContent.onInitializeItem = OnInitializePrizeItem;
		}

		private void Start()
		{
			Register();
		}

		private void OnDestroy()
		{
			Unregister();
		}

		private void Register()
		{
			// Sets the grid to the prizes already loaded, which is zero if no data arrived before
			// Start.
			m_GridWrapContent.SetTotalCount(m_PrizeDataAry.Count);
		}

		private void Unregister()
		{
		}

		private void OnInitializePrizeItem(GameObject go, int wrapIndex, int realIndex)
		{
			if (m_PrizeDataAry == null || m_PrizeDataAry.Count <= 0)
			{
				return;
			}
			// The grid can ask for more rows than there are prizes; extra rows are hidden.
			if (realIndex < m_PrizeDataAry.Count)
			{
				PrizeData _Data = m_PrizeDataAry[realIndex];
				ArenaPrizeListItem _Script = go.GetComponent<ArenaPrizeListItem>();
				_Script.SetUI(_Data);
				_Script.SetCoinPositionX(m_CoinPosX);
				go.SetActive(true);
			}
			else
			{
				go.SetActive(false);
			}
		}

		#endregion

		#region Tween

		public void On()
		{
			for (int _Idx = 0; _Idx < m_PrizePanelTweenAry.Length; _Idx++)
			{
				m_PrizePanelTweenAry[_Idx].PlayForward();
			}
			// Re-sorts the grid each time the panel opens.
			m_GridWrapContent.ReSortData();
		}

		public void Off()
		{
			for (int _Idx = 0; _Idx < m_PrizePanelTweenAry.Length; _Idx++)
			{
				m_PrizePanelTweenAry[_Idx].PlayReverse();
			}
		}

		#endregion


		/// <summary>
		/// Arena奖励列表的数据填充
		/// </summary>
		public void SetPrizeListData(JSON[] _JSDataList)
		{
			StartCoroutine(SetPrizeListDataRoutine(_JSDataList));
		}

		private IEnumerator SetPrizeListDataRoutine(JSON[] _JSDataList)
		{
			for (int _Idx = 0; _Idx < _JSDataList.Length; _Idx++)
			{
				// Ranks follow list order from 1: the third JSON entry becomes rank 3.
				m_PrizeDataAry.Add(new PrizeData(_Idx + 1, _JSDataList[_Idx]));
			}

			ArenaPrizeListItem _Script = m_PrizeItem.GetComponent<ArenaPrizeListItem>();
			_Script.SetUI(new PrizeData(1, _JSDataList[0]));
			// Waits for the end of the frame so the template row's layout has placed the coin icon
			// before its position is read.
			yield return new WaitForEndOfFrame();
			m_CoinPosX = _Script.GetCoinPosition().x;
			_Script.gameObject.SetActive(false);
			m_GridWrapContent.SetTotalCount(_JSDataList.Length);
			m_GridWrapContent.SortBasedOnScrollMovement();
		}
	}
}
