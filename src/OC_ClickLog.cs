using System;
using UnityEngine;

/// <summary>
/// Sends tracked UI clicks to the player event log.
/// </summary>
public class OC_ClickLog
{
    private static OC_ClickLog _Instance = new OC_ClickLog();
    public static OC_ClickLog Instance
    {
        get
        {
            return _Instance;
        }
    }

    public void Send(ClickLog log)
    {
        try
        {
            // The enum value is cast straight to LogCtrl.EVENT_ID, so every number in ClickLog
            // must match the id the event log expects.
            LogCtrl.Instance.LogPlayerEvent((LogCtrl.EVENT_ID)log);
        }
    	catch (Exception e)
    	{
    		// Failures are logged and swallowed, so a logging error never breaks the click that
    		// caused it.
    		Debug.LogError(e.ToString());
    	}
    }

    public enum ClickLog
    {
        ExitOceanKing = 17, //LOG : 離開大廳
        EnterOceanKing = 264, //LOG : 進入大廳
        ClickBuyOpen = 269, //LOG : 打開購買金錢
        ClickSaleOpen = 270, //LOG : 打開竊取金錢
        OpenResale = 271, //LOG : 有打開過竊取金錢
        ClickBuyClose = 272, //LOG : 關閉購買金錢
        ClickBetAdd = 273, //LOG : 點擊 + 調整免費彈數
        ClickBetMinus = 274, //LOG : 點擊 - 調整免費彈數
        ClickOptionMenuOpen = 275, //LOG : 打開選單
        ClickOptionMenuClose = 276, //LOG : 關閉選單
        ClickSaleClose = 277, //LOG : 關閉竊取金錢
        ClickInfoOpen = 278, //LOG : 打開目錄
        ClickInfoClose = 279, //LOG : 關閉目錄
        ClickPlayerInfoOpen = 280, //LOG : 打開玩家訊息
        ClickGunMenuOpen = 281, //LOG : 打開購買子彈
        ClickChatSymbol = 282, //LOG : 打開快捷發話
        ClickAutoPlayOn = 283, //LOG : 選擇自動發炮。
        ClickAutoPlayOff = 284, //LOG : 選擇手動發炮。
    }
}
