/*
 * Shows one FriendData as a list row. Init fills the level and name labels and requests a picture
 * for non-guest accounts. Click logs the event and opens the profile pop-up with the data Init
 * stored, so Init must run before Click.
 */
using UnityEngine;

public class SearchPlayerMessageItem : MonoBehaviour
{
	public UISprite m_Background;

	public UILabel m_PlayerName;

	public UILabel m_PlayerLevel;

	public UserFBPic _FBPic;

	private FriendData m_Data;

	/// <summary>
	/// The friend code is shown when the name is empty. Guests get no picture request.
	/// </summary>
	public void Init(FriendData _data)
	{
		this.m_Data = _data;
		MultLang.SetLabel(this.m_PlayerLevel, "Lvl " + _data.m_iLv.ToString());
		string shownName = (!(_data.m_sName != string.Empty)) ? _data.m_sFriendCode : _data.sName;
		MultLang.SetLabel(this.m_PlayerName, shownName);
		if (_data.m_ThirdPartyType != ThirdPartyType.GUEST)
		{
			this._FBPic.SetUserPic(_data.m_sThirdPartyID, _data.m_ThirdPartyType, _data.m_sPicUrl, true, false, null);
		}
	}

	public void Click()
	{
		LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLICK_A_PLAYER_ON_SEARCH_PLAYER_SCREEN, string.Empty, string.Empty, false);
		PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, this.m_Data, true);
	}
}
