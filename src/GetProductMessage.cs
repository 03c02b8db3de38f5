/*
 * Shows the popup that reports what a purchase granted: coin, gem and ticket amounts, item icons
 * built from the bundled "Item" prefab, and a VP bar that animates toward the next VIP level.
 * InitUI fills everything from one GetProductData, or from two when a previous purchase is merged
 * in, and records the coin amount to credit and the VIP level to switch to once the bar fills.
 * OnGetClick either sends mystery products on to the event-store window or flies coins to the top
 * bar, after which UpdateCoin credits the bank and DelayClose closes the window. OnDestroy then
 * opens a VIP upgrade popup or advances PurchaseManager, and raises the finish event that matches
 * the product type.
 */
using UnityEngine;
using Fish;

public class GetProductMessage : PopUpMessageBase
{
    public VIPInfoMono m_NowVipInfo;
    public VIPInfoMono m_NextVipInfo;
    public UIGrid m_ItemGrid;
    public UILabel m_ItemCoinLabel;
    public UILabel m_ItemGemLabel;
    public UILabel m_ItemTicketLabel;
    public UILabel m_ItemCountLabel;
    public UITexture m_ItemIconTexture;
    public UILabel m_ItemVPLabel;
    public UILabel m_ItemMoreVPLabel;
    public ScrollBarManager m_UserVpScrollBar;
    public UIButton m_CollectBtn;
    public UIButton m_CollectNowBtn;
    public UIButton m_OkBtn;
    /// <summary>
    /// Shown by InitUI only when the previous purchase has a roulette result; in that case
    /// m_dAddCoin leaves out the previous purchase's coin.
    /// </summary>
    public Transform m_RecoveryFirstBuyCoinAlreadyAddLabel;                               // 回收購買複合商店(黃金寶箱包)要加上金幣
    public AudioCtrlManager m_AudioCtrlManager;
    /// <summary>
    /// Set from InitUI's third argument; when false, non-mystery products get no item icons, while
    /// mystery products show their items either way.
    /// </summary>
    public bool m_bIsNeedShowItem = false;                  // 是否要顯示道具

    private bool m_bIsUpVIPAlready = false;                 // VIP是否已經升等過
    private GetProductData m_GetProdData;                   // 獲得道具資料
    /// <summary>
    /// Non-null means this popup merges a consecutive purchase; InitUI then takes the starting VIP
    /// level, the starting VP, and the gems, tickets and items from this data.
    /// </summary>
    private GetProductData m_PrevGetProdData;               // 獲得道具前次資料
    /// <summary>
    /// Set true by UpdateCoin once the coin amount has been added to the top bar.
    /// </summary>
    private bool m_isUpdateCoin = false;
    /// <summary>
    /// Amount that UpdateCoin credits and that sizes the coin-fly effect; zero or less skips the
    /// fly entirely.
    /// </summary>
    private double m_dAddCoin;
    /// <summary>
    /// Level info that RateCallback applies when the VP bar reaches full; stays null when InitUI
    /// finds no level-up.
    /// </summary>
    private VIPInfo m_VIPUpInfo = null;

    [SerializeField]
    private GameObject m_TipToEventStoreCollect;
    [SerializeField]
    private GameObject m_TipToEventStoreCheckBuffer;

    public UIWidgetGrid m_WidgetGrid;
    public Transform m_ItemRootTf;

    public UIGrid m_ItemGrid_;
    public GameObject m_CoinFlyBegin;
    /// <summary>
    /// Static finish events raised from OnDestroy: only one of the three fires, chosen by the
    /// product type, and it receives the current data's VIP-up flag.
    /// </summary>
    public static event VoidBoolCallBack s_GetProductFinishCallback;
    public static event VoidBoolCallBack s_GetWebProductFinishCallback;
    public static event VoidBoolCallBack s_GetStorageProductFinishCallback;
    /// <summary>
    /// Raised with true in Start, and with false in OnDestroy only when no VIP popup follows and no
    /// other popups remain.
    /// </summary>
    public static event VoidBoolCallBack s_ShowCallback;

