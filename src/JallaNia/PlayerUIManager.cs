/*
 * Drives the per-seat HUD for a four-seat table. It maps server seats 0 to 3 onto PlayerUICtrl
 * panels, mirroring them when the local player sits in seat 2 or 3. For each seat it keeps a
 * displayed credit and gem count that can differ from the player data until queued changes have
 * been shown. Gains are queued per seat by coroutines such as DelayHUDCoin and drained in Update,
 * one amount per seat about every 0.3 seconds, with the local seat's amounts handed to the game
 * system's RemoveMoneyFromList. InitPlayerUI must run first, since it assigns the mapped panels
 * and creates the queues that most seat methods use. The same singleton also runs the daily rank
 * countdown, a DOTween-chained jackpot notice banner fed from a queue, avatar downloads, the
 * mission board auto-open, audio toggles and entry points to the store and pop-up windows.
 */
using ValriZo;
using DG.Tweening;
using JallaNia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static UnitySteer2D.Behaviors.Fish2D;
using DG.Tweening;
using UnityEngine.UI;
using ValriZo;

namespace JallaNia
{
public class PlayerUIManager : MonoBehaviour
{


    public enum StausTip
    {
        InBonus = 1    
    }

    // Note: Create a single instance of a class that takes all the money updates from each player and update their UI
    // Updating the UI is taking the money owned player money store in Player_Hunter_Info UserMoney and updating the UI
    // Also updates their bomb UI and Power UI
    public static PlayerUIManager Instance = null;
    /// <summary>
    /// Per-seat display state, indexed by server seat. Credit and Gem are what the panel currently
    /// shows, which can lag the player's coin and gem while queued amounts are still being counted
    /// in. PlayerCtrl stays null until CorrectPos assigns the mapped panel, so seat methods that go
    /// through it need InitPlayerUI first.
    /// </summary>
    struct PlayUIInfo
    {
        // Record the character state
        public double Credit; // money update
        public int Gem; // diamon update
        public PlayerUICtrl PlayerCtrl; // Record the data when you sit in your seat one by one		
        public ALLAVEX.DynamicList<double> UpdateList; // Check if there are more than one updates.Otherwise, show "increased one by one",not continuous numbers.
    }

    /// <summary>
    /// Panels in scene order, where the index is the panel slot and not the seat. With the local
    /// player in seat 2 or 3, slot i shows seat 3 - i, so code that indexes this array directly
    /// (EnlargeEffect, SetBet, GetMoneyTextPos, the check in UpdateOtherPlayerBet) applies that
    /// mirroring itself.
    /// </summary>
    public PlayerUICtrl[] m_PlayerUI; // All player's UI update controll
    /// <summary>
    /// Fixed at four entries, one per seat 0 to 3. Loops that walk m_PlayerUI.Length also index
    /// this array, so the panel array is expected to hold four entries.
    /// </summary>
    private PlayUIInfo[] m_PlayerUIInfo = new PlayUIInfo[4];// All player's UI update controll		
   
    /// <summary>
    /// Set only in CorrectPos. Update uses it to send the local seat's queued amounts to the game
    /// system instead of the panel credit.
    /// </summary>
    private int m_MySeatID; // My seat ID
    private WeaponManager m_WeaponManager;
    private DropItemManager m_DropItemManager;
    private GameSystem m_GameSystem = null;
    public Sprite[] m_BlockerSprite;
    public Sprite[] m_WaitPlayerWord;

    [SerializeField]
    private UIToolCtrl m_UIToolCtrl;
    public DialogueManager m_DialogueManager;

    private SkillSystem m_SkillSys;

    #region playertUI update using money queue
    private float m_DelayShow_time = 0.3f; // Show up the credit in short interval before actually update to the new value
    private float m_Delay_time = 0.0f; // Delay time
    private double m_ShowCredit = 0.0; //Temp to change the actual UI credit
    private double m_TempNewestCoin = -1d;
    private int m_TempNewestGem = -1;
    #endregion
    #region user profile	
    [SerializeField]
    private PlayerProfileUI m_FreePlayerProfile;
    #endregion

    #region FB avatar
    Coroutine getFBSpriteCoroutine;
    Queue<System.Action<Sprite>> m_FBCB;
    Queue<string> m_FBIDQueue;
    public Sprite m_defaultPic;
    /// <summary>
    /// Reassigned to a fresh 1x1 texture by each avatar download, so each created sprite keeps its
    /// own texture object while this field points only to the latest one.
    /// </summary>
    Texture2D m_FBTexture;
    #endregion

    #region Store
    public GameObject m_coinStoreCamera;
    private GameObject m_coinStorePrefab;
    [HideInInspector]
    public GameObject m_coinStoreUI = null;

    private bool m_ReceiveReflashCoinCB = false;
    private bool m_IsBuyCoinIng = false;
    private bool m_IsVipLvUp = false;
    private GetProductData m_GetProductData = null;
    public GameObject m_UIMask;
    #endregion

    #region VIP
    public System.Action<int> OnVIPLvUPAction;
    #endregion

    #region BuyCoin retry
    private List<double> m_BuyCoinList;
    private List<int> m_BuyGemList;
    #endregion

    public RectTransform m_CanvasRoot;
    public InfoPageManager m_InfoPageManager = null;

    [SerializeField]
    private UnityEngine.Sprite[] m_VIPSprite;

    #region LevelUp
    public PlayerLvUp m_PlayerLvUp;
    #endregion

    #region RankText
    public Text m_RankRemainTimeTxt;
    public Text m_RankRemainTimeTxt_2;
    private int m_RankremainTime;
    private int m_RanktotalTime;
    public bool isRankRemaining = false;
    public bool IsInitForJP = false;
    private float m_RankremainFPS;
    private float m_RankCoolDown;
    #endregion

    #region JackpotBoard
    public GameObject m_JackPotPanel;
    private Queue m_NoticeQueue;
    /// <summary>
    /// One DOTween id shared by every notice-board tween and delayed call. ShowNoticeBoard treats
    /// any live tween with this id as a banner still in its cycle, and OnDestroy kills the id so a
    /// pending callback does not run after teardown.
    /// </summary>
    const string m_NoticeBoardKey = "FishNoticeBoardKey";
    [SerializeField]
    private JackpotListBox[] m_NoticeBoard;
    private GameObject m_CurrentNoticeBoard = null;
    #endregion

    #region PK Ticket
    public PKTicketBoard m_PKTicketBoard;
    #endregion

    #region Notification
    [SerializeField]
    private GameObject NotificationInGame;
    [SerializeField]
    private GameObject TournamentInGame;
    #endregion

    #region tournament
    public bool m_IsOpenTour = false;
    #endregion

    public System.Action OnInfoPageClose = null;

    private int m_NGUIOpenCount = 0;
    private FishSale m_FishSale;
    private System.Func<bool> m_actionFlashAdTaco;

    //mission
    [SerializeField]
    GameObject m_MissionBoard;
    Coroutine EnableMissionBorad;
    bool IsMissionOpen = false;
    //myth king ranking
    public System.Action<bool> KingInfoOpenEvent = null;
    public int isKingInfoOpen = 0;//open count

    //PK coin delay
    public System.Action<double, int, float> AddPK_Coin;

    [Header("WeaponChangeUI")]
    [SerializeField]
    private GameObject m_WeaponChangeUI;
    [SerializeField]
    private GameObject m_ChangeWeaponUI;
    [SerializeField]
    private GameObject m_WeaponChangeUIText;
    public System.Action<bool> Event_SkillLoopTip = null;

    public System.Action OnPurchaseEndAction = null;

