/*
 * Handles the birthday feature's server calls through one shared instance. Three entry points send
 * the same GET_BIRTHDAY_STATUS command and differ only in their reply handler: GetBirthStatus may
 * open the birthday window, OnSendCoinReward reports the reward amount, and CheckBirthStatus
 * lights the birthday notice on the down bar. SendPlayerBirth stores the chosen date and applies
 * the returned coin total. Every reply passes through ErrorCodeHandler, and results reach the UI
 * through the public delegate fields, which a window assigns and clears.
 */
using System;
using Ark;

public class LuckyDayCtrl
{
    NetCnct m_NetCtrl;
    /// <summary>
    /// These delegate fields hold one target each and are replaced by assignment, so whichever
    /// window assigned them last receives every reply.
    /// </summary>
    public Action SendBirthDay;
    public Action<string, int> ShowErrorStringMsg;
    public Action BirthDayCallBack;
    public Action GetStatus;
    public Action<double> SendCoinReward;
    public delegate void GetBirthData(int _iIsOn);
    public GetBirthData OnGetBirthData;

    public bool m_bIsSuccess = false;

    /// <summary>
    /// Created as soon as the class is first used; LuckyDayWindow reaches it through Instance.
    /// </summary>
    private static LuckyDayCtrl _Instance = new LuckyDayCtrl();
    public static LuckyDayCtrl Instance
    {
        get { return _Instance; }
    }

    public LuckyDayCtrl()
    {
        m_NetCtrl = NetCnct.Instance;
    }

    /// <summary>
    /// App 開啟後 請求確認是否要填寫生日
    /// </summary>
    public void GetBirthStatus()
    {
        JSON _SendingData = new JSON();
        m_NetCtrl.SendCmd(CMD.GET_BIRTHDAY_STATUS, _SendingData, GetBirthStatusCallBack);
    }
    void GetBirthStatusCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // A failed request is only logged and none of the delegates are called.
        if (status != ArkClient.ResultStatus.SUCCESS)
        {//Send Error!

            ArkDebug.LogError("GetBirthStatusCallback callback: " +
                "sArkType=" + sArkType +
                " arkStatus=" + status.ToString() +
                " error=" + www.error);
            return;
        }

        // Continues only when the status id is 0; any other id has already been reported through
        // ShowErrorStringMsg.
        if (ErrorCodeHandler(cmdData.ToJSON("status").ToInt("id")))
        {
            JSON _DataJs = cmdData.ToJSON("data");
            int _iIsOn = _DataJs.ToInt("enable"); //玩家生日欄有無填寫
            double _dCoin = _DataJs.ToDouble("coin_reward");

            // With enable equal to 1 and the Loading scene not active, the birthday window pops
            // up; OnGetBirthData then receives the raw enable value either way.
            if (_iIsOn == 1 && LoadSceneManager.Instance.NowState != SceneState.Loading)
            {
                PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.PLAYER_BIRTHDAY_WINDOW, null);
            }

