/*
 * Builds the gift box list from GiftBoxData. GridViewInit cancels any build in progress and starts
 * a coroutine that destroys the previous items and creates one GiftListItem per entry, a few per
 * frame. The coroutine then repositions the grid a frame later and shows the empty label when
 * there are no entries. The created items are kept in m_GiftListItemAry, which CollectGiftItem
 * searches to pass a collect reply to the matching item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GiftBoxGridListView : MonoBehaviour
{
    [SerializeField]
    private GameObject m_Item;
    [SerializeField]
    private Transform m_ItemRoot;
    [SerializeField]
    private UIGrid m_Grid;
    [SerializeField]
    private GiftBoxPageWindow m_MainWindow;

    //------
    private GiftListItem[] m_GiftListItemAry;
    [SerializeField]
    private Transform m_NoItemLabel;
    [SerializeField]
    private int m_iCreateItemCountAtOnceFrame = 7;

    /// <summary>
    /// 增加每一個物件
    /// </summary>
    /// <param name="_DataList"> 方塊物件的資料 </param>
    public void GridViewInit(List<GiftBoxPageCtrl.GiftBoxData> _DataList)
    {
        if (_DataList == null)
        {
            // A null list only shows the empty label; items from an earlier build are left in
            // place.
            Debug.LogError("[GiftBox] Gift Box Data List is Null!!!");
            m_NoItemLabel.gameObject.SetActive(true);
            return;
        }

        // Stopping here also drops a pending WaitForReposition from an earlier build.
        StopAllCoroutines();
        StartCoroutine(CreateItem(_DataList));
    }

    private IEnumerator CreateItem(List<GiftBoxPageCtrl.GiftBoxData> _DataList)
    {
        RemoveAll();
        m_Grid.Reposition();
        m_GiftListItemAry = null;

        m_GiftListItemAry = new GiftListItem[_DataList.Count];
        GameObject _GO = null;

        for (int i = 0; i < _DataList.Count; ++i)
        {
            // 一個Frame建立個數
            if (i % m_iCreateItemCountAtOnceFrame == 0)
            {
                // With the default of 7 this yields before items 0, 7, 14 and so on, so 15 entries
                // are spread over three frames.
                yield return new WaitForEndOfFrame();
            }
            _GO = Instantiate(m_Item, m_ItemRoot);
            _GO.transform.localScale = Vector3.one;
            m_GiftListItemAry[i] = _GO.GetComponent<GiftListItem>();
            // Each item gets its data and the main window it reports to.
            m_GiftListItemAry[i].Root(_DataList[i] , m_MainWindow);
        }

        // Repositioning waits one more frame so the grid lays out after the new items exist.
        StartCoroutine(WaitForReposition());
        m_NoItemLabel.gameObject.SetActive(_DataList.Count <= 0);
    }

    /// <summary>
    /// 可手動更改資料(未檢查文件)
    /// </summary>
    /// <param name="_CollectData"></param>
    public void CollectGiftItem(GiftBoxPageCtrl.CollectGiftData _CollectData)
    {
        if (m_GiftListItemAry == null)
        {
            Debug.LogError("[GiftBox] Collect fail , Gift Box Data List is Null!!!");
            return;
        }

        for (int i = 0; i < m_GiftListItemAry.Length; ++i)
        {
            // Every item whose gift ID matches receives the reply, not just the first.
            if (m_GiftListItemAry[i].Data.sGiftID == _CollectData.sGiftID)
            {
                m_GiftListItemAry[i].CollectAction(_CollectData);
            }
        }
    }

    private void RemoveAll()
    {
        if (m_GiftListItemAry != null)
        {
            for (int i = 0; i < m_GiftListItemAry.Length; ++i)
            {
                if (m_GiftListItemAry[i] != null)
                {
                    Destroy(m_GiftListItemAry[i].gameObject);
                }
            }
        }
    }

    IEnumerator WaitForReposition()
    {
        yield return new WaitForEndOfFrame();
        m_Grid.Reposition();
    }
}
