/*
 * Runs one daily-bonus dice roll from start to finish: it sets up the odds labels, gift boxes and
 * login-streak animation, waits for a click or a three-second auto-roll, then asks
 * DailyBonusVer2Ctrl for a result through an event. SicboBonus stores that result and starts
 * SicboShakeResult, which plays the dice and bonus-bar animations and then turns the skip button
 * into a collect button. CollectReward credits the coins and opens the next window: golden sicbo,
 * then gift, then VIP upgrade, otherwise close. m_bIsFinish decides whether the shared button
 * skips or collects. OnDisable unsubscribes handlers and credits coins that were never collected.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

//-----------------------------------
// DailyBonusMessageWindow
//-----------------------------------
public class DailyBonusVer2MessageWindow : PopUpMessageBase
{
    /// <summary>
    /// PlayDailyBonusBGM invokes this hook with its on flag. OnDisable resets it to null, so a
    /// listener has to register again for each window.
    /// </summary>
    public delegate void CloseLobbyBGM(bool _bIsOn);
    public static CloseLobbyBGM OnCloseLobbyBGM;

    /// <summary>
    /// Each value is cast to int and used as a sound index for m_AudioCtrlManager. NOT is -1, so
    /// MOVE1 is 0 and ROLL is 6. Inserting or reordering entries shifts every index after it.
    /// </summary>
    public enum AUDIO_SEQUENCE
    {
        NOT = -1,
        MOVE1,
        MOVE2,
        MOVE3,
        MOVEFLICKER1,
        MOVEFLICKER2,
        DICEBTNCLICK,
        ROLL,
        ROLLEND,
        READYHAND,
        PUSH,
        PUSH2,
        DICERULL,
        RESULT1,
        RESULT2,
        SUM,
        COUNT,
        COUNTEND1,
        COUNTEND2,
        COUNTEND3,
        COUNTEND4,
        WIN,
        BIGWIN,
        RESULT3,
        SHOWDICEBTN,
        FIREWORK,
        TOUCH
    }

    /// <summary>
    /// Pairs the server's gift JSON with a box size. m_Type comes from casting a gift-day value
    /// minus one, so SMALL (0) and BIG (1) also index m_GiftBoxPrefab. NON means no box was
    /// assigned.
    /// </summary>
    public class GiftData
    {
        public enum DailyBonusGiftType { SMALL, BIG, NON }
        public JSON[] m_GiftDataJsAry;
        public DailyBonusGiftType m_Type = DailyBonusGiftType.NON;
    }

    public class DailyBonusVer2InitData
    {
        public int m_iPointAward;
        public int m_iLoginComboDays;
        public int[] m_iGiftDays;
        public int[] m_iLoginComboOddsAry;
        public int[] m_iTripleBonusAry;
        public int[] m_iVIPBonusOddsAry;

        public int m_iVipPoint;
        public double m_dMaxAward;
        public string m_sFlashSaleID = string.Empty;
        public string m_sProductID = string.Empty;
        public string m_sPayID = string.Empty;
        public string m_sCurrencyID = string.Empty;
        /// <summary>
        /// Stays -1 until SetResaleData reads a price.
        /// </summary>
        public double m_dPrice = -1;

        public DailyBonusVer2InitData(int _iPointAward, int _iLoginComboDays, int[] _iGiftDays, int[] _iLoginComboOddsAry, int[] _iTripleBonusAry, int[] _iVIPBonusOddsAry)
        {
            m_iPointAward = _iPointAward;
            m_iLoginComboDays = _iLoginComboDays;
            m_iGiftDays = _iGiftDays;
            m_iLoginComboOddsAry = _iLoginComboOddsAry;
            m_iTripleBonusAry = _iTripleBonusAry;
            m_iVIPBonusOddsAry = _iVIPBonusOddsAry;
        }

        /// <summary>
        /// Reads the day config from the server keys. The resale fields keep their defaults until
        /// SetResaleData runs.
        /// </summary>
        public DailyBonusVer2InitData(JSON _DataJS)
        {
            m_iPointAward = _DataJS.ToInt("point_multiple");
            m_iLoginComboDays = _DataJS.ToInt("day_count");
            m_iGiftDays = _DataJS.ToArray<int>("extra_bonus");
            m_iLoginComboOddsAry = _DataJS.ToArray<int>("login_day_odds");
            m_iTripleBonusAry = _DataJS.ToArray<int>("special_award");
            m_iVIPBonusOddsAry = _DataJS.ToArray<int>("vip_bonus_odds");
        }

        /// <summary>
        /// Returns false on null JSON and leaves every resale field unchanged. Otherwise it
        /// overwrites all seven fields and returns true.
        /// </summary>
        public bool SetResaleData(JSON _DataJS)
        {
            if (_DataJS == null)
                return false;

            m_sFlashSaleID = _DataJS.ToString("flash_sale_id");
            m_sProductID = _DataJS.ToString("product_id");
            m_sPayID = _DataJS.ToString("pay_id");
            m_sCurrencyID = _DataJS.ToString("currency_id");
            m_iVipPoint = _DataJS.ToInt("vip_point");
            m_dMaxAward = _DataJS.ToDouble("max_award");
            m_dPrice = _DataJS.ToDouble("price");

            return true;
        }
    }

    /// <summary>
    /// Neither constructor sets the resale, VIP-upgrade or golden-sicbo fields, so they stay false
    /// or null unless they are assigned after construction.
    /// </summary>
    public class DailyBonusVer2GameResultData
    {
        public int m_iGetTotalCoin;
        public int m_iBasicAward;
        public int m_iVIPBonus;
        public int m_iLoginComboBonus;
        public int[] m_iDiceAry;
        public JSON[] m_GiftItemData;

        public bool m_isHaveResale;
        public DailyBonusVer2InitData m_ResaleInitData;

        public int m_iLoginComboDays;

        public bool m_isVipLevelUp;
        public VIPInfo m_NowVipInfo, m_NextVipInfo;

        public JSON m_GoldenSicboInitData;

        /// <summary>
        /// Unlike the JSON constructor, this one leaves m_iLoginComboDays at 0.
        /// </summary>
        public DailyBonusVer2GameResultData(int _iBasicAward, int _iLoginComboBonus, int _iVIPBonus, int _iGetTotalCoin, int[] _iDiceAry, JSON[] _GiftItemJs)
        {
            m_iBasicAward = _iBasicAward;
            m_iLoginComboBonus = _iLoginComboBonus;
            m_iVIPBonus = _iVIPBonus;
            m_iGetTotalCoin = _iGetTotalCoin;
            m_iDiceAry = _iDiceAry;
            m_GiftItemData = _GiftItemJs;
        }

        public DailyBonusVer2GameResultData(JSON _DataJS)
        {
            m_iBasicAward = _DataJS.ToInt("basic_award");
            m_iLoginComboBonus = _DataJS.ToInt("login_bonus");
            m_iVIPBonus = _DataJS.ToInt("vip_level_bonus");
            m_iGetTotalCoin = _DataJS.ToInt("total_award");
            m_iDiceAry = _DataJS.ToArray<int>("sicbo_result");
            m_GiftItemData = _DataJS.ToArray<JSON>("extra_bonus");
            m_iLoginComboDays = _DataJS.ToInt("day_count");
        }
    }

    /// <summary>
    /// Compared with Random.Range(1, 11), which yields 1 to 10, so a triple plays the push
    /// animation when the roll is 7 or less: 7 chances in 10.
    /// </summary>
    public const int c_iTripleIsPushAnimationWeight = 7;
    private int m_iReadyHandDiceIndex = 0;
    /// <summary>
    /// Dice values in display order. For a ready hand this is the host's re-sequenced array;
    /// otherwise it is the raw server result.
    /// </summary>
    private int[] m_FixiDiceAry = null;
    /// <summary>
    /// Set in CollectReward before UpdateCoin, so OnDisable does not credit the same coins a second
    /// time.
    /// </summary>
    private bool m_IsCollectCoin = false;
    private bool m_bIsReadyHand = false;
    private bool m_bIsTriple = false;
    private bool m_bIsPushAnimation = false;
    /// <summary>
    /// Makes the dice button one-shot and tells the auto-roll in DailyBonusDiceState to stand down
    /// after a manual click.
    /// </summary>
    private bool m_bIsClickDiceBtn = false;
    private bool m_bIsClickGoldDiceBtn = false;

    /// <summary>
    /// Enabling this tween is how ShrinkWindow plays the shrink; nothing else starts it here.
    /// </summary>
    public TweenScale m_WindowTweenScal;
    public MultLangBehaviour m_BaseAwardMultLang;//唯一照舊的部分

    [Header("豹子的particle")]
    public ParticleSystem m_BigWinPaper1ParticSys;
    public ParticleSystem m_BigWinPaper2ParticSys;
    public ParticleSystem m_BigWinPaper3ParticSys;
    public GameObject m_BigWinPaperParticParentGobj;

    [Header("=============")]
    public GameObject m_CoinFlyBegin;
    /// <summary>
    /// Set once the golden window launches. OnDisable then skips stopping the music and skips the
    /// init-data callback.
    /// </summary>
    bool m_isPopUpGoldenSicbo = false;

    public AudioCtrlManager m_AudioCtrlManager;
    [Header("上方的連續登入動畫")]
    public DailyBonusVer2LoginCombo m_DailyBonusVer2LoginCombo;

    [Header("底下的Bar")]
    public DailyBonusVer2BottomBar m_DailyBonusVer2BottomBar;

    [Header("骰子相關的控制")]
    public DailyBonusVer2DiceHost m_DailyBonusVer2DiceHost;

    //是否結束動畫
    private bool m_bIsFinish = false;

    private DailyBonusVer2InitData m_DailyBonusVer2InitData;
    private DailyBonusVer2GameResultData m_DailyBonusVer2GameResultData;

    [Header("GiftBox")]
    [SerializeField]
    private GameObject[] m_GiftBoxPrefab;
    [SerializeField]
    private Vector3 m_v3GiftInitPosition;
    [SerializeField]
    private float m_fIntervalX;
    [SerializeField]
    private float m_fIntervalY;

    /// <summary>
    /// Today's slot in the seven-day row, clamped to 0 through 6 by SetGiftPosition.
    /// </summary>
    private int m_iLoginIndex = 0;

    [Header("Tip")]
    [SerializeField]
    private GameObject m_TipRootGobj;
    [SerializeField]
    private TweenScale m_TipSevenTween;
    [SerializeField]
    private TweenScale m_TipOtherTween;
    /// <summary>
    /// Indexed by m_iShowTipIndex, which reaches 6, so it needs seven entries.
    /// </summary>
    [SerializeField]
    private float[] m_fTipPositionAry;
    /// <summary>
    /// Stays -1 until SetGiftPosition finds a gift day that should carry the tip.
    /// </summary>
    private int m_iShowTipIndex = -1;

    /// <summary>
    /// Gift boxes created by SetGiftPosition. They are destroyed and cleared before each rebuild
    /// and in ResetValue.
    /// </summary>
    public List<Transform> m_NeedToDestoryObjTfList = new List<Transform>();
    [Header("一般版UI")]
    public Transform m_RewardTextContentTf, m_RollTheNomalDiceBtnTf;

    [Header("Reset Obj")]
    public Transform[] m_ResetParticleTfAry;

    #region goldType
    [Header("黃金版UI")]
    [SerializeField]
    private MultiUIWidgetAlphaChange m_UIChanger;
    [SerializeField]
    private Transform m_TitleBarArrowEffect;
    [SerializeField]
    private Transform m_GoldRewardTipTf;
    [SerializeField]
    private MultLangBehaviour m_GoldRewardTipMultLang;
    [SerializeField]
    public Transform m_RollTheGoldDiceBtnTf;
    [SerializeField]
    public UILabel m_GoldDicePriceLabel;
    [SerializeField]
    public UILabel m_GoldDiceVipLabel;
    [SerializeField]
    public TweenScale m_GoldDiceGotoSevenDayTip;
    [SerializeField]
    public TweenScale m_GoldDiceRegetGiftTip;
    [SerializeField]
    private Transform m_XButtonTf;

    private bool m_isGoldType = false;
    private bool m_isRecovery = false;
    #endregion

    /// <summary>
    /// Sent with the roll request and replaced by "0" when empty.
    /// </summary>
    private string m_sSetDiceReadyHandIndex = string.Empty;

    /// <summary>
    /// Once set, it is never cleared in this class, so only the first qualifying gift day chooses
    /// the tip index.
    /// </summary>
    private bool m_bShowTip = false;

    /// <summary>
    /// 一開始就先檢查該漏斗的GameObject狀態 (連續一周 & Free禮物盒開啟)
    /// </summary>
    private DailyBonusVer2GiftCtrl m_GetGiftBox;

    /// <summary>
    /// Both coroutine handles are stopped in OnDestroy.
    /// </summary>
    private Coroutine m_ShowGiftOpen = null;

    private Coroutine m_DiceStateCoroutine = null;

    private List<GiftData> m_GiftDataList = new List<GiftData>();

    /// <summary>
    /// Today's box while its contents are still unknown. When the result arrives it receives the
    /// gift JSON, moves into m_GiftDataList and is set back to null.
    /// </summary>
    private GiftData m_SingleGiftData;

    /// <summary>
    /// The label's original text, cached once and reused as a format template.
    /// </summary>
    private string m_sBaseAwardLabelOriginText = string.Empty;

    //============================================
    // 開始時Logo浮動與黑幕處理
    //============================================
    private void Start()
    {
        // A popup created while a scene is loading is destroyed before any setup runs.
        if (LoadSceneManager.Instance.NowState == SceneState.Loading)
        {
            PopUpMessageCtrl.DestroyPopUpMessageMult(gameObject);
            return;
        }

        SortPanelDepth();
        ShowBlackScreenBlock(true);

        // Blocks the shared skip/collect button until SicboShakeResult has stored a result and
        // unblocks it.
        m_DailyBonusVer2BottomBar.SetCollectAndSkipBtnBlock(false, MultLang.GetText(Txt.DAILY_BONUS_VER2_SKIP_RESULT_TXT), false);
    }

    /// <summary>
    /// Continues only for the normal type with init data, and takes its data from
    /// DailyBonusVer2Ctrl.Instance. Any other call closes the window at once.
    /// </summary>
    public void InitUI(DailyBonusVer2InitData _InitData, DailyBonusVer2GameResultData _ResaultData, bool _isGoldType, bool _isRecovery = false)
    {
        if (_InitData != null && !_isGoldType)
        {
            InitDailyBouns(DailyBonusVer2Ctrl.Instance.m_DailyBonusVer2InitData, false);
        }
        else
            CloseWindow();
    }

    /// <summary>
    /// Stops the gift-open and dice-state coroutines so neither keeps running on a destroyed
    /// window.
    /// </summary>
    private void OnDestroy()
    {
        if (m_ShowGiftOpen != null)
            StopCoroutine(m_ShowGiftOpen);

        if (m_DiceStateCoroutine != null)
            StopCoroutine(m_DiceStateCoroutine);
    }

    private void InitDailyBouns(DailyBonusVer2InitData _Data, bool _isGoldType)
    {
        m_DailyBonusVer2InitData = _Data;
        m_isGoldType = _isGoldType;

        // Music track 0 is the normal theme and track 1 the gold theme.
        PlayDailyBonusBGM(true, _isGoldType);

        m_DailyBonusVer2BottomBar.UpdateTipWindowMultLang(m_DailyBonusVer2InitData.m_iVIPBonusOddsAry);

        //骰子的Odds與連續一周的Odds更新
        m_DailyBonusVer2DiceHost.InitTripleOddsTextLabel(m_DailyBonusVer2InitData.m_iTripleBonusAry);
        m_DailyBonusVer2LoginCombo.UpdateLoginComboOdds(m_DailyBonusVer2InitData.m_iLoginComboOddsAry);

        // In gold mode the point award comes from the result's resale data, so
        // m_DailyBonusVer2GameResultData and its m_ResaleInitData must already be set.
        int _iAddition = m_isGoldType == true ? m_DailyBonusVer2GameResultData.m_ResaleInitData.m_iPointAward :
                                                m_DailyBonusVer2InitData.m_iPointAward;
        UpdateBaseAwardTipText(_iAddition);
        if (m_isGoldType == false)
        {
            SetGiftPosition(true);
            // Above seven days the head animation starts at the current count; otherwise it starts
            // one day back. Day 3 animates from 2 to 3, while day 9 passes 9 for both values.
            int _iLoginComboDays = m_DailyBonusVer2InitData.m_iLoginComboDays > 7 ? m_DailyBonusVer2InitData.m_iLoginComboDays :
                                   m_DailyBonusVer2InitData.m_iLoginComboDays - 1;
            m_DailyBonusVer2LoginCombo.PlayDailyBonusGodHead(_iLoginComboDays, m_DailyBonusVer2InitData.m_iLoginComboDays, HeadDisplayOver);
        }
        else
        {
            // Gold mode skips the head animation and goes straight on.
            HeadDisplayOver();
        }
    }

    /// <summary>
    /// Rebuilds the seven-day row of gift boxes from today onward, records today's box for opening
    /// when _isOpenGift is set, and picks where the gift tip points.
    /// </summary>
    private void SetGiftPosition(bool _isOpenGift)
    {
        for (int i = 0; i < m_NeedToDestoryObjTfList.Count; ++i)
        {
            if (m_NeedToDestoryObjTfList[i] != null)
                Destroy(m_NeedToDestoryObjTfList[i].gameObject);
        }
        m_NeedToDestoryObjTfList.Clear();

        // The normal type counts from the init data and the gold type from the result. Day 1 gives
        // 0, and day 10 gives 9, which the clamp turns into 6.
        m_iLoginIndex = (!m_isGoldType) ? m_DailyBonusVer2InitData.m_iLoginComboDays - 1 : m_DailyBonusVer2GameResultData.m_iLoginComboDays - 1;

        if (m_iLoginIndex < 0)
            m_iLoginIndex = 0;
        else if (m_iLoginIndex > 6)
            m_iLoginIndex = 6;

        // Starting at today means past days get no box.
        for (int i = m_iLoginIndex; i < m_DailyBonusVer2InitData.m_iGiftDays.Length; ++i)
        {
            // A gift-day value of 1 maps to the small box and 2 to the big one. Any other value,
            // including 0, creates nothing.
            int j = m_DailyBonusVer2InitData.m_iGiftDays[i] - 1;

            if (j == 0 || j == 1)//小 or 大 gift
            {
                // On day seven the tip points at slot 6. Otherwise it points at the first gift
                // after today. With index 2 and gift days [0,0,1,0,2,0,0], slot 2 is today and is
                // passed over, so the tip goes to slot 4.
                if (m_bShowTip == false)
                {
                    if (m_iLoginIndex == 6)
                    {
                        m_bShowTip = true;
                        m_iShowTipIndex = 6;
                    }
                    else if (i != m_iLoginIndex)
                    {
                        m_bShowTip = true;
                        m_iShowTipIndex = i;
                    }
                }

                GameObject _GiftGobj = Instantiate(m_GiftBoxPrefab[j], m_DailyBonusVer2LoginCombo.transform);
                _GiftGobj.transform.localScale = Vector3.one;
                // Boxes step right by m_fIntervalX per day, and odd days are raised by
                // m_fIntervalY. Slot 3 sits at x + 3 * intervalX and y + intervalY.
                _GiftGobj.transform.localPosition = new Vector3(m_v3GiftInitPosition.x + (i * m_fIntervalX),
                                                                                    m_v3GiftInitPosition.y + ((i % 2) * (m_fIntervalY)), 0f);
                _GiftGobj.SetActive(true);

                m_NeedToDestoryObjTfList.Add(_GiftGobj.transform);
                // Only today's box is kept for opening, and its type is copied from j.
                if (m_iLoginIndex == i && _isOpenGift)
                {
                    m_SingleGiftData = new GiftData();
                    m_GetGiftBox = _GiftGobj.GetComponent<DailyBonusVer2GiftCtrl>();
                    m_SingleGiftData.m_Type = (GiftData.DailyBonusGiftType)j;
                }
            }
        }
    }
    //一切動畫的操作

    /// <summary>
    /// 登入動畫演完送出後做事情的，NewDailyBonusLobbyButton
    /// </summary>
    private void HeadDisplayOver()
    {
        // The box reference is cleared after OpenGift, so any later call goes straight to the dice
        // state. When no box exists, the dice state starts without waiting for an opening.
        if (m_GetGiftBox != null && !m_isGoldType)
        {
            m_GetGiftBox.OpenGift(ShowGiftOpenFinished);
            m_GetGiftBox = null;
        }
        else
            m_DiceStateCoroutine = StartCoroutine(DailyBonusDiceState());
    }
    /// <summary>
    /// 連續進來且有禮物的禮盒，打開後開始骰子的處理
    /// </summary>
    private void ShowGiftOpenFinished()
    {
        m_DiceStateCoroutine = StartCoroutine(DailyBonusDiceState());
    }

    /// <summary>
    /// 有獲得禮物->popup禮物視窗->升級視窗
    /// 無獲得禮物->升級視窗
    /// </summary>
    private void PopupGiftWindow()
    {
        // The gift window is given m_GiftDataList, not the raw item array. It starts at scale
        // zero, and closing it leads on to the VIP upgrade check.
        if (m_DailyBonusVer2GameResultData.m_GiftItemData != null && m_DailyBonusVer2GameResultData.m_GiftItemData.Length > 0)
        {
            GameObject _GiftGobj = PopUpMessageCtrl.ShowPopupMessageFromBundle(PopUpMessageCtrl.ToolPanelType.DAILY_BONUS_GIFT_WINDOW);
            _GiftGobj.transform.localScale = Vector3.zero;

            _GiftGobj.GetComponent<DailyBonusVer2GiftWindow>().InitUI(m_GiftDataList, CloseGiftWindow);
        }
        else
            PopupVipUpgradeWindow();
    }

    private void CloseGiftWindow()
    {
        PopupVipUpgradeWindow();
    }

    private void PopupVipUpgradeWindow()
    {
        if (m_DailyBonusVer2GameResultData.m_isVipLevelUp)
        {
            // The handler is subscribed before the window is shown. CloseVipUpgradeWindow and
            // OnDisable both remove it.
            VipUpgradeMessageWindow.s_ShowCallback += CloseVipUpgradeWindow;

            VIPInfo[] _VIPInfoAry = new VIPInfo[2];
            _VIPInfoAry[0] = m_DailyBonusVer2GameResultData.m_NowVipInfo;
            _VIPInfoAry[1] = m_DailyBonusVer2GameResultData.m_NextVipInfo;

            VipUpgradeMessageWindow.TYPE _eType = VipUpgradeMessageWindow.TYPE.REWARD;

            PopUpMessageCtrl.ShowVIPUpMessage(PopUpMessageCtrl.ToolPanelType.VIP_UPGRADE_MESSAGE, _VIPInfoAry, _eType);
        }
        else
            CloseWindow();
    }

    private void CloseVipUpgradeWindow(bool _isPopup)
    {
        VipUpgradeMessageWindow.s_ShowCallback -= CloseVipUpgradeWindow;
        CloseWindow();
    }

    //骰子初始化等待時間
    public IEnumerator DailyBonusDiceState()
    {
        // Waits one frame before touching the dice button.
        yield return new WaitForEndOfFrame();

        if (!m_isRecovery)
        {
            //等待動畫結束，但要讓骰子按鈕出來!!
            m_DailyBonusVer2LoginCombo.SetDiceBtnActive(true);
            //自動擲骰子
            //如果popup有彈出來的話，依然不會執行自動擲骰子
            if (PopUpMessageCtrl.PopUpMessageObjListCount == 1)
            {
                yield return new WaitForSeconds(3f);
                //如果玩家手賤幫忙點下去了，那這就不做了
                if (m_bIsClickDiceBtn == false)
                {
                    OnClickDiceShakeBtn();
                }
            }

        }
    }

    //取得後端的Data
    private void SicboBonus(int _iId)
    {
        // Handler for the controller's roll response; 0 means success. Any other code shows an
        // error popup.
        if (_iId == 0)
        {
            m_DailyBonusVer2GameResultData = DailyBonusVer2Ctrl.Instance.m_DailyBonusVer2GameResultData;
            if (m_DailyBonusVer2GameResultData != null)
            {
                // In the normal flow this is where today's box receives its contents. In gold mode
                // the box is only created later by LoginComboAnimationGoldType, so
                // SicboShakeResultGoldType attaches the contents there.
                if (m_SingleGiftData != null &&
                    m_DailyBonusVer2GameResultData.m_GiftItemData != null)
                {
                    m_SingleGiftData.m_GiftDataJsAry = m_DailyBonusVer2GameResultData.m_GiftItemData;
                    m_GiftDataList.Add(m_SingleGiftData);
                    m_SingleGiftData = null;
                }

                if (m_isGoldType == false)
                {
                    m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.ROLL, true, true);
                    m_DailyBonusVer2DiceHost.SetDiceAndGODAnimatorTrigger(DailyBonusVer2DiceHost.DICE_ANIMATIONE_STATE.SHAKE, DailyBonusVer2DiceHost.GOD_ANIMATION_STATE.RunDice);
                    m_DailyBonusVer2DiceHost.RandomShowDiceTexture();
                    StartCoroutine(SicboShakeResult());
                }
                else
                {
                    LoginComboAnimationGoldType();
                }
            }
            else
            {
                // A success code without result data closes the window.
                CloseWindow();
            }
        }
        else
        {
            // Code 700 has its own text. Any other code shows a generic error with the code and
            // user id, and the popup is given this object and the CloseWindow method name.
            GameObject _ErrorCodeGobj = PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _iId == 700 ? MultLang.GetText(Txt.ERROR_DAILY_BONUS_VER2_EREEORCODE_700) :
                                                                                 MultLang.GetText(Txt.ERROR_UNEXPECTED) + "\n ErrorCode:" + _iId +
                                                                                 "\n UserId:" + UserData.Instance.m_sArkID, gameObject, "CloseWindow", false, true);

            _ErrorCodeGobj.transform.localPosition = new Vector3(0f, 0f, -450f);
        }
    }

    private void LoginComboAnimationGoldType()
    {
        // Gold mode builds the gift row only now, from the result's streak, and then animates the
        // head from the init streak to the result streak before rolling.
        SetGiftPosition(true);
        int _iLoginComboDays = m_DailyBonusVer2InitData.m_iLoginComboDays > 7 ? m_DailyBonusVer2InitData.m_iLoginComboDays :
                                   m_DailyBonusVer2InitData.m_iLoginComboDays - 1;
        m_DailyBonusVer2LoginCombo.PlayDailyBonusGodHead(m_DailyBonusVer2InitData.m_iLoginComboDays, m_DailyBonusVer2GameResultData.m_iLoginComboDays, SicboShakeResultGoldType);
    }

    private void SicboShakeResultGoldType()
    {
        m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.ROLL, true, true);
        m_DailyBonusVer2DiceHost.SetDiceAndGODAnimatorTrigger(DailyBonusVer2DiceHost.DICE_ANIMATIONE_STATE.SHAKE, DailyBonusVer2DiceHost.GOD_ANIMATION_STATE.RunDice);
        m_DailyBonusVer2DiceHost.RandomShowDiceTexture();

        // Runs after SetGiftPosition has created the gold-mode m_SingleGiftData, so today's gold
        // box receives its contents here.
        if (m_SingleGiftData != null &&
                    m_DailyBonusVer2GameResultData.m_GiftItemData != null)
        {
            m_SingleGiftData.m_GiftDataJsAry = m_DailyBonusVer2GameResultData.m_GiftItemData;
            m_GiftDataList.Add(m_SingleGiftData);
            m_SingleGiftData = null;
        }

        StartCoroutine(SicboShakeResult());
    }

    ///<summary>
    ///骰子Final動畫，和處理最低下的方框的control
    ///</summary>
    private IEnumerator SicboShakeResult()
    {
        // The gold box opens only after the result is known, followed by a 1.5-second pause.
        if (m_isGoldType == true && m_GetGiftBox != null)
        {
            m_GetGiftBox.OpenGift(null);
            yield return new WaitForSeconds(1.5f);
        }

        // Classifies the result before any animation: ready hand, triple, and which die the
        // ready-hand animation holds back.
        m_bIsReadyHand = m_DailyBonusVer2DiceHost.IsReadyHand(m_DailyBonusVer2GameResultData.m_iDiceAry);
        m_bIsTriple = m_DailyBonusVer2DiceHost.Isleopard(m_DailyBonusVer2GameResultData.m_iDiceAry);
        m_iReadyHandDiceIndex = m_DailyBonusVer2DiceHost.ReadyHandDiceIndex(m_DailyBonusVer2GameResultData.m_iDiceAry);
        m_DailyBonusVer2DiceHost.SetDiceTextureOffset(m_DailyBonusVer2GameResultData.m_iDiceAry);

        // The bottom bar is filled with the award breakdown now and revealed later by
        // PlayShowBonusUITextAndEffect.
        m_DailyBonusVer2BottomBar.UpdateBonusUILabeText(m_DailyBonusVer2GameResultData.m_iBasicAward,
                        m_DailyBonusVer2GameResultData.m_iLoginComboBonus, m_DailyBonusVer2GameResultData.m_iVIPBonus, m_DailyBonusVer2GameResultData.m_iGetTotalCoin);
        m_DailyBonusVer2BottomBar.SetCollectAndSkipBtnBlock(true, MultLang.GetText(Txt.DAILY_BONUS_VER2_SKIP_RESULT_TXT), false);

        yield return new WaitForSeconds(1f);

        if (m_bIsReadyHand)
        {
            if (m_bIsTriple)
            {
                //豹子的時候上下位置會隨機，兩邊數字隨機，但中間一定必須豹子(並不是必須豹子，只剩中間骰子安全)
                m_iReadyHandDiceIndex = Random.Range(1, 4);

                //這邊的搖動跟產生數字必須同步
                //豹子有70%會做Keep骰子dotween
                m_bIsPushAnimation = (Random.Range(1, 11) <= c_iTripleIsPushAnimationWeight) ? true : false;
            }
            else
            {
                // Yields 0 or 1, so a non-triple ready hand pushes half the time.
                m_bIsPushAnimation = Random.Range(0, 2) == 1 ? true : false;
            }

            m_DailyBonusVer2DiceHost.SetDiceAnimatorIdPush(m_bIsPushAnimation);
            m_DailyBonusVer2DiceHost.SetDiceAnimatorStopType(m_iReadyHandDiceIndex);

            m_FixiDiceAry = m_DailyBonusVer2DiceHost.SequenceiDiceArray(m_DailyBonusVer2GameResultData.m_iDiceAry);
            m_DailyBonusVer2DiceHost.ShowSicboReadyHandResult(m_bIsPushAnimation, m_iReadyHandDiceIndex);
        }
        else
        {
            // Stop type 0 stops the dice without the ready-hand hold-back.
            m_DailyBonusVer2DiceHost.SetDiceAnimatorStopType(0);
            m_DailyBonusVer2DiceHost.SetDiceAndGODAnimatorTrigger(DailyBonusVer2DiceHost.DICE_ANIMATIONE_STATE.RESULT, DailyBonusVer2DiceHost.GOD_ANIMATION_STATE.RunDice);
            m_FixiDiceAry = m_DailyBonusVer2GameResultData.m_iDiceAry;
        }

        // Polls every 0.1 seconds until the dice animator leaves SHAKE.
        while (m_DailyBonusVer2DiceHost.IsDiceAnimatorState("SHAKE"))
        {
            yield return new WaitForSeconds(0.1f);
        }

        // The ready-hand branch leaves the roll loop playing here; only a plain result stops it
        // and plays the roll-end sound.
        if (m_bIsReadyHand == false)
        {
            m_AudioCtrlManager.PauseSound((int)AUDIO_SEQUENCE.ROLL);
            m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.ROLLEND, true);
        }
        m_DailyBonusVer2DiceHost.SetGODAnimatorTrigger(DailyBonusVer2DiceHost.GOD_ANIMATION_STATE.RunIdle);
        // The delays depend on which die is held and on whether the push plays, so the UI reveal
        // matches the dice animation.
        float[] _fSicboResultDelayTimeAry = m_DailyBonusVer2DiceHost.SicboAnimationDealyTime(m_iReadyHandDiceIndex, m_bIsPushAnimation).m_fSicboUIResultDelayTimeAry;
        string _DiceTotalPoint = m_DailyBonusVer2DiceHost.ReturnIntgerAryTotalPoint(m_FixiDiceAry).ToString();
        //播放UI的骰子的結果，並把Tween的Function都傳過去。
        m_DailyBonusVer2DiceHost.SicboUIAndBonusUIResult(_fSicboResultDelayTimeAry, m_FixiDiceAry);

        m_DailyBonusVer2BottomBar.SetDiceTotalPointUILabel(_DiceTotalPoint);

        // Waits until the host reports all three dice stopped before playing the result effects
        // and sounds.
        while (m_DailyBonusVer2DiceHost.m_iDiceStopQuantity < 3)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (m_bIsTriple)
        {
            m_DailyBonusVer2DiceHost.TripleEffect(true);
            SetBigWinEffectActive(true);
        }

        if (m_bIsReadyHand)
        {
            m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.RESULT2, true);
        }
        else
        {
            m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.RESULT1, true);
        }

        //下面UIbox Mecanism
        yield return new WaitForSeconds(1.0f);
        m_DailyBonusVer2BottomBar.PlayShowBonusUITextAndEffect();

        // Gives the bonus-bar effect six seconds before the button turns into collect.
        yield return new WaitForSeconds(6f);

        //skip和collect就解開
        m_bIsFinish = true;
        m_DailyBonusVer2BottomBar.SetCollectAndSkipBtnBlock(true, MultLang.GetText(Txt.DAILY_BONUS_VER2_COLLECT), true);

        // The gift tip is shown only for the normal type.
        GiftTipShow(m_isGoldType == false);


        yield return new WaitForSeconds(0.5f);
        m_DailyBonusVer2DiceHost.SetGODAnimatorTrigger(DailyBonusVer2DiceHost.GOD_ANIMATION_STATE.Happy);

        if (m_bIsTriple == true)
        {
            m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.BIGWIN, true);
            m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.FIREWORK, true, true);
        }
        else
        {
            m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.WIN, true);
        }
    }

    ///<summary>
    ///掷骰子按钮
    ///按完后Btn消失
    ///</summary>
    public void OnClickDiceShakeBtn()
    {
        // One-shot guard. The auto-roll in DailyBonusDiceState also calls this method, so a manual
        // click and the auto-roll never both send.
        if (m_bIsClickDiceBtn == false)
        {
            m_bIsClickDiceBtn = true;
            m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.DICEBTNCLICK, true);
            m_DailyBonusVer2LoginCombo.SetDiceBtnActive(false);

            // Subscribed before the request is sent so the response is handled. OnDisable removes
            // the handler.
            DailyBonusVer2Ctrl.Instance.OnGetDailyPlaySicboData += SicboBonus;

            if (string.IsNullOrEmpty(m_sSetDiceReadyHandIndex))
            {
                m_sSetDiceReadyHandIndex = "0";
            }

            DailyBonusVer2Ctrl.Instance.SendPlaySicboDataCmd(m_sSetDiceReadyHandIndex);
        }
    }

    ///<summary>
    ///Collect的钥匙
    ///</summary>
    public void OnClickCollectBtn()
    {
        // Before the animation finishes the button skips; afterwards it collects and blocks itself
        // so it cannot collect twice.
        if (m_bIsFinish)
        {
            m_DailyBonusVer2BottomBar.SetCollectAndSkipBtnBlock(false, MultLang.GetText(Txt.DAILY_BONUS_VER2_COLLECT), true);
            StartCoroutine(CollectReward());
        }
        else
        {
            SkipProcess();
        }
    }

    ///<summary>
    ///取回金钱并进行结束化
    ///</summary>
    private IEnumerator CollectReward()
    {
        if (m_bIsTriple)
        {
            // Stops the big-win loops and fades the firework sound out over 2 seconds.
            SetBigWinEffectActive(false);
            m_AudioCtrlManager.FadeOutSound((int)AUDIO_SEQUENCE.FIREWORK, 2f);
        }

        // Marked before crediting so that the OnDisable fired by closing does not add the coins
        // again.
        m_IsCollectCoin = true;
        PlayCoinFly();
        UpdateCoin();

        // Four seconds for the coin flight, then the effects close and the window shrinks for 0.5
        // seconds.
        yield return new WaitForSeconds(4f);

        if (m_bIsTriple)
        {
            m_DailyBonusVer2DiceHost.TripleEffect(false);
        }
        m_DailyBonusVer2BottomBar.CloseDiceTotalPointEffect();

        yield return new WaitForSeconds(0.1f);

        ShrinkWindow();

        yield return new WaitForSeconds(0.5f);

        // Order of follow-ups: the golden sicbo window first, then the gift window, otherwise
        // close. PopUpGoldenSicbo clears the golden data, so the OnDisable that follows does not
        // open it a second time.
        if (m_DailyBonusVer2GameResultData.m_GoldenSicboInitData != null)
        {
            PopUpGoldenSicbo();
            CloseWindow();
        }
        else if (CheckGetGift())
        {
            PopupGiftWindow();
        }
        else
        {
            CloseWindow();
        }
    }

    private bool CheckGetGift()
    {
        // Any nonzero gift-day value counts as a gift here, though SetGiftPosition creates boxes
        // only for values 1 and 2.
        if (m_iLoginIndex < m_DailyBonusVer2InitData.m_iGiftDays.Length && m_DailyBonusVer2InitData.m_iGiftDays[m_iLoginIndex] != 0)
        {
            return true;
        }

        return false;
    }

    public void ClickXXBtn()
    {
        StartCoroutine(CloseWindowByXBtn());
    }

    private IEnumerator CloseWindowByXBtn()
    {
        // The X button can be pressed before any result exists, so every step checks the result
        // for null. The window shrinks only when there is no resale.
        if (m_DailyBonusVer2GameResultData != null && m_DailyBonusVer2GameResultData.m_isHaveResale == false)
        {
            ShrinkWindow();
        }
        yield return new WaitForSeconds(0.5f);

        if (m_DailyBonusVer2GameResultData != null && m_DailyBonusVer2GameResultData.m_GoldenSicboInitData != null)
        {
            PopUpGoldenSicbo();
            CloseWindow();
        }
        else if (m_DailyBonusVer2GameResultData != null && CheckGetGift())
        {
            PopupGiftWindow();
        }
        else
        {
            CloseWindow();
        }
    }

    ///<summary>
    ///视窗震动，目前没用到
    ///</summary>
    public void ShakeWindow(float _fValue, float _Time, float _DelayTime = 0, float _fUpdateTime = 0.1f)
    {
        StartCoroutine(ShakeWindow_Sub(_fValue, _Time, _DelayTime, _fUpdateTime));
    }

    private IEnumerator ShakeWindow_Sub(float _fValue, float _Time, float _DelayTime, float _fUpdateTime)
    {
        yield return new WaitForSeconds(_DelayTime);
        // Keeps moving the window to a random point inside a sphere of radius _fValue every
        // _fUpdateTime seconds for _Time seconds, then puts it back at the origin.
        float _fStartTimer = Time.time + _Time;
        while (_fStartTimer > Time.time)
        {
            transform.localPosition = Random.insideUnitSphere * _fValue;
            yield return new WaitForSeconds(_fUpdateTime);
        }
        transform.localPosition = Vector3.zero;
    }

    ///<summary>
    ///视窗缩小
    ///</summary>
    public void ShrinkWindow()
    {
        m_WindowTweenScal.enabled = true;
    }

    ///<summary>
    ///视窗关闭
    ///</summary>
    void CloseWindow()
    {
        // Closing goes through the base class's ClickXButton with no argument.
        ClickXButton(null);
    }

    public void PlayDailyBonusBGM(bool _bIsOn, bool _isGoldType = false)
    {
        //是Lobby的話關掉背景音樂
        if (OnCloseLobbyBGM != null)
            OnCloseLobbyBGM(_bIsOn);

        m_AudioCtrlManager.PlayMusic(_isGoldType ? 1 : 0, _bIsOn, true);
    }

    public void UpdateBaseAwardTipText(int _iAddtion)
    {
        // The first call caches the label's original text as a format template, so later calls
        // format from that template rather than from already-filled text. With N0, 12000 becomes
        // "12,000" in a culture that groups with commas.
        if (string.IsNullOrEmpty(m_sBaseAwardLabelOriginText))
        {
            m_sBaseAwardLabelOriginText = m_BaseAwardMultLang.FindLabel("base_award_label").text;
        }
        m_BaseAwardMultLang.SetLabelString("base_award_label", string.Format(m_sBaseAwardLabelOriginText, _iAddtion.ToString("N0")));
    }

    ///<summary>
    ///关闭豹子时的背景闪烁效果
    ///原因不明 不能关闭豹子预制件  只能关iParticle
    ///</summary>
    public void SetBigWinEffectActive(bool _bIsActive)
    {
        // Turning the effect on activates the parent object. Turning it off only clears looping,
        // so each particle system finishes its current cycle and stops.
        if (_bIsActive == true)
        {
            m_BigWinPaperParticParentGobj.SetActive(true);
        }
        else
        {
            m_BigWinPaper1ParticSys.loop = false;
            m_BigWinPaper2ParticSys.loop = false;
            m_BigWinPaper3ParticSys.loop = false;
        }
    }

    public void PlayCoinFly()
    {
        if (m_CoinFlyBegin == null)
        {
            return;
        }
        // The coins start at m_CoinFlyBegin, arc through a point 0.03 units above it and land on
        // the top bar's coin symbol. Their number is derived from the total award.
        Vector2 v2strPos = new Vector2(m_CoinFlyBegin.transform.position.x, m_CoinFlyBegin.transform.position.y);
        Vector2 v2midPos = new Vector2(m_CoinFlyBegin.transform.position.x, m_CoinFlyBegin.transform.position.y + 0.03f);
        Vector2 v2endPos = new Vector2(TopBarMainRoot.Instance.GetCoinSymbolTransform().position.x,
                                        TopBarMainRoot.Instance.GetCoinSymbolTransform().position.y);
        CoinFly.Begin(DragonCtrl.GetFlyCoinNumByReward(m_DailyBonusVer2GameResultData.m_iGetTotalCoin), v2strPos, v2midPos, v2endPos, null, true);
    }

    private void UpdateCoin()
    {
        // Both the displayed bank and UserData's coin count are updated only when the top bar
        // exists; otherwise neither changes.
        if (TopBarMainRoot.MonoRef != null)
        {
            TopBarMainRoot.MonoRef.UpdateCoinBankWithPlusValue(m_DailyBonusVer2GameResultData.m_iGetTotalCoin, true);
            UserData.Instance.m_dCoinNum += m_DailyBonusVer2GameResultData.m_iGetTotalCoin;
        }
    }

    private void OnDisable()
    {
        if (!m_isPopUpGoldenSicbo)
        {
            PlayDailyBonusBGM(false);
        }

        // Both subscriptions are removed here in every case, including when the window closes
        // before rolling.
        DailyBonusVer2Ctrl.Instance.OnGetDailyPlaySicboData -= SicboBonus;
        VipUpgradeMessageWindow.s_ShowCallback -= CloseVipUpgradeWindow;

        // If golden data is still pending, the golden window opens here and the coins are not
        // credited in this method.
        if (m_DailyBonusVer2GameResultData != null && m_DailyBonusVer2GameResultData.m_GoldenSicboInitData != null)
        {
            PopUpGoldenSicbo();
        } else
        {
            // Credits coins for a result that was never collected, for example when the window is
            // closed with X after the roll.
            if (!m_IsCollectCoin && m_DailyBonusVer2GameResultData != null)
            {
                UpdateCoin();
            }
            //一般版如果OnDestory才更新，那第二次登入就沒作用了....
            if (DailyBonusVer2Ctrl.Instance.OnGetDailySicboInitData != null && !m_isPopUpGoldenSicbo)
                DailyBonusVer2Ctrl.Instance.OnGetDailySicboInitData(false);
        }
        // Clears the static hook so the next window starts without listeners.
        OnCloseLobbyBGM = null;
    }

    private void PopUpGoldenSicbo()
    {
        GameObject _DailyBonusGoldGobj = PopUpMessageCtrl.ShowPopupMessageFromBundle(PopUpMessageCtrl.ToolPanelType.DAILY_BONUS_MESSAGE_GOLDEN);
        if (_DailyBonusGoldGobj != null)
        {
            DailyBonusVer2GoldenMainWindow _mainWindow = _DailyBonusGoldGobj.GetComponent<DailyBonusVer2GoldenMainWindow>();
            if (_mainWindow != null)
            {
                // m_GiftDataList is passed along, so gifts won here carry into the golden window.
                _mainWindow.Launch(m_DailyBonusVer2GameResultData.m_GoldenSicboInitData, m_GiftDataList);
                m_isPopUpGoldenSicbo = true;
            }
        }
        else
        {
            // A bundle that fails to load closes this window instead.
            CloseWindow();
        }

        // Cleared on every path, so a later check in OnDisable or the X flow cannot open the
        // golden window again.
        m_DailyBonusVer2GameResultData.m_GoldenSicboInitData = null;
    }

    private void SkipProcess()
    {
        // Marks the result as finished so the next button press collects.
        m_bIsFinish = true;
        m_AudioCtrlManager.PauseSound((int)AUDIO_SEQUENCE.ROLL);
        // Stops SicboShakeResult and any other running coroutine on this component, including a
        // pending auto-roll, before jumping to the end state.
        StopAllCoroutines();

        // Uses the raw server dice, not a re-sequenced array. In this flow the button is first
        // unblocked in SicboShakeResult, after the result is stored.
        m_FixiDiceAry = m_DailyBonusVer2GameResultData.m_iDiceAry;
        m_DailyBonusVer2DiceHost.SkipResult(m_FixiDiceAry);
        m_DailyBonusVer2BottomBar.SkipResult();

        string _DiceTotalPoint = m_DailyBonusVer2DiceHost.ReturnIntgerAryTotalPoint(m_FixiDiceAry).ToString();

        m_DailyBonusVer2BottomBar.SetDiceTotalPointUILabel(_DiceTotalPoint);
        // The button stays blocked for one second until DelayShowCollectBtn re-enables it as
        // collect.
        m_DailyBonusVer2BottomBar.SetCollectAndSkipBtnBlock(false, MultLang.GetText(Txt.DAILY_BONUS_VER2_SKIP_RESULT_TXT), false);
        if (m_bIsTriple)
        {
            m_DailyBonusVer2DiceHost.TripleEffect(true);
            SetBigWinEffectActive(true);
            m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.BIGWIN, true);
            m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.FIREWORK, true, true);
        }
        else
        {
            m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.WIN, true);
        }

        StartCoroutine(DelayShowCollectBtn());
    }

    private IEnumerator DelayShowCollectBtn()
    {
        yield return new WaitForSeconds(1f);
        m_DailyBonusVer2BottomBar.SetCollectAndSkipBtnBlock(true, MultLang.GetText(Txt.DAILY_BONUS_VER2_COLLECT), true);
        GiftTipShow(m_isGoldType == false);
    }

    private void GiftTipShow(bool _isShow)
    {
        // False hides both tips and nothing else runs.
        if (!_isShow)
        {
            m_TipOtherTween.gameObject.SetActive(false);
            m_TipSevenTween.gameObject.SetActive(false);
            return;
        }

        if (m_bShowTip == false)
            return;

        // Moves the tip root to the x position chosen by SetGiftPosition, keeping its y and z.
        m_TipRootGobj.transform.localPosition = new Vector3(m_fTipPositionAry[m_iShowTipIndex],
                                                                m_TipRootGobj.transform.localPosition.y,
                                                                m_TipRootGobj.transform.localPosition.z);

        // Day seven uses its own tip tween; every other day uses the general one.
        if (m_iLoginIndex == 6)
        {
            m_TipSevenTween.ResetToBeginning(true);
            m_TipSevenTween.PlayForward();
        }
        else
        {
            m_TipOtherTween.ResetToBeginning(true);
            m_TipOtherTween.PlayForward();
        }
    }

    private void ShowGoldDiceTip(bool _isShow)
    {
        if (!_isShow)
        {
            m_GoldDiceRegetGiftTip.gameObject.SetActive(false);
            m_GoldDiceGotoSevenDayTip.gameObject.SetActive(false);
            return;
        }

        // On day seven the regain-gift tip plays; on any other day the go-to-seven-days tip plays.
        if (m_iLoginIndex == 6)
        {
            m_GoldDiceRegetGiftTip.ResetToBeginning(true);
            m_GoldDiceRegetGiftTip.PlayForward();
        }
        else
        {
            m_GoldDiceGotoSevenDayTip.ResetToBeginning(true);
            m_GoldDiceGotoSevenDayTip.PlayForward();
        }
    }

    private void SendFlashPopUpLog()
    {
        // Logs the popup with the init data's flash-sale id, except during recovery.
        if (m_DailyBonusVer2InitData != null && m_isRecovery == false)
        {
            BuyCtrl.Instance.SendFlashSalePopUp(m_DailyBonusVer2InitData.m_sFlashSaleID, ProductInfo.EventKind.golden_daily_sicbo, 0);
        }
    }

    private void ChangeNormalUiRefToGoldUiRefAndReset()
    {
        ResetValue();//非常重要，會洗掉Ref到之前的物件的渣們，所以必須先重置，再讓goldDice改UI做Ref

        m_DailyBonusVer2LoginCombo.ChangeNormalUiRefToGoldUiRef();

        m_DailyBonusVer2BottomBar.ResetUI();

        // Both gift tips are scaled to zero so they stay hidden until a tween plays them again.
        m_TipSevenTween.gameObject.transform.localScale = Vector3.zero;
        m_TipOtherTween.gameObject.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Hides the reset particles, destroys the gift boxes, clears the dice-result state and drops
    /// the box reference. m_bShowTip, m_GiftDataList and m_SingleGiftData are left unchanged.
    /// </summary>
    private void ResetValue()
    {
        for (int i = 0; i < m_ResetParticleTfAry.Length; ++i)
        {
            m_ResetParticleTfAry[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < m_NeedToDestoryObjTfList.Count; ++i)
        {
            if (m_NeedToDestoryObjTfList[i] != null)
                Destroy(m_NeedToDestoryObjTfList[i].gameObject);
        }
        m_NeedToDestoryObjTfList.Clear();

        m_iReadyHandDiceIndex = 0;
        m_FixiDiceAry = null;
        m_bIsReadyHand = false;
        m_bIsTriple = false;
        m_bIsPushAnimation = false;

        m_GetGiftBox = null;
    }
}
