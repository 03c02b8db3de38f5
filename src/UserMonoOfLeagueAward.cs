using UnityEngine;

/// <summary>One of the top players shown on the league award message: name, rank and picture.</summary>
public class UserMonoOfLeagueAward : MonoBehaviour
{
    public UILabel m_NameLabel;
    public UILabel m_RankLabel;
    public UserFBPic m_UserPic;

    public void Init(string _sNickName, int _iRank, string _sThirdPartyID, ThirdPartyType _ThirdPartyType, string _sThirdPartyPicUrl, string _sFriendCode)
    {
        if (m_NameLabel != null)
            m_NameLabel.text = BaseFunc.SubName(_sNickName);
        if (m_RankLabel != null)
            m_RankLabel.text = _iRank.ToString();
        if (m_UserPic != null)
            m_UserPic.SetUserPic(_sThirdPartyID, _ThirdPartyType, _sThirdPartyPicUrl, true, true, _sFriendCode);
    }
}