    #region Testing
    [Header("Test")]
    public enumFishKind TestKind = enumFishKind.enumFishNemo;
    public float TestSpeed = 1600;
    public float TestSteerForce = 1600;
    #endregion
    private void Awake()
    {
        // Keeps the first instance as Instance. A later one only logs and still creates its own
        // collections, while OnDestroy clears shared state only for the registered instance.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.LogError("PlayerUIManager has more than one file");
        }

        m_FBCB = new Queue<System.Action<Sprite>>();
        m_FBIDQueue = new Queue<string>();
        m_FBTexture = new Texture2D(1, 1);
        m_BuyCoinList = new List<double>();
        m_BuyGemList = new List<int>();
        m_NoticeQueue = new Queue(20);
        m_FishSale = new FishSale();

        // The tournament flag is read once here and then drives the notification objects in Start
        // and the result of IsInitFish_JP_Leaderboard.
        if (GameLogic_Lobby.Instance)
        {
            m_IsOpenTour = GameLogic_Lobby.Instance.isTouramentOpen();
        }
        else
        {
            m_IsOpenTour = false;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Both systems are fetched before the null check, so m_GameSystem is set even when the
        // method returns early. That early return skips the store, info page, notification and
        // waiting-text setup below.
        m_GameSystem = ValriZo.GameClient.Instance.getGameSystem();
        m_SkillSys = ValriZo.GameClient.Instance.getSkillSystem();

        if (m_SkillSys == null)
        {
            Debug.LogError("m_SkillSys NULL");
            return;
        }

        if (m_coinStoreCamera != null)
        {
            m_coinStoreCamera.SetActive(true);
            m_coinStoreUI = null;

            if (m_BuyCoinList == null)
            {
                m_BuyCoinList = new List<double>();
            }
            if (m_BuyGemList == null)
            {
                m_BuyGemList = new List<int>();
            }
            // The UI mask is hidden at start only when a coin store camera is assigned.
            if (m_UIMask != null && m_UIMask.activeInHierarchy == true)
            {
                m_UIMask.SetActive(false);
            }
        }

        //Info Page
        if (m_InfoPageManager != null)
        {
            m_InfoPageManager.gameObject.SetActive(false);
            m_InfoPageManager.gameObject.transform.localPosition = Vector3.zero;
        }
        // onStartInfoPage runs once after the scene finishes loading. The global mask switched on
        // here stays on until that handler switches it off again.
        if (SceneLoading.instance != null)
        {
            SceneLoading.instance.OnSceneLoadedEvent += onStartInfoPage;
            if (PopWindow_Global.Instance != null)
                PopWindow_Global.Instance.UIMaskPanel.SetActive(true);

        }

        //Notification
        if (NotificationInGame != null)
        {
            // Both in-game notification objects follow the tournament flag read in Awake.
            NotificationInGame.SetActive(m_IsOpenTour);
        }

        if (TournamentInGame != null)
        {
            TournamentInGame.SetActive(m_IsOpenTour);
        }
        // Index 0 is the default waiting sprite, kept for "EN" and for any language code not
        // listed. The array needs at least four entries for the "JP" case.
        Sprite WaitText = m_WaitPlayerWord[0];
        switch (LanguageManager.Instance.GetLanguage())
        {
            case "EN":
                {
                    break;
                }
            case "CHT":
                {
                    WaitText = m_WaitPlayerWord[1];
                    break;
                }
            case "CHS":
                {
                    WaitText = m_WaitPlayerWord[2];
                    break;
                }
            case "JP":
                {
                    WaitText = m_WaitPlayerWord[3];
                    break;
                }
        }

        // Every panel gets the same waiting sprite, whatever seat it later shows.
        for (int i = 0; i < m_PlayerUI.Length; i++)
        {
            m_PlayerUI[i].InitWaitingImg(WaitText);
        }
    }


