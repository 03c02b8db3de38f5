using UnityEngine;

/// <summary>
/// Txt 是記錄所有 Key 值的檔案, Key 值的定義放在下面。
/// Key值原始定義在 Project\UI\LanguageTable.xls, 某個 Sheet
/// 
/// Key 值尾端， "//" 解釋是 XLS 中的註解，如不清楚， 請查閱 該XLS之註解
/// Key 值尾端， "// ..." 解釋應該是 UI 上面的文字 ( 暫做參考用 )。
///     
/// 說明：我們有語言層所以 不會套用， XLS 中的解釋 ( 正確為 "//" 類推 )            
/// </summary>
public enum Txt
{
    /// <summary>
    /// NON is -1, which makes the unnumbered Default below it 0. A member without a value takes the
    /// previous member's value plus one, whatever gap appears in the text. Inserting or moving a
    /// bare member therefore shifts every bare member after it, and each shifted value then names a
    /// different key.
    /// </summary>
    NON = -1,           //空的文字
    Default,
    SIGN_REWARD_TIPS =              2 ,
    LOADING =                       6 ,
    DAILY_BONUS_DAY =              10 ,// 每日紅利
    LEVEL =                        13 ,// 等級
    NAME =                         21 ,
    LEVEL_LOGIN =                  22 ,// LV 13     LOGIN
    COIN =                         23 ,// 籌碼
    INVITE_REWARD_EARN_UP_TO =     25 ,// 最高賺取0
    INVITE_REWARD_FRIENDS_INVITED= 26 ,// 已邀請好友0
    INVITE_REWARD_INVITE_N_FRIENDS=27 ,// 邀請5位好友
    INVITE_REWARD_FRIENDS_SELECTED=28 ,// 已選擇好 0/15
    INVITE_REWARD_INVITE_BTN=      32 ,// Invite        邀請
    INVITE_REWARD_RESET_TIPS=      33 ,// Friends in this page is already invited. Plz change other friends. Thx!
    FACEBOOK_CONNECT_REWARD=       35 ,
    LOBBY_SPECIAL_BONUS=           40 ,
    LOBBY_COLLECT=                 41 ,// Collect
    LOBBY_SUPER_BONUS=             42 ,
    VIP_LEVEL_1   =                43 ,// 麻吉
    VIP_LEVEL_2   =                44 ,// 好友
    VIP_LEVEL_3   =                45 ,// 弟兄
    VIP_LEVEL_4   =                46 ,// 死黨
    VIP_LEVEL_5   =                47 ,// 兄弟
    VIP_LEVEL_6   =                48 ,// 鐵哥們 
    FRIEND_CODE   =                51 ,
    SETTING_LOGIN =                54 ,
    SETTING_LOGOUT=                55 ,
    VIP_PAGE_NEED_MORE=            93 ,//         {0} need more
    GAME_BET_CHOISE_TOTAL_BET=    102 ,// Total    總注
    GAME_BET_CHOISE_UNLOCK_AT=    103 ,// UNLOCK AT  解鎖於
    GAME_SCENE_SHARE_TITLE_FANTASTIC=104,    // "Fantastic!"    1008162050
    GAME_SCENE_YOU_WON          =105,    // YOU WON            1008192133
    SHARE_PAGE_WON_SHARE=108,        // Shared to my wall       1008192219
    SHARE_PAGE_LEVEL_UP_SHARE=109,    // Shared Levelup  1008192220
    SHARE_PAGE_WON              =110,    // Shared Won  1008192221
    SHARE_PAGE_COLLECT_FAIL     =111,    // An unexpected error occurred.Get the chips  1008192222
    APP_RANK_AWARD_BOARD = 115,
    NEED_MORE_VP                  =119     ,// Need more VP to unlock    是否要smask 裡的文字讀出來  1008252005
    MARIO_ABOVE_TWO_FRIEND        =128     ,// Need     {0} more friends to use this feature    是否要smask 裡的文字讀出來  1008252006
    CANCLE                        =138     ,//cancle
    OK                            =147     ,//OK
    SUPER_BONUS_PLAY              =148     ,//Supper Bonus
    SEND_MSG_DEFAULT              =151     , //Just tried my luck in Coinmaster! Play now to win a prize!　　　　  I tried my luck in Coinmaster. Play now to win a prize!            <---  For FB  1009160047　１０月的文字讀出來
    ADD_FRIEND_PAGE_CANT_FIND_FRIEND    =154 , //You haven't created this player yet. Please try again.                                      <---  應該是程式烙錯字串　感覺是程式遺漏API判斷  1009160049
    ADD_FRIEND_PAGE_INPUT_ERROR         =155 , //Invalid Friend code. Plase check your input again.                                           <---  應該是程式烙錯字串　感覺是程式遺漏API判斷  1009160050
    LOG_OUT_WARRING               =156     , // Are you sure to quit login? Your progress will not be able to carry over to your next session.    <--- 人員文字區分測試
    PROFILE_INVITED_TIPS          =157     , // You have already selected this player.    <----   1009160053
    CHANGE_CONNECT_TIP            =158     , // Hey~You are choosing an offline player.
    PERSONAL_BOX_REQUEST          =163     , // You can't get a thing. Profile Update online to receive more chips and gems. 1010051804
    PLEASE_LOGIN_WITH_FB_TIP      =165     , // Please login with Facebook account to use SNS funcations (Add friends, Invite friends …).
	RANK_NO_DATA = 169,
    APP_NOTIFY_TITLE              =171     , // Hey! Check this out 1010310818
    APP_NOTIFY_CONTENT            =172     ,
    NO_FRIEND_LABEL               =173     ,
    POST_TITLE                    =176     , // A brand new Coinmaster is waiting for you to play! It's so easy to learn! Download now!
    POST_CONTENT                  =177     , // Unlock massive rewards and progress through our growing range of exciting levels!
    POST_CAPTION                  =178     , // Download FREE Now !
    UPDATE_CONTENT                  =179     ,
    UPDATE_BUTTON_YES               =180     , // UPDATE
    UPDATE_BUTTON_NO                =181     , // LATER
    EXIT_APP_TIPS                =182     , // Do you want to leave CoinMaster?
	ERROR_NETWORK_FAIL  = 184,// Network is unstable, please re-enter.
    FB_INVITE_TITLE=             189,   // Invite 100 FB 100 friends!
    OTHER_SIDE_FRIEND_FULL       =190,    //   Friend chart is full.
    OUR_FRIEND_FULL              =191, //    Your friend chart is full.
    ERROR_UNEXPECTED      =192,// An unexpected error occurred. Please try again.
	ERROR_CHECK_PAYMENT   =193,// We are checking your payment， please wait.
    M_HEAVENANDEARTH       =194 , // 天上人间
    M_DOUBLEHAPPINESS =195,	        //双喜临门
    M_50DRAGONS       =196,	        //50条龙
    M_WILDPANDA       =197,	        //狂野大熊猫
    M_5FROGS          =198,	        //五福临门
    M_MOONFESTIVAL    =199,	        //中秋月饼
    M_LUCKY88         =200,	        //福禄寿
    M_DRAGONSVAULT    =201,	        //龙腾四海
    M_WILDSPLASH      =202,	        //疯狂火豆星球
    RECOVERY_RECORD           =204,   // Select the player to recover           转移使用者意思
    RECOVERY_FAIL             =205,   // Recovery fail ,Please try again later  转移使用者意思 失敗
    M_CHOYSUNDOA              =206 , // 财神到
    DAILY_BONUS_DATE          =208 ,   // // Lv.{0} Login  <--請稍加留意，是語言層顯示的Lv_DATE
    ERROR_TOKEN_INVALID       =209,   // Your account information
    ERROR_ACCOUNT_ALREADY_IN_GAME =210,   // You are already playing in another device. This game session ends and you are kicked to the lobby.
    MARIO_ONE_FRIEND          =211,   // Need 1 more friend to use this feature.
    EDIT                      =212,   // Edit
    DONE                      =214,   // Done
    DALVEREX_LOGIN_ERROR           =221,   // Login again
    DALVEREX_LOGIN_FORMAT_ERROR    =222,
	POOR_CONNECT              =225,	
	
