/*
 * Handles jackpot messages for the client: it registers handlers for three server commands, polls
 * the pool info from Update every m_fUpdateTime seconds, and turns replies into three events for
 * listeners such as the jackpot widget. Pool requests are skipped when the game info has JP
 * disabled, while history requests and win notices are not gated. History entries and win notices
 * are parsed into JackpotInfo objects before being raised.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ValriZo
{
    public class JackpotSystem : BaseSystem
    {
        /// <summary>
        /// Poll interval in seconds; m_fPassTime builds up frame time toward it.
        /// </summary>
        public float m_fUpdateTime = 10f;
        public Text m_JackpotUI;
        public float m_fPassTime = 0;

        /// <summary>
        /// Raised with pool, bet gate and VIP level; with seat, win, pool and winner info; and with
        /// the parsed history.
        /// </summary>
        public System.Action<double, int, int> Event_GetJackpot;
        public System.Action<int, double, double, JackpotInfo> Event_WinJackpot;
        public System.Action<JackpotInfo[]> Event_GetJackpotWinners;

        public JackpotSystem(GameClient gameClient) : base(gameClient, "jackpot")
        {
        }

        public override void OnDestroy()
        {
            // Clears every subscriber so nothing is called after destruction.
            Event_GetJackpot = null;
            Event_WinJackpot = null;
            Event_GetJackpotWinners = null;
        }

        /// <summary> 初始化 Jackpot </summary>
        public override void Init()
        {
            // 服務器執行update
            Register("win_jackpot", onWinJackpot);

            // 定時查詢
            Register("get_jackpot_info", onGetJackpotInfo);

            //  JackpotHistory
            Register("get_jackpot_history", onGetJackpotHistory);
        }

        /// <summary> 查詢 Jackpot 訊息 </summary>
        public void getJackpotInfo()
        {
            // 關閉JP
            if (GameClient.Instance.getGameSystem().GameInfo().Enable_JP == false)
            {
                // When JP is disabled no poll is sent, so Event_GetJackpot never fires.
                return;
            }

            JSON Data = new JSON();
            Send("get_jackpot_info", null);

        }

        /// <summary> 得到jackpot訊息 </summary>
        /// <param name="data"> </param>
        public void onGetJackpotInfo(JSON data)
        {
            // Reads "jp", "bet_gate" and "vip_level" from the reply and passes them on in that
            // order.
            double jp = data.ToDouble("jp");
            int bet_gate = data.ToInt("bet_gate");
            int vip_lv = data.ToInt("vip_level");

            if (Event_GetJackpot != null)
            {
                Event_GetJackpot(jp, bet_gate, vip_lv);
            }
        }

        /// <summary> 查詢發獎歷史 </summary>
        public void getJackpotHistory()
        {
            JSON Data = new JSON();
            Send("get_jackpot_history", null);
        }

        /// <summary> get JackpotHistory </summary>
        /// <param name="data"> </param>
        public void onGetJackpotHistory(JSON data)
        {
            List<JackpotInfo> historyData = new List<JackpotInfo>();

            // Each history entry is parsed into its own JackpotInfo in server order.
            JSON[] History = data.ToArray<JSON>("history");

            for (int i = 0, length = History.Length; i < length; ++i)
            {
                JSON jsonData = History[i];
                JackpotInfo info = new JackpotInfo();
                info.Set(jsonData);

                historyData.Add(info);
            }

            if (Event_GetJackpotWinners != null)
            {
                Event_GetJackpotWinners(historyData.ToArray());
            }

            // ToArray made a separate array before the event, so clearing the list leaves
            // listeners' data intact.
            historyData.Clear();
        }

        /// <summary> 得到Jackpot獎勵 </summary>
        /// <param name="_Data"> </param>
        public void onWinJackpot(JSON _Data)
        {
            double win = _Data.ToDouble("win");
            double jp = _Data.ToDouble("jp");
            int seat = _Data.ToInt("seat");
            JSON info = _Data.ToJSON("win_info");
            // The type is set to 0 before parsing so the JackpotInfo built from a win always has
            // Type 0.
            info["type"] = 0; //判斷是什麼獎

            JackpotInfo win_info = new JackpotInfo();
            win_info.Set(info);

            if (Event_WinJackpot != null)
            {
                Event_WinJackpot(seat, win, jp, win_info);
            }
        }

        /// <summary> 更新 </summary>
        public override void Update()
        {
            // Subtracting keeps the remainder, so 10.02 s becomes 0.02; a long frame still sends
            // only one request.
            m_fPassTime += Time.deltaTime;
            if (m_fPassTime > m_fUpdateTime)
            {
                m_fPassTime -= m_fUpdateTime;
                getJackpotInfo();
            }
        }

        // Local 測試
        void LocalTest()
        {
            JSON JP = new JSON();
            JP["win"] = 5050550;
            JP["jp"] = 5000000;
            JP["seat"] = 0;


            JSON win_info = new JSON();
            win_info["get_reward"] = 5050550;

            JSON user_info = new JSON();
            user_info["user_id"] = "10000001";
            user_info["nickname"] = "test";
            user_info["country"] = string.Empty;
            user_info["vip_lv"] = 2;
            user_info["level"] = 100;
            user_info["coin"] = 112345000000;
            user_info["ticket"] = 100;
            user_info["third_party_info"] = new JSON();

            win_info["user_info"] = user_info;
        }
    }

    /// <summary>
    /// Adds the award and type to the user data parsed from "user_info".
    /// </summary>
    public class JackpotInfo : ServerUserInfo
    {
        public double Award;
        public int Type;

        public override void Set(JSON Data)
        {
            // Award is set only when "get_reward" exists; otherwise it keeps its previous value, 0
            // for a new object.
            if (Data.fields.ContainsKey("get_reward"))
            {
                Award = Data.ToDouble("get_reward");
            }

            Type = Data.ToInt("type");

            JSON info = Data.ToJSON("user_info");
            SetUserData(info);
        }
    }
}
