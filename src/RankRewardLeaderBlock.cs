/*
 * Fills one leaderboard row of a rank-reward popup from a RewardLeaderBlock and keeps that data
 * for the click handler. InitUI must run before ClickPlayer, which reads the stored friend code.
 */
using UnityEngine;

public class RankRewardLeaderBlock : MonoBehaviour
{
    public UILabel m_NameLabel;
    public UILabel m_RewardLabel;
    public UserFBPic m_FBPic;

    public NGUISpriteChange[] m_SpriteChange;

    RewardLeaderBlock m_Data;

    public void InitUI(RewardLeaderBlock _Data)
    {
        m_Data = _Data;
        m_RewardLabel.text = _Data.m_iReward.ToString("N0");

        // Only an exactly empty name falls back to the friend code.
        var userName = (_Data.m_sName == string.Empty) ? _Data.m_sFriendCode : _Data.sName;
        m_NameLabel.text = BaseFunc.SubName(userName);

        // Guest players get no picture call, so the picture keeps whatever it showed before.
        if (_Data.m_ThirdPartyType != ThirdPartyType.GUEST)
        {
            m_FBPic.SetUserPic(_Data.m_sThirdPartyID,_Data.m_ThirdPartyType, _Data.m_sPicUrl);
        }

        for (var i = 0; i < m_SpriteChange.Length; i++)
        {
            // Ranks are 1-based and sprite indices 0-based: rank 1 selects sprite 0.
            m_SpriteChange[i].ChangeSprite(_Data.m_iRank - 1);
        }
    }
    public void ClickPlayer() {
        FriendData _FriendData = new FriendData();
        _FriendData.m_sFriendCode = m_Data.m_sFriendCode;

        PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, _FriendData);
    }
}
