/*
 * Ranking row for one player in a league's point top list: SetUpData writes rank, score, league
 * points and nickname through MultLang, sets the country flag and avatar from the nested
 * third-party info, and keeps the user id that OnClick passes to the profile popup.
 */
namespace League
{
	using UnityEngine;

	public class LGPointTopItem : UIListItemCommon
	{
		public UILabel m_RankLabel;
		public UILabel m_NameLabel;
		public UILabel m_ScoreLabel;
		public UILabel m_PointLabel;
		public UserFBPic m_ThridPartyPic;
		public FlagSetter m_FlagSetter;
		private string m_strUserID;

		public void SetUpData(JSON jsonData)
		{
			MultLang.SetLabel(m_RankLabel, jsonData.ToString("rank"));

			string sScoreStr = BaseFunc.ToThree(jsonData.ToString("score"), "0");
			MultLang.SetLabel(m_ScoreLabel, sScoreStr);

			string sPoint = BaseFunc.ToThree(jsonData.ToString("lg_point"), "0");
			MultLang.SetLabel(m_PointLabel, sPoint);

			MultLang.SetLabel(m_NameLabel, jsonData.ToString("nickname"));

			m_FlagSetter.SetCountry(jsonData.ToString("country"));

			JSON thridPartyInfo = jsonData.ToJSON("third_party_info");
			// Guest type and empty strings are what SetUserPic receives if ThirdPartyDataParse
			// leaves the ref arguments unchanged.
			ThirdPartyType type = ThirdPartyType.GUEST;
			string strID = string.Empty;
			string strPicUrl = string.Empty;
			BaseFunc.ThirdPartyDataParse(thridPartyInfo, ref type, ref strID, ref strPicUrl);
			m_ThridPartyPic.SetUserPic(strID, type, strPicUrl);

			m_strUserID = jsonData.ToString("user_id");
		}

		public void OnClick()
		{
			FriendData friendData = new FriendData();
			friendData.m_sFriendCode = m_strUserID;
			PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, friendData, true);
		}
	}
}
