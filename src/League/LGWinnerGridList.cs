/*
 * Grid list of league winners: SetData clears existing rows and appends every non-null JSON record
 * with its array index; InitData activates each new row's object and fills it through
 * LGWinnerItem.SetUpData, returning null when the component is missing.
 */
namespace League
{
	using UnityEngine;

	public class LGWinnerGridList : CommonGridListView<LGWinnerItem, JSON>
	{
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
		}

		protected override LGWinnerItem InitData(GameObject newObj, JSON data)
		{
			LGWinnerItem item = newObj.GetComponent<LGWinnerItem>();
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
