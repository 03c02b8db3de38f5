/*
 * Singleton that asks the server for the super deal list and parses it into m_SuperDealInfoAry. It
 * uses the first flash sale ID of each deal to tell whether a deal is new. It then opens the deal
 * window or raises m_OnNewEventGiftSale. CheckPopwindowStatus stores a show request and sends the
 * command. GetSuperDealDataCallBack parses the response and sorts bag items. It reports through
 * m_OnGetDataCallback and then hands off to CheckEventStatus, which consumes and clears the stored
 * request. m_bIsRequesting blocks overlapping sends, and DelayUnlockRequesting, scheduled 5 after
 * each send, retries when no reply has arrived. Clear cancels that retry.
 */
using Ark;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SuperDealCtrl
{
    /// <summary>
    /// Created eagerly when the class is first used; Instance always returns this same object.
    /// </summary>
    private static SuperDealCtrl _Instance = new SuperDealCtrl();

    public static SuperDealCtrl Instance
    {
        get
        {
            return _Instance;
        }
    }

    private NetCnct m_NetCnct = NetCnct.Instance;
    /// <summary>
    /// Unix seconds when the last response was parsed. It is 0 before any parse or after Clear, and
    /// SubtractReceiveCmdTime reads that as no data.
    /// </summary>
    private int m_iReceiveCmdDateTime;

    public SuperDealInfo[] m_SuperDealInfoAry;

    /// <summary>
    /// Receives true after a non-empty list is parsed, and false on a server error or an empty
    /// list. It is not called if parsing throws.
    /// </summary>
    public Action<bool> m_OnGetDataCallback;//GetData是否成功

    public Action m_OnWindowCloseCallback;//窗口关闭的回调
    public Action m_OnNewEventGiftSale;//新的大额礼物
    private bool m_bIsRequesting;

    /// <summary>
    /// The pending show request from CheckPopwindowStatus. CheckEventStatus reads it after the next
    /// successful parse and then clears it.
    /// </summary>
    private string[] m_CheckEventStatus = null;
    private bool m_bIsCheckEventShow;
    private bool m_isFindEventStatus = false;//是否找到需要显示的礼物

    private bool m_IsHasNewGift;//是否有新礼物
    private bool m_IsNewGiftPopWin;//只有有新和需要CheckPopwindowStatus时才会弹
    /// <summary>
    /// The first flash sale ID of each deal in the previous response. A deal whose first ID is
    /// missing from this list counts as a new gift.
    /// </summary>
    private List<string> m_CurrentFlashSale = new List<string>();     
    public bool m_IsOpenWindow = false;
    #region Send

    public void SendSuperDealCmd()
    {
        // A send while one is in flight is dropped. The stored request fields still apply to the
        // reply already pending.
        if (m_bIsRequesting)
        {
            return;
        }
        m_bIsRequesting = true;
        // If no reply clears the flag before this fires, DelayUnlockRequesting clears the data and
        // sends again. This repeats every time a reply is missing.
        ArkUtility.Inst.Invoke("DelayUnlockRequesting", 5);
        JSON cmd = new JSON();
        cmd["pay_type"] = BuyCtrl.Instance.m_sPayType;

        // app_id is sent only when BuyCtrl has a non-empty one.
        if (!string.IsNullOrEmpty(BuyCtrl.Instance.m_sAppID))
        {
            cmd["app_id"] = BuyCtrl.Instance.m_sAppID;
        }
        cmd["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();
        m_NetCnct.SendCmd(CMD.GET_SUPER_DEAL, cmd, GetSuperDealDataCallBack);
    }
    public void DelayUnlockRequesting()
    {
        // A reply that arrived in time has already reset the flag, so this does nothing then.
        if (m_bIsRequesting)
        {
            Clear();
            SendSuperDealCmd();
        }
    }
    #endregion

    #region Callback
    void GetSuperDealDataCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // The flag is reset before any check, so error replies also unlock sending. m_IsHasNewGift
        // is recomputed from scratch for each reply.
        m_bIsRequesting = false;
        m_IsHasNewGift = false;
        JSON status_f = (JSON)cmdData["status"];
        JSON data_f = (JSON)cmdData["data"];

        #region ServerErrorCheck
        // The reply is treated as an error if the transport status is not Success, the reply's
        // status id is above 0, or there is no data object.
        if (status != ArkClient.ResultStatus.Success
            ||
            (status_f != null && status_f.ToInt16("id") > 0)
            ||
            data_f == null)
        {
            ArkDebug.LogError(String.Format("GetSuperDealDataCallBack callback: sArkType={0} arkStatus={1} error={2}",
                                            sArkType, status, www.error));

            if (m_OnGetDataCallback != null)
            {
                m_OnGetDataCallback(false);
            }

            return;
        }
        #endregion
        try
        {
            m_iReceiveCmdDateTime = (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
            
            JSON[] SuperDealAry = data_f.ToArray<JSON>("super_deal_list");
            // The old array is replaced before parsing. An empty super_deal_list leaves a
            // zero-length array, reports false, and skips CheckEventStatus, so a stored show
            // request waits for a later reply.
            m_SuperDealInfoAry = null;
            m_SuperDealInfoAry = new SuperDealInfo[SuperDealAry.Length];
            if (m_SuperDealInfoAry == null || (m_SuperDealInfoAry != null && m_SuperDealInfoAry.Length == 0)) 
            {
                if (m_OnGetDataCallback != null)
                {
                    m_OnGetDataCallback(false);
                }
                return;
            }
            for (int iAryI = 0; iAryI < SuperDealAry.Length; iAryI++)
            {
                m_SuperDealInfoAry[iAryI] = new SuperDealInfo();
                m_SuperDealInfoAry[iAryI].m_fLeftTime = SuperDealAry[iAryI].ToFloat("left_time");
                m_SuperDealInfoAry[iAryI].m_iLeftNumber = SuperDealAry[iAryI].ToInt("left_number");
                m_SuperDealInfoAry[iAryI].m_LayoutType = SuperDealAry[iAryI].ToInt("layout_type");
                m_SuperDealInfoAry[iAryI].m_sBgUrl = SuperDealAry[iAryI].ToString("ad_pic_url");
                JSON[] tmpProductInfo = SuperDealAry[iAryI].ToArray<JSON>("product_content");
                m_SuperDealInfoAry[iAryI].m_ProductInfoAry = new SDProductInfo[tmpProductInfo.Length];
                m_SuperDealInfoAry[iAryI].m_Event = SuperDealAry[iAryI].ToString("event");
                for (int j = 0; j < tmpProductInfo.Length; j++)
                {
                    JSON totalItem = tmpProductInfo[j].ToJSON("total_item");
                    m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j] = new SDProductInfo();
                    m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_dCoin = totalItem.ToDouble("coin");
                    m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_dVP = totalItem.ToDouble("vip_point");
                    m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_dGem = totalItem.ToDouble("gem");
                    m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_dTicket = totalItem.ToDouble("ticket");
                    m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_dPrice = tmpProductInfo[j].ToDouble("price");
                    m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_sFlashSaleID = tmpProductInfo[j].ToString("flash_sale_id");
                    m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_sProductID = tmpProductInfo[j].ToString("product_id");
                    m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_PayId = tmpProductInfo[j].ToString("pay_id");
                    m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_CurrencyId = tmpProductInfo[j].ToString("currency_id");
                    JSON[] tmpBagItem = tmpProductInfo[j].ToArray<JSON>("bag_item");
                    int _index = 0;
                    bool isAdd = false;
                    // Insertion sort into m_ItemInfoAry. Items are ordered by Level ascending,
                    // then Amount descending, then the numeric part of ID after its first
                    // character, descending. A new item goes before the first entry it beats; ties
                    // on all three go after. Example: [L1 A5, L2 A3] plus L2 A7 gives [L1 A5, L2
                    // A7, L2 A3]. An ID whose remainder is not an integer makes int.Parse throw,
                    // which ends the whole parse in the catch.
                    for (int k = 0; k < tmpBagItem.Length; k++)
                    {
                        Items.ItemInfo item = new Items.ItemInfo(tmpBagItem[k].ToString("name"), new Items.ItemInfoDynamic(tmpBagItem[k]));
                        
                        //由于兼容性问题 ios不按顺序返回数据,排序
                        if (k > 0)
                        {
                            _index = m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_ItemInfoAry.Count;
                            isAdd = false;
                            for (int l = 0; l < _index; l++)
                            {
                                if (item.m_DynamicData.Level < m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_ItemInfoAry[l].m_DynamicData.Level)
                                {
                                    m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_ItemInfoAry.Insert(l, item);
                                    isAdd = true;
                                    break;
                                }
                                else if (item.m_DynamicData.Level == m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_ItemInfoAry[l].m_DynamicData.Level)
                                {
                                    if (item.m_DynamicData.Amount > m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_ItemInfoAry[l].m_DynamicData.Amount)
                                    {
                                        m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_ItemInfoAry.Insert(l, item);
                                        isAdd = true;
                                        break;
                                    }
                                    else if (item.m_DynamicData.Amount == m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_ItemInfoAry[l].m_DynamicData.Amount)
                                    {
                                        if (int.Parse(item.m_DynamicData.ID.Substring(1)) > int.Parse(m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_ItemInfoAry[l].m_DynamicData.ID.Substring(1)))
                                        {
                                            m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_ItemInfoAry.Insert(l, item);
                                            isAdd = true;
                                            break;
                                        }
                                    }
                                }
                                
                            }
                            if (!isAdd)
                            {
                                m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_ItemInfoAry.Add(item);
                            }
                        }
                        else
                        {
                            m_SuperDealInfoAry[iAryI].m_ProductInfoAry[j].m_ItemInfoAry.Add(item);
                        }
                    }
                }
                // A deal is new when its first flash sale ID was not in the previous reply. On the
                // first reply the list is empty, so every deal with products counts. Deals without
                // products never count.
                if (m_SuperDealInfoAry[iAryI].m_ProductInfoAry.Length > 0 && !m_CurrentFlashSale.Contains(m_SuperDealInfoAry[iAryI].m_ProductInfoAry[0].m_sFlashSaleID))
                {
                    m_IsHasNewGift = true;
                }
            }
            // The list is rebuilt only after all deals were compared, so each comparison uses the
            // previous reply's IDs.
            m_CurrentFlashSale.Clear();
            for (int iAryI = 0; iAryI < SuperDealAry.Length; iAryI++)
            {
                if (m_SuperDealInfoAry[iAryI].m_ProductInfoAry.Length > 0)
                {
                    m_CurrentFlashSale.Add(m_SuperDealInfoAry[iAryI].m_ProductInfoAry[0].m_sFlashSaleID);//拿出最前面的ID，表示当前有且正在使用的FlashSale
                }
            }
            
            // Data listeners run before CheckEventStatus, so they see the new array before any
            // window opens.
            if (m_OnGetDataCallback != null)
            {
                m_OnGetDataCallback(true);
            }
            
            CheckEventStatus(m_IsHasNewGift);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }
    /// <summary>
    /// Opens the deal window from its bundle, passing the event name to show first. m_IsOpenWindow
    /// stays true until that window's close event fires.
    /// </summary>
    public void ShowPackage(string _Firstpage = "")
    {
        SuperDealWindow tmpSuperDealWindow = PopUpMessageCtrl.ShowPopupMessageFromBundle(PopUpMessageCtrl.ToolPanelType.SUPER_DEAL_MESSAGE).GetComponent<SuperDealWindow>();
        tmpSuperDealWindow.m_OnWindowClose += OnWindowClose;
        tmpSuperDealWindow.Init(_Firstpage);
        m_IsOpenWindow = true;
    }

    private void OnWindowClose()
    {
        m_IsOpenWindow = false;
        if (m_OnWindowCloseCallback != null)
        {
            m_OnWindowCloseCallback();
        }
    }
    #endregion


    /// <summary>
    /// Seconds since the last parsed reply, or 0 if there is none. For example, parsing at second
    /// 1000 and calling at 1090 returns 90.
    /// </summary>
    public int SubtractReceiveCmdTime()
    {
        if (m_iReceiveCmdDateTime == 0)
        {
            return 0;
        }
        return (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds - m_iReceiveCmdDateTime;
    }


    /// <summary>
    /// Stores what to do when the next reply arrives, then requests fresh data. isPopWinDown opens
    /// the window for a matching event. isNewPopwin opens it only when the reply holds a new gift.
    /// </summary>
    public void CheckPopwindowStatus(string[] _event, bool isPopWinDown = false, bool isNewPopwin = false)
    {
        m_CheckEventStatus = _event;
        m_bIsCheckEventShow = isPopWinDown;
        m_IsNewGiftPopWin = isNewPopwin;
        SendSuperDealCmd();
    }

    private void CheckEventStatus(bool isNews)
    {
        // With no stored request, or outside the lobby, rich lobby and machine states, only the
        // new-gift callback can fire. In the second case the stored request is not cleared, so it
        // is tried again on the next reply.
        if (m_CheckEventStatus == null
            ||
            (DragonCtrl.State != DragonCtrl.DragonState.LOBBY && DragonCtrl.State != DragonCtrl.DragonState.RICH_LOBBY && DragonCtrl.State != DragonCtrl.DragonState.MACHINE))
        {
            if (isNews && m_OnNewEventGiftSale != null)
            {
                m_OnNewEventGiftSale();
            }
            return;
        }
        

        // Only the first deal whose event is in the request acts. It opens the window if a direct
        // show was asked for, or if the gift is new and isNewPopwin was set. Otherwise it raises
        // m_OnNewEventGiftSale, but only when isNewPopwin was not set. A new gift with no
        // isNewPopwin that matches an event does not raise the callback when isPopWinDown is set.
        for (int i = 0; i < m_SuperDealInfoAry.Length; i++)
        {
            if (System.Array.IndexOf(m_CheckEventStatus, m_SuperDealInfoAry[i].m_Event) != -1)
            {
                if (m_bIsCheckEventShow) //eventpop进入机台离开机台会弹
                {
                    ShowPackage(m_SuperDealInfoAry[i].m_Event);
                }
                else if (isNews  && m_IsNewGiftPopWin)//新的大额，绕过获取位置显示，但是不会直接弹窗
                {
                    ShowPackage(m_SuperDealInfoAry[i].m_Event);
                }
                else if (m_OnNewEventGiftSale != null && !m_IsNewGiftPopWin)//是持续显示。这是活动进入活动云能点到的窗口
                {
                    m_OnNewEventGiftSale();
                }
              
                m_isFindEventStatus = true;
                break;
            }
        }
        // The request flags are reset whether or not a deal matched, so each request is handled
        // once.
        m_IsNewGiftPopWin = false;
        m_bIsCheckEventShow = false;
        m_CheckEventStatus = null;
    }

    public bool HasNewGift()
    {

        return m_IsHasNewGift;
    }

    /// <summary>
    /// m_CurrentFlashSale is left untouched, so new-gift detection still compares against the deals
    /// seen before the clear.
    /// </summary>
    public void Clear()
    {
        m_bIsRequesting = false;
        ArkUtility.Inst.CancelInvoke("DelayUnlockRequesting");
        m_iReceiveCmdDateTime = 0;
        m_SuperDealInfoAry = null;
    }

    #region class
    public class SuperDealInfo //專業名稱：大額禮包
    {
        /// <summary>
        /// These are plain data holders filled by the parsers. Here left time and left number keep
        /// the raw server values, including -1. SpecialEventSaleWindow is what replaces -1 with
        /// defaults.
        /// </summary>
        public int m_LayoutType = 0;
        public SDProductInfo[] m_ProductInfoAry;
        public int m_iLeftNumber = 0;
        public float m_fLeftTime = 0;
        public string m_Event = string.Empty;
        public string m_sBgUrl = string.Empty;

    }

    public class SDProductInfo //專業名稱：大額禮包子內容
    {
        public double m_dCoin = 0;
        public double m_dPrice = 0;
        public double m_dVP = 0;
        public double m_dGem = 0;
        public double m_dTicket = 0;
        public string m_sFlashSaleID = string.Empty;
        public string m_sProductID = string.Empty;
        public string m_PayId = string.Empty;
        public string m_CurrencyId = string.Empty;
        /// <summary>
        /// Bag items for one product. SuperDealCtrl keeps them sorted by level, amount and ID,
        /// while SpecialEventSaleWindow appends them in server order.
        /// </summary>
        public List<Items.ItemInfo> m_ItemInfoAry = new List<Items.ItemInfo>();

    }
    #endregion    
}
