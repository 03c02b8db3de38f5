using Ark;

/// <summary>
/// The first daily bonus (daily sign-in), used when the remote config turns the dice version
/// (DailyBonusVer2Ctrl) off. The lobby asks GET_SIGN_PROMPT; when the reply's data "enable" is
/// true, OnGetSignPrompt(true) makes the lobby send DAILY_SIGN_BONUS, whose reply credits the
/// bonus (data "user_info" "coin" is the new balance) and raises OnGetSignPrompt(false), after which
/// the lobby goes on with its start-up queue. A failed or disabled prompt also raises false.
/// </summary>
public class DailyBonusCtrl
{
    public delegate void GetSignPrompt(bool _bIsOn);
    public GetSignPrompt OnGetSignPrompt;

    private NetCnct m_NetCnct = NetCnct.Instance;
    private static DailyBonusCtrl _Instance = new DailyBonusCtrl();
    private bool m_bIsWaitingBonus = false;

    public static DailyBonusCtrl Instance
    {
        get { return _Instance; }
    }

    public void SeneGetSignPrompt()
    {
        m_NetCnct.SendCmd(CMD.GET_SIGN_PROMPT, new JSON(), SignPromptCallBack);
    }

    private void SignPromptCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        bool bIsOn = false;
        if (status == ArkClient.ResultStatus.SUCCESS && cmdData != null)
        {
            JSON data = cmdData.ToJSON("data");
            bIsOn = data != null && data.ToBoolean("enable");
        }
        else
        {
            ArkDebug.LogError("SignPromptCallBack: sArkType=" + sArkType + " arkStatus=" + status.ToString());
        }
        RaiseSignPrompt(bIsOn);
    }

    /// <summary>Collects today's bonus; a second call while one is on its way is ignored.</summary>
    public void SeneGetSignBonus()
    {
        if (m_bIsWaitingBonus)
            return;
        m_bIsWaitingBonus = true;
        m_NetCnct.SendCmd(CMD.DAILY_SIGN_BONUS, new JSON(), SignBonusCallBack);
    }

    private void SignBonusCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        m_bIsWaitingBonus = false;
        if (status == ArkClient.ResultStatus.SUCCESS && cmdData != null)
        {
            JSON data = cmdData.ToJSON("data");
            if (data != null && data.fields.ContainsKey("user_info"))
            {
                UserData.Instance.m_dCoinNum = data.ToJSON("user_info").ToDouble("coin");
                if (TopBarMainRoot.Instance != null)
                    TopBarMainRoot.Instance.UpdateCoinBank(UserData.Instance.m_dCoinNum, true);
            }
        }
        else
        {
            ArkDebug.LogError("SignBonusCallBack: sArkType=" + sArkType + " arkStatus=" + status.ToString());
        }
        RaiseSignPrompt(false);
    }

    private void RaiseSignPrompt(bool _bIsOn)
    {
        if (OnGetSignPrompt != null)
            OnGetSignPrompt(_bIsOn);
    }
}
