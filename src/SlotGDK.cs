/*
 * Gives the platform one shared object for driving a slot game. It holds public delegate fields
 * that the platform and the game attach handlers to, plus setter and getter methods. The setters
 * either write platform settings into static fields of SlotGameDataEx and CustomSettingData, or
 * forward calls to the running host through MainGameHostEx.MonoRef. Server JSON passed in is
 * unwrapped to its "data" child by ParseDataKey before it reaches the game. In-game jackpot data
 * uses a request/response pair: SendInGameJackpotData stores a callback and fires a command, and
 * SetInGameJackpotData later delivers the reply to that callback.
 */
using UnityEngine;
using UnityEngine.UI;
using QUAVATO;
using QUAVATO.SlotGameEx;
using System;

/// <summary>
/// Slot GDK 提供給 Platform 使用之 Action
/// </summary>
public class SlotGDK
{
    /// <summary>
    /// Each delegate stays null until something attaches to it. Within this class,
    /// SendInGameJackpotDataCmd is the only delegate invoked; the rest are raised and handled by
    /// code outside it.
    /// </summary>
    public Action Event_SceneIsReady;
    public Action Event_SceneIsExit;
    public Action Event_ReadyToSpin;
    public Action Event_WaitForWheelStop;
    public Action Event_WheelStop;
    public Action<int> Event_ShowAwardStart;
    public Action<bool> Event_ShowAwardFinished;
    public Action Event_SpecialGameStarted;
    public Action Event_SpecialGameEnded;
    public Action Event_ProcessFinish;
    public Action Event_IsRecoveryStatus;
    public Action<int, JSON> SendNextFeverCmd;
    public Action SendFreeGameSpinCmd;
    public Func<int, bool, GameObject> GetWinnerListGobj;
    public Action<string> Error;
    public Action Event_InfoPageClosed;
    public Action<bool> Event_ActiveStopBtn;
    public Action Event_ShowEnterSpecialGameBtn;
    public Action<bool> Event_ActiveStartBtn;
    public Action<bool> Event_ActiveSpinBtn;
    public Action<bool> Event_ActiveSpeedUpBtn;
    public Action<bool> Event_ActiveFreeGameBar;
    public Action Event_BlockButton;
    public Action<int, int> Event_SetFreeGameBarSpinTimes;
    public Action<string> Event_SetFreeGameBarText;
    public Action<double, float> Event_ShowWinAnim;
    public Action<double, float> Event_ShowWinAnimCount;
    public Action<double, float> Event_ShowWinEffectTxtAnim;
    public Action<bool> Event_ActiveSkipBtn;
    public Action Event_SetUseCustomWinManager;
    public Action<bool> Event_SetSGWinSoundEnable;
    public Action Event_ResetWinEffect;
    public Action Event_StopWinEffect;
    public Action<AwardControllerEx.AwardData> Event_PlayWinEffect;
    public Action Event_WinEffectIsDespawn;
    public Action Event_ResetWinValue;
    public Action Event_ShowSGEndWinBoard;
    public Action<int, double, bool> Event_ShowBingoLine;
    public Action<FrameControllerExBase> Event_FrameCtrlInit;
    public Action<string> Event_ShowMsg;
    public Action<bool> Event_NeedSendCommand;
    public Action Event_SendSpinCommand;
    public Action<int, int> Event_ExtraTimes;
    public Action Event_ExtraClose;
    public Action<int, double> Event_TenBillion;
    public Action Event_Spin;
    public Action Event_ClickChangeBet;
    public Action Event_ClickStop;
    public Action Event_ClickSpGameStartBtn;
    public Action Event_ClickSkipButton;
    public Action Event_ClickInfoBtn;
    public Action Event_ClickSpeedUpBtn;
    public Action<bool> Event_ActiveFastSpin;
    public Action<bool> Event_ActiveAutoSpin;
    public Action<int> Event_ClickJPWinnerListContent;
    public Action<int> Event_ReleaseJPWinnerListContent;
    public Action Event_SetStartGameData;
    public Action Event_ItemTrigger;
    public Action Event_ClickItemInfoBtn;
    public Action Event_PlatformInitFinsh;
    public Action<double> Event_AssignWinEffectText;
    public Action Event_AssignWinEffectTextFinish;
    public Action Event_ForceStopBigWinEffect;
    public Action Event_WinNumAnimFinish;
    public Action Event_OnRoundEnd;
    public Action Event_BingoFrameEnd;
    public Action<bool> Event_CheckFastSpin;
    public Action<bool, float, float> Event_SlotMaskBG;
    /// <summary>
    /// A plain public flag that this class neither reads nor writes. It is separate from
    /// IsItemAward, which reads SlotGameDataEx.m_bIsItemAwarding.
    /// </summary>
    public bool IsItemUsing;

