/*
 * Buys the golden sic bo sale through BuyCtrl and reads the game result out of the server reply.
 * SendMakeOrder subscribes BuyResaleCallback to BuyCtrl's static purchase callback and then sends
 * the order. When the reply comes back, the callback unsubscribes itself and parses the result
 * with ParserResultData. It then reports the success flag, the server status id and the result
 * data through OnResaleCallback.
 */
using System;
using UnityEngine;

public class DailyBonusVer2GoldenCtrl {
    public Action<bool, int, DailyBonusVer2GoldenDefine.GoldenSicboResultData> OnResaleCallback;
    public DailyBonusVer2GoldenDefine.GoldenSicboResultData m_ResultData;

    public void SendMakeOrder(string _sFlashSaleID, string _sPayID, string _sProductID, 
                                string _sCurrencyID, double _dPrice, int _iBet, int _iTrigger = 0) {
        // Subscribes before sending, so the reply cannot arrive before the handler is attached.
        BuyCtrl.s_BuyProductCallback += BuyResaleCallback;
        ProductInfo Info = new ProductInfo(_sFlashSaleID, _sPayID, _sProductID, ProductInfo.EventKind.golden_sicbo_sale
	        , _sCurrencyID, _dPrice);
        Info.m_iGoldenSicboGuessChoose = _iBet;
        BuyCtrl.Instance.SendMakeOrder(Info, false);
    }

    public void BuyResaleCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData) {
        // Unsubscribes first, so each order gets exactly one callback.
        BuyCtrl.s_BuyProductCallback -= BuyResaleCallback;

        bool isBuySucc = false;
        if (status == Ark.ArkClient.ResultStatus.ThirdPartyError) {
            isBuySucc = false;
        } else if (status == Ark.ArkClient.ResultStatus.ThirdPartyCancel) {
            isBuySucc = false;
        }


        // The status id stays -1 when the reply has no data or no "status" field.
        int iStatusID = -1;
        if (cmdData != null && cmdData.fields.ContainsKey("status")) {
            JSON StatusJS = (JSON)cmdData["status"];
            iStatusID = StatusJS.ToInt("id");

            // A purchase only counts as successful when the status id is 0 and ParserResultData
            // returns data.
            if (iStatusID == 0) {
                m_ResultData = ParserResultData(cmdData);
                if(m_ResultData != null) {
                    isBuySucc = true;
                }
            }
        }

        if (OnResaleCallback != null) {
            OnResaleCallback(isBuySucc, iStatusID, m_ResultData);
        }

        // Clears the callback on the DailyBonusVer2Ctrl singleton. This is a separate object from
        // this class's own OnResaleCallback.
        DailyBonusVer2Ctrl.Instance.OnResaleCallback = null;
    }

    /// <summary>
    /// Follows the path data → game → golden_sicbo_data and returns null if any step is missing or
    /// the sicbo object is empty. The coin balance comes from game.after_user_data.coin, and the
    /// VIP level-up flag and VIP infos come from BuyCtrl.GetUserVIPData.
    /// </summary>
    public DailyBonusVer2GoldenDefine.GoldenSicboResultData ParserResultData(JSON _Data) {
        JSON dataJs = _Data.ToJSON("data");

        if (dataJs!=null && dataJs.fields.ContainsKey("game")) {
            dataJs = dataJs.ToJSON("game");

            if (dataJs != null && dataJs.fields.ContainsKey("golden_sicbo_data")) {
                m_ResultData = null;    //要重置 否則會留下上一次的值 如果有概率錯誤的話會讓你感到莫名其妙

                JSON GoldenSicboDataJS = dataJs.ToJSON("golden_sicbo_data");

                    
                    if (GoldenSicboDataJS.fields.Count > 0) {
                        DailyBonusVer2GoldenDefine.GoldenSicboResultData Data = new DailyBonusVer2GoldenDefine.GoldenSicboResultData(GoldenSicboDataJS);
                        Data.m_dAfterUserCoin = dataJs.ToJSON("after_user_data").ToDouble("coin");
                        Data.m_isVipLevelUp = BuyCtrl.GetUserVIPData(dataJs, out Data.m_NowVipInfo, out Data.m_NextVipInfo);
                        return Data;
                    }
            }
        }

        return null;
    }
}
