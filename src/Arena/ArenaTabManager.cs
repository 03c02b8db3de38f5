/*
 * Builds and keeps the row of arena region tabs from a list of center records. InitData compares
 * the new list with the tabs it already holds, by center_id and in order. When they match, it only
 * moves the selection; otherwise it destroys every tab and instantiates new ones from the prefab
 * array, placing each at a fixed offset. Each tab reports clicks to OnTabClick, which passes them
 * on to the delegate given to InitData. The selected tab is shown by Switch and a panel depth of
 * 2, and the other tabs get depth 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Arena
{
    public class ArenaTabManager : MonoBehaviour
    {
        /// <summary>
        /// 用來控制論段結束按鈕啟用的字串，注意！key還是大寫，但要用小寫的字串來管理
        /// </summary>
        public string m_strNowPage;
        public UIGrid m_TabGrid;
        public GameObject[] m_TabBrefabs;

        public VoidJSONCallBack onClickDelegate;

        public Vector2 m_TabStartPos;
        public Vector2 m_TabGapPos;

        public GameObject[] m_DefaultParticles;

        private string m_strNowCenterID;
        private List<ArenaTab> m_ArenaTabList;
        public void InitData(JSON[] centerList, string strNowCenterID, VoidJSONCallBack tapDelegate)
        {
            if (centerList == null || centerList.Length <= 0)
            {
                Debug.LogError("頁籤資料錯誤");
                return;
            }

            if (m_TabBrefabs == null || m_TabGrid == null)
            {
                Debug.LogError("頁籤Prefab或Grid參考錯誤");
                return;
            }

            // A null delegate keeps the one stored by an earlier call, so later refreshes can pass
            // null.
            if (tapDelegate != null)
            {
                onClickDelegate = tapDelegate;
            }

            m_strNowCenterID = strNowCenterID;

            bool RedrawFlag = false;

            // 這裡代表有資料就塞，沒有就創建一個
            if (m_ArenaTabList != null)
            {
                if (m_ArenaTabList.Count > 0)
                {
                    // Positions both lists share are compared, and a list that grew or shrank
                    // always counts as changed.
                    RedrawFlag = m_ArenaTabList.Count != centerList.Length;
                    for (int i = 0; i < m_ArenaTabList.Count && i < centerList.Length; i++)
                    {
                        if (m_ArenaTabList[i].m_strCenterID != centerList[i].ToString("center_id"))
                        {
                            RedrawFlag = true;
                            break;
                        }
                    }

                    // 這代表如果已經存在的列表中有一個跟最新資料不同，這時就會開新Tag重新刷過一次
                    if (RedrawFlag)
                    {
                        // 所以就把現有的全清除
                        for (int i = 0; i < m_ArenaTabList.Count; i++)
                        {
                            // Destroy takes effect later in the frame, so the list is cleared
                            // right after to drop the references at once.
                            UnityEngine.Object.Destroy(m_ArenaTabList[i].gameObject);
                        }
                        m_ArenaTabList.Clear();
                    }
                    else
                    {
                        // The centers are the same and in the same order, so the tabs are kept and
                        // only the selection moves to strNowCenterID.
                        SwitchTab(strNowCenterID);
                    }
                }
            }
            else
            {
                m_ArenaTabList = new List<ArenaTab>(centerList.Length);
                RedrawFlag = true;
            }

            if (RedrawFlag)
            {
                // Building stops at the first null record, so no entry after a null is shown.
                for (int i = 0; i < centerList.Length && centerList[i] != null; i++)
                {
                    // Prefabs are used in turn. With 2 prefabs and 5 centers, the tabs use prefabs
                    // 0, 1, 0, 1, 0.
                    int iConverRun = i % m_TabBrefabs.Length;
                    GameObject tabPrefab = GameObject.Instantiate(m_TabBrefabs[iConverRun]) as GameObject;
                    if (tabPrefab != null)
                    {
                        // Passing false keeps the prefab's local transform under the grid instead
                        // of preserving its world position.
                        tabPrefab.transform.SetParent(m_TabGrid.transform, false);

                        ArenaTab tagScript = tabPrefab.GetComponent<ArenaTab>();
                        if (tagScript != null)
                        {
                            if (!tagScript.gameObject.activeSelf)
                            {
                                tagScript.gameObject.SetActive(true);
                            }

                            // Tabs call this manager's OnTabClick rather than the outer delegate.
                            // Because of that, replacing onClickDelegate in a later InitData also
                            // reaches tabs that were not rebuilt.
                            tagScript.SetData(centerList[i], OnTabClick);

                            // The position is the start plus i times the gap. With start (0, 0)
                            // and gap (120, -5), the third tab (i = 2) sits at (240, -10).
                            tagScript.m_SortPanel.transform.localPosition = new Vector2(m_TabStartPos.x + (i * m_TabGapPos.x), m_TabStartPos.y + (i * m_TabGapPos.y));

                            // 每次建立中，如果是第一次進去，要做出選擇狀態
                            bool bSelectFlag = (centerList[i].ToString("center_id") == m_strNowCenterID) ? true : false;
                            tagScript.Switch(bSelectFlag);
                            tagScript.SetDepth((bSelectFlag) ? 2 : 1);

                            // 把實體化頁籤加到排行榜管理清單中
                            m_ArenaTabList.Add(tagScript);
                        }
                        else
                        {
                            // A prefab instance without an ArenaTab component is discarded and not
                            // added to the list.
                            GameObject.Destroy(tabPrefab);
                        }
                    }
                }
            }

            // This runs on every InitData call, whether or not the tabs were rebuilt.
            for(int i = 0; i < m_DefaultParticles.Length; i++)
            {
                m_DefaultParticles[i].SetActive(false);
            }

        }

        void OnDestroy()
        {
            if(m_ArenaTabList != null)
            {
                m_ArenaTabList.Clear();
                m_ArenaTabList = null;
            }
        }

        /// <summary>
        /// Every tab whose center ID matches is selected and given depth 2, so duplicate IDs would
        /// all be highlighted.
        /// </summary>
        void SwitchTab(string strClickCenterID)
        {
            for (int i = 0; i < m_ArenaTabList.Count; i++)
            {
                if (m_ArenaTabList[i].m_strCenterID == strClickCenterID)
                {
                    m_ArenaTabList[i].Switch(true);
                    m_ArenaTabList[i].SetDepth(2);
                }
                else
                {
                    m_ArenaTabList[i].Switch(false);
                    m_ArenaTabList[i].SetDepth(1);
                }
            }
        }

        public void OnTabClick(JSON jsonData)
        {
            if (jsonData == null)
            {
                Debug.LogError("點擊的tab傳空的json");
                return;
            }

            // A click does not change the selection here. The highlight moves only when InitData
            // is called again with the new center ID.
            if (onClickDelegate != null)
            {
                onClickDelegate(jsonData);
            }
        }
    }
}
