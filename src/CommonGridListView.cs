using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid list built from data: one copy of m_ItemPrefab per appended entry under m_Grid, set up by
/// InitData, inside the scroll view on m_MaskPanel. m_NoItemMessage shows while the list is empty.
/// </summary>
public class CommonGridListView<TItem, TData> : MonoBehaviour where TItem : Component
{
    public UIPanel m_MaskPanel;
    public UIScrollView m_DragPanel;
    public UIGrid m_Grid;
    public GameObject m_ItemPrefab;
    public GameObject m_NoItemMessage;

    protected List<TItem> m_ItemList = new List<TItem>();
    protected int m_iShowItemNum;

    /// <summary>How many entries fit in the view at once.</summary>
    protected void SetShowItemNum(int _iNum)
    {
        m_iShowItemNum = _iNum;
    }

    public void GridViewInit(IList<TData> _dataList)
    {
        RemoveAllListItems();
        if (_dataList == null)
        {
            return;
        }
        for (int i = 0; i < _dataList.Count; i++)
        {
            AppendListItem(_dataList[i], i);
        }
    }

    public TItem AppendListItem(TData _data, int _iIndex)
    {
        Transform parent = m_Grid != null ? m_Grid.transform : transform;
        GameObject newObj = Object.Instantiate(m_ItemPrefab, parent);
        newObj.name = m_ItemPrefab.name + "_" + _iIndex;
        TItem item = InitData(newObj, _data);
        if (item == null)
        {
            Object.Destroy(newObj);
            return null;
        }
        UIListItemCommon listItem = item as UIListItemCommon;
        if (listItem != null)
        {
            listItem.m_iListIndex = _iIndex;
        }
        m_ItemList.Add(item);
        if (m_Grid != null)
        {
            m_Grid.Reposition();
        }
        return item;
    }

    public void RemoveAllListItems()
    {
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            if (m_ItemList[i] != null)
            {
                m_ItemList[i].gameObject.SetActive(false);
                Object.Destroy(m_ItemList[i].gameObject);
            }
        }
        m_ItemList.Clear();
        if (m_DragPanel != null)
        {
            m_DragPanel.ResetPosition();
        }
    }

    public int GetLastItemsCounter()
    {
        return m_ItemList.Count;
    }

    public void CheckNoItemMessage()
    {
        if (m_NoItemMessage != null)
        {
            m_NoItemMessage.SetActive(m_ItemList.Count == 0);
        }
    }

    /// <summary>Sets up a new copy for its data; null drops the copy.</summary>
    protected virtual TItem InitData(GameObject newObj, TData data)
    {
        return newObj.GetComponent<TItem>();
    }
}
