/*
 * Client side of the "together" multiplayer table. It sends commands for gifts, dialogue,
 * emoticons, pause and resume, and user status, and passes server pushes and replies on to UI
 * handlers. BaseGameSystem ties a system name to a GameClient and sends through it.
 * CollaborativeSystem instead registers its push handlers with LobbyClient's PlayTogetherSystem
 * and sends over LobbyClient's lobby socket. Callers hook in with RegisterCallBack under a command
 * name; each push or reply handler forwards its JSON to the handler stored under its own name and
 * does nothing when none is stored.
 */
using System.Collections.Generic;
using Ark;
using TorvoVel;
using UnityEngine;
namespace LanlaRia
{
    /// <summary>
    /// The constructor registers the new instance with GameClient under sysname before any subclass
    /// constructor body runs.
    /// </summary>
    public abstract class BaseGameSystem
    {
        public GameClient GameClient;
        protected string sysname;
        public BaseGameSystem(GameClient GameClient, string sysname)
        {
            this.GameClient = GameClient;
            this.sysname = sysname;
            GameClient.Register(this, sysname);
        }

        /// <summary>
        /// Handler keys are sysname followed directly by the command, so "together" plus
        /// "seats_info" gives "togetherseats_info".
        /// </summary>
        protected virtual void Register(string cmd, GameClient.CallBackAction callback)
        {
            GameClient.Register(sysname + cmd, callback);
        }

        public virtual void Send(string cmdname, JSON json = null)
        {
            // No reply callback: false goes where SendWithCallback passes its callback.
            GameClient.SocketCmd(sysname, cmdname, json, false);
        }

        public virtual void SendWithCallback(string cmdname, JSON json = null, ArkSocketClient.CallBackSocketWithError callBackSocketWithError = null)
        {
            GameClient.SocketCmd(sysname, cmdname, json, callBackSocketWithError);
        }

        public abstract void init();
        public JSON ToJSON(string data)
        {
            return new JSON() { serialized = data };
        }
    }
    public class CollaborativeSystem : BaseGameSystem
    {
        public delegate void CallBack(JSON arkData);
        /// <summary>
        /// Maps a command name to one UI handler. RegisterCallBack overwrites, so each name has at
        /// most one listener, and every forwarder skips a null entry.
        /// </summary>
        private Dictionary<string, CallBack> m_callBack = new Dictionary<string, CallBack>();

        public CollaborativeSystem(GameClient GameClient
            ) : base(GameClient, "together")
        {
            Debug.LogError("CollaborativeSystem create.");
            //注册服务器主动下发的推送函数
            register("seats_info", SeatsInfo);
            register("send_gift", SendGiftCB);
            register("send_dialogue", SendDialogueCB);
            register("send_emoticon", SendEmoticonCB);
            register("notice_user_status", ReceiveNoticeUserStatus);
            register("socket_close", SocketCloseCallBack);
            register("join_table", JoinTable);

        }
        /// <summary>
        /// No setup is needed beyond the constructor.
        /// </summary>
        public override void init()
        {

        }

        #region call back
        public void SocketCloseCallBack(JSON data)
        {
            // Data is forwarded even when null; only a missing or null handler stops it.
            if (m_callBack.ContainsKey("socket_close"))
            {
                if (m_callBack["socket_close"] != null)
                {
                    m_callBack["socket_close"](data);
                }
            }
        }
        private void JoinTable(JSON data)
        {
            if (m_callBack.ContainsKey("join_table"))
            {
                if (m_callBack["join_table"] != null)
                {
                    m_callBack["join_table"](data);
                }
            }
        }
        /// <summary>
        /// Events that arrive while no handler is stored are not buffered, so a handler only sees
        /// events after it is registered.
        /// </summary>
        public void RegisterCallBack(string name, CallBack callBack)
        {
            m_callBack[name] = callBack;
        }
        #endregion

        /// <summary>
        /// 座位資訊。
        /// 1. 當使用者加入桌台ark-slot.together.join_table時，server會推送此API的資訊給使用者。 
        /// 2. 當有使用者離開桌台，server會推送此API的資訊給剩餘的其他使用者。
        /// </summary>
        /// <param name="data"></param>
        private void SeatsInfo(JSON data)
        {
            if (m_callBack.ContainsKey("seats_info"))
            {
                if (m_callBack["seats_info"] != null)
                {
                    m_callBack["seats_info"](data);
                }
            }
        }



