/*
 * Client logic for the mystery store. Each Send method builds a JSON request and sends it through
 * the command sender of the shared EventSystemCtrl. The matching private callback checks the reply
 * and reports to the UI through a public Action. Every callback except the empty log one ignores
 * replies whose status is not ACTION_COMPLETE and then runs ErrorCodeHandler, which shows a popup
 * for non-zero error ids. The item-list reply also fills the public refresh cost, refresh count
 * and countdown fields, and SendRefreshStoreItem sends those costs back. Buy and collect replies
 * become a reward popup through ParserRewardData.
 */
using Ark;
using System;
using UnityEngine;

namespace SolleZa
{
    /// <summary>
    /// 神秘商店規則
    /// </summary>
    public class EventSystem_MysteryStoreCtrl
    {
        /// <summary>
        /// Captured once in the constructor; every request goes through its CmdSender.
        /// </summary>
        private EventSystemCtrl m_Ctrl;

        #region Action
        /// <summary>
        /// Each of these receives false when the server returns an error or the data is malformed.
        /// A transport failure, meaning any status other than ACTION_COMPLETE, calls none of them,
        /// so listeners waiting for a reply hear nothing.
        /// </summary>
        public Action<bool, JSON> OnRefreshCallback;
        public Action<bool> OnGetMysteryItemCallback;
        public Action<bool> OnGetInUsedItemCallback;
        public Action<bool, JSON> OnBuyStoreItemCallback;
        //<是否成功, 使用中道具資料, 回傳資料>
        public Action<bool,MysteryItemInUsedData, JSON> OnCollectInUsedItemCallback;
        #endregion //Action

        #region 公開 取得道具列表原始資料
        public int m_iDefaultTabIndex = 0;
        public MysteryItemData[] m_MysteryItemDataAry;
        public MysteryItemInUsedData[] m_MysteryItemInUsedDataAry;
        /// <summary>
        /// Set by SendBuyStoreItem and cleared by BuyStoreItemCallback. Only the 258 case in
        /// ErrorCodeHandler reads it.
        /// </summary>
        private MysteryItemData m_NowBuyMysteryItem = null;
        #endregion

        #region 公開取得 共通資料
        /// <summary>
        /// A value of -1 means no item-list reply has been parsed yet. ParserCommonData fills these
        /// fields.
        /// </summary>
        public double m_dCountDownTime = -1;
        public double m_dRefreshCostCoin = -1;
        public double m_dRefreshCostTicket = -1;
        public double m_dRefreshCostGem = -1;
        public int m_iCurrentRefreshTime = -1;
        public int m_iMaxRefreshTime = -1;
        #endregion //公開取得 共通資料

        #region 資料處理

        public EventSystem_MysteryStoreCtrl()
        {
            m_Ctrl = EventSystemCtrl.Instance;
        }

        /// <summary>
        /// 取得商品列表
        /// </summary>
        public void SendGetMysteryItemList()
        {
            JSON _JSON = new JSON();
            _JSON["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();
            _JSON["pay_type"] = BuyCtrl.Instance.m_sPayType;
            // The reply goes to GetMysteryItemListCallback, which fills m_MysteryItemDataAry and
            // the shared refresh fields.
            m_Ctrl.CmdSender.Send(CMD.GET_MYSTERY_ITEM, _JSON, CmdData.LEVEL.NOMRAL, GetMysteryItemListCallback, 0f, null);
        }
        /// <summary>
        /// 取得商品列表CALLBACK
        /// </summary>
        /// <param name="arkType"></param>
        /// <param name="status"></param>
        /// <param name="arkData"></param>
        /// <param name="sn"></param>
        /// <param name="www"></param>
        /// <param name="extraLocalData"></param>
        private void GetMysteryItemListCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            // On transport failure no listener is called and the stored list keeps its earlier
            // value.
            if (status != ArkClient.ResultStatus.ACTION_COMPLETE || arkData == null)
            {
                return;
            }
            // False here means the server sent a non-zero error id, which ErrorCodeHandler has
            // already shown.
            bool _bErrorCode = ErrorCodeHandler(arkData, CMD.GET_MYSTERY_ITEM);
            if (_bErrorCode == false)
            {
                if (OnGetMysteryItemCallback != null)
                {
                    OnGetMysteryItemCallback(false);
                }
                return;
            }
            // Ark Data
            m_MysteryItemDataAry = null;
            // The old list was cleared just above before parsing, so a reply without
            // count_down_time leaves the list null and reports false.
            JSON _Data = arkData.ToJSON("data");
            bool _bParser = ParserCommonData(_Data, CMD.GET_MYSTERY_ITEM);
            if (_bParser == false)
            {
                if (OnGetMysteryItemCallback != null)
                {
                    OnGetMysteryItemCallback(false);
                }
                return;
            }
            // When ToArray gives null the list stays null, yet the listener still receives true.
            JSON[] _Ary = _Data.ToArray<JSON>("mystery_item");
            if (_Ary != null)
            {
                m_MysteryItemDataAry = new MysteryItemData[_Ary.Length];
                for(int i = 0; i<_Ary.Length; i++)
                {
                    m_MysteryItemDataAry[i] = new MysteryItemData(_Ary[i]);
                }
            }

            if (OnGetMysteryItemCallback != null)
            {
                OnGetMysteryItemCallback(true);
            }
        }

