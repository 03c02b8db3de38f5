/*
 * Wraps the tournament network requests. Each Send method sends a CMD through NetCnct with a JSON
 * payload and a callback. The payload holds the contest serial number, or is empty for the prize
 * list. Each callback logs and stops on any status other than NONE; otherwise it raises the
 * matching event. OnDestroy drops every subscriber.
 */
using Ark;
using JallaNia;

namespace ValriZo
{
    public class TournamentRankSystem : BaseSystem
    {
        public System.Action<JSON> onSettleEvent = null;
        public System.Action<JSON> ReceiveOnInfoEvent = null;
        public System.Action<JSON> ReceiveOnPrizeEvent = null;
        public System.Action<JSON> ReceiveOnResultEvent = null;
        /// <summary>
        /// Registers with BaseSystem under the name "tournament".
        /// </summary>
        public TournamentRankSystem(GameClient gameClient) : base(gameClient, "tournament")
        {
        }

        public override void OnDestroy()
        {

            // Clearing the delegates releases subscribers, so they are neither called nor kept
            // alive after the system is destroyed.
            onSettleEvent = null;
            ReceiveOnInfoEvent = null;
            ReceiveOnPrizeEvent = null;
            ReceiveOnResultEvent = null;
        }


        /// <summary>
        /// 取得正在進行遊戲的錦標賽的資訊
        /// </summary>
        public void SendGetInGameTourDate(string sn) {
            JSON data = new JSON();
            data["contest_sn"] = sn;

            // The rank request is keyed by contest_sn, and the response arrives in
            // GetInGameTourDateCallBack.
            NetCnct.Instance.SendCmd(CMD.GET_TS_CONTEST_RANK, data, GetInGameTourDateCallBack);
        }

        private void GetInGameTourDateCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData) {
            // On a transport failure the event is not raised, so subscribers receive nothing for
            // this request.
            if (status != ArkClient.ResultStatus.NONE) {
                Debug.LogError("GetContestRankCallback: arkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
                return;
            }

            // 獲取數據
            JSON data = new JSON();
            int error_no = 0;
            if (error_no < 0) {
                Debug.LogError("GetInGameTourDateCallBack: ErrorNumber=" + error_no);
                return;
            }

            // 拆封 data
            JSON cmd = cmdData.ToJSON("data");

            //用事件通知資訊結算
            if (ReceiveOnInfoEvent != null) {
                // The info event receives only the "data" sub-object, while the prize and result
                // events receive the whole response.
                ReceiveOnInfoEvent(cmd);
            }
        }


        public void SendGetPrizeList() {
            JSON data = new JSON();
            // The prize list request carries no contest serial number.
            NetCnct.Instance.SendCmd(CMD.GET_TS_CONTEST_PRIZE_LIST, data, GetPrizeListCallBack);
        }

        private void GetPrizeListCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData) {
            if (status != ArkClient.ResultStatus.NONE) {
                Debug.LogError("GetPrizeListCallBack: arkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
                return;
            }

            // 獲取數據
            JSON data = new JSON();
            int error_no = 0;
            if (error_no < 0) {
                Debug.LogError("GetPrizeListCallBack: ErrorNumber=" + error_no);
                return;
            }

            //用事件通知資訊結算
            if (ReceiveOnPrizeEvent != null) {
                ReceiveOnPrizeEvent(cmdData);
            }
        }

        public void SendGetContestResult(string sn) {
            JSON data = new JSON();
            data["contest_sn"] = sn;

            NetCnct.Instance.SendCmd(CMD.GET_TS_CONTEST_RESULT, data, GetContestResultCallBack);
        }

        private void GetContestResultCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData) {
            if (status != ArkClient.ResultStatus.NONE) {
                Debug.LogError("GetContestRankCallback: arkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
                return;
            }

            // 獲取數據
            JSON data = new JSON();
            int error_no = 0;
            if (error_no < 0) {
                Debug.LogError("GetInGameTourDateCallBack: ErrorNumber=" + error_no);
                return;
            }

            //用事件通知資訊結算
            if (ReceiveOnResultEvent != null) {
                ReceiveOnResultEvent(cmdData);
            }
        }


    }






}
