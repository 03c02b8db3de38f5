/*
 * Fetches and holds the lobby's jackpot data. A singleton asks the server for all machines'
 * jackpot info, and its callback turns the reply into linked-pool and single-pool icon arrays, VIP
 * gating values, a high-roller grand winner and a winner history list. The parsing helpers at the
 * end build the three data classes from JSON entries and from type, event and frame strings. After
 * parsing, the callback notifies OnGetMachineJpInfo, passes the history to the top-bar screen and
 * the HUD, and chooses the top-bar view. GetJackpotInfoBysMachineID then answers lookups from the
 * stored arrays until the next reply replaces them, while fish replies are only forwarded to the
 * static fish callback.
 */
using UnityEngine;
using System;

/// <summary>
/// Jackpot settings for one machine icon; -1 and empty string mean the server did not send the
/// value.
/// </summary>
public class MachineIconJPData
{
    // 機台icon所屬的jackpot type
    public JackpotType m_Type;
    // type時間顯示方式
    public JackpotEvent m_EventType;
    // frame
    public JackpotFrame m_Frame;
    // 機台ID
    public string m_sMachineID = string.Empty;
    // Jackpot彩金
    public double m_dJPCoin = -1;
    // 倒數時間
    public int m_iEndTime = -1;
    // 必中彩池現在金額
    public double m_dMustHitBy = -1;
    // 必中金額
    public float m_fMustHitRate = -1;
    // 連動ID
    public string m_sLinkID = string.Empty;
    // 二級加值門檻值
    public double m_dSecondaryThresholdValue = -1;
    // 連動背景
    public string m_sLinkingTheme = string.Empty;
}
/// <summary>
/// Filled by PaserJPWinnerHistoryDataFromJSON, or set field by field for the high-roller test
/// record; before that its strings are empty and m_dJPCoin is -1.
/// </summary>
public class JPWinnerHistoryData
{
    // type
    public JackpotType m_Type;
    // frame
    public JackpotFrame m_Frame;
    // 得獎者ID
    public string m_ID = string.Empty;
    // 得獎者好友碼
    public string m_sFriendCode = string.Empty;
    // 中獎機台ID
    public string m_sMachineID = string.Empty;
    // 中獎金額
    public double m_dJPCoin = -1;

    // 得獎者名稱
    public string m_sName = string.Empty;
    // 得獎者類型
    public ThirdPartyType m_ThirdPartyType;
    // 得獎者第三方平台ID
    public string m_sThirdPartyID = string.Empty;
    // 得獎者第三方平台頭像URL
    public string m_sThirdPartyPicUrl = string.Empty;
    /// <summary>
    /// For CN IP-country users, the name goes through the CN word filter before display.
    /// </summary>
    public string sName
    {
        get
        {
            // The country check runs on every read of sName, so the filtered text is never stored
            // and m_sName keeps the raw nickname.
            if (UserData.Instance.m_sIPCountry == "CN")
            {
                return CnBanWords.Instance.GetCNModifyWords(m_sName);
            }
            else
            {
                return m_sName;
            }
        }
    }

}
/// <summary>
/// Top-bar pool values; -1 means not received.
/// </summary>
public class TopbarJackpotData
{
    // Game JK
    public double m_dGrand = -1;
    // 主管
    public double m_dMinor = -1;
    // 母管
    public double m_dMajor = -1;
    // 倒數時間
    public int m_iEndTime = -1;
}

/// <summary>
/// Singleton that fetches machine jackpot info and winner history from the server and shares the
/// results.
/// </summary>
public class LobbyMachineJackpotCtrl
{
    public delegate void GetMachineJpInfo();
    /// <summary>
    /// A public delegate field rather than an event, so an = assignment anywhere replaces every
    /// other subscriber; GetJPInfoCallback invokes it with no arguments once per reply.
    /// </summary>
    public GetMachineJpInfo OnGetMachineJpInfo;

    /// <summary>
    /// Static events, so subscribers stay attached across every fetch.
    /// </summary>
    public static event Ark.ArkClient.ArkCallback s_SlotCallback = null;
    public static event VoidJSONCallBack s_FishCallback = null;

