/*
 * Fills the league point ranking. SetData clears the current rows and appends one row per non-null
 * entry, passing the entry's original index. The base class then calls InitData to bind each new
 * object's LGPointTopItem.
 */
namespace League
{
	using UnityEngine;

	/// <summary>
	/// List of the league point ranking ("top_list").
	/// </summary>
	public class LGPointTopGridList : CommonGridListView<LGPointTopItem, JSON>
	{
		void Awake()
		{
			// Eight rows are shown at a time; this is set in Awake, before any data arrives.
			SetShowItemNum(8);
		}

		public void SetData(JSON[] _DataList)
		{
			RemoveAllListItems();
			if (_DataList == null)
			{
				return;
			}

			for (int count = 0; count < _DataList.Length; count++)
			{
				if (null != _DataList[count])
				{
					// Null entries are skipped, but the index still counts them, so the indices
					// passed on can have gaps.
					AppendListItem(_DataList[count], count);
				}
			}
		}

		protected override LGPointTopItem InitData(GameObject newObj, JSON data)
		{
			LGPointTopItem item = newObj.GetComponent<LGPointTopItem>();
			if (item != null)
			{
				item.gameObject.SetActive(true);
				item.SetUpData(data);
			}
			return item;
		}
	}
}
