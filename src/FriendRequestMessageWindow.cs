/*
 * A popup shows one incoming friend request and lets the player accept it, reject it, or open the
 * requester's profile. InitData must run before any click, because every button reads the stored
 * FriendData. Accept and reject both pass the friend code to the shared controller and then close
 * the popup.
 */
using UnityEngine;

public class FriendRequestMessageWindow : PopUpMessageBase
{
	public UILabel m_NameLabel;
	public UserFBPic m_FBPic;

	private FriendData m_Data = null;
	private FriendRequestMessageCtrl m_Ctrl = FriendRequestMessageCtrl.Instance;

	// Use this for initialization
	void Start ()
	{
		SortPanelDepth();
		ShowBlackScreenBlock( true );
		StartSound();
	}

	public void InitData(FriendData _Data)
	{
		m_Data = _Data;

		// When m_sName is empty, the label shows the friend code instead.
		string sName = _Data.m_sName != string.Empty ? _Data.sName : _Data.m_sFriendCode;
		m_NameLabel.text = sName;
		//取得朋友圖片
        if ( _Data.m_ThirdPartyType != ThirdPartyType.GUEST )
        {
            m_FBPic.SetUserPic( _Data.m_sThirdPartyID,
                                _Data.m_ThirdPartyType,
                                _Data.m_sPicUrl );
        }
	}

	public void ClickAcceptButton()
	{
		Debug.Log( " == ClickAcceptButton ==", Debug.PrintLevel.all );

		m_Ctrl.SeneAcceptFriend( m_Data.m_sFriendCode, true );
		ClickCancelButton( null );
	}
	
	public void ClickRejectButton()
	{
		Debug.Log( " == ClickRejectButton ==", Debug.PrintLevel.all );

		m_Ctrl.SeneAcceptFriend( m_Data.m_sFriendCode, false );
		ClickCancelButton( null );
	}

    public void ClickPlayer()
    {
        PopUpMessageCtrl.ShowSocialPanelMessage( PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, m_Data, true );
        ClickXButton();
    }
}