    /// <summary>
    /// Created on the first read of Instance and reused after that, so handlers attached through
    /// Instance stay attached while this static field holds the object.
    /// </summary>
    private static SlotGDK _Instance = null;
    /// <summary>
    /// 取得Slot GDK的唯一實例，單例模式
    /// </summary>
    public static SlotGDK Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new SlotGDK();
            }

            return _Instance;
        }
    }

    /// <summary>
    /// 初始化Game
    /// </summary>
    public void InitGame()
    {
        // When no host exists this does nothing and logs nothing, unlike the methods that go
        // through CheckMainGameHostExist.
        if (MainGameHostEx.MonoRef != null)
        {
            MainGameHostEx.MonoRef.Init();
        }
    }

    /// <summary>
    /// 設定遊戲所使用語系
    /// </summary>
    /// <param name="_sLang">語系名稱</param>
    public void SetUsingLanguage(string _sLang)
    {
        QUAVATO.MultLang.SetNowLang(_sLang);
    }

    /// <summary>
    /// 設定Slot遊戲所需的RESEOLUTION
    /// </summary>
    /// <param name="_OffsetV2">移位量</param>
    /// <param name="_fScale">縮放量</param>
    public void SetScreenOption(Vector2 _OffsetV2, float _fScale)
    {
        // These values are only stored here; nothing is recomputed or applied at this point.
        SlotGameDataEx.s_ScreenOffsetV2 = _OffsetV2;
        SlotGameDataEx.s_fScreenScale = _fScale;
    }

    /// <summary>
    /// 設定下方Bar需顯示的資訊
    /// </summary>
    /// <param name="_sBottomBarName">下方Bar的Prefab檔名稱</param>
    /// <param name="_iPanelDepth">下方Bar panel的深度</param>
    /// <param name="_CoinPosV3">下方Bar中顯示玩家所持通貨的座標</param>
    /// <param name="_SpinBtnPosV3">下方Bar中Spin按鈕的座標</param>
    public void SetBottomBarInfo(string _sBottomBarName, int _iPanelDepth, Vector3 _CoinPosV3, Vector3 _SpinBtnPosV3)
    {
        SlotGameDataEx.s_sBottomBarName = _sBottomBarName;
        SlotGameDataEx.s_iBottomPanelDepth = _iPanelDepth;
        SlotGameDataEx.s_BottomCoinNumberPosV3 = _CoinPosV3;
        SlotGameDataEx.s_BottomSpinBtnPosV3 = _SpinBtnPosV3;
    }

    /// <summary>
    /// 設定遊戲啟動之初始資料
    /// </summary>
    /// <param name="_DataJson">StartGame產生之LocalJson</param>
    public void SetStartGameData(JSON _DataJson)
    {
        // There is no host check, so start data can be set before the game scene exists. When the
        // JSON has no "data" key, the stored start data becomes null.
        SlotGameDataEx.s_StartGameData = ParseDataKey(_DataJson);
    }

    /// <summary>
    /// 設定Game產生之SpinData
    /// </summary>
    /// <param name="_DataJson">Server回傳之Local Json</param>
    public void SetSpinData(JSON _DataJson)
    {
        // Logs and returns when the host is missing, so spin data sent before the game is ready is
        // dropped rather than queued.
        if (!CheckMainGameHostExist())
        {
            return;
        }

        if (MainGameHostEx.MonoRef != null)
        {
            // The host receives only the inner "data" object, or null when that key is absent.
            MainGameHostEx.MonoRef.SetSpinData(ParseDataKey(_DataJson));
        }
    }

    /// <summary>
    /// 設定SingleBonusGame資料
    /// </summary>
    /// <param name="_DataJson">Server回傳之Local Json</param>
    public void SetNextFeverData(JSON _DataJson)
    {
        if (!CheckMainGameHostExist())
        {
            return;
        }

        if (MainGameHostEx.MonoRef != null)
        {
            // Fever data goes through the same unwrap-and-forward path as spin data, but is routed
            // to SetFeverGameData.
            MainGameHostEx.MonoRef.SetFeverGameData(ParseDataKey(_DataJson));
        }
    }

    /// <summary>
    /// The platform attaches to this command to perform the actual jackpot data request.
    /// </summary>
    public Action SendInGameJackpotDataCmd;
    /// <summary>
    /// Holds only the latest requester. A second request before the reply replaces the first
    /// callback.
    /// </summary>
    private Action<JSON,float> CallBackInGameJackpotData;
    public void SendInGameJackpotData(Action<JSON,float> CallBackEvent)
    {
        // The callback is stored before the command fires, so a reply that arrives synchronously
        // through SetInGameJackpotData already finds it.
        CallBackInGameJackpotData = CallBackEvent;

        if(SendInGameJackpotDataCmd != null)
        {
            SendInGameJackpotDataCmd();
        }
    }

    public void SetInGameJackpotData(JSON _DataJson,float CounterTotalTime)
    {
        // If no request has been made, the reply is dropped. The callback is not cleared, so later
        // replies reach the same requester again.
        if(CallBackInGameJackpotData != null)
        {
            CallBackInGameJackpotData(ParseDataKey(_DataJson),CounterTotalTime);
        }
    }

    /// <summary>
    /// 設定遊戲是否靜音
    /// </summary>
    /// <param name="_bMuted">是否靜音</param>
    public void SetMuted(bool _bMuted)
    {
        if (!CheckMainGameHostExist())
        {
            return;
        }

        // The mute flag is stored only after the host check passes. The audio manager is updated
        // only when it exists.
        SlotGameDataEx.m_bIsMute = _bMuted;
        if (SlotAudioManager.Instance != null)
        {
            SlotAudioManager.Instance.SetMute(_bMuted);
        }
    }

    /// <summary>
    /// 設定遊戲音量
    /// </summary>
    /// <param name="volume">音量</param>
    public void SetSoundVolume(float volume)
    {
        // Volume skips the host check and is not stored in SlotGameDataEx. Without an audio
        // manager, the call has no effect.
        if (SlotAudioManager.Instance != null)
        {
            SlotAudioManager.Instance.SetVolume(volume);
        }
    }

    public void SetInputEnabled(bool enabled)
    {
        if (!CheckMainGameHostExist())
        {
            return;
        }
    }

    /// <summary>
    /// 設定Game Process的狀態
    /// </summary>
    /// <param name="_bIsWaiting">是否要等待</param>
    public void SetProcessToWaiting(bool _bIsWaiting)
    {
        if (!CheckMainGameHostExist())
        {
            return;
        }

        if (MainGameHostEx.MonoRef != null)
        {
            // The host decides what waiting means. This method only passes the flag through.
            MainGameHostEx.MonoRef.SetStopProcess(_bIsWaiting);
        }
    }

    /// <summary>
    /// 設定目前Slot遊戲可使用的Bet資料
    /// </summary>
    /// <param name="_iLinesOrCost">幾線(iOS獨有)</param>
    /// <param name="_dBetValue">線注</param>
    /// <param name="_dTotalBetValue">總注</param>
    /// <param name="_BetTextColor">線注顯示顏色</param>
    public void SetBetInfo(int _iLinesOrCost, double _dBetValue, double _dTotalBetValue, Color _BetTextColor)
    {
        // Stored as given, with no range checks and no link enforced between line bet and total
        // bet.
        SlotGameDataEx.s_iLinesOrCost = _iLinesOrCost;
        SlotGameDataEx.s_dBetValue = _dBetValue;
        SlotGameDataEx.s_dTotalBetValue = _dTotalBetValue;
        SlotGameDataEx.s_BetTextColor = _BetTextColor;
    }
    
    /// <summary>
    /// 關閉目前所有award
    /// </summary>
    public void HideAllAward()
    {
        // Both the host and its award controller must exist; otherwise the method only logs.
        if (MainGameHostEx.MonoRef != null && MainGameHostEx.MonoRef.GetAwardController != null)
        {
            MainGameHostEx.MonoRef.GetAwardController.HideAllAward();
        }
        else
        {
            Debug.LogError("[SlotGDK] HideAllAward --> MainGameHostEx.MonoRef.GetAwardController = null !!");
        }
    }

    /// <summary>
    /// 關閉目前BigWin名言動畫
    /// </summary>
    public void CloseAwardWinEffect()
    {
        if (MainGameHostEx.MonoRef != null)
        {
            MainGameHostEx.MonoRef.GetAwardController.ResetWinEffect();
        }
        else
        {
            // Logged when the host is absent, so the effect is left running.
            Debug.LogError("[SlotGDK] CloseAwardWinEffect --> MainGameHostEx.MonoRef = null");
        }
    }

    /// <summary>
    /// 取得目前遊戲的Process播放狀態
    /// </summary>
    /// <returns>遊戲Process播放狀態</returns>
    public GamePlayMode GetPlayMode()
    {
        if (MainGameHostEx.MonoRef != null)
        {
            // Delegates to the host's current play mode.
            return MainGameHostEx.MonoRef.GetNowPlayMode();
        }

        // GamePlayMode.None is also the answer when no host exists.
        return GamePlayMode.None;
    }

    /// <summary>
    /// 取得目前遊戲是否正在執行道具功能
    /// </summary>
    /// <returns>true表示正在執行，false時表示未執行</returns>
    public bool IsItemAward()
    {
        // Read straight from shared static data, so the answer is available even without a host.
        return SlotGameDataEx.m_bIsItemAwarding;
    }

    /// <summary>
    /// 取得供APP開放物件存放和管理位置之GameObject
    /// </summary>
    /// <returns>供APP存放和管理物件位置之GameObject</returns>
    public GameObject GetDynamicUIRootObj()
    {
        if (MainGameHostEx.MonoRef != null)
        {
            // The getters below all return null when no host exists, so callers must check the
            // result.
            return MainGameHostEx.MonoRef.m_CreatorRoot;
        }

        return null;
    }

    /// <summary>
    /// 取得滑動點選功能反應區域的被Slice出來之物件
    /// </summary>
    /// <returns>用來反應滑動點選功能的Slice物件</returns>
    public GameObject GetSliceInputRootObj()
    {
        if (MainGameHostEx.MonoRef != null)
        {
            return MainGameHostEx.MonoRef.m_SliceInputRoot;
        }

        return null;
    }

    /// <summary>
    /// 取得供平台顯示資訊之下方Bar物件
    /// </summary>
    /// <returns>Platform下方Bar物件</returns>
    public GameObject GetUGUIDownBar()
    {
        if (MainGameHostEx.MonoRef != null)
        {
            return MainGameHostEx.MonoRef.m_UGUI_DownBar;
        }

        return null;
    }

    /// <summary>
    /// 檢查當前MainGameHostEx是否已建立
    /// </summary>
    /// <returns>true為已Reference成功，false為Reference失敗</returns>
    private bool CheckMainGameHostExist()
    {
        // Every failing call logs its own error, so repeated calls before the scene loads produce
        // repeated log entries.
        if (MainGameHostEx.MonoRef == null)
        {
            Debug.LogError("MainGameHostEx not found");
            return false;
        }

        return true;
    }

    /// <summary>
    /// 過濾JSON中的data key
    /// </summary>
    /// <param name="_Json">未過濾的JSON</param>
    /// <returns>已過濾的JSON</returns>
    private JSON ParseDataKey(JSON _Json)
    {
        // For example, {"data":{"a":1}} yields {"a":1}, while {"a":1} yields null because the key
        // is missing. Callers pass that null on unchanged.
        if (_Json.fields.ContainsKey("data"))
        {
            JSON _ReturnJson = _Json.ToJSON("data");
            return _ReturnJson;
        }

        return null;
    }

    /// <summary>
    /// 設定BigWinCoin預設是Raining or Bouncing
    /// </summary>
    /// <param name="mat"></param>
    /// <param name="fMaxStartSize"></param>
    public void SetCustomBigWinCoinParticle(Material mat,float fMaxStartSize)
    {
        // Writes into shared static setting objects, so every later reader sees the new coin
        // material and size.
        CustomSettingData.s_CoinParticleSettingData.m_Mat = mat;
        CustomSettingData.s_CoinParticleSettingData.m_fStartSizeMax = fMaxStartSize;
    }

    /// <summary>
    /// 設定GameInfo
    /// </summary>
    /// <param name="iPanelDepth"></param>
    /// <param name="atlas"></param>
    public void SetCustomGameInfo(int iPanelDepth, UIAtlas atlas)
    {
        // Stored together with the panel depth in the same static GameInfo setting object.
        CustomSettingData.s_GameInfoSettingData.m_iPanelDepth = iPanelDepth;
        CustomSettingData.s_GameInfoSettingData.m_InfoUIAltas = atlas;
    }

    /// <summary>
    /// WinTypeAbove defaults to NoWin, the lowest WinType value. Both values are only stored in
    /// CustomSettingData for other code to read.
    /// </summary>
    public void SetDynamicUIDepthMax(int iDepth, WinType WinTypeAbove = WinType.NoWin)
    {
        CustomSettingData.s_PlatformUIDepthSettingData.m_iDepth = iDepth;
        CustomSettingData.s_PlatformUIDepthSettingData.m_TriggerWinTypeAbove = WinTypeAbove;
    }
}
