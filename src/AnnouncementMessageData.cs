using UnityEngine;

public class AnnouncementMessageData {
	/// <summary>
	/// Values are explicit, so int casts keep their meaning; renumbering changes which kind an
	/// existing int selects.
	/// </summary>
	public enum AnnouncementType
	{
		NONE			= 0,	//無
		MACHINE         = 1,    //單機
		WEB             = 2,    //網址
		PRODUCT         = 3,    //產品
		SCRATCH_LOTTERY = 4,    //刮刮樂
		HR_LOBBY        = 5,    //水果王
		FISH_HUNTER_LOBBY = 6,  //捕鳥
		TOURNAMENT_LOBBY = 7,   //錦標賽
		GAME_CENTER_LOBBY = 8,  //棋牌
		MYSTERY_STORE = 9,      //神秘商店
		PIGGY_BANK = 10,	    //存錢罐
		DRAGON_BOAT = 11,	    //龙船盛宴
        NOVICE_LOGIN_MISSION = 12, // Novice login mission
        NOVICE_LOGIN_MISSION_2 = 13, // Novice login mission 2
        NOVICE_LEVEL_MISSION = 14, // Novice level mission
        FIFA_WORLD_CUP = 15,    // FIFA World Cup
    }

	//廣播內容所包含的資訊
	public AnnouncementType m_AnnounceType;     //種類
	/// <summary>
	/// Null until assigned, unlike the strings below.
	/// </summary>
	public Texture m_Pic;                       //底圖
	
	/// <summary>
	/// Stays BOTTOM_CENTER unless assigned.
	/// </summary>
	public ButtonPosition m_BtnPos = ButtonPosition.BOTTOM_CENTER;		//按鈕位置

    /// <summary>
    /// These strings start empty rather than null.
    /// </summary>
    public string m_sPicUrl		= string.Empty;     //圖檔位置
	public string m_sWebUrl		= string.Empty;     //網址
	public string m_sBtnMsg		= string.Empty;     //按鈕上顯示的文字
	public string m_iMachineName= string.Empty;     //單機名稱

    public string m_sID         = string.Empty;     //Mongo DB _id
    public enum ButtonPosition {
        BOTTOM_RIGHT = 0,
        BOTTOM_CENTER = 1,
        BOTTON_LEFT = 2
	}
}
