using UnityEngine;

/// <summary>
/// One player's box in the friend list (and the player's own box on the down bar): picture,
/// name, level and VIP level; a click opens that player's profile window (which asks
/// GET_USER_DISPLAY_INFO through ProfileMessageCtrl).
/// </summary>
public class PersonalSocialBox : MonoBehaviour
{
    public UserFBPic m_UserPic;
    public UILabel m_NameLabel;
    public UILabel m_LevelLabel;
    public UILabel m_VIPLabel;

    private FriendData m_Data;

    public void Init(FriendData _Data)
    {
        m_Data = _Data;
        if (_Data == null)
            return;
        if (m_UserPic != null)
            m_UserPic.SetUserPic(_Data.m_sThirdPartyID, _Data.m_ThirdPartyType, _Data.m_sPicUrl, true, true, _Data.m_sFriendCode);
        if (m_NameLabel != null)
            m_NameLabel.text = _Data.sName;
        if (m_LevelLabel != null)
            m_LevelLabel.text = _Data.m_iLv.ToString();
        if (m_VIPLabel != null)
            m_VIPLabel.text = _Data.m_iVIPLv.ToString();
    }

    public void OnClick()
    {
        if (m_Data != null && !string.IsNullOrEmpty(m_Data.m_sFriendCode))
            PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, m_Data, true);
    }
}
