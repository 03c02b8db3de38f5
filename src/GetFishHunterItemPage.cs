/*
 * Shows a popup of received items as icons. InitUI builds the icons, shows the backdrop and UI
 * root, hides the loading block and plays the opening sound. The confirm button plays the root
 * tween in reverse, waits for its duration and then closes the page. On destroy the page runs the
 * optional close callback and, unless InitUI was told otherwise, advances PurchaseManager to its
 * next state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GetFishHunterItemPage : PopUpMessageBase
{
    public TweenScale UIRootTweener;

    public Transform m_itemIconCenterTrans;//Item group

    Action m_CloseEvent;

    /// <summary>
    /// Defaults to true, so the purchase flow advances on destroy unless InitUI is passed false.
    /// </summary>
    bool m_bPurchaseNextState = true;

    private void OnDestroy()
    {
        if (m_CloseEvent != null)
        {
            m_CloseEvent();
        }

        // This runs after the close callback, so the callback sees the purchase state from before
        // it advances.
        if (m_bPurchaseNextState)
        {
            PurchaseManager.GoNextState();
        }
    }

    public void InitUI(string _purchaseEvent, List<Items.ItemInfo> _itemData,bool _bNextState =true)
    {
        m_bPurchaseNextState = _bNextState;
        InitItemIcon(_itemData);
        ShowBlackScreenBlock(true);
        ShowUIRoot(true);
        
        ShowLoadingScreenBlock(false);

        StartSound();
    }

    public void SetCloseEvent(Action _CloseEvent)
    {
        m_CloseEvent = _CloseEvent;
    }

    public void OnButtonClick()
    {
        StartCoroutine(WaitToDestroy(UIRootTweener.duration));
    }

    private void InitItemIcon(List<Items.ItemInfo> _itemData)
    {
        // A null or empty list adds no icons, but the popup is still shown.
        if (_itemData == null||_itemData.Count ==0)
        {
            return;
        }

        
        // One prefab is loaded and cloned for each item under the centre transform, at 1.1 scale
        // and the local origin.
        GameObject itemIcon = BundleCtrl.Instance.GetResObject("Item") as GameObject;
        for (int i =0;i < _itemData.Count;i++)
        {
            Items.ItemObjCtrl itemRow = GameObject.Instantiate(itemIcon,m_itemIconCenterTrans).GetComponent<Items.ItemObjCtrl>();
            itemRow.transform.localScale = Vector3.one * 1.1f;
            itemRow.transform.localPosition = Vector3.zero;
            
            // Currency items are matched by name, and Enum.Parse needs SpecialItemType to hold
            // members with exactly these names.
            if ((_itemData[i].m_sItemName == "Coin") || (_itemData[i].m_sItemName == "Gem") || (_itemData[i].m_sItemName == "Ticket"))
            {
                Items.ItemObjCtrl.SpecialItemType spacialItemEnum = (Items.ItemObjCtrl.SpecialItemType)Enum.Parse(typeof(Items.ItemObjCtrl.SpecialItemType), _itemData[i].m_sItemName);
                itemRow.SetSpecialItem(spacialItemEnum, _itemData[i].m_DynamicData.Amount);
            }
            else
            {
                // Other items get their static and dynamic data and no click action.
                itemRow.SetItem(_itemData[i].m_StaticData, _itemData[i].m_DynamicData, Items.ItemObjCtrl.ClickEvent.DoNothing);
            }
        }

        UIGrid uiGrid = m_itemIconCenterTrans.GetComponent<UIGrid>();
        if (uiGrid != null)
        {
            // The grid is laid out once after every icon is added, which spreads out the icons
            // that were all placed at the origin.
            uiGrid.Reposition();
        }
    }

    private IEnumerator WaitToDestroy(float waitSeconds)
    {
        UIRootTweener.PlayReverse();
        yield return new WaitForSeconds(waitSeconds);

        this.ClickXButton(null);
    }
    
    
}
