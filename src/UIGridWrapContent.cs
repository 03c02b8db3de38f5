/*
 * Extends UIWrapContent so that at Start it builds its own pool of m_TargetNumber copies of
 * m_TargetItem, spaced m_TargetInterval apart, and sets the wrap index range for a scrolling list.
 * m_IsMoveInverse reverses the child order and moves the index range to negative values. Callers
 * set the data count with SetTotalCount, and ReSortData then lays the items out again. UpdateItem
 * hands each item's slot distance from the origin to onInitializeItem alongside its index.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIGridWrapContent : UIWrapContent {
	public GameObject m_TargetItem;
	public int m_TargetNumber;
	public int m_TargetInterval;
	public bool m_IsMoveInverse;

	List<GameObject> m_InstantObj = new List<GameObject>();
	public List<GameObject> InstantObj{
		get{
			return m_InstantObj;
		}
	}

	UIPanel mPanel;
	UIScrollView mScroll;

	void Awake ()
	{
		mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
		mScroll = (mPanel.GetComponent<UIScrollView>());
	}

	override protected void Start() {
		for(int i = 0; i < m_TargetNumber; i++) {
			// Items are created before base.Start runs, so they already exist as children when it
			// does.
			GameObject go = Object.Instantiate(m_TargetItem);
			m_InstantObj.Add(go);
			go.transform.parent = this.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localRotation = Quaternion.identity;

			if(m_IsMoveInverse)
				go.transform.SetSiblingIndex(m_TargetNumber-i-1);
			else
				go.transform.SetSiblingIndex(i);

			go.SetActive(true);
		}
		cullContent = false;
		itemSize = m_TargetInterval;
		if(m_IsMoveInverse)
			minIndex = -m_TargetNumber;
		else
			maxIndex = m_TargetNumber;

		base.Start();
	}

	public void OnDestroy(){
		ClearObject();
	}

	public void ClearObject(){
		for (int i = 0; i < m_InstantObj.Count; i++) {
			Destroy(m_InstantObj[i]);
		}
	}

	/// <summary>
	/// 先塞好畫面需要顯示的數量，再呼叫這個東西做調整
	/// </summary>
	/// <param name="_iTotalCount">I total count.</param>
	public void SetTotalCount(int _iTotalCount) {
		if (m_IsMoveInverse) {
			minIndex = -_iTotalCount;
			maxIndex = 0;
		} else {
			// The non-inverse range is inclusive, so a count of 10 gives indices 0 to 9, while
			// inverse mode gives -10 to 0.
			_iTotalCount=_iTotalCount-1;
			minIndex = 0;
			maxIndex = _iTotalCount;
		}
	}

	/// <summary>Lays the items out from the first place again and refreshes their data.</summary>
	public void ReSortData() {
		SortBasedOnScrollMovement();
		WrapContent();
	}

	protected override void UpdateItem(Transform item, int index) {
		if(onInitializeItem != null) {
			int movement = 0;
			if(mScroll.movement == UIScrollView.Movement.Vertical)
				movement = Mathf.RoundToInt(item.localPosition.y / (float)itemSize);
			else
				movement = Mathf.RoundToInt(item.localPosition.x / (float)itemSize);
		
			// The value is the item's distance from the origin in whole item slots, e.g. y = -300
			// with itemSize 100 gives 3.
			movement = Mathf.Abs(movement);
			onInitializeItem((item.gameObject), index, movement);
		}
	}
}
