using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using QUAVATO;
using QUAVATO.SlotGameEx;

/// <summary>
/// Generic GDK Action-提供網站事件呼叫用
/// </summary>
public class GenericGDK
{
    #region ===== GenericGDK.Event_Setting

    /// <summary>
    /// Every event field starts null until the platform or game assigns it, and invoking a null
    /// delegate throws NullReferenceException, so each must be null-checked before it is raised.
    /// </summary>
    public Func<JSON, bool> Event_SendGameProcessCmd;   //送遊戲的指令-ex:GameProcess為bool - return true為成功   
    public Func<double, bool> Event_CheckUserCoinBiggerBet;   //檢查是否有足夠押注- return true為有足夠押注   
    public Action<double> Event_MaxBetClickAddBet;      //maxbetButton按鈕按下事件
    public Func<PlatformAwardData, float> Event_PlatformAwardShow;    //平台獎勵通知事件-return float為計時秒數
    public Action Event_SkipPlatformAward;              //手動關閉平台獎勵事件
    public Action<GameObject> Event_SceneStartEnd;      //遊戲開始動畫結束事件-參數為Start mask
    public Action<PlatformTimeType> Event_PlatformTime; //平台時間回合-參數為回合類型
    public Action<string, string> Event_SavePlayerPrefs;    //儲存玩家偏好設定資料-參數為key和value
    public Func<string, string> Event_GetPlayerPrefs;    //讀取玩家偏好設定
    /// <summary>
    /// DownBarPosSet fields default to Vector3.negativeInfinity, so any position the game leaves
    /// unset arrives as negative infinity, not as the origin.
    /// </summary>
    public Action<DownBarPosSet> Event_PassDownbarPosSet;    //傳送Downbar物件座標
    public Action<bool> Event_InOrOutSpecialGame;      //進入或離開特別活動事件   
    public Action Event_ClickBag;      //點擊道具包事件
    public Action Event_GoToUpgradeVip;   //前往VIP升級
    public Action<bool> Event_AutoPlayActive;   //自動玩的狀態改變(true/false)
    public Action<int> Event_ErrorMessageShow;  //顯示錯誤代碼
    public Action Event_InGameJpRequest;    //打開InGameJackpot-得獎清單的頁面
    /// <summary>
    /// This field is separate from SlotGDK.GetWinnerListGobj even though the signature is the same;
    /// setting one does not set the other.
    /// </summary>
    public Func<int, bool, GameObject> GetWinnerListGobj; //活動內得獎清單需呼叫此方法(參數為類別種類與排行榜是否顯示得獎者名)-return 為GM建立之Gobj
    
    #endregion  
  
    public Action<JSON> Event_SetStartGameJson;          //設置StartGame的資料
    public Action<JSON> Event_GameProcessJsonBack;       //回傳收發訊息的JSON, 判斷要接收哪邊的資料
    
    public Action<double> Event_UserCoinChange;          //用戶通貨改變
    public Action<double, float> Event_PlayWinNumberAnima;   //播放得獎數字動畫
    public Action<List<BetListData>> Event_SetBetList;      //設置押注列表
    /// <summary>
    /// BetListData also carries MaxLine and SugBetIndex; this refresh sends only the two lists, so
    /// those two values are not updated here.
    /// </summary>
    public Action<List<double>, List<double>> Event_RefreshBetList; //更新押注列表-第一個參數為總押注列表 第二個為單線押注列表
    public Action<AutoPlayData> Event_SetAutoPlayData;      //設置auto play資料

    /// <summary>
    /// 平台回合播放完後，回送平台時間到遊戲撥放
    /// </summary>
    public Action<PlatformTimeType> Event_PlatformBackToGame;

    public Action Event_PlatformAwardEnd;   //平台獎勵動畫播放結束
    public Func<DownBarShowType, bool, bool> Event_DownBarShow;   //檢查高額注金提示Bar是否要顯示
    public Action<int, bool> Event_VIPBetTipShow;   //VIP押注提示框顯示事件  bool(用來切換版面)
    public Action Event_ClickInfoPage;      //滑鼠點擊Info page事件
    public Action<bool> Event_ActiveAwardMask;    //設定遊戲Award mask開關

    public Action StopAutoSpin;     //先停止 Auto Spin
    public Action<bool> Event_ShowPopUp;     //用來接收活動內得獎清單及道具清單開啟事件(bool值-是否開啟)
    public Action<bool> Event_SetSoundSwitch;       //設定音效開關

    public Func<double> Event_GetCurrentTotalBet;    //取得當前通貨押注值
    public Action<JSON, float> Event_InGameJpRecieve;         //InGameJackpot玩家的得獎清單資料