    private void OnDestroy()
    {
        // Only the registered instance tears down shared state. Callbacks are dropped so no
        // subscriber is invoked after destruction, notice tweens are killed, and the rank handler
        // added in InitPlayerUI is removed.
        if (Instance == this)
        {
            m_FBCB = null;
            m_FBIDQueue = null;
            m_FBTexture = null;
            m_BuyCoinList = null;
            m_BuyGemList = null;
            m_NoticeQueue = null;
            OnInfoPageClose = null;
            KingInfoOpenEvent = null;
            AddPK_Coin = null;
            Event_SkillLoopTip = null;
            OnPurchaseEndAction = null;
            DOTween.Kill(m_NoticeBoardKey);
            Instance = null;
            ValriZo.GameClient.Instance.getDailyRankSystem().onInfoEvent -= onInfo;

            m_FishSale.Destory();
            m_FishSale = null;
            m_actionFlashAdTaco = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Delay Updating UI
        m_Delay_time += Time.deltaTime;
        // The timer fires once the accumulated frame time passes 0.3 seconds, then drains at most
        // one queued amount per occupied seat. Example: seat 1 holds [100, 50], so the first tick
        // adds 100 to the shown credit and plays a jump, and the next tick about 0.3 seconds later
        // adds 50. Empty seats are skipped and their queues are left untouched.
        if (m_Delay_time > m_DelayShow_time)
        {
            m_Delay_time = 0;
            for (int i = 0; i < m_PlayerUIInfo.Length; i++)
            {
                if (m_GameSystem.getPlayer(i) == null)
                {
                    continue;
                }
                if (m_PlayerUIInfo[i].UpdateList == null)
                {
                    // A seat's queue can be missing before InitPlayerUI has run, so it is created
                    // here rather than read as null.
                    m_PlayerUIInfo[i].UpdateList = new ALLAVEX.DynamicList<double>();
                }


                if (m_PlayerUIInfo[i].UpdateList.Count > 0)
                {
                    m_ShowCredit = m_PlayerUIInfo[i].UpdateList[0];

                    // For the local seat the amount goes to the game system's money list and not
                    // to the panel credit. Other seats add it to their displayed credit with the
                    // scale effect.
                    if (m_MySeatID == i)
                    {
                        m_GameSystem.RemoveMoneyFromList(m_ShowCredit);
                    }
                    else
                    {
                        UpdateUIPlayerMoney(i, m_ShowCredit, true);
                    }


                    m_PlayerUIInfo[i].UpdateList.RemoveAt(0);
                    // PlayerCtrl must already be mapped by CorrectPos here. The second argument is
                    // true for every seat except the local one.
                    m_PlayerUIInfo[i].PlayerCtrl.JumpMoney(m_ShowCredit, (m_MySeatID != i));
                    continue;
                }

            }
        }

        //Score time
        if (GameLogic_Lobby.Instance != null)
        {
            // In rookie, none and pk levels the rank countdown and refresh are skipped entirely.
            // When there is no lobby instance, the countdown still runs.
            if (GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.rookie || GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.none)
                return;
        }

        if (GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.pk)
            return;

        // The refresh cooldown keeps counting even when no countdown is active, so a rank info
        // request goes out about every 10 seconds in the other levels.
        m_RankCoolDown += Time.deltaTime;
        if (isRankRemaining)
        {
            m_RankremainFPS += Time.deltaTime;

            // One second is taken off each time a full second of frame time has gathered. Time
            // left over past 1.0 is discarded, so on uneven frames the display can fall slightly
            // behind real time.
            if (m_RankremainFPS >= 1.0f)
            {
                m_RankremainFPS = 0.0f;
                m_RankremainTime--;

                // At zero or below, both texts show "00:00:00" and counting stops until onInfo
                // starts it again.
                if (m_RankremainTime <= 0)
                {
                    m_RankRemainTimeTxt.text = "00:00:00";
                    m_RankRemainTimeTxt_2.text = "00:00:00";
                    isRankRemaining = false;
                }
                else
                {
                    RemainTime();
                }
            }
        }

        if (m_RankCoolDown > 10.0f)
        {
            m_RankCoolDown = 0.0f;
            // Asks the daily rank system for info again. onInfo, subscribed to its onInfoEvent in
            // InitPlayerUI, is the handler that resets the countdown.
            ValriZo.GameClient.Instance.getDailyRankSystem().info();
        }
    }

    void HotKeyCheck()
    {
        // Arrow keys step the main player's bet up or down through the mapped panel of the main
        // seat.
        if (Input.GetKeyDown(KeyCode.UpArrow))
            m_PlayerUIInfo[m_GameSystem.getMainPlayerSeat()].PlayerCtrl.OnBtnClickAddBet();
        else if (Input.GetKeyDown(KeyCode.DownArrow))
            m_PlayerUIInfo[m_GameSystem.getMainPlayerSeat()].PlayerCtrl.OnBtnClickMinusBet();
    }

    #region AliveCheck
    void AliveCheck(double respondTime)
    {
    }
    #endregion

    #region PlayerUI
    /// <summary>
    /// Changes only the displayed credit by Count, with a negative value to deduct. It follows
    /// UpdateUIPlayerMoney's rule that a change taking the credit below zero is ignored, and an
    /// empty seat only logs.
    /// </summary>
    public void PreCountUIPlayerMoney(int SeatID, double Count)
    {
        if (m_GameSystem.getPlayer(SeatID) != null)
        {
            UpdateUIPlayerMoney(SeatID, Count);
        }
        else
        {
            Debug.LogError(GetType().Name + " PreCountUIPlayerMonsy SeatID :" + SeatID + " PlayerInfo is null");
        }
    }

    /// <summary>
    /// The deduction is bet_value times Mult as an int, passed negated. A bet of 20 with Mult 3
    /// takes 60 off the shown credit.
    /// </summary>
    public void PreCostUIPlayerMoneyWithMult(int iSeatID, int Mult)
    {
        int _bet = m_GameSystem.getPlayer(iSeatID).bet_value;
        _bet = _bet * Mult;
        PreCountUIPlayerMoney(iSeatID, -_bet);
    }

    /// <summary>
    /// The amount reaches the seat's queue after _time seconds, and Update then counts it in.
    /// </summary>
    public void DoDelayHUDCoin(double Coin, int seat, float _time)
    {
        StartCoroutine(DelayHUDCoin(Coin, seat, _time));
    }

    public IEnumerator DelayHUDCoin(double Coin, int seat, float _time)
    {
        yield return new WaitForSeconds(_time);
        // Zero and negative amounts are dropped, so only gains are counted in this way. The seat's
        // queue must exist, which InitPlayerUI ensures.
        if (Coin > 0)
        {
            m_PlayerUIInfo[seat].UpdateList.Add(Coin);
        }
    }

    /// <summary>
    /// The amount is added to the queue only after the delay ends, in the same frame as the Remove
    /// below, so Update cannot pop and show it a second time.
    /// </summary>
    public IEnumerator DelayElectricCoin(double _GetCoin, int seat, float _Delaytime)
    {
        // This class has no starter for this coroutine, so callers run it with StartCoroutine
        // themselves.
        yield return new WaitForSeconds(_Delaytime);
        m_PlayerUIInfo[seat].UpdateList.Add(_GetCoin);
        bool _other = (m_MySeatID != seat);
        m_PlayerUIInfo[seat].PlayerCtrl.JumpMoney(_GetCoin, _other);
        m_PlayerUIInfo[seat].UpdateList.Remove(_GetCoin);
        // When no other amount is pending, the panel is reset to the player's actual coin, which
        // absorbs any drift in the displayed credit. If other amounts are still queued, only this
        // amount is added so the queued ones can still count in on top.
        if(m_PlayerUIInfo[seat].UpdateList.Count == 0)
        {
            if (m_GameSystem.getPlayer(seat) != null)
            {
                SetUIPlayerMoney(seat, m_GameSystem.getPlayer(seat).coin);
            }
        }
        else
        {
            if (m_GameSystem.getPlayer(seat) != null)
            {
                UpdateUIPlayerMoney(seat, _GetCoin);
            }
        }
        
    }


    /// <summary>
    /// Overwrites the displayed credit and clamps negatives to 0. Unlike the gem and bet setters,
    /// it does not check whether the seat is occupied.
    /// </summary>
    public void SetUIPlayerMoney(int iSeatID, double Money, bool isScale = false)
    {
        if (iSeatID < m_PlayerUI.Length)
        {
            Money = Money < 0 ? 0 : Money;
            m_PlayerUIInfo[iSeatID].Credit = Money;
            m_PlayerUIInfo[iSeatID].PlayerCtrl.UpdateMoneyText(Money, isScale);
        }
        else
        {
            Debug.LogError("PlayerUI:Out of range");
        }
    }

    public void UpdateUIPlayerMoney(int iSeatID, double UpdateMoney, bool isScale = false)
    {
        if (iSeatID < m_PlayerUI.Length)
        {
            // Below, a change that would take the credit below zero is rejected whole rather than
            // clamped. A credit of 30 with UpdateMoney -50 stays 30, where SetUIPlayerMoney would
            // show 0.
            if (m_GameSystem.getPlayer(iSeatID) == null)
            {
                return;
            }
            //Money Show
            m_PlayerUIInfo[iSeatID].Credit = (m_PlayerUIInfo[iSeatID].Credit + UpdateMoney) < 0 ? m_PlayerUIInfo[iSeatID].Credit : m_PlayerUIInfo[iSeatID].Credit + UpdateMoney;
            m_PlayerUIInfo[iSeatID].PlayerCtrl.UpdateMoneyText(m_PlayerUIInfo[iSeatID].Credit, isScale);
        }
        else
        {
            Debug.LogError("PlayerUI:Out of range");
        }
    }

    public void SetUIPlayerGem(int iSeatID, int DiamondNum, bool isScale = false)
    {
        if (iSeatID < m_PlayerUI.Length)
        {
            if(m_GameSystem.getPlayer(iSeatID) == null)
            {
                return;
            }
            DiamondNum = DiamondNum < 0 ? 0 : DiamondNum;
            m_PlayerUIInfo[iSeatID].Gem = DiamondNum;
            m_PlayerUIInfo[iSeatID].PlayerCtrl.UpdateDiamonText(DiamondNum, isScale);
        }
        else
        {
            Debug.LogError("PlayerUI:Out of range");
        }
    }

    /// <summary>
    /// The gem text is always scaled here, whatever isScale is given.
    /// </summary>
    public void AddPlayerGen(int iSeatID, int AddCount, float delayTime, bool isScale = false)
    {
        StartCoroutine(DelaySetPlayerGen(iSeatID, AddCount, delayTime, true));
    }

    public IEnumerator DelaySetPlayerGen(int iSeatID, int AddCount, float delayTime, bool isScale = false)
    {
        yield return new WaitForSeconds(delayTime);

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayOneShot("coinin", 1.0f);
        }
        // This raises the player's own gem count, not just the display. The panel is then set from
        // that total so the two agree, and JumpGem shows only the added amount.
        m_GameSystem.getPlayer(iSeatID).gem += AddCount;	
        SetUIPlayerGem(iSeatID, m_GameSystem.getPlayer(iSeatID).gem, isScale);
        m_PlayerUIInfo[iSeatID].PlayerCtrl.JumpGem(AddCount);
    }


