/*
 * Sends a world-cup bet command through NetCnct and hands the reply's "data" object to
 * m_BetResultCallBack, which callers set before sending. A non-OK status is logged and dropped,
 * and a reply without "data" is ignored. OnDestroy clears the callback so listeners are no longer
 * referenced.
 */
using UnityEngine;
using Ark;

namespace SolleZa
{
    public class EventSystem_FifaCtrl : MonoBehaviour
    {
        public System.Action<JSON> m_BetResultCallBack;

        NetCnct m_Cnt = NetCnct.Instance;
        /// <summary>
        /// 世界盃下注
        /// </summary>
        public void SendFifaBetData(string strCountry ,double  dBetNum)
        {
            var _combindData = new JSON();
            _combindData["bet_country"] = strCountry;
            _combindData["bet_number"]  = dBetNum;
            m_Cnt.SendCmd(CMD.FIFA_WORLD_CUP_PLACE_BET, _combindData, SendFifaBetDataCallBack, CmdData.LEVEL.IGNORE_BUT_RETRY, 0f);
        }
        private void SendFifaBetDataCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
        {
            if (status != ArkClient.ResultStatus.OK)
            {
                ArkDebug.LogError("SendGetDragonBoatDataCallBack callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
                return;
            }
            // Only the nested "data" object is forwarded, not the whole reply, and nothing is
            // called when no listener is set.
            if (cmdData.fields.ContainsKey("data"))
            {
                if (null != m_BetResultCallBack)
                {
                    m_BetResultCallBack(cmdData.ToJSON("data"));
                }
            }
        }
        void OnDestroy()
        {
            m_BetResultCallBack = null;
        }
    }
}
