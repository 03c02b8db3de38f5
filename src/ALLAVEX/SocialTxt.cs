using UnityEngine;

namespace ALLAVEX
{
public enum SocialTxt
{
	//28	送出
	SENT				= 1,
	//29	傳送給你
	TO_YOU				= 2,
	//30	收取
	COLLECT				= 3,
	//31	刪除
	DELETE				= 4,
	//32	新增好友
	ADD_FRIEND			= 5,
	//33	傳送訊息
	SEND_MESSAGE		= 6,
	//34	傳送金幣
	SEND_COINS			= 7,
	//35	請選擇1個贈送方式
	GIFT_COIN_SELECT_MENU_TITLE	= 8,
	//36	贈送
	SEND				= 9,
	//37	送給你的好友
	TO_YOUR_FRIEND		= 10,
	//38	花費
	COST				= 11,
	//39	確定要花費
	ARE_YOU_SURE_COST	= 12,
	//40	,並贈送
	AND_SEND			= 13,
	//41	給
	TO					= 14,
	//42	確定
	CONFIRM				= 15,
	//43	送出金幣成功
	COINS_HAVE_BEEN_SENT_SUCCESS = 16,
	//44	確定
	OK					= 17,
	/// <summary>
	/// Values jump from 17 to 24 and from 31 to 35. The gaps are unused ids.
	/// </summary>
	YOUR_MESSAGE_IS_DISABLE = 24,	//	您的訊息功能已被關閉
	THIS_PLAYER_HAS_NOT_BEEN_ENABLED_MESSAGE_FUNCTION = 25,	//	此玩家尚未開啟訊息功能
	THIS_PLAYER_IN_BLACKLIST = 26,	//	發送不成功，對方已將您列為黑名單
	BLACKLIST	= 27,	//黑名單
    YOU_GOT_LOTTERY_TICKET = 28,	//您獲得了%d張抽獎券
    OPEN_TICKET = 29,	//開獎
    CONGRATULATION_JACKPOT_WIN = 30,	//恭喜你獲得紅利
    OPPS_TRY_LUCK_NEXT_TIME = 31,	//沒有獲得紅利
    NO_FRIEND_INFORMATION = 35,
    TRY_ANOTHER_CODE_NOT_YOURS = 36,
};
}
