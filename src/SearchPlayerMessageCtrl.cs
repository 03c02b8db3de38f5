/*
 * Fetches a list of random players and hands it to listeners. SendGetRandomUser sends
 * GET_RANDOM_USER through the NetCnct singleton, and GetRandomUserCallback handles the reply. On
 * success it reads the friend count, the friend limit and one FriendData for each entry of
 * "user_list", then invokes OnGetRandomUser. The same m_RandomFriendDataList instance is passed on
 * every call and cleared on the next reply, so listeners that keep it will see it change.
 */
using System;
using System.Collections.Generic;
using Ark;
using UnityEngine;

/// <summary>
/// Singleton that fetches random players and passes the parsed list to subscribers of
/// OnGetRandomUser.
/// </summary>
public class SearchPlayerMessageCtrl
{
	public delegate void GetRandomUser(List<FriendData> _FriendDataList);

	/// <summary>
	/// Built eagerly when the type is initialised, so m_NetCnct takes NetCnct.Instance at that
	/// moment.
	/// </summary>
	private static SearchPlayerMessageCtrl _Instance = new SearchPlayerMessageCtrl();

	public SearchPlayerMessageCtrl.GetRandomUser OnGetRandomUser;

	private int m_iFriendsCount;

	private int m_iMaxFriends;

	public List<FriendData> m_RandomFriendDataList = new List<FriendData>();

	private NetCnct m_NetCnct = NetCnct.Instance;

	public static SearchPlayerMessageCtrl Instance
	{
		get
		{
			return SearchPlayerMessageCtrl._Instance;
		}
	}

	/// <summary>
	/// Both counts are written only inside the parse block, so a non-OK status leaves the values
	/// from the previous reply.
	/// </summary>
	public int iFriendsCount
	{
		get
		{
			return this.m_iFriendsCount;
		}
	}

	public int iMaxFriends
	{
		get
		{
			return this.m_iMaxFriends;
		}
	}

	public void SendGetRandomUser()
	{
		// No payload is sent. The result arrives only through GetRandomUserCallback.
		this.m_NetCnct.SendCmd(CMD.GET_RANDOM_USER, null, new ArkClient.ArkCallback(this.GetRandomUserCallback), CmdData.LEVEL.NOMRAL, 0f);
	}

	/// <summary>
	/// On a failed status or a parse error the list is left empty and listeners are still called,
	/// so any loading screen can close.
	/// </summary>
	public void GetRandomUserCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
	{
		if (status != ArkClient.ResultStatus.OK)
		{
			ArkDebug.LogError(string.Concat(new object[]
			{
				"GetRandomUserCallback callback: sArkType=",
				sArkType,
				" arkStatus=",
				status.ToString(),
				" error=",
				www.error
			}));
			this.m_RandomFriendDataList.Clear();
			if (this.OnGetRandomUser != null)
			{
				this.OnGetRandomUser(this.m_RandomFriendDataList);
			}
			return;
		}
		try
		{
			// Emptied before parsing so entries from an earlier reply never mix with the new ones.
			this.m_RandomFriendDataList.Clear();
			JSON dataJS = (JSON)cmdData["data"];
			this.m_iFriendsCount = dataJS.ToInt("user_friend_count");
			this.m_iMaxFriends = dataJS.ToInt("user_max_friend");
			// Players are added in the order the server lists them, and that order is the order
			// the window shows.
			foreach (JSON item in dataJS.ToArray<JSON>("user_list"))
			{
				FriendData friendData = new FriendData();
				friendData.m_sName = Convert.ToString(item["nickname"]);
				friendData.m_iLv = Convert.ToInt32(item["game_level"]);
				friendData.m_sFriendCode = Convert.ToString(item["user_id"]);
				// An unrecognised login type is treated as GUEST. Only twitter, qq and wechat
				// carry a picture URL.
				JSON json = item.ToJSON("third_party_info");
				friendData.m_sThirdPartyID = json.ToString("id");
				string loginType = json.ToString("type");
				if (loginType == "facebook")
				{
					friendData.m_ThirdPartyType = ThirdPartyType.FACEBOOK;
				}
				else if (loginType == "twitter")
				{
					friendData.m_ThirdPartyType = ThirdPartyType.TWITTER;
					friendData.m_sPicUrl = Convert.ToString(json["pic_url"]);
				}
				else if (loginType == "guest")
				{
					friendData.m_ThirdPartyType = ThirdPartyType.GUEST;
				}
				else if (loginType == "qq")
				{
					friendData.m_ThirdPartyType = ThirdPartyType.QQ;
					friendData.m_sPicUrl = Convert.ToString(json["pic_url"]);
				}
				else if (loginType == "wechat")
				{
					friendData.m_ThirdPartyType = ThirdPartyType.WECHAT;
					friendData.m_sPicUrl = Convert.ToString(json["pic_url"]);
				}
				else if (loginType == "dalverex")
				{
					friendData.m_ThirdPartyType = ThirdPartyType.DALVEREX;
				}
				else
				{
					friendData.m_ThirdPartyType = ThirdPartyType.GUEST;
				}
				this.m_RandomFriendDataList.Add(friendData);
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.ToString());
			// A throw on any entry also drops the entries already added, so listeners get either
			// the full list or an empty one.
			this.m_RandomFriendDataList.Clear();
		}
		// Reached after both success and a caught exception, so every reply notifies listeners
		// exactly once.
		if (this.OnGetRandomUser != null)
		{
			this.OnGetRandomUser(this.m_RandomFriendDataList);
		}
	}
}
