/*
 * Keeps one scene instance that fronts a TopBarManager component, using the inspector value or
 * else finding it by the "TopBar" tag and reparenting it under the object tagged "TopBarRoot".
 * Awake stores the static reference and pushes the user's level, experience and coins from
 * UserData into the bar. Start subscribes to gem updates and flash-sale switches, and OnDestroy
 * removes them and clears the references. The panel, level, experience, coin and gem methods call
 * CheckTopBar first, which retries the lookup lazily, and do nothing if no bar exists. Button
 * helpers enable or query bar buttons by the Button enum, and click handlers open windows and log
 * player events.
 */
using UnityEngine;

#region TopBar MainRoot 是refactory過後的新版本方便繼續相接inherit TopBarMainRoot 來簡化程式
public class TopBarMainRoot : MonoSingleton<TopBarMainRoot> //為了目前的遊戲兼容, 所以需要先相接到TopBarRootPT 一般使用新的, InGame比較複雜先暫時沿用, 但也逐步修改
#endregion
{
    #region Const
    #endregion

    #region Structure
    /// <summary>
    /// Selects which bar object SetButtonEnable and CheckButtonEnable act on; the explicit values
    /// keep each member's number fixed if members are reordered.
    /// </summary>
    public enum Button
    {
        #region TopBarMainRoot.Button
        TOOL_BUTTON     = 0,
        BACK_BUTTON     = 1,
        MAILBOX_BUTTON  = 2,
        COINSHOP_BUTTON = 3,
        FEEDBACK_BUTTON = 4,
        EVENT_BUTTON    = 5,
        JACKPOT_SCREEN_BUTTON = 6,
        INFO_BUTTON = 7,
        FU_BAG_BUTTON       = 8,
        #endregion
    }
    #endregion

    #region Variable
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so MonoRef is null before this component wakes and
    /// after it is destroyed.
    /// </summary>
    private static TopBarMainRoot s_monoRef = null;

    //TopBar Setting
    private GameObject m_TopBarObj; //if need topbar reference from other scirpt use this to find it

    /// <summary>
    /// When this is assigned in the inspector, Awake skips the tag lookup and m_TopBarObj stays
    /// unset; the manager is still used directly by every forwarding method.
    /// </summary>
    public TopBarManager m_TopBarManager; //新版的會在Prefabs之下預放, 一定要有拉進去
    /// <summary>
    /// Only read by GetCoinSymbolTransform; nothing in this class assigns it, so it must come from
    /// the inspector or that getter returns null.
    /// </summary>
    public GameObject    m_CoinSymbolObj; //給效果的地方
    public GameObject    m_GemSymbolObj; //gem 也是

    private string m_sTopBarPrefabName = "MainTopBar";               //TopBar Prefab Name 還是先不移除以免遊戲程式中有相依性
    #endregion

    #region Propoerty
    /// <summary>
    /// Exposes the instance recorded in Awake rather than searching the scene, so callers must run
    /// after Awake to get a non-null value.
    /// </summary>
    public static TopBarMainRoot MonoRef { get { return s_monoRef; } }
	#endregion

    #region Overried Function
    /// <summary>
    /// Order inside matters: the bar lookup must finish before the initial values are pushed,
    /// because those update calls go through CheckTopBar and silently drop the values if no bar is
    /// found yet.
    /// </summary>
    void Awake() //如果這個超早call 是有用的, 會很早就把這個文件的實例先給讀到, 但是會有順序問題
    {
        //Init
        s_monoRef = this;
        // Renames the host GameObject every time, whatever name it had in the scene.
        name = "TopBarScriptRoot";

        //若一開始就沒有加入到Scene中, 則此處動態加入
        //load banner Prefab or Find with somewhere attachJ
        if (m_TopBarManager == null && GameObject.FindWithTag("TopBar") != null)
        {
            // A tagged object without a TopBarManager gives null here, which leaves m_TopBarObj
            // unset and lets CheckTopBar try the search again later.
            m_TopBarManager = GameObject.FindWithTag("TopBar").GetComponent<TopBarManager>();
            if (m_TopBarManager != null)
            {
                m_TopBarObj = m_TopBarManager.gameObject;
                GameObject tRoot = GameObject.FindWithTag("TopBarRoot");
                // Without a TopBarRoot the bar stays under its current parent.
                if (tRoot != null) m_TopBarObj.transform.parent = tRoot.transform;
            }
        }

        #region    //Init Value
        //exp
        UpdateExpBarLevel(UserData.Instance.m_iLv);
        // Passes 0 as the current value and the stored experience as the target, so the bar is set
        // from the saved minimum, amount and maximum in one call.
        UpdateExpBarExp(UserData.Instance.m_dExpMin, 0, UserData.Instance.m_dExpNum, UserData.Instance.m_dExpMax);

        //coin
        UpdateCoinBank(UserData.Instance.m_dCoinNum);
        #endregion
    }

    void Start()
    {
        // Subscriptions made here are undone in OnDestroy; adding a handler in one place without
        // removing it in the other would leave UserData calling a destroyed component.
        RegisterEvent();

        // If FlashSaleRoot has no instance at Start, the flash-sale switch is never subscribed,
        // and nothing here retries later.
        if (FlashSaleRoot.Instance != null) FlashSaleRoot.Instance.OnFlashSaleSwitch += SetSuperDealBtnUIDisPlay;
    }

    void OnDestroy()
    {
        UnregisterEvent();

        // Mirrors the subscription in Start with the same instance check.
        if (FlashSaleRoot.Instance != null) FlashSaleRoot.Instance.OnFlashSaleSwitch -= SetSuperDealBtnUIDisPlay;

        m_TopBarObj = null;

        m_TopBarManager = null;

        // Clearing the static reference last means MonoRef reports null once this component is
        // gone.
        s_monoRef = null;
    }
    #endregion

    #region Function
    /// <summary>
    /// Returns true at once when both references are set. Otherwise it asks FindTopBar. Example:
    /// manager set in the inspector but m_TopBarObj null, so FindTopBar skips its search and
    /// returns the existing manager, giving true on every call.
    /// </summary>
    private bool CheckTopBar()
    {
        if (m_TopBarManager == null || m_TopBarObj == null)
        {
            if (FindTopBar() == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        return true;
    }

    /// <summary>
    /// Searches only while the manager is null, so an already set manager is never replaced; the
    /// return value is whatever the manager field holds afterwards, possibly still null.
    /// </summary>
    private TopBarManager FindTopBar()
    {
        //If there is no topbar find topbar from scene, if there is, set it.
        if (m_TopBarManager == null && GameObject.FindWithTag("TopBar") != null)
        {
            m_TopBarManager = GameObject.FindWithTag("TopBar").GetComponent<TopBarManager>();
            if (m_TopBarManager != null)
            {
                m_TopBarObj = m_TopBarManager.gameObject;
                GameObject tRoot = GameObject.FindWithTag("TopBarRoot");
                // Like Awake, this path tolerates a missing TopBarRoot and leaves the bar under
                // its current parent.
                if(tRoot != null)
                {
                    // Reparents every time the search succeeds; Unity keeps the bar's world
                    // transform unchanged by default when parent is assigned this way.
                    m_TopBarObj.transform.parent = tRoot.transform;
                }
            }
        }

        return m_TopBarManager;
    }

    #region Panel
    /// <summary>
    /// Forwards the starting depth for the bar's panels; does nothing without a bar.
    /// </summary>
    public void SortTopBarPanel(int _iDepth)
    {
        if (!CheckTopBar())
        {
            return;
        }

        m_TopBarManager.SetPanelDepthStartWith(_iDepth);
    }

    /// <summary>
    /// Yields 0 when no bar can be found, so callers cannot tell an absent bar from a real depth of
    /// 0.
    /// </summary>
    public int GetPanelFinelDepth
    {
        get
        {
            if (!CheckTopBar())
            {
                return 0;
            }
            return m_TopBarManager.GetPanelFinelDepth;
        }
    }

    public void SetMainPanelStatic(bool _isStatic)
    {
        if (!CheckTopBar())
        {
            return;
        }

        m_TopBarManager.SetMainPanelStatic(_isStatic);
    }

    #endregion

    #region Reference Current TopBar Icon
    /// <summary>
    /// The local stays null, so the result is the symbol's transform or null.
    /// </summary>
    public Transform GetCoinSymbolTransform()
    {
        Transform tCoinSymbolTransform = null;

        if (m_CoinSymbolObj != null)
        {
            return m_CoinSymbolObj.transform;
        }

        return tCoinSymbolTransform;
    }

    /// <summary>
    /// Unlike the panel and value methods, this reads m_TopBarManager without CheckTopBar, so the
    /// manager must already be set before it is called.
    /// </summary>
    public Transform GetMailBoxSymbolTransform()
    {
        Transform tMailBoxSymbolTransform = null;

        if (m_TopBarManager.m_MailBoxButtonObj != null)
        {
            return m_TopBarManager.m_MailBoxButtonObj.transform;
        }

        return tMailBoxSymbolTransform;
    }

    /// <summary>
    /// Same precondition as GetMailBoxSymbolTransform: the manager must already be set.
    /// </summary>
    public Transform GetEventSymbolTransform()
    {
        Transform tEventSymbolTransform = null;

        if (m_TopBarManager.m_EventSystemButtonObj != null)
        {
            return m_TopBarManager.m_EventSystemButtonObj.transform;
        }

        return tEventSymbolTransform;
    }

    /// <summary>
    /// Returns null when the gem symbol was not assigned in the inspector.
    /// </summary>
    public Transform GetGemSymbolTransform()
    {
        Transform tGemSymbolTransform = null;

        if (m_GemSymbolObj != null)
        {
            return m_GemSymbolObj.transform;
        }

        return tGemSymbolTransform;
    }
    #endregion

    /// <summary>
    /// 切換上方Topbar 為輕量版或者是原生版
    /// </summary>
    public void ChangeTopBarType()
    {
        // The switch itself is delegated to SetTopBarDisplay; this only guards against a missing
        // bar.
        if (!CheckTopBar())
        {
            return;
        }

        m_TopBarManager.SetTopBarDisplay();
    }

    #region Level
    public void UpdateExpBarLevel(int _iLevel)
    {
        if (!CheckTopBar())
        {
            return;
        }

        m_TopBarManager.SetLevel(_iLevel);
    }
    #endregion

    #region Exp
    /// <summary>
    /// 更新EXP 長度, 包含 Min, Target 的設定
    /// </summary>
    /// <param name="_dMin"></param>
    /// <param name="_dCurrent"></param>
    /// <param name="_dTarget"></param>
    /// <param name="_dMax"></param>
    public void UpdateExpBarExp(double _dMin, double _dCurrent, double _dTarget, double _dMax)
    {
        if (!CheckTopBar())
        {
            return;
        }

        m_TopBarManager.UpdateExp(_dMin, _dCurrent, _dTarget, _dMax);
    }

    /// <summary>
    /// Same as UpdateExpBarExp but passes no current value, leaving TopBarManager.UpdateExpContinue
    /// to work from the bar's present state.
    /// </summary>
    public void UpdateExpBarExpContinue(double _dMin, double _dTarget, double _dMax)
    {
        if (!CheckTopBar())
        {
            return;
        }

        m_TopBarManager.UpdateExpContinue(_dMin, _dTarget, _dMax);
    }
    #endregion

    #region Coins
    /// <summary>
    /// 以目前的bank value + _dPlusValue 來做更新
    /// </summary>
    /// <param name="_dPlusValue"></param>
    public void UpdateCoinBankWithPlusValue(double _dPlusValue, bool _isAnimation = false)
    {
        if (!CheckTopBar())
        {
            return;
        }

        // Adds to the coin counter's target, not its displayed value, so calls during an animation
        // accumulate. Example: target 1000, two calls of +250 give UpdateCoin(1250) then
        // UpdateCoin(1500).
        m_TopBarManager.UpdateCoin(m_TopBarManager.m_CoinBank.m_CoinNumber.dTargetNumber + _dPlusValue, _isAnimation);
    }

    /// <summary>
    /// 直接指定_dTarget 來做更新Coin
    /// </summary>
    /// <param name="_dTarget"></param>
    public void UpdateCoinBank(double _dTarget, bool _isAnimation = false)
    {
        if (!CheckTopBar())
        {
            return;
        }
        m_TopBarManager.UpdateCoin(_dTarget, _isAnimation);
    }

    /// <summary>
    /// 直接指定_dTarget 來做更新Gem
    /// </summary>
    /// <param name="_dTarget"></param>
    public void UpdateGemBank(double _dTarget, bool _bIsAnimation = false)
    {
        if (!CheckTopBar())
        {
            return;
        }

        m_TopBarManager.UpdateGem(_dTarget, _bIsAnimation);
    }

    /// <summary>
    /// Handler for UserData.OnUpdateGemCallBack; always reads the user's current gem count and
    /// animates the change.
    /// </summary>
    void UpdateGem()
    {
        UpdateGemBank(UserData.Instance.m_dGemNum, true);
    }

    public void SetGemUIShow(bool _isEnable)
    {
        if (!CheckTopBar())
        {
            return;
        }

        m_TopBarManager.SetGemUIShow(_isEnable);
    }
    #endregion

    #region Button
    #region Tool Button
    /// <summary>
    /// Ignores the click while a popup message is showing; it does not run CheckTopBar, so the
    /// manager must be set.
    /// </summary>
    public void ClickToolPanelButton()
    {
        if (PopUpMessageCtrl.IsNowShowMessage())
        {
            return;
        }

        m_TopBarManager.OpenToolWindow();
    }
    #endregion

    #region Event Button
    public void ClickEventbutton()
    {
        if (!CheckTopBar())
        {
            return;
        }

        m_TopBarManager.PopupEventWindow();
    }
    #endregion

    #region Exchange Coin Button
    /// <summary>
    /// Opens the shop and logs the tap with no popup check; the default page is "coin" and the flag
    /// defaults to false.
    /// </summary>
    public void ClickCoinButton(bool bTacoCall =false, string _sPage = "coin")
    {
            m_TopBarManager.OpenCoinShopWindow(bTacoCall, _sPage);

        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_BUY_COINS_ON_TOPBAR, string.Empty, string.Empty, false);
    }

    /// <summary>
    /// Sets the process flag on TacoCtrl before choosing a window, so both branches run with it
    /// already true.
    /// </summary>
    public void TriggerBuyCoin()
    {
        TacoCtrl.Instance.m_bIsTacoProcess = true;

        // The flash-sale path is taken only when the sale is enabled and its button instance
        // exists; otherwise the coin shop opens with the flag set to true on the "coin" page, and
        // each branch logs its own event.
        if(BuyCtrl.s_FlashSaleInfo.enable && FlashSaleButton.MonoRef != null)
        {
            FlashSaleButton.MonoRef.ClickButton(true);
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TRIGGER_BUY_COIN_OPEN_FLASH_SALE, string.Empty, string.Empty, false);
        }
        else
        {
            m_TopBarManager.OpenCoinShopWindow(true, "coin");

            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TRIGGER_BUY_COIN_OPEN_BUY_COIN_WINDOW, string.Empty, string.Empty, false);
        }

    }
    #endregion

    #region Back Button
    public void ClickBackButton()
    {
        // The event is logged before navigation starts.
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.GO_BACK_TO_GENERAL_LOBBY, string.Empty, string.Empty, false);

        m_TopBarManager.BackToLobby();
    }
    #endregion

    #region Mailbox Button
    /// <summary>
    /// 打開信箱界面
    /// </summary>
    public void ClickMailBoxButton()
    {
        // Same popup guard as the tool and feedback buttons.
        if (PopUpMessageCtrl.IsNowShowMessage()) return;

        m_TopBarManager.OpenMailBoxWindow();
    }

    public void OpenNewsWindow()
    {
        if (PopUpMessageCtrl.IsNowShowMessage()) return;

        m_TopBarManager.OpenNewsWindow();
    }

    #endregion

    #region Feedback Button
    public void ClickFeedbackButton()
    {
        if (PopUpMessageCtrl.IsNowShowMessage())
        {
            return;
        }

        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_ON_CUSTOMER_SERVICE_CENTER, string.Empty, string.Empty, false);

        m_TopBarManager.OpenFeedbackWindow();
    }
    #endregion


    /// <summary>
    /// 統一個介面可以關閉指定按鈕的點選
    /// </summary>
    /// <param name="_Button"></param>
    /// <param name="_isEnable"></param>
    public void SetButtonEnable(Button _Button , bool _isEnable)
    {
        // Checks only the field and does not call FindTopBar, so before the bar has been found
        // this does nothing.
        if (m_TopBarManager == null)
        {
            return;
        }

        GameObject tButtonObj = null;
        UIButton tUIButton = null;
        switch (_Button)
        {
            case Button.BACK_BUTTON:
                {
                    tButtonObj = m_TopBarManager.m_BackButtonObj;
                    // GetComponent is called on the stored object without a null check, so the
                    // back button object must be assigned; the same holds for the mailbox, tool,
                    // feedback and event cases.
                    tUIButton = tButtonObj.GetComponent<UIButton>();
                    if (tUIButton != null)
                    {
                        BaseFunc.SetButtonEnble(tUIButton, _isEnable);
                    }
                    break;
                }
            case Button.COINSHOP_BUTTON:
                {
                    tButtonObj = m_TopBarManager.m_CoinButtonObj;

                    if (m_TopBarManager.m_CoinUIButtonAry != null)
                    {
                        for (int i = 0; i < m_TopBarManager.m_CoinUIButtonAry.Length; i++)
                        {
                            // Turns off both the UIButton component and its collider for each coin
                            // button, so the button neither shows as active nor receives hits.
                            m_TopBarManager.m_CoinUIButtonAry[i].enabled = _isEnable;
                            Collider tCollider = m_TopBarManager.m_CoinUIButtonAry[i].GetComponent<Collider>();
                            if (tCollider != null)
                            {
                                tCollider.enabled = _isEnable;
                            }
                        }
                    }
                    break;
                }
            case Button.MAILBOX_BUTTON:
                {
                    tButtonObj = m_TopBarManager.m_MailBoxButtonObj;
                    tUIButton = tButtonObj.GetComponent<UIButton>();
                    if (tUIButton != null)
                    {
                        BaseFunc.SetButtonEnble(tUIButton, _isEnable);
                    }
                    break;
                }
            case Button.TOOL_BUTTON:
                {
                    tButtonObj = m_TopBarManager.m_ToolButtonObj;
                    tUIButton = tButtonObj.GetComponent<UIButton>();
                    if (tUIButton != null)
                    {
                        BaseFunc.SetButtonEnble(tUIButton, _isEnable);
                    }
                    break;
                }
            case Button.FEEDBACK_BUTTON:
                {
                    tButtonObj = m_TopBarManager.m_FeedbackButtonObj;
                    tUIButton = tButtonObj.GetComponent<UIButton>();
                    if (tUIButton != null)
                    {
                        BaseFunc.SetButtonEnble(tUIButton, _isEnable);
                    }
                    break;
                }
            case Button.EVENT_BUTTON:
                {
                    tButtonObj = m_TopBarManager.m_EventSystemButtonObj;
                    tUIButton = tButtonObj.GetComponent<UIButton>();
                    if (tUIButton != null)
                    {
                        BaseFunc.SetButtonEnble(tUIButton, _isEnable);
                    }

                    // The event case also toggles the piggy bank button, which requires
                    // PiggyBankCtrl.s_monoRef to exist.
                    PiggyBankCtrl.s_monoRef.SetBtnEnable(_isEnable);
                }
                break;
            case Button.INFO_BUTTON:
                {
                    // The info button is optional: when it is missing, nothing is changed.
                    if (m_TopBarManager.m_InfoButtonObj != null)
                    {
                        tButtonObj = m_TopBarManager.m_InfoButtonObj.gameObject;
                        tUIButton = tButtonObj.GetComponent<UIButton>();
                        if (tUIButton != null)
                        {
                            BaseFunc.SetButtonEnble(tUIButton, _isEnable);
                        }
                    }
                }
                break;
            case Button.JACKPOT_SCREEN_BUTTON:
                {
                    if (m_TopBarManager.m_JackpotScreenAry != null)
                    {
                        for (int i = 0; i < m_TopBarManager.m_JackpotScreenAry.Length; i++)
                        {
                            // Every jackpot screen entry is switched; a null array is skipped.
                            m_TopBarManager.m_JackpotScreenAry[i].enabled = _isEnable;
                        }
                    }
                }
                break;
            case Button.FU_BAG_BUTTON:
                {
                    if(m_TopBarManager.m_FuBagSale != null)
                    {
                    }
                }
                break;
        }
    }

    /// <summary>
    /// InGame Info button 會跟其他按鈕使用錯誤, 故新做一個介面
    /// </summary>
    public void ClickInGameInfo()
    {
        // A generic machine host takes precedence; otherwise the SlotGDK event is invoked only if
        // something subscribed to it, and with neither the click does nothing.
        if (MachineHostGeneric.Instance != null && MachineHostGeneric.Instance.IsMachineGeneric())
        {
            MachineHostGeneric.Instance.OpenIngoPage();
        }
        else if (SlotGDK.Instance.Event_ClickInfoBtn != null)
        {
            SlotGDK.Instance.Event_ClickInfoBtn();
        }
    }

    public bool CheckButtonEnable(Button _Button)
    {
        // Reports true, meaning enabled, when no manager is set, and every case below also falls
        // back to true when its component is missing.
        if (m_TopBarManager == null)
        {
            return true;
        }

        GameObject tButtonObj = null;
        UIButton tUIButton = null;
        switch (_Button)
        {
            case Button.BACK_BUTTON:
                {
                    tButtonObj = m_TopBarManager.m_BackButtonObj;
                    tUIButton = tButtonObj.GetComponent<UIButton>();
                    if (tUIButton != null)
                    {
                        return tUIButton.isEnabled;
                    }
                    return true;
                }
            case Button.COINSHOP_BUTTON:
                {
                    tButtonObj = m_TopBarManager.m_CoinButtonObj;

                    if (m_TopBarManager.m_CoinUIButtonAry != null)
                    {
                        // Returns during the first pass, so only the first coin button decides the
                        // result: its isEnabled if it is not null, else true. An empty array falls
                        // through to the final true.
                        for (int i = 0; i < m_TopBarManager.m_CoinUIButtonAry.Length; i++)
                        {
                            if (m_TopBarManager.m_CoinUIButtonAry[i] != null)
                            {
                                return m_TopBarManager.m_CoinUIButtonAry[i].isEnabled;
                            }
                            return true;
                        }
                    }
                    break;
                }
            case Button.MAILBOX_BUTTON:
                {
                    tButtonObj = m_TopBarManager.m_MailBoxButtonObj;
                    tUIButton = tButtonObj.GetComponent<UIButton>();
                    if (tUIButton != null)
                    {
                        return tUIButton.isEnabled;
                    }
                    return true;
                }
            case Button.TOOL_BUTTON:
                {
                    tButtonObj = m_TopBarManager.m_ToolButtonObj;
                    tUIButton = tButtonObj.GetComponent<UIButton>();
                    if (tUIButton != null)
                    {
                        return tUIButton.isEnabled;
                    }
                    return true;
                }
            case Button.FEEDBACK_BUTTON:
                {
                    tButtonObj = m_TopBarManager.m_FeedbackButtonObj;
                    tUIButton = tButtonObj.GetComponent<UIButton>();
                    if (tUIButton != null)
                    {
                        return tUIButton.isEnabled;
                    }
                    return true;
                }
            case Button.EVENT_BUTTON:
                {
                    tButtonObj = m_TopBarManager.m_EventSystemButtonObj;
                    tUIButton = tButtonObj.GetComponent<UIButton>();
                    if (tUIButton != null)
                    {
                        return tUIButton.isEnabled;
                    }
                    return true;
                }
            case Button.INFO_BUTTON:
                {
                    if (m_TopBarManager.m_InfoButtonObj != null)
                    {
                        tButtonObj = m_TopBarManager.m_InfoButtonObj.gameObject;
                        tUIButton = tButtonObj.GetComponent<UIButton>();
                        if (tUIButton != null)
                        {
                            return tUIButton.isEnabled;
                        }
                    }
                    return true;
                }
            case Button.JACKPOT_SCREEN_BUTTON:
                {
                    if (m_TopBarManager.m_JackpotScreenAry != null)
                    {
                        for (int i = 0; i < m_TopBarManager.m_JackpotScreenAry.Length; i++)
                        {
                            // Only the first jackpot screen is read; an empty or null array falls
                            // through to true.
                            return m_TopBarManager.m_JackpotScreenAry[i].isEnabled;
                        }
                    }
                }
                break;
            case Button.FU_BAG_BUTTON:
                {
                    if (m_TopBarManager.m_FuBagSale != null)
                    {
                        return true;
                    }
                }break;
        }
        return true;
    }



    #endregion


    #region YesBar Adapter

    /// <summary>
    /// 設定超級優惠按鈕狀態
    /// </summary>
    public void SetSuperDealBtnUIDisPlay(bool _isOn)
    {
        // Called by the flash-sale switch event; it checks the field directly instead of
        // CheckTopBar, so it never triggers a scene search.
        if (m_TopBarManager != null)
        {
            m_TopBarManager.SetSuperDealDisplay(_isOn);
        }
    }

    #endregion



    #endregion

    #region Timer

    private void RegisterEvent()
    {
        // Registered from Start and removed in UnregisterEvent from OnDestroy; UserData.Instance
        // must exist at both times.
        UserData.Instance.OnUpdateGemCallBack += UpdateGem;
    }

    private void UnregisterEvent()
    {
        UserData.Instance.OnUpdateGemCallBack -= UpdateGem;
    }


    /// <summary>
    /// Forwards straight to the manager without any check, so the manager must be set.
    /// </summary>
    public void PortraitOpen()
    {
        m_TopBarManager.OpenDetailPanelForPortrait();
    }

    public void PortraitClose()
    {
        // Pairs with PortraitOpen and has the same precondition.
        m_TopBarManager.ClosePanelForPortrait();
    }
    #endregion
}