    public void UpdateUIPlayerGem(int iSeatID, int UpdateDiamondNum, bool isScale = false)
    {
        if (iSeatID < m_PlayerUI.Length)
        {         

            if (m_GameSystem.getPlayer(iSeatID) == null)
            {
                return;
            }
            // Unlike money, the gem change is applied first and then clamped. 30 gems with -50
            // show 0.
            m_PlayerUIInfo[iSeatID].Gem += UpdateDiamondNum;
            m_PlayerUIInfo[iSeatID].Gem = m_PlayerUIInfo[iSeatID].Gem < 0 ? 0 : m_PlayerUIInfo[iSeatID].Gem;
            m_PlayerUIInfo[iSeatID].PlayerCtrl.UpdateDiamonText(m_PlayerUIInfo[iSeatID].Gem, isScale);            
        }
        else
        {
            Debug.LogError("PlayerUI:Out of range");
        }
    }

    /// <summary>
    /// Writes through the seat's mapped panel and ignores empty seats.
    /// </summary>
    public void UpdateUIBet(int iSeatID, int Bet)
    {
        if (iSeatID < m_PlayerUI.Length)
        {
            if(m_GameSystem.getPlayer(iSeatID) == null)
            {
                return;
            }
            m_PlayerUIInfo[iSeatID].PlayerCtrl.SetBet(Bet);
        }
        else
        {
            Debug.LogError("PlayerUI:Out of range");
        }
    }

    public void EnlargeEffect(int iSeatID)
    {
        // The panel is chosen from the local player's seat, matching CorrectPos. With the local
        // player in seat 2 or 3, seat 0 maps to panel 3 and seat 3 to panel 0.
        ValriZo.Player _localplayer = ValriZo.GameClient.Instance.getGameSystem().getMainPlayer();
        //UI位置有做修正
        if (_localplayer.seat > 1)
        {
            //left side	

            m_PlayerUI[3 - iSeatID].BetEnlargeEffect();
        }
        else
        {
            //right side 
            m_PlayerUI[iSeatID].BetEnlargeEffect();
        }
    }

    public void SetBet(int iSeatID)
    {
        // Whatever seat is given, the panel receives the local player's bet_value. A bet update
        // request then goes to the player system with the default CaptainType.
        ValriZo.Player _localplayer = ValriZo.GameClient.Instance.getGameSystem().getMainPlayer();
        if (_localplayer.seat > 1)
        {
            //left side	
            m_PlayerUI[3 - iSeatID].SetBet(_localplayer.bet_value);
        }
        else
        {
            //right side
            m_PlayerUI[iSeatID].SetBet(_localplayer.bet_value);
        }
        ValriZo.GameClient.Instance.getPlayerSystem().sendUpdateBetRequest(default(ValriZo.CaptainType));
    }

    public void DecreaseMainPlayerBet(bool isDecrease = true, bool coinNotEnough = true)
    {
        // The seat goes through the mapped panel, with the same mirroring used in SetBet.
        // coinNotEnough is unused.
        int mainPlayerSeat = m_GameSystem.getMainPlayerSeat();
        if (isDecrease)
        {
            m_PlayerUIInfo[mainPlayerSeat].PlayerCtrl.OnBtnClickMinusBet();
        }
        else
        {
            m_PlayerUIInfo[mainPlayerSeat].PlayerCtrl.OnBtnClickAddBet();
        }
    }
    #endregion


    #region player UI init
    // using my seat id to make correct order of the seat
    void CorrectPos(int MySeat)
    {
        m_MySeatID = MySeat;
        // Example with MySeat 2: seat 0 uses panel 3, seat 1 panel 2, seat 2 panel 1 and seat 3
        // panel 0. With MySeat 0 or 1, every seat uses its own panel. Both loops assume four
        // panels.
        if (MySeat > 1)
        {
            //now is right side. left need to revert
            for (int i = 0; i < 4; i++)
            {
                m_PlayerUIInfo[i].PlayerCtrl = m_PlayerUI[(3 - i)];
            }
        }
        else
        {
            for (int i = 0; i < 4; i++)
            {
                m_PlayerUIInfo[i].PlayerCtrl = m_PlayerUI[i];
            }
        }
    }

    public Vector3 GetMoneyTextPos(int mainPlayerSeatID)
    {
        // Mirrors using the seat passed in, which matches CorrectPos when that seat is the local
        // one. Seat 3 gives panel 0's money back position.
        if (mainPlayerSeatID > 1)
        {
            //left	
            return m_PlayerUI[(3 - mainPlayerSeatID)].GetMoneyBackPos();
        }
        return m_PlayerUI[mainPlayerSeatID].GetMoneyBackPos();
    }

    // Init Other Player UI infomation
    public void InitPlayerUI(int MySeat)
    {
        // Must run before any seat method that goes through PlayerCtrl. It also replaces each
        // seat's queue, so amounts still waiting are dropped.
        CorrectPos(MySeat); // Make the UI Correct

        for (int i = 0; i < m_PlayerUI.Length; i++)
        {
            if (m_PlayerUIInfo[i].PlayerCtrl != null)
            {

                m_PlayerUIInfo[i].PlayerCtrl.InitPlayerUI(i, MySeat);
                m_PlayerUIInfo[i].UpdateList = new ALLAVEX.DynamicList<double>();
            }
            else
            {
                Debug.LogError("playerUICtrl " + i + " = null");
            }
        }

        // Rank info is subscribed and requested only outside rookie and none levels. pk still
        // subscribes, though Update does not tick the countdown there.
        if (GameLogic_Lobby.Instance != null)
        {
            if (GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.rookie || GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.none)
                return;
        }
        
        ValriZo.GameClient.Instance.getDailyRankSystem().onInfoEvent += onInfo;
        ValriZo.GameClient.Instance.getDailyRankSystem().info();

    }


    // Player Join game,user info updated
    public void PlayerJoin(ValriZo.Player player)
    {
        m_PlayerUIInfo[player.seat].PlayerCtrl.PlayerInOut(true);
        m_PlayerUIInfo[player.seat].PlayerCtrl.SetBet(player.bet_value);
        m_PlayerUIInfo[player.seat].PlayerCtrl.CheckMillionBet(player.coin);
        m_PlayerUIInfo[player.seat].PlayerCtrl.SetPlayerDate(player);

        // Avatar sources are tried in order: Twitter first, then WeChat unless it is exactly "/0",
        // then FBID. The WeChat address goes through the Twitter download path after every "/0" in
        // it is replaced.
        if (!string.IsNullOrEmpty(player.Twitter))
            GetTwitterPhoto(player.Twitter, m_PlayerUIInfo[player.seat].PlayerCtrl.SetPicture);
        else if (!string.IsNullOrEmpty(player.WeChat) && player.WeChat != "/0")
        {
            string _urlStr = player.WeChat.Replace("/0", "/132");
            GetTwitterPhoto(_urlStr, m_PlayerUIInfo[player.seat].PlayerCtrl.SetPicture);
        }
        else
            GetFBSprite(player.FBID, m_PlayerUIInfo[player.seat].PlayerCtrl.SetPicture);
        // Money and gem are set from the player data, replacing whatever the panel showed before.
        SetUIPlayerMoney(player.seat, player.coin);
        SetUIPlayerGem(player.seat, player.gem);

        // Local seat only. The auto-shoot image is hidden, and outside rookie level (and only when
        // a lobby instance exists) the mission button follows IsMissionOpen except in king_taco,
        // and stickers are enabled and initialized.
        if (m_MySeatID == player.seat)
        {
            m_PlayerUIInfo[player.seat].PlayerCtrl.ActiveAutoShootImage(false);

            if (GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel != GameLogic_Lobby.GameLevel.rookie)
            {                
                if(IsMissionOpen  && GameLogic_Lobby.Instance.gameLevel != GameLogic_Lobby.GameLevel.king_taco)
                {
                    m_PlayerUIInfo[player.seat].PlayerCtrl.EnableMissionBtn(true);
                    m_MissionBoard.GetComponent<MissionBoard>().SetMissionBtn(m_PlayerUIInfo[player.seat].PlayerCtrl.GetMissionBtn());
                }
                else
                {
                    m_PlayerUIInfo[player.seat].PlayerCtrl.EnableMissionBtn(false);
                }
                m_PlayerUIInfo[player.seat].PlayerCtrl.EnableStickerBtn(true);
                ValriZo.GameClient.Instance.getStickerSystem().SendInit();
            }
        }
    }