    /// <summary>
    /// Created on the first Instance read and then reused; nothing in this class clears or replaces
    /// it.
    /// </summary>
    private static GenericGDK _Instance = null;
    /// <summary>
    /// 取得Generic GDK的唯一實例，單例模式
    /// </summary>
    public static GenericGDK Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new GenericGDK();
            }

            return _Instance;
        }
    }

    /// <summary>
    /// 設定遊戲所使用語系
    /// </summary>
    /// <param name="_sLang">語系名稱</param>
    public void SetMultLang(string _sLang)
    {
        // Same effect as SlotGDK.SetUsingLanguage; both go straight to MultLang.SetNowLang.
        QUAVATO.MultLang.SetNowLang(_sLang);
    }

    /// <summary>
    /// 獎勵資料
    /// </summary>
    public class PlatformAwardData
    {
        /// <summary>
        /// 平台獎勵type
        /// </summary>
        public WinType m_WinType;

        /// <summary>
        /// 獎勵通貨值(顯示在award)
        /// </summary>
        public double m_dWinNumber;

        /// <summary>
        /// Award倍率
        /// </summary>
        public float m_fWinOdds;

        /// <summary>
        /// 是否只顯示大獎
        /// </summary>
        public bool m_OnlyBigWinUp;
    }

    /// <summary>
    /// OneCycleFinish = 0 is the only value, and it is what Event_PlatformTime and
    /// Event_PlatformBackToGame receive.
    /// </summary>
    public enum PlatformTimeType
    {
        /// <summary>
        /// 一個回合結束，用來在回合間了解時間而用
        /// </summary>
        OneCycleFinish = 0
    }

    /// <summary>
    /// Values follow declaration order from NoWin = 0, so inserting or reordering members changes
    /// the number of every later member, including any stored or compared WinType such as the
    /// WinTypeAbove argument of SlotGDK.SetDynamicUIDepthMax.
    /// </summary>
    public enum WinType
    {
        /// <summary>
        /// No_Win
        /// </summary>
        NoWin = 0,

        /// <summary>
        /// Normal_Win
        /// </summary>
        NormalWin,

        /// <summary>
        /// Light
        /// 數字奔跑_0 秒_超級彈跳
        /// BPS_0 秒_超級彈跳
        /// 支線獎金_3 秒_超級彈跳
        /// 支線獎金累積_3 秒_超級彈跳
        /// 分享_3 秒_超級彈跳
        /// 立刻贏分_0 秒_超級彈跳
        /// 免費遊戲結束_3 秒_超級彈跳
        /// </summary>
        LightWin,

        /// <summary>
        /// Champion =小勝利
        /// 勝灯_3 秒_直接展現
        /// </summary>
        SmallWin,

        /// <summary>
        /// Memorial = 大勝利
        /// 慶功_5 秒_超級彈跳
        /// </summary>
        BigWin,

        /// <summary>
        /// Mega = 巨大贏分
        /// 放大名言_10 秒_滾輪
        /// </summary>
        MegaWin,

        /// <summary>
        /// Huge = 最大贏分
        /// 咆哮咖啡杯_10 秒_滾輪
        /// </summary>
        SuperWin,

        /// <summary>
        /// Gold = 大贏家
        /// 金子International_10 秒_滾輪
        /// </summary>
        GoldenWin,
    }

    /// <summary>
    /// The explicit values 0 and 1 are what Event_DownBarShow receives as its first argument.
    /// </summary>
    public enum DownBarShowType
    {
        HightRollerTipBar = 0,  //高額注金狀態下tip是否要出現的檢查
        SpecialGameTipBar = 1    //特別遊戲時tip是否出現的檢查
    }

    /// <summary>
    /// AutoPlay內顯示的資料
    /// </summary>
    public class AutoPlayData : EventArgs
    {
        /// <summary>
        /// 解除限制的vip等級
        /// </summary>
        public int UnlockVip;

        /// <summary>
        /// 自動玩的次數
        /// </summary>
        public int[] TimesAry;

        /// <summary>
        /// 是否啟用某個次數的自動玩
        /// </summary>
        public bool[] EnableAry;

        /// <summary>
        /// 解除限制的vip等級清單
        /// </summary>
        public int[] UnlockLvAry;
    }

    /// <summary>
    /// 押注列表內容
    /// </summary>
    public class BetListData : EventArgs
    {
        /// <summary>
        /// 可調整最大押注線
        /// </summary>
        public int MaxLine;

        /// <summary>
        /// 建議押注列表index
        /// </summary>
        public int SugBetIndex;

        /// <summary>
        /// 線別押注列表
        /// </summary>
        public List<double> LineBetList;

        /// <summary>
        /// 通貨押注列表
        /// </summary>
        public List<double> TotalBetList;
    }

    /// <summary>
    /// 用來記錄Game要傳給Platform的錨點座標
    /// </summary>
    public class DownBarPosSet : EventArgs
    {
        /// <summary>
        /// SPIN按鈕座標
        /// </summary>
        public Vector3 SpinPos = Vector3.negativeInfinity;

        /// <summary>
        /// WinNumber物件座標
        /// </summary>
        public Vector3 WinNumberPos = Vector3.negativeInfinity;

        /// <summary>
        /// BetNumber物件座標
        /// </summary>
        public Vector3 BetPos = Vector3.negativeInfinity;

        /// <summary>
        /// Bet列表down機能按鈕座標
        /// </summary>
        public Vector3 BetDecPos = Vector3.negativeInfinity;

        /// <summary>
        /// Bet列表Add機能按鈕座標
        /// </summary>
        public Vector3 BetAddPos = Vector3.negativeInfinity;
    }
}
