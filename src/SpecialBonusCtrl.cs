/*
 * Wraps the special-bonus server commands in one shared instance. Each Send method posts a command
 * through NetCnct with a private callback. On an OK status, that callback reads the reply's "data"
 * object, stores the bonus count, countdown and amounts in public fields, and only then raises the
 * matching static event. Because the fields are written before the event fires, listeners such as
 * SpecialBonusWindow read fresh values from this instance and do not parse the reply again. Failed
 * replies are logged and neither update fields nor raise events. The golden popup runs as a
 * coroutine on the live SpecialBonusWindow, since this class is not a MonoBehaviour.
 */
using UnityEngine;
using System.Collections;   //可以用 IEnumerable 這種語法 ( foreach )
using System;
using System.Collections.Generic;
using Ark;
using BeginnersGuide;

public class SpecialBonusCtrl{
	
	public delegate void GetSpecialCoin( int _iCoin );
	/// <summary>
	/// Raised by ShowGetCoin; SpecialBonusWindow adds its coin-label handler here while it is
	/// enabled.
	/// </summary>
	public GetSpecialCoin OnGetSpecialCoin;
 	
	public static event ArkClient.ArkCallback s_GetUserSPInfoCallback = null;
	public static event ArkClient.ArkCallback s_GetSpecialBonusCallback = null;
	public static event ArkClient.ArkCallback s_SendEnterMarioGameCallback = null;
	public static event ArkClient.ArkCallback s_SendStartMarioGameCallback = null;
	
    private static SpecialBonusCtrl _Instance = new SpecialBonusCtrl();
    private NetCnct m_NetCnct = NetCnct.Instance;
	
	//************************************DATA*************************************

	public int m_iSpecialBonusTime;//特殊Bonus時間 0~5 Turn
	/// <summary>
	/// -2 marks that no server value has been loaded yet: SpecialBonusWindow.Start resets it to -2
	/// and only requests info while it is at or below -2. Otherwise, a value of zero or less means
	/// the bonus can be collected.
	/// </summary>
	public int m_iSpecialCD = -2;  //特殊Bonus剩餘時間
	
	public double m_BonusAmount; 
	public double m_Balance; 

    public static SpecialBonusCtrl Instance
    {
        get { return _Instance; }
    }
	
	public void SendGetUserSpecialBonusInfo()
	{
		JSON Data = new JSON();
		
		m_NetCnct.SendCmd(CMD.GET_USER_SPECIAL_BONUS_INFO, Data, GetUserSPInfoCallback, CmdData.LEVEL.NOMRAL, 0);
	}
	
	private void GetUserSPInfoCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
	{
		if(status != ArkClient.ResultStatus.OK ) 
        {
            ArkDebug.LogError("GetUserSPInfoCallback callback: sArkType="+sArkType+" arkStatus="+status.ToString()+" error="+www.error);
            return;
        }
		
		// 只在成功時更新
		
        JSON retData = (JSON)cmdData["data"];
		
		// GetSpecialBonusCallback also writes both of these values, so whichever reply arrives
		// last wins.
		m_iSpecialBonusTime = System.Convert.ToInt32(retData["sp_bonus_time"]);
		m_iSpecialCD = System.Convert.ToInt32(retData["sp_get_countdown"]);
		
		if(null != AppActiveStatus.MonoRef){
			// Hands the countdown to AppActiveStatus when that object exists and skips the call
			// otherwise.
			AppActiveStatus.MonoRef.SetBonusTime( m_iSpecialCD );
		}
		
		if(s_GetUserSPInfoCallback != null)
		{
			s_GetUserSPInfoCallback(sArkType, status, cmdData, sSN, www, extraLocalData);
		}
	}

	public void SendGetSpecialBonus()
	{
		JSON Data = new JSON();
		// Pay type and language are read from their controllers at send time, so the request
		// carries their state at that moment.
		Data["pay_type"] = BuyCtrl.Instance.m_sPayType;
		Data["lang"] = LanguageCtrl.Instance.GetAnnounceLangCodeForServer();
		m_NetCnct.SendCmd(CMD.GET_SPECIAL_BONUS, Data, GetSpecialBonusCallback, CmdData.LEVEL.NOMRAL, 0);
	}

