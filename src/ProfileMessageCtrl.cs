/*
 * A single shared instance fetches one user's profile from the server and fills the attached
 * profile window. SeneGetUserDisplay records the requested user id and sends the request.
 * GetUserDisplayCallback rebuilds m_FriendData from the reply, along with achievement, rename and
 * birthday data, then passes the data and the buff list to m_ProfileMessageWindow when one is
 * attached. The window reference and OnNickNameChange are public fields set from outside, and
 * other code reads the latest result through FriendData and iAchievementPoint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProfileMessageCtrl
{
	//Static Instance
	private static ProfileMessageCtrl _Instance = new ProfileMessageCtrl();
	/// <summary>
	/// Created once and never reset, so its fields carry over from one profile view to the next.
	/// </summary>
	public static ProfileMessageCtrl Instance { get { return _Instance; } }

	/// <summary>
	/// Called by the nickname dialog after a successful rename, with the name the server returned.
	/// </summary>
	public NickNameChange OnNickNameChange;
	/// <summary>
	/// Target of SetDisplay, SetBuffStatus and SetAchievementUIDisplay; the not-found path also
	/// closes it.
	/// </summary>
	public ProfileMessageWindow m_ProfileMessageWindow;  //參照回視窗
	/// <summary>
	/// Replaced by a new object on each successful reply, so references taken earlier keep the old
	/// data.
	/// </summary>
	private FriendData m_FriendData;    //profile 強制參照

	//api callback
	public static event Ark.ArkClient.ArkCallback s_GetUserDisplayInfoCallback = null;

	//參照玩家成就
	public System.Collections.Generic.List<AchievementLatestIconData> m_LatestAcDataList;
	/// <summary>
	/// Kept from the last reply that had achievement_info; a reply without it leaves the old value.
	/// </summary>
	private int m_iAchievementPoint;

	private NetCnct m_NetCnct = NetCnct.Instance;

	public string m_sThisProfileFriendCode = string.Empty;

	public delegate void NickNameChange(string _sName);

	public FriendData FriendData
	{
		get
		{
			return m_FriendData;
		}
	}

	public int iAchievementPoint
	{
		get
		{
			return m_iAchievementPoint;
		}
	}


	/// <summary>
	/// 發送檢查玩家資料
	/// </summary>
	/// <param name="_sFriendCode"></param>
	public void SeneGetUserDisplay(string _sFriendCode)
	{
		// Stored before sending; the callback never compares it with the user_id in the reply.
		m_sThisProfileFriendCode = _sFriendCode;

		var sendCmd = new JSON();
		sendCmd["user_id"] = _sFriendCode;
		m_NetCnct.SendCmd(CMD.GET_USER_DISPLAY_INFO, sendCmd, GetUserDisplayCallback, CmdData.LEVEL.NOMRAL);
	}

	public void GetUserDisplayCallback(
	   string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
	{
		// A failed status only logs, and the previous m_FriendData stays in place.
		if (status != Ark.ArkClient.ResultStatus.SUCCESS)
		{
			Ark.ArkDebug.LogError("GET_USER_DISPLAY_INFO callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
			return;
		}

		try
		{
			// Replaced before parsing; if a later step throws, the catch only logs it and
			// m_FriendData keeps whatever was filled so far.
			m_FriendData = new FriendData();

			var _jdData = (JSON)cmdData["data"];
			m_FriendData.m_sFriendCode = _jdData.ToString("user_id");

			// An empty user_id is treated as no such user: the window closes and a not-found
			// pop-up is shown.
			if (m_FriendData.m_sFriendCode == string.Empty || m_FriendData.m_sFriendCode == null)
			{
				m_ProfileMessageWindow.ClickXButton();
				PopUpMessageCtrl.ShowStringPopUpMessage(
					PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
					MultLang.GetText(Txt.ADD_FRIEND_PAGE_CANT_FIND_FRIEND),
					null);
			}
			else
			{
				//刷新成玩家由回應來的資訊
				m_FriendData.m_dCoinNum = _jdData.ToDouble("coin");
				m_FriendData.m_dGem = _jdData.ToDouble("gem");
				m_FriendData.m_dTicket = _jdData.ToDouble("ticket");
				m_FriendData.m_iLv = _jdData.ToInt("game_level");
				m_FriendData.m_iVIPLv = _jdData.ToInt("vip_level");
				m_FriendData.m_sFBID = _jdData.ToString("fb_id");
				m_FriendData.m_sName = _jdData.ToString("nickname");
				m_FriendData.m_sCountry = _jdData.ToString("custom_country"); //国家
				m_FriendData.m_dSingleWin = _jdData.ToDouble("max_win_amount");
				m_FriendData.m_dTotaleWin = _jdData.ToDouble("total_win_amount");
				m_FriendData.m_dTotalExp = _jdData.ToDouble("total_exp_amount");
				m_FriendData.m_dTotalSpin = _jdData.ToDouble("total_spin_times");
				m_FriendData.m_iFriendState = _jdData.ToInt("friend_state");
				m_FriendData.m_iLastVisitDate = _jdData.ToInt("last_visit_date");

				var _jdThirdParty = (JSON)_jdData["third_party_info"];
				var _sThirdPartyType = _jdThirdParty.ToString("type"); ;
				m_FriendData.m_sThirdPartyID = _jdThirdParty.ToString("id");

				// Only twitter, qq and wechat read pic_url, and any type not listed falls back to
				// GUEST.
				switch (_sThirdPartyType)
				{
					case "facebook":
						m_FriendData.m_ThirdPartyType = ThirdPartyType.FACEBOOK;
						break;
					case "twitter":
						m_FriendData.m_ThirdPartyType = ThirdPartyType.TWITTER;
						m_FriendData.m_sPicUrl = _jdThirdParty.ToString("pic_url");
						break;
					case "guest":
						m_FriendData.m_ThirdPartyType = ThirdPartyType.GUEST;
						break;
					case "qq":
						m_FriendData.m_ThirdPartyType = ThirdPartyType.QQ;
						m_FriendData.m_sPicUrl = _jdThirdParty.ToString("pic_url");
						break;
					case "dalverex":
						m_FriendData.m_ThirdPartyType = ThirdPartyType.DALVEREX;
						break;
					case "wechat":
						m_FriendData.m_ThirdPartyType = ThirdPartyType.WECHAT;
						m_FriendData.m_sPicUrl = _jdThirdParty.ToString("pic_url");
						break;
					default:
						m_FriendData.m_ThirdPartyType = ThirdPartyType.GUEST;
						break;
				}

				//判断是否可送礼
				m_FriendData.m_isSendGiftEnable = _jdData.ToBoolean("send_gift_enable");
				//新增禁止发送信息功能
				m_FriendData.m_iSendMsgStatus = _jdData.ToInt("send_msg_enable");

				// Without achievement_info the attached window hides its achievement UI, and
				// m_LatestAcDataList keeps its earlier contents.
				var achievementData = (JSON)_jdData["achievement_info"];

				//是否有成就系統
				if (achievementData != null)
				{
					m_iAchievementPoint = achievementData.ToInt("achievement_total_point");
					var _arrLatestAc = achievementData.ToArray<string>("latest_achievement");

					m_LatestAcDataList = new System.Collections.Generic.List<AchievementLatestIconData>();
					for (int i = 0; i < _arrLatestAc.Length; i++)
					{
						// Banned ids are skipped and ids with no icon data are dropped, so the
						// list can be shorter than latest_achievement.
						if (!AchievementDataCenter.Instance.IsBanAchievementID(_arrLatestAc[i]))
						{
							AchievementLatestIconData _achievementIconData = new AchievementLatestIconData();
							_achievementIconData = AchievementDataCenter.Instance.GetLatestIconData(_arrLatestAc[i], _achievementIconData);

							if (_achievementIconData != null)
							{
								m_LatestAcDataList.Add(_achievementIconData);
							}
						}
					}

					// Reversing turns a server order of A, B, C into C, B, A.
					if (m_LatestAcDataList != null && m_LatestAcDataList.Count > 0)
					{
						//倒序
						m_LatestAcDataList.Reverse();
					}
				}
				// 无成就系统
				else if (m_ProfileMessageWindow != null)
				{
					m_ProfileMessageWindow.SetAchievementUIDisplay(false);
				}

				//改名的部分
				if (_jdData.fields.ContainsKey("rename_status"))
				{
					// Rename fields are set only when rename_status is present; otherwise they
					// keep the defaults of the new FriendData. The birth_status block below works
					// the same way.
					JSON _jdRename = new JSON();
					_jdRename = _jdData.ToJSON("rename_status");
					m_FriendData.m_iRenameEnable = _jdRename.ToInt("enable");
					m_FriendData.m_iRenameCostGem = _jdRename.ToInt("cost_gem");
					m_FriendData.m_iNextResetTime = _jdRename.ToInt("next_reset_time");
				}

				//生日的部分
				if (_jdData.fields.ContainsKey("birth_status"))
				{
					JSON _jdBrith = new JSON();
					_jdBrith = _jdData.ToJSON("birth_status");
					m_FriendData.m_iBirthEnable = _jdBrith.ToInt("enable");
					m_FriendData.m_sBirthCustomBirth = _jdBrith.ToString("custom_birth");
					m_FriendData.m_dBirthCoinReward = _jdBrith.ToDouble("coin_reward");
				}

				if (m_ProfileMessageWindow != null)
				{
					// The display is set before the buffs, and buff_status is passed on only when
					// it parses to a non-null array.
					m_ProfileMessageWindow.SetDisplay(m_FriendData);
					JSON[] _arrData = _jdData.ToArray<JSON>("buff_status");

					if (_arrData != null)
					{
						m_ProfileMessageWindow.SetBuffStatus(_arrData);
					}
				}
			}


		}
		catch (Exception e)
		{
			// Only the exception message is logged, without the stack trace.
			Debug.LogError(e.Message);
		}
	}

	/// <summary>
	/// Sends a buff list straight to the window without a new request; a null array is ignored.
	/// </summary>
	public void RefreshBuffStatus(JSON[] buffStatus)
	{
		if (buffStatus != null)
		{
			m_ProfileMessageWindow.SetBuffStatus(buffStatus);
		}
	}
}