        /// <summary>
        /// 取得所有使用中道具
        /// </summary>
        public void SendGetInUsedItemList()
        {
            JSON _JSON = new JSON();
            _JSON["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();
            // Unlike the list request, this one sends no pay_type.
            m_Ctrl.CmdSender.Send(CMD.GET_MYSTERY_ITEM_IN_USED, _JSON, CmdData.LEVEL.NOMRAL, GetInUsedItemListCallback, 0f, null);
        }
        /// <summary>
        /// 取得所有使用中道具CALLBACK
        /// </summary>
        /// <param name="arkType"></param>
        /// <param name="status"></param>
        /// <param name="arkData"></param>
        /// <param name="sn"></param>
        /// <param name="www"></param>
        /// <param name="extraLocalData"></param>
        private void GetInUsedItemListCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            if (status != ArkClient.ResultStatus.ACTION_COMPLETE || arkData == null)
            {
                return;
            }
            bool _bErrorCode = ErrorCodeHandler(arkData, CMD.GET_MYSTERY_ITEM_IN_USED);
            if (_bErrorCode == false)
            {
                if (OnGetInUsedItemCallback != null)
                {
                    OnGetInUsedItemCallback(false);
                }
                return;
            }

            // Ark Data
            m_MysteryItemInUsedDataAry = null;
            JSON _Data = arkData.ToJSON("data");
            // ParserCommonData reads fields only for GET_MYSTERY_ITEM, so here it returns true and
            // the countdown and cost fields are left as they were.
            bool _bParser = ParserCommonData(_Data, CMD.GET_MYSTERY_ITEM_IN_USED);
            if (_bParser == false)
            {
                if (OnGetInUsedItemCallback != null)
                {
                    OnGetInUsedItemCallback(false);
                }
                return;
            }
            // When ToArray gives null the in-use list stays null, and the listener still receives
            // true.
            JSON[] _DataAry = _Data.ToArray<JSON>("item_in_used");
            if (_DataAry != null )
            {
                m_MysteryItemInUsedDataAry = new MysteryItemInUsedData[_DataAry.Length];
                for(int i = 0; i<_DataAry.Length; i++)
                {
                    m_MysteryItemInUsedDataAry[i] = new MysteryItemInUsedData(_DataAry[i]);
                }
            }

            if (OnGetInUsedItemCallback != null)
            {
                OnGetInUsedItemCallback(true);
            }
        }

        /// <summary>
        /// 刷新商店
        /// </summary>
        public void SendRefreshStoreItem()
        {
            JSON _CostJSON = new JSON();
            // Only positive costs are sent. Example: coin 1000, ticket 0 and gem 5 give
            // refresh_cost {"coin":1000,"gem":5}. Before any list reply all three costs are -1, so
            // an empty refresh_cost object is sent.
            if (m_dRefreshCostCoin > 0)
            {
                _CostJSON["coin"] = m_dRefreshCostCoin;
            }
            if (m_dRefreshCostTicket > 0)
            {
                _CostJSON["ticket"] = m_dRefreshCostTicket;
            }
            if (m_dRefreshCostGem > 0)
            {
                _CostJSON["gem"] = m_dRefreshCostGem;
            }

            JSON _JSON = new JSON();
            _JSON["refresh_cost"] = _CostJSON;

            m_Ctrl.CmdSender.Send(CMD.REFRESH_STORE_ITEM, _JSON, CmdData.LEVEL.NOMRAL, RefreshStoreCallback, 0f, null);
        }
        /// <summary>
        /// 刷新商店CALLBACK
        /// </summary>
        /// <param name="arkType"></param>
        /// <param name="status"></param>
        /// <param name="arkData"></param>
        /// <param name="sn"></param>
        /// <param name="www"></param>
        /// <param name="extraLocalData"></param>
        private void RefreshStoreCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            if (status != ArkClient.ResultStatus.ACTION_COMPLETE || arkData == null)
            {
                return;
            }
            bool _bErrorCode = ErrorCodeHandler(arkData, CMD.REFRESH_STORE_ITEM);
            if (_bErrorCode == false && OnRefreshCallback != null)
            {
                OnRefreshCallback(false, null);
                return;
            }

