/*
 * Sends friend requests, deletions and acceptances for the current player over the shared NetCnct
 * connection and handles each reply. Each Send method builds a JSON body with type 0 and passes
 * its matching callback to SendCmd. Replies therefore come back through AddFriendCallback,
 * DeleteFriendCallback or AcceptFriendCallback. Only the add-friend reply is passed on, through
 * OnInviteFriendCallBack; the other two replies are only logged.
 */
using System;
using Ark;

public class InviteFriendMessageCtrl
{
	public delegate void InviteFriendCallBack(string _sMsg);

    /// <summary>
    /// Created eagerly when the class is first used, so every caller shares this one instance and
    /// its callback field.
    /// </summary>
    private static InviteFriendMessageCtrl _Instance = new InviteFriendMessageCtrl();

    NetCnct m_NetCnct = NetCnct.Instance;

    public static InviteFriendMessageCtrl Instance
    {
        get
        {
            return _Instance;
        }
    }

	/// <summary>
	/// A plain delegate field, not an event, so assigning to it replaces any handler already set;
	/// it receives the reply text from AddFriendCallback.
	/// </summary>
	public InviteFriendCallBack OnInviteFriendCallBack;

    public void SendAddFriend(string _sFriendCode)
    {
        JSON _MsgJs = new JSON();

        _MsgJs["type"] = 0;
        _MsgJs["id_code"] = _sFriendCode;

        m_NetCnct.SendCmd(CMD.ADD_FRIEND, _MsgJs, AddFriendCallback);
    }

    public void AddFriendCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // On a failed request the method logs and returns, so OnInviteFriendCallBack is not
        // invoked at all.
        if (status != ArkClient.ResultStatus.SUCCESS)
        {
            ArkDebug.LogError("GET_USER_DISPLAY_INFO callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() +
                              " error=" + www.error);
            return;
        }

        try
        {
            JSON _DataJs = cmdData.ToJSON("data");

            string _sMsg = string.Empty;
            bool _bIsReachLimit = false;

            // With no data object the listener still runs and receives an empty string.
            if (_DataJs != null)
            {
                _sMsg = _DataJs.ToString("error_msg");
				_bIsReachLimit = _DataJs.ToBoolean("reach_add_limit");

				// Reaching the add limit overrides any server error_msg with the fixed text
				// "limit" and also shows the player a localized popup; e.g. error_msg "x" with
				// reach_add_limit true passes "limit".
				if(_bIsReachLimit)
                {
					_sMsg = "limit";
					string _sShowMsg = MultLang.GetText(MultLangSet.Comm, Txt.SEND_INVITE_FRIEND_REACH_LIMIT);
					PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sShowMsg);
                }
            }

            if (OnInviteFriendCallBack != null)
            {
                OnInviteFriendCallBack(_sMsg);
            }
        }
        catch (Exception ex)
        {
            // A parse error ends the method here, so the listener is not told about that reply.
            Debug.LogError(ex.ToString());
        }
    }

    public void SendDeleteFriend(string _sFriendCode)
    {
        JSON _MsgJs = new JSON();

        _MsgJs["type"] = 0;
        // The sender's own ID comes from UserData, unlike the add request, which carries only the
        // friend code.
        _MsgJs["user_id"] = UserData.Instance.m_sArkID;
        _MsgJs["friend_id"] = _sFriendCode;


        m_NetCnct.SendCmd(CMD.DELETE_FRIEND, _MsgJs, DeleteFriendCallback);
    }

    public void DeleteFriendCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN,
        ArkConnModule www,
        JSON extraLocalData)
    {

        if (status != ArkClient.ResultStatus.SUCCESS)
        {
            ArkDebug.LogError("DeleteFriendCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() +
                              " error=" + www.error);
            return;
        }

        try
        {
            
			Debug.Log("OK", Debug.PrintLevel.all);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
    }

    public void SeneAcceptFriend(string _sFriendCode)
    {
        JSON _MsgJs = new JSON();

        _MsgJs["type"] = 0;
        _MsgJs["user_id"] = UserData.Instance.m_sArkID;
        _MsgJs["friend_id"] = _sFriendCode;
        // is_accepted is always true here; this class sends no refusal.
        _MsgJs["is_accepted"] = true;


        m_NetCnct.SendCmd(CMD.ACCEPT_FRIEND, _MsgJs, AcceptFriendCallback);
    }

    public void AcceptFriendCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN,
        ArkConnModule www,
        JSON extraLocalData)
    {

        if (status != ArkClient.ResultStatus.SUCCESS)
        {
            ArkDebug.LogError("AcceptFriendCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() +
                              " error=" + www.error);
            return;
        }

        try
        {

            Debug.LogError(" AcceptFriend OK");
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
    }
}