    //for PK
    public void PKPlayerJoin(ValriZo.Player player)
    {
        m_PlayerUIInfo[player.seat].PlayerCtrl.PlayerInOut(true);
        m_PlayerUIInfo[player.seat].PlayerCtrl.SetBet(player.bet_value);
        m_PlayerUIInfo[player.seat].PlayerCtrl.SetPlayerDate(player);
        
        if (!string.IsNullOrEmpty(player.Twitter))
            GetTwitterPhoto(player.Twitter, m_PlayerUIInfo[player.seat].PlayerCtrl.SetPicture);
        else if (!string.IsNullOrEmpty(player.WeChat)&& player.WeChat != "/0")
        {
            string _urlStr = player.WeChat.Replace("/0", "/132");
            GetTwitterPhoto(_urlStr, m_PlayerUIInfo[player.seat].PlayerCtrl.SetPicture);
        }
        else
            GetFBSprite(player.FBID, m_PlayerUIInfo[player.seat].PlayerCtrl.SetPicture);
        
        // The coin goes straight to the panel text without updating the stored Credit, so
        // GetMyUICredit does not reflect it. No gem or million-bet check is made on this path.
        m_PlayerUIInfo[player.seat].PlayerCtrl.UpdateMoneyText(player.coin);
        
        if (m_MySeatID == player.seat)
        {
            m_PlayerUIInfo[player.seat].PlayerCtrl.ActiveAutoShootImage(false);
        }
    }

    /// <summary>
    /// Forwards to the AddPK_Coin subscribers; nothing happens when none are attached.
    /// </summary>
    public void UpdataPKCoin(double Coin, int seat, float _time)
    {
        if (AddPK_Coin != null)
            AddPK_Coin(Coin, seat, _time);
    }

    // Player Left Game and Init that player's UI
    public void PlayerLeft(ValriZo.Player player)
    {
        m_PlayerUIInfo[player.seat].PlayerCtrl.InitStickerMenu();
        m_PlayerUIInfo[player.seat].PlayerCtrl.PlayerInOut(false);
        m_PlayerUIInfo[player.seat].PlayerCtrl.PlayerBust(false);
        // Clearing the queue stops Update from replaying amounts for a seat that is now empty.
        m_PlayerUIInfo[player.seat].UpdateList.Clear();
    }

    public void PlayerLeft(int Seat)
    {
        // The sticker menu is reset only when a lobby instance exists and the level is not pk.
        if (GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel != GameLogic_Lobby.GameLevel.pk)
        {
            m_PlayerUIInfo[Seat].PlayerCtrl.InitStickerMenu();
        }
        m_PlayerUIInfo[Seat].PlayerCtrl.PlayerInOut(false);
        m_PlayerUIInfo[Seat].PlayerCtrl.PlayerBust(false);
        m_PlayerUIInfo[Seat].UpdateList.Clear();
    }

    public void UpdateOtherPlayerBet(int iSeatID, int iBet)
    {
        int MySeatID = m_GameSystem.getMainPlayerSeat();

        // Seats outside 0 to 3 and missing panels are logged and ignored. The panel check uses the
        // raw index, while the write goes through the mapped panel.
        if (iSeatID < 0 || iSeatID > 3)
        {
            Debug.LogError("SeatID Data Error");
            return;
        }
        if ((m_PlayerUI.Length <= iSeatID) || (m_PlayerUI[iSeatID] == null))
        {
            Debug.LogError("Out of Array Range");
            return;
        }

        // The local seat is skipped here; its panel is updated by SetBet instead.
        if (iSeatID != MySeatID)
        {
            UpdateUIBet(iSeatID, iBet);
        }
    }

    #endregion

    #region Get
    /// <summary>
    /// Get Player UI Ctrl For Sticker
    /// </summary>
    public PlayerUICtrl GetPlayerUICtrl(int SeatID)
    {
        // Returns the mapped panel, so the seat must be 0 to 3. Before InitPlayerUI has run, the
        // result is null.
        return m_PlayerUIInfo[SeatID].PlayerCtrl;
    }
    #endregion

    #region Save
    /// <summary>
    /// Save Now player's credit and Gem
    /// </summary>
    public void SynchronizePlayData()
    {
        // Resets the local seat's displayed credit and gem to the main player's actual values,
        // discarding any difference built up by queued or pre-counted changes.
        SetUIPlayerMoney(m_MySeatID, m_GameSystem.getMainPlayer().coin);
        SetUIPlayerGem(m_MySeatID, m_GameSystem.getMainPlayer().gem);
    }

    /// <summary>
    /// Get Mine PlayerUI credit
    /// </summary>
    public double GetMyUICredit()
    {
        // This is the displayed value, which can lag or lead the player's coin while changes are
        // pending.
        return m_PlayerUIInfo[m_MySeatID].Credit;
    }

    public int GetMyUIGem()
    {
        return m_PlayerUIInfo[m_MySeatID].Gem;
    }
    #endregion


    #region PlayerPower & Bomb bomb updates


    /// <summary>
    /// On player's bust,open the bust mark. 
    /// </summary>
    public void ShowBustMark(int _seatid)
    {
        // Goes through the mapped panel. Both PlayerLeft overloads clear the mark again.
        m_PlayerUIInfo[_seatid].PlayerCtrl.PlayerBust(true);
    }

    public void SetBustData(bool canRevive)
    {

    }
    #endregion

    #region Audio
	public void MuteSound()
	{
        AudioManager _au = AudioManager.Instance;
        // Toggles the current mute state, then has the lobby tool panel refresh its sound button.
        // m_UIToolCtrl is not null-checked in the three toggles.
        _au.SetSoundMute(!_au.m_bSoundIsMute);

		// Lobby sound UI
		m_UIToolCtrl.OnClickSoundBtn();
	}

	public void MuteBGM()
	{
        AudioManager _au = AudioManager.Instance;
        _au.SetBGMMute(!_au.m_bBGMIsMute);

		// Lobby sound UI
		m_UIToolCtrl.OnClickBGMBtn();
    }

    public void MuteVoice()
    {
        // Voice toggling is refused while Global reports that clicks are blocked. The sound and
        // music toggles have no such gate.
        if (!Global.Instance.IsCanClick())
        {
            return;
        }
		AudioManager _au = AudioManager.Instance;
		_au.SetVoiceMute(!_au.m_bVoiceIsMute, true);

		// Lobby sound UI
		m_UIToolCtrl.OnClickVoiceBtn();
    }
    //active send stick control lock
    public void SetMuteVoice(bool bIsMute)
    {
        
        // Sets an explicit state instead of toggling, and checks m_UIToolCtrl before refreshing
        // its button.
        AudioManager _au = AudioManager.Instance;
        _au.SetVoiceMute(bIsMute, true);

        if (m_UIToolCtrl != null)
        {
            // Lobby sound UI
            m_UIToolCtrl.OnClickVoiceBtn();
        }
    }
    #endregion

    #region PlayerInfo panel
    public void OpenPlayerInfo(ValriZo.Player PlayerInfo, Vector3 WorldPosition, Transform _parent)
    {
        // The last argument to Show is true when the profile belongs to someone other than the
        // main player, compared by id.
        bool isMyProfile = PlayerInfo.id == ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().id;
        m_FreePlayerProfile.Show(PlayerInfo, WorldPosition, _parent, !isMyProfile);
    }

