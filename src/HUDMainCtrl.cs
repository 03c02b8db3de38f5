/*
 * Queues and sequences two kinds of HUD notice through one shared instance: completed
 * sub-achievements parsed from a server response, and jackpot wins parsed from an array of
 * records. Every entry lives in one list whose index 0 is the entry on screen or next to go.
 * Achievements are appended, and jackpots go to the front or just behind a head that is already
 * out. ShowNextHUD hands the head to OnAchievementHUD or OnJackpotWinnerHUD when the matching
 * manager exists. After a jackpot is displayed, its manager calls SuccessToDisplayHUD to drop it
 * and later ShowNextHUD to move on. Jackpot records already seen are remembered in memory, and on
 * a first-time load they are also checked against a short list kept in local storage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JackpotWinnerHUDData
{
    public JackpotType m_JpType;

    public ThirdPartyType m_ThirdPartyType;
    public string m_sHUDID = string.Empty;
    public string m_sFriendCode = string.Empty;
    public string m_sName = string.Empty;
    public double m_dWinScore = -1;
    public string m_sMachineName = string.Empty;
    public float m_fStayTime = -1;
    public string m_sThirdPartyID = string.Empty;
    public string m_sThirdPartyPicUrl = string.Empty;

    /// <summary>
    /// Display name: for a user whose m_sIPCountry is "CN" the stored name is passed through
    /// CnBanWords' GetCNModifyWords, otherwise it is returned as stored. GetJSON writes this value,
    /// not m_sName.
    /// </summary>
    public string sName
    {
        get 
        {
            if (UserData.Instance.m_sIPCountry == "CN")
            {
                return CnBanWords.Instance.GetCNModifyWords(m_sName);
            }

            return m_sName; 
        }
    }

    /// <summary>
    /// Writes every field under snake_case keys; third_party_type is the enum name as declared,
    /// while jp_type is the enum name lower-cased.
    /// </summary>
    public JSON GetJSON()
    {
        JSON js = new JSON();
        js["hud_id"] = m_sHUDID;
        js["friend_code"] = m_sFriendCode;
        js["name"] = sName;
        js["win_score"] = m_dWinScore;
        js["machine_name"] = m_sMachineName;
        js["stay_time"] = m_fStayTime;
        js["third_party_type"] = m_ThirdPartyType.ToString();
        js["third_party_id"] = m_sThirdPartyID;
        js["third_party_pic_url"] = m_sThirdPartyPicUrl;
        js["jp_type"] = m_JpType.ToString().ToLower();

        return js;
    }
}

/// <summary>
/// One queue entry. AddHUDDataToQueue accepts it when it has an achievement ID or jackpot data and
/// checks the ID first, so an entry with both is queued and shown as an achievement.
/// </summary>
public class HUDData
{
    public string m_sAchievementHUDID = string.Empty;
    public JackpotWinnerHUDData m_JackpotWinnerData;
}

public class HUDMainCtrl
{
    #region DelegateSetting
    public delegate void AchievementHUD(AchievementHUDData _data);
    public delegate void JackpotWinnerHUD(JackpotWinnerHUDData _data);
    public AchievementHUD OnAchievementHUD;
    public JackpotWinnerHUD OnJackpotWinnerHUD;
    #endregion

    /// <summary>
    /// The display queue, created on first add. Index 0 is the entry on screen or next to go;
    /// SuccessToDisplayHUD and the failure paths of the Show methods remove it.
    /// </summary>
    private List<HUDData> m_HUDDataList;
    private int m_iAlreadyShowCount;
    /// <summary>
    /// Jackpot IDs kept in local storage, newest first. SaveToLocal trims it to five on each write,
    /// and LoadFromLocal refills it on a first-time resolve.
    /// </summary>
    private List<string> m_AlreadyShowIDAry;
    /// <summary>
    /// Every jackpot ID parsed so far this session, used to skip repeats; only the newest 35 are
    /// kept.
    /// </summary>
    private List<string> m_AlreadyShowWinnerID = new List<string>();
    /// <summary>
    /// While true, ResolveJackpotData reloads the stored IDs and queues only the first three
    /// records that are not stored already; callers switch it off through IsFirstTime.
    /// </summary>
    private bool m_isFirstTime = true;
    private int m_iNeedToShowCount = 3;
    /// <summary>
    /// Set when the head has been handed to a subscriber and cleared by SuccessToDisplayHUD or a
    /// failed show. While set, new jackpots are inserted behind the head instead of displacing it.
    /// </summary>
    private bool m_isHeadShowing = false;

    /// <summary>
    /// Created eagerly; every manager that subscribes to the delegates above works with this one
    /// instance.
    /// </summary>
    private static HUDMainCtrl _Instance = new HUDMainCtrl();
    public static HUDMainCtrl Instance
    { get { return _Instance; } }

    /// <summary>
    /// Reads data.sub_achievement_id_complete and queues one achievement entry per ID, then starts
    /// display if an achievement is at the head. Nothing happens for null input or when ArgsCtrl's
    /// m_isDisplayAchievement is off.
    /// </summary>
    public void ResolveAcievementData(JSON _JsonData)
    {
        if( _JsonData == null ||
            !ArgsCtrl.Instance.m_isDisplayAchievement )
        {
            return;
        }

        HUDData hudData = null;
        bool isAddToWaitList = false;
        try
        {
            if(!_JsonData.fields.ContainsKey("data"))
            {
                return;
            }

            if (_JsonData.fields["data"] == null)
            {
                return;
            }

            // A data value whose runtime type is generic is rejected here; only other values go on
            // to be read as a nested JSON.
            if (_JsonData.fields["data"].GetType().IsGenericType)
            {
                return;
            }

            JSON js = _JsonData.ToJSON("data");
            if (js == null || !js.fields.ContainsKey("sub_achievement_id_complete"))
            {
                return;
            }

            // AddHUDDataToQueue turns away empty strings in the array, but the flag is still set,
            // so the display check below runs anyway.
            string[] ids = js.ToArray<string>("sub_achievement_id_complete");
            if (ids != null && ids.Length > 0)
            {
                isAddToWaitList = true;
                for (int i=0; i<ids.Length; ++i)
                {
                    hudData = null;
                    hudData = new HUDData();
                    hudData.m_sAchievementHUDID = ids[i];
                    hudData.m_JackpotWinnerData = null;
                    this.AddHUDDataToQueue(hudData);
                }
            }
        }
        catch (Exception e)
        {
            // Entries queued before an exception stay queued, and the display check below still
            // runs if any were added.
            Debug.LogError("Error in AchievementCtrl : ResolveAcievementData \n" + e.ToString() + "\n\n\n" + _JsonData.serialized);
        }

        // Display starts here only when the head is an achievement; a jackpot head is left to the
        // jackpot path.
        if (isAddToWaitList &&
            OnAchievementHUD != null &&
            m_HUDDataList != null &&
            m_HUDDataList.Count>0 &&
            m_HUDDataList[0].m_JackpotWinnerData == null)
        {
            this.ShowNextHUD();
        }
    }

    public bool IsFirstTime { set { m_isFirstTime = value; } }

    #region JackpotWinner
    /// <summary>
    /// Turns server jackpot records into queued entries. Each record's ID is jp_id followed by
    /// create_time, so "12" and "345" give "12345". Records whose ID is already in
    /// m_AlreadyShowWinnerID are skipped.
    /// </summary>
    public void ResolveJackpotData(JSON[] _JsonDataAry)
    {
        if (m_isFirstTime)
        {
            LoadFromLocal();
        }

        HUDData hudData = new HUDData();
        JackpotWinnerHUDData ujwh = new JackpotWinnerHUDData();

        for(int i=0; i<_JsonDataAry.Length; ++i)
        {
            JSON js = _JsonDataAry[i];
            string sID = js.ToString("jp_id") + js.ToString("create_time");

            bool isFind = false;
            for (int j=0; j<m_AlreadyShowWinnerID.Count; ++j)
            {
                if (sID == m_AlreadyShowWinnerID[j])
                {
                    isFind = true;
                }
            }

            if (isFind == false)
            {
                ujwh = new JackpotWinnerHUDData();
                hudData = new HUDData();

                // Score from jp_coin, user_id as friend code and game_id as machine name; jp_type
                // is upper-cased before it is parsed into a JackpotType.
                ujwh.m_dWinScore = js.ToDouble("jp_coin");
                ujwh.m_sName = js.ToString("nickname");
                ujwh.m_sFriendCode = js.ToString("user_id");
                ujwh.m_sMachineName = js.ToString("game_id");
                ujwh.m_JpType = LobbyMachineJackpotCtrl.ParserJackpotTypeFromString(js.ToString("jp_type").ToUpper());

                JSON thirdPartyJSON = js.ToJSON("third_party_info");
                ujwh.m_sThirdPartyID = thirdPartyJSON.ToString("id");
                string thirdPartyType = thirdPartyJSON.ToString("type");

                // A picture URL is taken only for twitter and qq accounts; any other type value
                // falls back to GUEST.
                if (thirdPartyType == "facebook")
                {
                    ujwh.m_ThirdPartyType = ThirdPartyType.FACEBOOK;
                }
                else if(thirdPartyType == "twitter")
                {
                    ujwh.m_ThirdPartyType = ThirdPartyType.TWITTER;
                    ujwh.m_sThirdPartyPicUrl = thirdPartyJSON.ToString("pic_url");
                }
                else if( thirdPartyType == "guest" )
                {
                    ujwh.m_ThirdPartyType = ThirdPartyType.GUEST;
                }
                else if( thirdPartyType == "qq" )
                {
                    ujwh.m_ThirdPartyType = ThirdPartyType.QQ;
                    ujwh.m_sThirdPartyPicUrl = thirdPartyJSON.ToString("pic_url");
                }
                else if( thirdPartyType == "dalverex" )
                {
                    ujwh.m_ThirdPartyType = ThirdPartyType.DALVEREX;
                }
                else
                {
                    ujwh.m_ThirdPartyType = ThirdPartyType.GUEST;
                }

                hudData.m_JackpotWinnerData = ujwh;
                // The ID is recorded even when the entry is not queued below, so a record skipped
                // on a first-time load is never queued later. The 36th ID pushes out the oldest.
                m_AlreadyShowWinnerID.Add(sID);
                if( m_AlreadyShowWinnerID.Count > 35 )
                {
                    m_AlreadyShowWinnerID.RemoveAt( 0 );
                }

                // After the first-time phase every new record is queued. During it, only records
                // at index 0 to 2 whose ID is not in the stored list qualify. With five new
                // records and an empty store, indices 0, 1 and 2 are queued, while 3 and 4 are
                // dropped.
                if(!m_isFirstTime || (m_isFirstTime && IsNeedToShow(sID) && i < 3))
                {
                    this.AddHUDDataToQueue(hudData);
                    ++m_iAlreadyShowCount;
                }

                // The first three new records are written to storage whether or not they were
                // queued.
                if( i < 3 )
                {
                    SaveToLocal( sID );
                }
            }
        }

        // Runs even when nothing new was queued; it returns at once on an empty list.
        ShowNextHUD();
    }

    /// <summary>
    /// False only when the ID is in the stored list; a null or empty list lets everything through.
    /// </summary>
    private bool IsNeedToShow(string _sID)
    {
        if( m_AlreadyShowIDAry == null )
            return true;

        if (m_AlreadyShowIDAry.Count <= 0)
            return true;

        for (int i=0; i<m_AlreadyShowIDAry.Count; ++i)
        {
            if (_sID == m_AlreadyShowIDAry[i])
                return false;
        }

        return true;
    }

    /// <summary>
    /// Replaces m_AlreadyShowIDAry with the jp_id array stored under SaveType.JACKPOT_HUD_ID; a
    /// missing or empty value leaves it empty.
    /// </summary>
    private void LoadFromLocal()
    {
        if (m_AlreadyShowIDAry == null)
            m_AlreadyShowIDAry = new List<string>();

        m_AlreadyShowIDAry.Clear();

        string sJPHUDIDStr = Local.GetString(SaveType.JACKPOT_HUD_ID);

        if (!string.IsNullOrEmpty(sJPHUDIDStr) && //不是空的
            sJPHUDIDStr != String.Empty)
        {
            JSON js = new JSON();
            js.serialized = sJPHUDIDStr;

            string[] ids = js.ToArray<string>("jp_id");
            if (ids != null && ids.Length > 0)
            {
                for (int i = 0; i < ids.Length; ++i)
                {
                    m_AlreadyShowIDAry.Add(ids[i]);
                }
            }
        }
    }

    /// <summary>
    /// Puts the ID at the front, drops the last one when five are already held, then writes the
    /// list back. For example, [a, b, c, d, e] plus f becomes [f, a, b, c, d]. Repeated IDs are not
    /// filtered.
    /// </summary>
    private void SaveToLocal(string _sID)
    {
        if (m_AlreadyShowIDAry == null)
            m_AlreadyShowIDAry = new List<string>();

        if (m_AlreadyShowIDAry.Count >= 5)
        {
            m_AlreadyShowIDAry.RemoveAt(m_AlreadyShowIDAry.Count - 1);
        }


        m_AlreadyShowIDAry.Insert(0, _sID);

        string[] ids = m_AlreadyShowIDAry.ToArray();
        // True only when more than five were held before this call, which can come from a longer
        // stored list loaded by LoadFromLocal. The key is then deleted instead of written.
        if (ids.Length > 5)
        {
            Local.DeleteKey(SaveType.JACKPOT_HUD_ID);
        }
        else
        {
            JSON js = new JSON();
            js["jp_id"] = ids;
            Local.SetString(SaveType.JACKPOT_HUD_ID, js.serialized);
        }
    }

    #endregion

    /// <summary>
    /// Achievements go to the end, in order. Jackpots go to the front, so the newest jackpot is
    /// shown before older entries; a head already handed to a HUD manager stays first. Returns
    /// false for null data or data with neither kind of content.
    /// </summary>
    public bool AddHUDDataToQueue(HUDData _Data)
    {
        if(_Data == null ||
            (string.IsNullOrEmpty(_Data.m_sAchievementHUDID) &&
            _Data.m_JackpotWinnerData == null))
        {
            return false;
        }

        if( m_HUDDataList == null )
            m_HUDDataList = new List<HUDData>();

        //add to the end if achivemnet or add to the head if jackpot
        if(!string.IsNullOrEmpty(_Data.m_sAchievementHUDID))
        {
            m_HUDDataList.Add(_Data);
        }
        else if(_Data.m_JackpotWinnerData != null)
        {
            // With head A on screen and [A, B] queued, jackpot J gives [A, J, B]; with nothing on
            // screen it gives [J, A, B].
            m_HUDDataList.Insert((m_isHeadShowing && m_HUDDataList.Count > 0) ? 1 : 0, _Data);
        }

        return true;
    }

    /// <summary>
    /// Looks only at index 0 and does not consult m_isHeadShowing. An achievement needs an
    /// AchievementHUDManager instance; a jackpot needs a JackpotHUDManager that is not enabled. If
    /// that manager is missing or busy, the head stays queued until the next call.
    /// </summary>
    public void ShowNextHUD()
    {
        if( m_HUDDataList == null ||
            m_HUDDataList.Count <= 0 )
            return;

        HUDData data = m_HUDDataList[0];
        if(data != null)
        {
            if(!string.IsNullOrEmpty(data.m_sAchievementHUDID))
            {
                if (AchievementHUDManager.MonoRef != null)
                    this.ShowAchievementHUD(data);
            }
            else if(data.m_JackpotWinnerData != null)
            {
                if (JackpotHUDManager.MonoRef != null && !JackpotHUDManager.MonoRef.isEnable)
                    this.ShowJackpotWinnerHUD(data);
            }
        }
    }

    /// <summary>
    /// Drops index 0 and clears the showing flag; call it only while an entry is queued, because
    /// the removal is unconditional.
    /// </summary>
    public void SuccessToDisplayHUD()
    {
        m_isHeadShowing = false;
        m_HUDDataList.RemoveAt(0);
    }

    #region AchievementMessage
    /// <summary>
    /// Fetches display data from AchievementDataCenter. On success the head is marked as showing
    /// and left in the queue. Without data or a subscriber, the head is removed and the next entry
    /// is tried.
    /// </summary>
    public void ShowAchievementHUD(HUDData _HUDData)
    {
        try
        {
            AchievementHUDData ahud = new AchievementHUDData();
            if(_HUDData != null)
            {
                    string sAchievementID = _HUDData.m_sAchievementHUDID;

                    ahud = AchievementDataCenter.Instance.GetHUDData(sAchievementID, ahud);
                    if (ahud != null && OnAchievementHUD != null)
                    {
                        m_isHeadShowing = true;
                        OnAchievementHUD(ahud);
                        return;
                    }
            }
            // Removes index 0, which assumes _HUDData is the head, as it is when called from
            // ShowNextHUD.
            m_HUDDataList.RemoveAt(0);
        }
        catch( Exception e )
        {
            // On an exception, the specific entry is removed rather than index 0.
            Debug.LogError( "Error in AchievementCtrl : GetHUDUnitData \n" + e.ToString() );
            m_isHeadShowing = false;
            if (m_HUDDataList != null)
                m_HUDDataList.Remove(_HUDData);
        }

        // Reached only after an entry was dropped, so the chain goes on until an entry shows, a
        // manager is missing or the queue empties.
        this.ShowNextHUD();
    }

    /// <summary>
    /// Queues the given achievement IDs, skipping null or empty ones. Unlike ResolveAcievementData,
    /// it calls ShowNextHUD whatever kind of entry is at the head, so a jackpot head may be offered
    /// here too.
    /// </summary>
    public void ShowAcievementHUDByID(List<string> _sIDList)
    {
        if( _sIDList == null || _sIDList.Count <= 0)
        {
            return;
        }

        HUDData hudData = null;
        bool isAdd = false;
        for (int i = 0; i < _sIDList.Count; ++i)
        {
            if (!string.IsNullOrEmpty(_sIDList[i]))
            {
                hudData = new HUDData();
                hudData.m_sAchievementHUDID = _sIDList[i];

                this.AddHUDDataToQueue(hudData);
                isAdd = true;
            }
        }

        if (isAdd &&
           OnAchievementHUD != null &&
           m_HUDDataList != null &&
           m_HUDDataList.Count > 0)
        {
            this.ShowNextHUD();
        }
    }

    #endregion

    #region JackpotMessage
    /// <summary>
    /// Same pattern as ShowAchievementHUD: with jackpot data and a subscriber, the head is marked
    /// as showing and kept; otherwise it is removed and the next entry is tried.
    /// </summary>
    public void ShowJackpotWinnerHUD(HUDData _HUDData)
    {
        try
        {
            JackpotWinnerHUDData jwhud = new JackpotWinnerHUDData();
            if(_HUDData != null)
            {
                jwhud = _HUDData.m_JackpotWinnerData;

                if (jwhud != null)
                {
                    if(OnJackpotWinnerHUD != null)
                    {
                        m_isHeadShowing = true;
                        OnJackpotWinnerHUD(jwhud);
                        return;
                    }
                }
            }
            m_HUDDataList.RemoveAt(0);
        }
        catch( Exception e )
        {
            Debug.LogError( "Error in AchievementCtrl : GetHUDUnitData \n" + e.ToString() );
            m_isHeadShowing = false;
            if (m_HUDDataList != null)
                m_HUDDataList.Remove(_HUDData);
        }

        this.ShowNextHUD();
    }

    #endregion
}
