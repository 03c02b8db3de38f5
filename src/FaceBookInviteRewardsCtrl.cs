/*
 * Collects two inputs for the invite window: the friends Facebook reports as invitable, and the
 * server's record of names already invited with the reward progress. CheckDataPrepare acts only
 * once both lists are non-null. It then drops already-invited names and moves up to c_iShowMax of
 * the rest into the shown list, keeping the remainder queued. One shared instance holds all state
 * across windows, so ResetData must run before a new round. Later server replies (names sent,
 * rewards taken) rewrite the same public fields and are announced through the events.
 */
using System;
using System.Collections.Generic;
using Ark;
using FunctionStructs;

/// <summary>
/// Facebook invite rewards. Gathers the player's Facebook friends who do not play yet
/// ("me/invitable_friends"; without a Facebook sign-in there are none) and the invite state
/// (GET_FACEBOOK_ALREADY_INVITOR_NAME; reply data "name_list", "earn_up_coin", "already_send",
/// "max_send", "cd_time", "play_game_friend", "reward_list" [{count, reward, state}]); once both
/// have arrived, OnDataPrepareFinish gets the friends not invited yet (at most c_iShowMax shown,
/// FullList adds more). Invites go out through Facebook's request dialog, which this build does
/// not have, so they come back cancelled; sent names are reported with SEND_FACEBOOK_INVITE_NAME
/// (reply as above) and reward steps collected with GET_INVITE_REWARD (reward_index).
/// </summary>
public class FaceBookInviteRewardsCtrl
{
    /// <summary>
    /// Handlers get the first page of not-invited friends each time CheckDataPrepare finds both
    /// inputs present.
    /// </summary>
    public delegate void DataPrepareFinish(List<FaceBookFriendInfo> _FBFriendDataList);
    public event DataPrepareFinish OnDataPrepareFinish;
    public event Action<bool> OnSelectFriendCount;
    public event Action<int> OnGetFBPlayGameFriend;
    public event Action OnSendFBInviteNameCallBack;
    public event Action<int> OnGetReward;
    public event Action<bool> OnGetFacebookSendInviteCallBack;
    public event Action<List<FaceBookFriendInfo>> OnCreatItemToFullList;
    /// <summary>Select all / clear all for the list rows.</summary>
    public event Action<bool> OnAllItemSwitch;

    /// <summary>
    /// Page size for the shown list. For example, 120 not-invited friends give 50 shown and 70
    /// waiting; FullList later refills toward 50 from the 70.
    /// </summary>
    private const int c_iShowMax = 50;

    /// <summary>
    /// Created on first use of the type and never replaced, so every field below outlives any
    /// single window until ResetData clears it.
    /// </summary>
    private static FaceBookInviteRewardsCtrl _Instance = new FaceBookInviteRewardsCtrl();
    public static FaceBookInviteRewardsCtrl Instance { get { return _Instance; } }

    public int m_iEarnUpCoin = 0;
    public int m_iAlreadySendAmount = 0;
    public int m_iMaxSendAmount = 0;
    public int m_iCDTime = 0;
    /// <summary>
    /// Kept only by AllItemSwitch and SetFriendCount; it is not recounted from the rows.
    /// </summary>
    public int m_iSelectFriendCount = 0;
    public List<FaceBookInviteRewardInfo> m_FaceBookInviteRewardInfo = new List<FaceBookInviteRewardInfo>();
    public List<FaceBookFriendInfo> m_ShowFriendList = new List<FaceBookFriendInfo>();

    /// <summary>
    /// Null means the Facebook reply has not arrived yet. CheckDataPrepare waits until this and
    /// m_sAlreadyInvitorNameList are both non-null.
    /// </summary>
    private List<FaceBookFriendInfo> m_FBFriendList = null;
    private List<string> m_sAlreadyInvitorNameList = null;
    /// <summary>
    /// Not-invited friends beyond the shown page. MoveToShow takes them from the front, so display
    /// order follows the Facebook reply order.
    /// </summary>
    private List<FaceBookFriendInfo> m_WaitFriendList = new List<FaceBookFriendInfo>();

    /// <summary>
    /// Setting both inputs back to null re-arms the wait in CheckDataPrepare. Without this, an old
    /// list from a previous round would let the page build as soon as only one fresh reply arrived.
    /// </summary>
    public void ResetData()
    {
        m_FBFriendList = null;
        m_sAlreadyInvitorNameList = null;
        m_ShowFriendList.Clear();
        m_WaitFriendList.Clear();
        m_iSelectFriendCount = 0;
    }

