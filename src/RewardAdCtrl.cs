/*
 * A plain singleton, not a component, that asks the server through NetCnct for the remaining
 * video-reward count and for claiming a reward, per ad kind. Both send methods clear m_bIsEnable
 * before sending. On success, each callback parses the "data" object into the shared fields and
 * then passes that object to its subscriber event. On failure the callback only logs, so
 * m_bIsEnable stays false.
 */
using System;
using Ark;
using UnityEngine;

/// <summary>
/// Reward ad ctrl.
/// 這個用來管理影片廣告
/// </summary>
public class RewardAdCtrl
{
	/// <summary>
	/// Created eagerly; m_NetCnct takes NetCnct.Instance at construction time.
	/// </summary>
	private static RewardAdCtrl _Instance = new RewardAdCtrl();
	private NetCnct m_NetCnct = NetCnct.Instance;

	/// <summary>
	/// These fields are shared across all ad kinds and are overwritten by whichever response
	/// arrives last.
	/// </summary>
	public int m_iVideoRewardLeftTimes = 0;//顯示的 贈送次數
	public bool m_bIsEnable = false;//是否可以點擊啟動 影片廣告
	public bool m_bIsFreePassBoost = false;
	public Action<JSON> m_GetRewardAdRewardEvent;
	public Action<JSON> m_GetRewardAdInfoEvent;

	/// <summary>
	/// Access the singleton instantce.
	/// </summary>
	public static RewardAdCtrl Instance{
		get{ return _Instance;}
	}
	/// <summary>
	/// GET_REWARD_AD_INFO
	/// send 剩餘次數的要求
	/// </summary>
	public void SendGetRewardAdInfoCmd( AdBanner.UnitKind _AdKind = AdBanner.UnitKind.Normal )
	{
		// Stays false until a successful response supplies ad_enable.
		m_bIsEnable = false;
		JSON userData = new JSON ();
		// Maps the kind to the server "type"; Normal and Test both send "video".
		if(_AdKind == AdBanner.UnitKind.FreePass)
		{
			userData ["type"] = "freepass";
		}else if(_AdKind == AdBanner.UnitKind.Taco){
			userData ["type"] = "taco";
		}else if(_AdKind == AdBanner.UnitKind.FH_Taco)
		{
			userData["type"] = "fish_taco";	//加對應的返回json key
		}else{
			userData ["type"] = "video";
		}

		m_NetCnct.SendCmd (CMD.GET_REWARD_AD_INFO, userData, GetRewardAdInfoCmdCallBack);
	}
	/// <summary>
	/// The video reward left counts callback.
	/// 影片贈送剩餘次數回傳
	/// </summary>
	private void GetRewardAdInfoCmdCallBack (string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData) 
	{
		if (status != ArkClient.ResultStatus.Successful) 
		{
			Debug.LogError ("GetRewardAdInfoCallback: arkType=" + sArkType + " arkStatus=" + status + " error=" + www.error);
			return;
		}
		// When "data" is missing or null, nothing is parsed and no event fires.
		if (cmdData.fields.ContainsKey ("data") && cmdData.ToJSON ("data") != null)
		{
			JSON adData = cmdData.ToJSON ("data");
			ParserData (adData);
			if(m_GetRewardAdInfoEvent != null)
			{
				m_GetRewardAdInfoEvent (adData); //多回傳一個值給外部使用，方便外部接收訊息背景影片icon不更新地問題
			}
		}
	}


	//share use
	//獲取影片贈送GMT獎勵
	public void SendGetRewardAdRewardCmd( AdBanner.UnitKind _AdKind = AdBanner.UnitKind.Normal )
	{
		m_bIsEnable = false;
		JSON userData = new JSON ();
		if(_AdKind == AdBanner.UnitKind.FreePass)
		{
			userData ["type"] = "freepass";
		}else if(_AdKind == AdBanner.UnitKind.Taco){
			userData ["type"] = "taco";
		}else if(_AdKind == AdBanner.UnitKind.FH_Taco)
		{
			userData["type"] = "fish_taco";	
		}else{
			userData ["type"] = "video";
		}

		m_NetCnct.SendCmd (CMD.GET_REWARD_AD_REWARD, userData, GetRewardAdRewardCmdCallBack);
	}
	/// <summary>
	/// The video reward callback.
	/// 影片贈送獎勵回傳
	/// </summary>
	private void GetRewardAdRewardCmdCallBack (string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData) 
	{
		if (status != ArkClient.ResultStatus.Successful) 
		{
			Debug.LogError ("GetRewardAdRewardCallback: arkType=" + sArkType + " arkStatus=" + status + " error=" + www.error);
			return;
		}
		if (cmdData.fields.ContainsKey ("data") && cmdData.ToJSON ("data") != null)
		{
			JSON adData = cmdData.ToJSON ("data");
			ParserData (adData);
			if(m_GetRewardAdRewardEvent != null)
			{
				m_GetRewardAdRewardEvent (adData);
			}
		}
	}

	/// <summary>
	/// Parsers the data.
	/// 解析要求剩餘次數 & 獎勵的回傳值
	/// </summary>
	/// <param name="jsonData">Json data.</param>
	private void ParserData(JSON jsonData)
	{
		// Keys are checked in the order video, freepass, fish_taco, and the first one present
		// wins; a response holding only a taco key leaves the fields as they are.
		if (jsonData.fields.ContainsKey ("video"))
		{
			JSON JsonTemp = jsonData.ToJSON ("video");
			m_iVideoRewardLeftTimes = JsonTemp.ToInt ("left_num");
			m_bIsEnable = JsonTemp.ToBoolean ("ad_enable");
		} else if(jsonData.fields.ContainsKey ("freepass")){
			JSON JsonTemp = jsonData.ToJSON ("freepass");
			m_iVideoRewardLeftTimes = JsonTemp.ToInt ("left_num");
			m_bIsEnable = JsonTemp.ToBoolean ("ad_enable");
			// A positive boost_time gives true; zero or a negative value gives false.
			m_bIsFreePassBoost = JsonTemp.ToInt ("boost_time") > 0?true:false; 
		} else if(jsonData.fields.ContainsKey ("fish_taco")){
			JSON JsonTemp = jsonData.ToJSON ("fish_taco");
			m_iVideoRewardLeftTimes = JsonTemp.ToInt ("left_num");
			m_bIsEnable = JsonTemp.ToBoolean ("ad_enable");
		}
	}
}