    MACHINE_LEVEL_LOCK        =229,	 // {0} is required  LV13	
    ALREADY_COLLECTED	      =244,	 // You had collect before
    LEADER_BOARD_VIP_TEXT     =248, //VIP6 is required   
    ACHIEVEMENT_PAGE_ERROR	  =249,	 //		An unexpected error occurred.Please check.
    /// <summary>
    /// COLLECT sits far from its neighbours by number. Position does not matter for an explicit
    /// value, but a bare member added right after it would become 12.
    /// </summary>
    COLLECT                   =11,
    EMAIL_ACCOUNT_MAX_COUNT    =254,//		 This email has been bound to too many accounts.
	FRIENDS_LIMIT              =260,
    BUY_COIN_SPEC_OFFER        =261,
    JACKPOT_SHARE_COUPON_FIR   =265,// {0} won a Jackpot of {0} coin(s)!
    JACKPOT_SHARE_COUPON_SEC   =266,// Collect up to {0} coin(s)!
	PLAYER_COME_BACK		   =267,// Player’s setting change: jump to the Profile page

    ERROR_ACCOUNT_ALREADY_IN_OCEAN_KING=277,// You are already playing B4 this game (Ocean King 2). So this game session ends and you are kicked to the lobby.

    ERROR_DAILY_BONUS_VER2_EREEORCODE_700=281,

