/*
 * Lists MeowBoss items in a scrolling grid and passes item clicks, make-product clicks and error
 * codes to whoever sets the public Action fields. ShowStoragePage stores the make-product info and
 * a finish callback, then rebuilds the list one item per frame in a coroutine. FinishCallback runs
 * the stored callback and clears it. AddItem and RemoveItemBySn change the list one item at a
 * time. OnClickMakeProductBtn checks the m_Data limits before raising OnError or
 * OnClickCreateProductBtn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MeowBossStoragePage : MonoBehaviour
{
    [Tooltip("商品物件")]
    [SerializeField]
    private Transform m_ItemObjTemp;
    [Tooltip("商品物件建立Root")]
    [SerializeField]
    private Transform m_ItemCreateRootTf;
    [Tooltip("Grid")]
    [SerializeField]
    private UIGrid m_Grid;
    [Tooltip("ScrollView")]
    [SerializeField]
    private UIScrollView m_ScrollView;

    /// <summary>
    /// 點擊店內物品
    /// </summary>
    public Action<MeowBossCtrl.ItemData, double> OnClickStorageItem;
    /// <summary>
    /// 點擊製造物品
    /// </summary>
    public Action<MeowBossCtrl.MakeItemInfoData> OnClickCreateProductBtn;
    /// <summary>
    /// 發生錯誤
    /// </summary>
    public Action<int, Action> OnError;

    /// <summary>
    /// Holds the running build so a new ShowStoragePage call can stop it; FinishCallback sets it
    /// back to null.
    /// </summary>
    private Coroutine m_CreateItemCor = null;
    /// <summary>
    /// Make-product limits read by OnClickMakeProductBtn; set by ShowStoragePage or SetCreateInfo.
    /// </summary>
    MeowBossCtrl.CreateProductInfo m_Data;
    private Action m_FinishCallback;

    /// <summary>
    /// Tracks the created items; its Count is compared with m_iMaxProduct when the make button is
    /// pressed.
    /// </summary>
    private List<MeowBossItem> m_MeowBossItemList = new List<MeowBossItem>();

    /// <summary>
    /// 顯示店內面板
    /// </summary>
    /// <param name="_Data"></param>
    /// <param name="_ItemDataAry"></param>
    /// <param name="_FinishCallback"></param>
    public void ShowStoragePage(MeowBossCtrl.CreateProductInfo _Data, MeowBossCtrl.ItemData[] _ItemDataAry, Action _FinishCallback)
    {
        m_Data = _Data;

        if (m_MeowBossItemList == null)
        {
            m_MeowBossItemList = new List<MeowBossItem>();
        }
        m_FinishCallback = _FinishCallback;
        // A null array skips the rebuild and calls the finish callback at once, leaving the
        // current items in place.
        if (_ItemDataAry != null)
        {
            // A stopped build never reaches its own FinishCallback; the callback stored just above
            // runs when the new build completes.
            if (m_CreateItemCor != null)
            {
                StopCoroutine(m_CreateItemCor);
            }
            m_CreateItemCor = StartCoroutine(CreateItemCor(_ItemDataAry));
        }
        else
        {
            FinishCallback();
        }
    }

    /// <summary>
    /// 創建物品
    /// </summary>
    /// <param name="_ItemDataAry"></param>
    private IEnumerator CreateItemCor(MeowBossCtrl.ItemData[] _ItemDataAry)
    {
        ClearItem();
        // Old items are destroyed and the list is emptied first; waiting one frame lets Unity
        // remove the destroyed objects before new ones are laid out.
        yield return null;

        for (int i = 0; i < _ItemDataAry.Length; i++)
        {
            MeowBossItem _ItemUnit = Instantiate(m_ItemObjTemp, m_ItemCreateRootTf).GetComponent<MeowBossItem>();
            _ItemUnit.SetData(_ItemDataAry[i]);
            _ItemUnit.ClickMyProductAction = ClickStorageProduct;

            m_MeowBossItemList.Add(_ItemUnit);
            m_Grid.Reposition();
            // The grid is repositioned after each add, followed by a one-frame yield, so N items
            // take about N frames and appear one by one.
            yield return null;
        }

        FinishCallback();
    }

    /// <summary>
    /// 增加1筆物品資訊
    /// </summary>
    /// <param name="_Data"></param>
    public void AddItem(MeowBossCtrl.ItemData _Data)
    {
        // Same wiring as the coroutine, done at once for a single item.
        MeowBossItem _ItemUnit = Instantiate(m_ItemObjTemp, m_ItemCreateRootTf).GetComponent<MeowBossItem>();
        _ItemUnit.SetData(_Data);
        _ItemUnit.ClickMyProductAction = ClickStorageProduct;
        m_MeowBossItemList.Add(_ItemUnit);
        m_Grid.Reposition();
    }

    /// <summary>
    /// 移除該筆物品資訊
    /// </summary>
    /// <param name="_sSn"></param>
    public void RemoveItemBySn(string _sSn)
    {
        if (m_MeowBossItemList != null)
        {
            for (int i = 0; i < m_MeowBossItemList.Count; i++)
            {
                // Only the first item whose GetSn matches is removed, and the loop stops right
                // after RemoveAt shifts the indices.
                if (m_MeowBossItemList[i] != null
                    && m_MeowBossItemList[i].GetSn.Equals(_sSn))
                {
                    MeowBossItem _meowBossItem = m_MeowBossItemList[i];
                    // The item leaves the list at once so Count drops immediately; destruction and
                    // the grid update happen in the coroutine.
                    m_MeowBossItemList.RemoveAt(i);
                    StartCoroutine(RemoveItem(_meowBossItem));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 移除物品
    /// </summary>
    /// <param name="_Item"></param>
    private IEnumerator RemoveItem(MeowBossItem _Item)
    {
        if (_Item != null && _Item.gameObject != null)
        {
            // Clearing the action keeps clicks from reaching ClickStorageProduct before the object
            // is gone.
            _Item.ClickMyProductAction = null;
            Destroy(_Item.gameObject);
        }

        // The reposition waits one frame so the destroyed object is no longer among the grid's
        // children.
        yield return null;
        m_Grid.Reposition();
    }


    /// <summary>
    /// 設置製造物資料
    /// </summary>
    /// <param name="_Data"></param>
    public void SetCreateInfo(MeowBossCtrl.CreateProductInfo _Data)
    {
        m_Data = _Data;
    }

    /// <summary>
    /// 清空物品資訊
    /// </summary>
    public void ClearItem()
    {
        if (m_MeowBossItemList != null)
        {
            for (int i = 0; i < m_MeowBossItemList.Count; i++)
            {
                Destroy(m_MeowBossItemList[i].gameObject);
            }
            m_MeowBossItemList.Clear();
            // Scrolls back to the start once the list is empty.
            m_ScrollView.ResetPosition();
        }
    }

    /// <summary>
    /// 點擊店內商品
    /// </summary>
    /// <param name="_Data"></param>
    /// <param name="_dLeftTime"></param>
    private void ClickStorageProduct(MeowBossCtrl.ItemData _Data, double _dLeftTime)
    {
        if (OnClickStorageItem != null)
        {
            OnClickStorageItem.Invoke(_Data, _dLeftTime);
        }
    }

    /// <summary>
    /// 完成
    /// </summary>
    private void FinishCallback()
    {
        m_CreateItemCor = null;
        if (m_FinishCallback != null)
        {
            m_FinishCallback.Invoke();
        }
        // Cleared after the call so a later FinishCallback does not run the same callback again.
        m_FinishCallback = null;
    }


    /// <summary>
    /// 按下製造物品按鈕
    /// </summary>
    public void OnClickMakeProductBtn()
    {
        // Checks run in order and the first failure wins, so a VIP level below m_iVipLimit gives
        // 451 even when the list is also full; 0 means nothing failed.
        int _iErrorCode = 0;

        if (UserData.Instance.m_iVIPLv < m_Data.m_iVipLimit)
        {
            _iErrorCode = 451;
        }
        else if (m_MeowBossItemList.Count >= m_Data.m_iMaxProduct)
        {
            // A list at or above m_iMaxProduct and a disabled make option both give 453.
            _iErrorCode = 453;
        }
        else if (m_Data.m_isReachDailyLimit)
        {
            _iErrorCode = 800;
        }
        else if (m_Data.m_isReachMonthlyLimit)
        {
            _iErrorCode = 801;
        }
        else if (!m_Data.m_isEnable)
        {
            _iErrorCode = 453;
        }

        if (_iErrorCode != 0 && OnError != null)
        {
            // OnError gets a null Action as its second argument.
            OnError.Invoke(_iErrorCode, null);
        }
        else if (OnClickCreateProductBtn != null)
        {
            OnClickCreateProductBtn.Invoke(m_Data.m_MakeItemInfoData);
        }
    }
}
