/*
 * Fills one top-list entry with a player's nickname and, for non-guest accounts, their third-party
 * profile picture. The type, ID and URL fields are filled by reference from
 * BaseFunc.ThirdPartyDataParse and kept between calls. A later entry without third_party_info
 * therefore leaves the earlier values and picture unchanged.
 */
using UnityEngine;

public class FH_LeagueRewardItem : MonoBehaviour
{
	[SerializeField]
	private UserFBPic m_UserFBPic;
	[SerializeField]
	private UILabel m_NameLabel;

	private JSON							my_third_party_info;
	private ThirdPartyType					m_MyThirdPartyType				= ThirdPartyType.GUEST;
	private string							m_strMyThirdPartyID				= string.Empty;
	private string							m_strMyThirdPartyPicUrl			= string.Empty;

	public void SetInit(JSON UserJson)
	{
		if (UserJson.fields.ContainsKey("nickname"))
		{
			m_NameLabel.text = UserJson.ToString("nickname");
		}
		if (UserJson.fields.ContainsKey("third_party_info"))
		{
			my_third_party_info = UserJson.ToJSON("third_party_info");
			BaseFunc.ThirdPartyDataParse(this.my_third_party_info, ref m_MyThirdPartyType, ref m_strMyThirdPartyID, ref m_strMyThirdPartyPicUrl);//user圖片後放

			// Guest accounts get no picture request; the parsed type starts as GUEST, so data that
			// parses to no other type also shows none.
			if (m_MyThirdPartyType != ThirdPartyType.GUEST)
			{
				m_UserFBPic.SetUserPic(m_strMyThirdPartyID, m_MyThirdPartyType, m_strMyThirdPartyPicUrl, true, false, null);
			}
		}
	}
}