        /// <summary>
        /// 發送禮物
        /// 當發送禮物，server會推送此API的資訊給其他玩家。
        /// </summary>
        /// <param name="data"></param>
        private void SendGiftCB(JSON data)
        {
            if (m_callBack.ContainsKey("send_gift"))
            {
                if (m_callBack["send_gift"] != null)
                {
                    m_callBack["send_gift"](data);
                }
            }
        }

        /// <summary>
        /// 發送禮物
        /// </summary>
        /// <param name="receive">接收者</param>
        /// <param name="item_type">禮物的代號</param>
        /// <param name="_callback">callback</param>
        public void SendGift(List<string> receive, string item_type, ArkSocketClient.CallBackSocketWithError _callback = null)
        {
            // The receiver list goes under "receive", and the reply goes to the caller's _callback
            // rather than through m_callBack.
            JSON m_data = new JSON();
            m_data["receive"] = receive;
            m_data["item_type"] = item_type;
            SendWithCallback("send_gift", m_data, _callback);
        }

        /// <summary>
        /// 更新禮物列表。
        /// </summary>
        public void UpdateGiftList(string version)
        {
            JSON m_data = new JSON();
            m_data["version"] = version;
            // The reply goes to UpdateGiftListCB, which hands it to the handler stored as
            // "update_gift_list".
            SendWithCallback("update_gift_list", m_data, UpdateGiftListCB);
        }
        private void UpdateGiftListCB(ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS)
        {
            // A null reply and a missing handler both end in the error log; a stored null handler
            // with a non-null reply logs nothing.
            if (m_callBack.ContainsKey("update_gift_list") && json != null)
            {
                if (m_callBack["update_gift_list"] != null)
                {
                    m_callBack["update_gift_list"](json);
                }
            }
            else
            {
                Debug.LogError("UpdateGiftListCB callback error json: null , errorCode: " + errorCode + " , costTimeMS:" + costTimeMS);
            }
        }

        /// <summary>
        /// 暫停遊戲
        /// server會推送此API的資訊給同桌的其他玩家。
        /// </summary>
        public void PauseGame(ArkSocketClient.CallBackSocketWithError _callback = null)
        {
            JSON m_data = new JSON();
            // Sent with an empty payload, so the command name alone carries the request.
            SendWithCallback("pause_game", m_data, _callback);
        }

        /// <summary>
        /// 繼續遊戲
        /// server會推送此API的資訊給同桌的其他玩家。
        /// </summary>
        public void ProceedGame(ArkSocketClient.CallBackSocketWithError _callback = null)
        {
            JSON m_data = new JSON();
            SendWithCallback("proceed_game", m_data, _callback);
        }

        /// <summary>
        /// 更新表情列表。
        /// </summary>
        /// <param name="version"></param>
        public void UpdateEmoticonsList(string version = null)
        {
            JSON m_data = new JSON();
            m_data["version"] = "0";
            // The reply goes to UpdateEmoticonsListCB and from there to the "update_emoticons"
            // handler.
            SendWithCallback("update_emoticons", m_data, UpdateEmoticonsListCB);
        }
        private void UpdateEmoticonsListCB(ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS)
        {
            if (m_callBack.ContainsKey("update_emoticons") && json != null)
            {
                if (m_callBack["update_emoticons"] != null)
                {
                    m_callBack["update_emoticons"](json);
                }
            }
            else
            {
                Debug.LogError("UpdateEmoticonsListCB callback error json: null , errorCode: " + errorCode + " , costTimeMS:" + costTimeMS);
            }
        }

        /// <summary>
        /// 更新對話列表。
        /// </summary>
        /// <param name="version"></param>
        public void UpdateDialogueList(string version = null)
        {
            JSON m_data = new JSON();
            m_data["version"] = "0";
            // The reply goes to UpdateDialogueListCB and from there to the "update_dialogue"
            // handler.
            SendWithCallback("update_dialogue", m_data, UpdateDialogueListCB);
        }
        private void UpdateDialogueListCB(ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS)
        {
            if (m_callBack.ContainsKey("update_dialogue") && json != null)
            {
                if (m_callBack["update_dialogue"] != null)
                {
                    m_callBack["update_dialogue"](json);
                }
            }
            else
            {
                Debug.LogError("UpdateDialogueListCB callback error json: null , errorCode: " + errorCode + " , costTimeMS:" + costTimeMS);
            }
        }
        /// <summary>
        /// 發送對話。
        /// </summary>
        /// <param name="type">dialogue的type。</param>
        /// <param name="id">dialogue的typeId。</param>
        /// <param name="extra_data">目前的對話類型中不需要使用該項目，可以跳過。</param>
        public void SendDialogue(string type, string id, JSON extra_data = null)
        {
            JSON m_data = new JSON();
            m_data["type"] = type;
            m_data["id"] = id;
            // When extra_data is null the key is left out of the payload, not sent as an empty
            // value.
            if (extra_data != null)
            {
                m_data["extra_data"] = extra_data;
            }
            // Sent without a reply callback, so no reply or error reaches this class.
            Send("send_dialogue", m_data);
        }
        // server會推送此API的資訊給其他玩家。
        private void SendDialogueCB(JSON data)
        {
            if (m_callBack.ContainsKey("send_dialogue"))
            {
                if (m_callBack["send_dialogue"] != null)
                {
                    m_callBack["send_dialogue"](data);
                }
            }
        }

