using UnityEngine;

namespace ALLAVEX
{
	/// <summary>
	/// Several codes share a number: 9, 11, 21, 26, 41–43 and 48–50. Such aliases are equal, so
	/// ToString may return either name. A switch statement also cannot list both aliases as
	/// separate case labels, because the compiler rejects duplicate case values.
	/// </summary>
	public enum CodeStatus
	{
		/// <summary>
		///  Status Code 狀態碼
		/// </summary>
		
		STATUS_CODE_OK							= 0,
		
		//	cmds module
		STATUS_CODE_ERR_CMD_NOT_FOUND			= 1,	//	Command不存在
		STATUS_CODE_ERR_DATA_FIELD				= 2,	//	Command的Data欄位不符合需求
		STATUS_CODE_ERR_CMD_IMP					= 3,	//	Command未實作
		
		//	session data
		STATUS_CODE_ERR_USER_NOT_EXIST			= 4,	//	要讀取的資料不存在
		STATUS_CODE_ERR_TOKEN_EXPIRED			= 5,	//	Token過期
		STATUS_CODE_ERR_SET_SESSION				= 8,	//	讀取Session失敗
		STATUS_CODE_ERR_SET_SHARD_INFO			= 9,	//	讀取ShardInfo失敗
		/// <summary>
		/// This is the same value as STATUS_CODE_ERR_SET_SHARD_INFO, so a returned 9 cannot tell
		/// the two failures apart.
		/// </summary>
		STATUS_CODE_ERR_3RD_PARTY_INFO			= 9,	//	讀取3rdParty的設定檔失敗
		STATUS_CODE_ERR_OCEAN_KING_PLAYING		= 10,
		STATUS_CODE_ERR_IGNORE_TOKEN			= 11,	//	Session沒有token資訊時出現
		/// <summary>
		/// Equal to STATUS_CODE_ERR_IGNORE_TOKEN (11).
		/// </summary>
		E_NOT_THE_SAME_GAME						= 11,
		
		//	cash process
		STATUS_CODE_ERR_ILLEGAL_OPERATION		= 400,	//	操作異常
		STATUS_CODE_ERR_PRODUCT_NOT_EXIST		= 401,	//	商品ID不存在
		STATUS_CODE_ERR_KEYS_NOT_ENOUGH			= 402,	//	鑰匙不足
		
		STATUS_CODE_ERR_ANOTHER_DEVICE_IS_PLAYING	= 20,	//	ANOTHER_DEVICE_IS_PLAYING 玩家正在玩別的裝置
		STATUS_CODE_ERR_COIN_NOT_ENOUGH				= 21,	//	硬幣不足

		/// <summary>
		/// Equal to STATUS_CODE_ERR_COIN_NOT_ENOUGH (21). The meaning has to come from which
		/// command was sent.
		/// </summary>
		E_GAME_ID_ERROR							= 21,  //	gameId錯誤

		STATUS_CODE_ERR_GAME_IS_UNDER_CONSTRUCTION
												= 24,	//	遊戲正在進行版本更新
		STATUS_CODE_ERR_USER_LEVEL_NOT_ENOUGH	= 25,	//	使用者等級不夠
		
		STATUS_CODE_ERR_TICKET_NOT_ENOUGH				= 26,	//	票卷不足
		
		STATUS_CODE_ERR_NOT_QUALIFIED_TO_DO_THIS			= 40,	//	不夠資格做這件事
		STATUS_CODE_ERR_SELECTION_STATUS_IS_NOT_CORRECT	= 41,	//	TIgerWild 選擇Bonus遊戲時檢查選擇狀態

		STATUS_CODE_ERR_FAILTIMES_IS_OVER_SETTTING 		= 42,	//	Bonus失敗次數超過2次
		STATUS_CODE_ERR_BONUS_TABLE_CORRUPT 			= 43,	//	Bonus Table 壞掉

		STATUS_CODE_ERR_PREV_STEP_NOT_COMPLT 			= 44,	//	為了教學完成

		STATUS_CODE_ERR_HIT_FEVER_SPIN_NOT_ALLOW		= 45,	//	不合法請求 持有Fever 轉輪
		STATUS_CODE_ERR_FEVER_TABLE_CORRUPT 			= 46,	//	Fever Table 壞掉

