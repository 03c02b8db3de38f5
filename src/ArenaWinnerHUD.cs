/*
 * Fills the champion pop-up from one champion entry: it plays a sound, shows the nickname and coin
 * prize, then maps third_party_info.type to a ThirdPartyType that decides whether a user picture
 * is requested.
 */
using static HUDManager;
using UnityEngine;

public class ArenaWinnerHUD : HUDBase
{

	[SerializeField] private UILabel m_NameLabel;
	[SerializeField] private UserFBPic m_UserFBPic;
	[SerializeField] private UILabel m_RewardValueLabel;
	[SerializeField] private SetPicMultLang m_SetPicMultLang;
	[SerializeField] private AudioCtrlManager m_AudioCtrlManager;

	public override void ReceiveHUDMsg(JSON _HUDMsg)
	{
		m_AudioCtrlManager.PlaySound("arena_notice_winner");

		string _sName = _HUDMsg.ToString("nickname");
		// prize.coin is the same field ArenaHUDCtrl compares when it picks the largest prize among
		// unseen champions.
		double _dVal = _HUDMsg.ToJSON("prize").ToDouble("coin");
		JSON _ThirdPartyInfoJS = _HUDMsg.ToJSON("third_party_info");

		ThirdPartyType _ThirdPartyType = ThirdPartyType.GUEST;
		string _sPic = string.Empty;
		string _sThirdPartyType = _ThirdPartyInfoJS.ToString("type");
		// Only twitter, qq and wechat carry pic_url; facebook gets its picture from the id.
		if(_sThirdPartyType == "facebook") {
			_ThirdPartyType = ThirdPartyType.FACEBOOK;
		}
		else if(_sThirdPartyType == "twitter") {
			_ThirdPartyType = ThirdPartyType.TWITTER;
			_sPic = _ThirdPartyInfoJS.ToString("pic_url");
		}
		else if(_sThirdPartyType == "guest") {
			_ThirdPartyType = ThirdPartyType.GUEST;
		}
		else if(_sThirdPartyType == "qq") {
			_ThirdPartyType = ThirdPartyType.QQ;
			_sPic = _ThirdPartyInfoJS.ToString("pic_url");
		}
		else if(_sThirdPartyType == "dalverex") {
			_ThirdPartyType = ThirdPartyType.DALVEREX;
		}
		else if(_sThirdPartyType == "wechat") {
			_ThirdPartyType = ThirdPartyType.WECHAT;
			_sPic = _ThirdPartyInfoJS.ToString("pic_url");
		}
		else {
			_ThirdPartyType = ThirdPartyType.GUEST;
		}

		m_NameLabel.text = _sName;
		// "N0" rounds to a whole number with group separators in the current culture, e.g. 12345.6
		// shows as 12,346.
		m_RewardValueLabel.text = _dVal.ToString("N0");
		
		// The default picture stays until SetUserPic supplies one; guests keep it.
		m_UserFBPic.SetDefaultPictureVisible(true);
		m_UserFBPic.SetUserPictureVisible(false);

		// FACEBOOK and DALVEREX pass an empty _sPic here, so only the id is given.
		if(_ThirdPartyType != ThirdPartyType.GUEST) {
			m_UserFBPic.SetUserPic(_ThirdPartyInfoJS.ToString("id"), _ThirdPartyType, _sPic);
		}
		
		m_SetPicMultLang.ResetAtlas();
	}

	public void OnClick()
	{
		PlayHUDExitToClose();
	}
}
