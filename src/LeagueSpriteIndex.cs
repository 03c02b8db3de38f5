/// <summary>Frames of the league award message's title sprite (LeagueAwardMsg.m_TitleSp).</summary>
public enum PRIZE_TYPE
{
    POINT = 0,
    ELITE = 1,
    MASTER = 2,
}

/// <summary>Frames of the league point-ranking arrow (LeaguePointRankingMsg.m_ArrowSp).</summary>
public enum LGPointRankArrowSp
{
    UP = 0,
    DOWN = 1,
}