            if (OnGetBirthData != null)
            {
                OnGetBirthData(_iIsOn);
            }
        }
    }

    /// <summary>
    /// 檢查是否有未領取的生日禮金
    /// </summary>
    public void OnSendCoinReward()
    {
        JSON _SendingData = new JSON();
        m_NetCtrl.SendCmd(CMD.GET_BIRTHDAY_STATUS, _SendingData, GOnSendCoinRewardCallBack);
    }

    /// <summary>
    /// 檢查是否有未領取的生日禮金Callback
    /// </summary>
    /// <param name="sArkType"></param>
    /// <param name="status"></param>
    /// <param name="cmdData"></param>
    /// <param name="sSN"></param>
    /// <param name="www"></param>
    /// <param name="extraLocalData"></param>
    void GOnSendCoinRewardCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.SUCCESS)
        {//Send Error!
            ArkDebug.LogError("GetBirthStatusCallback callback: " +
                "sArkType=" + sArkType +
                " arkStatus=" + status.ToString() +
                " error=" + www.error);
            return;
        }

        if (ErrorCodeHandler(cmdData.ToJSON("status").ToInt("id")))
        {
            JSON _DataJs = cmdData.ToJSON("data");
            int _iIsOn = _DataJs.ToInt("enable"); //玩家生日欄有無填寫
            double _dCoin = _DataJs.ToDouble("coin_reward");

            // The reward is passed on only when enable is 1; otherwise SendCoinReward is not
            // called at all.
            if (_iIsOn == 1 && SendCoinReward != null)
            {
                SendCoinReward(_dCoin); //用來檢查是否有未領取的 _dCoin == 未領取欠款
            }
        }
    }
    //--------------------------------------------------

    /// <summary>
    /// 傳送日期
    /// </summary>
    public void SendPlayerBirth(string _sBirthday)
    {
        JSON _SendingData = new JSON();
        _SendingData["birthday"] = _sBirthday;
        m_NetCtrl.SendCmd(CMD.CHANGE_USER_BIRTHDAY, _SendingData, ChangePlayBirthCallBack);
    }
    /// <summary>
    /// 傳送日期Callback
    /// </summary>
    /// <param name="sArkType"></param>
    /// <param name="status"></param>
    /// <param name="cmdData"></param>
    /// <param name="sSN"></param>
    /// <param name="www"></param>
    /// <param name="extraLocalData"></param>
    void ChangePlayBirthCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.SUCCESS)
        {//Send Error!
            ArkDebug.LogError("SendGetCatShopInfoCallback callback: " +
                "sArkType=" + sArkType +
                " arkStatus=" + status.ToString() +
                " error=" + www.error);
            return;
        }

        if (ErrorCodeHandler(cmdData.ToJSON("status").ToInt("id")))
        {
            JSON json = cmdData.ToJSON("data");

            double _coinReward = json.ToDouble("coin_reward");
            // The new coin total is read from data.user_info.coin and is written to the top bar
            // and UserData only when both exist; BirthDayCallBack fires either way.
            double _dCoin = json.ToJSON("user_info").ToDouble("coin");

            if (MonoSingleton<TopBarMainRoot>.Instance != null && UserData.Instance != null)
            {
                MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBank(_dCoin);
                UserData.Instance.m_dCoinNum = _dCoin;
            }
            if (BirthDayCallBack != null) //讓UI可以知道有沒有更改完成
            {
                BirthDayCallBack();
            }
        }
    }


    /// <summary>
    /// 進入CtrlRoom確認是否填寫生日
    /// </summary>
    public void CheckBirthStatus()
    {
        JSON _SendingData = new JSON();
        m_NetCtrl.SendCmd(CMD.GET_BIRTHDAY_STATUS, _SendingData, CheckBirthStatusCallBack);
    }
    /// <summary>
    /// 進入CtrlRoom確認是否填寫生日CallBack
    /// </summary>
    /// <param name="sArkType"></param>
    /// <param name="status"></param>
    /// <param name="cmdData"></param>
    /// <param name="sSN"></param>
    /// <param name="www"></param>
    /// <param name="extraLocalData"></param>
    void CheckBirthStatusCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.SUCCESS)
        {//Send Error!

            ArkDebug.LogError("GetBirthStatusCallback callback: " +
                "sArkType=" + sArkType +
                " arkStatus=" + status.ToString() +
                " error=" + www.error);
            return;
        }

        if (ErrorCodeHandler(cmdData.ToJSON("status").ToInt("id")))
        {
            JSON _DataJs = cmdData.ToJSON("data");
            int _iIsOn = _DataJs.ToInt("enable"); //玩家生日欄有無填寫

            // Only switches the notice on; nothing here switches it off when enable is not 1.
            if (_iIsOn == 1 && DownBarManager.MonoRef != null)
            {
                DownBarManager.MonoRef.SetBirthNoticeDisplay(true);
            }
        }
    }


    /// <summary>
    /// Returns true only for id 0. Every other id, whether listed or not, maps to the same
    /// unexpected-error text, which is sent with the id to ShowErrorStringMsg when a listener is
    /// set.
    /// </summary>
    bool ErrorCodeHandler(int _iID)
    {
        bool _bResual = _iID == 0 ? true : false;
        string _sErrorStringMsg = string.Empty;

        switch (_iID)
        {
            case 0: // Success
                break;
            case 2:
                _sErrorStringMsg = MultLang.GetText(Txt.ERROR_UNEXPECTED);
                break;
            case 15:
                _sErrorStringMsg = MultLang.GetText(Txt.ERROR_UNEXPECTED);
                break;
            default:
                _sErrorStringMsg = MultLang.GetText(Txt.ERROR_UNEXPECTED);
                break;
        }

        if (!string.IsNullOrEmpty(_sErrorStringMsg) && ShowErrorStringMsg != null)
        {
            ShowErrorStringMsg(_sErrorStringMsg, _iID);
        }

        return _bResual;
    }
}
