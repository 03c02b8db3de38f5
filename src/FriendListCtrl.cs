/*
 * Keeps the player's friend list as a process-wide singleton, fetched from the server and reshaped
 * for display. SeneGetFriendCmd sends the request, and FriendListCallback rebuilds
 * m_FriendDataList and puts pending requests first. It then notifies listeners through the static
 * s_GetFriendListCallback event and, for Facebook logins, starts a one-time pass that asks the
 * server to befriend Facebook friends missing from the list. RefreshDataSelf applies single accept
 * or remove results to the cached list and counter and raises OnRefleshFriendList, while a
 * successful delete reply is only forwarded to s_DeleteFriendtCallback.
 */
using System;
using System.Collections.Generic;

public class FriendListCtrl
{
    #region EventHandler
    /// <summary>
    /// Static so a window can subscribe without holding the instance; raised only after a
    /// successful reply has been parsed without an exception.
    /// </summary>
    public static event Ark.ArkClient.ArkCallback s_GetFriendListCallback = null;
    public static event Ark.ArkClient.ArkCallback s_DeleteFriendtCallback = null;
    #endregion

    public delegate void RefleshFriendList();
    public RefleshFriendList OnRefleshFriendList;

    /// <summary>
    /// Read once, when the static _Instance below is constructed.
    /// </summary>
    private NetCnct m_NetCnct = NetCnct.Instance;
    private static FriendListCtrl _Instance = new FriendListCtrl();
    private int m_iMaxFriends;
    private int m_iFriendsCount;

    public List<FriendData> m_FriendDataList;

    /// <summary>
    /// Gates the Facebook auto-befriend pass. It is cleared only after OnGetFbFriendWhoPlayFaFaFa
    /// finishes without an exception, so a failed pass is tried again on the next successful fetch
    /// for a Facebook login.
    /// </summary>
    public bool     m_isNeedToAutoToBeFriendWithFbFriend = true;

	//-----------------------------------------
    #region Static Var

    public static FriendListCtrl Instance
    {
        get { return _Instance; }
    }

    #endregion

    public int MaxFriends
	{
		get { return m_iMaxFriends; }
	}

	public int FriendsCount
	{
		get { return m_iFriendsCount; }
	}

    /// <summary>
    /// Empties the list in place but keeps MaxFriends and FriendsCount; does nothing before the
    /// first fetch, while the list is still null.
    /// </summary>
    public void CleanData()
    {
        if (m_FriendDataList != null)
        {
            m_FriendDataList.Clear();
        }
    }

    /// <summary>
    /// Requests the current user's list with skip and limit both 0; the reply is handled by
    /// FriendListCallback.
    /// </summary>
    public void SeneGetFriendCmd()
    {
		JSON json = new JSON();
		json["user_id"] = UserData.Instance.m_sArkID;
		json["skip"] = 0;
        json["limit"] = 0;

		json["sort_by"] = 1;

        m_NetCnct.SendCmd( CMD.GET_FRIENDS, json, FriendListCallback, CmdData.LEVEL.NOMRAL );
    }

    public void FriendListCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        // On failure the previous list and counters stay as they were and no listener is notified.
        if( status != Ark.ArkClient.ResultStatus.SUCCESS )
        {
            return;
        }

