/*
 * A process-wide singleton sends the player's accept-or-reject answer to a friend request and
 * handles the server's reply. SeneAcceptFriend builds the request and registers
 * AcceptFriendCallback as the reply handler. On a successful reply, the callback runs the instance
 * delegate OnAccetpFriend only when the reply's data says the request was accepted. It then
 * forwards the whole reply to the static s_AcceptFriendCallback event when a data field is
 * present.
 */
using UnityEngine;

public class FriendRequestMessageCtrl
{
	private NetCnct m_NetCnct = NetCnct.Instance;

	public delegate void AccetpFriend();
	public AccetpFriend OnAccetpFriend;

	#region singleton

	public static FriendRequestMessageCtrl Instance { get { return _Instance; } }

	private static FriendRequestMessageCtrl _Instance = new FriendRequestMessageCtrl();

	#endregion

	#region CallBack
	public void SeneAcceptFriend ( string _sFriendCode, bool _isAccept )
	{
		JSON sendjs = new JSON();
		sendjs[ "type" ] = 0;
		sendjs[ "user_id" ] = UserData.Instance.m_sArkID;
		sendjs[ "friend_id" ] = _sFriendCode;
		sendjs[ "is_accepted" ] = _isAccept;

		m_NetCnct.SendCmd( CMD.ACCEPT_FRIEND, sendjs, AcceptFriendCallback );
	}

	public static event Ark.ArkClient.ArkCallback s_AcceptFriendCallback = null;

	public void AcceptFriendCallback ( string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData )
	{
		if ( status != Ark.ArkClient.ResultStatus.SUCCESS )
		{
			Ark.ArkDebug.LogError( "AcceptFriendCallback callback: sArkType=" + sArkType
									+ " arkStatus=" + status.ToString() + " error=" + www.error );
			return;
		}
		// An exception here, such as one thrown while reading the data field or inside
		// OnAccetpFriend, is logged and also skips the static event.
		try
		{
			// 如果 callback 存在
			if ( OnAccetpFriend != null )
			{
				JSON dataJs = (JSON)cmdData["data"];
				bool isAccept = dataJs.ToBoolean("is_accepted");
				if (isAccept == true)
				{
					OnAccetpFriend();
				}
			}
			if ( s_AcceptFriendCallback != null && (JSON)cmdData[ "data" ] != null)
			{
				s_AcceptFriendCallback( sArkType, status, cmdData, sSN, www, extraLocalData );
			}
		}
		catch ( System.Exception e )
		{
			Debug.LogError( e.ToString() );
		}
	}
	#endregion
}
