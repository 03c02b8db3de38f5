/*
 * Keeps a fixed pool of winner rows under a grid and refills them from a JSON winner list. Awake
 * creates m_MaxPlayer copies of the row prefab and stores their LuckyWinnerItem components in
 * creation order. SetData then walks that pool by index: slots past the end of the received list
 * are hidden, and the rest get fresh data. Finally it asks the grid to lay the rows out again.
 * Awake must run before SetData, because the pool list is created there.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace GameCenter
{
    public class LuckyWinnerUpdater : MonoBehaviour
    {

        [Header("【Object Reference】")]
        [Tooltip("一筆歷史記錄")]
        public GameObject m_PlayerItem;
        [Tooltip("歷史紀錄要產在哪一個物件下")]
        public UIGrid m_playerListGrid;
        [Tooltip("沒有任何紀錄的顯示")]
        public GameObject m_HaveNoDataGO;

        // 歷史記錄項目控制器列表
        List<LuckyWinnerItem> m_PlayerGOList;



        [Header("【Parameter Setting】")]
        /// <summary>
        /// 最大"最近的獲勝紀錄"
        /// </summary>
        public int m_MaxPlayer = 5;


        private void Awake()
        {
            // The "no data" display starts visible. SetData only ever turns it off, and only when
            // a list with at least one entry arrives.
            m_HaveNoDataGO.SetActive(true);

            m_PlayerGOList = new List<LuckyWinnerItem>();
            // 先生成最大"最近的中獎人"
            for (int i = 0; i < m_MaxPlayer; i++)
            {
                GameObject go = Instantiate(m_PlayerItem);
                // The parent is assigned directly, so the next two lines reset local position and
                // scale to lay the row out cleanly under the grid.
                go.transform.parent = m_playerListGrid.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                // Pool index i is the i-th row created. SetData relies on this order to pair list
                // entry i with slot i.
                m_PlayerGOList.Add(go.GetComponent<LuckyWinnerItem>());
            }
        }

        /// <summary>
        /// 設置資料 - 為收到的中獎者資料塞入對應位置的資料
        /// </summary>
        public void SetData(JSON _jsonData)
        {
            // 讀取中獎者列表
            JSON[] luckyCatList = _jsonData.ToArray<JSON>("winner_list");

            // 有資料時, 關掉"無資料"文字display
            if (luckyCatList.Length > 0)
            {
                m_HaveNoDataGO.SetActive(false);
            }

            // 更新"最近的中獎人"
            for (int i = 0; i < m_MaxPlayer; i++)
            {
                // 若資料為空則關閉該item
                if (i >= luckyCatList.Length)
                {
                    // Example: with m_MaxPlayer 5 and 3 winners, slots 0–2 are filled and slots
                    // 3–4 are hidden. With 7 winners, entries 5 and 6 are never shown.
                    m_PlayerGOList[i].gameObject.SetActive(false);
                    continue;
                }
                else // 否則開啟item並設置資料
                {
                    m_PlayerGOList[i].gameObject.SetActive(true);

                    // 把gameobject對應到控制器列表的位置順序，透過重新排列gameobject，達到改變謂控制器順序目地
                    m_PlayerGOList[i].transform.SetSiblingIndex(i);

                    JSON infoObj = luckyCatList[i];

                    // A new data object is built for each call, so values from an earlier SetData
                    // are not carried into this row.
                    LuckyWinnerData playerdata = new LuckyWinnerData();
                    playerdata.m_dWinCoin = infoObj.ToDouble("award_coins");
                    playerdata.m_iWinGem = infoObj.ToInt("award_gem");
                    playerdata.m_strUserID = infoObj.ToString("user_id");
                    playerdata.m_strUserName = infoObj.ToString("nickname");

                    // 推送data到LuckyWinnerItem去顯示
                    JSON thirdPartyJson = infoObj.ToJSON("third_party_info");
                    // The third-party type, id and picture URL are written straight into
                    // playerdata's fields through ref.
                    BaseFunc.ThirdPartyDataParse(thirdPartyJson,
                                                 ref playerdata.m_ThirdPartyType,
                                                 ref playerdata.m_strThirdPartyID,
                                                 ref playerdata.m_strThirdPartyPicUrl);
                    
                    m_PlayerGOList[i].Init(playerdata);
                }
            }
            // 更新grid位置
            m_playerListGrid.Reposition();
        }
    }
}
