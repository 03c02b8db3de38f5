/*
 * Fills a scrolling grid with one MeowBossItem per product, building them over several frames, and
 * forwards each item's click as OnClickEventItem. ShowEventPage restarts the build coroutine. The
 * coroutine clears the old items, adds the new ones one per frame, and then fires the caller's
 * finish callback once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MeowBossEventPage : MonoBehaviour
{
    public Action<MeowBossCtrl.ItemData> OnClickEventItem;

    [SerializeField]
    private Transform m_ItemObjTemp;
    [SerializeField]
    private Transform m_ItemCreateRootTf;
    [SerializeField]
    private UIGrid m_Grid;
    [SerializeField]
    private UIScrollView m_ScrollView;

    private List<MeowBossItem> m_MeowBossItemList;

    Coroutine m_CreateItemCor;

    Action m_FinishCallback;


    public void ShowEventPage(MeowBossCtrl.ItemData[] _ItemDataAry, Action _FinishCallback)
    {
        if (m_MeowBossItemList == null)
        {
            m_MeowBossItemList = new List<MeowBossItem>();
        }

        m_FinishCallback = _FinishCallback;

        if (_ItemDataAry != null)
        {
            // Stopping a running build also drops its pending finish callback, because
            // m_FinishCallback was already replaced above; only the newest caller is notified.
            if (m_CreateItemCor != null) { StopCoroutine(m_CreateItemCor); }
            m_CreateItemCor = StartCoroutine(CreateItemCor(_ItemDataAry));
        }
        else
        {
            // A null array finishes at once and leaves the existing items on screen.
            FinishCallback();
        }
    }

    /// <summary>
    /// 製作Item 會分批提幀執行 
    /// </summary>
    private System.Collections.IEnumerator CreateItemCor(MeowBossCtrl.ItemData[] _ItemDataAry)
    {
        ClearItem();

        // Waits one frame so that the items destroyed by ClearItem, which Unity removes at the end
        // of the frame, are gone before the grid lays out new children.
        yield return null;

        for (int i = 0; i < _ItemDataAry.Length; i++)
        {
            MeowBossItem _ItemUnit = Instantiate(m_ItemObjTemp, m_ItemCreateRootTf).GetComponent<MeowBossItem>();
            _ItemUnit.SetData(_ItemDataAry[i]);
            _ItemUnit.ClickEventProductAction = ClickEventProduct;
            m_MeowBossItemList.Add(_ItemUnit);
            m_Grid.Reposition();
            // One item per frame: 30 products take about 31 frames before the finish callback
            // runs.
            yield return null;
        }

        FinishCallback();
    }

    public void CollectItem(string _sSn)
    {
        if (m_MeowBossItemList != null)
        {
            for (int i = 0; i < m_MeowBossItemList.Count; i++)
            {
                if (m_MeowBossItemList[i] != null)
                {
                    // Only the first item with a matching serial is marked collected.
                    if (m_MeowBossItemList[i].GetSn.Equals(_sSn))
                    {
                        m_MeowBossItemList[i].SetCollect(true);
                        break;
                    }
                }
            }
        }
    }

    public void ClearItem()
    {
        if (m_MeowBossItemList != null)
        {
            for (int i = 0; i < m_MeowBossItemList.Count; i++)
            {
                if (m_MeowBossItemList[i] != null)
                {
                    // Detaching the click handler first keeps an item that is destroyed but still
                    // alive until frame end from calling back into this page.
                    m_MeowBossItemList[i].ClickEventProductAction = null;
                    Destroy(m_MeowBossItemList[i].gameObject);
                }
            }
            m_MeowBossItemList.Clear();

            m_ScrollView.ResetPosition();
        }
    }


    private void FinishCallback()
    {
        if (m_FinishCallback != null)
        {
            m_FinishCallback();
        }

        // Cleared after the call so the callback fires at most once per ShowEventPage.
        m_FinishCallback = null;
    }

    private void ClickEventProduct(MeowBossCtrl.ItemData _Data)
    {
        if (OnClickEventItem != null)
        {
            OnClickEventItem(_Data);
        }
    }
}