            // The listener is told of success, with the whole reply, before the store reload is
            // requested.
            if (OnRefreshCallback != null)
            {
                OnRefreshCallback(true, arkData);
            }

            // The store is reloaded through the special event info request rather than through
            // SendGetMysteryItemList.
            RefreshStore();
        }

        /// <summary>
        /// 刷新商店頁面
        /// </summary>
        public void RefreshStore()
        {
            // ErrorCodeHandler also calls this for error ids 254 and 255.
            m_Ctrl.SendGetSpecialEventInfo("mystery_store");
        }

        /// <summary>
        /// 購買道具
        /// </summary>
        /// <param name="_MysteryItemData"></param>
        public void SendBuyStoreItem(MysteryItemData _MysteryItemData)
        {
            JSON _JSON = new JSON();
            _JSON["flash_sale_id"] = _MysteryItemData.sFlashSaleId;

            m_Ctrl.CmdSender.Send(CMD.BUY_STORE_ITEM, _JSON, CmdData.LEVEL.NOMRAL, BuyStoreItemCallback, 0f, null);
            m_NowBuyMysteryItem = null;
            // Stored after sending so that ErrorCodeHandler can name this item's currency if the
            // reply carries error 258.
            m_NowBuyMysteryItem = _MysteryItemData;
        }
        /// <summary>
        /// 購買道具CALLBACK
        /// </summary>
        /// <param name="arkType"></param>
        /// <param name="status"></param>
        /// <param name="arkData"></param>
        /// <param name="sn"></param>
        /// <param name="www"></param>
        /// <param name="extraLocalData"></param>
        private void BuyStoreItemCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            if (status != ArkClient.ResultStatus.ACTION_COMPLETE || arkData == null)
            {
                // The pending item is cleared on every path, including transport failure, so a
                // later reply cannot pick up a stale item.
                m_NowBuyMysteryItem = null;
                return;
            }

            bool _bErrorCode = ErrorCodeHandler(arkData, CMD.BUY_STORE_ITEM);
            // The pending item is cleared only after ErrorCodeHandler has had the chance to read
            // it.
            m_NowBuyMysteryItem = null;
            if (_bErrorCode == false)
            {
                if (OnBuyStoreItemCallback != null)
                {
                    OnBuyStoreItemCallback(false, null);
                }
                return;
            }

            // check
            JSON _Data = arkData.ToJSON("data"); //JSON object Order Info
            // The next three checks each report false with no data: a missing data object, a
            // missing product_content key, or a product_content value that is not a JSON object.
            if (_Data == null)
            {
                if (OnBuyStoreItemCallback != null)
                {
                    OnBuyStoreItemCallback(false, null);
                }
                return;
            }
            if (_Data.fields.ContainsKey("product_content") == false)
            {
                if (OnBuyStoreItemCallback != null)
                {
                    OnBuyStoreItemCallback(false, null);
                }
                return;
            }

            JSON _AwardJSON = _Data.ToJSON("product_content"); 
            if (_AwardJSON == null)
            {
                if (OnBuyStoreItemCallback != null)
                {
                    OnBuyStoreItemCallback(false, null);
                }
                return;
            }

            // ParserRewardData reads product_content and bag_item from the data object itself, not
            // from product_content.
            RewardInfoData _RewardInfo = ParserRewardData(_Data);
            // Without a mystery_product_type field, the reward keeps the flags RewardInfoData
            // starts with.
            if (_Data.fields.ContainsKey("mystery_product_type"))
            {
                GetProductData _Temp = new GetProductData();
                // Any parsed type other than UNKNOW marks the reward as a mystery product.
                _RewardInfo.m_MysteryProductType = _Temp.ParserMysteryProductType(_Data.ToString("mystery_product_type"));
                if (_RewardInfo.m_MysteryProductType != GetProductData.MYSTERY_PRODUCT_TYPE.UNKNOW)
                {
                    _RewardInfo.m_bIsMysteryProduct = true;
                }
                else
                {
                    _RewardInfo.m_bIsMysteryProduct = false;
                }
            }
            