    private UserData m_userData = UserData.Instance;
    /// <summary>
    /// Recomputed by GetNeedFlyCoin on each collect click.
    /// </summary>
    bool m_bIsNeedFlyCoin = true;

    /// <summary>
    /// The show event is raised before the panel depth is sorted and the black backdrop appears.
    /// </summary>
    void Start()
    {
        if (s_ShowCallback != null)
            s_ShowCallback(true);
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        StartSound();
    }

    /// <summary>
    /// Must run before the player can click, because OnGetClick reads m_GetProdData, m_CoinFlyBegin
    /// and m_dAddCoin, all set here. vGetProdData must be non-null; pass null for vPrevGetProdData
    /// when this is a single purchase.
    /// </summary>
    public void InitUI(GetProductData vGetProdData, GetProductData vPrevGetProdData, bool _bShowItem = true)
    {
        Debug.Log("GetProductMessage InitUI start: " + vGetProdData.ToString(), Debug.PrintLevel.all);
        //播放開啟音效
        m_AudioCtrlManager.PlaySound("GetProductPopUpOpen");

        m_PrevGetProdData = vPrevGetProdData;
        m_GetProdData = vGetProdData;
        m_bIsNeedShowItem = _bShowItem;

        // The starting VIP level is taken from the earliest purchase, so a merged popup animates
        // from where the player stood before both purchases.
        VIPInfo FirstVipinfo = m_PrevGetProdData != null ? m_PrevGetProdData.m_nowVIP : vGetProdData.m_nowVIP;
        VIPInfo FirstVipNextinfo = m_PrevGetProdData != null ? m_PrevGetProdData.m_nextVIP : vGetProdData.m_nextVIP;

        // Counts the visible reward entries; at 7 or more the grid cells are narrowed to 100
        // before the final Reposition.
        int itemDataListCount = 0;

        if (vPrevGetProdData == null)
        {
            int VPOri = vGetProdData.m_iVPOri;
            int VPAdd = vGetProdData.m_iVPAdd;
            int VPAfter = VPOri + VPAdd;

            int NeedMoreVP = 0;
            // At the top level there is nothing left to reach, so the bar is drawn full and 0 more
            // VP is shown.
            if (FirstVipinfo.m_iVIPLv == (int) VIP.VIP_LEVEL.VIP6)
            {
                NeedMoreVP = 0;
                m_UserVpScrollBar.SetFillAmount(1);
            }
            else if (VPAfter >= FirstVipinfo.m_iNextLvVp)
            {
                if (FirstVipNextinfo.m_iVIPLv == (int) VIP.VIP_LEVEL.VIP6)
                {
                    NeedMoreVP = 0;
                    m_UserVpScrollBar.SetFillAmount(FirstVipinfo.m_iThisLvVp, VPOri, VPAfter, FirstVipinfo.m_iNextLvVp);
                }
                else
                {
                    // 連續升等
                    Debug.Log("VPAfter(" + VPAfter + ") >= firstBuyVIP.m_iNextLvVp(" + FirstVipinfo.m_iNextLvVp + "), firstBuyNextVIP.m_iNextLvVp(" + FirstVipNextinfo.m_iNextLvVp + ")", Debug.PrintLevel.all);
                    // Example: VPOri 800 + VPAdd 400 = 1200 passes a threshold of 1000; if the
                    // next level needs 3000, 1800 more VP is shown, and because 1000 < 3000 the
                    // bar fills and then refills toward 3000.
                    NeedMoreVP = FirstVipNextinfo.m_iNextLvVp - VPAfter;
                    if (FirstVipinfo.m_iNextLvVp < FirstVipNextinfo.m_iNextLvVp)
                    {
                        m_UserVpScrollBar.SetFillAmountAndRefillWhenFull(FirstVipinfo.m_iThisLvVp, VPOri, VPAfter, FirstVipNextinfo.m_iThisLvVp, FirstVipNextinfo.m_iNextLvVp);
                    }
                    else
                    {
                        m_UserVpScrollBar.SetFillAmount(FirstVipinfo.m_iThisLvVp, VPOri, VPAfter, FirstVipinfo.m_iNextLvVp);
                    }
                    // Lets RateCallback switch the displayed level badges once the bar reaches
                    // full.
                    m_VIPUpInfo = FirstVipNextinfo;
                }
            }
            else
            {
                // Below the threshold, the gap is what remains: with a threshold of 1000 and 600
                // VP after the purchase, 400 more is shown.
                NeedMoreVP = FirstVipinfo.m_iNextLvVp - VPAfter;
                m_UserVpScrollBar.SetFillAmount(FirstVipinfo.m_iThisLvVp, VPOri, VPAfter, FirstVipinfo.m_iNextLvVp);
            }

            string strNeedMoreUPText = "";
            // The remaining VP, formatted with group separators, is passed as the only format
            // argument to the localized NEED_MORE_VP text.
            strNeedMoreUPText = string.Format(MultLang.GetText(Txt.NEED_MORE_VP), NeedMoreVP.ToString("N0"));
            MultLang.SetLabel(m_ItemMoreVPLabel, strNeedMoreUPText);

            // 設置購買獲得道具
            if (vGetProdData.m_dCoin > 0)
            {
                // Each reward row is shown or hidden through the label's parent object, so the
                // row's icon follows its number.
                m_ItemCoinLabel.transform.parent.gameObject.SetActive(true);
                m_ItemCoinLabel.text = vGetProdData.m_dCoin.ToString("N0");
                itemDataListCount ++;
            }
            else
            {
                m_ItemCoinLabel.transform.parent.gameObject.SetActive(false);
            }

            if (vGetProdData.m_dGem > 0)
            {
                m_ItemGemLabel.transform.parent.gameObject.SetActive(true);
                m_ItemGemLabel.text = vGetProdData.m_dGem.ToString("N0");
                itemDataListCount++;
            }
            else
            {
                m_ItemGemLabel.transform.parent.gameObject.SetActive(false);
            }

            if (vGetProdData.m_dTicket > 0)
            {
                m_ItemTicketLabel.transform.parent.gameObject.SetActive(true);
                m_ItemTicketLabel.text = vGetProdData.m_dTicket.ToString("N0");
                itemDataListCount++;
            }
            else
            {
                m_ItemTicketLabel.transform.parent.gameObject.SetActive(false);
            }

            // Mystery products create an icon for every item whatever m_bIsNeedShowItem is; other
            // products create icons only when it is true.
            if (vGetProdData.m_bIsMysteryProduct)
            {
                GameObject go = BundleCtrl.Instance.GetResObject("Item") as GameObject;
                if (vGetProdData.m_ItemDataList != null && vGetProdData.m_ItemDataList.Count > 0 && go != null)
                {
                    for (int i = 0; i < vGetProdData.m_ItemDataList.Count; ++i)
                    {
                        // Each icon is parented to m_ItemRootTf and reset to unit scale and zero
                        // position so the grid can lay it out.
                        Items.ItemObjCtrl temp = Instantiate(go, m_ItemRootTf).GetComponent<Items.ItemObjCtrl>();
                        temp.transform.localScale = Vector3.one;
                        temp.transform.localPosition = Vector3.zero;
                        temp.SetItem(vGetProdData.m_ItemDataList[i].m_StaticData, vGetProdData.m_ItemDataList[i].m_DynamicData, Items.ItemObjCtrl.ClickEvent.ShowPopUpHint, false);
                        itemDataListCount ++;
                    }
                }
            }
            else
            {
                GameObject go = BundleCtrl.Instance.GetResObject("Item") as GameObject;
                if (go != null && m_bIsNeedShowItem == true && vGetProdData.m_ItemDataList != null && vGetProdData.m_ItemDataList.Count > 0)
                {
                    for (int i = 0; i < vGetProdData.m_ItemDataList.Count; ++i)
                    {
                        Items.ItemObjCtrl temp = Instantiate(go, m_ItemRootTf).GetComponent<Items.ItemObjCtrl>();
                        temp.transform.localScale = Vector3.one;
                        temp.transform.localPosition = Vector3.zero;
                        temp.SetItem(vGetProdData.m_ItemDataList[i].m_StaticData, vGetProdData.m_ItemDataList[i].m_DynamicData, Items.ItemObjCtrl.ClickEvent.ShowPopUpHint, false);
                        itemDataListCount ++;
                    }
                }
            }

            // Only one button is active at a time: DAILY shows collect-now with the collect tip,
            // BUFF shows OK with the buffer tip, and every other case shows collect.
            bool bIsShowDailyCollectBtn = false;
            bool bIsShowBufferBtn = false;
            if (vGetProdData.m_bIsMysteryProduct)
            {
                if (vGetProdData.m_MysteryProductType == GetProductData.MYSTERY_PRODUCT_TYPE.DAILY)
                {
                    // 彈出顯示收集卡包的按鈕
                    // 應為目前收集卡片切換到其他俠客時不會更新卡包，因此改為立即收集
                    bIsShowDailyCollectBtn = true;
                    m_CollectNowBtn.gameObject.SetActive(true);
                    m_CollectBtn.gameObject.SetActive(false);
                    m_OkBtn.gameObject.SetActive(false);
                }
                else if (vGetProdData.m_MysteryProductType == GetProductData.MYSTERY_PRODUCT_TYPE.BUFF)
                {
                    // 取得buffer按鈕
                    bIsShowBufferBtn = true;
                    m_OkBtn.gameObject.SetActive(true);
                    m_CollectBtn.gameObject.SetActive(false);
                    m_CollectNowBtn.gameObject.SetActive(false);
                }
                else
                {
                    m_CollectBtn.gameObject.SetActive(true);
                    m_OkBtn.gameObject.SetActive(false);
                    m_CollectNowBtn.gameObject.SetActive(false);
                }
            }
            else
            {
                m_CollectBtn.gameObject.SetActive(true);
                m_OkBtn.gameObject.SetActive(false);
                m_CollectNowBtn.gameObject.SetActive(false);
            }

            m_TipToEventStoreCollect.SetActive(bIsShowDailyCollectBtn);
            m_TipToEventStoreCheckBuffer.SetActive(bIsShowBufferBtn);

            m_ItemVPLabel.text = VPAdd.ToString();

            // With more than three widgets the spacing turns negative to pack the entries closer
            // together.
            if (m_WidgetGrid.m_UIWidgetAry.Length > 3)
            {
                m_WidgetGrid.m_fUIWidgetSpacing = -50f;
            }
            m_ItemGrid_.Reposition();

            // The coin row's object becomes the starting point of the coin-fly effect in
            // OnGetClick.
            m_CoinFlyBegin = m_ItemCoinLabel.transform.parent.gameObject;
        }
        else
        {
            // 連續購買
            VIPInfo NowVipInfo = vGetProdData.m_nowVIP;
            // In a merged popup, VP starts from the previous purchase's original VP and adds only
            // the current purchase's VP, while the end-level info comes from the current data.
            VIPInfo NowVipNextinfo = vGetProdData.m_nextVIP;
            int VPOri = vPrevGetProdData.m_iVPOri;
            int VPAdd = vGetProdData.m_iVPAdd;
            int VPAfter = VPOri + VPAdd;
            int NeedMoreVP = 0;

            if (FirstVipinfo.m_iVIPLv == (int)VIP.VIP_LEVEL.VIP6)
            {
                NeedMoreVP = 0;
                m_UserVpScrollBar.SetFillAmount(1);
            }
            else if (VPAfter >= FirstVipinfo.m_iNextLvVp)
            {
                if (NowVipNextinfo.m_iVIPLv == (int)VIP.VIP_LEVEL.VIP6)
                {
                    NeedMoreVP = 0;
                    m_UserVpScrollBar.SetFillAmount(FirstVipinfo.m_iThisLvVp, VPOri, VPAfter, NowVipNextinfo.m_iNextLvVp);
                }
                else if (NowVipNextinfo.m_iNextLvVp >= VPAfter && NowVipInfo.m_iNextLvVp <= VPAfter)
                {
                    // 連續升等
                    Debug.Log("secondBuyNextVIP.m_iNextLvVp(" + NowVipNextinfo.m_iNextLvVp + ") >= iVPAfter(" + VPAfter + "), firstBuyVIP.m_iNextLvVp(" + FirstVipinfo.m_iNextLvVp + ")", Debug.PrintLevel.all);
                    NeedMoreVP = NowVipNextinfo.m_iNextLvVp - VPAfter;
                    if (FirstVipinfo.m_iNextLvVp < NowVipNextinfo.m_iNextLvVp)
                    {
                        m_UserVpScrollBar.SetFillAmountAndRefillWhenFull(FirstVipinfo.m_iThisLvVp, VPOri, VPAfter, FirstVipinfo.m_iNextLvVp, NowVipNextinfo.m_iNextLvVp);
                    }
                    else
                    {
                        m_UserVpScrollBar.SetFillAmount(NowVipInfo.m_iThisLvVp, VPOri, VPAfter, NowVipNextinfo.m_iNextLvVp);
                    }
                    m_VIPUpInfo = NowVipNextinfo;
                }
                else if (NowVipInfo.m_iNextLvVp >= VPAfter)
                {
                    Debug.Log("secondBuyVIP.m_iNextLvVp(" + NowVipInfo.m_iNextLvVp + ") >= iVPAfter(" + VPAfter + "), firstBuyVIP.m_iNextLvVp(" + FirstVipinfo.m_iNextLvVp + ")", Debug.PrintLevel.all);
                    NeedMoreVP = NowVipInfo.m_iNextLvVp - VPAfter;
                    if (FirstVipinfo.m_iNextLvVp < NowVipInfo.m_iNextLvVp)
                    {
                        m_UserVpScrollBar.SetFillAmountAndRefillWhenFull(FirstVipinfo.m_iThisLvVp, VPOri, VPAfter, NowVipInfo.m_iThisLvVp, NowVipInfo.m_iNextLvVp);
                    }
                    else
                    {
                        m_UserVpScrollBar.SetFillAmount(NowVipInfo.m_iThisLvVp, VPOri, VPAfter, NowVipInfo.m_iNextLvVp);
                    }
                    m_VIPUpInfo = FirstVipNextinfo;
                }
            }
            else
            {
                NeedMoreVP = FirstVipinfo.m_iNextLvVp - VPAfter;
                m_UserVpScrollBar.SetFillAmount(FirstVipinfo.m_iThisLvVp, VPOri, VPAfter, FirstVipinfo.m_iNextLvVp);
            }
            // The coin row is always shown in a merged popup, so it is counted without a
            // condition.
            itemDataListCount ++;

            string strNeedMoreUPText = "";
            strNeedMoreUPText = string.Format(MultLang.GetText(Txt.NEED_MORE_VP), NeedMoreVP.ToString("N0"));
            MultLang.SetLabel(m_ItemMoreVPLabel, strNeedMoreUPText);

            // 設置購買獲得道具
            m_ItemCoinLabel.transform.parent.gameObject.SetActive(true);
            m_ItemCoinLabel.text = vGetProdData.m_dCoin.ToString("N0");
            m_ItemVPLabel.text = VPAdd.ToString();

            m_CoinFlyBegin = m_ItemCoinLabel.transform.parent.gameObject;

            if (vPrevGetProdData.m_dGem > 0)
            {
                m_ItemGemLabel.transform.parent.gameObject.SetActive(true);
                m_ItemGemLabel.text = vPrevGetProdData.m_dGem.ToString("N0");
                itemDataListCount ++;
            }
            else
            {
                m_ItemGemLabel.transform.parent.gameObject.SetActive(false);
            }

            if (vPrevGetProdData.m_dTicket > 0)
            {
                m_ItemTicketLabel.transform.parent.gameObject.SetActive(true);
                m_ItemTicketLabel.text = vPrevGetProdData.m_dTicket.ToString("N0");
                itemDataListCount ++;
            }
            else
            {
                m_ItemTicketLabel.transform.parent.gameObject.SetActive(false);
            }

            GameObject retGo = BundleCtrl.Instance.GetResObject("Item") as GameObject;
            if (retGo != null && m_bIsNeedShowItem == true && vPrevGetProdData.m_ItemDataList != null && vPrevGetProdData.m_ItemDataList.Count > 0)
            {
                for (int i = 0; i < vPrevGetProdData.m_ItemDataList.Count; ++i)
                {
                    Items.ItemObjCtrl temp = Instantiate(retGo, m_ItemRootTf).GetComponent<Items.ItemObjCtrl>();
                    temp.transform.localScale = Vector3.one;
                    temp.transform.localPosition = Vector3.zero;
                    temp.SetItem(vPrevGetProdData.m_ItemDataList[i].m_StaticData, vPrevGetProdData.m_ItemDataList[i].m_DynamicData, Items.ItemObjCtrl.ClickEvent.ShowPopUpHint, false);
                    itemDataListCount ++;
                }
            }
        }

        // The level badges start at the first purchase's level; RateCallback moves them forward
        // when the bar fills.
        m_NowVipInfo.ChangeVIPLv(FirstVipinfo.m_iVIPLv);
        m_NextVipInfo.ChangeVIPLv(FirstVipinfo.m_iVIPNextLv);

        // 檢查購買到道具是否有獲得黃金寶箱大轉盤
        if (vPrevGetProdData != null && vPrevGetProdData.m_RouletteData != null && vPrevGetProdData.m_RouletteData.IsResult())
        {
            m_RecoveryFirstBuyCoinAlreadyAddLabel.gameObject.SetActive(true);
            m_dAddCoin = m_GetProdData.m_dCoin - vPrevGetProdData.m_dCoin;
        }
        else
        {
            m_RecoveryFirstBuyCoinAlreadyAddLabel.gameObject.SetActive(false);
            m_dAddCoin = m_GetProdData.m_dCoin;
        }
        if (itemDataListCount >= 7)
            m_ItemGrid_.cellWidth = 100f;
        m_ItemGrid_.Reposition();
    }