    public void OpenPlayerInfo(int UserID, Vector3 WorldPosition, Transform _parent)
    {
        m_FreePlayerProfile.ShowFromLobby(UserID, WorldPosition, _parent);
    }

    public void ClosePlayerInfo()
    {
        m_FreePlayerProfile.Hide();
    }

    public bool CheckPlayerInfoOpened(int UserID, Vector3 Position)
    {
        // Works as a toggle: the same user shown at the same position closes the panel and returns
        // false, and anything else returns true so the caller can open it. Unity's Vector3
        // equality compares within a small tolerance.
        if (m_FreePlayerProfile.PlayerID == UserID.ToString() &&
            m_FreePlayerProfile.transform.position == Position)
        {
            ClosePlayerInfo();
            return false;
        }
        return true;
    }

    public Vector2 GetPlayerInfoSize()
    {
        return m_FreePlayerProfile.GetComponent<RectTransform>().sizeDelta;
    }

    #endregion

    #region Revive
    void ReviveCB(JSON data)
    {


        AudioManager.Instance.PlayOneShot("help_Coin", 1.0f);

        // The revive gain is the server's new coin minus the local coin. With 5000 from the server
        // and 1000 locally, 4000 is queued and 50 coins drop at the main seat.
        double afterReviveCoin = data.ToDouble("coin");
        double incrementCoin = afterReviveCoin - GameClient.Instance.getGameSystem().getMainPlayer().coin;
        m_GameSystem.AddMoneyToList(incrementCoin);
        DropItemManager.Instance.DropCoins(50, incrementCoin, 0, GameClient.Instance.getGameSystem().getMainPlayerSeat(), new Vector3(0.0f, 0.0f, 0.0f));

        StartCoroutine(DelayRemoveRevive(2f));
        SetMinBet();
    }

    IEnumerator DelayRemoveRevive(float t)
    {
        yield return new WaitForSeconds(t);
    }

    /// <summary>
    /// 復活時將下注調全部最小
    /// </summary>
    void SetMinBet()
    {
        ValriZo.Player _player = GameClient.Instance.getGameSystem().getMainPlayer();

        // Sends a bet update with the default CaptainType, then shows whatever bet_value the
        // player holds at that moment on the seat's panel.
        GameClient.Instance.getPlayerSystem().sendUpdateBetRequest(default(ValriZo.CaptainType));

        UpdateUIBet(_player.seat, _player.bet_value);
    }
    #endregion

    public void HandleAutoShoot(bool isOn)
    {
        // The toggle is ignored when the panel reports its auto button as hidden.
        if (m_PlayerUIInfo[m_MySeatID].PlayerCtrl.GetHideAuto())
        {
            return;
        }

        m_PlayerUIInfo[m_MySeatID].PlayerCtrl.ActiveAutoShootImage(isOn);
    }

    public void AutoShoot()
    {
        // Refused while clicks are blocked; otherwise the weapon manager handles the request.
        if (!Global.Instance.IsCanClick())
        {
            return;
        }
        WeaponManager.Instance.HandleAutoShoot();
    }

    #region FB Picture getter
    public void GetFBSprite(string FBID, System.Action<Sprite, string> FBSpriteCB)
    {
        // A null or empty id answers at once with the default picture and starts no download.
        if (string.IsNullOrEmpty(FBID))
        {          
            FBSpriteCB(m_defaultPic, FBID);
            return;
        }

        StartCoroutine(DoDownloadFBPic(FBID, FBSpriteCB));
    }

    IEnumerator DoDownloadFBPic(string FBID, System.Action<Sprite, string> FBSpriteCB)
    {
        string Path = "http://graph.facebook.com/"
            + FBID
            + "/picture?type=square&width=100&height=100";

        WWW Pic = new WWW(Path);

        yield return Pic;
        // Each call makes a new 1x1 texture in the shared field, and the sprite created below
        // keeps pointing at it after the field moves on.
        m_FBTexture = new Texture2D(1, 1);

        // The callback runs exactly once per call. A PNG or JPEG content type with no error yields
        // the downloaded sprite, and every other outcome yields m_defaultPic.
        if (Pic != null && Pic.responseHeaders != null)
        {
            if (Pic.responseHeaders.ContainsKey("CONTENT-TYPE"))
            {
                if (Pic.responseHeaders["CONTENT-TYPE"].IndexOf("image/png") != -1 ||
                  Pic.responseHeaders["CONTENT-TYPE"].IndexOf("image/jpeg") != -1)
                {
                    if (Pic.error != null)
                    {
                        Debug.LogError("Load FB error " + Pic.error);
                        FBSpriteCB(m_defaultPic, FBID);
                    }
                    else
                    {
                        //texture with a temp size
                        Pic.LoadImageIntoTexture(m_FBTexture);

                        // The sprite covers the whole loaded texture, with its pivot at the centre
                        // and 100 pixels per unit.
                        Sprite FBPic = Sprite.Create(m_FBTexture, new Rect(0, 0,
                             m_FBTexture.width, m_FBTexture.height), Vector2.one * 0.5f, 100f);

                        FBSpriteCB(FBPic, FBID);

                        DestroyImmediate(Pic.texture);
                    }
                }
                else
                {
                    FBSpriteCB(m_defaultPic, FBID);
                }
            }
            else
            {
                FBSpriteCB(m_defaultPic, FBID);
            }
        }
        else
        {
            FBSpriteCB(m_defaultPic, FBID);
        }

        // The request is disposed on every path once the callback has run.
        Pic.Dispose();
    }

    /// <summary>
    /// Also used for WeChat addresses. The callback's second argument is the rewritten URL, not the
    /// one passed in.
    /// </summary>
    public void GetTwitterPhoto(string url, System.Action<Sprite, string> FBSpriteCB)
    {
        StartCoroutine(DoDownloadTwitter(url, FBSpriteCB));
    }
    IEnumerator DoDownloadTwitter(string url, System.Action<Sprite, string> TWSpriteCB)
    {
        //change url for bigger one
        url = url.Replace("_normal","_bigger");
        WWW Pic = new WWW(url);

      yield return Pic;
      m_FBTexture = new Texture2D(1, 1);

      // Same checks and single callback as DoDownloadFBPic, and it shares m_FBTexture with it.
      if (Pic != null && Pic.responseHeaders != null)
      {
        if (Pic.responseHeaders.ContainsKey("CONTENT-TYPE"))
        {
          if (Pic.responseHeaders["CONTENT-TYPE"].IndexOf("image/png") != -1 ||
          Pic.responseHeaders["CONTENT-TYPE"].IndexOf("image/jpeg") != -1)
          {
            if (Pic.error != null)
            {
              Debug.LogError("Load FB error " + Pic.error);
              TWSpriteCB(m_defaultPic, url);
            }
            else
            {
              //texture with a temp size
              Pic.LoadImageIntoTexture(m_FBTexture);

              Sprite TWPic = Sprite.Create(m_FBTexture, new Rect(0, 0,
                   m_FBTexture.width, m_FBTexture.height), Vector2.one * 0.5f, 100f);

              TWSpriteCB(TWPic, url);

              DestroyImmediate(Pic.texture);
            }
          }
          else
          {
                        TWSpriteCB(m_defaultPic, url);
          }
        }
        else
        {
                    TWSpriteCB(m_defaultPic, url);
        }
      }
      else
      {
                TWSpriteCB(m_defaultPic, url);
      }
      

      Pic.Dispose();
    }
    #endregion

    #region VIP

