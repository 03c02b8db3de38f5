/*
 * Holds the type, ID and token of the current login as one record. Set replaces all three at once.
 * Reset returns them to LoginType.Unknown and empty strings, then calls Local.CleanFBLoinInfo.
 */
using System;
using Ark;

/// <summary>
/// 登录账户信息
/// </summary>
public class LoginInfo
{
    private ArkClient.LoginType m_Type;
    /// <summary>
    /// Starts empty rather than null, so ID and Token return an empty string before any Set.
    /// </summary>
    private string m_sID = string.Empty;
    private string m_sToken = string.Empty;

    public ArkClient.LoginType Type
    {
        get { return m_Type; }
    }

    public string ID
    {
        get { return m_sID; }
    }

    public string Token
    {
        get { return m_sToken; }
    }

    public void Set(ArkClient.LoginType type, string sID, string sToken)
    {
        m_Type = type;
        m_sID = sID;
        m_sToken = sToken;
    }
    
    public void Reset()
    {
        m_Type = ArkClient.LoginType.Unknown;
        m_sID = string.Empty;
        m_sToken = string.Empty;

        Local.CleanFBLoinInfo();
    }
}
