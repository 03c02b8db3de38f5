/// <summary>
/// Another player as the friend list and profile pages show him (from GET_FRIENDS and
/// GET_USER_DISPLAY_INFO).
/// </summary>
public class FriendData
{
    /// <summary>The friendship as the server reports it; Facebook friends come from Facebook.</summary>
    public enum Status
    {
        None = 0,
        NeedToConfirm = 1,
        AlreadyConfirm = 2,
        FaceBookFriend = 3,
    }

    public string m_sFriendCode = string.Empty;
    public string m_sName = string.Empty;
    public string sName { get { return m_sName; } }
    public string m_sCountry = string.Empty;
    public string m_sFBID = string.Empty;
    public string m_sPicUrl = string.Empty;
    public ThirdPartyType m_ThirdPartyType = ThirdPartyType.GUEST;
    public string m_sThirdPartyID = string.Empty;
    public Status m_Status = Status.None;
    public int m_iLv = 0;
    public int m_iVIPLv = 0;
    public double m_dCoinNum = 0;
    public double m_dGem = 0;
    public double m_dTicket = 0;
    public double m_dSingleWin = 0;
    public double m_dTotaleWin = 0;
    public double m_dTotalSpin = 0;
    public double m_dTotalExp = 0;
    public int m_iFriendState = 0;
    public int m_iLastVisitDate = 0;
    public int m_iSendMsgStatus = 0;
    public bool m_isSendGiftEnable = false;
    public int m_iRenameEnable = 0;
    public int m_iRenameCostGem = 0;
    public int m_iNextResetTime = 0;
    public int m_iBirthEnable = 0;
    public string m_sBirthCustomBirth = string.Empty;
    public double m_dBirthCoinReward = 0;
}
