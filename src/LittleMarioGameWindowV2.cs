/*
 * Runs a lighting-roulette pop-up in one of two modes, chosen by m_isGoldenMario: a free normal
 * round that asks for its data on Start and plays by itself after ten seconds, and a paid golden
 * round that sends an order first. The window registers its handlers on the shared
 * LittleMarioGameCtrlV2, so server replies come in through GetInitData, GetResultData and
 * GetPurchaseResultData, and it sends the tempo controller's square callbacks on to the block
 * manager. Once a result arrives, RunLight stops the spin on the winning indices. RunLightFinish
 * then waits and shows a jackpot message or the result window, and closing credits coins and
 * clears the controller's stored data for this mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LittleMarioGameWindowV2 : PopUpMessageBase
{
    /// <summary>
    /// The integer values (Idle 0, FreeSpin 1, Result 2) are passed as track indices to
    /// m_MarioAudio.PlayMusic.
    /// </summary>
    public enum MusicEnum
    {
        Idle,
        FreeSpin,
        Result
    }

    /// <summary>
    /// The values 0 to 7 are sound indices: they are compared with the index the tempo controller
    /// passes to PlaySound and are forwarded to m_MarioAudio.
    /// </summary>
    private enum SoundEnum
    {
        StartSpeed,
        FullSpeed,
        PreWin,
        WindowDecideWin,
        SmallWin,
        MidWin,
        BigWin,
        BonusIn
    }

    /// <summary>
    /// Raised through BgmAction with true on Start and with false when the window closes; it does
    /// nothing when no listener is subscribed.
    /// </summary>
    public static Action<bool> OnGetLittleMarioBGMStart;

    //腳本專屬
    private LittleMarioGameCtrlV2 m_Ctrl;

    /// <summary>
    /// Drives Spin and Stop and raises the per-square callbacks that RegisterAction wires to
    /// m_BlockManager.
    /// </summary>
    [SerializeField] private LittleMarioTempoCtrl m_LittleMarioTempoCtrl;
    /// <summary>
    /// Holds the board's table prizes and draws the light, tail and hit states for each square.
    /// </summary>
    [SerializeField] private LittleMarioGameBlockManager m_BlockManager;
    [Header("只在一般小瑪麗有")]
    [SerializeField] private LittleMarioGameResultWindow m_ResultWindow;

    [SerializeField] private UIButton m_PlayBtn;
    [SerializeField] private UIButton[] m_PlayBtnAry;
    [SerializeField] private LittleMarioGameSingleBlockBase[] m_SingleBlockAry = new LittleMarioGameSingleBlockBase[0];
    [SerializeField] private Transform m_MarioUI;
    [SerializeField] private Transform m_ResultUI;

    //黃金小瑪利專屬
    [SerializeField] private bool m_isGoldenMario;
    [SerializeField] private UILabel m_PriceLabel;
    [SerializeField] private UILabel m_VipLabel;
    [SerializeField] private Transform m_JackpotCreateRootTf;
    [SerializeField] private UISprite m_GoldenTipSprite;
    [SerializeField] private Transform m_GoldenMarioXBtn;
    [SerializeField] private AudioCtrlManager m_MarioAudio;
    [SerializeField] private Transform[] m_GoldenPurchaseBtnTfAry;
    [SerializeField] private Transform m_GoldenGodTf;
    [SerializeField] private GameObject[] m_BonusIconAry;
    [SerializeField] private UIPanel m_JackpotPanelDepthRef;

    //共用腳本物件
    [SerializeField] private LittleMarioGameGoldSilverUI m_GoldSilverUI;
    /// <summary>
    /// Both coroutine handles are kept so that a running instance can be stopped before a new one
    /// starts.
    /// </summary>
    private Coroutine m_CloseDelayCor;
    private Coroutine m_AutoPlayCor;
    /// <summary>
    /// Guards ClickPlayBtn so that only one round runs per window; it is reset only when a purchase
    /// fails.
    /// </summary>
    private bool m_isPlayed;
    /// <summary>
    /// Makes sure coins are credited once: UpdateCoin sets it, and OnClickCollectBtn and OnDestroy
    /// check it.
    /// </summary>
    private bool m_isUpdateCoin;
    private PurchaseJackpotValueWindow m_JackpotWindow;
    private LittleMarioGameCtrlV2.InitData m_InitData;
    private LittleMarioGameCtrlV2.ResultData m_ResultData;
    /// <summary>
    /// The realtime at which the spin started; RunLight uses it to keep the spin visible for a
    /// minimum time, then resets it to zero.
    /// </summary>
    private float m_fStartSpinTime;
    /// <summary>
    /// Set by RecoveryPurchase, which makes SetTablePrize lock the purchase buttons instead of
    /// showing a price.
    /// </summary>
    private bool m_isRecovery;

    /// <summary>
    /// Replays a stored paid result without placing a new order. The data is stored on the
    /// controller too, because RunLightFinishCor reads m_Ctrl.GoldenMarioResultData. Since
    /// m_isRecovery is set first, SetTablePrize locks the buttons; the result is then passed
    /// straight into GetPurchaseResultData as a success. This needs m_Ctrl, which is assigned in
    /// Awake.
    /// </summary>
    public void RecoveryPurchase(LittleMarioGameCtrlV2.InitData _InitData, LittleMarioGameCtrlV2.ResultData _ResultData)
    {
        m_isRecovery = true;
        m_Ctrl.GoldenMarioInitData = _InitData;
        m_Ctrl.GoldenMarioResultData = _ResultData;
        m_InitData = _InitData;
        m_ResultData = _ResultData;
        SetTablePrize();
        GetPurchaseResultData(true, m_InitData, m_ResultData);
    }

    private void Awake()
    {
        // Caches the singleton before Start and before RecoveryPurchase, both of which use m_Ctrl.
        m_Ctrl = LittleMarioGameCtrlV2.Instance;
    }

    /// <summary>
    /// Builds the jackpot counter only when the table has a jackpot entry with a positive value. If
    /// the prefab cannot be loaded, m_JackpotWindow stays null and SetJackpotValue then does
    /// nothing.
    /// </summary>
    private void CreateJackpotObject()
    {
        if (FindJackpotValue() <= 0)
            return;

        GameObject _prefab = BundleCtrl.Instance.GetResObject("PurchaseGameJackpot") as GameObject;
        if (_prefab != null)
        {
            GameObject _obj = Instantiate<GameObject>(_prefab, m_JackpotCreateRootTf);
            _obj.transform.localScale = Vector3.one;
            _obj.transform.localPosition = Vector3.zero;
            m_JackpotWindow = _obj.GetComponent<PurchaseJackpotValueWindow>();
            m_JackpotWindow.SetPanelDepth(m_JackpotPanelDepthRef.depth);
            m_JackpotWindow.SetWinnerList(m_InitData.GetJSON);
        }
    }

    private void Start()
    {
        if (m_GoldenMarioXBtn != null)
            m_GoldenMarioXBtn.gameObject.SetActive(false);

        // Handlers are registered before the request is sent, so the reply reaches GetInitData;
        // the loading block covers the UI until data arrives.
        BgmAction(true);
        SortPanelDepth();
        RegisterAction();
        ShowLoadingScreenBlock(true);

        if (!m_isGoldenMario)
        {
            //小瑪利一般初始化資料
            m_Ctrl.SendEnterMarioGame();
        }
        else if (m_Ctrl.GoldenMarioInitData != null)
        {
            //黃金小瑪利特殊初始化資料
            SetLoadingScreenBlockDepth(m_UIPanelSortList[m_UIPanelSortList.Count - 1].depth + 5);
            // The golden data was fetched earlier and is fed in directly instead of being
            // requested again.
            GetInitData(true, m_Ctrl.GoldenMarioInitData);
            m_BlockManager.GoldenAllLight();
            if (m_InitData != null)
                BuyCtrl.Instance.SendFlashSalePopUp(m_InitData.sFlashSaleID, ProductInfo.EventKind.golden_mario_sale, 0);
        }
        else
        {
            // A golden window opened without stored init data closes straight away.
            ClickCancelButton();
        }
        PlayMusic((int)MusicEnum.Idle, true);
    }

    /// <summary>
    /// If collect was never pressed in a normal round, the winnings are still credited here. When a
    /// golden offer with a flash-sale id is waiting after a normal round, its pop-up opens (the
    /// guess variant when isGuessGame is set) and the music keeps playing; otherwise the music
    /// stops. CleanData runs last because the checks before it read the controller's data.
    /// </summary>
    private void OnDestroy()
    {
        if (!m_isUpdateCoin && !m_isGoldenMario)
        {
            LittleMarioGameCtrlV2.ResultData data = m_isGoldenMario ? m_Ctrl.GoldenMarioResultData : m_Ctrl.NormalMarioResultData;
            if (data != null)
                UpdateCoin(data.dWinCoin + data.dExtraCoinByFriends);
        }

        UnregisterAction();

        if (!m_isGoldenMario && m_Ctrl.GoldenMarioInitData != null && !string.IsNullOrEmpty(m_Ctrl.GoldenMarioInitData.sFlashSaleID))
        {
            if (!LittleMarioGameCtrlV2.Instance.GoldenMarioInitData.isGuessGame)
                PopUpMessageCtrl.ShowPopupMessageFromBundle(PopUpMessageCtrl.ToolPanelType.GOLDEN_MARIO_GAME_MESSAGE, null, true, false);
            else
                PopUpMessageCtrl.ShowPopupMessageFromBundle(PopUpMessageCtrl.ToolPanelType.GOLDEN_SILVER_MARIO_GAME_MESSAGE, null, true, false);
        }
        else
        {
            BgmAction(false);
        }
        
        if (m_isGoldenMario)
        {
            // A golden window moves the purchase flow on to its next state when it closes.
            PurchaseManager.GoNextState();
            BgmAction(false);
        }

        if (SpecialBonusWindow.MonoRef != null)
            SpecialBonusWindow.MonoRef.CheckSpecialBonusBtn();

        CleanData();
    }

    /// <summary>
    /// Clears only the current mode's data, so a golden offer waiting after a normal round
    /// survives.
    /// </summary>
    private void CleanData()
    {
        if (m_isGoldenMario)
        {
            m_Ctrl.GoldenMarioInitData = null;
            m_Ctrl.GoldenMarioResultData = null;
        }
        else
        {
            m_Ctrl.NormalMarioInitData = null;
            m_Ctrl.NormalMarioResultData = null;
        }
    }

    /// <summary>
    /// Each assignment replaces any earlier handler, so only the most recently opened window
    /// receives the controller's replies. The tempo controller's light, tail and hit callbacks go
    /// to the block manager, and its finish callback goes to RunLightFinish.
    /// </summary>
    private void RegisterAction()
    {
        m_Ctrl.OnGetInitData = GetInitData;
        m_Ctrl.OnGetResultData = GetResultData;
        m_Ctrl.OnGetPurchaseResultData = GetPurchaseResultData;
        if (m_ResultWindow != null)
            m_ResultWindow.OnCollectBtnClick = OnClickCollectBtn;

        if (m_LittleMarioTempoCtrl != null)
        {
            m_LittleMarioTempoCtrl.OnSquareLightUp = m_BlockManager.Light;
            m_LittleMarioTempoCtrl.OnSquareLightUpAlpha = m_BlockManager.Tail;
            m_LittleMarioTempoCtrl.OnSquareLightUpWinning = m_BlockManager.Hit;
            m_LittleMarioTempoCtrl.OnFinish = RunLightFinish;
            m_LittleMarioTempoCtrl.PlaySound = PlaySound;
        }
        EfficacyControler.SetLobbyMachinePanelStatic(true);
    }

    private void UnregisterAction()
    {
        // Nulled so that controller and tempo callbacks cannot reach this window after it is
        // destroyed.
        m_Ctrl.OnGetInitData = null;
        m_Ctrl.OnGetResultData = null;
        m_Ctrl.OnGetPurchaseResultData = null;
        if (m_ResultWindow != null)
            m_ResultWindow.OnCollectBtnClick = null;

        if (m_LittleMarioTempoCtrl != null)
        {
            m_LittleMarioTempoCtrl.OnSquareLightUp = null;
            m_LittleMarioTempoCtrl.OnSquareLightUpAlpha = null;
            m_LittleMarioTempoCtrl.OnSquareLightUpWinning = null;
            m_LittleMarioTempoCtrl.OnFinish = null;
            m_LittleMarioTempoCtrl.PlaySound = null;
        }
    }

    /// <summary>
    /// Builds the sprite name from a prefix plus the language suffix, for example "MarioTips_CHS"
    /// for Simplified Chinese, or "MarioTips(N)_CHS" in a guess game.
    /// </summary>
    private void SetGoldenTip()
    {
        if(!m_InitData.isGuessGame)
            m_GoldenTipSprite.spriteName = "MarioTips" + GetMultLang;
        else
            m_GoldenTipSprite.spriteName = "MarioTips(N)" + GetMultLang;
    }
    
    //拿資料,初始化正常訊息
    private void GetInitData(bool _isSuccess, LittleMarioGameCtrlV2.InitData _InitData)
    {
        if (_isSuccess && _InitData != null)
        {
            // Stored before CreateJackpotObject and SetTablePrize, because FindJackpotValue reads
            // m_InitData.
            m_InitData = _InitData;

            if (m_isGoldenMario)
            {
                //黃金小瑪利
                CreateJackpotObject();
                SetGoldenTip();
            }
            SetTablePrize();
        }
        else
        {
            // Any failure or null data closes the window and shows a generic error.
            ClickXButton();
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(Txt.ERROR_UNEXPECTED), null, null, false, true);
        }
    }

    //拿資料,初始化正常訊息
    private void GetResultData(bool _isSuccess, LittleMarioGameCtrlV2.ResultData _ResultData)
    {
        // Reply to SendPlayMarioGame in normal mode; the spin is already running, and RunLight
        // stops it.
        if (_isSuccess && _ResultData != null)
        {
            m_ResultData = _ResultData;
            StartCoroutine(RunLight(3f));
        }
        else
        {
            ClickXButton();
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(Txt.ERROR_UNEXPECTED), null, null, false, true);
        }
    }

    /// <summary>
    /// Golden-mode reply to the order. On success the spin time is set to now because the golden
    /// spin starts only here; in a guess game the tip and guess buttons are hidden and the player's
    /// chosen symbol is shown. On failure the play buttons are enabled again so the player can
    /// retry.
    /// </summary>
    private void GetPurchaseResultData(bool _isSuccess, LittleMarioGameCtrlV2.InitData _InitData, LittleMarioGameCtrlV2.ResultData _ResultData)
    {
        if (_isSuccess && _ResultData != null)
        {
            ShowLoadingScreenBlock(false);
            m_ResultData = _ResultData;
            m_fStartSpinTime = Time.realtimeSinceStartup;
            if (m_ResultData.isGuessGame)
            {
                m_GoldenTipSprite.enabled = false;
                m_GoldSilverUI.SetGuessBtnMainTfEnable(false);
                m_GoldSilverUI.SetPlayerChooseTfEnable(true);
                m_GoldSilverUI.SetPlayerChooseSymbol(m_ResultData.iGuessGameChoose);
            }
            
            if(m_GoldenMarioXBtn != null)
                m_GoldenMarioXBtn.gameObject.SetActive(false);
            StartCoroutine(PurchaseSuccessReadyToSpin());
        }
        else
        {
            m_isPlayed = false;
            SetPlayBtnEnable(true);
            ShowLoadingScreenBlock(false);
        }
    }
    
    /// <summary>
    /// Turns the lights off, waits 0.5 s, then spins. Because m_fStartSpinTime was just set,
    /// RunLight sees about 0.5 s elapsed and waits roughly 3 - 0.5 = 2.5 s more.
    /// </summary>
    private IEnumerator PurchaseSuccessReadyToSpin()
    {
        m_BlockManager.GoldenAllOff();
        yield return new WaitForSeconds(0.5f);
        m_LittleMarioTempoCtrl.Spin();
        StartCoroutine(RunLight(3f));
    }

    /// <summary>
    /// Used on recovery: it blanks the price and marks the round as played, so ClickPlayBtn ignores
    /// further presses.
    /// </summary>
    private void CloseGoldenPurchaseBtn()
    {
        m_PriceLabel.text = " - ";
        m_VipLabel.text = string.Empty;
        SetPlayBtnEnable(false);
        m_isPlayed = true;
    }

    /// <summary>
    /// Fills the board and animates the jackpot counter over 60 s. Any pending auto-play is stopped
    /// first so that at most one is queued. Normal mode then schedules auto-play, a new golden
    /// round shows its price, and a recovered golden round locks the buttons.
    /// </summary>
    private void SetTablePrize()
    {
        m_BlockManager.SetTablePrize(m_InitData.InitTablePrizeDataAry);
        SetJackpotValue(FindJackpotValue(), 60);

        ShowLoadingScreenBlock(false);

        if (m_AutoPlayCor != null)
        {
            StopCoroutine(m_AutoPlayCor);
            m_AutoPlayCor = null;
        }
        if (!m_isGoldenMario)
        {
            m_AutoPlayCor = StartCoroutine(AutoPlay());
        }
        else if (m_isGoldenMario && !m_isRecovery)
        {
            SetGoldenPurcgaseLabel();
        }
        else
        {
            CloseGoldenPurchaseBtn();
        }

        if (m_isGoldenMario)
        {
            OpenGoldenGod();
            BonusShow();
        }
    }

    private void OpenGoldenGod()
    {
        if (m_GoldenGodTf != null)
            m_GoldenGodTf.gameObject.SetActive(true);
    }

    /// <summary>
    /// A currency prefix is added only for USD or RMB, for example "USD 4.99"; any other currency
    /// gives a label that begins with a space. The VP figure uses N0 grouping, so 12000 becomes
    /// "12,000 VP" under an English culture.
    /// </summary>
    private void SetGoldenPurcgaseLabel()
    {
        string _sString = string.Empty;

        if (m_InitData.sCurrencyID == "USD")
            _sString = "USD";
        else if (m_InitData.sCurrencyID == "RMB")
            _sString = "RMB";

        m_PriceLabel.text = _sString + " " + m_Ctrl.GoldenMarioInitData.dPrice.ToString();
        m_VipLabel.text = m_Ctrl.GoldenMarioInitData.iVpPoint.ToString("N0") + " VP";
    }
    
    /// <summary>
    /// Type 1 plays the icon animation, which shows the X button when it ends; any other type shows
    /// the X button at once.
    /// </summary>
    private void BonusShow()
    {
        int _iShowType = m_InitData.iBonusShowType;

        if (_iShowType == 1)
            StartCoroutine(ShowBasicTypeUpAndDown());
        else if (m_GoldenMarioXBtn != null)
            m_GoldenMarioXBtn.gameObject.SetActive(true);
    }

    /// <summary>
    /// Normal mode only: if the player has not pressed play within 10 s, the round starts by
    /// itself. ClickNormalMarioPlay cancels this wait.
    /// </summary>
    private IEnumerator AutoPlay()
    {
        yield return new WaitForSeconds(10f);
        ClickPlayBtn();
    }

    /// <summary>
    /// The counter first moves, over 3 s, to the jackpot won, or to the table jackpot when nothing
    /// was won. The spin is then kept visible: if the reply came 0.8 s after the spin started, it
    /// waits 3 - 0.8 = 2.2 s; at 2 s or more it waits only 0.1 s. Stop then lands the lights on the
    /// winning indices, and the tempo controller later raises OnFinish.
    /// </summary>
    private IEnumerator RunLight(float _fDelayStartTime)
    {
        if (m_ResultData.dJackpotWin > 0)
        {
            SetJackpotValue(m_ResultData.dJackpotWin, 3f);
        }
        else
        {
            SetJackpotValue(FindJackpotValue(), 3f);
        }

        if (Time.realtimeSinceStartup - m_fStartSpinTime < 2f)
        {
            yield return new WaitForSeconds(_fDelayStartTime - (Time.realtimeSinceStartup - m_fStartSpinTime));
        }
        else
        {
            yield return new WaitForSeconds(0.1f);
        }

        m_fStartSpinTime = 0;
        m_LittleMarioTempoCtrl.Stop(m_ResultData.iWinSymbolIndexAry);
    }

    /// <summary>
    /// OnFinish is a plain callback, so this method starts the timed follow-up as a coroutine.
    /// </summary>
    private void RunLightFinish()
    {
        StartCoroutine(RunLightFinishCor());
    }

    /// <summary>
    /// A guess game waits 1 s, plays the win or lose animation according to isHasGuessReward, then
    /// holds 5 s; other rounds wait 3 s. A golden round with a jackpot win goes through the jackpot
    /// message, whose callback continues to ShowResultWindow.
    /// </summary>
    private IEnumerator RunLightFinishCor()
    {
        if (m_ResultData.isGuessGame)
        {
            yield return new WaitForSeconds(1f);
            if (m_ResultData.isHasGuessReward)
                m_GoldSilverUI.PlayPlayerChooseWinAnimation();
            else
                m_GoldSilverUI.PlayPlayerChooseLoseAnimation();
            yield return new WaitForSeconds(5f);
        }
        else
        {
            yield return new WaitForSeconds(3f);
        }
        if (m_isGoldenMario)
        {
            if (m_Ctrl.GoldenMarioResultData.dJackpotWin > 0)
                ShowJackpotWin(m_Ctrl.GoldenMarioResultData.dJackpotWin);
            else
                ShowResultWindow();
        }
        else
        {
            ShowResultWindow();
        }
    }

    /// <summary>
    /// Counts up from 97% of the value over the given time, for example 970,000 to 1,000,000; it is
    /// ignored when there is no counter window or the value is not positive.
    /// </summary>
    private void SetJackpotValue(double _dValue, float _fTime = 60f)
    {
        if (m_JackpotWindow != null && _dValue > 0)
            m_JackpotWindow.SetValueInTime(_dValue * 0.97, _dValue, _fTime);
    }

    /// <summary>
    /// Hides the UI root while the message is open and passes ShowResultWindow as its continuation;
    /// if the pop-up cannot be created, it goes straight to the result.
    /// </summary>
    private void ShowJackpotWin(double _dValue)
    {
        GameObject _obj = PopUpMessageCtrl.ShowPopupMessageFromBundle(PopUpMessageCtrl.ToolPanelType.PURCHASE_GAME_JACKPOT_WIN_MESSAGE, null, true, false);
        if (_obj != null)
        {
            _obj.GetComponent<PurchaseJackpotWinMessage>().SetJackpotWinValue(_dValue, ShowResultWindow);
            ShowUIRoot(false);
        }
        else
        {
            ShowResultWindow();
        }
    }

    /// <summary>
    /// Normal mode swaps the board for the result panel and switches to result music; golden mode
    /// skips the panel and finishes the purchase.
    /// </summary>
    private void ShowResultWindow()
    {
        if (!m_isGoldenMario)
        {
            m_MarioUI.gameObject.SetActive(false);
            m_ResultUI.gameObject.SetActive(true);
            LittleMarioGameCtrlV2.ResultData data = m_isGoldenMario ? m_Ctrl.GoldenMarioResultData : m_Ctrl.NormalMarioResultData;
            m_ResultWindow.SetUI(data);
            PlayMusic((int)MusicEnum.Result, true);
        }
        else
        {
            GoldenMarioPurchaseFinish();
        }
    }
    //打開VipUpgradeMessage視窗->關掉後->GoldenMarioPurchaseFinish
    private void CloseVipUpgradeWindow(int _iIndex)
    {
        // Unsubscribes before finishing so that a later VIP upgrade callback does not run this
        // method again.
        VipUpgradeMessageWindow.s_VIPUpFinishCallback -= CloseVipUpgradeWindow;
        GoldenMarioPurchaseFinish();
    }

    /// <summary>
    /// Clears the golden data held on the purchased product, hands the product to
    /// PurchaseManager.PurchaseSuccess, then closes the window.
    /// </summary>
    private void GoldenMarioPurchaseFinish()
    {
        if (BuyCtrl.Instance.ObtainProductData != null)
        {
            BuyCtrl.Instance.ObtainProductData.m_GoldenMarioGameInitData = null;
            BuyCtrl.Instance.ObtainProductData.m_GoldenMarioGameResultData = null;
        }

        //動畫裡面會更新coin
        if(BuyCtrl.Instance.ObtainProductData != null)
            PurchaseManager.PurchaseSuccess(BuyCtrl.Instance.ObtainProductData, null);
        ClickXButton();
    }


    /// <summary>
    /// Repeated clicks do nothing once coins are credited. Normal mode closes after a 2 s delay,
    /// restarting any pending delay; golden mode closes at once.
    /// </summary>
    private void OnClickCollectBtn(double _dTotalWin)
    {
        if (m_isUpdateCoin)
            return;

        UpdateCoin(_dTotalWin);

        if (!m_isGoldenMario)
        {
            if (m_CloseDelayCor != null)
            {
                StopCoroutine(m_CloseDelayCor);
                m_CloseDelayCor = null;
            }
            m_CloseDelayCor = StartCoroutine(CloseDelay());
        }
        else
        {
            ClickXButton();
        }
    }

    private IEnumerator CloseDelay()
    {
        yield return new WaitForSeconds(2f);
        ClickXButton();
    }

    private void UpdateCoin(double _dTotalWin)
    {
        // The flag is set first so that OnDestroy will not credit the same winnings again. The
        // amount shown is truncated: 1234.9 displays as 1234.
        m_isUpdateCoin = true;
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.COLLECT_SUPER_BONUS, string.Empty, string.Empty, false);
        UserData.Instance.m_dCoinNum += _dTotalWin;
        SpecialBonusCtrl.Instance.ShowGetCoin((int)_dTotalWin);
    }

    /// <summary>
    /// Entry point for the buttons and for AutoPlay; _iGuessIndex is the guess choice and is used
    /// only in golden mode.
    /// </summary>
    public void ClickPlayBtn(int _iGuessIndex = 0)
    {
        if (m_isPlayed)
            return;

        if (!m_isGoldenMario)
            ClickNormalMarioPlay();
        else
            ClickGoldenMarioPlay(_iGuessIndex);
    }

    /// <summary>
    /// The round is marked as played and auto-play is cancelled before the request is sent, then
    /// the spin starts and its start time is recorded for RunLight.
    /// </summary>
    public void ClickNormalMarioPlay()
    {   
        m_isPlayed = true;
        if (m_AutoPlayCor != null)
        {
            StopCoroutine(m_AutoPlayCor);
            m_AutoPlayCor = null;
        }
        m_Ctrl.SendPlayMarioGame();
        SetPlayBtnEnable(false);
        m_LittleMarioTempoCtrl.Spin();
        m_fStartSpinTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// The golden spin does not start here; it waits for GetPurchaseResultData while the loading
    /// block covers the UI.
    /// </summary>
    private void ClickGoldenMarioPlay(int _iGuessIndex)
    {
        Debug.Log(_iGuessIndex);
        m_isPlayed = true;
        m_Ctrl.SendGoldenMarioMakeOrder(m_InitData.sFlashSaleID, m_InitData.sPayID, m_InitData.sProductID, m_InitData.sCurrencyID, m_InitData.dPrice, _iGuessIndex);
        SetPlayBtnEnable(false);
        ShowLoadingScreenBlock(true);
    }

    /// <summary>
    /// Returns the value of the first table entry whose sType exactly equals "jackpot", or 0 when
    /// there is no init data or no such entry.
    /// </summary>
    private double FindJackpotValue()
    {
        if (m_InitData != null)
        {
            for (int _iCnt = 0; _iCnt < m_InitData.InitTablePrizeDataAry.Length; _iCnt++)
            {
                if (m_InitData.InitTablePrizeDataAry[_iCnt].sType.Equals("jackpot"))
                {
                    return m_InitData.InitTablePrizeDataAry[_iCnt].dValue;
                }
            }
            return 0f;
        }
        else
        {
            return 0f;
        }
    }

    /// <summary>
    /// Maps the current language to a sprite suffix: Simplified Chinese gives _CHS, Traditional
    /// Chinese gives _CHT, JP gives _JA, and any other language gives _EN. The initial "_CHT" is
    /// always overwritten.
    /// </summary>
    public string GetMultLang
    {
        get
        {
            string _sTW = "_CHT";
            if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S)
            {
                _sTW = "_CHS";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
            {
                _sTW = "_CHT";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP)
            {
                _sTW = "_JA";
            }
            else
            {
                _sTW = "_EN";
            }
            return _sTW;
        }
    }

    private void BgmAction(bool _isStart)
    {
        if (OnGetLittleMarioBGMStart != null)
            OnGetLittleMarioBGMStart(_isStart);
    }
    //=====================================
    //------------聲音專屬-----------------
    public void PlaySound(int _iIndex, bool _isPlay, int _iNowBlockIndex)
    {
        if (_iIndex == (int)SoundEnum.StartSpeed)
        {
            m_MarioAudio.PlaySound(_iIndex, true);
            m_MarioAudio.PlayMusic((int)MusicEnum.Idle, true, 0.7f);
        }
        if (_iIndex == (int)SoundEnum.FullSpeed)
        {
            m_MarioAudio.PlaySound(_iIndex, true, true);
        }
        else if (_iIndex == (int)SoundEnum.PreWin)
        {
            m_MarioAudio.PlaySound(_iIndex, true);
            m_MarioAudio.PlaySound((int)SoundEnum.FullSpeed, false);
        }
        else if (_iIndex == (int)SoundEnum.WindowDecideWin)
        {
            string _sBlockType = m_BlockManager.GetBlockRewardType(_iNowBlockIndex);
            if (_sBlockType.Equals("jackpot"))
            {
                PlaySound((int)SoundEnum.BigWin, true, -1);
            }
            else if (_sBlockType.Equals("free_spin"))   
            {
                PlaySound((int)SoundEnum.MidWin, true, -1);
            }
            else if (_sBlockType.Equals("bag_item"))
            {
                PlaySound((int)SoundEnum.MidWin, true, -1);
            }
            else
            {
                PlaySound((int)SoundEnum.SmallWin, true, -1);
            }
        }
        else
        {
            if(_iIndex == (int)SoundEnum.MidWin && _iNowBlockIndex >= 0 && m_BlockManager.GetBlockRewardType(_iNowBlockIndex).Equals("jackpot"))
            {
                //手動抓值
                PlaySound((int)SoundEnum.BigWin, true, -1);
            }
            else
            {
                //一般中小獎盤
                m_MarioAudio.PlaySound(_iIndex, true);
            }
            m_MarioAudio.PlaySound((int)SoundEnum.FullSpeed, false);
        }
    }

    /// <summary>
    /// In golden mode only Idle is played; FreeSpin and Result requests are ignored.
    /// </summary>
    public void PlayMusic(int _iIndex, bool _isPlay)
    {
        if (m_isGoldenMario)
        {
            if (_iIndex == (int)MusicEnum.Idle)
            {
                m_MarioAudio.PlayMusic(_iIndex, _isPlay);
            }
        }
        else
        {
            m_MarioAudio.PlayMusic(_iIndex, _isPlay);
        }
    }
    //----黃金小瑪利獎盤的up to down動畫-------------
    private IEnumerator ShowBasicTypeUpAndDown()
    {
        yield return new WaitForSeconds(0.5f);
        for (int _iCnt = 0; _iCnt < m_BonusIconAry.Length; _iCnt++)
        {
            m_BonusIconAry[_iCnt].SetActive(true);
        }
        m_MarioAudio.PlaySound((int)SoundEnum.BonusIn, true);
        yield return new WaitForSeconds(1.1f);

        float _duration = 0f;
        WaitForEndOfFrame _wfeof = new WaitForEndOfFrame();
        while (_duration < 0.5f)
        {
            _duration += Time.deltaTime;
            m_BonusIconAry[0].transform.localPosition = Vector3.Lerp(Vector3.zero, new Vector3(60, 190), _duration / 0.5f);
            m_BonusIconAry[1].transform.localPosition = Vector3.Lerp(Vector3.zero, new Vector3(40, -315), _duration / 0.5f);
            m_BonusIconAry[0].transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.5f, _duration / 0.5f);
            m_BonusIconAry[1].transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.5f, _duration / 0.5f);

            yield return _wfeof;
        }

        if (m_GoldenMarioXBtn != null)
            m_GoldenMarioXBtn.gameObject.SetActive(true);
    }

    /// <summary>
    /// Null entries in the array are skipped.
    /// </summary>
    private void SetPlayBtnEnable(bool _isEnable)
    {
        if (m_PlayBtnAry != null)
        {
            for (int _iCnt = 0; _iCnt < m_PlayBtnAry.Length; _iCnt++)
            {
                if (m_PlayBtnAry[_iCnt] != null)
                    BaseFunc.SetButtonEnble(m_PlayBtnAry[_iCnt], _isEnable);
            }
        }
    }
}
