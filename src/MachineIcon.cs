/*
 * Drives one machine tile in the lobby list. It copies fields from a MachineData, lays out the
 * picture, level lock, VIP badge, new tag and name label, and builds jackpot counter frames for
 * the icon. SetMachineIcomBySelfData is the full setup pass and needs m_MachineData assigned
 * first, because every step reads it. Download progress arrives through static
 * MachineDownloadManager delegates that SetDownloadEvent adds or removes. When a download
 * finishes, the icon recomputes its state and may ask the menu manager to start the machine.
 * Jackpot setup looks at this icon's neighbours in the builder's icon array to choose linked
 * frames and bridges, and a non-null m_JackpotCounter stops any later frame creation.
 */
using UnityEngine;

public class MachineIcon : MonoBehaviour
{
    /// <summary>
    /// Copied from m_MachineData by SetData and -1 until then. It is the text key for the name
    /// label and is passed to the picture's multi-jackpot reset.
    /// </summary>
    public int m_iMachineID = -1;
    public string m_sMachineID = string.Empty;
    public string m_sMachineName = string.Empty;
    /// <summary>
    /// Player level needed to play. ReFleshIconData shows the picture lock when the user's level is
    /// below it, so the default -1 lets every level pass.
    /// </summary>
    public int m_iMachineLimitLevel = -1;

    /// <summary>
    /// Source of nearly every display decision. Most methods read it without a null check, so it
    /// must be set before SetMachineIcomBySelfData, ReFleshIconData or any jackpot setup runs.
    /// </summary>
    public MachineData m_MachineData;
    /// <summary>
    /// Snapshot of m_MachineData.m_MachineState, refreshed by SetData and ReFleshIconData.
    /// </summary>
    public MachineData.MachineStateType m_state;
    public MachineData.MachineEntranceType m_Enterance;
    
    /// <summary>
    /// When this is null, both download handlers return at once. The overlay, the rate label and
    /// the finish handling (state refresh and auto start) are then skipped too.
    /// </summary>
    public ScrollBarManager m_DownloadBar;
    /// <summary>
    /// Overlay filled with the remaining part (max minus value), so it shrinks as the bar grows. It
    /// is reset to full whenever the bar hides.
    /// </summary>
    public ScrollBarManager m_DownloadBlackSceen;
    public GameObject m_IconRoot;
    public GameObject m_NewTagObj;
    /// <summary>
    /// When true, a finished download requests a machine start through
    /// MachineIconMenuManager.MonoRef. It can only be written, through IsAutoStart.
    /// </summary>
    private bool m_isAutoStart = false;

    public bool IsAutoStart
    {
        set { m_isAutoStart = value; }
    }

    /// <summary>
    /// Level lock overlay. OnClick and SetDownloadTipDisplay read its activeInHierarchy state as
    /// the lock flag.
    /// </summary>
    public GameObject m_LVLockObj;
    public UILabel m_LVLockLabel;
    public UILabel M_LockNumber;
    public GameObject m_LockScaleObj;

    public Transform m_DownloadTipObj;
    public UISprite m_DownloadTipBlackSprite;
    public UISprite m_BlackBlockSprite;
    public Transform m_LockFloatTf;
    public UILabel m_DisplayGameNameLabel;
    public UILabel m_DownloadRateLabel;

    public Transform m_VipLockTf;
    public UISprite m_VipLockSprite;
    public UISpriteLoadAtlas m_ViplockLoadAtlasEn;
    public UISpriteLoadAtlas m_ViplockLoadAtlasJa;
    public UISpriteLoadAtlas m_ViplockLoadAtlasVn;
    public NGUISpriteChange m_ViplockVipSymbolChange;

    #region JP
    public Transform m_JackpotRoot;
    [SerializeField]
    private Transform m_JackpotLinkRoot;
    [SerializeField]
    private Transform m_JackpotLinkCounterRoot;

    public GameObject m_JackpotMultiObj;
    public GameObject m_JackpotSmallObj;
    public GameObject m_JackpotInGameObj;
    public GameObject m_JackpotMustHitObj;
    public GameObject m_JackpotLimitObj;
    public GameObject m_JackpotInGameProgressiveObj;

    public GameObject m_JackpotGoldenReelFrameObj;
    public GameObject m_JackpotDragonGateFrameObj;
    
    public GameObject m_JackpotTipMsgPrefabObj;