    DAILY_BONUS_VER2_COLLECT=288,

    DAILY_BONUS_VER2_BASE_AWARD=289,

	DAILY_BONUS_VER2_VIP_BONUS_ODDS =297,
	PASS_CARD_ANNOUNCEMENT_RENEW_DATE=306,
	PASS_CARD_ANNOUNCEMENT_MEMBERSHIP=307,
	PASS_CARD_TOTAL_INFO=315,    //月票規則    FREE PASS Total Information   月票規則
	PASS_CARD_WAS_PRICE=316,    //原價    Was Price  原價
	PASS_CARD_NOW_PRICE=317,    //現價   Now Price   現價
	PASS_CARD_PAY_TIP_COLLECT=321,    
	PASS_CARD_PAY_TIP_DATE=322,    // {0}/{1}/{2}
	PASS_CARD_PAY_TIP_DATE_SUB=323,    //後續在收取9張每日大禮messagebox (@ Date = 購買月票日 + 8)
	PASS_CARD_NOTIFICATION_BODY1=328,    // Get your Noah’s Ark Gift Box Now!
	PASS_CARD_NOTIFICATION_BODY2=329,    //Get your Noah’s Ark Gift Box Now!
	PASS_CARD_PAY_TIP_MISS_COLLECT=330,    
	PASS_CARD_PAY_TIP_PRICE =331,    //遊戲圖鑑去廣告
	HTML_INPUT_FIELD_PLACEHOLDER_TEXT=332 ,  //接收emailbtn後開啟之placeholer使用
	HTML_INPUT_FIELD_OK_BTN_TEXT=333,    //接收emailbtn後開啟之Ok使用
	PLEASE_ENTER_YOUR_EMAIL_HERE        =336,//     Please enter your Email. Your progress will be recoverable through your Email.
    CHECK_ATI_GAMEPACK_SUCCESS =341    //抽出語系
,	LINE=346    //jira 2552
,   MULTIPLAYER,//歐卡2逃跑計數只提示一次
    /// <summary>
    /// Counting on from LINE = 346, MULTIPLAYER is 347, ERROR 348 and ACCOUNT_HAS_BEEN_SUSPENDED
    /// 349.
    /// </summary>
    ERROR,		//V4.19.0 多語
	ACCOUNT_HAS_BEEN_SUSPENDED,//5256

	/// <summary>
	/// The normal bet texts are 350 to 352 and the VIP ones 353 to 355. TICKET restarts at 382, so
	/// up to 26 bare members fit here before reaching it.
	/// </summary>
	FH_BET_UI_NORMAL_CONTENT_TXT_1	,
	FH_BET_UI_NORMAL_CONTENT_TXT_2	,
	FH_BET_UI_NORMAL_CONTENT_TXT_3	,

	FH_BET_UI_VIP_CONTENT_TXT_1		,
	FH_BET_UI_VIP_CONTENT_TXT_2		,
	FH_BET_UI_VIP_CONTENT_TXT_3		,

    TICKET=382,
    FH_IS_PLAYING_TXT=396 ,

	/// <summary>
	/// TOTALBET is 397, LOCK_LV 398, LOCK_VIP 399, LEADERBOARD_VIP_TIPS 400 and LOCK_VIP_AND_LV
	/// 401. FH_SKIP follows at 408.
	/// </summary>
	FH_BET_UI_TOTALBET_TXT			=397,
	FH_BET_UI_LOCK_LV_TXT			,
	FH_BET_UI_LOCK_VIP_TXT			,

