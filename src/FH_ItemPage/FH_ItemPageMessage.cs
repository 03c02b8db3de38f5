/*
 * Drives a purchase pop-up that shows a set of packaged products, each with coins, VP and bag
 * items, plus a shared reward that opens once products are bought. Start fetches the page from the
 * server and SendItemPageCMDCallBack parses it into m_ProductInfoList, m_RewardList and the
 * per-product buy states. CheckPackageContent validates that data, PageUIInit fills the matching
 * layout, and SetTimerAndState returns the page to Idle. Buying, collecting and the countdown
 * timer each send the same page request again, so every change of state ends in a full refresh.
 * m_State gates the buttons, and m_iShowAnimationIndex carries the bought product's index across
 * the refresh so the sold animation plays once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FH_ItemPage
{
    public class FH_ItemPageMessage : PopUpMessageBase
    {
        /// <summary>
        /// One configured layout for a view type; PageUIInit shows only the entry whose m_iViewType
        /// equals the server's view_type and hides the rest.
        /// </summary>
        [System.Serializable]
        public struct ItemContent
        {
            public GameObject m_Root;

            public int m_iViewType;
            /// <summary>
            /// Pool of reward icon objects, reused by index on each refresh and grown by
            /// SetRewardList when more rewards arrive.
            /// </summary>
            [HideInInspector]
            public List<Items.ItemObjCtrl> m_RewardContentList;

            public List<ProductGroup> m_ProductList;

            /// <summary>
            /// SetRewardList sets the cell width to m_fRewardGridMinWidth when the reward count
            /// exceeds m_fRewardGridBoundValue, and otherwise to m_fRewardGridMaxWidth.
            /// </summary>
            public UIGrid m_RewradGrid;
            public float m_fRewardItemScale;
            public float m_fRewardGridBoundValue;
            public float m_fRewardGridMinWidth;
            public float m_fRewardGridMaxWidth;

            public UIButton m_RewrardCollectBtn;
            public GameObject m_RewardLight;
            public GameObject m_RewardFreamEffect;
            public GameObject m_RewardMask;
            public GameObject m_RewardButtonLight;

            /// <summary>
            /// Shown or hidden to match the server's event_limit flag.
            /// </summary>
            public GameObject m_EventLimit;
        }

        /// <summary>
        /// Widgets for one product slot; slot j is filled from the j-th product in the flattened
        /// server list.
        /// </summary>
        [System.Serializable]
        public struct ProductGroup
        {
            public UIWidgetGrid m_CoinGrid;
            public UILabel m_CoinLabel;

            public UILabel m_VPLabel;

            public UILabel m_PriceLabel;

            public UIGrid m_ItemGrid;

            public UIButton m_Button;
            public GameObject m_ButtonLight;

            public UISprite m_Mask;

            /// <summary>
            /// m_iGridMaxNum is the item count at which SetUIDate narrows the cell width or, for
            /// THREE_IN, switches to two rows.
            /// </summary>
            public float m_fItemScale;
            public float m_fGridMaxWidth;
            public float m_fGridMinWidth;
            public int m_iGridMaxNum;
            public ProductType m_SaleType;

            public Animator m_ProductAni;
            public GameObject m_RewardSymbol;
            public Animator m_RewardAni;

            /// <summary>
            /// Pool of bag item icons for this slot, reused by index and extended by SetUIDate.
            /// </summary>
            [HideInInspector]
            public List<Items.ItemObjCtrl> m_ItemList;
        }
        /// <summary>
        /// Of these values, SetUIDate's layout check tests only THREE_IN.
        /// </summary>
        public enum ProductType
        {
            ONE,
            TWO_IN,
            THREE_IN,
            FOUR_IN,
            OTHER,
        }
        /// <summary>
        /// Each value is both the clip index passed to m_AudioCtrlManager and the index into
        /// m_fVoluemAry.
        /// </summary>
        private enum SoundIndex
        {
            ICON_PLAY,
            REWARD_OPEN,
        }
        /// <summary>
        /// Buy and collect clicks are accepted only in Idle; SetTimerAndState returns to Idle after
        /// every successful page load.
        /// </summary>
        public enum States
        {
            Init,
            Idle,
            WaitForBuyComplete,
            BuyComplete,
            WaitCollectReward,
        }
        /// <summary>
        /// m_iContentNumAry holds, per sale_list group, how many products the server sent in it.
        /// </summary>
        public struct UIType
        {
            public int m_iViewType;
            public int[] m_iContentNumAry;
        }

        [SerializeField]
        private AudioCtrlManager m_AudioCtrlManager;

        [SerializeField]
        private List<ItemContent> m_ItemContentList;

        [SerializeField]
        private GameObject m_BlockScreen;

        [Header("LeftTime")]
        [SerializeField]
        private CountDownTimer m_RefreshTimer;

        [SerializeField]
        private UITable m_TimeTable;

        /// <summary>
        /// Seconds to wait before re-requesting the page after the countdown ends or a purchase is
        /// cancelled.
        /// </summary>
        [SerializeField]
        private float m_fDelayToRefresh = 2f;

        /// <summary>
        /// Seconds from the server's left_time, handed to the refresh countdown while the reward
        /// can't be collected.
        /// </summary>
        private double m_dLeftTime;
        /// <summary>
        /// Handle of the pending delayed resend, kept so SetResend can cancel it and only one
        /// resend is ever queued.
        /// </summary>
        private Coroutine m_ResendCo = null;

        private UIType m_UIType = default(UIType);
        /// <summary>
        /// m_LastState only follows m_State in UpdateStatus; nothing else reads it.
        /// </summary>
        private States m_State = States.Idle;
        private States m_LastState = States.Idle;
        /// <summary>
        /// Reset when an order is sent; UpdateStatus compares it with WaitCtrl.WaitTimeBuySpecial
        /// to time out a purchase.
        /// </summary>
        private Timer m_waitForBuyCompleteTimer = new Timer();
        private string m_sRewardID = string.Empty;

        private List<ProductInfo> m_ProductInfoList = new List<ProductInfo>();
        private List<Items.ItemInfo> m_RewardList = new List<Items.ItemInfo>();

        private BuyCtrl m_BuyCtrl;

        private bool m_bEventLimit;

        /// <summary>
        /// One entry per product, in product order: 0 disables the slot's button and shows its
        /// reward symbol, 1 enables the button.
        /// </summary>
        private int[] m_iBuyStateAry;
        /// <summary>
        /// From reward_status: 0 keeps the reward locked and runs the countdown, 1 opens it for
        /// collection; -1 until the first load.
        /// </summary>
        private int m_iRewardStatus = -1;
        /// <summary>
        /// Index of the product the player just ordered, or -1 when no sold animation is pending.
        /// </summary>
        private int m_iShowAnimationIndex = -1;

        /// <summary>
        /// True when the refreshed data shows the product at m_iShowAnimationIndex as state 0, so
        /// SetRewardStatus animates it instead of snapping it.
        /// </summary>
        private bool m_bIsBuyRefresh;

        [SerializeField]
        private float m_fCloseBlockDelayTime = 0.1f;
        [SerializeField]
        private float m_fSoldIconAnimationTime = 0.5F;
        [SerializeField]
        private float m_fDelaySwitchFrameEffectTime = 1f;

        /// <summary>
        /// Set through SetEvent and invoked when the server answers without package data.
        /// </summary>
        private System.Action m_CloseIconEvent;
        /// <summary>
        /// Needs at least one entry per SoundIndex value, because PlaySoundClip indexes it
        /// directly.
        /// </summary>
        [SerializeField]
        private float[] m_fVoluemAry;

        /// <summary>
        /// Total of all Coin amounts in the reward list, added to the player's balance in
        /// OnCollectFinish.
        /// </summary>
        private double m_dGetCoin;

        /// <summary>
        /// m_BuyCtrl must be assigned before SendItemPageCMD, which reads its pay type and app id.
        /// </summary>
        private void Start()
        {
            SortPanelDepth();
            StartSound();
            m_BuyCtrl = BuyCtrl.Instance;
            InvokeRepeating("UpdateStatus", 0f, 0.1f);
            SendItemPageCMD();

            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_FIRSTPURCHASE_OPEN, string.Empty, string.Empty, false);
        }

        /// <summary>
        /// Removes both purchase handlers and the timer callback so no event can reach this page
        /// after it is gone.
        /// </summary>
        private void OnDestroy()
        {
            BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;
            PurchaseManager.PurchaseEndEvent -= OnPurchaseEnd;

            if (m_RefreshTimer != null)
            {
                m_RefreshTimer.CleanCallback(TimeUpToRefresh);
            }
            StopAllCoroutines();
            CancelInvoke();
        }

        /// <summary>
        /// Turns on the loading block; the callback hides it on failure, and CloseBlockCoroutine
        /// hides it after a successful load.
        /// </summary>
        private void SendItemPageCMD()
        {
            ShowLoadingScreenBlock(true);

            JSON CMDData = new JSON();
            CMDData["pay_type"] = m_BuyCtrl.m_sPayType;
            // app_id is sent only when BuyCtrl has a non-empty one.
            if (!string.IsNullOrEmpty(m_BuyCtrl.m_sAppID))
            {
                CMDData["app_id"] = m_BuyCtrl.m_sAppID;
            }
            CMDData["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();
            CMDData["event"] = "fish_hunter_package_sale";

            NetCnct.Instance.SendCmd(CMD.GET_FISH_HUNTER_PACKAGE_SALE, CMDData, SendItemPageCMDCallBack);
        }

        /// <summary>
        /// Besides the error paths, a response with a missing, null or empty data object closes the
        /// page after firing m_CloseIconEvent, if one is set.
        /// </summary>
        private void SendItemPageCMDCallBack(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            // On a transport failure this hides the loading block that SendItemPageCMD turned on
            // and returns.
            if (status != Ark.ArkClient.ResultStatus.Success || arkData == null)
            {
                Ark.ArkDebug.LogError("GetCachapon Data Error : sArkType=" + arkType + " arkStatus=" + status +
                    " error=" + www.error);
                ShowLoadingScreenBlock(false);
                return;
            }
            // A nonzero status id is a server-side error: its id is shown, an error log is added
            // and the page closes.
            JSON Status = arkData.ToJSON("status");
            int ID = Status.ToInt("id");
            string Msg = Status.ToString("msg");
            if (ID != 0)
            {
                ShowErrorMsg(ID.ToString());
                LogCtrl.Instance.AddErrorLog(ErrorType.CMD_ERROR, 720999, string.Empty, string.Empty);
                ClickXButton();
            }
            else if (!(arkData.fields.ContainsKey("data")))
            {
                if (m_CloseIconEvent != null)
                {
                    m_CloseIconEvent();
                }

                ClickXButton();
            }
            else if (arkData.ToJSON("data") == null)
            {
                if(m_CloseIconEvent != null)
                {
                    m_CloseIconEvent();
                }

                ClickXButton();
            }
            else if (arkData.ToJSON("data").fields.Count == 0)
            {
                if (m_CloseIconEvent != null)
                {
                    m_CloseIconEvent();
                }

                ClickXButton();
            }
            else
            {
                // The buy states must be stored before CheckRefresh runs, because CheckRefresh
                // indexes m_iBuyStateAry.
                JSON data = arkData.ToJSON("data");
                m_iRewardStatus = data.ToInt("reward_status");
                m_sRewardID = data.ToString("reward_id");
                m_dLeftTime = data.ToDouble("left_time");
                m_bEventLimit = data.ToBoolean("event_limit");
                m_iBuyStateAry = data.ToArray<int>("can_buy_status");
                m_bIsBuyRefresh = CheckRefresh();

                JSON[] RewardListJson = data.ToArray<JSON>("reward_item_list");

                m_RewardList.Clear();
                // Reset so a repeated load doesn't add the coins of an earlier reward list; two
                // Coin rewards of 1000 and 500 give 1500.
                m_dGetCoin = 0;

                for (int i = 0; i < RewardListJson.Length; i++)
                {
                    Items.ItemInfo Reward = new Items.ItemInfo(RewardListJson[i].ToString("named"),
                                                               new Items.ItemInfoDynamic(RewardListJson[i]));
                    m_RewardList.Add(Reward);
                    if(RewardListJson[i].ToString("named") == "Coin")
                    {
                        m_dGetCoin += RewardListJson[i].ToDouble("amount");
                    }
                }

                m_ProductInfoList.Clear();
                JSON[] saleListJson = data.ToArray<JSON>("sale_list");
                m_UIType.m_iViewType = data.ToInt("view_type");
                // Products of every group are flattened into m_ProductInfoList in order, and each
                // group's size is kept here for CheckPackageContent; three groups of one product
                // each give [1,1,1] and three products.
                m_UIType.m_iContentNumAry = new int[saleListJson.Length];
                for (int i = 0; i < saleListJson.Length; i++)
                {
                    JSON[] productContentJson = saleListJson[i].ToArray<JSON>("product_content");
                    m_UIType.m_iContentNumAry[i] = productContentJson.Length;
                    for (int j = 0; j < productContentJson.Length; j++)
                    {
                        ProductInfo tmpProductInfo = new ProductInfo();
                        tmpProductInfo.m_sFlashSaleID = productContentJson[j].ToString("flash_sale_id");
                        tmpProductInfo.m_sProductID = productContentJson[j].ToString("product_id");
                        tmpProductInfo.m_sPayID = productContentJson[j].ToString("pay_id");

                        tmpProductInfo.m_sCurrencyName = productContentJson[j].ToString("currency_id");
                        tmpProductInfo.m_dPrice = productContentJson[j].ToDouble("price");

                        JSON BaseItemJson = productContentJson[j].ToJSON("base_item");
                        // The coin counts are read as integers and stored in double fields.
                        tmpProductInfo.m_dBaseCoins = BaseItemJson.ToInt("coin");
                        tmpProductInfo.m_iBaseVP = BaseItemJson.ToInt("vip_point");

                        JSON FreeRateJson = productContentJson[j].ToJSON("free_rate");
                        tmpProductInfo.m_dFreeRateCoins = FreeRateJson.ToDouble("coin");
                        tmpProductInfo.m_dFreeRateVP = FreeRateJson.ToDouble("vip_point");

                        JSON TotalItemJson = productContentJson[j].ToJSON("total_item");
                        tmpProductInfo.m_dTotalCoins = TotalItemJson.ToInt("coin");
                        tmpProductInfo.m_iTotalVP = TotalItemJson.ToInt("vip_point");

                        // When BuyCtrl has no local price for this pay id, the local price fields
                        // keep their defaults and SetUIDate shows the server currency.
                        var tmpLocalPriceProductInfo = BuyCtrl.Instance.GetLocalPriceProductInfo(tmpProductInfo.m_sPayID);
                        if (tmpLocalPriceProductInfo != null)
                        {
                            tmpProductInfo.m_dLocalPrice = tmpLocalPriceProductInfo.ToDouble("local_amount");
                            tmpProductInfo.m_sLocalCurrencyName = tmpLocalPriceProductInfo.ToString("local_currency");
                        }


                        JSON[] BagItemList = productContentJson[j].ToArray<JSON>("bag_item");
                        tmpProductInfo.m_ItemDataList = new List<Items.ItemInfo>();
                        for (int k = 0; k < BagItemList.Length; k++)
                        {
                            Items.ItemInfo Item = new Items.ItemInfo(BagItemList[k].ToString("named"),
                                                        new Items.ItemInfoDynamic(BagItemList[k]));
                            tmpProductInfo.m_ItemDataList.Add(Item);
                        }

                        m_ProductInfoList.Add(tmpProductInfo);
                        tmpProductInfo.m_EventType = ProductInfo.EventKind.fish_hunter_package_sale;
                    }
                }

                CheckPackageContent();
            }
        }

        private void GetRewardCMDCallBack(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            if (status != Ark.ArkClient.ResultStatus.Success || arkData == null)
            {
                Ark.ArkDebug.LogError("GetCachapon Data Error : sArkType=" + arkType + " arkStatus=" + status +
                    " error=" + www.error);
                ShowErrorMsg(string.Empty, true);
            }
            else
            {
                GameObject tmpGetFishHunterItemPage = PopUpMessageCtrl.ShowGetFishHunterItemPopUpMessage(PopUpMessageCtrl.ToolPanelType.GET_FH_ITEM_MSG, string.Empty, m_RewardList);
                if(tmpGetFishHunterItemPage != null)
                {
                    tmpGetFishHunterItemPage.GetComponent<GetFishHunterItemPage>().SetCloseEvent(OnCollectFinish);
                }
                else
                {
                    ShowErrorMsg(string.Empty, true);
                }
            }
        }

        /// <summary>
        /// Rejects data that doesn't fit the layout by showing an error and closing the page; only
        /// data that passes reaches PageUIInit.
        /// </summary>
        private void CheckPackageContent()
        {
            int ViewNum;
            int[] ProductGroupNumAry;

            switch (m_UIType.m_iViewType)
            {
                // View type 1 expects three groups of exactly one product each.
                case 1:
                    ViewNum = 3;
                    ProductGroupNumAry = new int[ViewNum];
                    for (int i = 0; i < ProductGroupNumAry.Length; i++)
                    {
                        ProductGroupNumAry[i] = 1;
                    }
                    break;
                // For any other view type, one group with a product count of -1 is expected, which
                // an array length never equals, so only view type 1 can pass.
                default:
                    ViewNum = 1;
                    ProductGroupNumAry = new int[ViewNum];
                    ProductGroupNumAry[0] = -1;
                    break;
            }

            // The group count must match the expected count, and the buy-state array must have one
            // entry per product.
            if (ViewNum != m_UIType.m_iContentNumAry.Length)
            {
                ShowErrorMsg(string.Empty, true);
            }
            else if (m_iBuyStateAry.Length != m_ProductInfoList.Count)
            {
                ShowErrorMsg(string.Empty, true);
            }
            else
            {
                // Example: view type 1 with counts [1,2,1] fails at the second group.
                for (int i = 0; i < m_UIType.m_iContentNumAry.Length; i++)
                {
                    if (m_UIType.m_iContentNumAry[i] != ProductGroupNumAry[i])
                    {
                        ShowErrorMsg(string.Empty, true);
                        return;
                    }
                }

                PageUIInit();
            }
        }

        /// <summary>
        /// Fills the layout for the server's view type and hides every other one; SetTimerAndState
        /// runs even when no products arrived.
        /// </summary>
        private void PageUIInit()
        {
            if (m_ProductInfoList != null && m_ProductInfoList.Count > 0)
            {
                for (int i = 0; i < m_ItemContentList.Count; i++)
                {
                    if (m_ItemContentList[i].m_iViewType == m_UIType.m_iViewType)
                    {
                        if(!(m_ItemContentList[i].m_Root.activeSelf))
                        {
                            m_ItemContentList[i].m_Root.SetActive(true);
                        }
                            
                        if(m_ItemContentList[i].m_EventLimit.activeSelf != m_bEventLimit)
                        {
                            m_ItemContentList[i].m_EventLimit.SetActive(m_bEventLimit);
                        }

                        // Products beyond the layout's slot count are left out rather than indexed
                        // past the list.
                        for (int j = 0; j < m_ProductInfoList.Count; j++)
                        {
                            if (j >= m_ItemContentList[i].m_ProductList.Count)
                            {
                                break;
                            }

                            SetUIDate(m_ProductInfoList[j], m_ItemContentList[i].m_ProductList[j]);
                        }

                        SetRewardList(m_ItemContentList[i]);
                        SetRewardStatus(m_ItemContentList[i]);
                    }
                    else
                    {
                        if(m_ItemContentList[i].m_Root.activeSelf)
                        {
                            m_ItemContentList[i].m_Root.SetActive(false);
                        }
                    }
                }
            }

            // Sets the state to Idle and starts the timer and block-close delay after every load.
            SetTimerAndState();
        }

        /// <summary>
        /// ProductGroup is a struct passed by value, but its widget and list fields are references,
        /// so changes made through them reach the shown objects.
        /// </summary>
        private void SetUIDate(ProductInfo _ProductInfo, ProductGroup _ProductGroup)
        {
            // The coin row is shown only when the total is above zero.
            if (_ProductInfo.m_dTotalCoins > 0)
            {
                _ProductGroup.m_CoinLabel.text = _ProductInfo.m_dTotalCoins.ToString("N0");
                if(!(_ProductGroup.m_CoinGrid.gameObject.activeSelf))
                {
                    _ProductGroup.m_CoinGrid.gameObject.SetActive(true);
                }

                _ProductGroup.m_CoinGrid.InitSize();
            }
            else
            {
                if(_ProductGroup.m_CoinGrid.gameObject.activeSelf)
                {
                    _ProductGroup.m_CoinGrid.gameObject.SetActive(false);
                }
            }

            _ProductGroup.m_VPLabel.text = string.Format("VP {0:N0}", _ProductInfo.m_iTotalVP);

            // The local price is shown only when the local currency is RMB; otherwise the server's
            // currency id and price are used.
            if (!string.IsNullOrEmpty(_ProductInfo.m_sLocalCurrencyName) && _ProductInfo.m_sLocalCurrencyName == "RMB")
            {
                _ProductGroup.m_PriceLabel.text = string.Format(_ProductInfo.m_sLocalCurrencyName + " " + _ProductInfo.m_dLocalPrice);
            }
            else
            {
                _ProductGroup.m_PriceLabel.text = string.Format(_ProductInfo.m_sCurrencyName + " " + _ProductInfo.m_dPrice);
            }

            var itemDatalist = _ProductInfo.m_ItemDataList;

            if (itemDatalist != null && itemDatalist.Count > 0)
            {
                // A null Item prefab shows an error and closes the page, and no icons are built.
                GameObject tmpItemObj = BundleCtrl.Instance.GetResObject("Item") as GameObject;
                if (tmpItemObj != null)
                {
                    if (_ProductGroup.m_ItemList == null)
                    {
                        _ProductGroup.m_ItemList = new List<Items.ItemObjCtrl>();
                    }

                    // Surplus pooled icons from an earlier, larger list are hidden, not destroyed.
                    for (int i = itemDatalist.Count; i < _ProductGroup.m_ItemList.Count; i++)
                    {
                        if(_ProductGroup.m_ItemList[i].gameObject.activeSelf)
                        {
                            _ProductGroup.m_ItemList[i].gameObject.SetActive(false);
                        }
                    }

                    for (int i = 0; i < itemDatalist.Count; i++)
                    {

                        if (i < _ProductGroup.m_ItemList.Count)
                        {
                            if (!_ProductGroup.m_ItemList[i].gameObject.activeSelf)
                            {
                                _ProductGroup.m_ItemList[i].gameObject.SetActive(true);
                            }
                            SetItemIcon(itemDatalist[i], _ProductGroup.m_ItemList[i], Items.ItemObjCtrl.ClickEvent.ShowPopUpHint);
                        }
                        else
                        {
                            // New icons are parented to the item grid at the slot's scale and a
                            // zero local position, so the grid can place them on Reposition.
                            Items.ItemObjCtrl tmpItemObjCtrl = Instantiate(tmpItemObj, _ProductGroup.m_ItemGrid.transform).GetComponent<Items.ItemObjCtrl>();
                            tmpItemObjCtrl.transform.localScale = Vector3.one * _ProductGroup.m_fItemScale;
                            tmpItemObjCtrl.transform.localPosition = Vector3.zero;
                            SetItemIcon(itemDatalist[i], tmpItemObjCtrl, Items.ItemObjCtrl.ClickEvent.ShowPopUpHint);
                            _ProductGroup.m_ItemList.Add(tmpItemObjCtrl);
                        }
                    }


                    // A THREE_IN slot with more items than m_iGridMaxNum is laid out in two rows:
                    // with 7 items and a maximum of 5, maxPerLine is ceil(7/2) = 4, and 4 < 5
                    // keeps the wide cells; with 12 items, 6 >= 5 gives narrow cells.
                    if(itemDatalist.Count > _ProductGroup.m_iGridMaxNum && _ProductGroup.m_SaleType == ProductType.THREE_IN)
                    {
                        int iMaxPerLine = Mathf.CeilToInt((float)itemDatalist.Count / 2);
                        _ProductGroup.m_ItemGrid.maxPerLine = iMaxPerLine;

                        if(iMaxPerLine >= _ProductGroup.m_iGridMaxNum)
                        {
                            _ProductGroup.m_ItemGrid.cellWidth = _ProductGroup.m_fGridMinWidth;
                        }
                        else
                        {
                            _ProductGroup.m_ItemGrid.cellWidth = _ProductGroup.m_fGridMaxWidth;
                        }
                    }
                    else if (itemDatalist.Count >= _ProductGroup.m_iGridMaxNum)
                    {
                        _ProductGroup.m_ItemGrid.cellWidth = _ProductGroup.m_fGridMinWidth;
                    }
                    else
                    {
                        _ProductGroup.m_ItemGrid.cellWidth = _ProductGroup.m_fGridMaxWidth;
                    }

                    // Reposition is needed after the cell width and active children change, or the
                    // icons keep their old places.
                    _ProductGroup.m_ItemGrid.Reposition();
                }
                else
                {
                    ShowErrorMsg(string.Empty, true);
                }
            }
        }

        /// <summary>
        /// Same pooling as SetUIDate, applied to the shared reward icons; rewards use the default
        /// DoNothing click event.
        /// </summary>
        private void SetRewardList(ItemContent _ItemContent)
        {
            GameObject tmpItemObj = BundleCtrl.Instance.GetResObject("Item") as GameObject;
            if(tmpItemObj == null)
            {
                ShowErrorMsg(string.Empty, true);
            }

            if (_ItemContent.m_RewardContentList == null)
            {
                _ItemContent.m_RewardContentList = new List<Items.ItemObjCtrl>();
            }

            // Hides pooled reward icons past the current reward count.
            for (int i = m_RewardList.Count; i < _ItemContent.m_RewardContentList.Count; i++)
            {
                if (_ItemContent.m_RewardContentList[i].gameObject.activeSelf)
                {
                    _ItemContent.m_RewardContentList[i].gameObject.SetActive(false);
                }
            }

            for (int i = 0; i < m_RewardList.Count; i++)
            {

                if (i < _ItemContent.m_RewardContentList.Count)
                {
                    if (!_ItemContent.m_RewardContentList[i].gameObject.activeSelf)
                    {
                        _ItemContent.m_RewardContentList[i].gameObject.SetActive(true);
                    }
                    SetItemIcon(m_RewardList[i], _ItemContent.m_RewardContentList[i]);
                }
                else
                {
                    Items.ItemObjCtrl tmpItemObjCtrl = Instantiate(tmpItemObj, _ItemContent.m_RewradGrid.transform).GetComponent<Items.ItemObjCtrl>();
                    tmpItemObjCtrl.transform.localScale = Vector3.one * _ItemContent.m_fRewardItemScale;
                    tmpItemObjCtrl.transform.localPosition = Vector3.zero;
                    SetItemIcon(m_RewardList[i], tmpItemObjCtrl);
                    _ItemContent.m_RewardContentList.Add(tmpItemObjCtrl);
                }
            }

            // Example: with a bound of 4, five rewards use the minimum width and four use the
            // maximum.
            if (m_RewardList.Count > _ItemContent.m_fRewardGridBoundValue)
            {
                _ItemContent.m_RewradGrid.cellWidth = _ItemContent.m_fRewardGridMinWidth;
            }
            else
            {
                _ItemContent.m_RewradGrid.cellWidth = _ItemContent.m_fRewardGridMaxWidth;
            }
                
            _ItemContent.m_RewradGrid.Reposition();
        }

        /// <summary>
        /// Applies each product's buy state to its slot and sets the reward area; buy-state values
        /// other than 0 and 1 leave a slot unchanged.
        /// </summary>
        private void SetRewardStatus(ItemContent _ItemContent)
        {
            // After a purchase, the bought slot is skipped here and handed to ShowAnimaiton, which
            // plays its animations from the start instead of jumping to the end.
            if (m_bIsBuyRefresh)
            {
                for (int i = 0; i < m_iBuyStateAry.Length; i++)
                {
                    if (i == m_iShowAnimationIndex)
                    {
                        continue;
                    }

                    // State 0 sets the sold look immediately by playing the group and icon
                    // animations at normalized time 1, their final frame.
                    if (m_iBuyStateAry[i] == 0)
                    {
                        _ItemContent.m_ProductList[i].m_Button.isEnabled = false;
                        if (_ItemContent.m_ProductList[i].m_ButtonLight.activeSelf)
                        {
                            _ItemContent.m_ProductList[i].m_ButtonLight.SetActive(false);
                        }

                        _ItemContent.m_ProductList[i].m_ProductAni.Play("ItemPage_ProductObjGroup", -1, 1f);
                        _ItemContent.m_ProductList[i].m_RewardSymbol.SetActive(true);
                        _ItemContent.m_ProductList[i].m_RewardAni.Play("ItemPage_IconScale", -1, 1f);

                    }
                    else if (m_iBuyStateAry[i] == 1)
                    {
                        _ItemContent.m_ProductList[i].m_Button.isEnabled = true;
                        if (!_ItemContent.m_ProductList[i].m_ButtonLight.activeSelf)
                        {
                            _ItemContent.m_ProductList[i].m_ButtonLight.SetActive(true);
                        }

                        _ItemContent.m_ProductList[i].m_ProductAni.Play("Idle", -1, 0f);
                        _ItemContent.m_ProductList[i].m_Mask.alpha = 0f;
                        _ItemContent.m_ProductList[i].m_RewardSymbol.SetActive(false);
                    }
                }

                // m_iShowAnimationIndex is known to be within m_iBuyStateAry here, because
                // CheckRefresh returned true; the layout must have at least that many slots.
                StartCoroutine(ShowAnimaiton(_ItemContent, _ItemContent.m_ProductList[m_iShowAnimationIndex]));
                
            }
            else
            {
                // Without a fresh purchase, every slot is set to its final look and the reward
                // area is set directly.
                for (int i = 0; i < m_iBuyStateAry.Length; i++)
                {
                    if (m_iBuyStateAry[i] == 0)
                    {
                        _ItemContent.m_ProductList[i].m_Button.isEnabled = false;
                        if (_ItemContent.m_ProductList[i].m_ButtonLight.activeSelf)
                        {
                            _ItemContent.m_ProductList[i].m_ButtonLight.SetActive(false);
                        }

                        _ItemContent.m_ProductList[i].m_ProductAni.Play("ItemPage_ProductObjGroup", -1, 1f);
                        _ItemContent.m_ProductList[i].m_RewardSymbol.SetActive(true);
                        _ItemContent.m_ProductList[i].m_RewardAni.Play("ItemPage_IconScale", -1, 1f);
                    }
                    else if (m_iBuyStateAry[i] == 1)
                    {
                        _ItemContent.m_ProductList[i].m_Button.isEnabled = true;
                        if (!_ItemContent.m_ProductList[i].m_ButtonLight.activeSelf)
                        {
                            _ItemContent.m_ProductList[i].m_ButtonLight.SetActive(true);
                        }

                        _ItemContent.m_ProductList[i].m_ProductAni.Play("Idle", -1, 0f);
                        _ItemContent.m_ProductList[i].m_Mask.alpha = 0f;
                        _ItemContent.m_ProductList[i].m_RewardSymbol.SetActive(false);
                    }
                }

                // The reward light is only switched on by ShowAnimaiton, so a plain refresh turns
                // it off.
                if (_ItemContent.m_RewardLight.activeSelf)
                {
                    _ItemContent.m_RewardLight.SetActive(false);
                }

                // A reward_status other than 0 or 1 leaves the mask, frame effect and collect
                // button as they were.
                if (m_iRewardStatus == 0)  //can not collect
                {
                    if (!_ItemContent.m_RewardMask.activeSelf)
                    {
                        _ItemContent.m_RewardMask.SetActive(true);
                    }

                    if (_ItemContent.m_RewardFreamEffect.activeSelf)
                    {
                        _ItemContent.m_RewardFreamEffect.SetActive(false);
                    }
                        
                    _ItemContent.m_RewrardCollectBtn.enabled = false;
                    if (_ItemContent.m_RewardButtonLight.activeSelf)
                    {
                        _ItemContent.m_RewardButtonLight.SetActive(false);
                    }
                        
                }
                else if(m_iRewardStatus == 1)  // can collect
                {
                    if (_ItemContent.m_RewardMask.activeSelf)
                    {
                        _ItemContent.m_RewardMask.SetActive(false);
                    }

                    // The frame effect is switched on after m_fDelaySwitchFrameEffectTime rather
                    // than at once.
                    StartCoroutine(DelayToSwitchFrameEffect(_ItemContent, true));

                    _ItemContent.m_RewrardCollectBtn.enabled = true;
                    if (!_ItemContent.m_RewardButtonLight.activeSelf)
                    {
                        _ItemContent.m_RewardButtonLight.SetActive(true);
                    }
                }
            }


        }

        /// <summary>
        /// Always called at the end of PageUIInit, so every completed load re-enables the buy and
        /// collect buttons.
        /// </summary>
        private void SetTimerAndState()
        {
            m_State = States.Idle;
            SetTimer();
            StartCoroutine(CloseBlockCoroutine());
        }

        /// <summary>
        /// Runs the countdown only while the reward is locked, and hides the timer once it can be
        /// collected.
        /// </summary>
        private void SetTimer()
        {
            if(m_RefreshTimer != null)
            {
                // The old callback is removed first so repeated loads don't register
                // TimeUpToRefresh more than once.
                m_RefreshTimer.CleanCallback(TimeUpToRefresh);
            }
            if(m_iRewardStatus == 0)
            {
                m_RefreshTimer.gameObject.SetActive(true);
                m_RefreshTimer.SetCountDownTime(m_dLeftTime, TimeUpToRefresh);
                m_RefreshTimer.StartCounting();

                if(m_TimeTable != null)
                {
                    m_TimeTable.repositionNow = true;
                }
            }
            else if(m_iRewardStatus == 1)
            {
                m_RefreshTimer.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Plays the bought slot's sold sequence: product animation, then after
        /// m_fSoldIconAnimationTime the reward symbol, then one second later either relocks the
        /// reward area or, for status 1, plays the open sound and light and unlocks it after
        /// another second.
        /// </summary>
        private IEnumerator ShowAnimaiton(ItemContent _ItemContent, ProductGroup _ProductGroup)
        {
            m_BlockScreen.SetActive(true);
            ShowLoadingScreenBlock(false);

            _ProductGroup.m_Button.isEnabled = false;
            if (_ProductGroup.m_ButtonLight.activeSelf)
            {
                _ProductGroup.m_ButtonLight.SetActive(false);
            }

            // The purchase button is disabled before the short wait so it can't be pressed during
            // the sequence.
            yield return new WaitForSeconds(0.1f);

            PlaySoundClip(SoundIndex.ICON_PLAY);
            _ProductGroup.m_ProductAni.Play("ItemPage_ProductObjGroup", -1, 0f);

            yield return new WaitForSeconds(m_fSoldIconAnimationTime);
            _ProductGroup.m_RewardSymbol.SetActive(true);
            _ProductGroup.m_RewardAni.Play("ItemPage_IconScale", -1, 0f);
            yield return new WaitForSeconds(1f);

            // With the reward still locked, the block screen is lifted here and the reward area is
            // put in its locked look.
            if (m_iRewardStatus == 0)
            {
                m_BlockScreen.SetActive(false);

                if (!_ItemContent.m_RewardMask.activeSelf)
                {
                    _ItemContent.m_RewardMask.SetActive(true);
                }
                if (_ItemContent.m_RewardFreamEffect.activeSelf)
                {
                    _ItemContent.m_RewardFreamEffect.SetActive(false);
                }
                if (_ItemContent.m_RewardButtonLight.activeSelf)
                {
                    _ItemContent.m_RewardButtonLight.SetActive(false);
                }
                _ItemContent.m_RewrardCollectBtn.enabled = false;

                yield break;
            }
            else if (m_iRewardStatus == 1)
            {
                PlaySoundClip(SoundIndex.REWARD_OPEN);

                _ItemContent.m_RewardLight.SetActive(true);
                yield return new WaitForSeconds(1f);

                if (_ItemContent.m_RewardMask.activeSelf)
                {
                    _ItemContent.m_RewardMask.SetActive(false);
                }
                if (!_ItemContent.m_RewardFreamEffect.activeSelf)
                {
                    _ItemContent.m_RewardFreamEffect.SetActive(true);
                }

                if (!_ItemContent.m_RewardButtonLight.activeSelf)
                {
                    _ItemContent.m_RewardButtonLight.SetActive(true);
                }

                _ItemContent.m_RewrardCollectBtn.enabled = true;
            }
        }

        /// <summary>
        /// Hides both the block screen and the loading block m_fCloseBlockDelayTime seconds after a
        /// load.
        /// </summary>
        private IEnumerator CloseBlockCoroutine()
        {
            yield return new WaitForSeconds(m_fCloseBlockDelayTime);
            m_BlockScreen.SetActive(false);
            ShowLoadingScreenBlock(false);
        }

        /// <summary>
        /// Sets the frame effect after a delay, touching it only if its state differs.
        /// </summary>
        private IEnumerator DelayToSwitchFrameEffect(ItemContent _ItemContent, bool _bActive)
        {
            yield return new WaitForSeconds(m_fDelaySwitchFrameEffectTime);
            if (_ItemContent.m_RewardFreamEffect.activeSelf != _bActive)
            {
                _ItemContent.m_RewardFreamEffect.SetActive(_bActive);
            }
        }

        /// <summary>
        /// Coin, Gem and Ticket are drawn as special items with only an amount; every other item
        /// uses its static and dynamic data and the given click event.
        /// </summary>
        private void SetItemIcon(Items.ItemInfo _ItemInfo, Items.ItemObjCtrl _ItemCtrl, Items.ItemObjCtrl.ClickEvent _ClickEvent = Items.ItemObjCtrl.ClickEvent.DoNothing)
        {
            if (_ItemInfo.m_sItemName == "Coin" ||
                _ItemInfo.m_sItemName == "Gem" ||
                _ItemInfo.m_sItemName == "Ticket")
            {
                // Enum.Parse maps the item name to the SpecialItemType member of the same name and
                // throws if there is none.
                var specialItemType = (Items.ItemObjCtrl.SpecialItemType)System.Enum.Parse(typeof(Items.ItemObjCtrl.SpecialItemType), _ItemInfo.m_sItemName);
                _ItemCtrl.SetSpecialItem(specialItemType , _ItemInfo.m_DynamicData.Amount);
            }
            else
                _ItemCtrl.SetItem(_ItemInfo.m_StaticData,
                          _ItemInfo.m_DynamicData, _ClickEvent);
        }

        /// <summary>
        /// Example: the player bought index 1 and the server now returns [0,0,1], so index 1 is 0
        /// and this returns true; with -1 or an index past the array it returns false.
        /// </summary>
        private bool CheckRefresh()
        {
            if(m_iShowAnimationIndex == -1)
            {
                return false;
            }
            else if(m_iShowAnimationIndex >= m_iBuyStateAry.Length)
            {
                return false;
            }
            else if (m_iBuyStateAry[m_iShowAnimationIndex] == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs every 0.1 seconds from Start; only WaitForBuyComplete has a timeout check.
        /// </summary>
        private void UpdateStatus()
        {
            if (m_State != m_LastState)
            {
                m_LastState = m_State;
            }

            switch (m_State)
            {
                case States.WaitForBuyComplete:
                    // When the order wait passes WaitCtrl.WaitTimeBuySpecial, a client-protect
                    // error is shown and the state leaves WaitForBuyComplete, so the timeout fires
                    // only once.
                    if (m_waitForBuyCompleteTimer.IsAbove(WaitCtrl.WaitTimeBuySpecial,false))
                    {
                        ErrorInfo errInfo = new ErrorInfo(ErrorType.CLIENT_PROTECT, 999, null, CMD.DEFAULT);
                        PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, errInfo, true);
                        m_State = States.BuyComplete;
                    }
                    break;
                case States.BuyComplete:
                    break;
            }
        }

        /// <summary>
        /// The countdown refreshes only a locked reward while no purchase or collection is in
        /// progress; the cleared index keeps the reload from replaying a sold animation.
        /// </summary>
        private void TimeUpToRefresh()
        {
            if(m_iRewardStatus == 0 && m_State == States.Idle)
            {
                m_iShowAnimationIndex = -1;
                SetResend();
            }
        }

        /// <summary>
        /// Cancels a resend that is already waiting before starting a new one.
        /// </summary>
        private void SetResend()
        {
            if (m_ResendCo != null)
            {
                StopCoroutine(m_ResendCo);
                m_ResendCo = null;
            }
            m_ResendCo = StartCoroutine(DelayResendCoroutine());
        }

        /// <summary>
        /// Keeps the loading block on for the whole delay and until the page reload ends.
        /// </summary>
        private IEnumerator DelayResendCoroutine()
        {
            ShowLoadingScreenBlock(true);

            yield return new WaitForSeconds(m_fDelayToRefresh);
            SendItemPageCMD();

            yield break;
        }

        private void PlaySoundClip(SoundIndex _SoundIndex)
        {
            ShowLog("Play SoundIndex = " + _SoundIndex.ToString());
            if (m_AudioCtrlManager != null)
            {
                // The volume comes from m_fVoluemAry at the same index as the clip.
                m_AudioCtrlManager.PlaySound((int)_SoundIndex, true, false, m_fVoluemAry[(int)_SoundIndex], 1f);
            }
        }

        /// <summary>
        /// Shows the generic unexpected-error text followed by the given id, and closes the page
        /// when asked.
        /// </summary>
        private void ShowErrorMsg(string _sErrorID = "", bool _bCloseWindow = false)
        {
            string sErrorMsg = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED) + " " + _sErrorID;
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                                                    sErrorMsg);

            if(_bCloseWindow)
            {
                ClickXButton();
            }
        }

        private void ShowLog(string _sLog)
        {
        }

        private void ShowErrorLog(string _sLog)
        {
        }

        /// <summary>
        /// Unsubscribes first, so each order handles at most one result.
        /// </summary>
        private void OnBuyItemComplete(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
        {
            BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;
            if (status == Ark.ArkClient.ResultStatus.Success)
            {
                GetProductData ProductData = BuyCtrl.Instance.ObtainProductData;
                // After a successful order with product data, the page waits for PurchaseEndEvent
                // before reloading; without product data the state stays WaitForBuyComplete until
                // UpdateStatus times it out.
                if (ProductData != null)
                {
                    PurchaseManager.PurchaseEndEvent += OnPurchaseEnd;
                    PurchaseManager.PurchaseSuccess(ProductData);
                    ShowLoadingScreenBlock(false);
                    m_State = States.BuyComplete;
                }
            }
            else
            {
                // A purchase cancelled in the store reloads the page after a delay without playing
                // the sold animation.
                if (status == Ark.ArkClient.ResultStatus.ThirdPartyCancel)
                {
                    m_iShowAnimationIndex = -1;
                    SetResend();
                }
                else
                {
                    ShowLoadingScreenBlock(false);
                    m_State = States.BuyComplete;
                    ShowErrorMsg(string.Empty, true);
                }  
            }
        }

        /// <summary>
        /// Reloads with m_iShowAnimationIndex still set, so CheckRefresh can trigger the sold
        /// animation for the bought slot.
        /// </summary>
        private void OnPurchaseEnd(object o, System.EventArgs e)
        {
            PurchaseManager.PurchaseEndEvent -= OnPurchaseEnd;
            SendItemPageCMD();
        }

        /// <summary>
        /// Adds the summed reward coins to the user's balance and top bar, then reloads the page.
        /// </summary>
        private void OnCollectFinish()
        {
            if (m_dGetCoin > 0)
            {
                UserData.Instance.m_dCoinNum += m_dGetCoin;
                if (MonoSingleton<TopBarMainRoot>.Instance != null)
                {
                    MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBankWithPlusValue(m_dGetCoin, true);
                }
            }

            SendItemPageCMD();
        }

        /// <summary>
        /// Ignored unless the page is Idle; the index names both the product to order and the slot
        /// to animate after the reload.
        /// </summary>
        private void OnBuyBtnClick(int _iIndex)
        {
            if (m_State != States.Idle)
            {
                return;
            }

            ShowLoadingScreenBlock(true);
            BuyCtrl.s_BuyProductCallback += OnBuyItemComplete;
            ProductInfo tmpProductInfo = m_ProductInfoList[_iIndex];
            m_iShowAnimationIndex = _iIndex;
            m_BuyCtrl.SendMakeOrder(tmpProductInfo, false);
            m_waitForBuyCompleteTimer.Reset();
            m_State = States.WaitForBuyComplete;
        }

        /// <summary>
        /// Button entry points for slots 0 to 3; each forwards its fixed index to OnBuyBtnClick.
        /// </summary>
        public void OnBuyBtnClick_0()
        {
            OnBuyBtnClick(0);
        }

        public void OnBuyBtnClick_1()
        {
            OnBuyBtnClick(1);
        }

        public void OnBuyBtnClick_2()
        {
            OnBuyBtnClick(2);
        }

        public void OnBuyBtnClick_3()
        {
            OnBuyBtnClick(3);
        }

        /// <summary>
        /// Ignored unless Idle and a reward id is present; WaitCollectReward blocks further clicks
        /// until the reload after collection.
        /// </summary>
        public void OnClickCollectBtn()
        {
            if (m_State != States.Idle)
            {
                return;
            }

            if (!string.IsNullOrEmpty(m_sRewardID))
            {
                m_State = States.WaitCollectReward;

                JSON CMDData = new JSON();
                CMDData["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();
                CMDData["reason_id"] = 1;
                CMDData["reward_id"] = m_sRewardID;
                // Cleared so the reload after collecting doesn't replay a purchase animation.
                m_iShowAnimationIndex = -1;

                NetCnct.Instance.SendCmd(CMD.GET_FISH_REWARD, CMDData, GetRewardCMDCallBack);
            }
        }

        /// <summary>
        /// Stores the callback fired when the server answers without package data.
        /// </summary>
        public void SetEvent(System.Action _Event)
        {
            m_CloseIconEvent = _Event;
        }
    }
}
