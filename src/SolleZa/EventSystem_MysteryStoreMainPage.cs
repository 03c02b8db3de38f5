/*
 * Drives the mystery store window, which has a tab of buyable items, a tab of items in use, a
 * refresh button with a cost and a limit, and a countdown that reloads the item tab. Root or
 * ResetUI parse the launch JSON into notice flags and a default tab. The Do*Page methods then
 * block the screen and ask EventSystem_MysteryStoreCtrl for data. The controller's callbacks lift
 * the block and run SetUI as a coroutine, which fills the menus, the timer and the refresh button.
 * Buy, collect and refresh clicks go back through the controller, or through BuyCtrl for items
 * with product info, and the replies update balances and item buttons.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SolleZa
{
    public class EventSystem_MysteryStoreMainPage : EventSystemPageBase
    {
        enum Page
        {
            MYSTERY_ITEM  = 0,
            IN_USED       = 1
        }

        /// <summary>
        /// Created in Start or Launch, whichever runs first; every request and reply of this page
        /// goes through its events.
        /// </summary>
        private EventSystem_MysteryStoreCtrl m_Ctrl;
        /// <summary>
        /// Holds the running SetUI coroutine, so a new page load stops the previous one before it
        /// can fill the page with older data.
        /// </summary>
        private Coroutine m_SetUICor = null;
        private Coroutine m_SetMysteryItemUICor = null;
        private Coroutine m_SetInUsedUICor = null;

        [SerializeField]
        private TabButtonManager m_TabManager = null;
        [SerializeField]
        private CountDownTimer m_CountDownTimer = null;
        [SerializeField]
        private EventSystem_MysteryItemMenu m_MysteryItemMenu = null;
        [SerializeField]
        private EventSystem_MysteryInUsedItemMenu m_MysteryInUsedMenu = null;
        //刷新
        [SerializeField]
        private UIButton m_RefreshBtn = null;
        [SerializeField]
        private UILabel[] m_RefreshBtnTimeLabelAry = null;
        [SerializeField]
        private UILabel m_RefreshCostLabel = null;
        [SerializeField]
        private NGUISpriteChange m_RefreshCostSymbolSpriteChange = null;
        [SerializeField]
        private UIWidgetGrid[] m_RefreshUiWidgetGridAry = null;
        [SerializeField]
        private UITweener[] m_RefreshUITweenAry = null;
        //Notice
        [SerializeField]
        private Transform m_MysteryStoreNotice = null;
        [SerializeField]
        private Transform m_InUsedNotice = null;
        //Particle
        [SerializeField]
        private QUAVATO.ParticleSystemClipper m_ParticleSystemClipper = null;

        //flash_sale_id
        private string m_NowBuyingFlashSaleID = string.Empty;
        //Notice
        private bool m_isMysteryItemNotice = false;
        /// <summary>
        /// Both notice flags are set by ParserData from the launch JSON and reset by SetNotice
        /// after being shown once.
        /// </summary>
        private bool m_isMysteryInUsedNotice = false;

        /// <summary>
        /// Switches tab when a message names a page; a null message, a message without a page
        /// field, or an unknown page name leaves the tab unchanged.
        /// </summary>
        public override void OnExtraMessage(JSON _JsData)
        {
            base.OnExtraMessage(_JsData);

            if(_JsData == null)
            {
                return;
            }

            if (!_JsData.fields.ContainsKey("page"))
            {
                return;
            }

            string sPageName = _JsData.ToString("page");

            if (sPageName == "mystery_item")
            {
                m_TabManager.GoIndex((int)Page.MYSTERY_ITEM, true, false);
            }
            else if(sPageName == "in_used_item")
            {
                m_TabManager.GoIndex((int)Page.IN_USED, true, false);
            }
        }

        public override void Start()
        {
            // The controller must exist before RegisterAction subscribes to its events.
            if(m_Ctrl == null)
            {
                m_Ctrl = new EventSystem_MysteryStoreCtrl();
            }

            base.Start();

            SocialNoticeBroadcastCtrl.Instance.m_isShowUnfinishRedDotBefore = true;

            RegisterAction();

            // Shrinks the particle clip area by 10% on pad-scaled screens.
            if (BaseFunc.IsPadScale)
            {
                m_ParticleSystemClipper.ClipScale = m_ParticleSystemClipper.ClipScale * 0.9f;
            }
        }

        void OnDestroy()
        {
            UnregisterAction();
        }

        public override void Clean()
        {
            base.Clean();

            m_MysteryItemMenu.Clean();
            m_MysteryInUsedMenu.Clean();
        }

        #region OnAction
        private void RegisterAction()
        {
            m_MysteryItemMenu.OnClickDetailBtn += OnClickDetailInfo;
            m_MysteryItemMenu.OnClickItemBuyBtn += OnClickItemBuyBtn;

            m_MysteryInUsedMenu.OnClickDetailBtn += OnClickDetailInfo;
            m_MysteryInUsedMenu.OnClickCollectBtn += OnClickCollectBtnCallback;

            m_Ctrl.OnGetMysteryItemCallback += OnGetMysteryItemPageData;
            m_Ctrl.OnGetInUsedItemCallback += OnGetInUsedItemPageData;
            m_Ctrl.OnBuyStoreItemCallback += OnBuyStoreItemCallback;
            m_Ctrl.OnCollectInUsedItemCallback += OnCollectInUsedItemCallback;
            m_Ctrl.OnRefreshCallback += OnRefreshCallback;
        }

        /// <summary>
        /// Assigning null clears every handler on each event, not only this page's handlers.
        /// </summary>
        private void UnregisterAction()
        {
            m_MysteryItemMenu.OnClickDetailBtn = null;
            m_MysteryItemMenu.OnClickItemBuyBtn = null;

            m_MysteryInUsedMenu.OnClickDetailBtn = null;
            m_MysteryInUsedMenu.OnClickCollectBtn = null;

            m_Ctrl.OnGetMysteryItemCallback = null;
            m_Ctrl.OnGetInUsedItemCallback = null;
            m_Ctrl.OnBuyStoreItemCallback = null;
            m_Ctrl.OnCollectInUsedItemCallback = null;
            m_Ctrl.OnRefreshCallback = null;

            if(m_CountDownTimer != null)
            {
                m_CountDownTimer.CleanCallback(OnCountDownOverCallback);
            }
        }
        #endregion

        #region Launch & SetUI
        public override void Root(JSON _JsData, EventSystemMessageWindow _EventSystemMessageWindow)
        {
            base.Root(_JsData, _EventSystemMessageWindow);

            Launch(_JsData);
        }

        /// <summary>
        /// Both menus are cleared before relaunching, so items from the previous data are not kept.
        /// </summary>
        public override void ResetUI(JSON _JsData)
        {
            base.ResetUI(_JsData);
            Clean();
            Launch(_JsData);
        }

        void Launch(JSON _JsData)
        {
            // Repeats Start's null check, so Launch has a controller whichever of the two runs
            // first.
            if(m_Ctrl == null)
            {
                m_Ctrl = new EventSystem_MysteryStoreCtrl();
            }

            // ParserData fails only for a null JSON; in that case an error popup is shown and no
            // page loads.
            bool isSuccess = ParserData(_JsData);

            if (!isSuccess)
            {
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, "Mystery Store Error ", null, null, false);
                return;
            }

            // m_iDefaultTabIndex was just set by ParserData; the matching tab is selected and its
            // data requested.
            if(m_Ctrl.m_iDefaultTabIndex == (int)Page.MYSTERY_ITEM)
            {
                m_TabManager.GoIndex((int)Page.MYSTERY_ITEM, false, false);
                DoMysteryItemPage();
            }
            else
            {
                m_TabManager.GoIndex((int)Page.IN_USED, false, false);
                DoInUsedPage();
            }
        }

        private void SetMysteryItemPage()
        {
            if (m_SetUICor != null)
            {
                StopCoroutine(m_SetUICor);
            }
            m_SetUICor = StartCoroutine(SetUI(Page.MYSTERY_ITEM));
        }
        private void SetInUsedItemPage()
        {
            if (m_SetUICor != null)
            {
                StopCoroutine(m_SetUICor);
            }
            m_SetUICor = StartCoroutine(SetUI(Page.IN_USED));
        }

        /// <summary>
        /// Waits for one frame end, shows the notice badges, waits for another, signals
        /// m_OnSetUIFinish, then fills the selected page from the controller's current data.
        /// </summary>
        IEnumerator SetUI(Page _Page)
        {
            WaitForEndOfFrame _Wait = new WaitForEndOfFrame();
            yield return _Wait;
            SetNotice();
            yield return _Wait;
            if (m_OnSetUIFinish != null)
            {
                m_OnSetUIFinish();
            }
            if (_Page == Page.MYSTERY_ITEM)
            {
                SetCountDownTimer();
                SetMysteryItemList();
                SetRefreshBtn();
            }
            else
            {
                SetInUsedItemList();
            }
        }

        void SetNotice()
        {
            m_MysteryStoreNotice.gameObject.SetActive(m_isMysteryItemNotice);
            m_InUsedNotice.gameObject.SetActive(m_isMysteryInUsedNotice);

            // The flags are reset after use, so later SetUI runs hide the badges until new launch
            // data sets them again.
            m_isMysteryItemNotice = false;
            m_isMysteryInUsedNotice = false;
        }

        void SetCountDownTimer()
        {
            // The previous expiry handler is removed before a new one is registered, so each
            // reload leaves a single OnCountDownOverCallback on the timer.
            if(m_CountDownTimer != null)
            {
                m_CountDownTimer.CleanCallback(OnCountDownOverCallback);
            }

            m_CountDownTimer.gameObject.SetActive(true);
            m_CountDownTimer.SetCountDownTime(m_Ctrl.m_dCountDownTime, OnCountDownOverCallback);
            m_CountDownTimer.StartCounting();
        }

        void SetRefreshBtn()
        {
            // With no items there is nothing to refresh, so the button is hidden and the rest of
            // the method is skipped.
            if(m_Ctrl.m_MysteryItemDataAry == null || m_Ctrl.m_MysteryItemDataAry.Length <= 0)
            {
                if (m_RefreshBtn.gameObject.activeInHierarchy == true)
                {
                    m_RefreshBtn.gameObject.SetActive(false);
                }
                return;
            }
            else
            {
                if (m_Ctrl.m_MysteryItemDataAry != null && m_Ctrl.m_MysteryItemDataAry.Length > 0 && m_RefreshBtn.gameObject.activeInHierarchy == false)
                {
                    m_RefreshBtn.gameObject.SetActive(true);
                }
            }

            //Refresh Time
            string sTimesText = m_Ctrl.m_iCurrentRefreshTime.ToString() + "/" + m_Ctrl.m_iMaxRefreshTime.ToString();

            // Every label shows the current and maximum refresh counts; for example, 2 and 5 give
            // "2/5".
            for(int i = 0; i < m_RefreshBtnTimeLabelAry.Length; i++)
            {
                m_RefreshBtnTimeLabelAry[i].text = sTimesText;
            }

            //Refresh Cost
            double dRefreshCost = 0;

            // The first positive cost wins, in the order coin, gem, ticket, and the symbol sprite
            // index is chosen to match it; if no cost is positive, the cost stays 0.
            if (m_Ctrl.m_dRefreshCostCoin > 0)
            {
                dRefreshCost = m_Ctrl.m_dRefreshCostCoin;
                m_RefreshCostSymbolSpriteChange.ChangeSprite(2);
            }
            else if (m_Ctrl.m_dRefreshCostGem > 0)
            {
                dRefreshCost = m_Ctrl.m_dRefreshCostGem;
                m_RefreshCostSymbolSpriteChange.ChangeSprite(0);
            }
            else if (m_Ctrl.m_dRefreshCostTicket > 0)
            {
                dRefreshCost = m_Ctrl.m_dRefreshCostTicket;
                m_RefreshCostSymbolSpriteChange.ChangeSprite(1);
            }

            // A free refresh hides the cost row and moves the grids back to zero. A paid refresh
            // shows the cost with thousands separators (12345 becomes "12,345" in an English
            // culture) and lifts the grids by 15 or 16 depending on the language.
            if (dRefreshCost <= 0)
            {
                m_RefreshCostLabel.transform.parent.gameObject.SetActive(false);
                for(int i = 0; i < m_RefreshUiWidgetGridAry.Length; i++)
                {
                    m_RefreshUiWidgetGridAry[i].transform.localPosition = Vector3.zero;
                }
            }
            else
            {
                m_RefreshCostLabel.transform.parent.gameObject.SetActive(true);
                m_RefreshCostLabel.text = dRefreshCost.ToString("N0");
                for (int i = 0; i < m_RefreshUiWidgetGridAry.Length; i++)
                {
                    m_RefreshUiWidgetGridAry[i].InitSize();
                    if (MultLang.IsChinese())
                    {
                        m_RefreshUiWidgetGridAry[i].transform.localPosition = new Vector3(0f, 15f, 0f);
                    }
                    else
                    {
                        m_RefreshUiWidgetGridAry[i].transform.localPosition = new Vector3(0f, 16f, 0f);
                    }
                }
            }

            // Refreshes remain while the current count is below the max. At 5 of 5 the button is
            // disabled and the tweens play forward; at 4 of 5 it is enabled and they play in
            // reverse.
            bool _isCostAvailable =  m_Ctrl.m_iCurrentRefreshTime < m_Ctrl.m_iMaxRefreshTime;

            m_RefreshBtn.isEnabled = m_Ctrl.m_iCurrentRefreshTime < m_Ctrl.m_iMaxRefreshTime;

            for(int i = 0; i < m_RefreshUITweenAry.Length; i++)
            {
                if (_isCostAvailable)
                {
                    m_RefreshUITweenAry[i].PlayReverse();
                }
                else
                {
                    m_RefreshUITweenAry[i].PlayForward();
                }
            }
        }

        void SetMysteryItemList()
        {
            m_MysteryItemMenu.CreateItemAry(m_Ctrl.m_MysteryItemDataAry);
        }

        void SetInUsedItemList()
        {
            m_MysteryInUsedMenu.CreateItemAry(m_Ctrl.m_MysteryItemInUsedDataAry);
        }
        #endregion

        /// <summary>
        /// A successful refresh carries new balances under data.user_info; only keys that are
        /// present are written to UserData and to the window. A missing data or user_info returns
        /// without touching anything, and a failure only lifts the loading block.
        /// </summary>
        void OnRefreshCallback(bool _isSuccess, JSON _JS)
        {
            if (_isSuccess)
            {
                var data = _JS.ToJSON("data");
                if (data == null)
                {
                    return;
                }
                var userInfo = data.ToJSON("user_info");
                if (userInfo == null)
                {
                    return;
                }

                UserData _UserData = UserData.Instance;

                if (userInfo.fields.ContainsKey("coin"))
                {
                    double coin = userInfo.ToDouble("coin");
                    _UserData.m_dCoinNum = coin;
                    m_MainWindow.SetCoin(coin, true);
                }

                if (userInfo.fields.ContainsKey("ticket"))
                {
                    double ticket = userInfo.ToDouble("ticket");
                    _UserData.m_dTicket = ticket;
                    m_MainWindow.SetTicket(ticket);
                }

                if (userInfo.fields.ContainsKey("gem"))
                {
                    double gem = userInfo.ToDouble("gem");
                    _UserData.m_dGemNum = gem;
                    m_MainWindow.SetGem(gem);
                }
            }
            else
            {

                m_MainWindow.SetLoadingScreenBlock(false);
            }
        }

        /// <summary>
        /// When the store countdown expires, the item tab is reloaded from the server.
        /// </summary>
        void OnCountDownOverCallback()
        {
            m_TabManager.GoIndex((int)Page.MYSTERY_ITEM, false, false);
            DoMysteryItemPage();
        }


        /// <summary>
        /// On failure the whole window is closed; on success the block is lifted and the page is
        /// built from the controller's data.
        /// </summary>
        void OnGetMysteryItemPageData(bool _isSuccess)
        {
            if (!_isSuccess)
            {
                m_MainWindow.ClickXButton(null);
                return;
            }

            m_MainWindow.SetLoadingScreenBlock(false);
            SetMysteryItemPage();
        }

        void OnGetInUsedItemPageData(bool _isSuccess)
        {
            if (!_isSuccess)
            {
                m_MainWindow.ClickXButton(null);
                return;
            }

            m_MainWindow.SetLoadingScreenBlock(false);
            SetInUsedItemPage();
        }

        /// <summary>
        /// On success, the bought item's button is disabled using the flash_sale_id in the reply,
        /// and the balances are updated; on failure, the store is refreshed. In both cases the
        /// pending id and the loading block are cleared.
        /// </summary>
        void OnBuyStoreItemCallback(bool _isSuccess, JSON _JSON)
        {
            if (_isSuccess)
            {
                m_MysteryItemMenu.SetItemBtnFalse(_JSON.ToString("flash_sale_id"));
                ParserUserAndProductInfoAndUpdateUI(_JSON);
            }
            else
            {
                m_Ctrl.RefreshStore();
            }
            m_NowBuyingFlashSaleID = string.Empty;
            m_MainWindow.SetLoadingScreenBlock(false);
        }

        void OnCollectInUsedItemCallback(bool _isSuccess, MysteryItemInUsedData _MysteryItemInUsedData, JSON _JSON)
        {
            // The menu and balances change only when the reply succeeded and carries the item; the
            // loading block is lifted in every case.
            if (_isSuccess && _MysteryItemInUsedData != null)
            {
                m_MysteryInUsedMenu.RefreshInUsedItem(_MysteryItemInUsedData);
                ParserUserAndProductInfoAndUpdateUI(_JSON);
            }

            m_MainWindow.SetLoadingScreenBlock(false);
        }

        void OnClickDetailInfo(string _sDetail)
        {
            string sTitle = string.Empty;
            string sContent = string.Empty;
            GetStringFromHTML(_sDetail, ref sTitle, ref sContent);
            PopUpMessageCtrl.ShowItemDetailPopUpMessage(PopUpMessageCtrl.StringMessageType.ITEM_DETAIL_MESSAGE, sTitle, sContent, null , null, false);
        }

        /// <summary>
        /// Turns an HTML snippet into a popup title and body. Each "color: #" is followed by a
        /// six-character code, and each run of text between tags becomes one entry. The first
        /// colour belongs to the title, and every later colour is paired in order with the next
        /// text. Example: colours 111111 and 222222 with the texts "Title" and "Line" give the
        /// title "Title" and the content "[222222]Line".
        /// </summary>
        void GetStringFromHTML(string sHTML, ref string sTitle, ref string sContent)
        {
            //Color
            Queue<string> sColorQueue = new Queue<string>();

            int iSearchTextIndex = 0;

            do
            {
                // The loop ends when IndexOf finds nothing beyond the search index; a match
                // exactly at the search start, such as index 0 on the first pass, also ends it.
                int iColorIndex = sHTML.IndexOf("color: #", iSearchTextIndex);
                if (iColorIndex > iSearchTextIndex)
                {
                    // Substring throws if fewer than six characters follow the prefix.
                    string sColor = sHTML.Substring(iColorIndex + 8, 6);
                    sColorQueue.Enqueue(sColor);
                    iSearchTextIndex = iColorIndex + 8;
                }
                else
                {
                    iSearchTextIndex = 0;
                }
            }
            while (iSearchTextIndex != 0);

            //ReplaceText
            Queue<string> sTextQueue = new Queue<string>();

            char[] m_ArrHTMLChar = sHTML.ToCharArray();

            string sText = string.Empty;

            bool isNowChar = false;
            bool isNeedEnqueue = false;
            // Characters inside angle brackets are skipped. Text outside them is collected and
            // pushed onto the queue when the next "<" begins, so text after the last tag is never
            // enqueued.
            for (int i = 0; i < m_ArrHTMLChar.Length; i++)
            {
                //Check "<".
                if (m_ArrHTMLChar[i] == '<')
                {
                    isNowChar = true;

                    if (isNeedEnqueue == true)
                    {
                        isNeedEnqueue = false;
                        sTextQueue.Enqueue(sText);
                        sText = string.Empty;
                    }
                }
                //Check ">".
                else if (m_ArrHTMLChar[i] == '>')
                {
                    isNowChar = false;
                }
                else
                {
                    if (isNowChar == false)
                    {
                        sText += m_ArrHTMLChar[i];
                        isNeedEnqueue = true;
                    }
                }
            }

            // There must be one colour per text entry; any mismatch, including zero colours, logs
            // an error and leaves both strings empty.
            if (sColorQueue.Count > 0 && sColorQueue.Count == sTextQueue.Count)
            {
                sColorQueue.Dequeue();

                sTitle = sTextQueue.Dequeue();

                sContent = string.Empty;

                while (sColorQueue.Count > 0)
                {
                    // Lines are joined with newlines, and each line's bracketed colour code goes
                    // before its text.
                    if (!string.IsNullOrEmpty(sContent))
                        sContent += "\n";

                    sContent += "[" + sColorQueue.Dequeue() + "]" + sTextQueue.Dequeue();
                }
            }
            else
            {
                Debug.LogError("ERROR:: sColorQueue.Count: " + sColorQueue.Count + ", sTextQueue.Count: " + sTextQueue.Count);
                sTitle = string.Empty;
                sContent = string.Empty;
            }
        }

        /// <summary>
        /// Items with product info are bought through BuyCtrl, whose static callback is subscribed
        /// here and removed in BuyProductCallback. Other items cost gems and are bought through the
        /// controller. Example: a price of 500 with 300 gems opens the gem shop, lifts the block
        /// and sends nothing.
        /// </summary>
        void OnClickItemBuyBtn(MysteryItemData _MysteryItemData)
        {
            // Kept so that the payment callback, which receives no item, can disable the right buy
            // button.
            m_NowBuyingFlashSaleID = _MysteryItemData.sFlashSaleId;
            m_MainWindow.SetLoadingScreenBlock(true);

            if (_MysteryItemData.GetProductInfo != null)
            {
                BuyCtrl.s_BuyProductCallback += BuyProductCallback;
                BuyCtrl.Instance.SendMakeOrder(_MysteryItemData.GetProductInfo);
            }
            else
            {
                //Check Gem
                if (_MysteryItemData.dOnSalePrice > UserData.Instance.m_dGemNum)
                {
                    if (TopBarMainRoot.MonoRef != null)
                    {
                        TopBarMainRoot.MonoRef.ClickCoinButton(false, "gem");
                    }
                    m_MainWindow.SetLoadingScreenBlock(false);
                    return;
                }

                m_Ctrl.SendBuyStoreItem(_MysteryItemData);
            }
        }

        void OnClickCollectBtnCallback(MysteryItemInUsedData _MysteryItemInUsedData)
        {
            // The reply reaches OnCollectInUsedItemCallback, which lifts this loading block.
            m_Ctrl.SendCollectInUsedItem(_MysteryItemInUsedData.sFlashSaleId);
            m_MainWindow.SetLoadingScreenBlock(true);
        }

        public void BuyProductCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData,
                            string sSN, Ark.ArkConnModule www, JSON extraLocalData)
        {
            Debug.Log("[event]Mystery Store BuyProductCallback", Debug.PrintLevel.all);
            // Unsubscribes first, so each purchase runs this handler once.
            BuyCtrl.s_BuyProductCallback -= BuyProductCallback;

            if (m_MainWindow != null)
            {
                m_MainWindow.SetLoadingScreenBlock(false);
            }
                
            //付款失敗，Server端扣款完成，重新Refresh Store
            if (status == Ark.ArkClient.ResultStatus.ThirdPartyError)
            {
                if (m_Ctrl != null)
                {
                    m_Ctrl.RefreshStore();
                }
            }
            else if (status == Ark.ArkClient.ResultStatus.ThirdPartyCancel) 
            {
                // A cancelled payment stops here. After an error, the store is refreshed and the
                // method goes on to the product check below.
                return;
            }

            // Delivery is handled only when BuyCtrl holds obtained product data: the buy button is
            // disabled, PurchaseManager processes the product, and the window shows UserData's
            // balances.
            if (BuyCtrl.Instance.ObtainProductData != null)
            {
                if (m_MysteryItemMenu != null)
                {
                    m_MysteryItemMenu.SetItemBtnFalse(m_NowBuyingFlashSaleID);
                }
                    
                PurchaseManager.PurchaseSuccess(BuyCtrl.Instance.ObtainProductData);

                if (m_MainWindow != null)
                {
                    UserData _UserData = UserData.Instance;

                    m_MainWindow.SetCoin(_UserData.m_dCoinNum, false);
                    m_MainWindow.SetTicket(_UserData.m_dTicket);
                    m_MainWindow.SetGem(_UserData.m_dGemNum);
                }
            }
        }

        private void SendMysteryItemPopupLog()
        {
            // Sends the flash sale ids of the current items, in list order, through the
            // controller; nothing is sent when the list is null.
            if (m_Ctrl.m_MysteryItemDataAry != null)
            {
                string[] sMysteryItemIDArray = new string[m_Ctrl.m_MysteryItemDataAry.Length];

                for (int i = 0; i < m_Ctrl.m_MysteryItemDataAry.Length; i++)
                {
                    sMysteryItemIDArray[i] = m_Ctrl.m_MysteryItemDataAry[i].sFlashSaleId;
                }

                m_Ctrl.SendMysteryStorePopUpLog(sMysteryItemIDArray);
            }
        }
            
        /// <summary>
        /// 頁面轉換
        /// </summary>
        void DoMysteryItemPage()
        {
            // The block stays until OnGetMysteryItemPageData answers the request sent below; the
            // menu is cleared first so old items do not show in the meantime.
            m_MainWindow.SetLoadingScreenBlock(true);

            m_MysteryItemMenu.Clean();
            m_Ctrl.SendGetMysteryItemList();

            if (m_MysteryStoreNotice != null && m_MysteryStoreNotice.gameObject.activeInHierarchy)
            {
                m_MysteryStoreNotice.gameObject.SetActive(false);
            }


            m_MysteryItemMenu.gameObject.SetActive(true);
            m_MysteryInUsedMenu.gameObject.SetActive(false);
        }
        void DoInUsedPage()
        {
            // Works like the item tab, but also hides the refresh button and the countdown, which
            // belong only to the item tab.
            m_MainWindow.SetLoadingScreenBlock(true);

            if (m_RefreshBtn.gameObject.activeInHierarchy == true)
            {
                m_RefreshBtn.gameObject.SetActive(false);
            }

            m_MysteryInUsedMenu.Clean();
            m_Ctrl.SendGetInUsedItemList();

            if (m_InUsedNotice.gameObject.activeInHierarchy)
            {
                m_InUsedNotice.gameObject.SetActive(false);
            }

            m_CountDownTimer.gameObject.SetActive(false);
            m_MysteryItemMenu.gameObject.SetActive(false);
            m_MysteryInUsedMenu.gameObject.SetActive(true);
        }

        /// <summary>
        /// 機制
        /// </summary>

        public void ClickRefreshBtn()
        {
            // Each currency with a positive cost is checked against the balance, and the first
            // shortfall opens the top-bar shop and cancels the refresh. Example: a gem cost of 50
            // with 30 gems opens the gem shop. A ticket shortfall opens the coin shop.
            if(m_Ctrl.m_dRefreshCostGem > 0 && m_Ctrl.m_dRefreshCostGem > UserData.Instance.m_dGemNum)
            {
                if (TopBarMainRoot.MonoRef != null)
                {
                    TopBarMainRoot.MonoRef.ClickCoinButton(false, "gem");
                }
                return;
            }

            if (m_Ctrl.m_dRefreshCostCoin > 0 && m_Ctrl.m_dRefreshCostCoin > UserData.Instance.m_dCoinNum)
            {
                if (TopBarMainRoot.MonoRef != null)
                {
                    TopBarMainRoot.MonoRef.ClickCoinButton(false, "coin");
                }
                return;
            }

            if (m_Ctrl.m_dRefreshCostTicket > 0 && m_Ctrl.m_dRefreshCostTicket > UserData.Instance.m_dTicket)
            {
                if (TopBarMainRoot.MonoRef != null)
                {
                    TopBarMainRoot.MonoRef.ClickCoinButton(false, "coin");
                }
                return;
            }

            m_MainWindow.SetLoadingScreenBlock(true);
            // The reply arrives in OnRefreshCallback.
            m_Ctrl.SendRefreshStoreItem();
        }

        public void ClickTab(int _iIndex)
        {
            //Do Page
            switch(_iIndex)
            {
                case (int)Page.MYSTERY_ITEM:
                    DoMysteryItemPage();
                    break;
                case (int)Page.IN_USED:
                    DoInUsedPage();
                    break;
                // Unknown indices fall back to the item tab.
                default:
                    DoMysteryItemPage();
                    break;
            }
        }

        bool ParserData(JSON _JsData)
        {
            // Returns false only for a null JSON.
            bool isSuccess = false;
            if (_JsData != null)
            {
                m_isMysteryItemNotice = _JsData.ToBoolean("mystery_item_notice");
                m_isMysteryInUsedNotice = _JsData.ToBoolean("mystery_item_in_used_notice");

                ParserExtraData(_JsData);

                // Runs after ParserExtraData, so this flag decides which tab Launch opens: IN_USED
                // when true, MYSTERY_ITEM otherwise.
                if (m_isMysteryInUsedNotice == true)
                {
                    //In-Used Index
                    m_Ctrl.m_iDefaultTabIndex = (int)Page.IN_USED;
                }
                else
                {
                    //Mystery Item Index
                    m_Ctrl.m_iDefaultTabIndex = (int)Page.MYSTERY_ITEM;
                }

                isSuccess = true;
            }

            return isSuccess;
        }

        void ParserExtraData(JSON _JsData)
        {
            // Maps extra_data.page to a tab index; any name other than the two known ones selects
            // the item tab.
            if(_JsData.fields.ContainsKey("extra_data"))
            {
                JSON ExtraDataJson = _JsData.ToJSON("extra_data");
                string sPageName = ExtraDataJson.ToString("page");
                if (sPageName == "mystery_item")
                {
                    m_Ctrl.m_iDefaultTabIndex = (int)Page.MYSTERY_ITEM;
                }
                else if(sPageName == "in_used_item")
                {
                    m_Ctrl.m_iDefaultTabIndex = (int)Page.IN_USED;
                }
                else
                {
                    m_Ctrl.m_iDefaultTabIndex = (int)Page.MYSTERY_ITEM;
                }
            }
        }

        void ParserUserAndProductInfoAndUpdateUI(JSON _JsData)
        {
            //UserInfo
            JSON UserInfoJson = _JsData.ToJSON("user_info");
            if (UserInfoJson != null)
            {
                double dCoin = UserInfoJson.ToDouble("coin");
                double dTicket = UserInfoJson.ToDouble("ticket");
                double dGem = UserInfoJson.ToDouble("gem");

                m_MainWindow.SetCoin(dCoin, false);
                m_MainWindow.SetTicket(dTicket);
                m_MainWindow.SetGem(dGem);
            }
        }
    }
}