	FH_LEADERBOARD_VIP_TIPS_TXT		,
	FH_BET_UI_LOCK_VIP_AND_LV_TXT	,

	FH_SKIP							=408,
	PK_ROUND						=422,

	/// error info...
	PK_HISTORY_RESULT_WAIT_TXT		=425,
	/// <summary>
	/// WIN is 426, LOSE 427, BTN_RESULT 428 and RETRY 429.
	/// </summary>
	PK_HISTORY_RESULT_WIN_TXT		,
	PK_HISTORY_RESULT_LOSE_TXT		,
	PK_HISTORY_BTN_RESULT_TXT		,
	PK_HISTORY_RETRY_TXT			,

	/// common Text...
	PK_BUY_TICKET_AMOUNT			=434,
	UPDATE_APP						=441,

	/// PK history UI info text
	PK_HISTORY_RESULT_TIE_TXT		=466,

	/// PK History Result UI error info...
	PK_STATUS_CODE_ERR_PK_GET_RESULT_STATUS_ERR	=468,

	PK_STATUS_CODE_ERR_MAX_BATTLE_COUNT		=479,
	/// <summary>
	/// RESUME is 483 and LEFT 484, leaving 485 free before GAME_STATUS_ERR at 486.
	/// </summary>
	PK_HISTORY_BTN_RESUME_TXT		=483,
	PK_HISTORY_LEFT_TXT				,
	PK_STATUS_CODE_ERR_GAME_STATUS_ERR=486 ,

    /// <summary>
    /// This member is written ahead of 519 but holds 536, a number just past the end of the Arena
    /// run below.
    /// </summary>
    PK_FREEPASS_CAN_COLLECT_UNTIL               =536,

    DAILY_BONUS_VER2_SKIP_RESULT_TXT               =519,

    WAYS                =520,

	///Arena
	LEAGUE_HUD_MASTER_READY			=521,//＂New round from {0:t} to {1:t}＂
	LEAGUE_HUD_ELITE_READY,//＂New round from {0:t} to {1:t}＂
	LEAGUE_HUD_NOT_JOIN_READYP,//＂New round begins at {0:t}＂
	LEAGUE_HUD_HOW_TO_JOIN,//Unlock at VIP1 in Cachapon
	LEAGUE_HUD_MASTER_START,//＂Round {0} {1:t}-{2:t}＂
	LEAGUE_HUD_ELITE_START,
	LEAGUE_HUD_NOT_JOIN_START,
	LEAGUE_HUD_TOP1_PRIZE_TEXT,
	LEAGUE_HUD_TOP1_CONTENT,
	LEAGUE_HUD_TOP1_CONGRATULATIONS,
	LEAGUE_AWARD_WON_PLEACE,
	LEAGUE_AWARD_WON_PLEACE_WITH_NO_PRIZE,
	LEAGUE_POINT_AWARD_WON_PLEACE,
	/// <summary>
	/// LEAGUE_UPGRADE_TEXT is 534, after the run from 521. Only 535 is free before
	/// PK_FREEPASS_CAN_COLLECT_UNTIL (536). A second bare member added here would share 536, and
	/// the compiler accepts duplicate enum values without warning.
	/// </summary>
	LEAGUE_UPGRADE_TEXT					,

	ARENA_ROOM_IS_NOT_AVAILABLE_TO_ENTER	=538,//	酷王歐卡2遊戲：當{相同game_id, 相同room的ticket}在其他遊戲中已經被使用，會發生此拒絕訊息
	/// <summary>
	/// ARENA_ROOM_IS_FULL is 539.
	/// </summary>
	ARENA_ROOM_IS_FULL  					,//酷王歐卡2遊戲：當{相同game_id, 相同room的ticket}在其他遊戲中已經被使用，會發生此拒絕訊息
	ARENA_GIVE_UP_MSG   					=544,//DO YOU WANT TO GIVE UP THE{0}?WHEN YOU GIVE UP, YOU WILL BE REGARDED AS LOSER IN NEXT GAME
	/// <summary>
	/// ARENA_PRIZE_RECEIVED is 545, and the unnumbered GIFTBOX_NOT_ENOUGH_GEMS after it is 546.
	/// </summary>
	ARENA_PRIZE_RECEIVED					,//yor have already recevied prize

