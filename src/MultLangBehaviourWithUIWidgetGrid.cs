/*
 * Extends MultLangBehaviour for per-language objects that carry a UIWidgetGrid: after a label
 * string is set, the grid on the current language's entry re-runs its sizing.
 */
using UnityEngine;
using System.Collections.Generic;

// 使用MultLang時，Label或Sprite有兩個以上有用到UIWidgetGrid且兩個以上的陣列大小不一樣時
// 有使用到此功能的表格直接客製處理
public class MultLangBehaviourWithUIWidgetGrid : MultLangBehaviour
{
	/// <summary>
	/// Filled in Awake in parallel with m_ObjList, holding null where an entry has no UIWidgetGrid.
	/// </summary>
	private List<UIWidgetGrid> m_UIWidgetGridList = new List<UIWidgetGrid>();
	
	void Awake()
	{
		List<GameObject> objList = m_ObjList;
		for (int i = 0; i < objList.Count; i++)
		{
			m_UIWidgetGridList.Add(objList[i].GetComponent<UIWidgetGrid>());
		}
	}

	/// <summary>
	/// Hides the base method rather than overriding it, so calls made through a MultLangBehaviour
	/// reference skip InitSize.
	/// </summary>
	public new void SetLabelString(string strMultLangID, string strContexts) 
	{
		base.SetLabelString(strMultLangID, strContexts);

		InitSize();
	}

	public new void SetLabelStringFormat(string strMultLangID, params string[] strContexts) 
	{
		base.SetLabelStringFormat(strMultLangID, strContexts);
		
		InitSize();
	}
	
	public void InitSize()
	{
		// 使用MultLang時，Label或Sprite有兩個以上有用到UIWidgetGrid且兩個以上的陣列大小不一樣時
		// 有使用到此功能的表格直接客製處理
		
		int langID = (int)MultLang.NowLangType;
		
		// Uses the raw language index with no fallback to entry 0; a missing grid is logged as an
		// error.
		if (langID < m_UIWidgetGridList.Count && m_UIWidgetGridList[langID] != null)
		{
			m_UIWidgetGridList[langID].InitSize();
		}
		else
		{
			Debug.LogError("MultLangBehaviourAndUIWidgetGrid m_UIWidgetGridList.Count: " + m_UIWidgetGridList.Count);
		}
	}
}
