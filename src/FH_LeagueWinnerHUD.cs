/*
 * Displays a league winner from server JSON: it plays a sound, refreshes the prize picture, then
 * fills the country flag, nickname and profile picture for whichever keys are present. The default
 * picture is shown first and replaced only when third_party_info parses to a non-guest type. The
 * stored fields keep values from earlier messages when a key is absent. Clicking closes the HUD
 * through the base exit.
 */
using UnityEngine;

public class FH_LeagueWinnerHUD : HUDBase
{
	[SerializeField] UserFBPic			m_UserFBPic;
	[SerializeField] UILabel			m_NameLabel;
	[SerializeField] UISprite			m_FlagSprite;

	[SerializeField] AudioCtrlManager m_AudioCtrlManager;

	[SerializeField] SetPicMultLang		m_SetPrizePicMultLang;
	
	private JSON 		my_third_party_info;

	private string m_strCountryFlag = string.Empty;
	private string m_strUserName = string.Empty;
	private string m_strUserID = string.Empty;
	private ThirdPartyType m_MyThirdPartyType;
	private string m_strMyThirdPartyID = string.Empty;
	private string m_strMyThirdPartyPicUrl = string.Empty;

	public override void ReceiveHUDMsg(JSON JsonData)
	{
		if(m_AudioCtrlManager != null)
			m_AudioCtrlManager.PlaySound("HUDShowSound", true);

		if(m_SetPrizePicMultLang != null)
		{
			m_SetPrizePicMultLang.SetPic();
		}
	
		if(JsonData.fields.ContainsKey("user_id"))
		{
			m_strUserID = JsonData.ToString ("user_id");
		}

		if(JsonData.fields.ContainsKey("custom_country"))
		{
			m_strCountryFlag = JsonData.ToString ("custom_country");
			// FlagCtrl maps the country key to the sprite name used for the flag.
			m_FlagSprite.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(m_strCountryFlag);
		}
		if(m_UserFBPic != null)
		{
			// The default picture stays visible until SetUserPic is called for a non-guest user,
			// so guests and players without third-party info keep it.
			m_UserFBPic.SetDefaultPictureVisible(true);
			m_UserFBPic.SetUserPictureVisible (false);
		}
		
		if(JsonData.fields.ContainsKey("nickname"))
		{
			m_strUserName = JsonData.ToString ("nickname");
			m_NameLabel.text = m_strUserName;
		}
		if(JsonData.fields.ContainsKey("third_party_info"))
		{
			my_third_party_info = JsonData.ToJSON("third_party_info");
			// The parse fills the type, ID and picture URL through ref, and SetUserPic reads them
			// right after.
			BaseFunc.ThirdPartyDataParse(my_third_party_info, ref m_MyThirdPartyType, ref m_strMyThirdPartyID, ref m_strMyThirdPartyPicUrl);
			//	FB picture load
			if (m_MyThirdPartyType != ThirdPartyType.GUEST)
				m_UserFBPic.SetUserPic (m_strMyThirdPartyID, m_MyThirdPartyType, m_strMyThirdPartyPicUrl);
		}
	}

	public void OnClickHUD()
	{
		PlayHUDExitToClose ();
	}
}