    private GameObject m_JackpotTipMsgObj;
    private JackpotTipMessage m_JackpotTipMsg;
    /// <summary>
    /// Counter of the frame built for this icon by any of the three jackpot setup paths. Non-null
    /// means setup already ran, and the previous icon in the array reads it to decide on a bridge.
    /// </summary>
    private MachineJackpotCounter_Base m_JackpotCounter;
    /// <summary>
    /// Counter spanning a group of linked icons. SetLinkJpCounter creates it only once.
    /// </summary>
    private MachineJackpotCounter_Base m_LinkJackpotCounter;

    [SerializeField]
    private MachineIcon_M_Pic m_Machine_Pic;
    public MachineIcon_M_Pic Machine_Pic
    {
        get { return m_Machine_Pic; }
    }

    private bool m_bHideObjWhenClipping = false;
    [SerializeField]
    private GameObject m_LinkingJpFrameNormalObj;
    [SerializeField]
    private GameObject m_LinkingJpFrameLargeObj;
    [SerializeField]
    private GameObject m_LinkingJpBridgeObj;
    [SerializeField]
    private GameObject m_LinkingJpCounter3NormalObj;
    [SerializeField]
    private GameObject m_LinkingJpCounter4NormalObj;
    [SerializeField]
    private GameObject m_LinkingJpCounter1Large2NormalObj;
    private GameObject m_TestObj;
    /// <summary>
    /// Last counter instance made by SetLinkJpCounter. It stays null if neither group layout
    /// matched.
    /// </summary>
    private GameObject m_Counter;

    [SerializeField]
    private string m_JackpotAtlantisNormalFrameObjName;
    [SerializeField]
    private string m_JackpotAtlantisLinkingFrameObjName;

    public MachineJackpotCounter_Base GetJackpotCounter
    {
        get { return m_JackpotCounter; }
    }


    public MachineJackpotCounter_Base GetLinkJackpotCounter
    {
        get { return m_JackpotCounter; }
    }
    #endregion


    private void Awake()
    {
        // Hides the picture lock before any data arrives; ReFleshIconData decides later whether to
        // show it.
        Init();
    }

    private void Init()
    {
        m_Machine_Pic.ShowLock(false);
    }

    public void ReFleshIconData()
    {
        // bIsDownload is not changed anywhere in this method, so only the level and server checks
        // decide the resulting state.
        bool bIsDownload = true;
        bool bIsPlayerLvOK = true;
        bool bIsServerOK = true;

        // Both the coming-soon placeholder and a machine with m_isMachineEnable false count as
        // blocked by the server.
        if (m_MachineData.m_sMachineID == MachineData.Machine_Comingsoon_ID || !m_MachineData.m_isMachineEnable)
            bIsServerOK = false;

        if (!m_MachineData.m_isDownload)
        {
            m_MachineData.m_isDownload = true;
        }

        // Example: at player level 10 with a limit of 15 the lock shows and bIsPlayerLvOK becomes
        // false. At level 15 the player passes, since the test is strict less-than.
        if (UserData.Instance.m_iLv < m_iMachineLimitLevel)
        {
            bIsPlayerLvOK = false;
            m_Machine_Pic.ShowLock(true);
        }
        else
            m_Machine_Pic.ShowLock(false);

        // The inner checks run in order and later ones overwrite m_MachineState. A server block
        // therefore wins over a level lock, and it also hides the lock and the download bar.
        if(!bIsDownload || !bIsPlayerLvOK || !bIsServerOK)
        {
            if(!bIsPlayerLvOK && bIsDownload)
            {
                m_Machine_Pic.ShowLock(true);
                m_MachineData.m_MachineState = MachineData.MachineStateType.CLIENT_DOWNLOAD_BUT_PLAYER_CAN_NOT_PLAY;
            }

            if(!bIsPlayerLvOK && !bIsDownload)
            {
                m_MachineData.m_MachineState = MachineData.MachineStateType.CLIENT_NO_DOWNLOAD_AND_PLAYER_CAN_NOT_PLAY;
            }

            if (bIsPlayerLvOK && !bIsDownload)
            {
                m_MachineData.m_MachineState = MachineData.MachineStateType.CLIENT_NO_DOWNLOAD_BUT_PLAYER_CAN_PLAY;
            }

            if(!bIsServerOK)
            {
                SetDownloadBarVisible(false);
                m_Machine_Pic.ShowLock(false);
                m_MachineData.m_MachineState = MachineData.MachineStateType.SERVER_CAN_NOT_PLAY;
            }
        }
        else
        {
            m_MachineData.m_MachineState = MachineData.MachineStateType.CAN_PLAY;
        }

        m_state = m_MachineData.m_MachineState;
        // The name label depends only on the current language, so it is refreshed along with the
        // state.
        SetMachineNameLabel();
    }

