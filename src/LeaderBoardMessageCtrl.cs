/*
 * Requests leaderboard data from the server and keeps the parsed result, either a normal ranking
 * or a league ranking, in a shared singleton. SendGetRandData sends the range and sort order.
 * GetRankDataCallback parses the reply into the player's own entry and a list of rows, using
 * SetNormalRankData for each row and SetLeagueRankData to add league fields on top. After parsing,
 * listeners on s_GetRandDataCallback are notified, and views read the lists, the player's entry
 * and the countdown through the properties. CleanData empties both lists without discarding them.
 */
using Ark;
using System;
using System.Collections.Generic;

public class LeaderBoardMessageCtrl
{
    private static LeaderBoardMessageCtrl _Instance = new LeaderBoardMessageCtrl();

    public static LeaderBoardMessageCtrl Instance
    {
        get
        {
            return _Instance;
        }
    }

    /// <summary>
    /// Static, so subscribers stay registered across views until they remove themselves; it is
    /// raised only after a reply with SUCCESS status.
    /// </summary>
    public static event ArkClient.ArkCallback s_GetRandDataCallback = null;

    private List<RankData> m_RankDataList;
    private List<LeagueRankData> m_LeagueRankDataList;

    /// <summary>
    /// Countdown value copied from count_down_time; the setter lets callers change it between
    /// replies.
    /// </summary>
    private long m_iLastTime;

    private bool m_isWebRankActive;
    private bool m_isLeagueLeaderBoard;


    private NetCnct m_NetCnct = NetCnct.Instance;

    private RankData m_MyRankData = new RankData();
    private LeagueRankData m_MyLeagueRankData = new LeagueRankData();
    
    public int m_iVip_Limit;
    public int m_iRankRange;
    /// <summary>
    /// True until a reply with at least one rank row arrives, and set back to true whenever a reply
    /// has no data or an empty rank_list.
    /// </summary>
    public bool m_isNonGameData = true;

    public List<RankData> RandDataList
    {
        get { return m_RankDataList; }
    }

    public List<LeagueRankData> LeagueRandDataList
    {
        get { return m_LeagueRankDataList; }
    }

    public RankData MyRankData
    {
        get { return m_MyRankData; }
    }

    public LeagueRankData MyLeagueRankData
    {
        get { return m_MyLeagueRankData; }
    }

    public long LastTime
    {
        get { return m_iLastTime; }
        set { m_iLastTime = value; }
    }

    public bool IsWebRandActive
    {
        get { return m_isWebRankActive; }
    }

    public bool IsLeagueLeaderBoard
    {
        get { return m_isLeagueLeaderBoard; }
    }

    public void CleanData()
    {
        if(m_RankDataList != null)
            m_RankDataList.Clear();

        if(m_LeagueRankDataList != null)
            m_LeagueRankDataList.Clear();
            
    }

    public void SendGetRandData(string _sRange, string _sSort)
    {
        JSON _MsgJs = new JSON();

        _MsgJs["range"] = _sRange;
        _MsgJs["sort_by"] = _sSort;

        m_NetCnct.SendCmd(CMD.GET_RANK_DATA, _MsgJs, GetRankDataCallback);
    }

    public void GetRankDataCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // Failed replies return before parsing, so subscribers of s_GetRandDataCallback are not
        // told about them.
        if (status != ArkClient.ResultStatus.SUCCESS)
        {
            ArkDebug.LogError("GetRandDataCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() +
                              " error=" + www.error);
            return;
        }
        
        m_isNonGameData = false;