	private void GetSpecialBonusCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
	{
		if(status != ArkClient.ResultStatus.OK ) 
        {
            ArkDebug.LogError("GetSpecialBonusCallback callback: sArkType="+sArkType+" arkStatus="+status.ToString()+" error="+www.error);
            return;
        }
		
		JSON retData = (JSON)cmdData["data"];
		m_BonusAmount = System.Convert.ToDouble(retData["bonus_amount"]);
		m_Balance = System.Convert.ToDouble(retData["balance"]);
		m_iSpecialBonusTime = System.Convert.ToInt32(retData["sp_bonus_time"]);
		// The window starts its Count coroutine right after this, and Count subtracts one before
		// its first wait. So a server countdown of 60 is stored as 61, and the label shows 60
		// after the first tick.
		m_iSpecialCD = System.Convert.ToInt32(retData["sp_get_countdown"]) + 1;              //加1秒 避免被打2次
		
		if(null != AppActiveStatus.MonoRef){
			AppActiveStatus.MonoRef.SetBonusTime( m_iSpecialCD );
		}
		
		if(s_GetSpecialBonusCallback != null)
		{
			s_GetSpecialBonusCallback(sArkType, status, cmdData, sSN, www, extraLocalData);
		}
		
		//  命名圖賽局的活動
		if(retData.fields.ContainsKey("golden_mario_sale"))
		{
			if(BeginnersGuideController.MonoRef.m_CurrentCollectionsName!="LobbyIntro"){
				SpecialBonusWindow.MonoRef.StartCoroutine( GoldenMarioSalePopupDelay( retData ));
			}
		}
	}
	
	
	private IEnumerator GoldenMarioSalePopupDelay(JSON _Data)
	{
		// The mini-game data is built and the popup shown only after this two-second wait.
		yield return new WaitForSeconds(2.0f);
		
		 LittleMarioGameCtrlV2.InitData _GoldenMarioData = new LittleMarioGameCtrlV2.InitData( _Data.ToJSON("golden_mario_sale") );
		 // The data is stored on the LittleMarioGameCtrlV2 instance before any popup opens. The
		 // isGuessGame flag on that stored data then picks which of the two popup panels is shown.
		 LittleMarioGameCtrlV2.Instance.GoldenMarioInitData = _GoldenMarioData;
		
			if (LittleMarioGameCtrlV2.Instance.GoldenMarioInitData.isGuessGame == false)
			{
				PopUpMessageCtrl.ShowPopupMessageFromBundle( PopUpMessageCtrl.ToolPanelType.GOLDEN_MARIO_GAME_MESSAGE);
			}
			else
			{
				PopUpMessageCtrl.ShowPopupMessageFromBundle(PopUpMessageCtrl.ToolPanelType.GOLDEN_SILVER_MARIO_GAME_MESSAGE);
			}
	}
	
	/// <summary>
	/// The enter and start mini-game commands send empty payloads. Their callbacks change no fields
	/// here and only relay OK replies to their static events.
	/// </summary>
	public void SendEnterMarioGame()
	{
		JSON Data = new JSON();
		
		m_NetCnct.SendCmd(CMD.ENTER_MARIO_GAME, Data, SendEnterMarioGameCallback, CmdData.LEVEL.NOMRAL, 0);
	}
	
	private void SendEnterMarioGameCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
	{
		if(status != ArkClient.ResultStatus.OK ) 
        {
            ArkDebug.LogError("GetUserSPInfoCallback callback: sArkType="+sArkType+" arkStatus="+status.ToString()+" error="+www.error);
            return;
        }
		
        JSON retData = (JSON)cmdData["data"];
		
		if(s_SendEnterMarioGameCallback != null)
		{
			s_SendEnterMarioGameCallback(sArkType, status, cmdData, sSN, www, extraLocalData);
		}
	}

	public void SendStartMarioGame()
	{
		JSON Data = new JSON();
		
		m_NetCnct.SendCmd(CMD.START_MARIO_GAME, Data, SendStartMarioGameCallback, CmdData.LEVEL.NOMRAL, 0);
	}
	
	private void SendStartMarioGameCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
	{
		if(status != ArkClient.ResultStatus.OK ) 
        {
            ArkDebug.LogError("GetUserSPInfoCallback callback: sArkType="+sArkType+" arkStatus="+status.ToString()+" error="+www.error);
            return;
        }
		
        JSON retData = (JSON)cmdData["data"];
		
		if(s_SendStartMarioGameCallback != null)
		{
			s_SendStartMarioGameCallback(sArkType, status, cmdData, sSN, www, extraLocalData);
		}
	}
	
	/// <summary>
	/// 富翁回饋金面板 領錢
	/// </summary>
	/// <param name="_iCoin">_i coin.</param>
	public void ShowGetCoin( int _iCoin )
	{
		/// 先執行命名圖動畫 噴彩幣 數值增加
		if(null != OnGetSpecialCoin)
		{ OnGetSpecialCoin(_iCoin); }
	}
}
