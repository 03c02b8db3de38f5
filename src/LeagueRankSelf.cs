/*
 * Shows the player's own league row. The rank data is converted into leader block data by the
 * shared RankGridView filler, then the score and attendance fields are added.
 */
using UnityEngine;

/// <summary>The player's own row under the league list.</summary>
public class LeagueRankSelf : MonoBehaviour
{
    public LeaderBlock m_Block;

    public void SetData(LeagueRankData _Data)
    {
        if (m_Block != null && _Data != null)
            m_Block.InitUI(ToBlockData(_Data));
    }

    public static LeagueLeaderBlockData ToBlockData(LeagueRankData _Data)
    {
        LeagueLeaderBlockData block = new LeagueLeaderBlockData();
        RankGridView.FillBlockData(_Data, block, LeaderBlockData.WinType.TOTAL_WIN);
        // These fields are set after the shared fill, so they override whatever the fill wrote to
        // them.
        block.m_dPoint = _Data.m_dScore;
        block.m_dAttended = _Data.m_dAttended;
        return block;
    }
}
