/*
 * Fills the reward popup from a reward JSON and settles the rewards when it closes. SetData walks
 * every item of every reward entry, reusing pooled ItemObjCtrl cells by position and creating more
 * from the Item resource when the pool runs out. It tallies coin, gem and ticket amounts and sums
 * other items by name. Unused cells are hidden, the grid is laid out, totals go to the in-game
 * player UI in the fish-hunter state, and the scale tween plays. CloseWindow credits coin in the
 * lobby state or refreshes the in-game UI, runs the close callback and hides the window.
 */
using Items;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FH_FishBoat
{
    public class FH_FishBoatRewardWindowCtrl : MonoBehaviour
    {
        /// <summary>
        /// Scale applied to each newly created item cell; reused cells keep their existing scale.
        /// </summary>
        [SerializeField] private float m_fItemScale = 1f;
        [SerializeField] private UIGrid m_Grid;
        [SerializeField] private TweenScale m_TweenScale;

        /// <summary>
        /// Loaded from the bundle the first time a new cell is needed, then reused for later cells.
        /// </summary>
        private GameObject m_ItemPrefab;

        private double m_dGetCoin = 0d;
        private double m_dGetTicket = 0d;
        private double m_dGetGem = 0d;

        /// <summary>
        /// Pool of cells kept across SetData calls; entries past the current item count are hidden
        /// rather than destroyed.
        /// </summary>
        private List<ItemObjCtrl> m_ItemList = new List<ItemObjCtrl>();
        /// <summary>
        /// Non-currency rewards summed by item name; two entries of the same item with amounts 2
        /// and 3 give 5.
        /// </summary>
        private Dictionary<string, int> m_DropItemData = new Dictionary<string, int>();
        /// <summary>
        /// Position of the next cell to fill; SetData resets it to 0 and finishes with the number
        /// of items read.
        /// </summary>
        private int m_iItemCount = -1;

        private Action m_CloseEvent = null;

        /// <summary>
        /// All totals and the drop table are reset first, so each call reflects only this reward.
        /// </summary>
        public void SetData(JSON _JsData, Action _CloseEvent)
        {
            m_dGetCoin = 0d;
            m_dGetTicket = 0d;
            m_dGetGem = 0d;
            m_iItemCount = 0;
            m_CloseEvent = _CloseEvent;
            m_DropItemData.Clear();
            JSON[] tem_RewardData = _JsData.ToArray<JSON>("reward_data_list");
            for (int k = 0; k < tem_RewardData.Length; k++)
            {
                JSON[] tem_ItemJson = tem_RewardData[k].ToArray<JSON>("item_list");

                for (int i = 0; i < tem_ItemJson.Length; ++i)
                {
                    ItemInfo tem_ItemInfo = new ItemInfo(tem_ItemJson[i].ToString("named"), new ItemInfoDynamic(tem_ItemJson[i]));
                    // A cell already exists at this position, so it is reused and reactivated.
                    if (m_iItemCount < m_ItemList.Count)
                    {
                        if (!m_ItemList[m_iItemCount].gameObject.activeSelf)
                        {
                            m_ItemList[m_iItemCount].gameObject.SetActive(true);
                        }
                        // Coin, Gem and Ticket map by name onto SpecialItemType members and add to
                        // their totals; Coin entries of 100 and 50 give m_dGetCoin 150.
                        if (tem_ItemInfo.m_sItemName == "Coin" || tem_ItemInfo.m_sItemName == "Gem" || tem_ItemInfo.m_sItemName == "Ticket")
                        {
                            ItemObjCtrl.SpecialItemType tem_type = (ItemObjCtrl.SpecialItemType)Enum.Parse(typeof(ItemObjCtrl.SpecialItemType), tem_ItemInfo.m_sItemName);
                            m_ItemList[m_iItemCount].SetSpecialItem(tem_type, tem_ItemInfo.m_DynamicData.Amount);
                            if (tem_ItemInfo.m_sItemName == "Coin")
                            {
                                m_dGetCoin += tem_ItemInfo.m_DynamicData.Amount;
                            }
                            else if (tem_ItemInfo.m_sItemName == "Gem")
                            {
                                m_dGetGem += tem_ItemInfo.m_DynamicData.Amount;
                            }
                            else
                            {
                                m_dGetTicket += tem_ItemInfo.m_DynamicData.Amount;
                            }
                        }
                        else
                        {
                            m_ItemList[m_iItemCount].SetItem(tem_ItemInfo.m_StaticData, tem_ItemInfo.m_DynamicData, ItemObjCtrl.ClickEvent.ShowPopUpHint);
                            if (m_DropItemData.ContainsKey(tem_ItemInfo.m_sItemName))
                            {
                                m_DropItemData[tem_ItemInfo.m_sItemName] += tem_ItemInfo.m_DynamicData.Amount;
                            }
                            else
                            {
                                m_DropItemData.Add(tem_ItemInfo.m_sItemName, tem_ItemInfo.m_DynamicData.Amount);
                            }
                        }
                    }
                    else
                    {
                        // The pool is exhausted, so a new cell is created under the grid at local
                        // zero; Reposition places it afterwards.
                        if (m_ItemPrefab == null)
                        {
                            m_ItemPrefab = BundleCtrl.Instance.GetResObject("Item") as GameObject;
                        }

                        if (m_ItemPrefab != null)
                        {
                            ItemObjCtrl tem_ItemObj = Instantiate(m_ItemPrefab, m_Grid.transform).GetComponent<ItemObjCtrl>();
                            tem_ItemObj.transform.localScale = Vector3.one * m_fItemScale;
                            tem_ItemObj.transform.localPosition = Vector3.zero;
                            if (!tem_ItemObj.gameObject.activeSelf)
                            {
                                tem_ItemObj.gameObject.SetActive(true);
                            }
                            m_ItemList.Add(tem_ItemObj);
                            if (tem_ItemInfo.m_sItemName == "Coin" || tem_ItemInfo.m_sItemName == "Gem" || tem_ItemInfo.m_sItemName == "Ticket")
                            {
                                ItemObjCtrl.SpecialItemType tem_type = (ItemObjCtrl.SpecialItemType)Enum.Parse(typeof(ItemObjCtrl.SpecialItemType), tem_ItemInfo.m_sItemName);
                                tem_ItemObj.SetSpecialItem(tem_type, tem_ItemInfo.m_DynamicData.Amount);
                                if (tem_ItemInfo.m_sItemName == "Coin")
                                {
                                    m_dGetCoin += tem_ItemInfo.m_DynamicData.Amount;
                                }
                                else if (tem_ItemInfo.m_sItemName == "Gem")
                                {
                                    m_dGetGem += tem_ItemInfo.m_DynamicData.Amount;
                                }
                                else
                                {
                                    m_dGetTicket += tem_ItemInfo.m_DynamicData.Amount;
                                }
                            }
                            else
                            {
                                tem_ItemObj.SetItem(tem_ItemInfo.m_StaticData, tem_ItemInfo.m_DynamicData, ItemObjCtrl.ClickEvent.ShowPopUpHint);
                                if (m_DropItemData.ContainsKey(tem_ItemInfo.m_sItemName))
                                {
                                    m_DropItemData[tem_ItemInfo.m_sItemName] += tem_ItemInfo.m_DynamicData.Amount;
                                }
                                else
                                {
                                    m_DropItemData.Add(tem_ItemInfo.m_sItemName, tem_ItemInfo.m_DynamicData.Amount);
                                }
                            }
                        }
                    }
                    // Counts every item read, so the loop below hides only cells beyond this
                    // reward's items.
                    m_iItemCount++;
                }
            }

            for (int i = m_iItemCount; i < m_ItemList.Count; i++)
            {
                if (m_ItemList[i].gameObject.activeSelf)
                {
                    m_ItemList[i].gameObject.SetActive(false);
                }
            }

            m_Grid.Reposition();
            // In the fish-hunter game state with the lobby logic present, the coin, gem and drop
            // totals are passed to the player UI now, and ReFlashData is called when the window
            // closes.
            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER && JallaNia.GameLogic_Lobby.Instance != null)
            {
                JallaNia.PlayerUIManager.Instance.SetReFlashData(m_dGetCoin, m_dGetGem, m_DropItemData);
            }
            ShowWindow();
        }

        /// <summary>
        /// Settles rewards by state. In the fish-hunter lobby, the coin total is added to the
        /// user's coin count and to the top bar; in the fish-hunter game, the player UI is
        /// refreshed. The callback runs before the window hides.
        /// </summary>
        public void CloseWindow()
        {
            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_LOBBY)
            {
                if (m_dGetCoin > 0)
                {
                    UserData.Instance.m_dCoinNum += m_dGetCoin;
                    if (MonoSingleton<TopBarMainRoot> .Instance != null)
                    {
                        MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBankWithPlusValue(m_dGetCoin, true);
                    }
                }
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER && JallaNia.GameLogic_Lobby.Instance != null)
            {
                JallaNia.PlayerUIManager.Instance.ReFlashData();
            }
            

            if (m_CloseEvent != null)
            {
                m_CloseEvent();
            }
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Rewinds the scale tween and enables it so the open animation replays on each SetData.
        /// </summary>
        private void ShowWindow()
        {
            m_TweenScale.ResetToBeginning(true);
            m_TweenScale.enabled = true;
        }

        /// <summary>
        /// Drops the close callback reference when the window is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (m_CloseEvent != null)
            {
                m_CloseEvent = null;
            }
        }
    }
}
