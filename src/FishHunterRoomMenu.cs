/*
 * Builds and maintains the room selection list. BuildMenu creates a tile per room info from a
 * prefab chosen by room type, and UpdateRoomInfo adds tiles for unseen types and refreshes
 * matching ones. Both record king_taco as the special room in the shared fish hunter data and
 * finish with SetRoomListState, which sets visibility and lock icons, relinks the jackpot displays
 * and repositions the grid. A coroutine started in Start polls the server for player counts, and
 * the callback writes each count to tiles of the same type. The PK entrance tile is created and
 * refreshed through its own pair of methods.
 */
using Ark;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FishHunterRoomMenu : MonoBehaviour
{
    public UIGrid m_UiGrid;
    public UIScrollView m_UiScrollView;
    public GameObject[] m_RoomItem;
    public GameObject m_PKEntranceItem;
    public PreloadAssetBundleManager m_PreloadAssetBundleManager;

    [SerializeField]
    private int m_iNewPlayerLimit;

    private FishHunterPKRoomMenuItem m_PKRoomMenuItem;
    /// <summary>
    /// Holds one tile script per room type, in list order rather than grid order; UpdateJackpot
    /// depends on this order when it looks for a special room after a vip tile.
    /// </summary>
    private List<FishHunterRoomMenuItem> m_RoomMenuItems = new List<FishHunterRoomMenuItem>();

    private void Start()
    {
        StartCoroutine(GetFhPlayerCountRepeat());
    }

    public void BuildMenu(List<FishHunterRoomInfo> roomInfo, int iVipOpenAll)
    {
        var strSpecialRoomType = string.Empty;
        for (int a = 0; a < roomInfo.Count; a++)
        {
            // The cap is by position, not by type: with 5 room infos and 4 prefabs, the fifth info
            // gets no tile.
            if (a < m_RoomItem.Length)
            {
                // The prefab is picked by the room type's enum value, so m_RoomItem must follow
                // the RoomType order.
                var newItem = Instantiate(m_RoomItem[(int)roomInfo[a].m_RoomType], m_UiGrid.transform);
                newItem.transform.localPosition = Vector3.zero;
                newItem.transform.localScale = Vector3.one;
                newItem.SetActive(true);

                var itemScript = newItem.GetComponent<FishHunterRoomMenuItem>();
                itemScript.SetData(roomInfo[a], m_UiScrollView, iVipOpenAll);
                if(m_PreloadAssetBundleManager != null)
                {
                    itemScript.SetPreload(m_PreloadAssetBundleManager);
                }
                m_RoomMenuItems.Add(itemScript);

                // Only the first king_taco found is recorded; if none is found, the stored special
                // room becomes an empty string.
                if(strSpecialRoomType == string.Empty)
                {
                    if (roomInfo[a].m_RoomType == FishHunterRoomInfo.RoomType.king_taco)
                    {
                        strSpecialRoomType = FishHunterRoomInfo.RoomType.king_taco.ToString();
                    }
                }
            }
        }
        SetSpecialRoomInfo(strSpecialRoomType);
        transform.localPosition = new Vector3(-25f, -38f, 0f);

        // Only the grid shrinks, to 90%; the menu's own fixed offset above applies on every
        // device.
        if (BaseFunc.IsPadScale)
        {
            m_UiGrid.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        }

        SetRoomListState(roomInfo);
    }

    /// <summary>
    /// Forces the snow decoration on or off on every tile and on the PK tile, ignoring the holiday
    /// flag.
    /// </summary>
    public void ChristmasTest(bool open)
    {
        for (int a = 0; a < m_RoomMenuItems.Count; a++)
        {
            m_RoomMenuItems[a].CheckEventObjectTest(open);
        }
        if(m_PKRoomMenuItem != null)
        {
            m_PKRoomMenuItem.CheckEventObjectTest(open);
        }
    }

    public void UpdateRoomInfo(List<FishHunterRoomInfo> roomInfo, int iVipOpenAll)
    {
        string strSpecialRoomType = string.Empty;
        // Runs before the refresh loop so that tiles created for new types are also matched below.
        // AddRoom gives them a VIP-open-all value of 0, and UpdateData then applies the real one.
        AddRoom(roomInfo);
        for (int a = 0; a < roomInfo.Count; a++)
        {
            if (strSpecialRoomType == string.Empty)
            {
                if (roomInfo[a].m_RoomType == FishHunterRoomInfo.RoomType.king_taco)
                {
                    strSpecialRoomType = FishHunterRoomInfo.RoomType.king_taco.ToString();
                }
            }
            for (int b = 0; b < m_RoomMenuItems.Count; b++)
            {
                if (roomInfo[a].m_RoomType == m_RoomMenuItems[b].RoomInfo.m_RoomType)
                {
                    m_RoomMenuItems[b].UpdateData(roomInfo[a], iVipOpenAll);
                }
            }
        }
        SetSpecialRoomInfo(strSpecialRoomType);
        SetRoomListState(roomInfo);
    }

    private void AddRoom(List<FishHunterRoomInfo> _roomInfo)
    {
        for (int a = 0; a < _roomInfo.Count; a++)
        {
            bool bIsAddRoom = true;
            for (int b = 0; b < m_RoomMenuItems.Count; b++)
            {
                // 檢查所有的房間中有沒有目前想拖進來的
                if (_roomInfo[a].m_RoomType == m_RoomMenuItems[b].RoomInfo.m_RoomType)
                {
                    bIsAddRoom = false;
                    break;
                }
            }

            // 如果沒有的話就要新增進去
            if (bIsAddRoom)
            {
                var newItem = Instantiate(m_RoomItem[(int)_roomInfo[a].m_RoomType], m_UiGrid.transform);
                newItem.transform.localPosition = Vector3.zero;
                newItem.transform.localScale = Vector3.one;
                newItem.SetActive(true);

                // Moving the rookie tile to the first child index puts it first among the grid's
                // children, while in the list it keeps its inserted index.
                if (_roomInfo[a].m_RoomType == FishHunterRoomInfo.RoomType.rookie)
                {
                    newItem.transform.SetSiblingIndex(0);
                }

                var itemScript = newItem.GetComponent<FishHunterRoomMenuItem>();
                itemScript.SetData(_roomInfo[a], m_UiScrollView, 0);

                if (m_PreloadAssetBundleManager != null)
                {
                    itemScript.SetPreload(m_PreloadAssetBundleManager);
                }
                    
                // Inserted at the incoming index. With tiles [normal] and incoming [vip, normal,
                // rookie], vip goes to 0 and rookie to 2, giving [vip, normal, rookie].
                m_RoomMenuItems.Insert(a, itemScript);
            }
        }
    }

    private void UpdateJackpot()
    {
        // 如果是大股房間在後面有插特殊房間的話
        // 全部的角標跟jackpot都要用聯動的
        for (int a = 0; a < m_RoomMenuItems.Count; a++)
        {
            // For each visible vip tile, the first visible special room after it in the list
            // decides the display. With [normal, vip, S] and S a shown special room, both vip and
            // S switch to the linked jackpot; with S hidden, the vip tile falls back to its own
            // counter.
            if (m_RoomMenuItems[a].RoomInfo.m_RoomType == FishHunterRoomInfo.RoomType.vip &&
                m_RoomMenuItems[a].gameObject != null && m_RoomMenuItems[a].gameObject.activeInHierarchy)
            {
                bool bIsRightSpcRoomOpen = false;
                int iSpcRoomIndex = 0;
                for (int b = a + 1; b < m_RoomMenuItems.Count; b++)
                {
                    if (m_RoomMenuItems[b].RoomInfo.m_bSpecialRoom && m_RoomMenuItems[b].gameObject.activeInHierarchy)
                    {
                        bIsRightSpcRoomOpen = true;
                        iSpcRoomIndex = b;
                        break;
                    }
                }

                if (bIsRightSpcRoomOpen)
                {
                    m_RoomMenuItems[iSpcRoomIndex].SwitchJackpot(true);
                    m_RoomMenuItems[a].SwitchJackpot(true);
                }
                else
                {
                    m_RoomMenuItems[a].SwitchJackpot(false); 
                }
            }
            // Called for every tile after the jackpot switch, because the tile's jackpot snow
            // copies whether its counter is currently active.
            m_RoomMenuItems[a].CheckEventObject();
        }
    }

    /// <summary>
    /// Creates the shared fish hunter data on first use. The value is overwritten on every build
    /// and update, even with an empty string.
    /// </summary>
    private void SetSpecialRoomInfo(string _sRoom)
    {
        if (DragonCtrl.sFishHunterData == null)
        {
            DragonCtrl.sFishHunterData = new FishHunterData();
        }
        DragonCtrl.sFishHunterData.sSpecialRoom = _sRoom;
    }

    /// <summary>
    /// Waits 2 seconds when the stored IP country contains "cn" in any case, and 0.5 seconds
    /// otherwise, then requests player counts every 10 seconds. Unity stops the loop when this
    /// object is destroyed or deactivated.
    /// </summary>
    IEnumerator GetFhPlayerCountRepeat()
    {
        if (UserData.Instance.m_sIPCountry.ToLower().Contains("cn"))
        {
            yield return new WaitForSeconds(2);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }

        while (true)
        {
            SendGetFhPlayerCount();
            yield return new WaitForSeconds(10);
        }
    }

    /// <summary>
    /// Returns true as soon as any incoming room is rookie; SetRoomListState uses this to switch
    /// the list into its rookie layout.
    /// </summary>
    private bool CheckRookieRoom(List<FishHunterRoomInfo> _roomInfo)
    {
        for (int a = 0; a < _roomInfo.Count; a++)
        {
            if (_roomInfo[a].m_RoomType == FishHunterRoomInfo.RoomType.rookie)
            {
                return true;
            }
        }
        return false;
    }

    private void SendGetFhPlayerCount()
    {
        JSON param = new JSON();
        // Sends an empty parameter object; the reply is handled in GetFhPlayerCountCallback.
        NetCnct.Instance.SendCmd(CMD.GET_FH_PLAYER_COUNT, param, GetFhPlayerCountCallback, CmdData.LEVEL.IGNORE_BUT_RETRY, 0);
    }

    public void GetFhPlayerCountCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // A failed request is only logged; the next poll ten seconds later asks again.
        if (status != ArkClient.ResultStatus.SUCCESS)
        {
            ArkDebug.LogError("GetFhPlayerCountCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }
        try
        {
            // The data object is keyed by room type name, so {"vip": 120} sets 120 on every vip
            // tile. Tiles whose key is missing keep their old count, and any exception while
            // parsing ends the loop silently.
            JSON data = (JSON)cmdData["data"];
            if (data == null)
            {
                return;
            }
            for (int a = 0; a < m_RoomMenuItems.Count; a++)
            {
                switch (m_RoomMenuItems[a].RoomInfo.m_RoomType)
                {
                    case FishHunterRoomInfo.RoomType.normal:
                        if (data.fields.ContainsKey(FishHunterRoomInfo.RoomType.normal.ToString()))
                        {
                            m_RoomMenuItems[a].SetPlayerCount(data.ToInt(FishHunterRoomInfo.RoomType.normal.ToString()));
                        }
                        break;
                    case FishHunterRoomInfo.RoomType.vip:
                        if (data.fields.ContainsKey(FishHunterRoomInfo.RoomType.vip.ToString()))
                        {
                            m_RoomMenuItems[a].SetPlayerCount(data.ToInt(FishHunterRoomInfo.RoomType.vip.ToString()));
                        }    
                        break;
                    case FishHunterRoomInfo.RoomType.rookie:
                        if (data.fields.ContainsKey(FishHunterRoomInfo.RoomType.rookie.ToString()))
                        {
                            m_RoomMenuItems[a].SetPlayerCount(data.ToInt(FishHunterRoomInfo.RoomType.rookie.ToString()));
                        }
                        break;
                    case FishHunterRoomInfo.RoomType.king_taco:
                        if (data.fields.ContainsKey(FishHunterRoomInfo.RoomType.king_taco.ToString()))
                        {
                            m_RoomMenuItems[a].SetPlayerCount(data.ToInt(FishHunterRoomInfo.RoomType.king_taco.ToString()));
                        }
                        break;
                    default:
                        break;
                }
            }

        }
        catch
        {

        }
    }

    /// <summary>
    /// Does nothing without a prefab. The PK tile sits in the room grid but not in m_RoomMenuItems,
    /// so SetRoomListState never hides it; UpdatePKEntrance only acts once this has run.
    /// </summary>
    public void CreatePKEntrance(FishHunterPKRoomInfo pkRoomInfo)
    {
        if (m_PKEntranceItem != null)
        {
            GameObject pkItem = Instantiate(m_PKEntranceItem, m_UiGrid.transform);
            pkItem.transform.localPosition = Vector3.zero;
            pkItem.transform.localScale = Vector3.one;
            pkItem.SetActive(true);

            m_PKRoomMenuItem = pkItem.GetComponent<FishHunterPKRoomMenuItem>();
            m_PKRoomMenuItem.SetData(pkRoomInfo);

            m_PKRoomMenuItem.CheckEventObject();
        }
    }

    public void UpdatePKEntrance(FishHunterPKRoomInfo pkRoomInfo)
    {
        if (m_PKRoomMenuItem != null)
        {
            m_PKRoomMenuItem.SetData(pkRoomInfo);
        }
    }

    public void SetRoomListState(List<FishHunterRoomInfo> _roomInfo)
    {
        // Rookie mode: when any incoming room is rookie, every tile shows the lock icon.
        bool bIsLockRookie = CheckRookieRoom(_roomInfo);

        for (int a = 0; a < m_RoomMenuItems.Count; a++)
        {
            bool bIsOpen = false;
            for (int b = 0; b < _roomInfo.Count; b++)
            {
                if(m_RoomMenuItems[a].RoomInfo.m_RoomType == _roomInfo[b].m_RoomType)
                {
                    bIsOpen = true;
                    break;
                }
            }

            m_RoomMenuItems[a].SwitchLockIcon(bIsLockRookie);

            if (m_RoomMenuItems[a].gameObject != null)
            {
                // In rookie mode, only visible special rooms are hidden and nothing is shown
                // again; for example, incoming [rookie, normal] hides a shown special tile but
                // leaves a shown vip tile up. Otherwise each tile is shown exactly when its type
                // is in the incoming list.
                if (bIsLockRookie)
                {
                    if (m_RoomMenuItems[a].RoomInfo.m_bSpecialRoom &&
                            m_RoomMenuItems[a].gameObject.activeInHierarchy)
                    {
                        m_RoomMenuItems[a].gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (m_RoomMenuItems[a].gameObject.activeInHierarchy != bIsOpen &&
                        m_RoomMenuItems[a].gameObject != null)
                    {
                        m_RoomMenuItems[a].gameObject.SetActive(bIsOpen);
                    }
                }
            }
        }
        // Jackpot linking runs after visibility is settled because it reads activeInHierarchy, and
        // Reposition then lays the grid out again.
        UpdateJackpot();
        m_UiGrid.Reposition();
    }
}
