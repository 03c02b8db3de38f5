/*
 * Builds and edits the scrolling list of message rows. GridViewInit instantiates one
 * MessageListItem prefab per entry under m_ItemRoot, passes each row the panel depth, edit state
 * and shared controller, and asks the grid to reposition. RemoveAllListItems destroys the rows it
 * made, and the page window calls the two as a pair to rebuild. ClickEditButton toggles edit mode
 * and relabels the button. It then shows delete buttons top to bottom with a short stagger, or
 * hides them all at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MessageGridListView : MonoBehaviour
{
    public GameObject m_ItemPrefab;
    public UIPanel m_Panel;
    public Transform m_ItemRoot;
    public bool m_isEdit;

    public UISprite m_DelBtnBackground;
    public UILabel m_DelLabel;
    public Transform m_NoMessageLabel;
    public UIGrid m_Grid;

    private GameObject[] m_ItemAry;
    private MailBoxPageCtrl m_Ctrl;
    /// <summary>
    /// Delete-button panels are put one above m_Panel's depth. The value stays -1 when m_Panel is
    /// unset.
    /// </summary>
    private int m_iPanelBase = -1;

    public void SetCtrl(MailBoxPageCtrl _Ctrl)
    {
        m_Ctrl = _Ctrl;
    }

    public void ClickEditButton()
    {
        m_isEdit = !m_isEdit;

        SetDelBtn();

        if(m_isEdit)
        {
            StartCoroutine(DoEditAnimation());
        }
        else
        {
            MessageListItem[] _itemArray = m_ItemRoot.GetComponentsInChildren<MessageListItem>();  
            if(_itemArray.Length > 0)
            {
                for (int i = 0; i < _itemArray.Length; i++)
                {
                    _itemArray[i].DisplayRemoveButton(m_isEdit);
                }
            }
        }
    }

    public void SetDelBtn()
    {
        if (m_DelBtnBackground != null)
        {
            string s = string.Empty;
            if (!m_isEdit)
            {
                s = MultLang.GetText(MultLangSet.Comm, Txt.EDIT);
            }
            else
            {
                s = MultLang.GetText(MultLangSet.Comm, Txt.DONE);
            }
            MultLang.SetLabel(m_DelLabel, s);
        }
    }

    IEnumerator DoEditAnimation()
    {
        MessageListItem[] _itemArray =  m_ItemRoot.GetComponentsInChildren<MessageListItem>();

        if(_itemArray.Length > 1)
        {
            // Sorting top-first makes the reveal run down the screen rather than in hierarchy
            // order.
            SortByPositionY(_itemArray);
        }

        if (_itemArray.Length > 0)
        {
            for (int i = 0; i < _itemArray.Length; i++)
            {
                // There are 0.015 seconds between rows, so 20 rows take about 0.3 seconds to show
                // all their delete buttons.
                yield return new WaitForSeconds(0.015f);
                _itemArray[i].DisplayRemoveButton(m_isEdit);
            }
        }
    }

    /// <summary>
    /// Sorts in place by descending local y, swapping slot i with any later row that sits higher.
    /// E.g. y values 0, -70, 70 become 70, -70, 0 after slot 0, then 70, 0, -70 after slot 1.
    /// </summary>
    void SortByPositionY(MessageListItem[] _itemAry)
    {
        MessageListItem _tmp = null;
        for (int i = 0; i < _itemAry.Length - 1; i++)
        {
            for (int j = i; j < _itemAry.Length; j++)
            {
                if (_itemAry[i].gameObject.transform.localPosition.y < _itemAry[j].gameObject.transform.localPosition.y)
                {
                    _tmp = _itemAry[i];
                    _itemAry[i] = _itemAry[j];
                    _itemAry[j] = _tmp;
                }
            }
        }
    }

    public void RemoveAllListItems()
    {
        if (m_ItemAry != null)
        {
            for (int i = 0; i < m_ItemAry.Length; i++)
            {
                if (m_ItemAry[i] != null)
                {
                    DestroyObject(m_ItemAry[i]);
                }
            }
            m_ItemAry = null;
        }
    }


    public void GridViewInit(List<PlayerMessageListData> _DataList)
    {
        // The empty label shows for null or empty data. A null list is then treated as empty, so
        // no rows are made and m_ItemAry becomes a zero-length array.
        bool isNoMessage = _DataList == null || _DataList.Count == 0;
        m_NoMessageLabel.gameObject.SetActive(isNoMessage);
        if (_DataList == null)
        {
            _DataList = new List<PlayerMessageListData>();
        }

        m_ItemAry = new GameObject[_DataList.Count];
        if (m_Panel != null)
        {
            m_iPanelBase = m_Panel.depth + 1;
        }
        for (int i = 0; i < _DataList.Count; i++)
        {
            GameObject listItem = Instantiate(m_ItemPrefab, m_ItemRoot) as GameObject;           
            listItem.transform.localScale = Vector3.one;
            listItem.GetComponent<MessageListItem>().Init(_DataList[i], m_iPanelBase, m_isEdit, m_Ctrl);
            m_ItemAry[i] = listItem;
        }

        // Lets UIGrid lay out the new rows on its next update instead of leaving them at their
        // instantiated positions.
        m_Grid.repositionNow = true;
    }
}