            // The popup is shown before the listener runs, and the listener receives the whole
            // data object.
            PopUpMessageCtrl.ShowRewardPopUpMessage(PopUpMessageCtrl.RewardMessageType.REWARD_SPECIAL_MESSAGE, _RewardInfo, true);
            if (OnBuyStoreItemCallback != null)
            {
                OnBuyStoreItemCallback(true, _Data);
            }
        }

        /// <summary>
        /// 收取使用中道具
        /// </summary>
        /// <param name="_sFlashSaleID"></param>
        public void SendCollectInUsedItem(string _sFlashSaleID)
        {
            JSON _JSON = new JSON();
            _JSON["flash_sale_id"] = _sFlashSaleID;

            m_Ctrl.CmdSender.Send(CMD.COLLECT_MYSTERY_ITEM_IN_USED, _JSON, CmdData.LEVEL.NOMRAL, CollectInUsedItemCallback, 0f, null);
        }
        /// <summary>
        /// 收取使用中道具CALLBACK
        /// </summary>
        /// <param name="arkType"></param>
        /// <param name="status"></param>
        /// <param name="arkData"></param>
        /// <param name="sn"></param>
        /// <param name="www"></param>
        /// <param name="extraLocalData"></param>
        private void CollectInUsedItemCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            if (status != ArkClient.ResultStatus.ACTION_COMPLETE || arkData == null)
            {
                return;
            }
            bool _bErrorCode = ErrorCodeHandler(arkData, CMD.COLLECT_MYSTERY_ITEM_IN_USED);
            if (_bErrorCode == false)
            {
                if (OnCollectInUsedItemCallback != null)
                {
                    OnCollectInUsedItemCallback(false, null, null);
                }
                return;
            }

            // check
            JSON _Data = arkData.ToJSON("data"); //JSON object Order Info
            if (_Data == null)
            {
                if (OnCollectInUsedItemCallback != null)
                {
                    OnCollectInUsedItemCallback(false, null, null);
                }
                return;
            }
            if(_Data.fields.ContainsKey("product_content") == false)
            {
                if (OnCollectInUsedItemCallback != null)
                {
                    OnCollectInUsedItemCallback(false, null, null);
                }
                return;
            }

            JSON _AwardJSON = _Data.ToJSON("product_content");
            if (_AwardJSON == null)
            {
                if (OnCollectInUsedItemCallback != null)
                {
                    OnCollectInUsedItemCallback(false, null, null);
                }
                return;
            }

            // The listener gets only these three fields, in an instance built with the
            // parameterless constructor rather than the JSON constructor used for list entries.
            MysteryItemInUsedData _MysteryItemInUsedData = new MysteryItemInUsedData();
            _MysteryItemInUsedData.sFlashSaleId = _Data.ToString("flash_sale_id");
            _MysteryItemInUsedData.dNextCollectTime = _Data.ToDouble("next_collect_time");
            _MysteryItemInUsedData.sStatus = _Data.ToString("status");

            RewardInfoData _RewardInfo = ParserRewardData(_Data);
            PopUpMessageCtrl.ShowRewardPopUpMessage(PopUpMessageCtrl.RewardMessageType.REWARD_SPECIAL_MESSAGE, _RewardInfo, true);
            if (OnCollectInUsedItemCallback != null)
            {
                OnCollectInUsedItemCallback(true, _MysteryItemInUsedData, _Data);
            }
        }
        #endregion

        #region Log System
        /// <summary>
        /// All given IDs are sent as one array field, and the reply is ignored.
        /// </summary>
        public void SendMysteryStorePopUpLog(string[] _FlashSaleIDAry)
        {
            JSON _JSON = new JSON();
            _JSON["flash_sale_id"] = _FlashSaleIDAry;
            m_Ctrl.CmdSender.Send(CMD.MYSTERY_STORE_POP_UP, _JSON, CmdData.LEVEL.NOMRAL, MysteryStorePopUpLogCallback, 0f, null);
        }
        private void MysteryStorePopUpLogCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            
        }
        #endregion

        #region 通用工具
        /// <summary>
        /// 錯誤訊息判斷
        /// </summary>
        /// <param name="_JSON"></param>
        /// <param name="_CMD"></param>
        /// <returns></returns>
        private bool ErrorCodeHandler(JSON _JSON, CMD _CMD)
        {
            // Returns true when the status id is 0. Any other id shows a message, writes an error
            // log and returns false.
            bool _bErrorCode = true;
            JSON _Status = _JSON.ToJSON("status");
            int _iErrorID = _Status.ToInt("id");
            string _sErrorMsg = _Status.ToString("msg");

            if (_iErrorID != 0)
            {
                string _sText = string.Empty;
                // The listed ids show a localized text. Ids 254 and 255 also reload the store. Any
                // other id goes to the generic error popup along with the id and the command.
                switch (_iErrorID)
                {
                    case 28:
                        _sText = MultLang.GetText(Txt.ERROR_ACCOUNT_ALREADY_IN_OCEAN_KING);
                        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sText);
                        break;

                    case 251:
                        _sText = MultLang.GetText(Txt.MYSTERY_STORE_REFRESH_ERROR);
                        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sText);
                        break;
                    case 252:
                        _sText = MultLang.GetText(Txt.MYSTERY_STORE_REFRESH_LIMIT_RICHED);
                        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sText);
                        break;
                    case 253:
                        _sText = MultLang.GetText(Txt.MYSTERY_STORE_NO_PRODUCTS_AVAILABLE);
                        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sText);
                        break;
                    case 254:
                        _sText = MultLang.GetText(Txt.MYSTERY_STORE_PRODUCT_SOLD_OUT);
                        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sText);
                        RefreshStore();
                        break;
                    case 255:
                        _sText = MultLang.GetText(Txt.MYSTERY_STORE_PAYMENT_ERROR);
                        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sText);
                        RefreshStore();
                        break;
                    case 256:
                        _sText = MultLang.GetText(Txt.MYSTERY_STORE_PRODUCT_NOT_AVAILABLE);
                        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sText);
                        break;
                    case 257:
                        _sText = MultLang.GetText(Txt.MYSTERY_STORE_COLLECTED);
                        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sText);
                        break;
                    case 258:
                        // With no pending purchase, the currency name in the message is empty. A
                        // currency type not listed below is shown as its raw string.
                        string _sCoinName = string.Empty;
                        if (m_NowBuyMysteryItem != null)
                        {
                            switch (m_NowBuyMysteryItem.sCurrencyType)
                            {
                                case "coin":
                                    _sCoinName = MultLang.GetText(Txt.COIN);
                                    break;
                                case "gem":
                                    _sCoinName = MultLang.GetText(Txt.GEM);
                                    break;
                                case "ticket":
                                    _sCoinName = MultLang.GetText(Txt.TICKET);
                                    break;
                                default:
                                    _sCoinName = m_NowBuyMysteryItem.sCurrencyType;
                                    break;
                            }
                        }
                        _sText = string.Format(MultLang.GetText(Txt.MYSTERY_STORE_NOT_ENOUGTH_CURRENCY), _sCoinName);
                        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sText);
                        break;

                    default:
                        PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(ErrorType.CMD_ERROR, _iErrorID, null, _CMD));
                        break;
                }
                // The logged code depends only on the command, not on the error id. Example: a
                // command whose enum value is 7 logs 7999.
                LogCtrl.Instance.AddErrorLog(ErrorType.CMD_ERROR, ((int)_CMD * 1000) + 999, string.Empty, string.Empty);
                _bErrorCode = false;
            }
            return _bErrorCode;
        }
        /// <summary>
        /// 共通欄位解析
        /// </summary>
        /// <param name="_JsData"></param>
        /// <returns></returns>
        private bool ParserCommonData(JSON _JsData, CMD _CMD)
        {
            // Only the item-list reply carries these fields. For any other command nothing is read
            // and the result is true.
            if(_CMD == CMD.GET_MYSTERY_ITEM)
            {
                if(_JsData.fields.ContainsKey("count_down_time") == false)
                {
                    return false;
                }

                // One is added to the server countdown, so a value of 59 is stored as 60.
                m_dCountDownTime = _JsData.ToDouble("count_down_time") + 1;
                m_iCurrentRefreshTime = _JsData.ToInt("refresh_times");
                m_iMaxRefreshTime = _JsData.ToInt("refresh_max");
                // When refresh_cost is missing, the previous costs stay as they were.
                JSON _CostJS = _JsData.ToJSON("refresh_cost");
                if (_CostJS != null)
                {
                    m_dRefreshCostCoin = _CostJS.ToDouble("coin");
                    m_dRefreshCostTicket = _CostJS.ToDouble("ticket");
                    m_dRefreshCostGem = _CostJS.ToDouble("gem");
                }
            }
            return true;
        }

        /// <summary>
        /// 解析取得報酬
        /// </summary>
        /// <param name="_JsData"></param>
        /// <returns></returns>
        public RewardInfoData ParserRewardData(JSON _JsData)
        {
            RewardInfoData _Info = new RewardInfoData();
            RewardPackage _InfoDetail = new RewardPackage();

            // Amounts of zero or less are skipped. Example: product_content {coin:500, gem:0,
            // ticket:3} gives two packages, COIN 500 followed by TICKET 3.
            JSON _RewardJS = _JsData.ToJSON("product_content");
            double _coin = _RewardJS.ToDouble("coin");
            double _gem = _RewardJS.ToDouble("gem");
            double _ticket = _RewardJS.ToDouble("ticket");
            int _vip_point = _RewardJS.ToInt("vip_point");

            _Info.m_AwardType = RewardInfoData.RewardType.SPECIAL_REWARD;
            if (_coin > 0)
            {
                // The coin package uses the object created above. Gem and ticket create their own,
                // so each added package is a separate object.
                _InfoDetail.m_type = RewardPackage.RewardType.COIN;
                _InfoDetail.m_dRewardAmount = _coin;
                _Info.m_RewardPackageList.Add(_InfoDetail);
                _InfoDetail = null;
            }
            if (_gem > 0)
            {
                _InfoDetail = new RewardPackage();
                _InfoDetail.m_type = RewardPackage.RewardType.GEM;
                _InfoDetail.m_dRewardAmount = _gem;
                _Info.m_RewardPackageList.Add(_InfoDetail);
                _InfoDetail = null;
            }
            if (_ticket > 0)
            {
                _InfoDetail = new RewardPackage();
                _InfoDetail.m_type = RewardPackage.RewardType.TICKET;
                _InfoDetail.m_dRewardAmount = _ticket;
                _Info.m_RewardPackageList.Add(_InfoDetail);
                _InfoDetail = null;
            }
            // Each bag_item entry becomes one ITEMS package, after the currency packages, and is
            // named by its "name" field.
            if(_JsData.fields.ContainsKey("bag_item") == true)
            {
                JSON[] _ItemAry = _JsData.ToArray<JSON>("bag_item");
                if (_ItemAry != null && _ItemAry.Length > 0)
                {
                    for(int i = 0; i < _ItemAry.Length; i++)
                    {
                        _InfoDetail = new RewardPackage();
                        _InfoDetail.m_type = RewardPackage.RewardType.ITEMS;
                        _InfoDetail.m_ItemData = new Items.ItemInfo(_ItemAry[i].ToString("name"), new Items.ItemInfoDynamic(_ItemAry[i]));
                        _Info.m_RewardPackageList.Add(_InfoDetail);
                        _InfoDetail = null;
                    }
                }
            }
            // Title and button text follow the current language, and any language not listed falls
            // back to the English strings.
            switch (LanguageCtrl.Instance._LanguageType)
            {
                case LanguageCtrl.LanguageType.ENGLISH:
                    _Info.m_sTitle = "OBTAINED";
                    _Info.m_sBtnText = "Collect";
                    break;
                case LanguageCtrl.LanguageType.CHINESE_T:
                    _Info.m_sTitle = "獲得";
                    _Info.m_sBtnText = "領取";
                    break;
                case LanguageCtrl.LanguageType.CHINESE_S:
                    _Info.m_sTitle = "获得";
                    _Info.m_sBtnText = "领取";
                    break;
                case LanguageCtrl.LanguageType.JP:
                    _Info.m_sTitle = "獲得";
                    _Info.m_sBtnText = "受け取る";
                    break;
                case LanguageCtrl.LanguageType.TH:
                    _Info.m_sTitle = "ได้รับ";
                    _Info.m_sBtnText = "เก็บ";
                    break;
                default:
                    _Info.m_sTitle = "OBTAINED";
                    _Info.m_sBtnText = "Collect";
                    break;
            }
            _Info.m_sText = string.Empty;
            return _Info;
        }
        #endregion
    }
}