    /// <summary>
    /// Handler for the collect, collect-now and OK buttons. Mystery products never fly coins: they
    /// send an event to an open EVENT_SYSTEM_MESSAGE window or, for DAILY and BUFF, open one on the
    /// in_used_item page, and then close.
    /// </summary>
    public void OnGetClick()
    {
        Debug.Log("PlayCoinFly", Debug.PrintLevel.all);

        if (m_GetProdData.m_bIsMysteryProduct)
        {
            GameObject go = PopUpMessageCtrl.FindTheSmaePopUpWindow(PopUpMessageCtrl.ToolPanelType.EVENT_SYSTEM_MESSAGE.ToString());

            JSON jsonData = new JSON();
            JSON jsonExtraData = new JSON();
            jsonData["event"] = "mystery_store";
            bool bIsPrepareToOpen = false;
            if (m_GetProdData.m_MysteryProductType == GetProductData.MYSTERY_PRODUCT_TYPE.DAILY ||
                m_GetProdData.m_MysteryProductType == GetProductData.MYSTERY_PRODUCT_TYPE.BUFF)
            {
                bIsPrepareToOpen = true;
                jsonExtraData["page"] = "in_used_item";
                jsonData["extra_data"] = jsonExtraData;
            }

            // An open window gets the request through SendMessage to ExtraMessage; a new window is
            // opened only for DAILY and BUFF.
            if (go != null)
            {
                go.SendMessage("ExtraMessage", jsonData);
            }
            else if (bIsPrepareToOpen == true)
            {
                PopUpMessageCtrl.ShowToolMessage(PopUpMessageCtrl.ToolPanelType.EVENT_SYSTEM_MESSAGE, jsonData);
            }

            DelayClose();
            return;
        }

        // Without a starting point for the fly, the popup closes at once.
        if(m_CoinFlyBegin == null)
        {
            DelayClose();
            return;
        }
        // All three buttons are turned off through BaseFunc before the delayed UpdateCoin and
        // DelayClose calls are scheduled.
        BaseFunc.SetButtonEnble(m_CollectBtn, false);
        BaseFunc.SetButtonEnble(m_OkBtn, false);
        BaseFunc.SetButtonEnble(m_CollectNowBtn, false);

        m_bIsNeedFlyCoin = this.GetNeedFlyCoin();

        if(m_bIsNeedFlyCoin == true && TopBarMainRoot.Instance != null && TopBarMainRoot.Instance.GetCoinSymbolTransform() != null && m_dAddCoin > 0)
        {
            Vector2 endPos = new Vector2(TopBarMainRoot.Instance.GetCoinSymbolTransform().position.x, TopBarMainRoot.Instance.GetCoinSymbolTransform().position.y);
            Vector2 BasePos = new Vector2(m_CoinFlyBegin.transform.position.x, (m_CoinFlyBegin.transform.position.y));

            // The fly starts 0.03 world units above the coin row, and the row's own position is
            // passed as the base.
            Vector2 beginPos = new Vector2(m_CoinFlyBegin.transform.position.x, m_CoinFlyBegin.transform.position.y + 0.03f);

            CoinFly.Begin(DragonCtrl.GetFlyCoinNumByBuy(m_dAddCoin), BasePos, beginPos, endPos);
            // The coins are credited 1.3 seconds after the click and the window closes at 4
            // seconds; both methods are invoked by name, so renaming them breaks these calls.
            Invoke("UpdateCoin", 1.3f);
            Invoke("DelayClose", 4.0f);
        }
        else
        {
            DelayClose();
        }
    }

