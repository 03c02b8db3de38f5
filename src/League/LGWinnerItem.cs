/*
 * Row for one finished league: league name, score and total prize come from the record itself,
 * while nickname, country flag, avatar and the user id used by OnClick all come from its nested
 * top_player object.
 */
namespace League
{
	using UnityEngine;

	public class LGWinnerItem : UIListItemCommon
	{
		public UILabel m_RoundLabel;
		public UILabel m_NameLabel;
		public UILabel m_ScoreLabel;
		public UILabel m_PrizeLabel;
		public UserFBPic m_ThridPartyPic;
		public FlagSetter m_FlagSetter;
		private string m_strUserID;

		public void SetUpData(JSON jsonData)
		{
			MultLang.SetLabel(m_RoundLabel, jsonData.ToString("lg_name"));

			string sScoreStr = BaseFunc.ToThree(jsonData.ToString("score"), "0");
			MultLang.SetLabel(m_ScoreLabel, sScoreStr);

			string sPrizeStr = BaseFunc.ToThree(jsonData.ToString("total_prize"), "0");
			MultLang.SetLabel(m_PrizeLabel, sPrizeStr);

			JSON winnerInfo = jsonData.ToJSON("top_player");

			MultLang.SetLabel(m_NameLabel, winnerInfo.ToString("nickname"));

			m_FlagSetter.SetCountry(winnerInfo.ToString("country"));

			JSON thridPartyInfo = winnerInfo.ToJSON("third_party_info");
			// Guest type and empty strings are what SetUserPic receives if ThirdPartyDataParse
			// leaves the ref arguments unchanged.
			ThirdPartyType type = ThirdPartyType.GUEST;
			string strID = string.Empty;
			string strPicUrl = string.Empty;
			BaseFunc.ThirdPartyDataParse(thridPartyInfo, ref type, ref strID, ref strPicUrl);
			m_ThridPartyPic.SetUserPic(strID, type, strPicUrl);

			// Because this id belongs to top_player, clicking a row opens the winner's profile.
			m_strUserID = winnerInfo.ToString("user_id");
		}

		public void OnClick()
		{
			FriendData friendData = new FriendData();
			friendData.m_sFriendCode = m_strUserID;
			PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, friendData, true);
		}
	}
}
