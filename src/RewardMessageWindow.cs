/*
 * Popup that fills its title, content and button texts from RewardMessageData, creates one item
 * view per reward JSON from the bundled "Item" resource and runs the data's callback when it
 * closes. Init needs non-null data with a non-null reward list. The collect button and the object
 * being disabled both close it through CloseWindow.
 */
using System;
using System.Collections.Generic;
using Items;
using UnityEngine;

public class RewardMessageWindow : PopUpMessageBaseData
{
    public class RewardMessageData
    {
        public string m_sTitleMsg = string.Empty;
        public string m_sContentMsg = string.Empty;
        public string m_sBtnMsg = string.Empty;
        public List<JSON> m_RewardJsList = null;
        public System.Action m_Callback = null;
    }
    [SerializeField]
    private MultLangBehaviour m_TitleLabel;
    [SerializeField]
    private MultLangBehaviour m_ContentLabel;
    [SerializeField]
    private MultLangBehaviour m_BtnLabel;
    [SerializeField]
    private Transform m_ItemRootTf;
    [SerializeField]
    private UIGrid m_Grid;

    private RewardMessageData m_Data = null;
    public void Init(RewardMessageData _Data)
    {
        SortPanelDepth();
        m_Data = _Data;
        m_TitleLabel.FindLabel("titlecontent").text = _Data.m_sTitleMsg;
        m_ContentLabel.FindLabel("textcontent").text = _Data.m_sContentMsg;
        m_BtnLabel.FindLabel("BtnText").text = _Data.m_sBtnMsg;
        // The template is loaded once; if it is missing, the loop still runs but creates nothing.
        GameObject _Obj = BundleCtrl.Instance.GetResObject("Item") as GameObject;

        for (int i = 0; i < _Data.m_RewardJsList.Count; ++i)
        {
            if (_Obj != null)
            {
                // Scale and position are reset after parenting, so each item starts from a neutral
                // transform before the grid lays it out.
                var _ObjId = GameObject.Instantiate(_Obj, m_ItemRootTf).GetComponent<ItemObjCtrl>();
                if (_ObjId != null)
                {
                    _ObjId.transform.localScale = Vector3.one;
                    _ObjId.transform.localPosition = Vector3.zero;
                    // Each entry's "type" picks the setup: bag_item builds item info from the
                    // nested bag_item object, while coin, gem and ticket use the integer "value".
                    // Any other type leaves the instance unset.
                    string rewardType = m_Data.m_RewardJsList[i].ToString("type");

                    if (rewardType.Equals("bag_item"))
                    {
                        var itemInfo = new Items.ItemInfo(_Data.m_RewardJsList[i].ToJSON("bag_item").ToString("name"), new Items.ItemInfoDynamic(_Data.m_RewardJsList[i].ToJSON("bag_item")));
                        _ObjId.SetItem(itemInfo.m_StaticData, itemInfo.m_DynamicData, ItemObjCtrl.ClickEvent.ShowSideInfo, false);
                    }
                    else if (rewardType.Equals("coin"))
                    {
                        _ObjId.SetSpecialItem(ItemObjCtrl.SpecialItemType.Coin, m_Data.m_RewardJsList[i].ToInt("value"));
                    }
                    else if (rewardType.Equals("gem"))
                    {
                        _ObjId.SetSpecialItem(ItemObjCtrl.SpecialItemType.Gem, m_Data.m_RewardJsList[i].ToInt("value"));
                    }
                    else if (rewardType.Equals("ticket"))
                    {
                        _ObjId.SetSpecialItem(ItemObjCtrl.SpecialItemType.Ticket, m_Data.m_RewardJsList[i].ToInt("value"));
                    }
                }
            }
            // Reposition runs after every entry, so the grid is laid out again each time an item
            // is added.
            m_Grid.Reposition();
        }
    }

    public void ClickCollectBtn()
    {
        CloseWindow();
    }

    private void OnDisable()
    {
        CloseWindow();
    }

    private void CloseWindow()
    {
        ClickXButton();
        // The callback runs after ClickXButton, and only if Init has set data with a callback.
        if (m_Data != null && m_Data.m_Callback != null)
        {
            m_Data.m_Callback();
        }
    }
}
