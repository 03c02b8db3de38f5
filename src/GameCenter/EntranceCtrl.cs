/*
 * Spawns game-machine entrance buttons into a UI grid on request and keeps the spawned ones for
 * later lookup. AddItem matches a game ID against the inspector-configured m_GameList and clones
 * that entry's EntranceItem prefab under m_TargetGird. It then re-lays out the grid and hands the
 * clone a JSON of the entry's scene, cost currency and gem flag through EntranceItem.SetData. The
 * list of spawned items is created in Awake, so AddItem must not run before it.
 */
using PKTournament;
using System.Collections.Generic;
using UnityEngine;

namespace GameCenter
{
    /// <summary>
    /// Serializable so each entry can be filled in from the Unity inspector; m_EntranceItemObj is
    /// the prefab that AddItem clones, not a live scene object.
    /// </summary>
    [System.Serializable]
    public class EntranceStaticData
    {
        public string m_sGameID;

        public EntranceItem m_EntranceItemObj;

        public string m_sSceneName;

        public CostCurrency m_sCostCurrency;

        public bool m_bIsGetGems;
    }

    public class EntranceCtrl : MonoBehaviour
    {
        /// <summary>
        /// 遊戲資料
        /// </summary>
        public List<EntranceStaticData> m_GameList;

        /// <summary>
        /// 對齊
        /// </summary>
        public UIGrid m_TargetGird;

        /// <summary>
        /// 紀錄入口頁面上的各個遊戲機台入口
        /// </summary>
        List<EntranceItem> m_EntranceItemList;

        public void AddItem(string _sGameID)
        {
            // Requests outside the game-center state are dropped silently, with nothing spawned or
            // logged.
            if (DragonCtrl.State != DragonCtrl.DragonState.GAME_CENTER)
            {
                return;
            }

            EntranceItem targerEntranceCompontent = null;
            EntranceStaticData targetData = null;

            // The first entry with an equal ID wins; later entries with the same ID are never
            // reached.
            for (int i = 0; i < m_GameList.Count; i++)
            {
                EntranceStaticData tempData = m_GameList[i];

                if (tempData.m_sGameID == _sGameID)
                {
                    targerEntranceCompontent = tempData.m_EntranceItemObj;
                    targetData = tempData;
                    break;
                }
            }

            if (targerEntranceCompontent == null)
            {
                Debug.LogError("[EntranceCtrl] The game ID of add item can not match the gameID");
                return;
            }

            if (m_TargetGird == null)
            {
                return;
            }

            EntranceItem tempEntranceItem = Instantiate(targerEntranceCompontent);

            tempEntranceItem.transform.parent = m_TargetGird.transform;
            tempEntranceItem.transform.localScale = Vector3.one;

            // Reposition runs after parenting so the new child is included in the layout; the grid
            // is then moved back to local (0, 12, 0).
            m_TargetGird.Reposition();
            m_TargetGird.transform.localPosition = new Vector3(0, 12, 0);

            // Keys are lower case because EntranceItem.SetData reads them back by these exact
            // names.
            JSON l_data = new JSON();
            l_data["game_id"] = _sGameID;
            l_data["scene_name"] = targetData.m_sSceneName;
            l_data["cost_currency"] = targetData.m_sCostCurrency.ToString();
            l_data["is_get_gems"] = targetData.m_bIsGetGems;

            tempEntranceItem.SetData(l_data);

            m_EntranceItemList.Add(tempEntranceItem);
        }
        
        public EntranceItem[] GetEntranceAry()
        {
            // ToArray returns a new array, so callers can't add to or remove from the tracked
            // list.
            return m_EntranceItemList.ToArray();
        }

        void Awake()
        {
            m_EntranceItemList = new List<EntranceItem>();
        }
    }
}
