using System;
using UnityEngine;

/// <summary>
/// The player's state as the server last reported it: filled by the LOGIN reply
/// (NetCnct.CmdLoginCallback), the ENTER_MAIN_LOBBY reply (LoadingHost) and later replies, read by
/// every window. Coin and gem changes tell their listeners. The machine recovery strings (what a cut
/// off GDK round needs to be rebuilt) are kept per machine in local storage.
/// </summary>
public class UserData
{
    private static UserData s_Instance = null;
    public static UserData Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new UserData();
            }
            return s_Instance;
        }
    }

    public Action OnUpdateCoinCallBack;
    public Action OnUpdateGemCallBack;

    private double m_dCoin = 0;
    public double m_dCoinNum
    {
        get { return m_dCoin; }
        set
        {
            m_dCoin = value;
            if (OnUpdateCoinCallBack != null)
            {
                OnUpdateCoinCallBack();
            }
        }
    }

    private double m_dGem = 0;
    public double m_dGemNum
    {
        get { return m_dGem; }
        set
        {
            m_dGem = value;
            if (OnUpdateGemCallBack != null)
            {
                OnUpdateGemCallBack();
            }
        }
    }

    public double m_dTicket = 0;
    public int m_iLv = 1;
    public double m_dExpNum = 0;
    public double m_dExpMin = 0;
    public double m_dExpMax = 0;

    public VIPInfo m_VIPInfo = new VIPInfo();
    public int m_iVIPLv
    {
        get { return m_VIPInfo.m_iVIPLv; }
        set { m_VIPInfo.m_iVIPLv = value; }
    }
    /// <summary>The VIP points: the VIP info's.</summary>
    public int m_iVPNum
    {
        get { return m_VIPInfo.m_iVIPPoint; }
        set { m_VIPInfo.m_iVIPPoint = value; }
    }
    /// <summary>VP needed for the next VIP level; below 0 when the server did not say.</summary>
    public int m_iVPMax = -1;
    public int m_iVPInterval = 0;
    /// <summary>Share of the next level's VP already reached (0..1).</summary>
    public float m_fVPRate
    {
        get { return m_iVPMax > 0 ? Mathf.Clamp01((float)m_iVPNum / m_iVPMax) : 0f; }
    }

    /// <summary>The account ids come from the Ark login held by NetCnct.</summary>
    public string m_sArkID { get { return NetCnct.Instance.ArkID; } }
    public string m_sArkToken { get { return NetCnct.Instance.ArkToken; } }
    public Ark.ArkClient.LoginType m_ThirdPartyType { get { return NetCnct.Instance.m_LoginType; } }

    public string m_sName = string.Empty;
    public string sName { get { return m_sName; } }
    public string m_sCustomCountryKey = string.Empty;
    public string m_sIPCountry = string.Empty;
    public string m_sIPCity = string.Empty;
    public string m_sCountry = string.Empty;
    public string m_sUserCurrency = string.Empty;
    public int m_iCreatAccountTime = -1;
    public double m_dDisplayNewbieCoin = 0;
    public bool m_bEnableForceLogout = false;
    public bool m_bPublishPermission = false;
    public JSON m_BindRewardJson = null;
    public Ark.ArkLog.Channel m_Channel = Ark.ArkLog.Channel.Apk;
    public int m_TimeZone = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours;
    public string m_sLongitude = string.Empty;
    public string m_sLatitude = string.Empty;

    public bool m_bIsPKTutorialOpenFromServer = false;
    public bool m_bIsArenaTutorialOpenFromServer = false;
    public bool m_bIsFHPKTutorialOpenFromServer = false;
    public bool ShowFreePassLeftDay = false;
    public bool m_IsShowingLoadingPageInfoPic = false;

    public int m_iFriendSpaceCount = 0;
    public int m_iMaxFriendSpace = 0;

    // Third-party profiles.
    public DateTime m_Birthday = DateTime.MinValue;
    public string m_sEMail = string.Empty;
    public string m_sFBID = string.Empty;
    public string m_sFBName = string.Empty;
    public string m_sTWID = string.Empty;
    public string m_sTWName = string.Empty;
    public string m_sTWScreenName = string.Empty;
    public string m_sTWPicURL = string.Empty;
    /// <summary>The large picture is the normal one without Twitter's "_normal" size suffix.</summary>
    public string m_sTWBigPicURL { get { return m_sTWPicURL.Replace("_normal", string.Empty); } }
    public string m_sQQID = string.Empty;
    public string m_sQQName = string.Empty;
    public string m_sQQPicURL = string.Empty;
    public string m_sWeChatID = string.Empty;
    public string m_sWeChatName = string.Empty;
    public string m_sWeChatPicURL = string.Empty;
    public string m_sIGSID = string.Empty;
    public string m_sI17GameID = string.Empty;

    private int m_iMaxBetID = -1;

    public string m_sRecoveryFolder
    {
        get { return Application.persistentDataPath + "/Recovery/"; }
    }

    /// <summary>Clears what belongs to the last account; called when the app starts its login.</summary>
    public void Init()
    {
        OnUpdateCoinCallBack = null;
        OnUpdateGemCallBack = null;
        m_dCoin = 0;
        m_dGem = 0;
        m_dTicket = 0;
        m_iLv = 1;
        m_dExpNum = m_dExpMin = m_dExpMax = 0;
        m_VIPInfo = new VIPInfo();
        m_iVPMax = -1;
        m_sName = string.Empty;
        m_BindRewardJson = null;
        m_iMaxBetID = -1;
    }

    /// <summary>Stores the highest unlocked bet id; true when it changed (a new bet was unlocked).</summary>
    public bool CheckAndSetMaxBetID(int iMaxBetID)
    {
        bool bChanged = m_iMaxBetID != -1 && iMaxBetID > m_iMaxBetID;
        m_iMaxBetID = iMaxBetID;
        return bChanged;
    }

    public int GetMaxBetID()
    {
        return m_iMaxBetID;
    }

    /// <summary>A key the web pages use to log this account in: empty before login.</summary>
    public string GetUserDataHashString()
    {
        if (string.IsNullOrEmpty(m_sArkID) || string.IsNullOrEmpty(m_sArkToken))
        {
            return string.Empty;
        }
        return m_sArkID + "_" + BaseFunc_Crypt.GetMD5Hash(System.Text.Encoding.UTF8.GetBytes(m_sArkID + m_sArkToken));
    }

    private static string RecoveryKey(string sMachine, MachineRecord record)
    {
        return "Recovery_" + sMachine + "_" + record.ToString();
    }

    public string GetRecoveryString(string sMachine, MachineRecord record)
    {
        return PlayerPrefs.GetString(RecoveryKey(sMachine, record), string.Empty);
    }

    public void SetRecoveryString(string sMachine, MachineRecord record, string sValue)
    {
        PlayerPrefs.SetString(RecoveryKey(sMachine, record), sValue);
        PlayerPrefs.Save();
    }

    public void ClearRecoveryData(string sMachine)
    {
        foreach (MachineRecord record in Enum.GetValues(typeof(MachineRecord)))
        {
            PlayerPrefs.DeleteKey(RecoveryKey(sMachine, record));
        }
        PlayerPrefs.Save();
    }
}
