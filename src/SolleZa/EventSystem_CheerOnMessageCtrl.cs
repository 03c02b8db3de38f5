/*
 * Fetches the cheer-on sale data from the server and buys cheer-on packs. Parsed values go into
 * public fields, and results are reported through two public delegates, which the caller must
 * assign before sending. SendGetCheerData resets the countdown, rate and group, then sends
 * GET_CHEER_ON_SALE; its callback fills the fields and the pack array and invokes
 * m_OnGetCheerData. SendBuyCheerProduct subscribes BuyCheerOnPackCallback to
 * BuyCtrl.s_BuyProductCallback and places the order. That callback unsubscribes itself, reads the
 * purchase status and the game extra data, and invokes m_OnPurchaseFinishCallback with the success
 * flag, team and total buff time.
 */
using SolleZa;
using System;
using UnityEngine;

namespace SolleZa
{
    public class EventSystem_CheerOnMessageCtrl
    {
        /// <summary>
        /// Taken from the EventSystemCtrl singleton in the constructor and used only for its
        /// CmdSender.
        /// </summary>
        private EventSystemCtrl m_Ctrl;
        /// <summary>
        /// (是否成功)
        /// </summary>
        public Action<bool> m_OnGetCheerData;
        /// <summary>
        /// (是否成功, 購買之後 隊伍, 購買之後 總Buff時間)
        /// </summary>
        public Action<bool, int, double> m_OnPurchaseFinishCallback;
        /// <summary>
        /// -1 means no countdown has been received. It is set from total_cheer_on_time on a fetch
        /// and again from a successful purchase response.
        /// </summary>
        public double m_dCheerOnCountdownTime = -1;
        /// <summary>
        /// Kept at 2 when a fetch response has no score_rate key.
        /// </summary>
        public float m_fScoreRate = 2f;
        public int m_iMyGroup = -1 ;
        /// <summary>
        /// Read from sale_vip_level on a fetch. The window compares it with m_iBuyAfterVipLevel to
        /// decide whether to refetch after a purchase.
        /// </summary>
        public int m_iOriginalVipLevel = -1;
        public int m_iBuyAfterVipLevel = -1;
        /// <summary>
        /// Replaced only when a response carries exactly three packs. An entry whose flash sale id
        /// is empty stays null. When a response has no valid pack list, the array from an earlier
        /// fetch remains.
        /// </summary>
        public CheerOnPackageUnitData[] m_CheerOnPackageUnitDataAry;
        
        public EventSystem_CheerOnMessageCtrl()
        {
            m_Ctrl = EventSystemCtrl.Instance;
        }

        /// <summary>
        /// Invokes m_OnGetCheerData with false without sending any request.
        /// </summary>
        public void TestSendGetCheerData(string _sDataJs)
        {
            bool _isSuccess = false;
            if (m_OnGetCheerData != null)
            {
                m_OnGetCheerData(_isSuccess);
            }
        }
        public void SendGetCheerData()
        {
            // Resets countdown, rate and group before each request. The VIP level and pack array
            // are not reset here.
            m_dCheerOnCountdownTime = -1;
            m_fScoreRate = 2f;
            m_iMyGroup = -1;
            JSON js = new JSON();
            js["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();
            js["pay_type"] = BuyCtrl.Instance.m_sPayType;
            m_Ctrl.CmdSender.Send(CMD.GET_CHEER_ON_SALE, js, CmdData.LEVEL.NOMRAL, SendGetCheerDataCallback);
        }

        private void SendGetCheerDataCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            // On a non-OK status or null data this returns without invoking m_OnGetCheerData, so a
            // caller waiting on that delegate is not notified.
            if (status != Ark.ArkClient.ResultStatus.OK || arkData == null)
            {
                return;
            }
            bool _isSuccess = false;
            bool _IsDataError = false;
            if (arkData != null)
            {
                // total_cheer_on_time is the required key. Without it nothing is parsed and the
                // result is false.
                JSON data = arkData.ToJSON("data");
                // 必需要有 總Buff時間
                if (data.fields.ContainsKey("total_cheer_on_time"))
                {
                    m_dCheerOnCountdownTime = data.ToDouble("total_cheer_on_time");
                    if (data.fields.ContainsKey("score_rate"))
                    {
                        m_fScoreRate = data.ToFloat("score_rate");
                    }
                    // my_group and sale_vip_level are read without key checks, unlike score_rate.
                    m_iMyGroup = data.ToInt("my_group");
                    m_iOriginalVipLevel = data.ToInt("sale_vip_level");
                    JSON[] cheerOnPackAry = data.ToArray<JSON>("cheer_on_pack");
                    // Exactly three packs are required; any other count leaves _isSuccess false.
                    if (cheerOnPackAry != null && cheerOnPackAry.Length == 3)
                    {
                        CheerOnPackageUnitData data_cheerOnPackage = null;
                        m_CheerOnPackageUnitDataAry = new CheerOnPackageUnitData[3];
                        for (int index = 0; index < cheerOnPackAry.Length; index++)
                        {
                            data_cheerOnPackage = null;
                            data_cheerOnPackage = new CheerOnPackageUnitData(cheerOnPackAry[index]);
                            // A pack with an empty flash sale id leaves its slot null and flags a
                            // data error, but the loop continues. Example: ids "a", "", "c" give
                            // slots a, null, c, and the callback receives false.
                            if (!string.IsNullOrEmpty(data_cheerOnPackage.sFlashSaleId))
                            {
                                m_CheerOnPackageUnitDataAry[index] = data_cheerOnPackage;
                            }
                            else
                            {
                                Debug.Log("cheer on flash sale id is null");
                                _IsDataError = true;
                            }
                        }
                        _isSuccess = true;
                    }
                }
            }
            if (m_OnGetCheerData != null)
            {
                // True only when the total time is present, there are three packs, and every pack
                // has a flash sale id.
                m_OnGetCheerData(_isSuccess && !_IsDataError);
            }
        }