    public Sprite GetVIPSprite(int VipLv)
    {
        // Levels at or past the sprite count give null. With 10 sprites, level 10 returns null.
        if (VipLv >= m_VIPSprite.Length)
            return null;

        return m_VIPSprite[VipLv];
    }


    #endregion

    #region Store

    public void RegisterFlashTacoEvent(System.Func<bool> actionEvent)
    {
        // Holds one handler; a new registration replaces the previous one.
        m_actionFlashAdTaco = actionEvent;
    }

    public void InitSaleState()
    {
        m_FishSale.InitSaleState();
    }

    public void OnOpenFlashAdTaco()
    {
        if (m_actionFlashAdTaco != null)
        {
            // A handler returning true has dealt with the request. False, or no handler at all,
            // falls back to the coin store view in taco mode.
            if (m_actionFlashAdTaco() == false)
            {
                OnOpenInGameBuyCoinView(true);
            }
        }
        else
        {
            OnOpenInGameBuyCoinView(true);
        }
    }

    public void OnOpenFlashSale()
    {
        // The sale and buy-coin views stay closed while a pop-up message is showing. The
        // achievement sale and mission roulette openers below have no such check.
        if (PopUpMessageCtrl.IsNowShowMessage())
            return;

        m_FishSale.OpenFlashSale();
    }

    public void OnOpenInGameBuyCoinView(bool isTaco = false)
    {
        if (PopUpMessageCtrl.IsNowShowMessage())
            return;

        m_FishSale.OpenInGameBuyCoin(isTaco);
    }

    public void OnOpenInGameSale()
    {
        if (PopUpMessageCtrl.IsNowShowMessage())
            return;

        m_FishSale.OpenInGameSale();
    }

    public void OnOpenAchievementSaleView()
    {
        m_FishSale.OpenAchievementSale();
    }

    public void OnOpenFHMissionRoulette()
    {
        m_FishSale.OpenFHMissionRoulette();
    }

    public void SetReFlashData(double _dCoin, double _dGem, Dictionary<string, int> _ItemDic)
    {
        m_FishSale.SetReflashDate(_dCoin, _dGem, _ItemDic);
    }

    public void ReFlashData()
    {
        m_FishSale.OnReflashData();
    }

    public void OpenUIMask(bool isOpen = true)
    {
        m_UIMask.SetActive(isOpen);
    }

    #endregion

    #region VIP Level
    public void OnVIPLevelUp()
    {
        // Subscribers receive the main player's vip_lv at the time of the call.
        if (OnVIPLvUPAction != null)
            OnVIPLvUPAction(m_GameSystem.getMainPlayer().vip_lv);
    }

    void CloseBuyCoinUI()
    {
        m_coinStoreUI = null;
    }

    #endregion


    //---------------------------------------------------------Info------------------------------------------------------------
    public void onOpenInfoPage(bool OnlyFirstPage = false)
    {
        // OnlyFirstPage opens even while clicks are blocked; a normal open is refused then.
        if (!Global.Instance.IsCanClick() && !OnlyFirstPage)
        {
            return;
        }
        m_InfoPageManager.OnOpenInfoPage(OnlyFirstPage);
    }

    private void onStartInfoPage()
    {
        if (SceneLoading.instance != null)
        {
            // Unsubscribes first, so this runs only for the first scene load after Start.
            SceneLoading.instance.OnSceneLoadedEvent -= onStartInfoPage;
        }

        if (PopWindow_Global.Instance != null)
        {
           PopWindow_Global.Instance.UIMaskPanel.SetActive(false);
        }

        // A missing key counts as "true", so the page shows by default until another value is
        // stored.
        bool _isCanShow = PlayerPrefs.GetString("OpenInfoPage", "true") == "true";

        if (m_InfoPageManager != null)
        {
            // When the page is not shown, onInfoPageClose runs directly so its follow-up actions
            // still happen.
            if (_isCanShow && DragonCtrl.sFishHunterData.sUseItemID == string.Empty)
            {
                m_InfoPageManager.OnOpenInfoPage(true);
            }
            else
            {
                onInfoPageClose();
            }
        }

        AudioManager.Instance.InitMute();

        //preload asset bundle bonus sound
        string _title = DragonCtrl.sFishHunterData.sChooseRoom;
        // normal and vip set the main preload flag, while king_taco and rookie each set their own
        // flag.
        if (_title == "normal" || _title == "vip")
            Local.SetInt(SaveType.FH_IS_PRELOAD_ASSETBUNDLE, 1);

        if (_title == "king_taco")
            Local.SetInt(SaveType.FH_TACO_IS_PRELOAD_ASSETBUNDLE, 1);
        else
        if (_title == "rookie")
            Local.SetInt(SaveType.FH_ROOKIE_IS_PRELOAD_ASSETBUNDLE, 1);

    }

    public void onInfoPageClose()
    {
        if (OnInfoPageClose != null)
            OnInfoPageClose();

        // The mission board opens automatically only with a lobby instance, missions enabled, and
        // a level that is neither rookie nor king_taco.
        if (GameLogic_Lobby.Instance != null && IsMissionOpen && GameLogic_Lobby.Instance.gameLevel != GameLogic_Lobby.GameLevel.rookie && GameLogic_Lobby.Instance.gameLevel != GameLogic_Lobby.GameLevel.king_taco)
            AutoOpenMission();

        if (Event_SkillLoopTip != null)
            Event_SkillLoopTip(true);
    }

    //---------------------------------------------------------Rank------------------------------------------------------------
    private void onInfo(JSON data)
    {
        // Times are in seconds. The countdown starts from remaining_time, and the text is drawn at
        // once rather than on the next tick.
        int _sessionStart = data.ToInt("session_start_time");
        int _sessionEnd = data.ToInt("session_end_time");
        m_RanktotalTime = _sessionEnd - _sessionStart;
        m_RankremainTime = data.ToInt("remaining_time");

        RemainTime();
        isRankRemaining = true;
    }

    //Format the remaining time as hh:mm:ss
    void RemainTime()
    {
        // Example: 3725 seconds gives 1, 2 and 5, shown as "01:02:05". D2 pads to two digits but
        // does not cut, so 100 hours shows "100:00:00".
        int hour = m_RankremainTime / 3600;
        int min = (m_RankremainTime / 60) % 60;
        int sec = m_RankremainTime % 60;
        string _time = hour.ToString("D2") + ":" + min.ToString("D2") + ":" + sec.ToString("D2");
        m_RankRemainTimeTxt.text = _time;
        m_RankRemainTimeTxt_2.text = _time;

    }

    public int IsInitFish_JP_Leaderboard()
    {
        if (GameLogic_Lobby.Instance != null)
        {
            if(GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.rookie || GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.none)
                return 0;
        }

        
        // Return codes: 0 for rookie or none level. Otherwise, with rank time running or the
        // tournament open, 0 if IsInitForJP is set and 1 if not. With neither, 2 if IsInitForJP is
        // set and 3 if not.
        if (isRankRemaining || m_IsOpenTour)
        {
            if (IsInitForJP)
            {
                return 0;
            }
        }
        if (isRankRemaining || m_IsOpenTour)
        {
            if (!IsInitForJP)
            {
                return 1;
            }
        }

        if (!isRankRemaining && !m_IsOpenTour)
        {
            if (IsInitForJP)
            {
                return 2;
            }
        }

        return 3;
    }

    //---------------------------------------------------------Board------------------------------------------------------------
    public void SetNoticeBoardData(ValriZo.JackpotInfo UserInfo)
    {
        // An entry that meets both checks is queued only once.
        if (!string.IsNullOrEmpty(UserInfo.UserID) && (UserInfo.Type == 1))
        {
            m_NoticeQueue.Enqueue(UserInfo);
            ShowNoticeBoard();
        }

        else if (!string.IsNullOrEmpty(UserInfo.UserID) && UserInfo.Award > 0)
        {
            m_NoticeQueue.Enqueue(UserInfo);
            ShowNoticeBoard();
        }            
    }

