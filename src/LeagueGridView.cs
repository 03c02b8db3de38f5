using System.Collections.Generic;

/// <summary>The leaderboard's league list (tab 0): one LeaderBlock row per league rank, with points and games played.</summary>
public class LeagueGridView : RankGridView
{
    public void InitRankList(List<LeagueRankData> _DataList)
    {
        Clear();
        for (int i = 0; i < _DataList.Count; i++)
            AddRow(LeagueRankSelf.ToBlockData(_DataList[i]));
        if (m_Grid != null)
            m_Grid.Reposition();
    }
}
