/*
 * Opens the profile popup for the current user, passing their Ark ID as the friend code of a
 * FriendData.
 */
using UnityEngine;

public class FH_Profile : MonoBehaviour 
{
    public void OnClickProfileBtn()
    {
        FriendData SourceData = new FriendData();
        SourceData.m_sFriendCode = UserData.Instance.m_sArkID;
        PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, SourceData, true);
    }
}