    /// <summary>
    /// Returns false while an EVENT_SYSTEM_MESSAGE window exists, tested through the Unity object's
    /// implicit bool conversion, so no coins fly while that window is open.
    /// </summary>
    bool GetNeedFlyCoin()
    {
        bool ret = true;

        if(PopUpMessageCtrl.FindTheSmaePopUpWindow(PopUpMessageCtrl.ToolPanelType.EVENT_SYSTEM_MESSAGE.ToString()))
        {
            ret = false;
        }

        return ret;
    }

    /// <summary>
    /// Runs through Invoke after the fly starts; it adds m_dAddCoin to the top bar's coin bank and
    /// marks the credit as done.
    /// </summary>
    private void UpdateCoin()
    {
        if (TopBarMainRoot.Instance != null)
            TopBarMainRoot.Instance.UpdateCoinBankWithPlusValue(m_dAddCoin, true);

        m_isUpdateCoin = true;
    }


    /// <summary>
    /// Maps the purchase type to the VIP popup type: NOMARL and SUPER_DEAL both give NORMAL, and
    /// any type not listed gives NONE.
    /// </summary>
    private VipUpgradeMessageWindow.TYPE GetVipUpType(GetProductData vGetProdData)
    {
        VipUpgradeMessageWindow.TYPE vipType = VipUpgradeMessageWindow.TYPE.NONE;
        switch (vGetProdData.m_type)
        {
            case GetProductData.TYPE.NOMARL:
                vipType = VipUpgradeMessageWindow.TYPE.NORMAL;
                break;
            case GetProductData.TYPE.SUPER_DEAL:
                vipType = VipUpgradeMessageWindow.TYPE.NORMAL;
                break;
            case GetProductData.TYPE.STORAGE:
                vipType = VipUpgradeMessageWindow.TYPE.STORAGE;
                break;
            case GetProductData.TYPE.WEB_OBTAIN:
                vipType = VipUpgradeMessageWindow.TYPE.WEBOBTAIN;
                break;
        }

        return vipType;
    }

