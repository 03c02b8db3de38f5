/*
 * Row model for the leaderboard view, read by LeaderBlock; the league subclass adds point and
 * attendance values.
 */
using UnityEngine;

public class LeaderBlockData
{
    public enum WinType
    {
        TOTAL_WIN,
        SINGLE_WIN,
    }

    public WinType m_WinType;
    public string m_sName;
    public string m_sThirdPartyID = string.Empty;
    public string m_sThirdPartyPicUrl = string.Empty;
    public string m_sFriendCode;
    public string m_sCountyrKey;
    public string m_sFBID;
    public int m_iLevel;
	/// <summary>
	/// Starts at -1 until a rank is assigned.
	/// </summary>
	public int m_iRank = -1;
	public double m_dScore;
    public double m_dAward;
	public ThirdPartyType m_ThirdPartyType;
    public int m_iRankType;

    public string sName
    {
        get
        {
            // For players whose IP country is "CN", the name is passed through CnBanWords before
            // display; m_sName itself is left as stored.
            if (UserData.Instance.m_sIPCountry == "CN")
            {
                return CnBanWords.Instance.GetCNModifyWords(m_sName);
            }
            return m_sName;
        }
    }
}

public class LeagueLeaderBlockData : LeaderBlockData
{
    public double m_dPoint;
    public double m_dAttended;
}
