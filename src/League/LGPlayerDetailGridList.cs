/*
 * Grid list that turns an array of league-history JSON records into LGPlayerDetailItem rows:
 * SetData clears the old rows and appends each non-null record with its array index, and InitData
 * activates each new row object and hands it its record, returning null when the object lacks the
 * component.
 */
namespace League
{
	using UnityEngine;

	public class LGPlayerDetailGridList : CommonGridListView<LGPlayerDetailItem, JSON>
	{
		private int m_iCanDropCount = 6;

		void Awake()
		{
			SetShowItemNum(8);
		}

		/// <summary>
		/// 排程順位歷館資料
		/// </summary>
		/// <param name="_DataList"></param>
		public void SetData(JSON[] _DataList)
		{
			RemoveAllListItems();
			if (_DataList == null || _DataList.Length == 0)
			{
				return;
			}

			for (int count = 0; count < _DataList.Length; count++)
			{
				if (null != _DataList[count])
				{
					AppendListItem(_DataList[count], count);
				}
			}

			//  判斷是否可以滾動
			if (m_DragPanel == null)
			{
				m_DragPanel = m_MaskPanel.GetComponent<UIScrollView>();

				// Compares the raw array length, null entries included, against m_iCanDropCount;
				// with the default 6, five records leave dragging off and six or more turn it on.
				if (_DataList.Length < m_iCanDropCount)
				{
					m_DragPanel.enabled = false;
				}
				else
				{
					m_DragPanel.enabled = true;
				}
			}
		}

		protected override LGPlayerDetailItem InitData(GameObject newObj, JSON data)
		{
			LGPlayerDetailItem item = newObj.GetComponent<LGPlayerDetailItem>();
			if (item)
			{
				if (!item.gameObject.activeSelf)
				{
					item.gameObject.SetActive(true);
				}

				item.SetUpData(data);
				return item;
			}
			return null;
		}
	}
}
