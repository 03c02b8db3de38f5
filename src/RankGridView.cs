/*
 * Rebuilds the rank list from scratch on every InitRankList call. Earlier rows are destroyed, then
 * one row is made from the prefab for each RankData, filled through a LeaderBlockData, and placed
 * under the grid. The grid lays them out once at the end. m_ItemList holds the only references
 * this view keeps to the rows it spawned, and Clear uses it to remove them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The leaderboard's list for the total-win (tab 1) and single-win (tab 2) ranks: one LeaderBlock
/// row (copy of m_ItemPrefab) per RankData, laid out by the grid.
/// </summary>
public class RankGridView : MonoBehaviour
{
    /// <summary>
    /// Each copy must carry a LeaderBlock component on its root object, because AddRow calls InitUI
    /// on it.
    /// </summary>
    public GameObject m_ItemPrefab;
    public UIGrid m_Grid;

    private readonly List<GameObject> m_ItemList = new List<GameObject>();

    public void InitRankList(List<RankData> _DataList, int _iWinTypeIndex)
    {
        // Any index other than 2 (for example 0, 1 or 3) falls back to TOTAL_WIN.
        LeaderBlockData.WinType winType = _iWinTypeIndex == 2 ? LeaderBlockData.WinType.SINGLE_WIN : LeaderBlockData.WinType.TOTAL_WIN;
        // Old rows go first, so a refill never shows rows from the previous list.
        Clear();
        for (int i = 0; i < _DataList.Count; i++)
            AddRow(FillBlockData(_DataList[i], new LeaderBlockData(), winType));
        // Reposition runs once, after every row exists, so the whole list is laid out in a single
        // pass.
        if (m_Grid != null)
            m_Grid.Reposition();
    }

    /// <summary>
    /// Copies field by field into the block it is given and returns that same block. It is static,
    /// so it needs no RankGridView instance.
    /// </summary>
    public static LeaderBlockData FillBlockData(RankData _Data, LeaderBlockData _Block, LeaderBlockData.WinType _WinType)
    {
        _Block.m_WinType = _WinType;
        _Block.m_sName = _Data.m_sName;
        _Block.m_sThirdPartyID = _Data.m_sThirdPartyID;
        _Block.m_sThirdPartyPicUrl = _Data.m_sThirdPartyPicUrl;
        _Block.m_sFriendCode = _Data.m_sFriendCode;
        _Block.m_sCountyrKey = _Data.m_sCountryKey;
        _Block.m_sFBID = _Data.m_sFBID;
        _Block.m_iLevel = _Data.m_iLevel;
        _Block.m_iRank = _Data.m_iRank;
        _Block.m_dScore = _Data.m_dScore;
        _Block.m_dAward = _Data.m_dAward;
        _Block.m_ThirdPartyType = _Data.m_ThirdPartyType;
        _Block.m_iRankType = _Data.m_RankType;
        return _Block;
    }

    protected void Clear()
    {
        // Entries already destroyed elsewhere compare equal to null in Unity and are skipped.
        for (int i = 0; i < m_ItemList.Count; i++)
            if (m_ItemList[i] != null)
                Destroy(m_ItemList[i]);
        m_ItemList.Clear();
    }

    protected void AddRow(LeaderBlockData _Block)
    {
        // Without a prefab no row is made, and the list stays empty.
        if (m_ItemPrefab == null)
            return;
        GameObject rowObj = Instantiate(m_ItemPrefab);
        // Without a grid, rows go directly under this object and nothing lays them out.
        rowObj.transform.parent = m_Grid != null ? m_Grid.transform : transform;
        // Setting transform.parent keeps the world scale, so the local scale is reset to match the
        // prefab size.
        rowObj.transform.localScale = Vector3.one;
        rowObj.GetComponent<LeaderBlock>().InitUI(_Block);
        m_ItemList.Add(rowObj);
    }
}