		STATUS_CODE_ERR_HIT_BONUS_SPIN_NOT_ALLOW		= 47,	//	不合法請求 持有Bonus 轉輪
		STATUS_CODE_ERR_BET_ID_GREATER_THAN_LV_LIMIT	= 48,	//	Bet_Id超過使用者接觸的上限

		STATUS_CODE_ERR_LINE_COUNT						= 49,  //	線數不符合資料

		STATUS_CODE_ERR_NO_BONUS_GAME_HIT				= 50,	//	發生不合法的bonus game進入要求
		STATUS_CODE_ERR_NO_FEVER_GAME_HIT				= 51,	//	發生非法的进入bonus

		//	-----------------------------friend------------------------------
		STATUS_CODE_ERR_MAX_FRND_EXCEEDED			= 100,	//	好友已達上限
		STATUS_CODE_ERR_OTHER_MAX_FRND_EXCEEDED		= 101,	//	對方好友已達上限
		STATUS_CODE_ERR_3RD_PARTY_ID_NOT_EXIST		= 103,	//	Three party帳號不存在
		STATUS_CODE_ERR_FRND_ALREADY_EXIST			= 104,	//	好友已經存在
		STATUS_CODE_ERR_INVITATION_HAS_BEEN_SENT	= 106,	//	邀請朋友的請求已經寄出
		STATUS_CODE_ERR_NO_FRND_TO_ACCEPT			= 107,	//	沒有接受的朋友
		STATUS_CODE_ERR_ADD_YOURSELF_FRND			= 108,	//	將自己加為好友
		
		E_FRIEND_TOBE_CONFIRM_NOT_EXIST				= 23, //	尚未confirm的朋友不存在
		/// <summary>
		/// Equal to STATUS_CODE_ERR_TICKET_NOT_ENOUGH (26).
		/// </summary>
		E_FRIEND_NOT_IN_LIST						= 26,	//	在朋友列表中找不到該朋友
		E_GIFT_SENT_IN_SAME_DAY						= 27,	//	已經在今天送出過
		E_PROP_AMOUNT_NOT_ENOUGH					= 28,	//	禮物數量不夠
		E_GAMESTATE_NOT_EXIST_IN_USER				= 29,	//	朋友的GameState不存在
		
		E_LAST_SESSION_NOT_EXIST					= 33,	//	Last session 不存在
		E_ALREADY_COLLECT							= 34,
		E_OVERTIME									= 35,

		//	-----------------------Social Network Alrert-----------------	
		STATUS_CODE_ERR_SB_STATE					= 201,	//	使用者狀態不符合
		STATUS_CODE_ERR_SB_GAME_RATE				= 202,	//	使用者已經評價過該遊戲

		STATUS_CODE_ERR_DAILY_BONUS_ID				= 650,  //	daily 資料錯誤
		STATUS_CODE_ERR_DAILY_BONUS_STATUS			= 651,  //	daily  狀態錯誤
		
		//scratch
		STATUS_CODE_ERR_SCRATCH_COMMAND_NOT_SUPPORT			= 81,	// 不支援的刮刮樂指令 (想刮開卡片)
		STATUS_CODE_ERR_SCRATCH_STATUS_NOT_SELECT_CARD		= 82,	// 玩家尚未選卡片就要抽積分帳戶
		STATUS_CODE_ERR_SCRATCH_COMMAND_KEY_FALSE			= 83,	// key值較此伺服器舊 資料需重置
		STATUS_CODE_ERR_SCRATCH_SERIAL_INVALID				= 84,	// 一張卡片只能打開一次
		STATUS_CODE_ERR_SCRATCH_STATUS_NOT_SELECT_GRID		= 85,  	// 玩家尚未選網格就要抽獎
		STATUS_CODE_ERR_SCRATCH_INDEX_INVALID				= 86,	// 網格索引錯誤
		STATUS_CODE_ERR_SCRATCH_GRID_ALREADY_SET			= 87,	// 網格已刮過
		
