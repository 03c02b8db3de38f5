/*
 * Drives a popup that sells a ladder of gift packs and a paid wheel spin, and reloads its state
 * from the server after every step. Start sends the sale request. The reply callback parses the
 * pack list and the wheel product, fills the slots and the wheel, and enables buttons from the
 * server status index. A pack or spin click subscribes a static BuyCtrl callback, places an order
 * and starts a timeout coroutine; that callback clears the timeout, applies the purchase or plays
 * the spin, and ReSendCMD re-requests the data two seconds later. m_bWindowClose, set on close or
 * destroy, makes the data and order callbacks return without touching the UI.
 */
using Ark;
using FH_FishBoat;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FHMultLayerGift
{
    /// <summary>
    /// 多層禮包面板控制器。
    /// </summary>
    public class FHMultLayerGiftWindow : PopUpMessageBase
    {
        /// <summary>
        /// 轉盤控制器
        /// </summary>
        [SerializeField]
        private FHMultLayerRouletteCtrl m_WheelCtrl;

        /// <summary>
        /// 禮物UI
        /// </summary>
        [SerializeField]
        private FHMultLayerItem[] m_GiftUI;

        /// <summary>
        /// 禮包亮度UI
        /// </summary>
        [SerializeField]
        private GameObject m_GiftLight;

        /// <summary>
        /// 讀取中遮罩
        /// </summary>
        [SerializeField]
        private GameObject m_LoadingScreen;

        /// <summary>
        /// 音效控制器
        /// </summary>
        [SerializeField]
        private AudioCtrlManager m_AudioCtrlManager = null;

        /// <summary>
        /// X按鈕
        /// </summary>
        [SerializeField]
        private UIButton m_XBtn;

        /// <summary>
        /// 倒數時間
        /// </summary>
        [Header("LeftTime")]
        [SerializeField]
        private CountDownTimer m_RefreshTimer;

        /// <summary>
        /// 購買控制器
        /// </summary>
        private BuyCtrl m_BuyCtrl;

        /// <summary>
        /// 購買等待
        /// </summary>
        private Coroutine m_WaitBuyCoroutine = null;

        /// <summary>
        /// 延遲發送封包
        /// </summary>
        private Coroutine m_DelaySendCMDCoroutine = null;

        /// <summary>
        /// 禮包資料
        /// </summary>
        private List<ProductInfo> m_ProductInfoList = new List<ProductInfo>();

        /// <summary>
        /// 禮包內容
        /// </summary>
        private WheelData m_WheelData = new WheelData();

        /// <summary>
        /// 剩餘時間
        /// </summary>
        private float m_dLeftTime = -1;

        /// <summary>
        /// 狀態
        /// </summary>
        private int m_iStatus = -1;

        /// <summary>
        /// 禮包視窗關閉
        /// </summary>
        private bool m_bWindowClose = false;

        /// <summary>
        /// 延遲發送封包時間
        /// </summary>
        private float m_fDelaySendCMDTime = 2f;

        /// <summary>
        /// 是否送出log
        /// </summary>
        private bool m_bSendLog = true;

        /// <summary>
        /// 轉盤可以設定按鈕
        /// </summary>
        private bool m_bCanSetWheelBtn = false;

        /// <summary>
        /// 設定轉盤按鈕co
        /// </summary>
        private Coroutine m_SetWheelBtnCo = null;

        /// <summary>
        /// 關閉Icon事件
        /// </summary>
        private Action m_CloseIconEvent = null;

        /// <summary>
        /// info用
        /// </summary>
        private JSON m_InfoJson = new JSON();

        /// <summary>
        /// 多層禮包的轉盤資訊
        /// </summary>
        public struct WheelData
        {
            /// <summary>
            /// Prize values come from the "wheel" array of the wheel_sale block; SetWheelUI hands
            /// them, with the rest of the struct, to the wheel controller.
            /// </summary>
            public double[] m_dPrize;
            public ProductInfo m_ProductInfo;
            /// <summary>
            /// Set to true only when ParseWheelData finds a product_content entry; SetWheelUI skips
            /// wheel setup while it is false.
            /// </summary>
            public bool m_bInit;
        }

        /// <summary>
        /// 遊戲啟動立即執行
        /// </summary>
        void Awake()
        {
            // This is registered in Awake, before Start sends any request, so the wheel's
            // display-finished signal can set m_bCanSetWheelBtn, which SetWheelBtnCo waits on.
            m_WheelCtrl.SetEvent(WheelDisPlayCallback);
        }

        /// <summary>
        /// 遊戲啟動時執行
        /// </summary>
        void Start()
        {
            SortPanelDepth();
            StartSound();
            m_BuyCtrl = BuyCtrl.Instance;
            // m_BuyCtrl must be assigned before this call, because building the request and
            // parsing the reply both read it.
            SendMultLayerGiftCMD();
        }

        /// <summary>
        /// 刪除前執行一次
        /// </summary>
        void OnDestroy()
        {
            //將視窗關閉避免回傳結果執行UI控制
            m_bWindowClose = true;

            // These are static events, so they would keep calling into this destroyed component
            // unless the handlers are removed; removing a handler that was never added does
            // nothing.
            PurchaseManager.PurchaseEndEvent -= OnPurchaseEnd;
            BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;
            BuyCtrl.s_BuyProductCallback -= SpinCallback;

            StopAllCoroutines();

            // StopAllCoroutines has already halted the timeout, and this call also clears the
            // stored handle.
            ReSetWaitBuyCortoutine();
        }

        /// <summary>
        /// 發送多層禮包封包
        /// </summary>
        private void SendMultLayerGiftCMD()
        {
            ShowLoadingScreen(true);
            JSON Json = new JSON();
            //禮包支付所需支付類型
            Json["pay_type"] = m_BuyCtrl.m_sPayType;

            // app_id is added only when BuyCtrl holds a non-empty one; pay_type and lang are
            // always sent.
            if (!string.IsNullOrEmpty(m_BuyCtrl.m_sAppID))
            {
                Json["app_id"] = m_BuyCtrl.m_sAppID;
            }

            Json["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();

            Json["event"] = "fish_hunter_layered_sale";

            NetCnct.Instance.SendCmd(CMD.GET_FISH_HUNTER_LAYERED_SALE, Json, GetMultLayerGiftCMDCallBack);
        }

        /// <summary>
        /// 多層禮包封包回傳
        /// </summary>
        /// <param name="sArkType"></param>
        /// <param name="status"></param>
        /// <param name="cmdData"></param>
        /// <param name="sSN"></param>
        /// <param name="www"></param>
        /// <param name="extraLocalData"></param>
        private void GetMultLayerGiftCMDCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
        {
            // The window can close while the request is in flight, and the UI must not be rebuilt
            // after that.
            if (m_bWindowClose)
            {
                return;
            }

            // On a transport failure or an empty body, the icon owner is notified, the loading
            // mask is hidden and the window closes.
            if ((status != ArkClient.ResultStatus.Success) || (cmdData == null))
            {
                if (m_CloseIconEvent != null)
                {
                    m_CloseIconEvent();
                }
                ShowLoadingScreen(false);
                OnClickXBtn();
                ArkDebug.LogError(String.Format("[FHMultLayerRouletteWindow] Data Error : sArkType={0} arkStatus={1} error={2}", cmdData, status, www.error));
                return;
            }

            JSON statusJs = cmdData.ToJSON("status");
            int iSerCode = statusJs.ToInt("id");
            // A nonzero server status id shows the unexpected-error text with the code appended
            // (id 5 gives the text, then " 5"), logs a command error and closes the window.
            if (iSerCode != 0)
            {
                string m_sReturnMsg = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED) + " " + iSerCode;
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, m_sReturnMsg);
                LogCtrl.Instance.AddErrorLog(ErrorType.CMD_ERROR, 721999);
                if (m_CloseIconEvent != null)
                {
                    m_CloseIconEvent();
                }
                OnClickXBtn();
                return;
            }

            JSON multJs = cmdData.ToJSON("data");
            if (multJs == null || multJs.fields.Count == 0)
            {
                ShowErrorMsg();
                if (m_CloseIconEvent != null)
                {
                    m_CloseIconEvent();
                }
                OnClickXBtn();
                return;
            }

            // Status selects the purchasable slot: 0 to 2 enable that gift slot, and 3 marks every
            // slot sold out and enables the spin. SetGiftBtn and SetWheelBtnCo change nothing for
            // values outside 0 to 3.
            m_iStatus = multJs.ToInt("status");

            //讀秒 
            if (m_iStatus > 0)
            {
                // When status is above 0, a positive wait_time starts the countdown, and ReSendCMD
                // runs when it expires. A value of zero or less re-requests at once and returns
                // before any UI is rebuilt.
                m_dLeftTime = multJs.ToFloat("wait_time");
                if (m_dLeftTime > 0)
                {
                    SetRefreshTimer();
                }
                else
                {
                    ReSendCMD();
                    return;
                }
            }
            else
            {
                StopRefreshTimer();
            }

            if (multJs.fields.ContainsKey("top_n"))
            {
                // top_n values are kept only for the info popup in OnClickInfoBtn; a later reply
                // without these keys leaves the earlier values in place.
                m_InfoJson["top_n"] = multJs["top_n"];
            }

            if (multJs.fields.ContainsKey("top_n_chance"))
            {
                m_InfoJson["top_n_chance"] = multJs["top_n_chance"];
            }

            // The X button stays disabled while the parsed data is pushed into the UI, and it is
            // enabled again once all four setup calls have run.
            m_XBtn.isEnabled = false;
            ShowUIRoot(true);

            //解析資料
            ParseGiftData(multJs.ToArray<JSON>("sale_list"));
            ParseWheelData(multJs.ToJSON("wheel_sale"));

            // Content is set before buttons, because SetButton's sold-out branch overwrites the
            // price label that SetContent writes and hides the item grid.
            SetGiftUI();
            SetWheelUI();
            SetGiftBtn();
            SetWheelBtn();

            m_XBtn.isEnabled = true;

            ShowLoadingScreen(false);
        }

        /// <summary>
        /// 解析禮物
        /// </summary>
        /// <param name="_SaleListJs"></param>
        private void ParseGiftData(JSON[] _SaleListJs)
        {
            // An entry is kept only when product_content is non-empty, and only its first element
            // is used. List indexes can therefore shift against sale_list: if entry 1 is empty,
            // entry 2 becomes index 1.
            m_ProductInfoList.Clear();
            for (int i = 0; i < _SaleListJs.Length; i++)
            {
                JSON[] ContJsArr = _SaleListJs[i].ToArray<JSON>("product_content");
                if (ContJsArr.Length > 0)
                {
                    ProductInfo ProductInfo = new ProductInfo();

                    ParseProductInfo(ref ProductInfo, ContJsArr[0]);

                    JSON[] BagItemJsArr = ContJsArr[0].ToArray<JSON>("bag_item");
                    ProductInfo.m_ItemDataList = new List<Items.ItemInfo>();
                    for (int j = 0; j < BagItemJsArr.Length; j++)
                    {
                        Items.ItemInfo ItemInfo = new Items.ItemInfo(BagItemJsArr[j].ToString("named"), new Items.ItemInfoDynamic(BagItemJsArr[j]));
                        ProductInfo.m_ItemDataList.Add(ItemInfo);
                    }

                    m_ProductInfoList.Add(ProductInfo);
                }
            }

            //傳送富金禮包log
            if (m_ProductInfoList.Count > 0 && m_bSendLog) //只送一次基本上一個平台只會有一個多層禮包
            {
                // Every refresh re-parses the list, but the flag lets the popup log go out once
                // per window instance. It goes out for the first product's flash-sale id, and only
                // when that id is non-empty.
                m_bSendLog = false;
                if (!string.IsNullOrEmpty(m_ProductInfoList[0].m_sFlashSaleID))
                {
                    m_BuyCtrl.SendFlashSalePopUp(m_ProductInfoList[0].m_sFlashSaleID, m_ProductInfoList[0].m_EventType);
                }
            }
        }

        /// <summary>
        /// 解析轉盤資料
        /// </summary>
        /// <param name="_WheelJs"></param>
        private void ParseWheelData(JSON _WheelJs)
        {
            JSON[] ContentJs = _WheelJs.ToArray<JSON>("product_content");

            // If the wheel block has no prize array, this reads whatever ToArray yields, and
            // m_bInit still depends only on product_content below.
            m_WheelData.m_dPrize = _WheelJs.ToArray<double>("wheel");

            // These fields are reset before parsing, so a reply without wheel content leaves
            // m_bInit false and m_ProductInfo null. OnClickSpinWheel treats that null as an error
            // and closes.
            m_WheelData.m_bInit = false;
            m_WheelData.m_ProductInfo = null;
            if (ContentJs.Length > 0)
            {
                m_WheelData.m_ProductInfo = new ProductInfo();
                ParseProductInfo(ref m_WheelData.m_ProductInfo, ContentJs[0]);
                m_WheelData.m_bInit = true;
            }
        }

        /// <summary>
        /// 解析禮包資訊
        /// </summary>
        /// <param name="_ProductInfo"></param>
        /// <param name="ProductInfoJs"></param>
        private void ParseProductInfo(ref ProductInfo _ProductInfo, JSON ProductInfoJs)
        {
            _ProductInfo.m_sFlashSaleID = ProductInfoJs.ToString("flash_sale_id");
            _ProductInfo.m_sProductID = ProductInfoJs.ToString("product_id");
            _ProductInfo.m_sPayID = ProductInfoJs.ToString("pay_id");

            _ProductInfo.m_sCurrencyName = ProductInfoJs.ToString("currency_id");
            _ProductInfo.m_dPrice = ProductInfoJs.ToDouble("price");

            JSON BaseItemJson = ProductInfoJs.ToJSON("base_item");
            // Coins and vip points are read from three blocks: base and total as ints, and
            // free_rate as doubles.
            _ProductInfo.m_dBaseCoins = BaseItemJson.ToInt("coin");
            _ProductInfo.m_iBaseVP = BaseItemJson.ToInt("vip_point");

            JSON FreeRateJson = ProductInfoJs.ToJSON("free_rate");
            _ProductInfo.m_dFreeRateCoins = FreeRateJson.ToDouble("coin");
            _ProductInfo.m_dFreeRateVP = FreeRateJson.ToDouble("vip_point");

            JSON totalItemJson = ProductInfoJs.ToJSON("total_item");
            _ProductInfo.m_dTotalCoins = totalItemJson.ToInt("coin");
            _ProductInfo.m_iTotalVP = totalItemJson.ToInt("vip_point");

            // The local price is looked up by pay_id; when none is found, the local fields keep
            // whatever ProductInfo was created with. FHMultLayerItem shows the local price only
            // for the "RMB" currency.
            JSON localJs = m_BuyCtrl.GetLocalPriceProductInfo(_ProductInfo.m_sPayID);
            if (localJs != null)
            {
                _ProductInfo.m_dLocalPrice = localJs.ToDouble("local_amount");
                _ProductInfo.m_sLocalCurrencyName = localJs.ToString("local_currency");
            }

            //SePay使用; None平台使用
            _ProductInfo.m_EventType = ProductInfo.EventKind.fish_hunter_layered_sale;
        }

        /// <summary>
        /// 設定禮包按鈕
        /// </summary>
        private void SetGiftBtn()
        {
            // Only statuses 0 to 3 change the slots; any other value leaves buttons, light and
            // wheel background as they were.
            if (m_iStatus > -1 && m_iStatus < 4)
            {
                if (m_iStatus == 3)
                {
                    if (m_GiftLight.activeSelf)
                    {
                        m_GiftLight.SetActive(false);
                    }

                    for (int i = 0; i < m_GiftUI.Length; i++)
                    {
                        m_GiftUI[i].SetButton(false, true);
                    }

                    m_WheelCtrl.SetBgColor(true);
                }
                else
                {
                    // When status is 2 and the light is off, it is switched on; in every other
                    // case an active light is switched off.
                    if (m_iStatus == 2 && !m_GiftLight.activeSelf)
                    {
                        m_GiftLight.SetActive(true);
                    }
                    else if (m_GiftLight.activeSelf)
                    {
                        m_GiftLight.SetActive(false);
                    }

                    // Example with status 1 and three slots: slot 0 shows sold out, slot 1 is
                    // enabled, and slot 2 is disabled under its mask.
                    for (int i = 0; i < m_GiftUI.Length; i++)
                    {
                        if (i == m_iStatus)
                        {
                            m_GiftUI[i].SetButton(true);
                        }
                        else if (i < m_iStatus)
                        {
                            m_GiftUI[i].SetButton(false, true);
                        }
                        else
                        {
                            m_GiftUI[i].SetButton(false);
                        }
                    }

                    m_WheelCtrl.SetBgColor(false);
                }
            }
        }

        /// <summary>
        /// 設定禮包UI
        /// </summary>
        private void SetGiftUI()
        {
            for (int i = 0; i < m_ProductInfoList.Count; i++)
            {
                if (i < m_GiftUI.Length)
                {
                    m_GiftUI[i].SetContent(m_ProductInfoList[i], OnClickBuyGift);
                }
            }
        }

        /// <summary>
        /// 設定轉盤UI
        /// </summary>
        private void SetWheelUI()
        {
            // The rotation is reset on every refresh, so the final angle of an earlier spin does
            // not carry into the new layout.
            m_WheelCtrl.transform.localRotation = Quaternion.Euler(Vector3.zero);
            if (m_WheelData.m_bInit && m_WheelData.m_ProductInfo != null)
            {
                m_WheelCtrl.InitWheelData(m_WheelData, m_AudioCtrlManager);
                m_WheelCtrl.ResetAll();
                m_WheelCtrl.ShowLevelEffect(m_iStatus);
            }
        }

        /// <summary>
        /// 設定轉盤按鈕
        /// </summary>
        private void SetWheelBtn()
        {
            // A running waiter is stopped before a new one starts, so repeated refreshes leave one
            // coroutine setting the spin button.
            if (m_SetWheelBtnCo != null)
            {
                StopCoroutine(m_SetWheelBtnCo);
                m_SetWheelBtnCo = null;
            }
            m_SetWheelBtnCo = StartCoroutine(SetWheelBtnCo());
        }

        /// <summary>
        /// 等待所有轉盤動畫做完再顯示按鈕
        /// </summary>
        /// <returns></returns>
        private IEnumerator SetWheelBtnCo()
        {
            // Waits until WheelDisPlayCallback has set the flag. In this file the flag is only
            // ever set to true, so after the first signal later refreshes pass straight through.
            yield return new WaitUntil(() =>
            {
                bool de = true;
                return de == m_bCanSetWheelBtn;
            });

            if (m_iStatus > -1 && m_iStatus < 4)
            {
                if (m_iStatus == 3)
                {
                    // The spin button is enabled only at status 3, and statuses 0 to 2 disable it.
                    m_WheelCtrl.SetSpinButton(true);
                }
                else
                {
                    m_WheelCtrl.SetSpinButton(false);
                }
            }
        }

        /// <summary>
        /// 輪盤跑完callback
        /// </summary>
        private void WheelDisPlayCallback()
        {
            m_bCanSetWheelBtn = true;
        }

        /// <summary>
        /// 旋轉轉盤Callback
        /// </summary>
        /// <param name="sArkType"></param>
        /// <param name="status"></param>
        /// <param name="cmdData"></param>
        /// <param name="sSN"></param>
        /// <param name="www"></param>
        /// <param name="extraLocalData"></param>
        private void SpinCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
        {
            if (m_bWindowClose)
            {
                return;
            }

            // The timeout is stopped and this handler removed before the status is checked, so any
            // reply ends the wait.
            ReSetWaitBuyCortoutine();
            BuyCtrl.s_BuyProductCallback -= SpinCallback;

            // A third-party error or an empty body closes the window, and a cancel re-enables X
            // and refreshes. Any other status goes on to read the hit index.
            if ((status == ArkClient.ResultStatus.ThirdPartyError) || (cmdData == null))
            {
                OnClickXBtn();
                return;
            }
            else if (status == ArkClient.ResultStatus.ThirdPartyCancel)
            {
                m_XBtn.isEnabled = true;
                ReSendCMD();
                return;
            }

            m_XBtn.isEnabled = false;
            // hit_index is read from data.game.fh_layered_wheel. A value of -1 skips the wheel
            // animation and collects the reward at once.
            int iHitIndex = cmdData.ToJSON("data").ToJSON("game").ToJSON("fh_layered_wheel").ToInt("hit_index");

            if (iHitIndex == -1)
            {
                Collectcoin();
            }
            else
            {
                // Random.Range with int bounds excludes 100, so the values 0 to 19 (20 out of 100)
                // set the jackpot flag passed to Spin.
                bool bJackpot = UnityEngine.Random.Range(0, 100) < 20 ? true : false;
                // When the spin ends, SpinFinishCallBack shows the collect button.
                // OnClickCollectBtn then calls Collectcoin, which applies the purchase and
                // refreshes.
                m_WheelCtrl.Spin(iHitIndex, SpinFinishCallBack, bJackpot);
                m_WheelCtrl.SwitchBtnType(false);
                m_WheelCtrl.SetCollectButton(false);
                ShowLoadingScreen(false);
            }
        }

        /// <summary>
        /// 轉盤跑完
        /// </summary>
        private void SpinFinishCallBack()
        {
            m_WheelCtrl.SetCollectButton(true);
        }

        /// <summary>
        /// 收集金幣
        /// </summary>
        private void Collectcoin()
        {
            GetProductData data = BuyCtrl.Instance.ObtainProductData;
            if (data != null)
            {
                // OnPurchaseEnd is subscribed before PurchaseSuccess so the end event is caught;
                // it is what re-enables X. ReSendCMD then reloads the status for the next layer.
                PurchaseManager.PurchaseEndEvent += OnPurchaseEnd;
                PurchaseManager.PurchaseSuccess(data);
                ReSendCMD();
            }
            else
            {
                ShowErrorMsg();
                OnClickXBtn();
            }
        }

        /// <summary>
        /// 當接收到購買完成訊息碼處理
        /// </summary>
        private void OnBuyItemComplete(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
        {
            if (m_bWindowClose)
            {
                return;
            }

            BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;
            ReSetWaitBuyCortoutine();

            // A successful order takes the same path as Collectcoin: apply the stored purchase
            // data, wait for the end event, then refresh.
            if (status == ArkClient.ResultStatus.Success)
            {
                GetProductData data = BuyCtrl.Instance.ObtainProductData;
                if (data != null)
                {
                    PurchaseManager.PurchaseEndEvent += OnPurchaseEnd;
                    PurchaseManager.PurchaseSuccess(data);
                    ReSendCMD();
                }
                else
                {
                    ShowErrorMsg();
                    OnClickXBtn();
                }
            }
            else if (status == ArkClient.ResultStatus.ThirdPartyCancel)
            {
                // A cancelled payment re-enables X and reloads the data so the slot buttons are
                // rebuilt; any other failure closes the window.
                m_XBtn.isEnabled = true;
                ReSendCMD();
            }
            else
            {
                OnClickXBtn();
            }
        }

        /// <summary>
        /// 收集完成
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void OnPurchaseEnd(object o, EventArgs e)
        {
            // The handler removes itself, so each subscription in Collectcoin or OnBuyItemComplete
            // re-enables X once.
            PurchaseManager.PurchaseEndEvent -= OnPurchaseEnd;
            m_XBtn.isEnabled = true;
        }

        /// <summary>
        /// 設定倒數時間
        /// </summary>
        private void SetRefreshTimer()
        {
            if (m_RefreshTimer != null)
            {
                // CleanCallback receives ReSendCMD before SetCountDownTime registers it again, so
                // each refresh sets one countdown callback.
                m_RefreshTimer.CleanCallback(ReSendCMD);
            }

            m_RefreshTimer.gameObject.SetActive(true);
            m_RefreshTimer.SetCountDownTime(m_dLeftTime, ReSendCMD);
            m_RefreshTimer.StartCounting();
        }

        /// <summary>
        /// 延遲發送封包 避免狀態未更新
        /// </summary>
        private void ReSendCMD()
        {
            // This is called on timer expiry, after purchases, on cancels and when wait_time is
            // zero or less. Restarting the coroutine means a burst of calls sends one request, two
            // seconds after the last call.
            ShowLoadingScreen(true);

            if (m_DelaySendCMDCoroutine != null)
            {
                StopCoroutine(m_DelaySendCMDCoroutine);
                m_DelaySendCMDCoroutine = null;
            }

            m_DelaySendCMDCoroutine = StartCoroutine(DelayToSendCMD());
        }

        /// <summary>
        /// 延遲發送封包 避免狀態未更新Co
        /// </summary>
        /// <returns></returns>
        private IEnumerator DelayToSendCMD()
        {
            yield return new WaitForSeconds(m_fDelaySendCMDTime);
            SendMultLayerGiftCMD();
        }

        /// <summary>
        /// 關閉倒數時間
        /// </summary>
        private void StopRefreshTimer()
        {
            if (m_RefreshTimer != null)
            {
                m_RefreshTimer.CleanCallback(ReSendCMD);
            }

            m_RefreshTimer.gameObject.SetActive(false);
        }

        /// <summary>
        /// 重設購買時間檢查Coroutine
        /// </summary>
        /// <param name="bReStart"></param>
        private void ReSetWaitBuyCortoutine(bool bReStart = false)
        {
            // Any running timeout is stopped before a new one may start, so at most one exists.
            // Click handlers pass true; the callbacks and OnDestroy use the default false.
            if (m_WaitBuyCoroutine != null)
            {
                StopCoroutine(m_WaitBuyCoroutine);
                m_WaitBuyCoroutine = null;
            }

            if (bReStart)
            {
                m_WaitBuyCoroutine = StartCoroutine(WaitBuyCoroutine());
            }
        }

        /// <summary>
        /// 等待購買訂單回傳時間檢查Coroutine
        /// </summary>
        /// <returns></returns>
        private IEnumerator WaitBuyCoroutine()
        {
            yield return new WaitForSeconds(WaitCtrl.WaitTimeBuySpecial);

            // When no order reply arrives within WaitCtrl.WaitTimeBuySpecial, all order handlers
            // are removed so a late reply is ignored, and an error popup is shown.
            BuyCtrl.s_BuyProductCallback -= SpinCallback;
            PurchaseManager.PurchaseEndEvent -= OnPurchaseEnd;
            BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;
            ErrorInfo data = new ErrorInfo(ErrorType.CLIENT_PROTECT, 999);
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, data, true);
        }

        /// <summary>
        /// 顯示loading畫面
        /// </summary>
        /// <param name="bActive"></param>
        private void ShowLoadingScreen(bool bActive)
        {
            // SetActive is called only when the state actually changes.
            if (m_LoadingScreen.activeSelf != bActive)
            {
                m_LoadingScreen.SetActive(bActive);
            }
        }

        /// <summary>
        /// 顯示錯誤訊息
        /// </summary>
        private void ShowErrorMsg()
        {
            string sMessage = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED);
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, sMessage);
        }

        #region Set Event

        /// <summary>
        /// 設置關閉Icon事件
        /// </summary>
        public void SetCloseIconEvent(Action _CloseEvent)
        {
            // The stored action is invoked when the data request fails, returns a nonzero status
            // id or returns empty data, right before the window closes.
            m_CloseIconEvent = _CloseEvent;
        }

        #endregion

        #region Button Event

        /// <summary>
        /// 轉盤Btn點擊
        /// </summary>
        public void OnClickSpinWheel()
        {
            ShowLoadingScreen(true);

            m_AudioCtrlManager.PlaySound("BtnClick");
            // The countdown is stopped so it cannot start a refresh during the purchase. The
            // callback is subscribed before the order is sent, so the reply is not missed.
            StopRefreshTimer();
            m_XBtn.isEnabled = false;
            m_WheelCtrl.SetSpinButton(false);
            BuyCtrl.s_BuyProductCallback += SpinCallback;

            // m_ProductInfo is null when the last reply had no wheel content.
            if (m_WheelData.m_ProductInfo == null)
            {
                ShowErrorMsg();
                OnClickXBtn();
            }
            else
            {
                ProductInfo ProductInfo = m_WheelData.m_ProductInfo;
                m_BuyCtrl.SendMakeOrder(ProductInfo);
                ReSetWaitBuyCortoutine(true);
            }
        }

        /// <summary>
        /// 禮物Btn點擊
        /// </summary>
        public void OnClickBuyGift(int iIndex)
        {
            ShowLoadingScreen(true);

            m_AudioCtrlManager.PlaySound("BtnClick");
            StopRefreshTimer();
            m_XBtn.isEnabled = false;
            BuyCtrl.s_BuyProductCallback += OnBuyItemComplete;

            // The slot is disabled at once to block a second click. The range check below compares
            // iIndex with the parsed product count, which can be smaller than the number of slots.
            m_GiftUI[iIndex].SetButton(false);

            if (iIndex > -1 && iIndex < m_ProductInfoList.Count)
            {
                ProductInfo ProductInfo = m_ProductInfoList[iIndex];
                m_BuyCtrl.SendMakeOrder(ProductInfo);
                ReSetWaitBuyCortoutine(true);
            }
            else
            {
                ShowErrorMsg();
                OnClickXBtn();
            }
        }

        /// <summary>
        /// 收集按鈕
        /// </summary>
        public void OnClickCollectBtn()
        {
            m_AudioCtrlManager.PlaySound("BtnClick");
            // The collect button is hidden before collecting so it cannot be pressed twice during
            // the purchase.
            m_WheelCtrl.SetCollectButton(false);
            Collectcoin();
        }

        /// <summary>
        /// 關閉按鈕
        /// </summary>
        public void OnClickXBtn()
        {
            // The flag is set first, so data or order replies that arrive after this return
            // without touching the UI.
            m_bWindowClose = true;

            m_AudioCtrlManager.PlaySound("BtnClick");
            ClickXButton();
        }

        /// <summary>
        /// 顯示資訊按鈕
        /// </summary>
        public void OnClickInfoBtn()
        {
            m_AudioCtrlManager.PlaySound("BtnClick");
            // The popup receives m_InfoJson, which holds only the top_n and top_n_chance values
            // copied from the latest replies that had them.
            GameObject objPopWindow = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.FH_FISH_GAME_INFO_MSG);
            if (objPopWindow != null) objPopWindow.GetComponent<FH_FishBoatInfoWindow>()
                    .NormalContentInit(FH_FishBoatInfoWindow.ContentType.MULT_GIFT, m_InfoJson);
        }
        #endregion //Button Event
    }
}