        // Any exception while parsing ends the method silently: the list may be left partly
        // filled, and neither the event nor the Facebook pass runs.
        try
        {

            // A new list object replaces the old one, so code that kept a reference to the
            // previous list does not see the new data.
            m_FriendDataList = new List<FriendData>();
            m_FriendDataList.Clear();

            JSON jsonData = (JSON)cmdData["data"];
            m_iMaxFriends = jsonData.ToInt("user_max_friend");
            m_iFriendsCount = jsonData.ToInt("user_friend_count");

            UserData m_UserData = UserData.Instance;
            // The friend space numbers are written into UserData, not kept in this class.
            m_UserData.m_iFriendSpaceCount        = Convert.ToInt32( jsonData[ "occupy_friend_space_count" ] );
            m_UserData.m_iMaxFriendSpace          = Convert.ToInt32( jsonData[ "max_friend_space" ] );
            

            JSON[] friendlist = ((JSON)cmdData["data"]).ToArray<JSON>("friend_list");
            for (int i = 0; i < friendlist.Length; i++)
            {
                FriendData m_FriendData = new FriendData();

                JSON json = friendlist[i];

                m_FriendData.m_sFriendCode = Convert.ToString(json["friend_id"]);
                m_FriendData.m_iLv = Convert.ToInt32(json["game_level"]);
                m_FriendData.m_Status = (FriendData.Status)Convert.ToInt32(json["status"]);
                m_FriendData.m_sName = Convert.ToString(json["nickname"]);
                m_FriendData.m_Status = (FriendData.Status)Convert.ToInt32(json["status"]);

                // The id read here is what OnGetFbFriendWhoPlayFaFaFa later compares Facebook ids
                // against.
                JSON json_thirdpartyinfo = (JSON)json[ "third_party_info" ];
                string _3ThirdPartyString = Convert.ToString( json_thirdpartyinfo[ "type" ] );
                m_FriendData.m_sThirdPartyID = Convert.ToString( json_thirdpartyinfo[ "id" ] );

                // Only the twitter, qq and wechat branches read pic_url, and any type not listed
                // falls back to GUEST.
                if ( _3ThirdPartyString == "facebook" )
                {
                    m_FriendData.m_ThirdPartyType = ThirdPartyType.FACEBOOK;
                }
                else if ( _3ThirdPartyString == "twitter" )
                {
                    m_FriendData.m_ThirdPartyType = ThirdPartyType.TWITTER;
                    m_FriendData.m_sPicUrl = Convert.ToString( json_thirdpartyinfo["pic_url" ] );
                }
                else if ( _3ThirdPartyString == "guest" )
                {
                    m_FriendData.m_ThirdPartyType = ThirdPartyType.GUEST;
                }
                else if ( _3ThirdPartyString == "qq" )
                {
                    m_FriendData.m_ThirdPartyType = ThirdPartyType.QQ;
                    m_FriendData.m_sPicUrl = Convert.ToString( json_thirdpartyinfo[ "pic_url" ] );
                }
                else if ( _3ThirdPartyString == "igs" )
                {
                    m_FriendData.m_ThirdPartyType = ThirdPartyType.DALVEREX;
                }
                else if ( _3ThirdPartyString == "wechat" )
                {
                    m_FriendData.m_ThirdPartyType = ThirdPartyType.WECHAT;
                    m_FriendData.m_sPicUrl = Convert.ToString( json_thirdpartyinfo[ "pic_url" ] );
                }
                else
                {
                    m_FriendData.m_ThirdPartyType = ThirdPartyType.GUEST;
                }
                m_FriendDataList.Add(m_FriendData);
            }

            // The next three loops move every NeedToConfirm entry to the front and keep the
            // relative order inside both groups: for [A confirmed, B pending, C confirmed, D
            // pending] the list becomes [B, D, A, C].
            List<FriendData> CanAcceptFriendList = new List<FriendData>();
            for ( int i = 0; i < m_FriendDataList.Count; i++ )
            {
                if ( m_FriendDataList[ i ].m_Status == FriendData.Status.NeedToConfirm )
                {
                    CanAcceptFriendList.Add( m_FriendDataList[ i ] );
                }
            }

            for ( int i = m_FriendDataList.Count - 1 ; i >= 0; i-- )
            {
                if ( m_FriendDataList[ i ].m_Status == FriendData.Status.NeedToConfirm )
                {
                    m_FriendDataList.RemoveAt( i );
                }
            }

            // Inserting at index 0 from the last pending entry backwards is what keeps the pending
            // entries in their original order.
            for( int i = CanAcceptFriendList.Count - 1; i >= 0; i-- )
            {
                m_FriendDataList.Insert( 0, CanAcceptFriendList[ i ] );
            }

            // Listeners receive the raw server reply; the parsed result is read from
            // m_FriendDataList.
            if (s_GetFriendListCallback != null)
            {
                s_GetFriendListCallback(sArkType, status, cmdData, sSN, www, extraLocalData);
            }

            if ( UserData.Instance.m_ThirdPartyType == Ark.ArkClient.LoginType.Facebook )
            {
                SendGetFbFriendWhoPlayFaFaFa();
            }

           
        }
        catch
        {
        }
    }

    /// <summary>
    /// Asks the Facebook Graph API for up to 500 of the user's friends; does nothing once the flag
    /// has been cleared.
    /// </summary>
    private void SendGetFbFriendWhoPlayFaFaFa()
    {
        if ( m_isNeedToAutoToBeFriendWithFbFriend == false )
            return;

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("limit", "500");
        Facebook.Unity.FB.API( "me/friends", Facebook.Unity.HttpMethod.GET, OnGetFbFriendWhoPlayFaFaFa, parameters );    
    }

    /// <summary>
    /// Collects the Facebook ids from the raw response and keeps those that match no
    /// m_sThirdPartyID in the cached list, pending entries included. For example, ids [1, 2, 3]
    /// checked against a list holding id 2 send [1, 3]. An empty result sends nothing but still
    /// clears the flag.
    /// </summary>
    public void OnGetFbFriendWhoPlayFaFaFa( Facebook.Unity.IResult result )
    {
        List<string> FbFriendList = new List<string>();
        List<string> notAddedList = new List<string>();
        try 
        {
            JSON json = new JSON();
            json.serialized = result.RawResult;
            JSON[] data = json.ToArray<JSON>( "data" );

            for( int i = 0; i < data.Length; i++ )
            {
                FbFriendList.Add( data[ i ].ToString( "id" ) );
            }

            for( int i = 0; i < FbFriendList.Count; i++ )
            {
                string ThirdPartyFriendID = FbFriendList[ i ];
                bool isAdd = true;
                for( int k = 0; k < m_FriendDataList.Count; k++ )
                {
                    FriendData m_FriendData = m_FriendDataList[ k ];
                    if( ThirdPartyFriendID == m_FriendData.m_sThirdPartyID )
                    {
                        isAdd = false;
                    }
                }

                if( isAdd )
                {
                    notAddedList.Add( ThirdPartyFriendID );
                }
            }

            if( notAddedList.Count > 0 )
            {
                SeneFBIDToServerToMakeFriend( notAddedList );
            }

            m_isNeedToAutoToBeFriendWithFbFriend = false;

        }
        catch( Exception e )
        {
            Debug.LogError( e.ToString() );
        }
    }



    /// <summary>
    /// Sends every missing id in one ADD_MULTI_FRIEND request; the reply handler does nothing, so
    /// the local list is not updated from this request.
    /// </summary>
    private void SeneFBIDToServerToMakeFriend( List<string> _FBIDList )
    {
        JSON json = new JSON();
        json[ "type" ]           = 1;//1 = fb
        json[ "id_code_list" ]   = _FBIDList;
        m_NetCnct.SendCmd( CMD.ADD_MULTI_FRIEND, json, SeneFBIDToServerToMakeFriendCallBack, CmdData.LEVEL.NOMRAL );
    }

    public void SeneFBIDToServerToMakeFriendCallBack( string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData )
    {
        //目前沒東西需要做
    }



    /// <summary>
    /// Applies one accept or remove result to the cached list. The key is _sFriendCode when it is
    /// non-empty, otherwise _sName, and it is compared with both the code and the name of each
    /// entry. FriendsCount moves only when a friend code is given: it goes up by 1 on accept, and
    /// down by 1 when an already confirmed entry is removed. The list must have been built by a
    /// fetch first.
    /// </summary>
    public void RefreshDataSelf( bool _isAccept, string _sFriendCode = "", string _sName = "" )
    {
        for ( int i = 0; i < m_FriendDataList.Count; i++ )
        {
            if ( m_FriendDataList[ i ] != null )
            {
                string idOrIDviaString = _sFriendCode != String.Empty ? _sFriendCode : _sName;
                if ( m_FriendDataList[ i ].m_sFriendCode == idOrIDviaString ||
                     m_FriendDataList[ i ].m_sName       == idOrIDviaString )
                {
                    if ( _isAccept )
                    {
                        m_FriendDataList[ i ].m_Status = FriendData.Status.AlreadyConfirm;

                        if ( _sFriendCode != String.Empty )
                        {
                            m_iFriendsCount++;
                        }
                    }
                    else
                    {
                        if ( _sFriendCode != String.Empty && m_FriendDataList[ i ].m_Status == FriendData.Status.AlreadyConfirm )
                        {
                            m_iFriendsCount--;
                        }

                        m_FriendDataList.RemoveAt( i );
                    }
                }
            }
        }

        // Raised even when no entry matched, so subscribers redraw after every call.
        if ( OnRefleshFriendList != null )
        {
            OnRefleshFriendList();
        }
    }



    #region - 刪除好友 -

    /// <summary>
    /// The reply goes to DeleteFriendCallback; this method does not touch the cached list.
    /// </summary>
    public void SendDeleteFriend( string _sFriendCode )
    {
        JSON json = new JSON();
        json[ "type" ]          = 0; //0:玩家 fid 2:id_code 1:sid
        json[ "user_id" ]       = UserData.Instance.m_sArkID;
        json[ "friend_id" ]     = _sFriendCode;
        m_NetCnct.SendCmd( CMD.DELETE_FRIEND, json, DeleteFriendCallback, CmdData.LEVEL.NOMRAL );
    }


  
    /// <summary>
    /// Only a successful reply is forwarded to s_DeleteFriendtCallback; other replies end here
    /// without notice.
    /// </summary>
    public void DeleteFriendCallback( string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData )
    {
        if ( status != Ark.ArkClient.ResultStatus.SUCCESS )
        {
            return;
        }

        try{
            Debug.LogError( "OK" );

            if ( s_DeleteFriendtCallback != null )
            {
                s_DeleteFriendtCallback( sArkType, status, cmdData, sSN, www, extraLocalData );
            }
        }
        catch( Exception e ){
            Debug.LogError( e.ToString() );
        }
    }

    #endregion
}