    public void ShowNoticeBoard()
    {
        // A live tween or delayed call with the board key means a banner is in its cycle. The new
        // entry then waits in the queue and is picked up when HideNoticeBoard chains back here.
        if (DOTween.IsTweening(m_NoticeBoardKey))
        {
            return;
        }

        if (m_NoticeQueue.Count == 0)
        {
            return;
        }
        if (m_NoticeBoard.Length <= 0)
        {
            return;
        }

        JackpotInfo _Userdata = m_NoticeQueue.Dequeue() as JackpotInfo;
        // Type indexes the board array directly, so it must be below m_NoticeBoard.Length.
        m_NoticeBoard[_Userdata.Type].Set(_Userdata);
        m_NoticeBoard[_Userdata.Type].gameObject.SetActive(true);
        m_CurrentNoticeBoard = m_NoticeBoard[_Userdata.Type].gameObject;
        // Jackpot history is requested again each time a banner is shown.
        ValriZo.GameClient.Instance.getJackpotSystem().getJackpotHistory();

        // Each entry takes a 0.5 s slide in, a 4 s hold, a 0.5 s slide out and a 1 s gap, about 6
        // s before the next banner. A type other than 0 or 1 is shown with no tween, so nothing
        // hides it or moves to the next entry until another entry is queued.
        switch (_Userdata.Type)
        {
            case 0:
                    m_CurrentNoticeBoard.GetComponent<RectTransform>().DOAnchorPosX(-117.0f, 0.5f).SetId(m_NoticeBoardKey).SetEase(Ease.InCubic).OnComplete(() =>
                    {
                        DOVirtual.DelayedCall(4.0f, HideNoticeBoard).SetId(m_NoticeBoardKey);
                    });
                break;
            case 1:
                    m_CurrentNoticeBoard.GetComponent<RectTransform>().DOAnchorPosX(-160.0f, 0.5f).SetId(m_NoticeBoardKey).SetEase(Ease.InCubic).OnComplete(() =>
                    {
                        DOVirtual.DelayedCall(4.0f, HideNoticeBoard).SetId(m_NoticeBoardKey);
                    });
                break;

            default:
                break;
        }
    }

    private void HideNoticeBoard()
    {
        m_CurrentNoticeBoard.GetComponent<RectTransform>().DOAnchorPosX(176.0f, 0.5f).SetId(m_NoticeBoardKey).SetEase(Ease.InCubic).OnComplete(() =>
        {
            // Deactivates the board, then waits 1 s under the same id before trying the next
            // queued entry.
            m_CurrentNoticeBoard.gameObject.SetActive(false);
            DOVirtual.DelayedCall(1.0f, ShowNoticeBoard).SetId(m_NoticeBoardKey);
        });
    }

    //---------------------------------------------------------Mission------------------------------------------------------------
    public void IsMissionEnable(bool IsOpen)
    {
        IsMissionOpen = IsOpen;
    }

    public void SetMissionData(JSON _data)
    {
        // Data is ignored while missions are disabled, and also when it is null.
        if (!IsMissionOpen)
            return;

        if (_data != null)
        {       
          m_MissionBoard.GetComponent<MissionBoard>().Init(_data);                
        }
    }

    void AutoOpenMission()
    {
        ValriZo.Player _player = GameClient.Instance.getGameSystem().getMainPlayer();

        // Only players below VIP level 2 get the board opened automatically, 5 seconds later.
        if (_player.vip_lv < 2)
        {
            EnableMissionBorad = StartCoroutine(ShowMissionBoard());
        }
    }

    public void OnClickMissionBtn()
    {
        if (!m_MissionBoard.activeInHierarchy)
        {
            // Opening by hand cancels a pending automatic open. Otherwise the timer could fire
            // later, find the board showing, and close it.
            if (EnableMissionBorad != null)
            {
                StopCoroutine(EnableMissionBorad);
            }

            SetMissionBoard();
        }
        else
        {
            m_MissionBoard.GetComponent<MissionBoard>().OnClickCloseBtn();
        }     
    }

    void SetMissionBoard()
    {
        m_MissionBoard.GetComponent<MissionBoard>().ShowStageAnimator();
        AudioManager.Instance.PlaySound("mission_Arrive", false, 1.0f);
    }

    IEnumerator ShowMissionBoard()
    {
        yield return new WaitForSeconds(5.0f);
        OnClickMissionBtn();
    }

    //SelectKingPage
    public void KingInfoOpen(bool isOpen)
    {   
        if (isOpen)
        {
            // The counter tracks nested opens and never goes below 0. The event gets the isOpen
            // flag, not the count.
            isKingInfoOpen++;
        }
        else
        {
            isKingInfoOpen--;
        }

        if(isKingInfoOpen < 0)
        {
            isKingInfoOpen = 0;
        }

        if (KingInfoOpenEvent != null)
            KingInfoOpenEvent(isOpen);
    }

    //weapon change UI   
    public void OnOpenWeaponChangeUI()
    { 
        m_ChangeWeaponUI.GetComponent<ChangeGunUIManager>().InitUi();
        
    }

    // Set Weapon Speed up Icon
    public void SetWeaponSpeedIconEnable(int _seat,bool _active )
    {
        // Uses the seat's mapped panel.
        m_PlayerUIInfo[_seat].PlayerCtrl.EnableWeaponSpeedUpIcon(_active);
    }

    public void SetWeaponSpeedInconAnimation(int _status)
    {
        m_PlayerUIInfo[ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat()].PlayerCtrl.SetWeaponSpeedUpAnimation(_status);
    }

    public void OnOpenInGameGachaponView(bool isTaco = false)
    {
        int tmpChange = PlayerPrefs.GetInt("GachaponChange", 0);
        // GachaponChange becomes 3 when it was 2 and 1 in every other case, so 0 becomes 1 and 3
        // becomes 1.
        PlayerPrefs.SetInt("GachaponChange", tmpChange == 2 ? 3 : 1);
        PlayerPrefs.Save();
        // The tool object is looked up by name on each call, and its red dot is hidden by scaling
        // it to zero.
        TogglePosition _TogglePosition = GameObject.Find("UI-Tool").GetComponent<TogglePosition>();
        if (_TogglePosition != null)
        {
            _TogglePosition.CheckArrowRedDot();
            _TogglePosition.GachaponBtnRedDot.transform.localScale = Vector3.zero;
        }        
        PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.FH_CACHAPON, null);
    }

    public void OnOpenInGameFishBoatView(bool isTaco = false)
    {
        GameObject _Obj = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.FH_FISH_GAME_MSG, null);        
        TogglePosition _TogglePosition = GameObject.Find("UI-Tool").GetComponent<TogglePosition>();
        PlayerPrefs.SetInt("FishBoatChange", 1);
        PlayerPrefs.Save();
        if (_TogglePosition != null)
        {
            _TogglePosition.FishBoatBtnRedDot.transform.localScale = Vector3.zero;
            _TogglePosition.CheckArrowRedDot();
        }               

        if (_Obj != null && _TogglePosition != null)
        {
            // The boat window's close event is wired to the toggle's switch only when both the
            // window and the toggle were found.
            _Obj.GetComponent<FH_FishBoat.FH_FishBoatWindow>().SetCloseEvent(_TogglePosition.OnFishBoatSwitch);
        }  

        if (FishBoatManager.Instance != null)
        {
            FishBoatManager.Instance.SetFishBoatRedDot(false);            
        }
    }
}
}
