/*
 * Fills one winner row from a user JSON: ID, a flag sprite looked up from the custom_country key,
 * the nickname and an avatar. The default picture shows first, and a third-party picture is
 * requested only when the parsed account type is not GUEST. Clicking the row opens a profile popup
 * for the stored user ID.
 */
using UnityEngine;

namespace ScratchLottory
{
	public class HonorWindowItem : MonoBehaviour
	{
		public UILabel    m_NameLabel;
		public UserFBPic  m_UserFBPic;
		public UISprite 	m_Flag;
		private JSON my_third_party_info;
        private ThirdPartyType m_MyThirdPartyType;

		private string m_strCountryFlag = string.Empty;
		private string m_strUserName = string.Empty;
		private string m_strUserID = string.Empty;
		private string m_strMyThirdPartyID  = string.Empty;
		private string m_strMyThirdPartyPicUrl = string.Empty;
		

		public void StartSet(JSON UserJson)
		{
			m_strUserID = UserJson.ToString("user_id");
			m_strCountryFlag = UserJson.ToString("custom_country");
			m_Flag.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(m_strCountryFlag);
			m_UserFBPic.SetDefaultPictureVisible(true);
			m_UserFBPic.SetUserPictureVisible(false);
			m_strUserName = UserJson.ToString("nickname");
			m_NameLabel.text = m_strUserName;
			my_third_party_info = UserJson.ToJSON("third_party_info");
            // ThirdPartyDataParse writes the account type, ID and picture URL into these fields
            // through ref.
            BaseFunc.ThirdPartyDataParse(my_third_party_info, ref m_MyThirdPartyType, ref m_strMyThirdPartyID, ref m_strMyThirdPartyPicUrl);
            if (m_MyThirdPartyType != ThirdPartyType.GUEST) {
				m_UserFBPic.SetUserPic(m_strMyThirdPartyID, m_MyThirdPartyType, m_strMyThirdPartyPicUrl);
			}
		}
		public void ClickUserBtn()
		{
			FriendData TempFriendData = new FriendData();
			TempFriendData.m_sFriendCode = m_strUserID;
			PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, TempFriendData);
		}
	}
}
