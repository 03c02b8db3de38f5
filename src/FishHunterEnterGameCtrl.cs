/*
 * Runs the room entry popup for the fishing game. SetLayout fills the room text, jackpot and
 * preview art for the chosen room type. SetBtnDataAndCreatBtn turns parallel arrays of level
 * limits and bets into BtnBoxCtrlData entries and spawns one BetBtnBoxCtrl per entry, subscribed
 * to EnterGameEvent, which logs the click and loads the game scene. Each frame, Update mirrors the
 * jackpot label and shows the loading circle until the timeout timer clears it, and then keeps the
 * scroll arrows in step with the winner list. CloseUI shrinks the popup and, once the tween ends,
 * closes it and may offer VIP information.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class FishHunterEnterGameCtrl : PopUpMessageBase
{
    #region - Action -
    public static EventHandler CloseUIEvent = null;
    #endregion

    #region - Class -
    /// <summary>
    /// Plain holder for one jackpot winner; only the sample-data builder near the end creates
    /// these.
    /// </summary>
    public class JPWinnerData
    {
        public string PlayerName;
        public string Country;
        public string FBID;
        public string UserID;

        public double WinNum;
        public Int16 VipLv;

        public JPWinnerData(string _playerName, double _winNum, string _countryName, Int16 _vipLv, string _fbID, string _userID)
        {
            PlayerName = _playerName;
            Country = _countryName;
            FBID = _fbID;
            UserID = _userID;

            WinNum = _winNum;
            VipLv = _vipLv;
        }
    }

    /// <summary>
    /// Instructions handed from SetBtnDataAndCreatBtn to each spawned bet button. RestrictionLevel
    /// stays -1 for unlocked buttons and holds the level limit for locked ones. LockJpVipLevel is
    /// below 0 when the bet has no jackpot.
    /// </summary>
    public class BtnBoxCtrlData
    {
        public BetBtnBoxCtrl.BtnType ButtonBoxType;
        public int RestrictionLevel;
        public double BetNum;

        public Int16 LockJpVipLevel;
        public int RestrictionVipLv; //BetNum 與 LockJpVip 兩者已經算進JpVip，此欄位為提供給下注按鈕lv 鎖

        public BtnBoxCtrlData(BetBtnBoxCtrl.BtnType _type, Int16 _vip, int _level = -1 , double _betNum = -1, int _resrVipLv = 0)
        {
            ButtonBoxType = _type;
            RestrictionLevel = _level;
            BetNum = _betNum;

            LockJpVipLevel = _vip;
            RestrictionVipLv = _resrVipLv;
        }
    }
    #endregion

    #region - Serialized -
    public FishHunterEnterUIContent m_RoomContentCtrl;

    //王冠池
    [SerializeField]
    private GameObject m_JackpotPoolObj;
    [SerializeField]
    private GameObject m_JackpotCloseObj;
    [SerializeField]
    private UILabel m_JackpotPoolCount;


    //跑馬燈
    [SerializeField]
    private GameObject m_WinnerListObj;
    [SerializeField]
    private GameObject m_WinnerBoxPrefab;

    //按鈕
    [SerializeField]
    private GameObject m_ButtonListObj;
    [SerializeField]
    private GameObject m_ButtonBoxPrefab;

    //loading
    [SerializeField]
    private GameObject m_LoadingCircleObj;
    [SerializeField]
    private GameObject m_ArrowSymbolR;
    [SerializeField]
    private GameObject m_ArrowSymbolL;

    //RTP
    [SerializeField]
    private GameObject m_WinRateUpObj;

    //GameName
    [SerializeField]
    private UILabel m_GameNameLabel;

    //CoverImage
    [SerializeField]
    private UISprite m_GameCoverSprite;

    [SerializeField]
    private UISprite m_GamePreviewSprite;

    #endregion

    #region - Local Var -
    /// <summary>
    /// Loading state: m_bIsLoading starts true and Update clears it once m_TimeOutTimer passes
    /// m_fLoadingTimeOut (10 seconds). m_JackpotLabel is the room's own jackpot label, copied each
    /// frame.
    /// </summary>
    private float m_ScrollMoveNum;

    //Loading判定
    private Timer m_TimeOutTimer;
    private UILabel m_JackpotLabel;
    #endregion

    #region - Var -
    private bool m_bIsLoading = true;
    private float m_fAppearTime = 0.2f;
    private float m_fLoadingTimeOut = 10.0f;
    #endregion

    #region - Unity -
    /// <summary>
    /// The timer is reset here, so the loading timeout counts from the popup's first frame.
    /// </summary>
    private void Start()
    {
        m_TimeOutTimer = new Timer();
        m_TimeOutTimer.Reset();

        StartSound();

        SetGameSprites();
    }

    private void Update()
    {
        m_LoadingCircleObj.SetActive(m_bIsLoading);
        if (m_TimeOutTimer.IsAbove(m_fLoadingTimeOut, true) && m_bIsLoading)
        {
            m_bIsLoading = false;
        }

        if (null != m_JackpotLabel)
        {
            // Copies the room's live jackpot text every frame. This happens only after SetLayout
            // has stored a label for the vip or king_taco room.
            m_JackpotPoolCount.text = m_JackpotLabel.text;
        }

        if(false == m_bIsLoading)
        {
            // Arrows are managed only after loading ends, so during loading they keep whatever
            // state they had.
            CheckArrowSymbol();
        }
    }
    #endregion

    #region - Init -

    private void SetGameSprites()
    {
        SetGameCoverSprite();
        SetGamePreviewSprite();
    }

    /// <summary>
    /// The sprite name is set only when the atlas was found, so a missing atlas leaves the sprite
    /// name unchanged.
    /// </summary>
    private void SetGameCoverSprite()
    {
        string coverAtlasName = MachineIconAtlasManager.GetOceanKingCoverAtlasName();
        m_GameCoverSprite.atlas = BundleCtrl.Instance.GetUIAtlas(coverAtlasName);
        string oceanKingCoverSpriteName = MachineIconAtlasManager.GetOceanKingCoverSpriteName();

        if(null != m_GameCoverSprite.atlas)
        {
            m_GameCoverSprite.spriteName = oceanKingCoverSpriteName;
        }
    }

    /// <summary>
    /// Only the atlas is chosen here; SetLayout picks the sprite name by room type.
    /// </summary>
    private void SetGamePreviewSprite()
    {
        string previewAtlasName = MachineIconAtlasManager.GetOceanKingPreviewAtlasName();
        m_GamePreviewSprite.atlas = BundleCtrl.Instance.GetUIAtlas(previewAtlasName); 
    }
    #endregion

    public void SetLayout(FishHunterRoomInfo roomInfo)
    {
        if(null != m_RoomContentCtrl)
        {
            m_RoomContentCtrl.SetData(roomInfo);
        }

        // The game name label is hidden whenever the device language code is "en".
        if(null != m_GameNameLabel && LanguageCtrl.Instance.GetDeviceLangCode() == "en")
        {
            m_GameNameLabel.gameObject.SetActive(false);
        }

        // Room types other than normal, vip and king_taco leave the jackpot objects, the win-rate
        // badge and the preview sprite untouched.
        switch (roomInfo.m_RoomType)
        {
            case FishHunterRoomInfo.RoomType.normal:
                m_JackpotPoolObj.SetActive(false);
                if(null != m_JackpotCloseObj)
                {
                    m_JackpotCloseObj.SetActive(true);
                }
                if (null != m_WinRateUpObj) 
                    m_WinRateUpObj.SetActive(false);

                m_GamePreviewSprite.spriteName = "UIChoose_GamePic_OceanKing";
                break;
            case FishHunterRoomInfo.RoomType.vip:
                m_JackpotPoolObj.SetActive(true);
                if (null != m_JackpotCloseObj)
                {
                    m_JackpotCloseObj.SetActive(false);
                }
                m_JackpotLabel = roomInfo.m_JackpotLabel;
                if (null != m_WinRateUpObj) 
                    m_WinRateUpObj.SetActive(true);

                m_GamePreviewSprite.spriteName = "UIChoose_GamePic_OceanKingVip";
                break;

            case FishHunterRoomInfo.RoomType.king_taco:
                m_JackpotPoolObj.SetActive(true);
                if (null != m_JackpotCloseObj)
                {
                    m_JackpotCloseObj.SetActive(false);
                }
                m_JackpotLabel = roomInfo.m_JackpotLabel;
                if (null != m_WinRateUpObj)
                    m_WinRateUpObj.SetActive(true);
                m_GamePreviewSprite.spriteName = "UIChoose_GamePic_OceanKingTaco";
                break;
        }

    }

    #region - Button Box Setting -
    /// <summary>
    /// The arrays are parallel and indexed alike; each must be at least as long as _betValue. The
    /// loop runs from the last index down, so the last bet becomes the first button. A bet is
    /// unlocked only when both the player's level and VIP level meet its limits. Example: level
    /// limits {0, 10} for a level 5 player give a locked button with RestrictionLevel 10 first,
    /// then an unlocked one with -1.
    /// </summary>
    public void SetBtnDataAndCreatBtn(int[] _limitLv, Int16[] _JplimitVIPLv, int[] _betValue, int[] _limitVipLv ) 
    {
        //自己的Lv
        int iPlayerLevel = UserData.Instance.m_iLv;
        int iPlayerVipLevel = UserData.Instance.m_iVIPLv;

        List<BtnBoxCtrlData> MakeButtonBoxList = new List<BtnBoxCtrlData>();

        for (int i = _betValue.Length - 1; i >= 0; i--)
        {
            BtnBoxCtrlData CtrlDataClass = null;
            if (iPlayerLevel >= _limitLv[i] && iPlayerVipLevel >= _limitVipLv[i])
            {
                //判斷是否會有JP
                if (_JplimitVIPLv[i] >= 0)
                {
                    CtrlDataClass = new BtnBoxCtrlData(BetBtnBoxCtrl.BtnType.UNLOCK_JP_BTN, _JplimitVIPLv[i], -1, _betValue[i], _limitVipLv[i]);
                }
                else
                {
                    CtrlDataClass = new BtnBoxCtrlData(BetBtnBoxCtrl.BtnType.UNLOCK_NO_JP_BTN, _JplimitVIPLv[i], -1, _betValue[i], _limitVipLv[i]);
                }
            }
            else
            {
                //判斷是否會有JP
                if (_JplimitVIPLv[i] >= 0)
                {
                    CtrlDataClass = new BtnBoxCtrlData(BetBtnBoxCtrl.BtnType.LOCK_JP_BTN, _JplimitVIPLv[i], _limitLv[i], _betValue[i], _limitVipLv[i]);
                }
                else
                {
                    CtrlDataClass = new BtnBoxCtrlData(BetBtnBoxCtrl.BtnType.LOCK_NO_JP_BTN, _JplimitVIPLv[i], _limitLv[i], _betValue[i], _limitVipLv[i]);
                }
            }

            MakeButtonBoxList.Add(CtrlDataClass);
        }

        SetBetBtnList(MakeButtonBoxList);
    }

    #endregion

    /// <summary>
    /// The static CloseUIEvent fires before the shrink starts. Over m_fAppearTime (0.2 s) the popup
    /// scales to zero, and the tween then calls DestroyThis by name on this object.
    /// </summary>
    public void CloseUI()
    {
        CloseUIEvent?.Invoke(this , null);
        TweenScale tweenScale;
        tweenScale = TweenScale.Begin(gameObject, m_fAppearTime, Vector3.zero);
        tweenScale.method = UITweener.Method.EaseOut;
        tweenScale.eventReceiver = gameObject;
        tweenScale.callWhenFinished = "DestroyThis";
    }

    /// <summary>
    /// Removing the old buttons first stops the rebuilt list from holding two sets.
    /// </summary>
    public void UpdateBtnListAndCreateBtn(int[] iLimitLv, Int16[] sJpLimitVipLv, int[] iBetValue, int[] iLimitVipLv)
    {

        DeleteBtnList();
        SetBtnDataAndCreatBtn(iLimitLv, sJpLimitVipLv, iBetValue, iLimitVipLv);

    }

    /// <summary>
    /// GetComponentsInChildren without arguments skips inactive children, so only active bet
    /// buttons are destroyed here.
    /// </summary>
    private void DeleteBtnList()
    {
        BetBtnBoxCtrl[] arr = m_ButtonListObj.GetComponentsInChildren<BetBtnBoxCtrl>();
        for(int i = 0; i < arr.Length; i++)
        {
            NGUITools.Destroy(arr[i].gameObject);
        }
    }

    /// <summary>
    /// Runs as the tween's finish callback. After the normal close, players at VIP level 1 or lower
    /// who chose the vip room get the VIP info popup with three tip icons.
    /// </summary>
    private void DestroyThis()
    {
        ClickXButton(null);
        //ClickXButton加入偵測
        if(UserData.Instance.m_iVIPLv <= 1 && DragonCtrl.sFishHunterData.sChooseRoom == "vip")
        {
            JSON msgDataJson = new JSON();
            msgDataJson.fields.Add("isfrombuywindow", false);

            msgDataJson.fields.Add("tipicon", new string[] { PurchaseDiscountTabPage.TipIcon.OceanKing2_Item.ToString(),
                PurchaseDiscountTabPage.TipIcon.OceanKing2_Jackpot.ToString(), PurchaseDiscountTabPage.TipIcon.OceanKing2_VipRoom.ToString() });

            PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.VIP_ALL_INFO_MESSAGE, msgDataJson, true, false, false);

        }
    }

    /// <summary>
    /// The arrows follow the winner list's progress value. Below 0.05 only the right arrow shows,
    /// above 0.95 only the left one, and between them both. A disabled scroll view hides both
    /// arrows.
    /// </summary>
    private void CheckArrowSymbol()
    {
        var ProgressBar = m_WinnerListObj.GetComponent<UIProgressBar>();
        if (!m_WinnerListObj.GetComponent<UIScrollView>().enabled)
        {
            m_ArrowSymbolR.SetActive(false);
            m_ArrowSymbolL.SetActive(false);
        }
        else
        {
            if (ProgressBar.value < 0.05)
            {
                m_ArrowSymbolL.SetActive(false);
                m_ArrowSymbolR.SetActive(true);
            }
            else if (ProgressBar.value > 0.95)
            {
                m_ArrowSymbolR.SetActive(false);
                m_ArrowSymbolL.SetActive(true);
            }
            else
            {
                m_ArrowSymbolR.SetActive(true);
                m_ArrowSymbolL.SetActive(true);
            }
        }//Active的話才做判斷
    }

    private void SetBetBtnList(List<BtnBoxCtrlData> _dataList) 
    {
        int iCount = _dataList.Count;

        for (int i = 0; i < iCount; i++)
        {
            var data = _dataList[i];

            // SaveBoxData must follow straight after instantiation, since the button reads its
            // data on its own first Update.
            GameObject buttonBox = NGUITools.AddChild(m_ButtonListObj, m_ButtonBoxPrefab);

            BetBtnBoxCtrl ctrl = buttonBox.GetComponent<BetBtnBoxCtrl>();
            buttonBox.SetActive(true);
            ctrl.SaveBoxData(data);
            ctrl.EnterGameBtnEvent += EnterGameEvent;

            // Jackpot tag panels join the base class's sort list, so SortPanelDepth below can
            // order them with the popup.
            if (null != ctrl.m_JackPotTagPanel)
                m_UIPanelSortList.Add(ctrl.m_JackPotTagPanel);
        }

        if (null != m_ButtonListObj)
        {
            UIGrid uiGrid = m_ButtonListObj.GetComponent<UIGrid>();
            if (null != uiGrid)
                uiGrid.Reposition();
        }

        SortPanelDepth();
    }

    #region - EnterGameEvent -
    /// <summary>
    /// Runs after BetBtnBoxCtrl.ButtonEvent has stored the chosen bet. It logs the click per room,
    /// and for king_taco also drops the room menu's preload, before loading the FishHunter_Init
    /// scene. Rooms without a match skip logging but still load the scene.
    /// </summary>
    private void EnterGameEvent()
    {
        if (DragonCtrl.sFishHunterData.sChooseRoom == "normal")
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLICK_FISHHUNTER_NORMAL_BET, string.Empty, string.Empty, false);
        }
        else if (DragonCtrl.sFishHunterData.sChooseRoom == "vip")
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLICK_FISHHUNTER_VIP_BET, string.Empty, string.Empty, false);
        }
        else if (DragonCtrl.sFishHunterData.sChooseRoom == "rookie")
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLICK_FISHHUNTER_ROOKIE_BET, string.Empty, string.Empty, false);
        }
        else if (DragonCtrl.sFishHunterData.sChooseRoom == "king_taco")
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLICK_FISHHUNTER_KING_TACO_BET, string.Empty, string.Empty, false);
            FishHunterLobbyMain.Instance.m_RoomMenu.m_PreloadAssetBundleManager.DestroyPreload();
        }

        LoadSceneManager.Instance.LoadScene("FishHunter_Init", false);
    }
    #endregion

    #region - TESTCODE -


    /// <summary>
    /// Builds seven sample winners: six identical entries and one with a long name for checking
    /// label overflow.
    /// </summary>
    private List<JPWinnerData> SetFakeData()
    {
        List<JPWinnerData> tempList = new List<JPWinnerData>();
        for (int i = 0; i < 6; i++)
        {
            tempList.Add(new JPWinnerData("測試玩家", 878787878787, "JP", 3, "100000000000001", "10000001"));
        }
        tempList.Add(new JPWinnerData("測試玩家超長名稱用來檢查顯示的字串", 878787878787, "JP", 5, "100000000000001", "10000001"));

        return tempList;
    }

    /// <summary>
    /// Returns one locked no-JP sample button, with LockJpVipLevel 1 and RestrictionLevel 60.
    /// </summary>
    private List<BtnBoxCtrlData> SetBtnFakeData()
    {
        List<BtnBoxCtrlData> templist = new List<BtnBoxCtrlData>();
        templist.Add(new BtnBoxCtrlData(BetBtnBoxCtrl.BtnType.LOCK_NO_JP_BTN, 1, 60, -1, 0));
        return templist;
    }

    #endregion
}