        // server會推送此API的資訊給其他玩家。
        private void SendEmoticonCB(JSON data)
        {
            if (m_callBack.ContainsKey("send_emoticon"))
            {
                if (m_callBack["send_emoticon"] != null)
                {
                    m_callBack["send_emoticon"](data);
                }
            }
        }
        /// <summary>
        /// 發送表情。
        /// </summary>
        /// <param name="type">emoticon的type。</param>
        /// <param name="id">emoticon的typeId。</param>
        public void SendEmoticon(string type, string id)
        {
            JSON m_data = new JSON();
            m_data["type"] = type;
            m_data["id"] = id;
            Send("send_emoticon", m_data);
        }

        /// <summary>
        /// 快取玩家自動隨機議題
        /// 快取audience的自動隨機議題
        /// </summary>
        /// <param name="strUser_id">使用者ID(玩家本人ID/audience本人ID)</param>
        /// <param name="strWinStatus">中獎狀態</param>
        public void SendNoticeUserStatus(string strUser_id, string strWinStatus)
        {
            JSON m_data = new JSON();
            m_data["trigger_user"] = strUser_id;
            m_data["win_status"] = strWinStatus;
            // The reply goes to SendNoticeUserStatusCB, which ignores it; statuses from other
            // users arrive separately through ReceiveNoticeUserStatus.
            SendWithCallback("notice_user_status", m_data, SendNoticeUserStatusCB);
        }
        private void SendNoticeUserStatusCB(ArkSocketClient client, JSON data, int errorCode, JSON cmd_json, double costTimeMS)
        {

        }
        /// <summary>
        /// 玩家的隨機訊息。
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveNoticeUserStatus(JSON data)
        {
            // Logged at PrintLevel.all. The payload is printed only when present, but the handler
            // is still called with null data.
            Debug.Log("ReceiveNoticeUserStatus", Debug.PrintLevel.all);
            if (data != null)
            {
                Debug.Log("notice_user_status :" + data.serialized, Debug.PrintLevel.all);
            }

            if (m_callBack.ContainsKey("notice_user_status"))
            {
                if (m_callBack["notice_user_status"] != null)
                {
                    m_callBack["notice_user_status"](data);
                }
            }
        }
        /// <summary>
        /// This lowercase overload registers with PlayTogetherSystem and takes a TorvoVel callback
        /// type, while the base Register targets GameClient. Without LobbyClient or its
        /// PlayTogetherSystem the call does nothing.
        /// </summary>
        protected void register(string cmd, TorvoVel.PlayTogetherSystem.CallBackAction callback)
        {
            if (LobbyClient.Instance != null && LobbyClient.Instance.LobbySystems.PlayTogetherSystem != null)
            {
                LobbyClient.Instance.LobbySystems.PlayTogetherSystem.Register(sysname + cmd, callback);
            }
        }

        public override void Send(string cmdname, JSON json = null)
        {
            // Bypasses GameClient and routes through LobbyClient's lobby socket with the module
            // fixed to "together" and no reply callback, so LobbyClient.Instance must exist
            // whenever something is sent.
            LobbyClient.Instance.lobby_SocketClient.sendCmd(cmdname, json, "together", null);
        }

        public override void SendWithCallback(string cmdname, JSON json = null, ArkSocketClient.CallBackSocketWithError callBackSocketWithError = null)
        {
            // Same route as Send, but the caller's callback receives the reply.
            LobbyClient.Instance.lobby_SocketClient.sendCmd(cmdname, json, "together", callBackSocketWithError);
        }
    }
}
