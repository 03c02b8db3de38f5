/*
 * Runs the chain of pop-ups that follows a successful purchase, as a static state machine.
 * PurchaseSuccess stores the product data, picks a queue of follow-up states from the purchase's
 * event name and enters Idle. Idle dequeues the next state. Each state either shows a pop-up and
 * stops, or finds nothing to show and returns to Idle at once. Whatever closes a pop-up must call
 * GoNextState to resume the chain. End runs the deal check, raises PurchaseEndEvent, clears data
 * and flags, and returns to None, where the next purchase is accepted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PurchaseManager
{
    /// <summary>
    /// None is 0 and Ready aliases it. Idle is 1, and the numbering runs up to NecessaryStateStart
    /// at 7, then Roulette at 8 through End at 14. SetNecessaryState enqueues every value above 7
    /// in numeric order, so the order of the members after NecessaryStateStart is the order of the
    /// default chain.
    /// </summary>
    public enum State
    {
        None = 0,
        Ready = None,
        Idle,
        WaitForDiscountBuyOrClose,
        WaitForCloseRoulette,
        GoldenSicbo,
        GoldenMario,
        BattlePass,
        /// <summary>
        /// A marker that is never entered. It separates the states that can be queued by default
        /// from those that cannot.
        /// </summary>
        NecessaryStateStart,

        // not necessary
        Roulette,
        GetProduct,
        GetItem,
        TreasureBowl,
        DiscountSale,
        RemindBind,        
        End,
    }

    /// <summary>
    /// ChangeState is the only writer.
    /// </summary>
    private static State m_State = State.None;
    /// <summary>
    /// Overwritten on every transition, including the hops through Idle, so it often reads Idle
    /// rather than the last pop-up state.
    /// </summary>
    private static State m_LastState = State.None;
    /// <summary>
    /// Primary purchase data. m_preproductData is the optional second set, and its event name wins
    /// when the chain is chosen.
    /// </summary>
    private static GetProductData m_productData = null;
    private static GetProductData m_preproductData = null;
    /// <summary>
    /// Remaining states for the current purchase. Each entry into Idle consumes one.
    /// </summary>
    private static Queue<State> m_NecessaryStateQueue = new Queue<State>();
    private static string m_sPurchaseEvent;
    /// <summary>
    /// True only for the six fish_hunter events listed in PurchaseSuccess. It gates the GetItem
    /// pop-up and is passed inverted to the product pop-up.
    /// </summary>
    private static bool m_bIsFishHunterPurchase = false;
    private static bool m_bIsShowFishBag = false;
    /// <summary>
    /// Set when the roulette or discount pop-up is shown and cleared only at End. Once shown,
    /// neither appears again until a chain finishes.
    /// </summary>
    private static bool AlreadyShowRoulette;
    private static bool AlreadyShowDiscount;

    /// <summary>
    /// Raised once per chain, at End, with a null sender and null arguments.
    /// </summary>
    public static event System.EventHandler PurchaseEndEvent = null;

    /// <summary>
    /// Resets the shared static queue to the default chain. Creating an instance mid-chain replaces
    /// the remaining states.
    /// </summary>
    public PurchaseManager()
    {
        SetNecessaryState();
    }

    public static State NowState
    {
        get { return m_State; }
    }

    public static State LastState
    {
        get { return m_LastState; }
    }

    public static bool ShowFishBag
    {
        get { return m_bIsShowFishBag; }
    }

    /// <summary>
    /// Accepted only in None or while a discount or roulette pop-up is waiting. In any other state
    /// the call is ignored and the data is dropped. A purchase during those waits restarts the
    /// chain with the new data. Because the Already flags stay set, the roulette and discount are
    /// not shown again. Example: data event "x" with predata event "fish_hunter_taco" gives
    /// m_sPurchaseEvent "fish_hunter_taco" and marks a fish hunter purchase.
    /// </summary>
    public static void PurchaseSuccess(GetProductData data, GetProductData predata = null)
    {
        if(PurchaseManager.State.None == m_State || PurchaseManager.State.WaitForDiscountBuyOrClose == m_State ||
            PurchaseManager.State.WaitForCloseRoulette == m_State)
        {
            m_productData = data;
            m_preproductData = predata;
            m_sPurchaseEvent = string.Empty;

            if(null != m_preproductData)
                m_sPurchaseEvent = m_preproductData.m_sEventName;
            else if(null != m_productData)
                m_sPurchaseEvent = m_productData.m_sEventName;

            if(null != m_sPurchaseEvent && ("fish_hunter_sale" == m_sPurchaseEvent || 
                    "fish_hunter_taco" == m_sPurchaseEvent || 
                    "fish_hunter_ingame_sale" == m_sPurchaseEvent ||
                    "fish_hunter_hurray_sale" == m_sPurchaseEvent ||
                    "fish_hunter_package_sale" == m_sPurchaseEvent ||
                    "fish_hunter_ad_taco" == m_sPurchaseEvent))
            {
                m_bIsFishHunterPurchase = true;
            }
            else
            {
                m_bIsFishHunterPurchase = false;
            }

            // Cleared for each purchase. Only the GetItem state can set it again.
            m_bIsShowFishBag = false;

            // 更新必須執行的狀態

            if("fish_hunter_wheel" == m_sPurchaseEvent || 
                "piggy_bank_wheel" == m_sPurchaseEvent ||
                "activity_mission_wheel" == m_sPurchaseEvent ||
                "fish_hunter_fishing_boat_sale" == m_sPurchaseEvent ||
                "fish_hunter_layered_sale" == m_sPurchaseEvent)
            {
                // Wheel and layered sales replace the default chain. Example: "piggy_bank_wheel"
                // gives GetProduct, TreasureBowl, RemindBind, End. "fish_hunter_wheel" and
                // "fish_hunter_fishing_boat_sale" give GetProduct, RemindBind, End.
                m_NecessaryStateQueue.Clear();
                m_NecessaryStateQueue.Enqueue(State.GetProduct);

                if ("fish_hunter_fishing_boat_sale" != m_sPurchaseEvent && "fish_hunter_wheel" != m_sPurchaseEvent)
                {
                    m_NecessaryStateQueue.Enqueue(State.TreasureBowl); 
                }

                m_NecessaryStateQueue.Enqueue(State.RemindBind);
                m_NecessaryStateQueue.Enqueue(State.End);
            }
            else if ("golden_sicbo_sale" == m_sPurchaseEvent)
            {
                m_NecessaryStateQueue.Clear();
                // Only the recovery window comes before the bind reminder, with no product pop-up.
                m_NecessaryStateQueue.Enqueue(State.GoldenSicbo);
                m_NecessaryStateQueue.Enqueue(State.RemindBind);
                m_NecessaryStateQueue.Enqueue(State.End);
            }
            else if ("golden_mario_sale" == m_sPurchaseEvent)
            {
                m_NecessaryStateQueue.Clear();
                // The game window comes first, then the product pop-up.
                m_NecessaryStateQueue.Enqueue(State.GoldenMario);
                m_NecessaryStateQueue.Enqueue(State.GetProduct);
                m_NecessaryStateQueue.Enqueue(State.RemindBind);
                m_NecessaryStateQueue.Enqueue(State.End);
            }
            else if ("fish_hunter_weapon_sale" == m_sPurchaseEvent)
            {
                m_NecessaryStateQueue.Clear();
                m_NecessaryStateQueue.Enqueue(State.GetProduct);
                m_NecessaryStateQueue.Enqueue(State.RemindBind);
                m_NecessaryStateQueue.Enqueue(State.End);
            }
            else if("battle_pass_sale" == m_sPurchaseEvent)
            {
                m_NecessaryStateQueue.Clear();
                m_NecessaryStateQueue.Enqueue(State.BattlePass);
                m_NecessaryStateQueue.Enqueue(State.RemindBind);
                m_NecessaryStateQueue.Enqueue(State.End);
            }
            else if("monopoly_sale" == m_sPurchaseEvent)
            {
                // The cooldown is cleared, and the purchase then follows the default chain.
                Monopoly.MonopolyCtrl.Instance.CancelFlashSaleCD();
                ResetNecessaryState();
            }
            else
            {
                // Every other event, including an empty name, uses the default chain: Roulette,
                // GetProduct, GetItem, TreasureBowl, DiscountSale, RemindBind, End.
                ResetNecessaryState();
            }

            // Starts the chain at once, so the first state runs inside this call.
            ChangeState(State.Idle);
        }
    }

    /// <summary>
    /// Moves to Idle, which dequeues the next state. With an empty queue it moves to None without
    /// running End.
    /// </summary>
    public static void GoNextState()
    {
        ChangeState(State.Idle);
    }

    /// <summary>
    /// Recursive. A state with nothing to show calls ChangeState(Idle) inside its own case, so a
    /// single call can pass through several states on the stack. It stops at a pop-up or at None,
    /// and the queue length bounds the depth.
    /// </summary>
    private static void ChangeState(State state)
    {
        Debug.Log("<color='white'>[PurchaseManager]</color> ChangeState --> Last = " + m_State.ToString() + " Now = " + state.ToString(), Debug.PrintLevel.all);
        m_LastState = m_State;
        m_State = state;

        switch (m_State) 
        {
            case State.Idle:
                CheckNecessaryState();
                
                break;

            // Only sets the flag. The flow waits here until PurchaseSuccess or GoNextState is
            // called.
            case State.WaitForDiscountBuyOrClose:
                AlreadyShowDiscount = true;
                break;

            case State.WaitForCloseRoulette:
                AlreadyShowRoulette = true;
                break;

            // For "silver_lucky_wheel" the wheel shows only for storage-type data, and
            // AlreadyShowRoulette is not checked. For other events it shows once per chain, when
            // the roulette data is in its init or result state.
            case State.Roulette:
                if (m_productData.m_sEventName == "silver_lucky_wheel")
                {
                    if (m_productData.m_type == GetProductData.TYPE.STORAGE)
                    {
                        PopUpMessageCtrl.ShowRouletteMessage(PopUpMessageCtrl.ToolPanelType.NEW_ROULETTE_MESSAGE_CRM, m_productData, true);
                        // show roulette and return
                        ChangeState(State.WaitForCloseRoulette);
                        break;
                    }
                    else
                    {
                        ChangeState(State.Idle);
                        break;
                    }
                }
                else if (false == AlreadyShowRoulette && (m_productData.m_RouletteData.IsInit() || m_productData.m_RouletteData.IsResult()))
                {
                    PopUpMessageCtrl.ShowRouletteMessage(PopUpMessageCtrl.ToolPanelType.NEW_ROULETTE_MESSAGE, m_productData, true);
                    // show roulette and return
                    ChangeState(State.WaitForCloseRoulette);
                    break;
                }

                ChangeState(State.Idle);
                break;

            // No transition here: the chain waits for the pop-up. Predata is passed only when
            // present, and the last argument is false for fish hunter purchases.
            case State.GetProduct:
                if (null != m_productData && null != m_preproductData)
                    PopUpMessageCtrl.ShowGetProductMessage(PopUpMessageCtrl.ToolPanelType.GET_PRODUCT_MESSAGE, m_productData, m_preproductData, true, !m_bIsFishHunterPurchase);
                else if (null != m_productData)
                    PopUpMessageCtrl.ShowGetProductMessage(PopUpMessageCtrl.ToolPanelType.GET_PRODUCT_MESSAGE, m_productData, null, true, !m_bIsFishHunterPurchase);
                break;

            case State.GetItem:
                // Purchases that are not fish hunter purchases skip this state.
                if (m_bIsFishHunterPurchase)
                {
                    List<Items.ItemInfo> _ItemDataList = new List<Items.ItemInfo>();

                    if (m_productData != null && m_productData.m_ItemDataList != null && m_productData.m_ItemDataList.Count > 0)
                    {
                        _ItemDataList = new List<Items.ItemInfo>(m_productData.m_ItemDataList);
                    }

                    List<Items.ItemInfo> _PreItemDataList = new List<Items.ItemInfo>();

                    if (m_preproductData != null && m_preproductData.m_ItemDataList != null && m_preproductData.m_ItemDataList.Count > 0)
                    {
                        _PreItemDataList = new List<Items.ItemInfo>(m_preproductData.m_ItemDataList);
                    }

                    // Primary items come first, then predata items. The loop below keeps the first
                    // item for each name and reuses _PreItemDataList for the result. Example: [A,
                    // B] plus [B, C] becomes [A, B, C].
                    _ItemDataList.AddRange(_PreItemDataList);

                    _PreItemDataList.Clear();

                    List<string> _ItemNameList = new List<string>();

                    for (int iItemDataIndex = 0; iItemDataIndex < _ItemDataList.Count; iItemDataIndex++)
                    {
                        Items.ItemInfo _ItemData = _ItemDataList[iItemDataIndex];

                        if (false == _ItemNameList.Contains(_ItemData.m_sItemName))
                        {
                            _PreItemDataList.Add(_ItemData);
                            _ItemNameList.Add(_ItemData.m_sItemName);
                        }
                    }

                    // Any remaining item in the weapon-skin category sets ShowFishBag, which stays
                    // true for the rest of the chain.
                    for (int index = 0; index < _PreItemDataList.Count; index++)
                    {
                        if(_PreItemDataList[index].m_DynamicData.Category == Items.Category.OceanKingWeaponSkin)
                        {
                            m_bIsShowFishBag = true;
                            break;
                        }
                    }

                    // If no items remain, the state is skipped instead of showing an empty pop-up.
                    if (null != _PreItemDataList && 0 < _PreItemDataList.Count)
                        PopUpMessageCtrl.ShowGetFishHunterItemPopUpMessage(PopUpMessageCtrl.ToolPanelType.GET_FH_ITEM_MSG, m_sPurchaseEvent, _PreItemDataList, true);
                    else
                        ChangeState(State.Idle);
                }
                else
                {
                    ChangeState(State.Idle);
                }

                break;

            case State.TreasureBowl:
                // Shows only when the bowl is live, is flagged to appear after buying, and the web
                // product list exists and is empty. Otherwise the state is skipped.
                if (TreasureBowlCtrl.Instance.IsLive() && TreasureBowlCtrl.Instance.IsCallAfterBuying && null != BuyCtrl.Instance.WebProductDataList && 0 == BuyCtrl.Instance.WebProductDataList.Count)
                {
                    TreasureBowlCtrl.Instance.PopUp();
                }
                else
                {
                    ChangeState(State.Idle);
                }
                break;

            case State.DiscountSale:
                // The discount follows only a roulette shown in this chain or in an earlier
                // unfinished one. It is skipped when predata exists, when the discount was already
                // shown, or when the sale is disabled.
                if (true == AlreadyShowRoulette)
                {
                    FlashSaleInfo _FlashSaleInfo = BuyCtrl.s_DiscountSaleInfo;
                    //=============================檢查=============================
                    //如果商品替代
                    if (null != m_preproductData
                            || true == AlreadyShowDiscount
                            || true != _FlashSaleInfo.enable)
                    {
                        ChangeState(State.Idle);
                    }
                    else
                    {
                        bool _bIsFishHunter = ("fish_hunter_taco" == m_sPurchaseEvent);
                        //=============================PopUpPanel=============================
                        GameObject _PopUpPage = PopUpMessageCtrl.ShowFlashSalePopUpMessage(PopUpMessageCtrl.ToolPanelType.FLASH_SALE_MESSAGE, _FlashSaleInfo, true, _bIsFishHunter);
                        FlashSalePage _FlashSalePage = _PopUpPage.GetComponent<FlashSalePage>();
                        //=============================DiscountSaleInfo檢查值=============================
                        if (null != _FlashSaleInfo)
                        {
                            // The buyable count is total_number when positive, otherwise
                            // left_number. Example: total 0 and left 3 gives 3.
                            if (_FlashSaleInfo.total_number > 0)
                            {
                                _FlashSalePage.ResetCanBuyNumber(_FlashSaleInfo.total_number);
                            }
                            else
                            {
                                _FlashSalePage.ResetCanBuyNumber(_FlashSaleInfo.left_number);
                            }
                            _FlashSalePage.ResetCountDownTime(_FlashSaleInfo.left_time);

                            if (null != _FlashSaleInfo.product_content)
                            {
                                _FlashSalePage.Layout = BuyCtrl.GetFlashSaleLayoutType(_FlashSaleInfo);
                            }
                        }
                        else
                        {
                            Debug.LogError("[CreateFlashSalePage]  discountSale is null");
                        }
                        //=============================更新狀態=============================                
                        ChangeState(State.WaitForDiscountBuyOrClose);
                    }
                }
                else
                    ChangeState(State.Idle);
                break;

            case State.GoldenSicbo:
                // Waits on the recovery window. Without recovery data, or when the pop-up cannot
                // be created, the state is skipped.
                if(m_productData.m_GoldenSicboRecoveryData != null)
                {
                    GameObject popUp = PopUpMessageCtrl.ShowPopupMessageFromBundle(PopUpMessageCtrl.ToolPanelType.DAILY_BONUS_MESSAGE_GOLDEN, null, true, false);
                    if (null != popUp)                    
                    {
                        DailyBonusVer2GoldenMainWindow dailyBonusVer2GoldenMainWindow = popUp.GetComponent<DailyBonusVer2GoldenMainWindow>();
                        if (null != dailyBonusVer2GoldenMainWindow)
                        {
                            dailyBonusVer2GoldenMainWindow.Recovery(m_productData.m_GoldenSicboRecoveryData);
                        }
                    }
                    else
                    {
                        ChangeState(State.Idle);
                    }
                }
                else
                {
                    ChangeState(State.Idle);
                }
                break;

            case State.GoldenMario:
                if(null != m_productData.m_GoldenMarioGameInitData && null != m_productData.m_GoldenMarioGameResultData)
                {
                    GameObject popUp = null;
                    // isGuessGame picks which of the two game windows to load. Both get the same
                    // recovery data.
                    if(!m_productData.m_GoldenMarioGameInitData.isGuessGame)
                    {
                        popUp = PopUpMessageCtrl.ShowPopupMessageFromBundle(PopUpMessageCtrl.ToolPanelType.GOLDEN_MARIO_GAME_MESSAGE, null, true, false);
                    }
                    else
                    {
                        popUp = PopUpMessageCtrl.ShowPopupMessageFromBundle(PopUpMessageCtrl.ToolPanelType.GOLDEN_SILVER_MARIO_GAME_MESSAGE, null, true, false);
                    }

                    if(null != popUp)
                    {
                        LittleMarioGameWindowV2 window = popUp.GetComponent<LittleMarioGameWindowV2>();
                        window.RecoveryPurchase(m_productData.m_GoldenMarioGameInitData, m_productData.m_GoldenMarioGameResultData);
                    }
                    else
                    {
                        ChangeState(State.Idle);
                    }
                }
                else
                {
                    ChangeState(State.Idle);
                }
                break;

            case State.BattlePass:
                // Opens the coin refund pop-up only for an activity_mission battle pass that did
                // not succeed and carries more than 0 coin. The state never waits: it moves on
                // right after opening the pop-up, and unlisted languages get the English title.
                if(m_productData.m_sBattlePassSystemType.Equals("activity_mission") && !m_productData.m_isBattlePassPurchaseSuccess && m_productData.m_dCoin > 0)
                {
                    string titleText = string.Empty;
                    switch (LanguageCtrl.Instance._LanguageType)
                    {
                        case LanguageCtrl.LanguageType.ENGLISH:
                            titleText = "Golden Rewards Return";
                            break;
                        case LanguageCtrl.LanguageType.CHINESE_T:
                            titleText = "黃金獎勵返還";
                            break;
                        case LanguageCtrl.LanguageType.CHINESE_S:
                            titleText = "黄金奖励返还";
                            break;
                        case LanguageCtrl.LanguageType.JP:
                            titleText = "ゴールドボーナス払戻す\t";
                            break;
                        case LanguageCtrl.LanguageType.TH:
                            titleText = "คืนเหรียญรางวัลทองคำ";
                            break;
                        case LanguageCtrl.LanguageType.ID:
                            titleText = "Pengembalian pembelian Hadiah Emas";
                            break;
                        default:
                            titleText = "Golden Rewards Return";
                            break;
                    }
                    RewardMessageCtrl.Instance.PopupCoinRewardMessage(m_productData.m_dCoin, titleText, string.Empty, null);
                }
                ChangeState(State.Idle);
                break;

            case State.RemindBind:
                RemindBindMessageCtrl.RemindBindData _RemindBindData = RemindBindMessageCtrl.IsNeetToRemindBindAfterPay;

                // Waits on the reminder pop-up only when one is needed. Otherwise the state is
                // skipped.
                if (_RemindBindData.m_isNeedToRemindBind)
                    PopUpMessageCtrl.ShowRemindBindMessage(PopUpMessageCtrl.SocialPanelMessageType.REMIND_BIND_MESSAGE, _RemindBindData, true);
                else
                    ChangeState(State.Idle);
                break;

            case State.End:                
                // The deal check gets vip_level_up alone when the VIP level rose. Otherwise it
                // gets the predata event first, then the primary event. Handlers of
                // PurchaseEndEvent run while the state is still End, so a PurchaseSuccess called
                // from inside them is ignored.
                if (m_productData.m_bIsVIPUp)
                {
                    SuperDealCtrl.Instance.CheckPopwindowStatus(new string[] { ProductInfo.EventKind.vip_level_up.ToString() }, true);
                }
                else if (null != m_preproductData)
                {
                    SuperDealCtrl.Instance.CheckPopwindowStatus(new string[] { m_preproductData.m_sEventName, m_productData.m_sEventName }, true);
                }
                else
                {
                    SuperDealCtrl.Instance.CheckPopwindowStatus(new string[] { m_productData.m_sEventName }, true);
                }

                // Send PurchaseEnd event
                if (PurchaseEndEvent != null)
                    PurchaseEndEvent(null, null);

                // Cleared before returning to None so the next chain starts fresh. The queue is
                // already empty here, because every queue built above ends with End.
                AlreadyShowRoulette = false;
                AlreadyShowDiscount = false;

                m_productData = null;
                m_preproductData = null;

                ChangeState(State.None);
                break;
        }
    }

    /// <summary>
    /// Returns to Idle only when the pop-up closes without a purchase. A close after buying leaves
    /// the chain where it is.
    /// </summary>
    private static void VipLvUpSaleClose(bool isBuyClose)
    {
        if(false == isBuyClose)
        {
            ChangeState(State.Idle);
        }
    }

    private static void ResetNecessaryState()
    {
        SetNecessaryState();
    }

    private static void SetNecessaryState()
    {
        m_NecessaryStateQueue.Clear();

        // Enum.GetValues returns values sorted by value, so the queue runs from Roulette to End in
        // declaration order.
        foreach (State _StateType in System.Enum.GetValues(typeof(State)))
        {
            if ((int)_StateType > (int)State.NecessaryStateStart)
            {
                m_NecessaryStateQueue.Enqueue(_StateType);
            }
        }
    }

    private static void CheckNecessaryState()
    {
        if (0 < m_NecessaryStateQueue.Count)
        {
            // An empty queue leads straight to None, skipping End's cleanup and the
            // PurchaseEndEvent.
            ChangeState(m_NecessaryStateQueue.Dequeue());
        }
        else
        {
            ChangeState(State.None);
        }
    }
}
