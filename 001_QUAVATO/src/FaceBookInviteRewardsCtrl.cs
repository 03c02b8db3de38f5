using System.Collections.Generic;
using Ark;

/// <summary>
/// Facebook invite rewards: gathers the player's Facebook friends who do not play yet
/// ("me/invitable_friends"; without a Facebook sign-in there are none) and the names already
/// invited (GET_FACEBOOK_ALREADY_INVITOR_NAME, reply data "name_list"); once both have arrived,
/// OnDataPrepareFinish gets the friends not invited yet.
/// </summary>
public class FaceBookInviteRewardsCtrl
{
    public delegate void DataPrepareFinish(List<FaceBookFriendInfo> _FBFriendDataList);
    public event DataPrepareFinish OnDataPrepareFinish;

    private static FaceBookInviteRewardsCtrl _Instance = new FaceBookInviteRewardsCtrl();
    public static FaceBookInviteRewardsCtrl Instance { get { return _Instance; } }

    private List<FaceBookFriendInfo> m_FBFriendList = null;
    private List<string> m_sAlreadyInvitorNameList = null;

    public void ResetData()
    {
        m_FBFriendList = null;
        m_sAlreadyInvitorNameList = null;
    }

    public void SeneGetFackBookAlreadyInvitorName()
    {
        NetCnct.Instance.SendCmd(CMD.GET_FACEBOOK_ALREADY_INVITOR_NAME, new JSON(), AlreadyInvitorNameCallBack);
    }

    private void AlreadyInvitorNameCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        m_sAlreadyInvitorNameList = new List<string>();
        if (status == ArkClient.ResultStatus.SUCCESS && cmdData != null && cmdData.ToJSON("status").ToInt("id") == 0)
            m_sAlreadyInvitorNameList.AddRange(cmdData.ToJSON("data").ToArray<string>("name_list"));
        CheckDataPrepare();
    }

    public void SendGetFBFriend()
    {
        if (!Facebook.Unity.FB.IsLoggedIn)
        {
            m_FBFriendList = new List<FaceBookFriendInfo>();
            CheckDataPrepare();
            return;
        }
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("limit", "500");
        Facebook.Unity.FB.API("me/invitable_friends", Facebook.Unity.HttpMethod.GET, OnGetFBFriend, parameters);
    }

    private void OnGetFBFriend(Facebook.Unity.IResult result)
    {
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
                info.m_FBPicUrl = friend.ToJSON("picture").ToJSON("data").ToString("url");
                m_FBFriendList.Add(info);
            }
        }
        CheckDataPrepare();
    }

    private void CheckDataPrepare()
    {
        if (m_FBFriendList == null || m_sAlreadyInvitorNameList == null)
            return;
        List<FaceBookFriendInfo> notInvited = m_FBFriendList.FindAll(f => !m_sAlreadyInvitorNameList.Contains(f.m_sName));
        if (OnDataPrepareFinish != null)
            OnDataPrepareFinish(notInvited);
    }
}