		STATUS_CODE_ERR_COUPON_NOT_EXIST				= 114,
		STATUS_CODE_ERR_COUPON_HAS_BEEN_RECEIVED		= 115,
		
		/// <summary>
		/// Codes 41–43 repeat the bonus and tutorial codes above. Read them in the context of a
		/// receipt or purchase command.
		/// </summary>
		E_RECEIPT_ALREADY_USED			= 41,	//	收據已經使用
		E_RECEIPT_VERIFY_ERROR			= 42,	//	收據確認錯誤
		E_VERSION_NOT_ENOUGH				= 43,	//	APP版本fp低於fp_limit
		
		/// <summary>
		/// Codes 48–50 repeat the bet, line-count and bonus-entry codes above.
		/// </summary>
		E_SMS_BUY_WITHIN_24HRS			= 48,	//SMS 24小時內重複購買（錯誤代碼301）
		E_SMS_BUY_NOT_READY				= 49,	//SMS 交易尚未就緒
		E_SMS_BUY_ITM_NOT_MATCH			= 50,	//SMS 商品不符
		E_SMS_BUY_TRANID_NOT_MATCH		= 53, 	//SMS transactionId不符
		E_SMS_BUY_WRONG_INTERNAL_STATUS	= 54,	//SMS 交易狀態不符
		E_SMS_BUY_NOT_AVAILABLE			= 55,	//SMS 交易取消
		
		E_FB_EXCHANGE_USED				= 56,	//	FB積分兌換購買已使用過
		E_FB_EXCHANGE_VERIFY_ERROR		= 57,	//	FB積分兌換購買身分資料驗證錯誤
		E_FB_EXCHANGE_EXCEPTION_ERROR		= 58,	//	FB積分兌換購買訂單紀錄發現異常
		E_FB_EXCHANGE_PRODUCT_ERROR		= 59,	//	FB積分兌換購買商品產品不符合

		E_PROMO_INFO_NOT_MATCH			= 60,	//	取得promo info packageId不符

		E_TOURNAMENT_ROOM_ID_NOT_EXIST	= 61,	//	tournament roomId 不存在
		E_TOURNAMENT_ID_NOT_EXIST			= 62,	//	tournament game Id 不存在
		E_TOURNAMENT_NOT_ENOUGH_ENTRY_FEE	= 63,	//	入場券不夠 不能進場比賽
		E_TOURNAMENT_PEOPLE_FULL			= 64,	//	人數以滿 不能進場比賽
		E_TOURNAMENT_CLOSED				= 65,	//	比賽已關閉
		E_TOURNAMENT_INIT_PLAYER_STATE_ERROR  = 66,	// 淘汰資格 不能進場比賽
		E_TOURNAMENT_GAME_IS_UNDER_CONSTRUCTION  = 67,	// 淘汰資格 檢查遊戲是否在維護中
		E_TOURNAMENT_USER_HISTORY_IS_NULL	= 68, //tourname history is null
		E_TOURNAMENT_ABNORMAL_CREDIT		= 69, //檢查比賽派彩分數異常是否
		
		E_LINK_NO_REWARD					= 72, //	找不到link獎勵方案
		E_LINK_NOT_IN_TIME				= 73, //	活動時間結束
		E_LINK_USER_ALREADY_GET			= 74, // 玩家已經領取過獎勵
		E_LINK_USER_UNDER_LEVEL			= 75, // 玩家等級過低
		
		E_TICKET_GAME_OFF					= 77, //	票券遊戲開關未開啟
		
		STATUS_CODE_ERR_TICKETMARIO_CHANCE_NOT_MATCH	= 78, //	ticketmario：chance數量不符
		STATUS_CODE_ERR_TICKETMARIO_BET_NOT_MATCH		= 79, //  ticketmario：bet不符
		
		STATUS_CODE_ERR_THIS_GAME_NO_DOUBLE_UP			= 80, // 此遊戲無doubleup
		
		STATUS_CODE_INVALID_JP_CARD_ID					= 93, // 不合法的卡號
		
		/// <summary>
		/// This is the catch-all server exception code, far outside the other ranges.
		/// </summary>
		STATUS_CODE_ERR_EXCEPTION						= 9999,	//	指  整個sp跳出錯誤
	}
}
