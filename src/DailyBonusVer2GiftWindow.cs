/*
 * Shows queued gift entries one at a time. Each entry's JSON items either fill the coin, gem and
 * ticket labels or become item objects laid out in a grid. The collect button advances to the next
 * entry, and an empty queue closes the window through ClickXButton. On destroy, the close callback
 * runs once and the coins gathered across all entries are credited to the top bar in one call.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Items;

public class DailyBonusVer2GiftWindow : PopUpMessageBase
{
    [SerializeField]
    private UIGrid m_Grid;
    [SerializeField]
    private TweenScale m_TweenScale;
    [SerializeField]
    private GameObject[] m_GiftTypeGobj;
    [SerializeField]
    private UILabel m_TicketLabel;
    [SerializeField]
    private UILabel m_GemLabel;
    [SerializeField]
    private UILabel m_CoinLabel;

    bool m_bHaveCoin = false;
    private double m_dGetCoin = 0;
    private double m_dTotalGetCoin = 0;

    private List<DailyBonusVer2MessageWindow.GiftData> m_DataList;

    public void InitUI(List<DailyBonusVer2MessageWindow.GiftData> _GiftDataList ,Action CloseEvent = null )
    {
        // Stored before the empty check, so OnDestroy can still run it when the window closes at
        // once.
        m_CloseEvent = CloseEvent;
        
        if (_GiftDataList == null || _GiftDataList.Count <= 0)
        {
            ClickXButton();
            return;
        }
        m_DataList = _GiftDataList;
        ShowNext();
    }

    /// <summary>
    /// Takes the head of the list and removes it, so the caller's list is consumed in place.
    /// </summary>
    private void ShowNext()
    {
        if(m_DataList.Count > 0)
        {
            DailyBonusVer2MessageWindow.GiftData m_Data = m_DataList[0];
            m_DataList.RemoveAt(0);
            ShowSingleGiftData(m_Data);
            return;
        }
        ClickXButton();
    }

    void CleanUI()
    {
        // Destroys the previous entry's item objects and hides the three currency rows. Clearing
        // ItemInfoList is needed, because otherwise InitGiftItem would rebuild earlier entries'
        // items as well.
        if (m_ItemObjList != null && m_ItemObjList.Count > 0)
        {
            for (int i = 0; i < m_ItemObjList.Count; i++)
            {
                Destroy(m_ItemObjList[i].gameObject);
            }
        }
        m_ItemObjList.Clear();
        ItemInfoList.Clear();
        m_CoinLabel.transform.parent.gameObject.SetActive(false);
        m_GemLabel.transform.parent.gameObject.SetActive(false);
        m_TicketLabel.transform.parent.gameObject.SetActive(false);
    }
    List<Items.ItemInfo> ItemInfoList = new List<Items.ItemInfo>();

    void ShowSingleGiftData(DailyBonusVer2MessageWindow.GiftData _Data)
    {
        // A null entry, or one with no JSON items, returns without changing what is on screen.
        if (_Data == null)
        {
            return;
        }
        if (_Data.m_GiftDataJsAry == null || _Data.m_GiftDataJsAry.Length == 0)
        {
            return;
        }

        CleanUI();

        ChangeShowType((int)_Data.m_Type);
        JSON _js = null;
        for (int i = 0; i < _Data.m_GiftDataJsAry.Length; i++)
        {
            _js = null;
            _js = _Data.m_GiftDataJsAry[i];
            if (_js.ToString("type") == "coin")
            {
                m_CoinLabel.transform.parent.gameObject.SetActive(true);
                // The label shows this item's amount, while the total adds up every coin item
                // across all entries. Two coin items of 100 and 50 show "50" but add 150.
                m_dGetCoin = _js.ToDouble("value");
                m_dTotalGetCoin+= m_dGetCoin;
                m_CoinLabel.text = m_dGetCoin.ToString("N0");
                m_bHaveCoin = true;
            }
            else if (_js.ToString("type") == "gem")
            {
                m_GemLabel.transform.parent.gameObject.SetActive(true);
                m_GemLabel.text = _js.ToDouble("value").ToString("N0");
            }
            else if (_js.ToString("type") == "ticket")
            {
                m_TicketLabel.transform.parent.gameObject.SetActive(true);
                m_TicketLabel.text = _js.ToDouble("value").ToString("N0");
            }
            else if (_js.ToString("type") == "bag_item")
            {
                JSON _item = _js.ToJSON("bag_item");
                // Bag items are only collected here; InitGiftItem builds their objects after the
                // loop.
                ItemInfoList.Add(new ItemInfo(_item.ToString("name"), new ItemInfoDynamic(_item)));
            }
        }
        InitGiftItem();
        StartCoroutine(InitSet());
    }

    private System.Action m_CloseEvent;
    void OnDestroy()
    {
        // Nulled after it runs so it cannot fire twice. Coins are credited only if at least one
        // coin item was seen.
        if (m_CloseEvent != null)
        {
            m_CloseEvent();
            m_CloseEvent = null;
        }
        if (m_bHaveCoin)
        {
            UpdateCoin();
        }
    }

    void ChangeShowType(int iShowIndex)
    {
        // Activates only the panel at the given index. An index at or past the array length hides
        // every panel; for example, index 2 with two panels hides both.
        if (iShowIndex < m_GiftTypeGobj.Length)
        {
            for (int i = 0; i < m_GiftTypeGobj.Length; i++)
            {
                if (i == iShowIndex)
                {
                    m_GiftTypeGobj[i].SetActive(true);
                }
                else
                {
                    m_GiftTypeGobj[i].SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < m_GiftTypeGobj.Length; i++)
            {
                m_GiftTypeGobj[i].SetActive(false);
            }
        }

    }
    IEnumerator InitSet()
    {

        StartSound();
        m_TweenScale.ResetToBeginning();
        m_TweenScale.enabled = true;
        m_TweenScale.PlayForward();
        // Waits until the end of the frame before repositioning the grid that the new items were
        // added to.
        yield return new WaitForEndOfFrame();
        m_Grid.Reposition();
    }

    List<ItemObjCtrl> m_ItemObjList = new List<ItemObjCtrl>();
    void InitGiftItem()
    {
        if (ItemInfoList == null || ItemInfoList.Count <= 0)
        {
            return;
        }
        // If the "Item" prefab cannot be loaded, no item objects are created. Each instance is
        // parented to the grid, has its scale and position reset, and opens a hint popup when
        // clicked.
        GameObject ColorPatternObj = BundleCtrl.Instance.GetResObject("Item") as GameObject;
        if (ColorPatternObj != null)
        {
            for (int i = 0; i < ItemInfoList.Count; i++)
            {
                ItemObjCtrl itemCtrl = GameObject.Instantiate(ColorPatternObj, m_Grid.transform).GetComponent<ItemObjCtrl>();
                itemCtrl.transform.localScale = Vector3.one;
                itemCtrl.transform.localPosition = Vector3.zero;
                itemCtrl.SetItem(ItemInfoList[i].m_StaticData, ItemInfoList[i].m_DynamicData, ItemObjCtrl.ClickEvent.ShowPopUpHint);
                m_ItemObjList.Add(itemCtrl);
            }
        }
    }

    void UpdateCoin()
    {
        // Coins are credited only when a top bar instance exists.
        if (TopBarMainRoot.MonoRef != null)
        {
            TopBarMainRoot.MonoRef.UpdateCoinBankWithPlusValue(m_dTotalGetCoin, true);
        }
    }

    public void ClickCollectBtn()
    {
        ShowNext();
    }
}