    /// <summary>
    /// Built by the static initializer and never reassigned, so Instance never returns null and
    /// every caller shares the same arrays and flags.
    /// </summary>
    private static LobbyMachineJackpotCtrl _Instance = new LobbyMachineJackpotCtrl();
    public static LobbyMachineJackpotCtrl Instance
    {
        get { return _Instance;  }
    }

    public TopbarJackpotData m_HighRollerJackpot = new TopbarJackpotData();
    /// <summary>
    /// Set only when a reply's winner_info holds a highroller_grand_winner with jp_id;
    /// GetJPInfoCallback never clears it, so a later reply without one keeps the previous winner.
    /// </summary>
    public JPWinnerHistoryData m_HighRollerJackpotGrandWinner;
    /// <summary>
    /// Holds only what ResolveWinnerHistoryData copied; GetJPInfoCallback does not reset it, so it
    /// keeps the last non-empty list.
    /// </summary>
    private JPWinnerHistoryData[] m_JPWinnerHistoryDataAry;
    /// <summary>
    /// Linked pools from jp_info, with the single fish_jp entry appended last; set to null at the
    /// start of every reply.
    /// </summary>
    private MachineIconJPData[] m_MachineIconJPDataAry;
    /// <summary>
    /// Single-machine pools from ingame_jp; null after any reply that has no entries there.
    /// </summary>
    private MachineIconJPData[] m_MachineIconSingleJPDataAry;
    /// <summary>
    /// Zero when the reply lacks vip_limit; JackpotSill subtracts one from it to pick the Limit
    /// badge sprite.
    /// </summary>
    private int m_iVipLimit;

    /// <summary>
    /// Read once when the singleton is constructed, so every later send goes through that same
    /// NetCnct object.
    /// </summary>
    private NetCnct m_NetCnct = NetCnct.Instance;

    /// <summary>
    /// True until a reply says otherwise; when it is false, JackpotSill shows the Limit badge for a
    /// qualifying bet instead of V.
    /// </summary>
    private bool m_isCanJackpot = true;

    public MachineIconJPData[] GetMachineIconJPDataAry
    {
        get{ return m_MachineIconJPDataAry; }
    }

    public MachineIconJPData[] GetMachineIconSingleJPDataAry
    {
        get { return m_MachineIconSingleJPDataAry; }
    }
    public int iVipLimit
    {
        get { return m_iVipLimit; }
    }

    public bool isCanJackpot
    {
        get { return m_isCanJackpot; }
    }

    /// <summary>
    /// Switches the top bar to the jackpot view while inside a JACKPOT-type machine or while the
    /// HRC layer A pool is positive; otherwise it shows winners.
    /// </summary>
    private void SetTopbarJackpotScreen()
    {
        // Both conditions need the MACHINE state. Example: inside a machine whose type is not
        // JACKPOT, the jackpot view still appears when the HRC_LAYER_A top-bar coin is 12.5; in
        // any other state the winner view is chosen.
        if ((DragonCtrl.State == DragonCtrl.DragonState.MACHINE && JackpotNumberCount.MonoRef.GetJackpotType(DragonCtrl.s_sNowMachineID) == JackpotType.JACKPOT)
            || (DragonCtrl.State == DragonCtrl.DragonState.MACHINE && JackpotNumberCount.MonoRef.GetTopbarCoin(JackpotType.HRC_LAYER_A) > 0))
        {
            // When the screen is not loaded, neither view is set and nothing else happens.
            if (TopbarJackpotScreen.MonoRef != null)
            {
                TopbarJackpotScreen.MonoRef.Root(true, TopbarJackpotScreen.ScreenType.JACKPOT);
            }
        }
        else
        {
            if (TopbarJackpotScreen.MonoRef != null)
            {
                TopbarJackpotScreen.MonoRef.Root(true, TopbarJackpotScreen.ScreenType.WINNER);
            }
        }
    }

    /// <summary>
    /// Null until a reply brings a non-empty history while the top-bar screen exists.
    /// </summary>
    public JPWinnerHistoryData[] GetWinnerHistoryData
    {
        get { return m_JPWinnerHistoryDataAry; }
    }