	///Common
	GIFTBOX_NOT_ENOUGH_GEMS				,//Insufficient gem
	GIFTBOX_VIP_LIMIT_LABEL				=548,//Your VIP level is lower than VIP level
	GIFTBOX_BUY_GEM_BTN						=550,//BUY\NMORE {0} GEMS
	/// <summary>
	/// GIFTBOX_SEND_SUCCESS is 551, WECHAT_LOGIN_FAIL 552 and ALL_WAYS 553. That leaves 554 free
	/// before SL_CARD_UNAVAILABLE.
	/// </summary>
	GIFTBOX_SEND_SUCCESS					,//gift sende success

	WECHAT_LOGIN_FAIL						,//"Your request has been canceled. Please try again later."

	ALL_WAYS								,
    /// <summary>
    /// The SL_CARD run counts 555 to 561 (SL_CARD_NEED_UPDATE_NEW_BUNDLE), leaving 562 to 564 free
    /// before PK_IN_MAINTAIN_STATUS.
    /// </summary>
    SL_CARD_UNAVAILABLE                     =555,//Insufficient data，Please try again later
    SL_CARD_GIVEN_OUT                       ,//The Card request was accepted, but all the cards have been given out.
    SL_CARD_ALREADY_COLLECT                 ,//You have collected this card
    GIFTBOX_NEW_ANNOUNCE                    ,//平時收禮打開禮物箱，顯示"New"icon

    FREE_PASS_TICKET_ERROR                  ,//不能同時購買兩張月票，如果已進月票有效週期，「购买月票」diaglog，跳出文字so. It seems you already have a valid Free Pass. Both the original Free Pass and the new purchased Free Pass are available to collect. Note this purchase resets the valid date of daily rewards at your next available date after checking this purchase.             平安夜：0161025_LunarFreePass
    REWARD_EXPIRED							,//Your current reward has expired, stay tuned to our facebook to get info about the next one.1014　5720
    SL_CARD_NEED_UPDATE_NEW_BUNDLE           ,//need to update new bundle    //地摸情感貼圖       
    PK_IN_MAINTAIN_STATUS		            =565,//In maintenance status   15V0
	/// <summary>
	/// The run from 566 ends with GEM at 575. ITEMS_FREE_GAME_IS_NOT_FINISH then restarts at 584.
	/// </summary>
	PK_ADD_EXPIRATION						,//add expiration:{0:d}; costs {1} tickets        15v0
	MYSTERY_STORE_REFRESH_ERROR				,//unable to refresh the MysteryItems
	MYSTERY_STORE_REFRESH_LIMIT_RICHED      ,//reach the refresh limits
	MYSTERY_STORE_NO_PRODUCTS_AVAILABLE		,//“No product available”
	MYSTERY_STORE_PRODUCT_SOLD_OUT			,//“This product is sold out”
	MYSTERY_STORE_PAYMENT_ERROR				,//unable to fetch the payment database,fetch fail (not your charges)
	MYSTERY_STORE_PRODUCT_NOT_AVAILABLE		,//产品不存在（有可能數據庫clean）
	MYSTERY_STORE_COLLECTED					,//unable to buy the product because the user has collected the same product
	MYSTERY_STORE_NOT_ENOUGTH_CURRENCY      ,
	GEM										,//GEM
	ITEMS_FREE_GAME_IS_NOT_FINISH           =584,//The freeGame is not finish yet

	/// <summary>
	/// ITEM_USE_FAIL is 585, and 586 is free before FIFA_OVER_DEADLINE.
	/// </summary>
	ITEM_USE_FAIL                           ,//Use item fail
	/// <summary>
	/// This run continues through FH_NOT_IN_RANK 590, IN_GAME_REMIND_LEFT_TIME 591 and
	/// STORE_CALLBACK_WAIT 593. The Cachapon texts follow at 594 to 599.
	/// </summary>
	FIFA_OVER_DEADLINE                      =587,//Sorry! You are over the deadline. Good luck!
	FIFA_EVENT_END                          ,//Sorry! The event has ended. Good luck!
	FIFA_TOKEN_NOT_ENOUGH                   ,//Sorry! You don’t have enough footballs. Good luck!
	FH_NOT_IN_RANK                          ,//You are not in the leaderboard. Keep working hard!   1219222