    public Vector2 GetIconSize()
    {
        return m_Machine_Pic.GetIconSize();
    }
    
    private void SetNewTagDisplay()
    {
        bool bIsNewTag = m_MachineData.m_isNewTag;

        // The new tag object is optional in the prefab; when it is missing, the tag is skipped.
        if (m_NewTagObj != null)
            m_NewTagObj.SetActive(bIsNewTag);
    }

    private void SetMachineNameLabel()
    {
        // 日文、泰文、越南文、使用外部 OpenSprite
        if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP
            || LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ENGLISH
            || LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.TH
            || LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
        {
            // English also takes this branch. For these four languages the built-in label is only
            // disabled and no text is set.
            m_DisplayGameNameLabel.enabled = false;
            return;
        }

        // 俄文、印尼文 使用內部 Label 顯示
        string sText = MultLang.GetText(MultLangSet.Game, m_iMachineID);
        // The text is looked up on every call, so a language change shows up on the next refresh.
        MultLang.SetLabel(m_DisplayGameNameLabel, sText);
    }

    private void SetLockObjDisplay()
    {
        // Without any bet info nothing here runs, and the level lock and VIP badge keep whatever
        // state the prefab gave them.
        if (m_MachineData != null && m_MachineData.m_BetInfoJS.Count > 0)
        {
            // Example: if the last entry has unlock_level 20, a level 12 player sees the lock
            // overlay with 20 in both labels.
            int iLockLv = m_MachineData.m_BetInfoJS[m_MachineData.m_BetInfoJS.Count - 1].ToInt("unlock_level");  // 用最大的 Bet

            if (UserData.Instance.m_iLv < iLockLv)
            {
                m_LVLockObj.SetActive(true);
                // 需要等级
                MultLang.SetLabel(m_LVLockLabel, string.Format(MultLang.GetText(MultLangSet.Comm, Txt.GAME_BET_CHOISE_UNLOCK_AT), (iLockLv).ToString()));
                MultLang.SetLabel(M_LockNumber, iLockLv.ToString());
                // Marks the shared data as disabled. A later ReFleshIconData then reports
                // SERVER_CAN_NOT_PLAY, and SetDownloadTipDisplay keeps the tip hidden.
                m_MachineData.m_isMachineEnable = false;
            }
            else
            {
                // Only the overlay is hidden; m_isMachineEnable is not set back to true here.
                m_LVLockObj.SetActive(false);
            }

            // m_sVipLockType picks the badge. "lock" shows VIP_Unlock with a level symbol, "open"
            // shows OpenToAll without the symbol, and any other value hides both.
            if (m_MachineData.m_sVipLockType.Equals("lock"))
            {
                // Large icons use the _Large variant of the sprite name.
                m_VipLockSprite.spriteName = "VIP_Unlock" + (m_MachineData.m_IconSizeType == MachineData.SizeType.LARGE ? "_Large" : string.Empty);
                if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP)
                {
                    m_ViplockLoadAtlasJa.enabled = true;
                    // The Japanese layout moves the VIP symbol to a fixed local position.
                    m_ViplockVipSymbolChange.gameObject.transform.localPosition = new Vector3(-31f, -57f, 0f);
                }
                else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
                {
                    m_ViplockLoadAtlasVn.enabled = true;
                }
                else
                {
                    m_ViplockLoadAtlasEn.enabled = true;
                }
                m_VipLockTf.gameObject.SetActive(true);
                m_ViplockVipSymbolChange.gameObject.SetActive(true);
                // The VIP level becomes a zero-based sprite index clamped to 0..5. For example,
                // level 3 gives 2, level 0 gives 0 and level 9 gives 5.
                int vipLevel = Mathf.Clamp(m_MachineData.m_iVIPLockLevel - 1, 0, 5);
                m_ViplockVipSymbolChange.ChangeSprite(vipLevel);
            }
            else if (m_MachineData.m_sVipLockType.Equals("open"))
            {
                m_VipLockSprite.spriteName = "OpenToAll";
                if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP)
                {
                    m_ViplockLoadAtlasJa.enabled = true;
                }
                else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
                {
                    m_ViplockLoadAtlasVn.enabled = true;
                }
                else
                {
                    m_ViplockLoadAtlasEn.enabled = true;
                }
                m_VipLockTf.gameObject.SetActive(true);
                m_ViplockVipSymbolChange.gameObject.SetActive(false);
            }
            else
            {
                m_VipLockTf.gameObject.SetActive(false);
                m_ViplockVipSymbolChange.gameObject.SetActive(false);
            }
        }
    }

    private void SetDownloadTipDisplay()
    {
        // The tip appears only for an enabled machine that is not downloaded, not level-locked and
        // not the placeholder. It needs SetLockObjDisplay to run first, and it is never hidden
        // here, only by SetDownloadBarVisible(true).
        if ((m_MachineData != null) && (!m_MachineData.m_isDownload) && (!m_LVLockObj.activeInHierarchy) && (m_MachineData.m_isMachineEnable) && m_MachineData.m_sMachineID != "ComingSoon")
        {
            m_DownloadTipObj.gameObject.SetActive(true);
        }
    }

    // 沒有解鎖時按壓機器
    void OnClick()
    {
        // The lock is judged by the overlay being visible in the hierarchy, which also requires
        // all its parents to be active.
        if (m_LVLockObj.activeInHierarchy)
        {
            PlayLockAnimation();
        }
    }

    public void PlayLockAnimation()
    {
        // Skipping while the clip is already playing keeps repeated taps from restarting it
        // partway through.
        if (!m_LockScaleObj.GetComponent<Animation>().isPlaying)
        {
            m_LockScaleObj.GetComponent<Animation>().Play();
        }
    }

    private void SetData()
    {
        // Without data, the cached fields keep their defaults of -1 and empty strings.
        if (m_MachineData == null)
            return;

        m_iMachineID = m_MachineData.m_iMachineID;
        m_sMachineID = m_MachineData.m_sMachineID;
        m_sMachineName = m_MachineData.m_sMachineName;
        m_state = m_MachineData.m_MachineState;
        m_iMachineLimitLevel = m_MachineData.m_iLimitLevel;
        m_Enterance = m_MachineData.m_MachineEnteranceType;

        // The bar starts hidden with zero fill; the download events show it again.
        SetDownloadBarVisible(false);
    }

    // 設定機器的 icon 及 最佳化 統一呼叫
    public void SetMachineIcomBySelfData()
    {
        // Order matters here. SetData fills the IDs that later steps and other icons' jackpot
        // lookups use, and SetLockObjDisplay must come before SetDownloadTipDisplay because the
        // tip checks the lock overlay.
        SetData();
        SetMachineIcon();
        SetTutorial();
        SetNewTagDisplay();
        SetLockObjDisplay();
        SetDownloadTipDisplay();
        SetMachineNameLabel();
    }

    //只有Pic目前在提供
    public void SetMachineIcon()
    {
        // The picture is built first so that SetIconSize can override its sprite sizes.
        m_Machine_Pic.InitUI(m_MachineData);

        SetIconSize();
    }

    //目前將大圖及死亡判斷的設定放在這。
    private void SetIconSize()
    {
        if (m_MachineData.m_sMachineID == "ComingSoon")
        {
            // Coming-soon placeholder body is 348 by 633.
            m_Machine_Pic.m_MachineSprite.width = 348;
            m_Machine_Pic.m_MachineSprite.height = 633;
        }
        else
        {
            if(m_MachineData.m_IconSizeType == MachineData.SizeType.LARGE)
            {
                // Large icons set the title sprite to 679 by 609.
                m_Machine_Pic.m_MachineTitleSprite.width = 679;
                m_Machine_Pic.m_MachineTitleSprite.height = 609;
            }
            else if (m_MachineData.m_iMachineID == 22)
            {
                // Machine 22 keeps the default sizes and only shifts its title sprite.
                m_Machine_Pic.m_MachineTitleSprite.transform.localPosition = new Vector3(3f, -3.72f, 0f);
            }
            else
            {
                // All other icons set the body sprite to 358 by 609.
                m_Machine_Pic.m_MachineSprite.width = 358;
                m_Machine_Pic.m_MachineSprite.height = 609;
            }

        }
    }

    public void SetTutorial()
    {
    }

    public void SetBeginnersGuide( string _machineID )
    {
        // Only the icon whose cached string ID matches gets a focus component named Machine
        // registered with the guide. Each matching call adds one more component.
        if( m_sMachineID == _machineID )
        {
            BeginnersGuide.BGuideFocusObj focusObj = gameObject.AddComponent<BeginnersGuide.BGuideFocusObj>();
            focusObj.m_sName = "Machine";
            focusObj.Register();
        }
    }

    public void SetDownloadEvent(bool _isAdd)
    {
        // Every icon subscribes to the same static delegates, so each broadcast reaches all
        // subscribed icons. Adding twice registers the handlers twice, because delegate += does
        // not check for duplicates.
        if(_isAdd)
        {
            MachineDownloadManager.OnGetDownloadBarDisplayDelegate += SetDownloadBarVisible;
            MachineDownloadManager.OnGetDownloadAmountDelegate += UpdateDownloadProgress;
        }
        else
        {
            MachineDownloadManager.OnGetDownloadBarDisplayDelegate -= SetDownloadBarVisible;
            MachineDownloadManager.OnGetDownloadAmountDelegate -= UpdateDownloadProgress;
        }
    }

    private void OnDestroy()
    {
        // Removing a handler that was never added has no effect, so these removals do nothing
        // harmful when the icon never subscribed.
        SetDownloadEvent(false);
        MachineDownloadManager.OnGetDownloadBarDisplayDelegate -= SetDownloadBarVisible;
        MachineDownloadManager.OnGetDownloadAmountDelegate -= UpdateDownloadProgress;
    }

    public void SetDownloadBarVisible(bool _isVisible)
    {
        if (m_DownloadBar == null) return;
        m_DownloadBar.gameObject.SetActive(_isVisible);
        // Hiding resets the bar to 0 of 1 and the overlay to full. Showing the bar hides the
        // download tip instead.
        if (_isVisible == false)
        {
            m_DownloadBar.SetFillAmount(0, 1);
            if (m_DownloadBlackSceen != null)
            {
                m_DownloadBlackSceen.SetFillAmount(1, 1);
            }
        }
        else
        {
            m_DownloadTipObj.gameObject.SetActive(false);
        }
        
    }
    /// <summary>
    /// 設定進度條
    /// </summary>
    /// <param name="_fValue">目前值 (實際值)</param>
    /// <param name="_fMAx">最大值 排除總平滑值就是1 </param>
    /// <param name="_isFinish">是否下載結束</param>
    public void UpdateDownloadProgress(float _fValue, float _fMAx, bool _isFinish)
    {
        // Example: a value of 0.3 with a max of 1 fills the bar to 0.3, fills the overlay to 0.7
        // and shows 30%.
        if (m_DownloadBar == null) return;
        m_DownloadBar.SetFillAmount(_fValue, _fMAx);
        float _fBlackValue = _fMAx - _fValue;
        if (m_DownloadBlackSceen != null)
        {
            m_DownloadBlackSceen.SetFillAmount(_fBlackValue, _fMAx);
        }
        // The bar stays visible until the download finishes; then it hides and resets.
        SetDownloadBarVisible(!_isFinish);
        SetDownloadRateLabel(_fValue);
        if (_isFinish)
        {
            // On finish the data is marked as downloaded and the state is recomputed. Only after
            // that is the auto start requested, if it is enabled.
            m_MachineData.m_isDownload = true;
            ReFleshIconData();

            if (m_isAutoStart && MachineIconMenuManager.MonoRef != null)
            {
                MachineIconMenuManager.MonoRef.RemoteStartMachine(m_MachineData);
            }
        }
    }

    private void SetDownloadRateLabel(float _fValue)
    {
        // Negative progress is shown as 00%. The "00" format pads to two digits, so 0.05 shows 05%
        // and 1.0 shows 100%.
        if (_fValue < 0f)
        {
            _fValue = 0f;
        }

        if(m_DownloadRateLabel != null)
        {
            MultLang.SetLabel(m_DownloadRateLabel, (_fValue * 100).ToString("00") + "%");
        }
    }

    private bool IsJpCanLink(MachineIconJPData _JpData)
    {
        // Only NORMAL-event data of JACKPOT type may use the linked frames; all other data falls
        // back to the single frames.
        return (_JpData.m_EventType == JackpotEvent.NORMAL) && (_JpData.m_Type == JackpotType.JACKPOT);
    }

    #region Jackpot
    public bool CheckJackpot()
    {
        // An Atlantis frame comes first, then a linked frame when a link ID exists and the data
        // can link, and otherwise the single frame. The method returns true whenever the
        // controller has data for this machine, even if no frame was built.
        MachineIconJPData jpData = LobbyMachineJackpotCtrl.Instance.GetJackpotInfoBysMachineID(m_MachineData.m_sMachineID);

        if (jpData != null)
        {
            if( jpData.m_Frame == JackpotFrame.ATLANTIS )
            {
                SetAtlantisJackpot(jpData);
            }
            else if (!string.IsNullOrEmpty(jpData.m_sLinkID) && IsJpCanLink(jpData))
            {
                SetLinkingJackpotInfo(jpData);
            }
            else
            {
                SetJackpotInfo(jpData);
            }

            return true;
        }

        return false;
    }

    public void SetLinkingJackpotInfo(MachineIconJPData _JpData)
    {
        // Only one frame is ever built per icon.
        if (m_JackpotCounter != null)
            return;

        // machine index
        string machineID = m_MachineData.m_sMachineID;
        // Needs the menu manager and its builder array; this icon's index in the array is what
        // finds the next neighbour.
        MachineIcon[] MachineIconAry = MachineIconMenuManager.MonoRef.m_MachineIconBuilder.m_MachineIconAry;
        if ((MachineIconAry == null) || (MachineIconAry.Length <= 0))
            return;

        int machineIndex = -1;
        // The loop has no break, so with duplicate IDs the last match wins. The index stays -1 if
        // the icon is absent.
        for (int i = 0; i < MachineIconAry.Length; i++)
        {
            if (MachineIconAry[i].m_sMachineID == machineID)
                machineIndex = i;
        }

        // jp frame
        GameObject jpCounterFramePrefab = GetJPObj(_JpData);
        // For a linkable NORMAL frame, GetJPObj returns null unless the icon is FULL or LARGE, and
        // then no frame is built.
        if (jpCounterFramePrefab == null)
            return;
        GameObject frameObj = Instantiate(jpCounterFramePrefab);
        frameObj.transform.parent = m_JackpotLinkRoot;
        frameObj.transform.localScale = Vector3.one;
        frameObj.transform.localPosition = Vector3.zero;

        // jp counter
        m_JackpotCounter = frameObj.GetComponent<MachineJackpotCounter_Base>();
        m_JackpotCounter.SetJackpotCounter(_JpData);

        // bridge
        if (machineIndex != -1 && machineIndex < MachineIconAry.Length-1)
        {
            MachineIconJPData nextMachineIconJPData = (MachineIconAry[machineIndex + 1].m_JackpotCounter != null) ? MachineIconAry[machineIndex + 1].m_JackpotCounter.GetMachineIconJPData : null;
            if (nextMachineIconJPData != null && nextMachineIconJPData.m_sLinkID == _JpData.m_sLinkID)
            {
                jpCounterFramePrefab = m_LinkingJpBridgeObj;
                frameObj = Instantiate(jpCounterFramePrefab);
                // The bridge is parented under the link counter's bridge anchor, so the frame
                // prefab must carry MachineJackpotCounter_Link.
                frameObj.transform.parent = m_JackpotCounter.GetComponent<MachineJackpotCounter_Link>().GetLinkingJpBridgeTf;
                frameObj.transform.localScale = Vector3.one;
                frameObj.transform.localPosition = Vector3.zero;

                m_JackpotCounter.GetComponent<MachineJackpotCounter_Link>().SetBridge(frameObj.GetComponent<MachineJackpotCounter_LinkBridge>());
            }
        }
    }

    public void SetLinkJpCounter(int _iLargeIconCount, int _iNormalIconCount, MachineIconJPData _JPData)
    {
        if (m_LinkJackpotCounter != null)
            return;
            
        if (!IsJpCanLink(_JPData))
            return;


        // Only groups of 3 or 4 normal icons have a counter layout. _iLargeIconCount appears only
        // in the error log.
        if (_iNormalIconCount == 4)
        {
            m_Counter = Instantiate(m_LinkingJpCounter4NormalObj);
        }
        else if(_iNormalIconCount == 3)
        {
            m_Counter = Instantiate(m_LinkingJpCounter3NormalObj);
        } 

        if (m_Counter == null)
        {
            Debug.LogError("[jackpot] Linking Jackpot Error , Dont have this Link Type !! _iNormalIconCount : " + _iNormalIconCount + " , _iLargeIconCount : " + _iLargeIconCount);
            return;
        }

        m_Counter.transform.parent = m_JackpotLinkCounterRoot;
        m_Counter.transform.localScale = Vector3.one;
        // Fixed offset below the link counter root.
        m_Counter.transform.localPosition = new Vector3(0f, -24.36f, 0f);

        m_LinkJackpotCounter = m_Counter.GetComponent<MachineJackpotCounter_Base>();
        m_LinkJackpotCounter.SetJackpotCounter(_JPData);
    }


    public void SetAtlantisJackpot(MachineIconJPData _Data)
    {
        if (_Data == null)
            return;

        if (m_JackpotCounter != null)
            return;


        int ConfigType = 0;     //<! 0 : 一般       , 1 : AF_Jp_Pic_Normal         , 2 : AF_Jp_Frame_Double

        // ConfigType becomes 2 when the next icon shares this link ID. It becomes 0 when only the
        // previous icon does, in which case no frame is built here and only the picture is reset.
        // Otherwise it is 1.
        string machineID = m_MachineData.m_sMachineID;
        MachineIcon[] MachineIconAry = MachineIconMenuManager.MonoRef.m_MachineIconBuilder.m_MachineIconAry;
        if ((MachineIconAry == null) || (MachineIconAry.Length <= 0))
            return;

        MachineIcon MachineIcon_this = null;
        MachineIcon MachineIcon_next = null;
        MachineIcon MachineIcon_prev = null;

        string sMachineIcon_other = string.Empty;

        // This search stops at the first match, so the neighbours are those of the first icon with
        // this ID.
        for (int i = 0; i < MachineIconAry.Length; i++)
        {
            if (MachineIconAry[i].m_sMachineID == machineID)
            {
                MachineIcon_this = MachineIconAry[i];

                if (i < MachineIconAry.Length - 1)
                    MachineIcon_next = MachineIconAry[i + 1];

                if (i > 0)
                    MachineIcon_prev = MachineIconAry[i - 1];

                break;
            }
        }

        if( MachineIcon_this == null )
            return;

        // next
        if( MachineIcon_next != null )
        {
            MachineIconJPData nextMachineIconJPData = LobbyMachineJackpotCtrl.Instance.GetJackpotInfoBysMachineID(MachineIcon_next.m_sMachineID);
            // Both link IDs must be non-empty, so two machines without a link never pair.
            if ( nextMachineIconJPData != null && !string.IsNullOrEmpty(nextMachineIconJPData.m_sLinkID) && !string.IsNullOrEmpty(_Data.m_sLinkID) && nextMachineIconJPData.m_sLinkID == _Data.m_sLinkID)
            {
                ConfigType = 2;
                sMachineIcon_other = MachineIcon_next.m_sMachineID;
            }
            else
            {
                ConfigType = 1;
            }
        }
        else
        {
            ConfigType = 1;
        }

        // prev
        if( MachineIcon_prev != null && ConfigType == 1 )
        {
            MachineIconJPData preMachineIconJPData = LobbyMachineJackpotCtrl.Instance.GetJackpotInfoBysMachineID(MachineIcon_prev.m_sMachineID);
            if (preMachineIconJPData != null && !string.IsNullOrEmpty(preMachineIconJPData.m_sLinkID) && !string.IsNullOrEmpty(_Data.m_sLinkID) && preMachineIconJPData.m_sLinkID == _Data.m_sLinkID)
            {
                ConfigType = 0;
            }
            else
            {
                ConfigType = 1;
            }
        }
             

        GameObject goJackpot = null;

        switch (ConfigType)
        {
            case 0:
                if (m_Machine_Pic != null)
                {
                    m_Machine_Pic.ReSetMachineIconForMultiJp(m_iMachineID);
                }
                break;
            case 1:
                // If the bundle lookup by name fails, m_JackpotCounter stays null, so a later call
                // can try again.
                GameObject AF_Jp_Normal_Prefab = BundleCtrl.Instance.GetResObject(m_JackpotAtlantisNormalFrameObjName) as GameObject;

                if (AF_Jp_Normal_Prefab == null)
                    break;

                goJackpot = Instantiate(AF_Jp_Normal_Prefab);
                goJackpot.transform.parent = m_JackpotRoot;
                goJackpot.transform.localScale = Vector3.one;

                // Outside the lobby state the frame sits 63 units lower.
                goJackpot.transform.localPosition = (DragonCtrl.State == DragonCtrl.DragonState.LOBBY) ? Vector3.zero : new Vector3(0, -63);

                if (goJackpot != null)
                {
                    m_JackpotCounter = goJackpot.GetComponent<MachineJackpotCounter_Atlantis>();
                    m_JackpotCounter.SetJackpotCounter(_Data);
                }



                break;
            case 2:
                GameObject AF_Jp_Frame_Double_Prefab = BundleCtrl.Instance.GetResObject(m_JackpotAtlantisLinkingFrameObjName) as GameObject;
                goJackpot = Instantiate(AF_Jp_Frame_Double_Prefab);
                goJackpot.transform.parent = m_JackpotRoot;
                // The double frame is scaled by 1.6 and shifted 180 to the right, with the same
                // 63-unit drop outside the lobby.
                goJackpot.transform.localScale = (Vector3.one * 1.6f);

                goJackpot.transform.localPosition = (DragonCtrl.State == DragonCtrl.DragonState.LOBBY) ? new Vector3(180f, 0f, 0f) : new Vector3(180, -63, 0f);

                if (goJackpot != null)
                {
                    m_JackpotCounter = goJackpot.GetComponent<MachineJackpotCounter_Atlantis>();

                    MachineJackpotCounter_Atlantis targeAtlantis = (MachineJackpotCounter_Atlantis)m_JackpotCounter;
                    // The counter receives the next icon's machine ID along with this icon's data.
                    targeAtlantis.SetDoubleJackpotCounter(_Data, sMachineIcon_other);
                }

                if (m_Machine_Pic != null)
                {
                    m_Machine_Pic.ReSetMachineIconForMultiJp(m_iMachineID);
                }

                break;
            default:

                break;
        }
        
    }

    public void SetJackpotInfo(MachineIconJPData _Data)
    {
        if (_Data == null)
            return;

        // The frame is built only once; later calls just push fresh data into the existing
        // counter.
        if (m_JackpotCounter == null)
        {
            GameObject goJackpot = GetJPObj(_Data);
            if (goJackpot == null)
                return;
            GameObject jackpot = Instantiate(goJackpot);
            jackpot.transform.parent = m_JackpotRoot;
            jackpot.transform.localScale = Vector3.one;

            Vector3 buildPos = (DragonCtrl.State == DragonCtrl.DragonState.LOBBY) ? Vector3.zero : new Vector3(0, -63);
            jackpot.transform.localPosition = buildPos;

            m_JackpotCounter = jackpot.GetComponent<MachineJackpotCounter_Base>();

            if (m_JackpotCounter != null)
            {
                // Large icons widen the counter background to 448.
                if (m_MachineData.m_IconSizeType == MachineData.SizeType.LARGE)
                {
                    m_JackpotCounter.SetBackgroundSize(448);
                }
            }

            // GRAND jackpots also reset the picture through ReSetMachineIconForMultiJp.
            if (JackpotNumberCount.MonoRef.GetJackpotType(_Data.m_sMachineID) == JackpotType.GRAND)
            {
                if (m_Machine_Pic != null)
                {
                    m_Machine_Pic.ReSetMachineIconForMultiJp(m_iMachineID);
                }
            }
        }

        m_JackpotCounter.SetJackpotCounter(_Data);
    }

    private GameObject GetJPObj(MachineIconJPData _Data)
    {
        GameObject goJackpot = null;

        // Frame types other than NORMAL, GOLDEN_REEL and DRAGON_GATE return null, and the callers
        // then build nothing.
        switch (_Data.m_Frame)
        {
            case JackpotFrame.NORMAL:
                // Within NORMAL the checks run in order: linkable data, then INGAME type,
                // PROGRESSIVE type, LIMIT event, MUST_HIT event, and finally GRAND versus small.
                // Linkable data on an icon that is neither FULL nor LARGE returns null instead of
                // falling through to the later checks.
                if ( (!string.IsNullOrEmpty(_Data.m_sLinkID) && IsJpCanLink(_Data)) )
                {
                    if(m_MachineData.m_IconSizeType == MachineData.SizeType.FULL)
                    {
                        goJackpot = m_LinkingJpFrameNormalObj;
                    }
                    else if(m_MachineData.m_IconSizeType == MachineData.SizeType.LARGE)
                    {
                        goJackpot = m_LinkingJpFrameLargeObj;
                    }
                }
                else if (_Data.m_Type == JackpotType.INGAME)
                {
                    goJackpot = m_JackpotInGameObj;
                }
                else if (_Data.m_Type == JackpotType.PROGRESSIVE)
                {
                    goJackpot = m_JackpotInGameProgressiveObj;
                }
                else if (_Data.m_EventType == JackpotEvent.LIMIT)
                {
                    goJackpot = m_JackpotLimitObj;
                }
                else if (_Data.m_EventType == JackpotEvent.MUST_HIT)
                {
                    goJackpot = m_JackpotMustHitObj;
                }
                else
                {
                    goJackpot = ((JackpotNumberCount.MonoRef.GetJackpotType(_Data.m_sMachineID) == JackpotType.GRAND) ? m_JackpotMultiObj :
                                                                                                                                            m_JackpotSmallObj);
                }
            break;
            case JackpotFrame.GOLDEN_REEL:
                goJackpot = m_JackpotGoldenReelFrameObj;
            break;
            case JackpotFrame.DRAGON_GATE:
                goJackpot = m_JackpotDragonGateFrameObj;
            break;
        }

        return goJackpot;
    }
    #endregion
}