    /// <summary>
    /// Closes through ClickXButton; it is also called by name through Invoke.
    /// </summary>
    private void DelayClose()
    {
        ClickXButton(null);
    }

    /// <summary>
    /// Resets the top bar's coin display to the stored user total, then either opens a VIP upgrade
    /// popup or, when neither purchase leveled up, clears the show state and advances
    /// PurchaseManager.
    /// </summary>
    void OnDestroy()
    {
        if (TopBarMainRoot.Instance != null)
            TopBarMainRoot.Instance.UpdateCoinBank(m_userData.m_dCoinNum, false);
        // When the previous purchase leveled up, the upgrade popup starts from its level; if the
        // current purchase also leveled up, the end level comes from the current data.
        if (m_PrevGetProdData != null && m_PrevGetProdData.m_bIsVIPUp == true)
        {
            VIPInfo[] vVipInfoData = new VIPInfo[2];
            vVipInfoData[0] = m_PrevGetProdData.m_nowVIP;
            vVipInfoData[1] = m_PrevGetProdData.m_nextVIP;
            if (m_GetProdData != null && m_GetProdData.m_bIsVIPUp == true)
            {
                vVipInfoData[1] = m_GetProdData.m_nextVIP;
            }
            VipUpgradeMessageWindow.TYPE vipType = GetVipUpType(m_PrevGetProdData);
            PopUpMessageCtrl.ShowVIPUpMessage(PopUpMessageCtrl.ToolPanelType.VIP_UPGRADE_MESSAGE, vVipInfoData, vipType, m_PrevGetProdData);
        }
        else if (m_GetProdData != null && m_GetProdData.m_bIsVIPUp == true)
        {
            VIPInfo[] vVipInfoData = new VIPInfo[2];
            vVipInfoData[0] = m_GetProdData.m_nowVIP;
            vVipInfoData[1] = m_GetProdData.m_nextVIP;
            VipUpgradeMessageWindow.TYPE vipType = GetVipUpType(m_GetProdData);
            PopUpMessageCtrl.ShowVIPUpMessage(PopUpMessageCtrl.ToolPanelType.VIP_UPGRADE_MESSAGE, vVipInfoData, vipType, m_GetProdData);
        }
        else
        {
            if (PopUpMessageCtrl.PopUpMessageObjListCount <= 0 && s_ShowCallback != null)
                s_ShowCallback(false);
            PurchaseManager.GoNextState();
        }

        // The finish event is chosen by the current data's type; NOMARL, SUPER_DEAL and any other
        // type fall through to s_GetProductFinishCallback.
        if (m_GetProdData.m_type == GetProductData.TYPE.WEB_OBTAIN)
        {
            if (s_GetWebProductFinishCallback != null)
                s_GetWebProductFinishCallback(m_GetProdData.m_bIsVIPUp);
        }
        else if (m_GetProdData.m_type == GetProductData.TYPE.STORAGE)
        {
            if (s_GetStorageProductFinishCallback != null)
                s_GetStorageProductFinishCallback(m_GetProdData.m_bIsVIPUp);
        }
        else if (s_GetProductFinishCallback != null)
            s_GetProductFinishCallback(m_GetProdData.m_bIsVIPUp);
    }

    /// <summary>
    /// Called by the scroll bar with its fill rate; only a rate of exactly 1, a full bar, switches
    /// the level badges to m_VIPUpInfo.
    /// </summary>
    private void RateCallback(float fRate)
    {
        if (fRate == 1)
        {
            if (m_VIPUpInfo != null)
            {
                // 更新VIP等級以免更改下階VP上限時無法更新
                m_NowVipInfo.ChangeVIPLv(m_VIPUpInfo.m_iVIPLv);
                m_NextVipInfo.ChangeVIPLv(m_VIPUpInfo.m_iVIPNextLv);
            }
            else
            {
                Debug.LogError("m_VIPUpInfo == null");
            }
        }
    }

    /// <summary>
    /// Subscribes here and unsubscribes in OnDisable, so RateCallback is attached only while the
    /// popup is enabled.
    /// </summary>
    void OnEnable()
    {
        m_UserVpScrollBar.m_RateCallback += RateCallback;
    }

    void OnDisable()
    {
        m_UserVpScrollBar.m_RateCallback -= RateCallback;
    }
}