    /// <summary>
    /// Linked pools (JACKPOT/GRAND) take priority over single-machine pools with the same machine
    /// ID; returns null when nothing matches.
    /// </summary>
    public MachineIconJPData GetJackpotInfoBysMachineID(string _sMachineID)
    {
        // The early null return happens only when both arrays are null or empty; each loop below
        // checks its own array for null, because one can be empty while the other has entries.
        if (m_MachineIconSingleJPDataAry == null || m_MachineIconSingleJPDataAry.Length <= 0)
        {
            if(m_MachineIconJPDataAry == null || m_MachineIconJPDataAry.Length <= 0)
            {
                return null;
            }
        }
        if (m_MachineIconJPDataAry != null)
        {
            for (int j = 0; j < m_MachineIconJPDataAry.Length; j++)
            {
                // The first match wins. Linked entries of any other type, such as MAJOR or NONE,
                // are never returned by this method.
                if (m_MachineIconJPDataAry[j].m_sMachineID == _sMachineID
                    && (m_MachineIconJPDataAry[j].m_Type == JackpotType.JACKPOT || m_MachineIconJPDataAry[j].m_Type == JackpotType.GRAND))
                {
                    return m_MachineIconJPDataAry[j];
                }
            }
        }
        if (m_MachineIconSingleJPDataAry != null)
        {
            for (int j = 0; j < m_MachineIconSingleJPDataAry.Length; j++)
            {
                // Single-pool entries of type JACKPOT or GRAND are skipped here; only these four
                // types match.
                if (m_MachineIconSingleJPDataAry[j].m_sMachineID == _sMachineID
                    && (m_MachineIconSingleJPDataAry[j].m_Type == JackpotType.INGAME 
                    || m_MachineIconSingleJPDataAry[j].m_Type == JackpotType.PROGRESSIVE
                    || m_MachineIconSingleJPDataAry[j].m_Type == JackpotType.ATLANTIS_GRAND
                    || m_MachineIconSingleJPDataAry[j].m_Type == JackpotType.ATLANTIS_MAJOR))
                {
                    return m_MachineIconSingleJPDataAry[j];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Does nothing and leaves the stored history unchanged when the screen is absent, so the data
    /// is dropped in that case.
    /// </summary>
    public void ResolveWinnerHistoryData(JPWinnerHistoryData[] _JPWinnerHistoryDataAry)
    {
        // A null or empty list returns before the screen is touched, so the stored history stays
        // as it was.
        if(_JPWinnerHistoryDataAry == null || _JPWinnerHistoryDataAry.Length <= 0)
        { return; }
        if (TopbarJackpotScreen.MonoRef == null) { return; }
        // The screen gets the caller's own array, while the field below gets a new array, so later
        // changes to the caller's slots do not reach the stored history.
        TopbarJackpotScreen.MonoRef.SetWinnerData(_JPWinnerHistoryDataAry, false, false);
        m_JPWinnerHistoryDataAry = null;
        // Shallow copy: the array is new, but its entries are shared with the caller.
        m_JPWinnerHistoryDataAry = new JPWinnerHistoryData[_JPWinnerHistoryDataAry.Length];
        for(int i = 0; i < _JPWinnerHistoryDataAry.Length; i++)
        {
            m_JPWinnerHistoryDataAry[i] = _JPWinnerHistoryDataAry[i];
        }
    }

    private void ResolveWinnerHUDData(JSON[] _JsonData)
    {
        // Receives the raw winner_history JSON entries, which may be null or empty when the reply
        // had no history. IsFirstTime is cleared only after this call, so the first call still
        // sees its previous value.
        HUDCtrl.Instance.ResolveJackpotData(_JsonData);
        HUDCtrl.Instance.IsFirstTime = false;
    }
    public void SendGetJPInfo(string _sMachineID)
    {
        // The parameter is ignored; every request asks for all machines.
        _sMachineID = "all";
        JSON cmdData = new JSON();
        cmdData["game_id"] = _sMachineID;        
        // Nothing is returned here; the reply is handled later by GetJPInfoCallback.
        m_NetCnct.SendCmd(CMD.GET_JP_INFO, cmdData, new Ark.ArkClient.ArkCallback(GetJPInfoCallback), CmdData.LEVEL.IGNORE, 0);
    }
    
    /// <summary>
    /// Both arrays are cleared first, so a failed or empty reply leaves no stale icon data.
    /// </summary>
    public void GetJPInfoCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        m_MachineIconJPDataAry = null;
        m_MachineIconSingleJPDataAry = null;
        // Kept local, so the history reaches the screen only after the try/catch, and only when
        // parsing produced entries.
        JPWinnerHistoryData[] _JPWinnerHistoryDataAry = null;
        try
        {
            // Any exception from here on is logged by the catch, and the notification and top-bar
            // steps after it still run.
            JSON data = cmdData.ToJSON("data");
            
            // Returning inside the try still runs the code after the catch, so listeners and the
            // top bar are refreshed with empty data.
            if(data.fields == null || data.fields.Count == 0)
            {
                return;
            }

            var fields = data.fields;

            // VIP限制層級
            if (fields.ContainsKey("vip_limit"))
            {
                // A missing key resets both VIP fields to the defaults (0, jackpot allowed)
                // instead of keeping old values.
                m_iVipLimit = data.ToInt("vip_limit");
            }
            else
            {
                m_iVipLimit = 0;
            }

            //VIP限制層級(外部設定檔) true:玩家可玩；false:玩家不可玩
            if (fields.ContainsKey("can_jackpot"))
            {
                m_isCanJackpot = data.ToBoolean("can_jackpot");
            }
            else
            {
                m_isCanJackpot = true;
            }

            if(data != null)
            {
                // 機台icon
				if(fields.ContainsKey("jp_info"))
				{
	                // Each entry becomes a MachineIconJPData through
	                // ParserMachineIconJPDataFromJSON; an empty array leaves the field null, as it
	                // was cleared above.
	                JSON[] jpInfoJSONAry = data.ToArray<JSON>("jp_info");
	                if (jpInfoJSONAry != null && jpInfoJSONAry.Length > 0)
	                {
	                    m_MachineIconJPDataAry = new MachineIconJPData[jpInfoJSONAry.Length];
	                    for (int i = 0; i < jpInfoJSONAry.Length; i++)
	                    {
	                        m_MachineIconJPDataAry[i] = ParserMachineIconJPDataFromJSON(jpInfoJSONAry[i]);
	                        
	                    }
	                }
				}
                // 獨立彩池
				if(fields.ContainsKey("ingame_jp"))
				{
	                JSON[] jpInfoSingleJSONAry = data.ToArray<JSON>("ingame_jp");
	                if (jpInfoSingleJSONAry != null && jpInfoSingleJSONAry.Length > 0)
	                {
	                    m_MachineIconSingleJPDataAry = new MachineIconJPData[jpInfoSingleJSONAry.Length];
	                    for (int i = 0; i < jpInfoSingleJSONAry.Length; i++)
	                    {
	                        m_MachineIconSingleJPDataAry[i] = ParserMachineIconJPDataFromJSON(jpInfoSingleJSONAry[i]);
	                    }
	                }
				}
                // Exactly one fish pool entry is appended after the machine pools, which makes it
                // reachable by GetJackpotInfoBysMachineID.
                if(fields.ContainsKey("fish_jp"))
                {
                    JSON jpFishJSON = data.ToJSON("fish_jp");
                    if (jpFishJSON != null)
                    {                        
                        int iJPFishAmount = 1;
                        int iDestinationIndex = 0;
                        MachineIconJPData[] LastMachineIconJPDataAry = null;
                        // Example: with 3 linked entries the new array has 4 slots, CopyTo fills 0
                        // to 2, iDestinationIndex is 3 and the loop runs once for i = 3. With no
                        // linked entries the array has 1 slot and i is 0.
                        if (m_MachineIconJPDataAry != null && m_MachineIconJPDataAry.Length > 0)
                        {
                            LastMachineIconJPDataAry = new MachineIconJPData[m_MachineIconJPDataAry.Length + iJPFishAmount];                            
                            m_MachineIconJPDataAry.CopyTo(LastMachineIconJPDataAry,0);
                            iDestinationIndex = m_MachineIconJPDataAry.Length;
                        }
                        else
                        {
                            LastMachineIconJPDataAry = new MachineIconJPData[iJPFishAmount];
                        }
                        for(int i = iDestinationIndex; i < iDestinationIndex + iJPFishAmount; i++)                        
                        {
                            LastMachineIconJPDataAry[i] = ParserMachineIconJPDataFromJSON(jpFishJSON);
                        }
                        if (LastMachineIconJPDataAry != null && LastMachineIconJPDataAry.Length > 0)
                        {
                            m_MachineIconJPDataAry = LastMachineIconJPDataAry;
                        }

                    }
                }
                // 獲獎名單
				if(fields.ContainsKey("winner_info"))
				{
	                JSON winnerInfoJSON = data.ToJSON("winner_info");

	                // 特殊處理 HighRoller
	                JSON highroller_grand_winner = winnerInfoJSON.ToJSON("highroller_grand_winner");

	                // A grand winner without jp_id is ignored, and the winner from an earlier
	                // reply is kept.
	                if (highroller_grand_winner != null && highroller_grand_winner.fields.ContainsKey("jp_id"))
	                {
	                    m_HighRollerJackpotGrandWinner = null;
	                    // Parsed with _isHR true, so its m_ID is jp_id alone, with no create_time.
	                    m_HighRollerJackpotGrandWinner = PaserJPWinnerHistoryDataFromJSON(highroller_grand_winner, true);
	                }

	                JSON[] winnerHistoryJSONAry = winnerInfoJSON.ToArray<JSON>("winner_history");
	                if (winnerHistoryJSONAry != null && winnerHistoryJSONAry.Length > 0)
	                {
	                    _JPWinnerHistoryDataAry = new JPWinnerHistoryData[winnerHistoryJSONAry.Length];
	                    for (int i = 0; i < winnerHistoryJSONAry.Length; i++)
	                    {
	                        _JPWinnerHistoryDataAry[i] = PaserJPWinnerHistoryDataFromJSON(winnerHistoryJSONAry[i],false);
	                    }
                        // The HUD gets the raw JSON while the screen later gets the parsed list.
                        // In this branch the high-roller grand winner is not added to the list.
                        ResolveWinnerHUDData(winnerHistoryJSONAry);
	                }
	                else
	                {
						// With no history, the list holds only the high-roller grand winner
						// parsed above, when there is one.
						if (m_HighRollerJackpotGrandWinner != null)
						{
	                    _JPWinnerHistoryDataAry = new JPWinnerHistoryData[1];
	                    _JPWinnerHistoryDataAry[0] = m_HighRollerJackpotGrandWinner;
						}
                        // Here the HUD receives the null or empty history array, not the grand
                        // winner placed in the list above.
                        ResolveWinnerHUDData(winnerHistoryJSONAry);
	                }
				}
            }

			// Relays the raw data to slot listeners with a fixed Ok status and serial "1".
			if(s_SlotCallback != null) 
				s_SlotCallback(string.Empty, Ark.ArkClient.ResultStatus.Ok, data, "1", null, null);
        }
        catch (SystemException e)
        {
            // Only the exception is logged. Values set before the throw, such as the VIP fields or
            // one icon array, keep what was parsed.
            Debug.LogError(e);
        }

        // Runs after the catch, so listeners are told even when parsing threw.
        if (OnGetMachineJpInfo != null)
        {
            OnGetMachineJpInfo();
        }

        // An empty history leaves the list already shown and stored in place, since
        // ResolveWinnerHistoryData is skipped.
        if (_JPWinnerHistoryDataAry != null && _JPWinnerHistoryDataAry.Length > 0)
        {
            ResolveWinnerHistoryData(_JPWinnerHistoryDataAry);
        }
        // Runs on every reply, including empty or failed ones, so the top-bar view follows the
        // current state and pools.
        SetTopbarJackpotScreen();
    }

    public void SendGetFishJPInfo()
    {
        // Not sent while already in fish hunter mode; the level asks for retry on failure.
        if (DragonCtrl.State != DragonCtrl.DragonState.FISH_HUNTER)
            m_NetCnct.SendCmd(CMD.GET_FISH_JP_INFO, (JSON)null, new Ark.ArkClient.ArkCallback(GetFishJPInfoCallback), CmdData.LEVEL.IGNORE_BUT_RETRY, 0);
    }
    public void GetFishJPInfoCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        try
        {
            // The data object is forwarded unparsed and nothing is stored; with no subscriber the
            // reply is dropped.
            if (cmdData.fields.ContainsKey("data"))
            {
                JSON jpFishJSON = cmdData.ToJSON("data");
                if (s_FishCallback != null && jpFishJSON != null)
                {
                    s_FishCallback(jpFishJSON);
                }
            }
        }
        catch (SystemException e)
        {
            Debug.LogError(e);
        }
    }
    #region Test 模擬資料

    // 創造 Jackpot 得獎名單
    JSON CreateJackpotWinnerHistoryData(string _sUserID, string _sNcikName, string _sBindType, double _dCoin, string _sJPType, string _sMachineID)
    {
        // Builds a winner record with user_id, nickname, third_party_info, jp_coin, type and
        // game_id; it has no jp_id or create_time.
        JSON jpTestData = new JSON();
        jpTestData["user_id"] = _sUserID;
        jpTestData["nickname"] = _sNcikName;
        JSON t_ThirdPartyInfoTestData = new JSON();
        t_ThirdPartyInfoTestData["id"] = string.Empty;
        t_ThirdPartyInfoTestData["type"] = _sBindType;
        t_ThirdPartyInfoTestData["pic_url"] = string.Empty;
        jpTestData["third_party_info"] = t_ThirdPartyInfoTestData;
        jpTestData["jp_coin"] = _dCoin;
        jpTestData["type"] = _sJPType;
        jpTestData["game_id"] = _sMachineID;
        return jpTestData;
    }

    /// <summary>
    /// Fills the grand winner field by hand instead of through PaserJPWinnerHistoryDataFromJSON, so
    /// m_Type keeps its enum default and the third-party type is set directly to FACEBOOK.
    /// </summary>
    void AddChoySunToWinnerHistory()
    {
        // 塞入 Jackpot 得獎名單
        JSON WinnerData = CreateJackpotWinnerHistoryData("10000001", "ChoySun","guest", 888888888, "major", "gdkLucky88");
        m_HighRollerJackpotGrandWinner = null;
        m_HighRollerJackpotGrandWinner = new JPWinnerHistoryData();
        m_HighRollerJackpotGrandWinner.m_sFriendCode = WinnerData.ToString("user_id");
        m_HighRollerJackpotGrandWinner.m_dJPCoin = WinnerData.ToDouble("jp_coin");
        m_HighRollerJackpotGrandWinner.m_sName = WinnerData.ToString("nickname");
        m_HighRollerJackpotGrandWinner.m_sMachineID = WinnerData.ToString("game_id");
        // No jp_id is set in the built record, so the ID is just the "_0" suffix on an absent
        // value.
        m_HighRollerJackpotGrandWinner.m_ID = WinnerData.ToString("jp_id") + "_0";
        m_HighRollerJackpotGrandWinner.m_ThirdPartyType = ThirdPartyType.FACEBOOK;
        m_HighRollerJackpotGrandWinner.m_sName = "ChoySun";
        m_HighRollerJackpotGrandWinner.m_sThirdPartyID = "FACEBOOK_USER_ID_PLACEHOLDER";
    }
    #endregion

    // 眉角多～
    public static JackpotType ParserJackpotTypeFromString(string _sJackpotType)
    {
        // Matching ignores case, and any other string, including empty, gives NONE. A null
        // argument throws, since Equals is called on it as an instance method.
        if (_sJackpotType.Equals("GRAND", StringComparison.OrdinalIgnoreCase))
        {
            return JackpotType.GRAND;
        }
        else if (_sJackpotType.Equals("MAJOR", StringComparison.OrdinalIgnoreCase))
        {
            return JackpotType.MAJOR;
        }
        else if (_sJackpotType.Equals("MINOR", StringComparison.OrdinalIgnoreCase))
        {
            return JackpotType.MINOR;
        }
        else if (_sJackpotType.Equals("JACKPOT", StringComparison.OrdinalIgnoreCase))
        {
            return JackpotType.JACKPOT;
        }
        else if (_sJackpotType.Equals("INGAME", StringComparison.OrdinalIgnoreCase))
        {
            return JackpotType.INGAME;
        }
        else if (_sJackpotType.Equals("PROGRESSIVE", StringComparison.OrdinalIgnoreCase))
        {
            return JackpotType.PROGRESSIVE;
        }
        else if (_sJackpotType.Equals("MINI", StringComparison.OrdinalIgnoreCase))
        {
            return JackpotType.MINI;
        }
        else if (_sJackpotType.Equals("INGOT", StringComparison.OrdinalIgnoreCase))
        {
            return JackpotType.INGOT;
        }

        else if (_sJackpotType.Equals("ATLANTIS_GRAND", StringComparison.OrdinalIgnoreCase))
        {
            return JackpotType.ATLANTIS_GRAND;
        }
        else if (_sJackpotType.Equals("ATLANTIS_MAJOR", StringComparison.OrdinalIgnoreCase))
        {
            return JackpotType.ATLANTIS_MAJOR;
        }

        return JackpotType.NONE;
    }

    public static JackpotEvent ParserJackpotEventTypeFromString(string _sJackpotEventType)
    {
        // Example: "must_hit" and "MUST_HIT" both give MUST_HIT, while "NORMAL" gives NONE; NORMAL
        // is assigned only when an entry has no jp_event.
        if (_sJackpotEventType.Equals("LIMIT", StringComparison.OrdinalIgnoreCase))
        {
            return JackpotEvent.LIMIT;
        }
        else if (_sJackpotEventType.Equals("MUST_HIT", StringComparison.OrdinalIgnoreCase))
        {
            return JackpotEvent.MUST_HIT;
        }

        return JackpotEvent.NONE;
    }

    /// <summary>
    /// Unknown frames fall back to DEFAULT instead of NONE.
    /// </summary>
    public JackpotFrame ParserJackpotFrameFromString(string _sJackpotFrame)
    {
        _sJackpotFrame = _sJackpotFrame.ToUpper();
        // Example: "golden_reel" gives GOLDEN_REEL, while "SILVER" or an empty string gives
        // DEFAULT, the same as "default".
        if (_sJackpotFrame.Equals("DEFAULT", StringComparison.OrdinalIgnoreCase))
        {
            return JackpotFrame.DEFAULT;
        }
        else if (_sJackpotFrame.Equals("GOLDEN_REEL", StringComparison.OrdinalIgnoreCase))
        {
            return JackpotFrame.GOLDEN_REEL;
        }
        else if (_sJackpotFrame.Equals("DRAGON_GATE", StringComparison.OrdinalIgnoreCase))
        {
            return JackpotFrame.DRAGON_GATE;
        }
        else if (_sJackpotFrame.Equals("ATLANTIS", StringComparison.OrdinalIgnoreCase))
        {
            return JackpotFrame.ATLANTIS;
        }

        return JackpotFrame.DEFAULT;
    }

    /// <summary>
    /// Type and frame strings are upper-cased before parsing; missing jp_event means NORMAL.
    /// </summary>
    MachineIconJPData ParserMachineIconJPDataFromJSON(JSON _DataJSON)
    {
        MachineIconJPData t_MachineIconJPData = new MachineIconJPData();

        // Fields not read here, such as m_dJPCoin, keep their -1 default, so icon entries never
        // carry a coin amount from this parser.
        t_MachineIconJPData.m_sMachineID = _DataJSON.ToString("game_id");
        t_MachineIconJPData.m_sLinkID = _DataJSON.ToString("linking_id");
        t_MachineIconJPData.m_Type = ParserJackpotTypeFromString(_DataJSON.ToString("jp_type").ToUpper());
        t_MachineIconJPData.m_dSecondaryThresholdValue = _DataJSON.ToDouble("secondary_threshold");
        t_MachineIconJPData.m_sLinkingTheme = _DataJSON.ToString("linking_theme");
        t_MachineIconJPData.m_Frame = ParserJackpotFrameFromString(_DataJSON.ToString("jp_frame"));

        if (_DataJSON.fields.ContainsKey("jp_event"))
        {
            JSON jp_event = _DataJSON.ToJSON("jp_event");
            // Only MUST_HIT and LIMIT fill extra fields; any other event string becomes NONE and
            // keeps the -1 defaults for must-hit values and end time.
            t_MachineIconJPData.m_EventType = ParserJackpotEventTypeFromString(jp_event.ToString("event").ToUpper());

            if (t_MachineIconJPData.m_EventType == JackpotEvent.MUST_HIT)
            {
                t_MachineIconJPData.m_dMustHitBy = jp_event.ToDouble("must_hit_by");
                // Example: a rate of 0 or -0.5 becomes 0.8, while 0.95 is kept; m_dMustHitBy gets
                // no such default.
                t_MachineIconJPData.m_fMustHitRate = jp_event.ToFloat("must_hit_rate");
                if (t_MachineIconJPData.m_fMustHitRate <= 0)
                {
                    // A missing or non-positive must-hit rate defaults to 0.8.
                    t_MachineIconJPData.m_fMustHitRate = 0.8f;
                }
            }
            else if (t_MachineIconJPData.m_EventType == JackpotEvent.LIMIT)
            {
                // end_time is read from the entry itself, not from jp_event.
                t_MachineIconJPData.m_iEndTime = _DataJSON.ToInt("end_time");
            }
        }
        else
        {
            t_MachineIconJPData.m_EventType = JackpotEvent.NORMAL;
        }

        return t_MachineIconJPData;
    }

    JPWinnerHistoryData PaserJPWinnerHistoryDataFromJSON(JSON _DataJSON, bool _isHR)
    {
        JPWinnerHistoryData t_JPWinnerHistoryData = new JPWinnerHistoryData();
        if (!_isHR)
        {
            // Regular entries append create_time to jp_id so that repeat wins of the same pool get
            // distinct IDs.
            t_JPWinnerHistoryData.m_ID = _DataJSON.ToString("jp_id") + _DataJSON.ToString("create_time");
        }
        else
        {
            t_JPWinnerHistoryData.m_ID = _DataJSON.ToString("jp_id");
        }
        t_JPWinnerHistoryData.m_dJPCoin = _DataJSON.ToDouble("jp_coin");
        t_JPWinnerHistoryData.m_sFriendCode = _DataJSON.ToString("user_id");
        t_JPWinnerHistoryData.m_sName = _DataJSON.ToString("nickname");
        t_JPWinnerHistoryData.m_sMachineID = _DataJSON.ToString("game_id");
        // Uses the same jp_type key and upper-casing as machine entries, so unknown types also
        // become NONE here.
        t_JPWinnerHistoryData.m_Type = ParserJackpotTypeFromString(_DataJSON.ToString("jp_type").ToUpper());

        JSON third_party_info_DataJSON = _DataJSON.ToJSON("third_party_info");
        t_JPWinnerHistoryData.m_sThirdPartyID = third_party_info_DataJSON.ToString("id");
        string t_sBindType = third_party_info_DataJSON.ToString("type");
        // Bind types are compared case-sensitively with ==, unlike jackpot types, so "Facebook" or
        // "GUEST" lands in the final guest branch.
        if (t_sBindType == "facebook")
        {
            t_JPWinnerHistoryData.m_ThirdPartyType = ThirdPartyType.FACEBOOK;
        }
        else if (t_sBindType == "guest")
        {
            t_JPWinnerHistoryData.m_ThirdPartyType = ThirdPartyType.GUEST;
        }
        else if (t_sBindType == "igs")
        {
            t_JPWinnerHistoryData.m_ThirdPartyType = ThirdPartyType.DALVEREX;
        }
        else if (t_sBindType == "twitter")
        {
            t_JPWinnerHistoryData.m_ThirdPartyType = ThirdPartyType.TWITTER;
            // Only twitter and wechat entries carry a picture URL.
            t_JPWinnerHistoryData.m_sThirdPartyPicUrl = third_party_info_DataJSON.ToString("pic_url");
        }
        else if (t_sBindType == "wechat")
        {
            t_JPWinnerHistoryData.m_ThirdPartyType = ThirdPartyType.WECHAT;
            t_JPWinnerHistoryData.m_sThirdPartyPicUrl = third_party_info_DataJSON.ToString("pic_url");
        }
        else
        {
            // Unknown bind types are treated as guest.
            t_JPWinnerHistoryData.m_ThirdPartyType = ThirdPartyType.GUEST;
        }
        return t_JPWinnerHistoryData;
    }
}