        /// <summary>
        /// Reports a successful purchase with team 0 and a fixed total time, without placing an
        /// order.
        /// </summary>
        public void TestSendBuyCheerProduct(CheerOnPackageUnitData _Data)
        {
            if (m_OnPurchaseFinishCallback != null)
            {
                m_OnPurchaseFinishCallback(true, 0, 1234567);
            }
        }
        public void SendBuyCheerProduct(CheerOnPackageUnitData _Data)
        {
            // Subscribed before the order is made so the purchase response reaches
            // BuyCheerOnPackCallback, which removes itself when it runs.
            BuyCtrl.s_BuyProductCallback += BuyCheerOnPackCallback;
            ProductInfo temp_ProductInfo = null;
            // Medium is the fallback when sEvent matches none of the three names.
            ProductInfo.EventKind temp_CheerOnPack_EventKind = ProductInfo.EventKind.group_competition_buff_medium;
            if (_Data.sEvent == "group_competition_buff_low")
            {
                temp_CheerOnPack_EventKind = ProductInfo.EventKind.group_competition_buff_low;
            }
            else if (_Data.sEvent == "group_competition_buff_medium")
            {
                temp_CheerOnPack_EventKind = ProductInfo.EventKind.group_competition_buff_medium;
            }
            else if (_Data.sEvent == "group_competition_buff_high")
            {
                temp_CheerOnPack_EventKind = ProductInfo.EventKind.group_competition_buff_high;
            }
            temp_ProductInfo = new ProductInfo(_Data.sFlashSaleId, _Data.sPayId, _Data.sProductId, temp_CheerOnPack_EventKind, _Data.sCurrencyId, _Data.dPrice);
            BuyCtrl.Instance.SendMakeOrder(temp_ProductInfo, false);
        }
        public void BuyCheerOnPackCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
        {
            // Unsubscribing first ties this handler to a single purchase response.
            BuyCtrl.s_BuyProductCallback -= BuyCheerOnPackCallback;
            bool temp_Success = false;
            // 第三方支付錯誤
            if (status == Ark.ArkClient.ResultStatus.ThirdPartyError)
            {
                temp_Success = false;
            }
            // 第三方支付取消
            else if (status == Ark.ArkClient.ResultStatus.ThirdPartyCancel)
            {
                temp_Success = false;
            }
            // These -1 defaults are what the callback receives when any parsing step below is
            // skipped.
            int temp_Status = -1;
            int temp_iTeam = -1;
            double temp_dTotalTime = -1;
            if (cmdData != null && cmdData.fields.ContainsKey("status"))
            {
                JSON temp_cheerOnStatus = (JSON)cmdData["status"];
                // 狀態為成功
                temp_Status = temp_cheerOnStatus.ToInt("id");
                // A status id of 0 means the purchase succeeded; any other id leaves the result
                // false.
                if (0.Equals(temp_Status))
                {
                    JSON temp_data = cmdData.ToJSON("data");
                    if ((temp_data != null) && (temp_data.fields.ContainsKey("game")))
                    {
                        temp_data = temp_data.ToJSON("game");
                        // 有VIP Level
                        m_iBuyAfterVipLevel = temp_data.ToJSON("vip_level_info").ToInt("vip_level");
                        // 有ExtraData
                        if (temp_data.fields.ContainsKey("extra_data"))
                        {
                            temp_data = temp_data.ToJSON("extra_data");
                            // 有我的隊伍、有總Buff 時間
                            if ((temp_data != null) && (temp_data.fields.ContainsKey("my_group")) && (temp_data.fields.ContainsKey("total_cheer_on_time")))
                            {
                                temp_iTeam = temp_data.ToInt("my_group");
                                temp_dTotalTime = temp_data.ToDouble("total_cheer_on_time");
                                // The shared countdown is updated as soon as the total is read,
                                // even if a negative team then makes the result false.
                                m_dCheerOnCountdownTime = temp_dTotalTime;
                                // Example: team 1 and total 3600 give success. Team -1 with total
                                // 3600 gives failure, but 3600 is still stored.
                                if ((temp_dTotalTime >= 0) && (temp_iTeam >= 0))
                                {
                                    temp_Success = true;
                                }
                            }
                        }
                    }
                }
            }
            if (m_OnPurchaseFinishCallback != null)
            {
                // Team and total are passed even on failure: either the -1 defaults or whatever
                // was parsed.
                m_OnPurchaseFinishCallback(temp_Success, temp_iTeam, temp_dTotalTime);
            }
        }
    }
}