	/// <summary>
	/// Where the text holds {0:HH:mm}, the argument must be a DateTime or DateTimeOffset. Other
	/// types will not print a time.
	/// </summary>
	IN_GAME_REMIND_LEFT_TIME                ,//Remind this player at {0:HH:mm} at local time zone.
	PASS_CARD_PAY_TIP_DATE_NO_CURRENCY      ,//XXXXX       1220235                         中文改成PASS_CARD_PAY_TIP_DATE，抽出變數後，之後月票資訊沒有幣別時，須顯示該段文字
	STORE_CALLBACK_WAIT						,//1227131
	CACHAPON_DRAW_LABEL                     ,
	CACHAPON_CONFIRM                        ,
	CACHAPON_DAY                            ,
	CACHAPON_GEMS                           ,
	CACHAPON_OTHERS                         ,
	CACHAPON_PEARL_NOT_ENOUGH			    ,
	/// <summary>
	/// CACHAPON_MAX_LIMIT is 605, so 600 to 604 are free. CONFIRM_TO_DOWNLOAD follows at 606.
	/// </summary>
	CACHAPON_MAX_LIMIT						=605,//雙蛋罐付款後又未領取

	CONFIRM_TO_DOWNLOAD                     ,//Would you like to go to the download page? Download does not require a VPN.

	/// <summary>
	/// From 608 the bare run climbs to FH_FISH_BOAT_PUSH at 628, one below the explicit
	/// FH_FISH_BOAT_NAME_NEMO = 629. Any bare member inserted in between pushes FH_FISH_BOAT_PUSH
	/// onto 629.
	/// </summary>
	NETWORK_OPTIMIZATION                    =608,//"Unable to connect to games server, please try again later. After the network status got improved, our client will made corrections and make the best game. From now on, game will auto select servers according to the network, without your efforts.

	ARE_YOU_IN_CHINA                        ,//是否于中国大陆使用
	/// <summary>
	/// YES is 610 and NO 611, the two answers to ARE_YOU_IN_CHINA (609).
	/// </summary>
	YES                                     ,//于大陆
	NO                                      ,//于非大陆

	Loading_Wait_tip                        ,

	Mystery_gift                            ,//Mystery gift
	SEND_GEM_GIFT_LIMIT						,
	SEND_MSG_BECOME_FRIEND_FIRST			,
	SEND_INVITE_FRIEND_REACH_LIMIT			,

	FH_FISH_BOAT_MISSION_SHOOT	            ,//發射
	FH_FISH_BOAT_MISSION_CAPTURE	        ,//捕獲
	FH_FISH_BOAT_MISSION_100X_CAPTURE	    ,//用 100x 以上的炮彈捕獲
	FH_FISH_BOAT_AUTO_SAIL_OFF			    ,//開啟自動發射幸運寶船之前，請先關閉魚船自動發射功能
	FH_FISH_BOAT_REWARD_LIST                ,//現在地圖上可以獲得的獎勵
	FH_FISH_BOAT_CANNON_DAYS                ,//{0} 天
	FH_FISH_BOAT_OK_BOAT_INFO               ,//活動期間累積捕獲寶藏的機率會越高，寶藏越大
	ITEM_USE_SUCCESS                        ,//使用道具 成功
	HAVE_CURRENT_ACTIVITY_CARD	            ,//"You have already an Activity Card now! If you change to the new one, your reward and wins will reset to 0."
	MONOPOLY_MUTIPLAY_ERROR                  ,//"money monopoly operate error"
	ITEM_CANT_USE_IN_THIS_GAME				,//The item you are using is not available.
	FH_FISH_BOAT_PUSH      					,//哇！ 你獲得了新人寶船 <color=#00ffb5ff><b>{0}</b></color> 的建造藍圖快點來聯合建造吧！
    FH_FISH_BOAT_NAME_NEMO =                 629,
    FH_FISH_BOAT_NAME_TACO =                 630,
    FH_FISH_BOAT_NAME_SHARK =                631,
    FH_FISH_BOAT_NAME_OC_KING =              632,
    FH_FISH_BOAT_NAME_DEFAULT =              633,
    FH_FISH_BOAT_TIPS =                      634,//"You still need to accumulate 100 <color=#00ffffff> ship cores </color> to complete this ship. Keep accumulating the ship life to level up the ship.
    /// <summary>
    /// The nickname run counts 635 up to MYSTERY_BOX_CANT_USE at 647, then ITEM_GONE 648, leaving
    /// 649 and 650 free before RECOMMEND_REWARD_TITLE.
    /// </summary>
    CHANGE_NICK_NAME					=	635	,
    NCIK_NAME							,
    COST								,
    PLEASE_ENTER_NICK_NAME				,
    NEXT_FREE							,
    DAYS								,