        try
        {
            JSON _data = (JSON)cmdData["data"];

            if (_data == null)
            {
                Debug.LogError("Rank Data Error");
                m_isNonGameData = true;
            }
            else
            {
                var list = _data.ToArray<JSON>("rank_list");
                m_isNonGameData = (list.Length == 0);
            }


            // When data is missing, this line throws; the catch logs it and subscribers are still
            // notified, with m_isNonGameData left true.
            JSON _me = (JSON)_data["me"];

            // is_league is read only when present, so a reply without it keeps the previous board
            // type.
            if (_data.fields.ContainsKey("is_league"))
            {
                m_isLeagueLeaderBoard = (bool)_data["is_league"];
            }

            // With an empty rank list none of the fields below change, so the previous reply's
            // lists, own entry and countdown stay in place.
            if (!m_isNonGameData)
            {
                m_iVip_Limit    = _data.ToInt("vip_limit");
                m_iLastTime     = Convert.ToInt64(_data["count_down_time"]);
                m_isWebRankActive = _data.ToBoolean("web_rank_active");

                JSON[] DataJs;

                if (m_isLeagueLeaderBoard)
                {
                    // New objects and lists replace the old ones rather than being cleared, so a
                    // list fetched earlier through a property keeps its old rows. Only the list
                    // for the current board type is replaced.
                    m_MyLeagueRankData = new LeagueRankData();
                    SetLeagueRankData(_me, ref m_MyLeagueRankData);
                    m_LeagueRankDataList = new List<LeagueRankData>();
                    m_LeagueRankDataList.Clear();
                    DataJs = _data.ToArray<JSON>("rank_list");
                    for (int i = 0; i < DataJs.Length; ++i)
                    {
                        // Null rows are skipped, so list positions need not match rank_list
                        // positions.
                        if (DataJs[i] != null)
                        {
                            JSON _Data = DataJs[i];
                            LeagueRankData m_RankData = new LeagueRankData();
                            SetLeagueRankData(_Data, ref m_RankData);
                            m_LeagueRankDataList.Add(m_RankData);
                        }
                    }
                }
                else
                {
                    m_MyRankData = new RankData();
                    SetNormalRankData(_me, ref m_MyRankData);
                    m_RankDataList = new List<RankData>();
                    m_RankDataList.Clear();
                    DataJs = _data.ToArray<JSON>("rank_list");
                    for (int i = 0; i < DataJs.Length; ++i)
                    {
                        if (DataJs[i] != null)
                        {
                            JSON _Data = DataJs[i];
                            RankData m_RankData = new RankData();
                            SetNormalRankData(_Data, ref m_RankData);
                            m_RankDataList.Add(m_RankData);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }

        if (s_GetRandDataCallback != null)	
        {
            s_GetRandDataCallback(sArkType, status, cmdData, sSN, www, extraLocalData);
        }
    }

    private void SetNormalRankData(JSON _data, ref RankData _normalRankData)
    {

        UserData _userData = UserData.Instance;

        // m_sFBID and m_RankType are not set here, so they keep their defaults.
        _normalRankData.m_iRank         = Convert.ToInt32(_data["rank"]);
        _normalRankData.m_sName         = Convert.ToString(_data["nickname"]);
        _normalRankData.m_dScore        = Convert.ToDouble(_data["score"]);

        JSON _reward = (JSON)_data["reward"];

        _normalRankData.m_dAward = Convert.ToDouble(_reward["coin"]);

        _normalRankData.m_iLevel        = Convert.ToInt32(_data["game_level"]);
        _normalRankData.m_sCountryKey   = Convert.ToString(_data["custom_country"]);
        _normalRankData.m_sFriendCode   = Convert.ToString(_data["user_id"]);

        JSON _ThirdJs = _data.ToJSON("third_party_info");
        BaseFunc.ThirdPartyDataParse(_ThirdJs, ref _normalRankData.m_ThirdPartyType, 
                                               ref _normalRankData.m_sThirdPartyID, 
                                               ref _normalRankData.m_sThirdPartyPicUrl);

        // Every element that ToArray returns for reward overwrites m_dAward in turn, so the last
        // element's coin wins; with no elements the value read above stays.
        var list = _data.ToArray<JSON>("reward");
        foreach (JSON data in list)
        {
            _normalRankData.m_dAward = Convert.ToDouble(data["coin"]);
        }
    }

    private void SetLeagueRankData(JSON _data, ref LeagueRankData _leagueRankData)
    {
        RankData _normalRankData = new RankData();
        SetNormalRankData(_data, ref _normalRankData);
        _leagueRankData.SetRankData(_normalRankData);
        _leagueRankData.m_dScore    = _data.ToDouble("score");
        _leagueRankData.m_dAttended = _data.ToDouble("lg_attended");
    }
}
