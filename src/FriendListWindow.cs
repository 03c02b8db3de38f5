/*
 * Drives the friend list screen, turning the data held by FriendListCtrl into scrollable rows. The
 * first ShowWindow requests the list and shows a loading screen. The reply reaches
 * GetFriendListCallback through the static event attached in OnEnable. That handler sets up the
 * third-party bind panel and count label, then builds rows in timed batches, or first tops the
 * list up with Facebook friends. Later shows reuse the cached data and only create rows not built
 * yet. Accept and delete replies are passed to FriendListCtrl.RefreshDataSelf, whose
 * OnRefleshFriendList event brings control back to RefreshFriendList to rebuild the rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ark;

public class FriendListWindow : MonoBehaviour
{
    public GameObject           m_UIRoot                = null;
    public GameObject           m_LoadingScreen         = null;
    public UIScrollView         m_UIScrollView          = null;
    public Transform            m_ListRoot              = null;
    public GameObject           m_FriendPrefab          = null;
    public SocialFriendGridListView m_SocialFriendGridListView;
    public UIPanel              m_MaskPanel             = null;
    public UIGrid               m_Grid                  = null;
    /// <summary>
    /// Set only by the first ShowWindow call; the list builders and callbacks read it, so
    /// ShowWindow has to run before them.
    /// </summary>
    private FriendListCtrl      m_Ctrl                  = null;
    /// <summary>
    /// Guard for GotoTop and GotoBottom; reset only by the two finished callbacks.
    /// </summary>
    private bool                m_isGotoing             = false;

    #region - ThirdParty Obj -

    public Transform            m_ThirdPartyObj         = null;

    public GameObject           m_FBButton              = null;
    public GameObject           m_TwitterButton         = null;
    public GameObject           m_WeChatButton          = null;

    #endregion 

    public GameObject           m_NoFriendLabelObj      = null;

    public UILabel              m_FriendValueLabel      = null;   // 好友上限

    public UILabel[]            m_BindRewardLabelAry    = null;

    /// <summary>
    /// After the first show, ShowWindow no longer fetches from the server and relies on the data
    /// already cached.
    /// </summary>
    private bool                m_isShowBefore          = false;

	/// <summary>
	/// Index of the next list entry that still needs a row; CreatList and CreatLastList advance it,
	/// and RefreshFriendList resets it.
	/// </summary>
	private int                 m_iAllreadyCreat        = 0;

	/// <summary>
	/// Handle of the running CreatList coroutine, kept so RefreshFriendList can stop it.
	/// </summary>
	private Coroutine           m_CreatListCoroutine    = null;
	//------------------------------------------

    #region WindowCtrl

    public void ShowWindow()
    {
        // Only the first show sends the request; the loading screen stays up until a
        // DelayToOffLoadingScreen call made after the reply.
        if (!m_isShowBefore)
        {
            m_Ctrl = FriendListCtrl.Instance;
			m_Ctrl.SeneGetFriendCmd();

            m_LoadingScreen.SetActive( true );

            m_isShowBefore = true;

            m_UIRoot.SetActive( true );
        }
        else
        {
            ReShowWindow();
        }

        LogCtrl.Instance.LogPlayerEvent( LogCtrl.EVENT_ID.ENTER_THE_FRIEND_SCREEN, string.Empty, string.Empty, false );

    }

    public void DisableWindow()
    {
        m_UIRoot.SetActive(false);
    }

    private void ReShowWindow()
    {
        m_UIRoot.SetActive( true );

        // Finishes any rows the batched build had not created yet, using the cached list.
        CreatLastList();
    }

    #endregion

    #region Click Method

    public void ClickFBButton(){
        Debug.Log( " ClickFBButton " , Debug.PrintLevel.all );
    }
    public void ClickTwitterButton()
    {
        Debug.Log( " ClickTwitterButton " , Debug.PrintLevel.all );
    }


    #endregion


    /// <summary>
    /// Cancelling first means repeated calls restart the timer instead of stacking: calls at 0 s
    /// and 0.3 s with a 0.5 s delay hide the screen at 0.8 s.
    /// </summary>
    private void DelayToOffLoadingScreen( float _fDelayTime )
    {
        Debug.LogError( "DelayToOffLoadingScreen: " + _fDelayTime  );
        CancelInvoke( "OffLoadingScreen" );
        Invoke( "OffLoadingScreen", _fDelayTime );
    }

    private void OffLoadingScreen()
    {
        Debug.LogError( "OffLoadingScreen" );
        m_LoadingScreen.SetActive( false );
    }

    private void CreatListItem()
    {
        Debug.LogError( "CreatListItem" );
        m_CreatListCoroutine = StartCoroutine( CreatList() );
    }

    /// <summary>
    /// Creates the first 28 rows in one frame, then 7 more every 0.2 s, repositioning the grid
    /// after each full batch and when the list runs out. The counter is incremented for every i
    /// except 0 and once more after each batch, so batch one covers indexes 0 to 27 and leaves it
    /// at 28. With 30 entries, the second batch creates rows 28 and 29, then sees 30, repositions
    /// and stops, and the final increment leaves the counter at 31.
    /// </summary>
    private IEnumerator CreatList()
    {
		m_iAllreadyCreat = 0;
		while (m_iAllreadyCreat < m_Ctrl.m_FriendDataList.Count) 
		{
			int iForTime = 28;
			if (m_iAllreadyCreat >= 28)
			{
				iForTime = 7;
                yield return new WaitForSeconds( 0.2f );
			}

			for (int i = 0; i < iForTime; i++)
			{
				if (i != 0)
					m_iAllreadyCreat++;

				if (m_iAllreadyCreat < m_Ctrl.m_FriendDataList.Count)
				{
					GameObject friendObj = UnityEngine.Object.Instantiate(m_FriendPrefab);
					friendObj.transform.parent = m_ListRoot;
					friendObj.transform.localScale = Vector3.one;
					// Rows start at (1000, 1000) in local space and only get their slot when
					// m_Grid.Reposition runs.
					friendObj.transform.localPosition = new Vector3(1000f, 1000f, 0f);
					PersonalSocialBox fl = friendObj.GetComponent<PersonalSocialBox>();
					fl.Init(m_Ctrl.m_FriendDataList[m_iAllreadyCreat]);

				    if ( i == iForTime - 1 )
				    {
				        m_Grid.Reposition();
				    }
				}
				else 
				{
				    m_Grid.Reposition();
					break;
				}
			}

			m_iAllreadyCreat++;
		}
    }

	/// <summary>
	/// Creates every remaining row in one call, without batching, and repositions the grid once.
	/// Does nothing when all rows exist, including when the counter has gone past the list size.
	/// </summary>
	private void CreatLastList()
	{
		if (m_iAllreadyCreat < m_Ctrl.m_FriendDataList.Count) 
		{
			while (m_iAllreadyCreat < m_Ctrl.m_FriendDataList.Count) 
			{
				GameObject friendObj = UnityEngine.Object.Instantiate(m_FriendPrefab);
				friendObj.transform.parent = m_ListRoot;
				friendObj.transform.localScale = Vector3.one;
				friendObj.transform.localPosition = new Vector3(1000f, 1000f, 0f);
				PersonalSocialBox fl = friendObj.GetComponent<PersonalSocialBox>();
				fl.Init(m_Ctrl.m_FriendDataList[m_iAllreadyCreat]);

				m_iAllreadyCreat++;
			}

		    m_Grid.Reposition();
		}
	}

    private void SetFriendValue()
    {
		// Reads as the localized prefix followed by count and maximum, for example prefix plus "12
		// / 50".
		string sTitle = MultLang.GetText( MultLangSet.Comm, Txt.FRIENDS_LIMIT) + m_Ctrl.FriendsCount.ToString() + " / " + (m_Ctrl.MaxFriends).ToString();
        MultLang.SetLabel( m_FriendValueLabel, sTitle );
    }

    /// <summary>
    /// Only a false argument changes layout: it sets a fixed clip region and grid position, and
    /// GetFriendListCallback uses false when it hides the third-party panel.
    /// </summary>
    private void SetListMask( bool _isShowThirdPartyBtn )
    {
        if ( _isShowThirdPartyBtn )
        {
        }
        else 
        {
            m_MaskPanel.baseClipRegion = new Vector4( 0f, -136f, 995f, 757f );
            
            m_Grid.transform.localPosition = new Vector3( -423f, 145f, 0f );
        }
    }

    /// <summary>
    /// Appends Facebook friends to the shared list until it holds 10 entries; for example, 7 cached
    /// friends and 5 Facebook friends add only the first 3. The added entries use the friend's name
    /// as m_sThirdPartyID and stay in FriendListCtrl's list, so later shows and rebuilds include
    /// them until the next fetch replaces the list.
    /// </summary>
    public void AddFBFriendToFriendList( List<FaceBookFriendInfo> _FBFriendDataList )
    {
        for ( int i = 0; i < _FBFriendDataList.Count; i++ )
        {
            if ( m_Ctrl.m_FriendDataList.Count < 10 )
            {
                FriendData m_FriendData = new FriendData();
                m_FriendData.m_sName        = _FBFriendDataList[i].m_sName;
                m_FriendData.m_sPicUrl      = _FBFriendDataList[i].m_FBPicUrl;
                m_FriendData.m_sFBID        = _FBFriendDataList[i].m_FBID;
                m_FriendData.m_sThirdPartyID= _FBFriendDataList[i].m_sName;
                m_FriendData.m_Status       = FriendData.Status.FaceBookFriend;
                m_FriendData.m_ThirdPartyType = ThirdPartyType.FACEBOOK_OTHER;

                m_Ctrl.m_FriendDataList.Add( m_FriendData );
            }
            else
            {
                break;
            }
        }

        Debug.LogError( "AddFBFriendToFriendList m_Ctrl.m_FriendDataList: " + m_Ctrl.m_FriendDataList );

        if ( m_Ctrl.m_FriendDataList != null && m_Ctrl.m_FriendDataList.Count > 0 )
        {
            Debug.LogError( "AddFBFriendToFriendList m_Ctrl.m_FriendDataList.Count: " + m_Ctrl.m_FriendDataList.Count );
            CreatListItem();
            if ( m_NoFriendLabelObj != null )
            {
                m_NoFriendLabelObj.SetActive( false );
            }
        }
        else
        {
            m_NoFriendLabelObj.SetActive( true );
        }
        
        DelayToOffLoadingScreen( 0.5f );

        // Detaching itself here means one subscription made by GetFriendListCallback delivers at
        // most once.
        FaceBookInviteRewardsCtrl.Instance.OnDataPrepareFinish -= new FaceBookInviteRewardsCtrl.DataPrepareFinish( AddFBFriendToFriendList );
    }

    private void SetThirdPartyObjActive( bool _isActive )
    {
        m_ThirdPartyObj.gameObject.SetActive( _isActive );

        // Every bind reward label gets the same value, formatted with group separators and no
        // decimals, for example 12345 as 12,345 under an English culture.
        for( int i = 0; i < m_BindRewardLabelAry.Length; i++ )
        {
            m_BindRewardLabelAry[ i ].text = ArgsCtrl.Instance.m_dBindReward.ToString("N0");

        }
    }
    #region - CallBack -

    /// <summary>
    /// Runs after FriendListCtrl has rebuilt its list, so count and contents are already current.
    /// </summary>
    public void GetFriendListCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        Debug.LogError( "GetFriendListCallback" );

        UserData m_UserData = UserData.Instance;

        SetFriendValue();

        // Players logged in as None, Guest or Device see the bind panel. The Facebook and Twitter
        // buttons are hidden when the IP country is CN, while the WeChat button is always shown.
        bool isCN = (m_UserData.m_sIPCountry == "CN");

        // 為三方登入好友
        if ( m_UserData.m_ThirdPartyType == ArkClient.LoginType.None || 
             m_UserData.m_ThirdPartyType == ArkClient.LoginType.Guest  || 
             m_UserData.m_ThirdPartyType == ArkClient.LoginType.Device )
        {
            SetThirdPartyObjActive( true );
            SetListMask( true );

            m_FBButton.SetActive( !isCN );
            m_TwitterButton.SetActive( !isCN );
            m_WeChatButton.SetActive( true );
        }
        else
        {
            SetThirdPartyObjActive( false );
            SetListMask( false );
        }

        Debug.LogError( "m_Ctrl.m_FriendDataList.Count: " + m_Ctrl.m_FriendDataList.Count + 
                                    ", " + m_UserData.m_ThirdPartyType
                                  );
		// There are three outcomes. With no friends, the localized empty label is shown. With
		// fewer than 10 friends on a Facebook login with invites switched on, Facebook friends are
		// fetched first, and row building and hiding the loading screen are left to
		// AddFBFriendToFriendList. Otherwise rows are built at once.
		if ( m_Ctrl.m_FriendDataList.Count == 0 ){
			UILabel tmpNoFriendUILabel = m_NoFriendLabelObj.GetComponent<UILabel>();
            if ( tmpNoFriendUILabel != null )
            {
                MultLang.SetLabel( tmpNoFriendUILabel, MultLangSet.Comm, Txt.NO_FRIEND_LABEL);
            }
			m_NoFriendLabelObj.SetActive(true);

            DelayToOffLoadingScreen( 0.5f );
		}       
		else if ( m_Ctrl.m_FriendDataList.Count < 10 && 
                  m_UserData.m_ThirdPartyType == ArkClient.LoginType.Facebook        && 
                  ArgsCtrl.Instance.m_isFacebookInviteFriend == true 
                )
		{
		    // The reset and both requests are issued before subscribing; the subscription is
		    // removed again by AddFBFriendToFriendList or OnDisable.
		    FaceBookInviteRewardsCtrl.Instance.ResetData();
            FaceBookInviteRewardsCtrl.Instance.SeneGetFackBookAlreadyInvitorName();
            FaceBookInviteRewardsCtrl.Instance.SendGetFBFriend();
            FaceBookInviteRewardsCtrl.Instance.OnDataPrepareFinish += new FaceBookInviteRewardsCtrl.DataPrepareFinish( AddFBFriendToFriendList );
		}
        else 
        {
            if ( m_Ctrl.m_FriendDataList.Count > 0 )
            {
                CreatListItem();
            }

            DelayToOffLoadingScreen( 0.5f );
        }
        
    }

    #endregion

    #region - AcceptFriend -

    /// <summary>
    /// The reply status is not checked; an empty error_msg counts as success, and the server's
    /// is_accepted decides whether the entry is confirmed or removed.
    /// </summary>
    public void AcceptFriendCallback( string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData )
    {
        JSON jsonData = (JSON)cmdData[ "data" ];

        string sResult = string.Empty;
        if ( jsonData != null )
        {
            sResult = jsonData.ToString( "error_msg" );
        }

        if ( sResult == string.Empty )
        {
            bool isAccepted = Convert.ToBoolean( jsonData[ "is_accepted" ] );
            string sFriendCode = Convert.ToString( jsonData[ "friend_id" ] );
            RefreshFriendListUISelf( isAccepted, sFriendCode );
        }
        else
        {
            // Only MY_FULL and YOUR_FULL show a popup, but any error reply that carries a
            // friend_id still removes that entry below.
            switch ( sResult )
            {
                case "MY_FULL":

                    PopUpMessageCtrl.ShowStringPopUpMessage( PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                                                             MultLang.GetText( Txt.OUR_FRIEND_FULL ),
                                                             null,
                                                             null,
                                                             false,
                                                             true );
                    break;

                case "YOUR_FULL":
                    string sOther = Convert.ToString( jsonData[ "friend_nickname" ] );
                    
                    
					// When the language type's name equals that of SystemLanguage.Afrikaans, the
					// nickname goes to a dedicated FRIEND_FULL_MESSAGE popup; otherwise it is
					// formatted into slot {0} of the localized text.
					if ( LanguageCtrl.Instance._LanguageType.ToString() != SystemLanguage.Afrikaans.ToString() )
					{
						string str = string.Format( MultLang.GetText( Txt.OTHER_SIDE_FRIEND_FULL ), sOther );
						PopUpMessageCtrl.ShowStringPopUpMessage( PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                                                         str,
                                                         null,
                                                         null,
                                                         false,
                                                         true );
					}
					else
					{
						PopUpMessageCtrl.ShowStringPopUpMessage( PopUpMessageCtrl.StringMessageType.FRIEND_FULL_MESSAGE, sOther, true );
					}
                    break;
            }
            string sFriendCode = jsonData.ToString( "friend_id" );
            if ( sFriendCode != string.Empty ){
                FriendListCtrl.Instance.RefreshDataSelf( false, sFriendCode );
            }
            
        }
    }

    #endregion

    #region - DeleteFriend -

    /// <summary>
    /// 回應移除好友的結果
    /// </summary>
    public void DeleteFriendCallback( string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData )
    {
        Debug.Log( "AcceptFriendCallback AcceptFriendCallback", Debug.PrintLevel.all );

        // Reached only for successful deletes, since FriendListCtrl forwards nothing else;
        // is_accepted false removes the entry and lowers the count if it was confirmed.
        JSON jsonData = (JSON)cmdData["data"];
            
        bool isAccepted = Convert.ToBoolean( jsonData[ "is_accepted" ] );
        string sFriendCode = Convert.ToString( jsonData[ "friend_id" ] );
        RefreshFriendListUISelf( isAccepted, sFriendCode );
    }

    #endregion

    /// <summary>
    /// Both the accept and delete paths end here; the view is redrawn through OnRefleshFriendList,
    /// not by this method.
    /// </summary>
    private void RefreshFriendListUISelf( bool _isAccepted, string _sFriendCode )
    {
        m_Ctrl.RefreshDataSelf( _isAccepted, _sFriendCode );
    }

    public void RefreshFriendList()
    {
        Debug.LogError( "RefreshFriendList" );
        // The coroutine that is running is stopped through its stored handle.
        if ( m_CreatListCoroutine != null )
        {
            StopCoroutine( m_CreatListCoroutine );
            m_CreatListCoroutine = null;
        }
        // GetComponentsInChildren skips inactive objects by default, so rows hidden by an earlier
        // refresh are not collected again.
        PersonalSocialBox[] allPersonSocialBox = m_ListRoot.GetComponentsInChildren<PersonalSocialBox>();
        // Old rows are hidden instead of destroyed, and rows are always rebuilt.
        if ( allPersonSocialBox != null && allPersonSocialBox.Length > 0 )
        {
            for ( int i = 0; i < allPersonSocialBox.Length; i++ )
            {
                allPersonSocialBox[i].gameObject.SetActive( false );
            }
        }

        // Resetting the counter makes the rebuild start at index 0 of the current list.
        m_iAllreadyCreat = 0;
        CreatListItem();

        SetFriendValue();
    }

    #region UnityMethod

    /// <summary>
    /// Handlers are attached only while this component is enabled, so replies that arrive while it
    /// is disabled do not reach the window.
    /// </summary>
    void OnEnable()
    {
        FriendListCtrl.s_GetFriendListCallback      += GetFriendListCallback;
        FriendRequestMessageCtrl.s_AcceptFriendCallback   += AcceptFriendCallback;
        FriendListCtrl.s_DeleteFriendtCallback      += DeleteFriendCallback;
        FriendListCtrl.Instance.OnRefleshFriendList += RefreshFriendList;
    }

    void OnDisable()
    {
        FriendListCtrl.s_GetFriendListCallback      -= GetFriendListCallback;
        FriendRequestMessageCtrl.s_AcceptFriendCallback   -= AcceptFriendCallback;
        FriendListCtrl.s_DeleteFriendtCallback      -= DeleteFriendCallback;
        // Also drops a pending Facebook subscription, so a late Facebook result is not applied to
        // a disabled window.
        FaceBookInviteRewardsCtrl.Instance.OnDataPrepareFinish -= AddFBFriendToFriendList;
        FriendListCtrl.Instance.OnRefleshFriendList -= RefreshFriendList;
    }

    #endregion

    public void DelData(){

        // Clears the shared list only; counts and existing rows stay as they are.
        m_Ctrl.CleanData();
        
    }
    //===========================================
    //gogo Top & Bottom
    private void GotoBottomfinishedCallback(){
        m_UIScrollView.enabled = true;
        m_isGotoing = false;
    }
    private void GotoTopfinishedCallback(){
        m_UIScrollView.enabled = true;
        m_isGotoing = false;
    }
    /// <summary>
    /// While a scroll is under way, further calls are ignored and the scroll view is disabled;
    /// GotoTopfinishedCallback or GotoBottomfinishedCallback turns both back.
    /// </summary>
    public void GotoTop(){

        if ( m_isGotoing )
            return;



        m_isGotoing = true;

        m_SocialFriendGridListView.GoTop();

		m_UIScrollView.enabled = false;
    }
    public void GotoBottom(){

        if ( m_isGotoing )
            return;



        m_isGotoing = true;

        m_SocialFriendGridListView.GoBottom();

		m_UIScrollView.enabled = false;
    }
    //===========================================
}