    public void SeneGetFackBookAlreadyInvitorName()
    {
        NetCnct.Instance.SendCmd(CMD.GET_FACEBOOK_ALREADY_INVITOR_NAME, new JSON(), AlreadyInvitorNameCallBack);
    }

    private void AlreadyInvitorNameCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // The list is created before the status check, so a failed reply still counts as arrived
        // (empty) and the window is not left waiting.
        m_sAlreadyInvitorNameList = new List<string>();
        if (IsReplyOK(status, cmdData))
        {
            JSON data = cmdData.ToJSON("data");
            m_sAlreadyInvitorNameList.AddRange(data.ToArray<string>("name_list"));
            // Invite counters and reward steps are refreshed only on a good reply; on failure they
            // keep their earlier values.
            ParseInviteState(data);
            if (OnGetFBPlayGameFriend != null)
                OnGetFBPlayGameFriend(data.ToInt("play_game_friend"));
        }
        CheckDataPrepare();
    }

    private static bool IsReplyOK(ArkClient.ResultStatus status, JSON cmdData)
    {
        // A reply is good only when the transport succeeded, a body came back and its status id is
        // 0.
        return status == ArkClient.ResultStatus.SUCCESS && cmdData != null && cmdData.ToJSON("status").ToInt("id") == 0;
    }

    private void ParseInviteState(JSON _Data)
    {
        m_iEarnUpCoin = _Data.ToInt("earn_up_coin");
        m_iAlreadySendAmount = _Data.ToInt("already_send");
        m_iMaxSendAmount = _Data.ToInt("max_send");
        m_iCDTime = _Data.ToInt("cd_time");
        // The steps are rebuilt from scratch each time. Their position in reward_list is the
        // reward_index that SendGetInviteReward sends back.
        m_FaceBookInviteRewardInfo.Clear();
        foreach (JSON step in _Data.ToArray<JSON>("reward_list"))
        {
            FaceBookInviteRewardInfo info = new FaceBookInviteRewardInfo();
            info.m_iCount = step.ToInt("count");
            info.m_Reward = step.ToDouble("reward");
            info.m_State = step.ToInt("state");
            m_FaceBookInviteRewardInfo.Add(info);
        }
    }

    public void SendGetFBFriend()
    {
        // Without a Facebook sign-in, an empty friend list is recorded at once so the page can
        // still build from the server data alone.
        if (!Facebook.Unity.FB.IsLoggedIn)
        {
            m_FBFriendList = new List<FaceBookFriendInfo>();
            CheckDataPrepare();
            return;
        }
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // Asks for up to 500 friends; only the one reply's "data" array is read.
        parameters.Add("limit", "500");
        Facebook.Unity.FB.API("me/invitable_friends", Facebook.Unity.HttpMethod.GET, OnGetFBFriend, parameters);
    }

    private void OnGetFBFriend(Facebook.Unity.IResult result)
    {
        // Created before the error check, so an error or null result still completes this input,
        // with no friends.
        m_FBFriendList = new List<FaceBookFriendInfo>();
        if (result != null && string.IsNullOrEmpty(result.Error))
        {
            JSON json = new JSON();
            json.serialized = result.RawResult;
            foreach (JSON friend in json.ToArray<JSON>("data"))
            {
                FaceBookFriendInfo info = new FaceBookFriendInfo();
                info.m_FBID = friend.ToString("id");
                info.m_sName = friend.ToString("name");
                // The photo address is nested as picture → data → url in the Graph reply.
                info.m_FBPicUrl = friend.ToJSON("picture").ToJSON("data").ToString("url");
                m_FBFriendList.Add(info);
            }
        }
        CheckDataPrepare();
    }

    /// <summary>The friend list did not come in time: the window goes on with none.</summary>
    public void GetFBFriendFail()
    {
        // Fills only the input still missing and keeps one that did arrive. If both were already
        // present, this just rebuilds the page and raises OnDataPrepareFinish again.
        if (m_FBFriendList == null)
            m_FBFriendList = new List<FaceBookFriendInfo>();
        if (m_sAlreadyInvitorNameList == null)
            m_sAlreadyInvitorNameList = new List<string>();
        CheckDataPrepare();
    }

    private void CheckDataPrepare()
    {
        if (m_FBFriendList == null || m_sAlreadyInvitorNameList == null)
            return;
        // Matching is by display name, not Facebook id. Every friend whose name appears in the
        // server list is dropped, including two friends who share a name.
        m_WaitFriendList = m_FBFriendList.FindAll(f => !m_sAlreadyInvitorNameList.Contains(f.m_sName));
        m_ShowFriendList.Clear();
        // A snapshot is taken before MoveToShow drains m_WaitFriendList, so the full not-invited
        // count is still known below.
        List<FaceBookFriendInfo> notInvited = new List<FaceBookFriendInfo>(m_WaitFriendList);
        MoveToShow(c_iShowMax);
        // With more than 50 not invited, handlers get a copy of the 50-row page; otherwise they
        // get the whole snapshot, which holds the same rows. Either way the list is separate from
        // m_ShowFriendList.
        if (OnDataPrepareFinish != null)
            OnDataPrepareFinish(notInvited.Count > c_iShowMax ? new List<FaceBookFriendInfo>(m_ShowFriendList) : notInvited);
    }

    private List<FaceBookFriendInfo> MoveToShow(int _iCount)
    {
        // Math.Min clamps to what is waiting, so asking for more than remains moves all of it.
        // GetRange needs a non-negative count, so callers must not ask for fewer than zero.
        List<FaceBookFriendInfo> moved = m_WaitFriendList.GetRange(0, Math.Min(_iCount, m_WaitFriendList.Count));
        m_WaitFriendList.RemoveRange(0, moved.Count);
        m_ShowFriendList.AddRange(moved);
        return moved;
    }

    /// <summary>Tops the shown list up again after invited friends left it.</summary>
    public void FullList()
    {
        // Moves only the gap up to the page size. For example, 42 shown and 20 waiting moves 8,
        // leaving 12 waiting; with nothing waiting, no event is raised.
        List<FaceBookFriendInfo> moved = MoveToShow(c_iShowMax - m_ShowFriendList.Count);
        if (moved.Count > 0 && OnCreatItemToFullList != null)
            OnCreatItemToFullList(moved);
    }

    public void AllItemSwitch(bool _isSelect)
    {
        // Select all counts only the shown page, not the friends still waiting.
        m_iSelectFriendCount = _isSelect ? m_ShowFriendList.Count : 0;
        if (OnAllItemSwitch != null)
            OnAllItemSwitch(_isSelect);
    }

    public void SetFriendCount(bool _isSelect)
    {
        // The count is clamped at zero, so an untick without a matching tick cannot make it
        // negative.
        m_iSelectFriendCount = Math.Max(0, m_iSelectFriendCount + (_isSelect ? 1 : -1));
        if (OnSelectFriendCount != null)
            OnSelectFriendCount(_isSelect);
    }

    /// <summary>The general invite dialog: not available without the Facebook SDK, so it is cancelled.</summary>
    public void SendInviteFBFriendCmd()
    {
        // Both invite paths report true, meaning cancelled, through the same event.
        RaiseSendInvite(true);
    }

    /// <summary>The request dialog to the ticked friends: not available without the Facebook SDK, so it is cancelled.</summary>
    public void SendFBInviteCmd(List<string> _sFBIDList)
    {
        RaiseSendInvite(true);
    }

    private void RaiseSendInvite(bool _isCancelled)
    {
        if (OnGetFacebookSendInviteCallBack != null)
            OnGetFacebookSendInviteCallBack(_isCancelled);
    }

    public void SeneSendFaceBookInviteName(List<string> _sNameList)
    {
        JSON cmd = new JSON();
        // The names go to the server as a plain string array under name_list.
        cmd["name_list"] = _sNameList.ToArray();
        NetCnct.Instance.SendCmd(CMD.SEND_FACEBOOK_INVITE_NAME, cmd, (t, st, data, sn, w, extra) =>
        {
            if (!IsReplyOK(st, data))
                return;
            // A good reply carries the same invite state as the first fetch and overwrites the
            // public counters and steps. A failed reply raises nothing.
            ParseInviteState(data.ToJSON("data"));
            if (OnSendFBInviteNameCallBack != null)
                OnSendFBInviteNameCallBack();
        });
    }

    public void SendGetInviteReward(int _iRewardIndex)
    {
        JSON cmd = new JSON();
        cmd["reward_index"] = _iRewardIndex;
        NetCnct.Instance.SendCmd(CMD.GET_INVITE_REWARD, cmd, (t, st, data, sn, w, extra) =>
        {
            if (!IsReplyOK(st, data))
                return;
            // The reply body is not read. The local step is marked 2 directly, and only when the
            // index falls inside the steps parsed last.
            if (_iRewardIndex < m_FaceBookInviteRewardInfo.Count)
                m_FaceBookInviteRewardInfo[_iRewardIndex].m_State = 2;
            if (OnGetReward != null)
                OnGetReward(_iRewardIndex);
        });
    }
}
