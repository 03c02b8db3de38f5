/*
 * Fetches pending rewards from the server, turns each returned entry into a RewardInfoData, queues
 * it in m_AwardList, and then shows the queue one popup at a time. SeneGetPromoInfo and
 * SendGetGroupCompetitionResult send the requests. Their callbacks parse entries with the Resolve
 * methods, append them, and report through OnAwardInfo or OnGroupCompetitionResaultSwitch whether
 * the queue is non-empty. ShowReward pops the head and picks a popup by type, and ShowNextReward
 * simply calls it again. Once the queue is empty, level-up data stored by ResolveNormalReward is
 * shown, after which the Login scene loads. One shared instance holds the queue and the level-up
 * state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ark;
using Items;

public class RewardMessageCtrl
{
	/// <summary>
	/// Built by the static initializer, so the constructor captures NetCnct.Instance at that point.
	/// </summary>
	private static RewardMessageCtrl _Instance = new RewardMessageCtrl();

	public delegate void RewardSwitch(bool _isOn);

	public delegate void GroupCompetitionResaultSwitch(bool _isOn);

	public RewardSwitch OnAwardInfo;

	public GroupCompetitionResaultSwitch OnGroupCompetitionResaultSwitch;

	private bool m_isShowAward;

	private NetCnct m_NetCnct;

	private List<RewardInfoData> m_AwardList;

	public List<RewardInfoData> AwardList => m_AwardList;

	public bool IsShowAward => m_isShowAward;

	/// <summary>
	/// Recomputed from the current queue length on every read.
	/// </summary>
	public bool IsNeedToShowAward => CheckRewardDeck();

	/// <summary>
	/// Set by ResolveNormalReward when an entry reports game_level_up. ShowReward uses it only
	/// after the queue is empty, and ShowAwardFinish clears it.
	/// </summary>
	public JSON m_LevelUpData;

	/// <summary>
	/// Paired with m_LevelUpData; both must be non-null for the level-up step to run.
	/// </summary>
	public JSON m_UserStatusForLevelUp;

	public static RewardMessageCtrl Instance => _Instance;

	public RewardMessageCtrl()
	{
		m_NetCnct = NetCnct.Instance;
		m_AwardList = new List<RewardInfoData>();
	}

	/// <summary>
	/// Shows the next queued reward, else the pending level-up, else finishes. The head is removed
	/// before ShowReward(data) runs, so DEFAULT or unmatched types, which call ShowNextReward, move
	/// on to the following item instead of repeating. If showing throws, the exception is logged
	/// and the item is already gone.
	/// </summary>
	public void ShowReward()
	{
		if (m_AwardList != null && m_AwardList.Count > 0)
		{
			RewardInfoData rewardInfoData = m_AwardList[0];
			try
			{
				Debug.Log(" try ShowReward() ");
				m_AwardList.RemoveRange(0, 1);
				ShowReward(rewardInfoData);
			}
			catch (Exception ex)
			{
				Debug.LogError(ex.ToString());
			}
		}
		else if (m_LevelUpData != null && m_UserStatusForLevelUp != null)
		{
			// The popup receives the level info wrapped under game_level_info.
			JSON levelUpJS = new JSON();
			levelUpJS["game_level_info"] = m_LevelUpData;
			// Level, experience bounds and max bet are written to UserData before the top bar is
			// refreshed, so the bar reads the new values.
			UserData.Instance.m_iLv = m_UserStatusForLevelUp.ToInt("game_level");
			UserData.Instance.m_dExpMin = m_LevelUpData.ToDouble("need_exp");
			UserData.Instance.m_dExpMax = m_LevelUpData.ToDouble("next_exp");
			UserData.Instance.m_dExpNum = m_UserStatusForLevelUp.ToDouble("exp");
			UserData.Instance.CheckAndSetMaxBetID(m_LevelUpData.ToInt("max_bet_id"));
			TopBarMainRoot.MonoRef.UpdateExpBarLevel(UserData.Instance.m_iLv);
			TopBarMainRoot.Instance.UpdateExpBarExp(UserData.Instance.m_dExpMin, UserData.Instance.m_dExpMin, UserData.Instance.m_dExpNum, UserData.Instance.m_dExpMax);
			// ShowAwardFinish is the popup's callback, and because both level-up fields are still
			// set when it runs, it loads the Login scene.
			PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.LEVEL_UP_MESSAGE, levelUpJS, _bIsLock: true, _bIsDarkCover: true, ShowAwardFinish);
		}
		else
		{
			// Reached when the queue is empty and at least one level-up field is null, so
			// ShowAwardFinish takes its second branch and, if a listener is set, reports false.
			ShowAwardFinish();
		}
	}

	/// <summary>
	/// Has two exits. If level-up data is still set, as after the level-up popup, it clears that
	/// data and loads the Login scene; otherwise it tells OnAwardInfo whether rewards remain.
	/// </summary>
	private void ShowAwardFinish()
	{
		if (m_LevelUpData != null && m_UserStatusForLevelUp != null)
		{
			m_LevelUpData = null;
			m_UserStatusForLevelUp = null;
			LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login);
		}
		else if (OnAwardInfo != null)
		{
			OnAwardInfo(CheckRewardDeck());
		}
	}

	public void ShowNextReward()
	{
		Debug.Log("ShowNextReward ()");
		ShowReward();
	}

	/// <summary>
	/// True only when the queue holds at least one entry; this is the flag both switch delegates
	/// receive.
	/// </summary>
	public bool CheckRewardDeck()
	{
		if (m_AwardList != null && m_AwardList.Count > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Maps the reward type to a popup. Most types pass the whole RewardInfoData, while group
	/// competition and league pass the raw m_JSON kept by their Resolve methods. DEFAULT,
	/// PK_FREEPASS_REWARD and any other value have no popup and advance to the next reward, and
	/// each such skipped entry adds a nested call.
	/// </summary>
	public void ShowReward(RewardInfoData _InfoData)
	{
		switch (_InfoData.m_AwardType)
		{
		case RewardInfoData.RewardType.DEFAULT:
			ShowNextReward();
			break;
		case RewardInfoData.RewardType.RANK_REWARD_SINGLE_WIN:
			PopUpMessageCtrl.ShowRewardPopUpMessage(PopUpMessageCtrl.RewardMessageType.SINGLE_WIN_MESSAGE, _InfoData, _bIsNeedAnchor: true);
			break;
		case RewardInfoData.RewardType.RANK_REWARD_TOTAL_WIN:
			PopUpMessageCtrl.ShowRewardPopUpMessage(PopUpMessageCtrl.RewardMessageType.TOTAL_WIN_MESSAGE, _InfoData, _bIsNeedAnchor: true);
			break;
		case RewardInfoData.RewardType.NORMAL_REWARD:
			PopUpMessageCtrl.ShowRewardPopUpMessage(PopUpMessageCtrl.RewardMessageType.REWARD_NORMAL_MESSAGE, _InfoData, _bIsNeedAnchor: true);
			break;
		case RewardInfoData.RewardType.SPECIAL_REWARD:
			PopUpMessageCtrl.ShowRewardPopUpMessage(PopUpMessageCtrl.RewardMessageType.REWARD_SPECIAL_MESSAGE, _InfoData, _bIsNeedAnchor: true);
			break;
		case RewardInfoData.RewardType.SPECIAL_RANK_REWARD:
			PopUpMessageCtrl.ShowRewardPopUpMessage(PopUpMessageCtrl.RewardMessageType.SPECIAL_RANK_MESSAGE, _InfoData, _bIsNeedAnchor: true);
			break;
		case RewardInfoData.RewardType.GROUP_COMPETITION_REWARD:
			PopUpMessageCtrl.ShowGroupCompetitionReward(PopUpMessageCtrl.RewardMessageType.XMAS_REWARD_MESSAGE.ToString(), _InfoData.m_JSON, _bIsNeedAnchor: true);
			break;
		case RewardInfoData.RewardType.TIGERSHARK_RANK_REWARD:
			PopUpMessageCtrl.ShowRewardPopUpMessage(PopUpMessageCtrl.RewardMessageType.OCEANKING_RANK_REWARE_MESSAGE, _InfoData, _bIsNeedAnchor: true);
			break;
		case RewardInfoData.RewardType.RANK_REWARD_LEAGUE:
			PopUpMessageCtrl.ShowLeagueResultMessage(PopUpMessageCtrl.SocialPanelMessageType.LEAGUE_POINT_LEADER_AWARD_MESSAGE, _InfoData.m_JSON, _bIsNeedAnchor: true);
			break;
		case RewardInfoData.RewardType.PIGGY_BANK_REWARD:
			PopUpMessageCtrl.ShowRewardPopUpMessage(PopUpMessageCtrl.RewardMessageType.REWARD_PIGGYBANK_MESSAGE, _InfoData, _bIsNeedAnchor: true);
			break;
		default:
			ShowNextReward();
			break;
		}
	}

	/// <summary>
	/// Sends an empty request; the caller's callback handles the reply, and nothing is queued here.
	/// </summary>
	public void SeneGetTsContestResult(ArkClient.ArkCallback _CallBackFunc)
	{
		JSON requestJS = new JSON();
		m_NetCnct.SendCmd(CMD.GET_TS_CONTEST_RESULT, requestJS, _CallBackFunc);
	}

	/// <summary>
	/// Requests all pending rewards, attaching push-message ids and one gift code when available,
	/// plus the device language; the callback fills the queue.
	/// </summary>
	public void SeneGetPromoInfo()
	{
		JSON requestJS = new JSON();
		List<Dictionary<string, string>> pushData = GetPushData();
		if (pushData != null && pushData.Count > 0)
		{
			requestJS["push_info"] = pushData;
		}
		// A QCode takes priority; the deep-link gift code is sent only when no QCode exists.
		string qCode = DeviceInfo.GetQCode();
		if (!string.IsNullOrEmpty(qCode))
		{
			requestJS["gift_code"] = qCode;
		}
		else if (!string.IsNullOrEmpty(ArgsCtrl.Instance.m_strDeepLinkGiftCode))
		{
			requestJS["gift_code"] = ArgsCtrl.Instance.m_strDeepLinkGiftCode;
		}
		requestJS["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();
		m_NetCnct.SendCmd(CMD.GET_ALL_REWARD, requestJS, SeneGetAllRewardCallback);
		// Push data is cleared as soon as the request is issued, not in the callback, so the same
		// ids are not attached to a later request even if this one fails.
		DeviceInfo.CleanPushData();
	}

	/// <summary>
	/// Turns stored push strings into msg_id/reward_id maps. For example, "12,7" gives msg_id 12
	/// and reward_id 7, and "12" gives msg_id only. An empty string yields an empty map, which is
	/// dropped, and parts after a second comma are ignored. Returns null when nothing is stored or
	/// parsing throws, and may return an empty list.
	/// </summary>
	public List<Dictionary<string, string>> GetPushData()
	{
		string[] pushData = DeviceInfo.GetPushData();
		if (pushData == null || pushData.Length == 0)
		{
			return null;
		}
		try
		{
			List<Dictionary<string, string>> pushInfoList = new List<Dictionary<string, string>>();
			for (int i = 0; i < pushData.Length; i++)
			{
				Dictionary<string, string> pushInfo = new Dictionary<string, string>();
				string[] idParts = pushData[i].Split(',');
				if (idParts.Length > 1)
				{
					pushInfo["msg_id"] = idParts[0];
					pushInfo["reward_id"] = idParts[1];
				}
				else if (idParts.Length > 0 && !string.IsNullOrEmpty(idParts[0]))
				{
					pushInfo["msg_id"] = idParts[0];
				}
				if (pushInfo.Count > 0)
				{
					pushInfoList.Add(pushInfo);
				}
			}
			return pushInfoList;
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.ToString());
		}
		return null;
	}

	/// <summary>
	/// On failure, logs and returns without notifying listeners or clearing the QCode. On success,
	/// every non-null entry becomes a queued RewardInfoData whatever its type. An exception stops
	/// the loop, but entries already added stay queued and OnAwardInfo still fires.
	/// </summary>
	public void SeneGetAllRewardCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
	{
		if (status != ArkClient.ResultStatus.SUCCESS)
		{
			ArkDebug.LogError("SeneGetAllRewardCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
			return;
		}
		try
		{
			JSON[] rewardArray = cmdData.ToArray<JSON>("data");
			for (int i = 0; i < rewardArray.Length; i++)
			{
				JSON rewardJS = rewardArray[i];
				if (rewardJS == null)
				{
					continue;
				}
				RewardInfoData rewardInfoData = new RewardInfoData();
				string viewType = Convert.ToString(rewardJS["view_type"]);
				// Finds view_type among the enum names; the position j is cast straight to the
				// enum, which matches only because values equal declaration order. An unknown
				// view_type leaves DEFAULT, which ShowReward skips.
				string[] names = Enum.GetNames(typeof(RewardInfoData.RewardType));
				for (int j = 0; j < names.Length; j++)
				{
					if (viewType == names[j])
					{
						rewardInfoData.m_AwardType = (RewardInfoData.RewardType)j;
					}
				}
				JSON rewardDataJS = (JSON)rewardJS["data"];
				// DEFAULT and PK_FREEPASS_REWARD have no resolver and are queued with empty
				// fields.
				switch (rewardInfoData.m_AwardType)
				{
				case RewardInfoData.RewardType.NORMAL_REWARD:
					rewardInfoData = ResolveNormalReward(rewardInfoData, rewardDataJS);
					break;
				case RewardInfoData.RewardType.SPECIAL_REWARD:
					rewardInfoData = ResolveNormalReward(rewardInfoData, rewardDataJS);
					break;
				case RewardInfoData.RewardType.RANK_REWARD_SINGLE_WIN:
				case RewardInfoData.RewardType.RANK_REWARD_TOTAL_WIN:
				case RewardInfoData.RewardType.SPECIAL_RANK_REWARD:
					rewardInfoData = ResolveRankReward(rewardInfoData, rewardDataJS);
					break;
				case RewardInfoData.RewardType.GROUP_COMPETITION_REWARD:
					rewardInfoData = ResolveGroupCompetitionReward(rewardInfoData, rewardDataJS);
					break;
				case RewardInfoData.RewardType.TIGERSHARK_RANK_REWARD:
					rewardInfoData = ResolveOceanKingRankReward(rewardInfoData, rewardDataJS);
					break;
				case RewardInfoData.RewardType.RANK_REWARD_LEAGUE:
					rewardInfoData = ResolveLeaguePointReward(rewardInfoData, rewardDataJS);
					break;
				case RewardInfoData.RewardType.PIGGY_BANK_REWARD:
					rewardInfoData = ResolvePiggyBankReward(rewardInfoData, rewardDataJS);
					break;
				}
				m_AwardList.Add(rewardInfoData);
				// Each raw entry is also handed to HUDCtrl after being queued.
				HUDCtrl.Instance.ResolveAcievementDataDirect(rewardJS);
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.ToString());
		}
		if (OnAwardInfo != null)
		{
			OnAwardInfo(CheckRewardDeck());
		}
		// The QCode is cleared only after a successful reply, so SeneGetPromoInfo keeps sending it
		// until then.
		DeviceInfo.CleanQCode();
	}

	public void SendGetGroupCompetitionResult()
	{
		JSON requestJS = new JSON();
		m_NetCnct.SendCmd(CMD.GET_GROUP_COMPETITION_RESULT, requestJS, SendGetGroupCompetitionResultCallback);
	}

	/// <summary>
	/// Queues every result entry as GROUP_COMPETITION_REWARD with its raw JSON. A failed status or
	/// an empty or missing data array returns before OnGroupCompetitionResaultSwitch is raised.
	/// </summary>
	public void SendGetGroupCompetitionResultCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
	{
		if (status != ArkClient.ResultStatus.SUCCESS)
		{
			ArkDebug.LogError("SendGetGroupCompetitionResultCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
			return;
		}
		try
		{
			JSON[] resultArray = cmdData.ToArray<JSON>("data");
			if (resultArray == null || resultArray.Length <= 0)
			{
				return;
			}
			for (int i = 0; i < resultArray.Length; i++)
			{
				RewardInfoData rewardInfoData = new RewardInfoData();
				rewardInfoData.m_AwardType = RewardInfoData.RewardType.GROUP_COMPETITION_REWARD;
				rewardInfoData = ResolveGroupCompetitionReward(rewardInfoData, resultArray[i]);
				m_AwardList.Add(rewardInfoData);
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e);
		}
		if (OnGroupCompetitionResaultSwitch != null)
		{
			OnGroupCompetitionResaultSwitch(CheckRewardDeck());
		}
	}

	/// <summary>
	/// Used for NORMAL_REWARD and SPECIAL_REWARD. Packages are added in the order coin, gem,
	/// ticket, VIP point, then bag items, and a currency whose amount is exactly 0 is left out. For
	/// example, coin 500, gem 0 and ticket 3 give two packages: COIN 500 and TICKET 3.
	/// </summary>
	private RewardInfoData ResolveNormalReward(RewardInfoData _Data, JSON _DataJS)
	{
		_Data.m_sText = _DataJS.ToString("msg");
		_Data.m_sBtnText = _DataJS.ToString("btn");
		_Data.m_sTitle = _DataJS.ToString("title");
		JSON rewardJS = _DataJS.ToJSON("reward");
		if (rewardJS.ToDouble("coin") != 0.0)
		{
			RewardPackage coinPackage = new RewardPackage();
			coinPackage.m_type = RewardPackage.RewardType.COIN;
			coinPackage.m_dRewardAmount = rewardJS.ToDouble("coin");
			_Data.m_RewardPackageList.Add(coinPackage);
		}
		if (rewardJS.ToDouble("gem") != 0.0)
		{
			RewardPackage gemPackage = new RewardPackage();
			gemPackage.m_type = RewardPackage.RewardType.GEM;
			gemPackage.m_dRewardAmount = rewardJS.ToDouble("gem");
			_Data.m_RewardPackageList.Add(gemPackage);
		}
		if (rewardJS.ToDouble("ticket") != 0.0)
		{
			RewardPackage ticketPackage = new RewardPackage();
			ticketPackage.m_type = RewardPackage.RewardType.TICKET;
			ticketPackage.m_dRewardAmount = rewardJS.ToDouble("ticket");
			_Data.m_RewardPackageList.Add(ticketPackage);
		}
		if (rewardJS.ToDouble("vip_point") != 0.0)
		{
			RewardPackage vipPointPackage = new RewardPackage();
			vipPointPackage.m_type = RewardPackage.RewardType.VP;
			vipPointPackage.m_dRewardAmount = rewardJS.ToDouble("vip_point");
			_Data.m_RewardPackageList.Add(vipPointPackage);
		}
		// Level-up data goes to the shared controller fields, not to the reward. A later entry
		// with game_level_up overwrites an earlier one, and the data is shown only after the queue
		// empties.
		if (_DataJS.ToBoolean("game_level_up"))
		{
			JSON levelInfoJS = _DataJS.ToJSON("game_level_info");
			JSON userStatusJS = _DataJS.ToJSON("user_status");
			m_LevelUpData = levelInfoJS;
			m_UserStatusForLevelUp = userStatusJS;
		}
		// Bag items sit at the top level of the data beside reward, and each item is named by its
		// name field.
		if (_DataJS.fields.ContainsKey("bag_item"))
		{
			JSON[] bagItems = _DataJS.ToArray<JSON>("bag_item");
			if (bagItems != null)
			{
				for (int i = 0; i < bagItems.Length; i++)
				{
					RewardPackage itemPackage = new RewardPackage();
					itemPackage.m_type = RewardPackage.RewardType.ITEMS;
					itemPackage.m_ItemData = new ItemInfo(bagItems[i].ToString("name"), new ItemInfoDynamic(bagItems[i]));
					_Data.m_RewardPackageList.Add(itemPackage);
				}
			}
		}
		// The VIP-up flag is BuyCtrl's return value, and the same call fills the current and next
		// VIP fields.
		_Data.m_bIsVIPUp = BuyCtrl.GetUserVIPData(_DataJS, out _Data.m_nowVIP, out _Data.m_nextVIP);
		return _Data;
	}

	/// <summary>
	/// Used for single-win, total-win and special rank rewards. A coin package is always added from
	/// the top-level reward value, even when that value is 0. Each leader row copies reward, user
	/// id, nickname and rank.
	/// </summary>
	private RewardInfoData ResolveRankReward(RewardInfoData _Data, JSON _DataJS)
	{
		_Data.m_sRankName = Convert.ToString(_DataJS["rank_name"]);
		_Data.m_iRank = Convert.ToInt32(_DataJS["rank"]);
		RewardPackage coinPackage = new RewardPackage();
		coinPackage.m_type = RewardPackage.RewardType.COIN;
		coinPackage.m_dRewardAmount = Convert.ToDouble(_DataJS["reward"]);
		_Data.m_RewardPackageList.Add(coinPackage);
		JSON[] leaders = _DataJS.ToArray<JSON>("leader");
		_Data.m_AwardLeaderDataList = new List<RewardLeaderBlock>();
		foreach (JSON leaderJS in leaders)
		{
			RewardLeaderBlock rewardLeaderBlock = new RewardLeaderBlock();
			rewardLeaderBlock.m_iReward = Convert.ToInt32(leaderJS["reward"]);
			rewardLeaderBlock.m_sFriendCode = Convert.ToString(leaderJS["user_id"]);
			rewardLeaderBlock.m_sName = Convert.ToString(leaderJS["nickname"]);
			rewardLeaderBlock.m_iRank = Convert.ToInt32(leaderJS["rank"]);
			JSON thirdPartyJS = leaderJS.ToJSON("third_party_info");
			string loginType = thirdPartyJS.ToString("type");
			rewardLeaderBlock.m_sThirdPartyID = Convert.ToString(thirdPartyJS["id"]);
			// The picture URL depends on login type: twitter and wechat fill m_sPicUrl, qq fills
			// m_sThirdPartyPicUrl, and the others set none. Unknown types count as GUEST.
			switch (loginType)
			{
			case "facebook":
				rewardLeaderBlock.m_ThirdPartyType = ThirdPartyType.FACEBOOK;
				break;
			case "twitter":
				rewardLeaderBlock.m_ThirdPartyType = ThirdPartyType.TWITTER;
				rewardLeaderBlock.m_sPicUrl = thirdPartyJS.ToString("pic_url");
				break;
			case "guest":
				rewardLeaderBlock.m_ThirdPartyType = ThirdPartyType.GUEST;
				break;
			case "qq":
				rewardLeaderBlock.m_ThirdPartyType = ThirdPartyType.QQ;
				rewardLeaderBlock.m_sThirdPartyPicUrl = Convert.ToString(thirdPartyJS["pic_url"]);
				break;
			case "wechat":
				rewardLeaderBlock.m_ThirdPartyType = ThirdPartyType.WECHAT;
				rewardLeaderBlock.m_sPicUrl = thirdPartyJS.ToString("pic_url");
				break;
			case "dalverex":
				rewardLeaderBlock.m_ThirdPartyType = ThirdPartyType.DALVEREX;
				break;
			default:
				rewardLeaderBlock.m_ThirdPartyType = ThirdPartyType.GUEST;
				break;
			}
			_Data.m_AwardLeaderDataList.Add(rewardLeaderBlock);
		}
		_Data.m_bIsVIPUp = BuyCtrl.GetUserVIPData(_DataJS, out _Data.m_nowVIP, out _Data.m_nextVIP);
		return _Data;
	}

	/// <summary>
	/// Follows the same package rules as ResolveNormalReward but without level-up handling, so a
	/// piggy bank entry never schedules the level-up popup.
	/// </summary>
	public RewardInfoData ResolvePiggyBankReward(RewardInfoData _RewardInfoData, JSON dataJS)
	{
		_RewardInfoData.m_sText = dataJS.ToString("msg");
		_RewardInfoData.m_sBtnText = dataJS.ToString("btn");
		_RewardInfoData.m_sTitle = dataJS.ToString("title");
		JSON rewardJS = dataJS.ToJSON("reward");
		if (rewardJS.ToDouble("coin") != 0.0)
		{
			RewardPackage coinPackage = new RewardPackage();
			coinPackage.m_type = RewardPackage.RewardType.COIN;
			coinPackage.m_dRewardAmount = rewardJS.ToDouble("coin");
			_RewardInfoData.m_RewardPackageList.Add(coinPackage);
		}
		if (rewardJS.ToDouble("gem") != 0.0)
		{
			RewardPackage gemPackage = new RewardPackage();
			gemPackage.m_type = RewardPackage.RewardType.GEM;
			gemPackage.m_dRewardAmount = rewardJS.ToDouble("gem");
			_RewardInfoData.m_RewardPackageList.Add(gemPackage);
		}
		if (rewardJS.ToDouble("ticket") != 0.0)
		{
			RewardPackage ticketPackage = new RewardPackage();
			ticketPackage.m_type = RewardPackage.RewardType.TICKET;
			ticketPackage.m_dRewardAmount = rewardJS.ToDouble("ticket");
			_RewardInfoData.m_RewardPackageList.Add(ticketPackage);
		}
		if (rewardJS.ToDouble("vip_point") != 0.0)
		{
			RewardPackage vipPointPackage = new RewardPackage();
			vipPointPackage.m_type = RewardPackage.RewardType.VP;
			vipPointPackage.m_dRewardAmount = rewardJS.ToDouble("vip_point");
			_RewardInfoData.m_RewardPackageList.Add(vipPointPackage);
		}
		if (dataJS.fields.ContainsKey("bag_item"))
		{
			JSON[] bagItems = dataJS.ToArray<JSON>("bag_item");
			if (bagItems != null)
			{
				for (int i = 0; i < bagItems.Length; i++)
				{
					RewardPackage itemPackage = new RewardPackage();
					itemPackage.m_type = RewardPackage.RewardType.ITEMS;
					itemPackage.m_ItemData = new ItemInfo(bagItems[i].ToString("name"), new ItemInfoDynamic(bagItems[i]));
					_RewardInfoData.m_RewardPackageList.Add(itemPackage);
				}
			}
		}
		_RewardInfoData.m_bIsVIPUp = BuyCtrl.GetUserVIPData(dataJS, out _RewardInfoData.m_nowVIP, out _RewardInfoData.m_nextVIP);
		return _RewardInfoData;
	}

	/// <summary>
	/// Coin comes from reward.coin and is always added, and bag items are read from inside reward,
	/// unlike in the normal resolver. Leader rows get no rank or reward, so m_iRank stays -1 and
	/// m_iReward stays 0.
	/// </summary>
	private RewardInfoData ResolveOceanKingRankReward(RewardInfoData _Data, JSON _DataJS)
	{
		_Data.m_sTitle = _DataJS.ToString("title");
		_Data.m_sText = _DataJS.ToString("msg");
		_Data.m_sBtnText = _DataJS.ToString("btn");
		RewardPackage coinPackage = new RewardPackage();
		coinPackage.m_type = RewardPackage.RewardType.COIN;
		coinPackage.m_dRewardAmount = Convert.ToDouble(_DataJS.ToJSON("reward").ToDouble("coin"));
		_Data.m_RewardPackageList.Add(coinPackage);
		if (_DataJS.fields.ContainsKey("reward"))
		{
			JSON rewardJS = _DataJS.ToJSON("reward");
			if (rewardJS.fields.ContainsKey("bag_item"))
			{
				JSON[] bagItems = rewardJS.ToArray<JSON>("bag_item");
				if (bagItems != null && bagItems.Length > 0)
				{
					for (int i = 0; i < bagItems.Length; i++)
					{
						RewardPackage itemPackage = new RewardPackage();
						itemPackage.m_type = RewardPackage.RewardType.ITEMS;
						itemPackage.m_ItemData = new ItemInfo(bagItems[i].ToString("named"), new ItemInfoDynamic(bagItems[i]));
						_Data.m_RewardPackageList.Add(itemPackage);
					}
				}
			}
		}
		JSON[] leaders = _DataJS.ToArray<JSON>("leader");
		_Data.m_AwardLeaderDataList = new List<RewardLeaderBlock>();
		foreach (JSON leaderJS in leaders)
		{
			RewardLeaderBlock rewardLeaderBlock = new RewardLeaderBlock();
			rewardLeaderBlock.m_sFriendCode = leaderJS.ToString("user_id");
			rewardLeaderBlock.m_sName = leaderJS.ToString("nickname");
			JSON thirdPartyJS = leaderJS.ToJSON("third_party_info");
			string loginType = thirdPartyJS.ToString("type");
			rewardLeaderBlock.m_sThirdPartyID = thirdPartyJS.ToString("id");
			switch (loginType)
			{
			case "facebook":
				rewardLeaderBlock.m_ThirdPartyType = ThirdPartyType.FACEBOOK;
				break;
			case "twitter":
				rewardLeaderBlock.m_ThirdPartyType = ThirdPartyType.TWITTER;
				rewardLeaderBlock.m_sPicUrl = thirdPartyJS.ToString("pic_url");
				break;
			case "guest":
				rewardLeaderBlock.m_ThirdPartyType = ThirdPartyType.GUEST;
				break;
			case "qq":
				rewardLeaderBlock.m_ThirdPartyType = ThirdPartyType.QQ;
				rewardLeaderBlock.m_sThirdPartyPicUrl = thirdPartyJS.ToString("pic_url");
				break;
			case "wechat":
				rewardLeaderBlock.m_ThirdPartyType = ThirdPartyType.WECHAT;
				rewardLeaderBlock.m_sPicUrl = thirdPartyJS.ToString("pic_url");
				break;
			case "dalverex":
				rewardLeaderBlock.m_ThirdPartyType = ThirdPartyType.DALVEREX;
				break;
			default:
				rewardLeaderBlock.m_ThirdPartyType = ThirdPartyType.GUEST;
				break;
			}
			_Data.m_AwardLeaderDataList.Add(rewardLeaderBlock);
		}
		_Data.m_bIsVIPUp = BuyCtrl.GetUserVIPData(_DataJS, out _Data.m_nowVIP, out _Data.m_nextVIP);
		return _Data;
	}

	/// <summary>
	/// Keeps the whole entry in m_JSON, which ShowReward hands to the popup directly.
	/// </summary>
	private RewardInfoData ResolveGroupCompetitionReward(RewardInfoData _Data, JSON _DataJS)
	{
		_Data.m_JSON = _DataJS;
		return _Data;
	}

	/// <summary>
	/// League results likewise keep the raw entry for ShowLeagueResultMessage.
	/// </summary>
	private RewardInfoData ResolveLeaguePointReward(RewardInfoData _Data, JSON _DataJS)
	{
		_Data.m_JSON = _DataJS;
		return _Data;
	}

	/// <summary>
	/// Shows a one-item coin popup outside the queue. The title and button text default by current
	/// language, falling back to English. A non-empty _sTitle or _sContent overrides them, and CB
	/// goes to the window as its callback.
	/// </summary>
	public void PopupCoinRewardMessage(double _dCoin, string _sTitle = "", string _sContent = "", Action CB = null)
	{
		JSON coinRewardJS = new JSON();
		coinRewardJS["type"] = "coin";
		coinRewardJS["value"] = _dCoin;
		RewardMessageWindow.RewardMessageData rewardMessageData = new RewardMessageWindow.RewardMessageData();
		rewardMessageData.m_RewardJsList = new List<JSON>();
		rewardMessageData.m_RewardJsList.Add(coinRewardJS);
		rewardMessageData.m_Callback = CB;
		switch (LanguageCtrl.Instance._LanguageType)
		{
		case LanguageCtrl.LanguageType.ENGLISH:
			rewardMessageData.m_sTitleMsg = "Golden Rewards Return";
			rewardMessageData.m_sContentMsg = string.Empty;
			rewardMessageData.m_sBtnMsg = "Collect";
			break;
		case LanguageCtrl.LanguageType.CHINESE_T:
			rewardMessageData.m_sTitleMsg = "黃金獎勵返還";
			rewardMessageData.m_sContentMsg = string.Empty;
			rewardMessageData.m_sBtnMsg = "領取";
			break;
		case LanguageCtrl.LanguageType.CHINESE_S:
			rewardMessageData.m_sTitleMsg = "黄金奖励返还";
			rewardMessageData.m_sContentMsg = string.Empty;
			rewardMessageData.m_sBtnMsg = "领取";
			break;
		case LanguageCtrl.LanguageType.JP:
			rewardMessageData.m_sTitleMsg = "ゴールドボーナス払戻す\t";
			rewardMessageData.m_sContentMsg = string.Empty;
			rewardMessageData.m_sBtnMsg = "受け取る";
			break;
		case LanguageCtrl.LanguageType.TH:
			rewardMessageData.m_sTitleMsg = "คืนเหรียญรางวัลทองคำ";
			rewardMessageData.m_sContentMsg = string.Empty;
			rewardMessageData.m_sBtnMsg = "เก็บ";
			break;
		case LanguageCtrl.LanguageType.ID:
			rewardMessageData.m_sTitleMsg = "Pengembalian pembelian Hadiah Emas";
			rewardMessageData.m_sContentMsg = string.Empty;
			rewardMessageData.m_sBtnMsg = "Ambil";
			break;
		default:
			rewardMessageData.m_sTitleMsg = "Golden Rewards Return";
			rewardMessageData.m_sContentMsg = string.Empty;
			rewardMessageData.m_sBtnMsg = "Collect";
			break;
		}
		if (!string.IsNullOrEmpty(_sTitle))
		{
			rewardMessageData.m_sTitleMsg = _sTitle;
		}
		if (!string.IsNullOrEmpty(_sContent))
		{
			rewardMessageData.m_sContentMsg = _sContent;
		}
		GameObject messageObj = PopUpMessageCtrl.ShowRewardMessage(PopUpMessageCtrl.RewardMessageType.REWARD_MESSAGE, _bIsNeedAnchor: true);
		// Unity's bool conversion is false for a null or destroyed object, so Init runs only on a
		// live popup.
		if ((bool)messageObj)
		{
			messageObj.GetComponent<RewardMessageWindow>().Init(rewardMessageData);
		}
	}
}
