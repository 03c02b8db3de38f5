/*
 * Joins a shared table through the lobby socket. It first fetches the friend list over the Ark
 * client, then gets connection info and opens the socket, then asks the server for tables that
 * friends are on and tries to join them one at a time. If no friend table is left, it joins any
 * table of `table_type`. Results and server pushes go to handlers that callers add with
 * `Register`, keyed by command name. The friend list, the pending table IDs and the server URL are
 * kept in fields that these callbacks share.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System;
using System.Linq;
using Ark;
using DG.Tweening;
using LanlaRia;

namespace TorvoVel
{
    public class PlayTogetherSystem : BaseSystem
    {
        private ArkClient lobby_client;
        public ArkSocketClient lobby_socketClient;
        private List<string> friend_list ;
        /// <summary>
        /// Table IDs still to try. `TryTableJoin` takes them from the front and removes each one.
        /// </summary>
        private List<string> TableIDList = new List<string>();
        private string table_type = String.Empty;
        /// <summary>
        /// Handlers keyed by reply name, by "sys"+"cmd" for pushes, or by `sysname` plus
        /// "join_table" or "socket_close".
        /// </summary>
        Dictionary<string, CallBackAction> Game_CallBackConfig =
         new Dictionary<string, CallBackAction>();
        private string server_url = string.Empty;

        public PlayTogetherSystem(ArkClient arkClient, ArkSocketClient socketClient) : base(arkClient, "together")
        {
            lobby_client = arkClient;
            lobby_socketClient = socketClient;
            friend_list = null;
            Debug.LogError("PlayTogetherSystem create.");
        }

        public void ReNewClient(ArkClient arkClient)
        {
            lobby_client = arkClient;
        }

        /// <summary>
        /// Assigning through the indexer replaces any handler already stored under the same name
        /// instead of throwing.
        /// </summary>
        public void Register(string cmdname, CallBackAction function)
        {
            Game_CallBackConfig[cmdname] = function;
        }

        public void GetFriendList()
        {
            Debug.Log("GetFriendList");
            JSON JsonData = new JSON();
            lobby_client.SendCmd("together", "GetFriendList", JsonData, GetFriendListCallback);
        }

        /// <summary>
        /// Only `AutoRetrySuccess` with a body "status" of "0" counts as success. Anything else
        /// returns without changing `friend_list`, so the connection does not go ahead.
        /// </summary>
        private void GetFriendListCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule connModule, JSON extraLocalData)
        {
            if (status != ArkClient.ResultStatus.AutoRetrySuccess)
            {
                if (connModule != null && !string.IsNullOrEmpty(connModule.error))
                {
                    Debug.LogError("[GetFriendListCallback] error:" + connModule.error);
                }
                return;
            }
            string ret_status = arkData.ToString("status");
            if (ret_status != "0")
            {
                return;
            }
            friend_list = new List<string>();
            friend_list = arkData.ToList<string>("data");
            // Now that `friend_list` is set, this `SocketConnect` call goes on to fetch connect
            // info instead of asking for the friend list again.
            LobbyClient.Instance.lobby_SocketClient = SocketConnect();
        }

        /// <summary>
        /// If no friend list is stored yet, this requests one and returns the current client, which
        /// may still be null. The friend-list callback then calls this method again.
        /// </summary>
        public ArkSocketClient SocketConnect()
        {
            if (friend_list != null)
            {
                if (lobby_socketClient == null)
                {
                    lobby_socketClient = new ArkSocketClient(lobby_client);
                }

                lobby_socketClient.getConnectInfo(getConnectInfoCallback, table_type);
            }
            else
            {
                GetFriendList();
            }
            return lobby_socketClient;
        }
        /// <summary>
        /// A nonzero status stops here with no notice to any handler. On success the address is
        /// stored as "ip:port", for example ip "h" and port 80 give "h:80", and `GetFriendsTables`
        /// sends it to the server.
        /// </summary>
        private void getConnectInfoCallback(ArkSocketClient client, JSON json, int status, string ip = null, int port = 0, string msg = null,string wssip=null,int wssport=0)
        {
            if (status != 0)
            {
                return;
            }
            server_url = ip + ":" + port;
            lobby_socketClient.tryConnect(ip, port, _onSocketOpen, _onSocketMsg, _onSocketClose,wssip,wssport);
        }

        /// <summary>
        /// The client is dropped only when it is connected, so the next `SocketConnect` or
        /// `TryTableJoin` creates a new one.
        /// </summary>
        public void LeaveTable()
        {
            if (lobby_socketClient != null && lobby_socketClient.IsConnected)
            {
                lobby_socketClient.closeSocket();
                lobby_socketClient = null;
            }
        }

        /// <summary>
        /// A null client means the open failed. Any client still held is closed and no table lookup
        /// starts.
        /// </summary>
        private void _onSocketOpen(ArkSocketClient client)
        {
            if (client == null)
            {
            
                if (lobby_socketClient != null)
                {
                    lobby_socketClient.closeSocket();
                }
                return;
            }

            GetFriendsTables();
        }

        /// <summary>
        /// Replies carrying "ret" are sent to the handler named by that value. Pushes carrying
        /// "cmd" use "sys" joined with "cmd", so sys "together" and cmd "x" look up "togetherx".
        /// Messages with no matching handler are dropped.
        /// </summary>
        private void _onSocketMsg(ArkSocketClient client, JSON msg)
        {
            if (msg.fields.ContainsKey("ret"))
            {
                if (Game_CallBackConfig.ContainsKey(msg.ToString("ret")))
                {
                    Game_CallBackConfig[msg.ToString("ret")].Invoke(msg.ToJSON("data"));
                }
            }
            else if (msg.fields.ContainsKey("cmd"))
            {
                if (Game_CallBackConfig.ContainsKey(msg.ToString("sys") + msg.ToString("cmd")))
                {
                    Game_CallBackConfig[msg.ToString("sys") + msg.ToString("cmd")].Invoke(msg.ToJSON("data"));
                }
            }
        }


        /// <summary>
        /// Clearing the reference makes later calls build a new socket client. The close handler
        /// gets null as its data.
        /// </summary>
        private void _onSocketClose(ArkSocketClient client)
        {
            Debug.Log("onSocketClose");
            if (lobby_socketClient != null)
            {
                lobby_socketClient = null;
            }
            if (Game_CallBackConfig.ContainsKey(sysname + "socket_close"))
            {
                Game_CallBackConfig[sysname + "socket_close"].Invoke(null);
            }
        }
     


        private void GetFriendsTables()
        {
            Debug.Log("GetFriendsTables");
            JSON JsonData = new JSON();
            JsonData["friend_list"] = friend_list;
            JsonData["server_url"] = server_url;
            lobby_client.SendCmd("together", "GetFriendTable", JsonData, GetFriendsTablesCallback);
        }

        private void GetFriendsTablesCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule connModule, JSON extraLocalData)
        {
            if (status != ArkClient.ResultStatus.AutoRetrySuccess)
            {

                return;
            }
            string ret_status = arkData.ToString("status");
            if (ret_status != "0")
            {
                return;
            }
            // This replaces any IDs left over from an earlier attempt.
            TableIDList = new List<string>(arkData.ToArray<string>("data"));
            TryTableJoin();
        }

        private void TryTableJoin()
        {
            if (lobby_socketClient == null)
            {
                lobby_socketClient = LobbyClient.Instance.CraeteArkSocketClient();
            }
            if (!lobby_socketClient.IsConnected)
            {
                LobbyClient.Instance.lobby_SocketClient = SocketConnect();
            }

            if (TableIDList.Count > 0)
            {
                // Removing the ID before the join means a failed table is not tried again on
                // retry.
                string table_id = TableIDList[0];
                TableIDList.RemoveAt(0);
                lobby_socketClient.tableJoin(table_id, TableJoinCallBackSocketWithError);
            }
            else
            {
                // 房間加入過多出錯，離開直接連線
                lobby_socketClient.tableAny(TableAnyCallBackSocketWithError, table_type);
            }
        }

        /// <summary>
        /// A failed join retries after one second with the next ID, but only while IDs remain and
        /// the error is not -1. Otherwise the "join_table" handler gets null. On success it gets
        /// the join JSON.
        /// </summary>
        private void TableJoinCallBackSocketWithError(ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS)
        {
            if(errorCode != 0)
            {
                Debug.Log("[TableJoinCallBackSocketWithError]errorCode: " + errorCode);
                if (TableIDList.Count > 0 && errorCode != -1)
                {
                    DOVirtual.DelayedCall(1.0f, TryTableJoin);
                }

                else
                {
                    if (Game_CallBackConfig.ContainsKey(sysname + "join_table"))  
                    {
                        Game_CallBackConfig[sysname + "join_table"].Invoke(null);
                    }
                } 
                return;
            }
            if (Game_CallBackConfig.ContainsKey(sysname + "join_table"))
            {
                Game_CallBackConfig[sysname + "join_table"].Invoke(json);
            }
        }

        /// <summary>
        /// There is no retry here: any error sends null to the "join_table" handler, and success
        /// passes the returned JSON.
        /// </summary>
        private void TableAnyCallBackSocketWithError(ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS)
        {
            if (errorCode != 0)
            {
                Debug.Log("[TableAnyCallBackSocketWithError]errorCode: " + errorCode);
                if (Game_CallBackConfig.ContainsKey(sysname + "join_table"))
                {
                    Game_CallBackConfig[sysname + "join_table"].Invoke(null);
                }
                return;
            }
            if (Game_CallBackConfig.ContainsKey(sysname + "join_table"))
            {
                Game_CallBackConfig[sysname + "join_table"].Invoke(json);
            }
        }

        /// <summary>
        /// Handler type for every registered command. It gets the message's "data" JSON, or null
        /// for close and failed joins.
        /// </summary>
        public delegate void CallBackAction(JSON data);
    }
}
