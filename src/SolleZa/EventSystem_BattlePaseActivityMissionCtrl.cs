/*
 * Handles two server exchanges for the battle pass activity: buying the battle pass through
 * BuyCtrl, and collecting a mission reward through the event system's command sender.
 * SendBattlePassMakeOrder subscribes BuyBattlePassCallback to BuyCtrl's static purchase callback
 * before it sends the order. The callback unsubscribes itself, reads the status id, the battle
 * pass sale flag and the VIP change, then raises OnBuyBattlePass. The VIP fields are set before
 * that event is raised, so a UI handler can read them inside the event.
 */
namespace SolleZa {
    public class EventSystem_BattlePaseActivityMissionCtrl {
        /// <summary>
        /// Taken from the EventSystemCtrl singleton at construction and used only for its
        /// CmdSender.
        /// </summary>
        EventSystemCtrl m_Ctrl;

        public System.Action<bool, int, bool> OnBuyBattlePass;
        public System.Action<JSON> OnCollectActivityMission;
        public System.Action<bool> OnPiggyBankRoulettePopUp;

        //給UI判斷購買VIP前後結果用
        public bool m_isVipLevelUp;
        public VIPInfo m_NowVipInfo = null;
        public VIPInfo m_NextVipInfo = null;

        public EventSystem_BattlePaseActivityMissionCtrl() {
            m_Ctrl = EventSystemCtrl.Instance;
        }

        public void SendBattlePassMakeOrder(string _sFlashSaleID, string _sPayID, string _sProductID, string _sCurrencyID, double _dPrice, string _sBattlePassID) {
            // The subscription is added before the order goes out and is removed in the callback,
            // so each order keeps one handler attached until BuyCtrl fires its callback.
            BuyCtrl.s_BuyProductCallback += BuyBattlePassCallback;
            ProductInfo _Info = new ProductInfo(_sFlashSaleID, _sPayID, _sProductID, ProductInfo.EventKind.battle_pass_sale, _sCurrencyID, _dPrice);
            _Info.m_sBattlePassID = _sBattlePassID;
            BuyCtrl.Instance.SendMakeOrder(_Info, false);
        }

        void BuyBattlePassCallback(string sArkType, Ark.ArkClient.ResultStatus status,
                                          JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData) {
            BuyCtrl.s_BuyProductCallback -= BuyBattlePassCallback;

            bool bSuccess = false;

            if (status == Ark.ArkClient.ResultStatus.ThirdPartyError) {
                bSuccess = false;
            } else if (status == Ark.ArkClient.ResultStatus.ThirdPartyCancel) {
                bSuccess = false;
            }

            bool isBattlePassActivity = false; //判斷是不是購買BP成功，如果不是會跳出玩家點擊的錯誤訊息視窗
            // Stays -1 when cmdData is null or has no "status" field, which tells listeners there
            // was no readable server reply.
            int iStatusID = -1; //標記購買商品結果間是不是有正確回應商品內容；供後續判斷強制更新或再次購買用
            if (cmdData != null && cmdData.fields.ContainsKey("status")) {
                JSON jStatus = (JSON)cmdData["status"];
                iStatusID = jStatus.ToInt("id"); //判斷是不是正常回應

                // Only this branch sets bSuccess to true. On any other id the flags stay false,
                // and the VIP fields keep whatever values they held before.
                if (iStatusID == (int)ErrorCode.SUCCESS) {
                    //解析是否為BP改返回的JData
                    var dataToJson = cmdData.ToJSON("data").ToJSON("game");
                    // isBattlePassActivity is true only when data.game.battle_pass_sale_data
                    // exists and its "success" is true.
                    if (dataToJson.fields.ContainsKey("battle_pass_sale_data")) {
                        isBattlePassActivity = dataToJson.ToJSON("battle_pass_sale_data").ToBoolean("success");
                    }

                    // 解析VIP是不是有升級
                    m_isVipLevelUp = BuyCtrl.GetUserVIPData(
                        cmdData.ToJSON("data").ToJSON("game"),
                        out m_NowVipInfo, out m_NextVipInfo);

                    bSuccess = true; //確定能來到這裡的JData一定是正確的
                }
            }

            // Raised on every path with (success, server status id or -1, battle pass sale
            // success).
            if (OnBuyBattlePass != null) {
                OnBuyBattlePass(bSuccess, iStatusID, isBattlePassActivity);
            }
        }

        public void SendCollectActivityMissionReward(string _sMissionID, string _sEvent) {
            JSON jSend_Data = new JSON();
            jSend_Data["mission_id"] = _sMissionID;
            jSend_Data["event"] = _sEvent;
            // The pay type is read from BuyCtrl at send time, not stored in this class.
            jSend_Data["pay_type"] = BuyCtrl.Instance.m_sPayType;
            m_Ctrl.CmdSender.Send(
                CMD.COLLECT_ACTIVITY_MISSION_BATTLE_PASS_REWARD,
                jSend_Data,
                CmdData.LEVEL.NOMRAL,
                CollectActivityMissionRewardCallBack,
                0f,
                null
            );
        }

        private void CollectActivityMissionRewardCallBack(string arkType, Ark.ArkClient.ResultStatus status,
            JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData) {
            // A failed status or a missing reply returns without raising OnCollectActivityMission,
            // so listeners get no notice of the failure.
            if (status != Ark.ArkClient.ResultStatus.SUCCESS || arkData == null) {
                return;
            }
            if (arkData != null && arkData.fields.ContainsKey("data")) {
                JSON jData = arkData.ToJSON("data");
                if (OnCollectActivityMission != null) {
                    OnCollectActivityMission(jData);
                }
            }
        }
    }
}
