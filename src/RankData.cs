/*
 * Holds one parsed leaderboard entry; LeagueRankData extends it with the attended count and can
 * copy a whole RankData into itself.
 */
using UnityEngine;

public class RankData
{

    public string m_sFBID;
    public string m_sFriendCode;
    public string m_sName;
    public int m_iRank;
    public int m_iLevel;
    public double m_dScore;
    public double m_dAward;
    public string m_sCountryKey;
    public string m_sThirdPartyID = string.Empty;
    public string m_sThirdPartyPicUrl = string.Empty;
    public ThirdPartyType m_ThirdPartyType;
    public int m_RankType;

    public string sName
    {
        get
        {
            // For players whose IP country is "CN", the name comes through CnBanWords; the stored
            // m_sName is unchanged.
            if (UserData.Instance.m_sIPCountry == "CN")
            {
                return CnBanWords.Instance.GetCNModifyWords(m_sName);
            }
            return m_sName;
        }
    }
}

public class LeagueRankData : RankData
{
    public double m_dAttended;

    /// <summary>
    /// Copies all twelve RankData fields and leaves m_dAttended untouched, so callers set it
    /// afterwards, as SetLeagueRankData does.
    /// </summary>
    public void SetRankData(RankData _data)
    {
        m_sFBID             = _data.m_sFBID;
        m_sFriendCode       = _data.m_sFriendCode;
        m_sName             = _data.m_sName;
        m_iRank             = _data.m_iRank;
        m_iLevel            = _data.m_iLevel;
        m_dScore            = _data.m_dScore;
        m_dAward            = _data.m_dAward;
        m_sCountryKey       = _data.m_sCountryKey;
        m_ThirdPartyType    = _data.m_ThirdPartyType;
        m_sThirdPartyID     = _data.m_sThirdPartyID;
        m_sThirdPartyPicUrl = _data.m_sThirdPartyPicUrl;
        m_RankType          = _data.m_RankType;
    }
}