    CHANGE_NICK_NAME_FAIL	            ,
    GEM_COST_OUT_OF_DATE	            ,
    PLAYING_OCEANKING2                  ,// This Device Only Plays Ocean King 2.
    NOT_ENOUGTH_GEM                   	,
    NICK_NAME_ILLEGAL                	,
    EXTRA_USE_TIP                     	,//	Do you want to use <b>"{0} 道具卡"</b>?
    MYSTERY_BOX_CANT_USE                ,//QQ:confirm to use the selected item
    ITEM_GONE                         = 648,// label before the items a synthesis uses up; key taken from the free slots
	RECOMMEND_REWARD_TITLE			  = 651,
	RECOMMEND_ALREADY_BIND			  = 653,
	RECOMMEND_REWARD_LIMIT            = 654,
	RECOMMEND_COPY_SUCCESS            = 655,
	RECOMMEND_BIND_CODE_ERROR         = 656,
	RECOMMEND_BIND_FAILED	          = 662,
	RECOMMEND_REWARD_UNAVAILABE       = 663,
	RECOMMEND_GET_REWARD_HINT		  = 664,
	RECOMMEND_INCOMPLETE	          = 665,
    GIFTBOX_SEND_GIFT_SUCCESS	      = 666,     // "Gift sent successfully"
    LOGIN_FAIL_MESSAGE                = 667,       //  text for fail message on login fail pop up

	MEOW_BOSS_ENTER_GUESS_CODE		  = 668,		//請輸入箱號
	MEOW_BOSS_GUESS_COIN_ENOUGTH	  = 669,		//購買點數不足
	MEOW_BOSS_TOO_LATE				  = 670,		//箱號輸入時間已過
	MEOW_BOSS_WRONG_GUESS_CODE		  = 671,		//輸入箱號錯誤
	MEOW_BOSS_TIP					  = 672,		//輸入箱號購買點數不足，請前往物品庫補充
	MEOW_BOSS_DAILY_LIMIT			  = 673,		//已達單日限制次數
	MEOW_BOSS_MONTHLY_LIMIT			  = 674,		//已達單月限制次數
	MEOW_BOSS_NO_ITEM				  = 675,		//箱號已不存在，請重新選購
	MEOW_BOSS_LAST_GUESS_TIME         = 676,        //請輸入箱號，剩餘{0}次
	MEOW_BOSS_NOT_ENOUGHT_GUESS_TIME  = 677,        //剩餘次數不足
	MEOW_BOSS_VIP_UNLOCK_AT           = 678,        //VIP {0} Unlock At
	MEOW_BOSS_GEM_RETURN              = 679,        //箱號輸入錯誤，備用寶石已返回
	MEOW_BOSS_ENTER_ID                = 680,        //輸入對方ID
	MEOW_BOSS_ITEM_LIMIT              = 681,        //只能發送1個喵喵寶箱
   MEOW_BOSS_SN                      =682,        //箱號
   MEOW_BOSS_COIN                    =683,        //購買點數
   MEOW_BOSS_PW                      =684,        //箱號
	FORCE_LOGOUT_BTN                  = 685,
	FORCE_LOGOUT_MESSAGE              = 686,
	MEOW_BOSS_CREATE_ITEM_DAILY_LIMIT	              = 687,		//生成喵喵寶箱已達單日限制次數
	MEOW_BOSS_CREATE_ITEM_MONTHLY_LIMIT              = 688,		//生成喵喵寶箱已達單月限制次數
	ACTIVITY_MISSION_COLLECTION_INFO  = 689,
   REFRESH_TRANSACTION_BTN         = 690,           // 刷新交易明細
   COPIED                          =691,          //已複製
   MEOW_BOSS_DAILY_GET_THIS_PLAYER_LIMIT              = 692,		//可能领取到此玩家生成的喵喵宝箱数量已达单日上限
	MEOW_BOSS_MONTHLY_GET_THIS_PLAYER_LIMIT              = 693,		//可能领取到此玩家生成的喵喵宝箱数量已达单月上限
    /// <summary>
    /// Max counts on from 693 to 694. Because the values have gaps, this is one past the highest
    /// key, not the number of members. An array sized by it covers every key from 0, while NON (-1)
    /// falls outside.
    /// </summary>
    Max                     /// 註解: 最大數量，勿用
}
