/*
 * Keeps one shared client object that links named game systems, an Ark client and a socket
 * connection, and routes incoming socket messages to callbacks by key. Systems are registered
 * first, then init clones the given client and calls init on each registered system. ArkLogin
 * clones the login client into arkClient and fast-joins a table, wiring the connect, message and
 * close handlers below. Outgoing commands go through SocketCmd, and a failed reply seen by
 * SocketCmd_Callback closes and drops the socket, after which SocketCmd sends nothing. SocketJoin
 * and CloseSocket expect socketClient to be set already.
 */
using Ark;
using System;
using System.Collections.Generic;
using Lib;
using UnityEngine;

namespace LanlaRia
{
    public class GameClient
    {

        /// <summary>
        /// Built in the constructor with this instance, so it exists as soon as Instance is first
        /// read.
        /// </summary>
        public LanlaRia.CollaborativeSystem CollaborativeSystem;
        public LanlaRia.PlayTogetherTestUI PlayTogetherTestUI;

        private static GameClient inst_allmanager;
        /// <summary>
        /// Systems by name; init calls init on every entry present at that moment.
        /// </summary>
        private Dictionary<string, BaseGameSystem> SystemDicts = new Dictionary<string, BaseGameSystem>();
        private string LobbyServerUrl = "http://127.0.0.1:8080/";
        private string BomberServerUrl = "http://203.0.113.10:4040/";
        public Ark.ArkClient arkClient = new Ark.ArkClient();
        private Ark.ArkSocketClient socketClient;
        private Ark.ArkClient m_arkclient;
        /// <summary>
        /// Socket message routes, keyed either by a reply's "ret" value or by the "sys" and "cmd"
        /// values joined with no separator, e.g. sys "guild" and cmd "notice" give key
        /// "guildnotice".
        /// </summary>
        private Dictionary<string, CallBackAction> Game_CallBackConfig = new Dictionary<string, CallBackAction>();
        /// <summary>
        /// Set true by onSocketConnected for a non-null client and reset by CloseSocket or by an
        /// error reply in SocketCmd_Callback.
        /// </summary>
        public bool isSocketConnected;
        private JSON SysCmdJSON = new JSON();
        /// <summary>
        /// Shared empty payload sent by SocketCmd when the caller gives no JSON.
        /// </summary>
        private JSON CmdJSON = new JSON();
        /// <summary>
        /// Set by CloseSocket and cleared again by the next onSocketClose.
        /// </summary>
        private bool isbtn = false;
        public CmdCell CmdTemp = new CmdCell();
        public List<CmdCell> CmdList = new List<CmdCell>();

        public delegate void CallBackAction(JSON data);

        public GameClient()
        {
            CollaborativeSystem = new CollaborativeSystem(this);
        }

        /// <summary>
        /// Creates the client on the first read and hands back that same object on every later
        /// read.
        /// </summary>
        public static GameClient Instance
        {
            get
            {
                if (inst_allmanager == null)
                    inst_allmanager = new GameClient();
                return inst_allmanager;
            }
        }
        public void Register(PlayTogetherTestUI address)
        {
            PlayTogetherTestUI = address;
        }
        /// <summary>
        /// Indexer assignment, so a second registration under the same name replaces the first;
        /// Socketinit also overwrites the names it sets.
        /// </summary>
        public void Register(string cmdname, CallBackAction function)
        {
            Game_CallBackConfig[cmdname] = function;
        }
        public void Register(BaseGameSystem address, string name)
        {
            // Dictionary.Add, so registering a second system under a name already present throws
            // ArgumentException.
            SystemDicts.Add(name, address);
        }

        /// <summary>
        /// Builds a separate client from the given one for BomberServerUrl, then initialises
        /// systems in dictionary order; systems registered after this call are not initialised by
        /// it.
        /// </summary>
        public void init(Ark.ArkClient arkClient)
        {
            BomberServerUrl = "http://203.0.113.10:4040/"; 
            m_arkclient = new ArkClient();
            m_arkclient.clone(arkClient, BomberServerUrl);
            foreach (var som in SystemDicts.Values)
            {
                som.init();
            }
            Debug.LogError("GameClient init end.");
        }

        /// <summary>
        /// Creates the socket client only if none exists, so repeated calls reuse it, then sets the
        /// built-in routes; names such as "gamemsg" map to DefaultFunction so those messages are
        /// accepted and ignored.
        /// </summary>
        private void Socketinit()
        {
            if (socketClient == null)
            {
                socketClient = new ArkSocketClient(arkClient, 1024, 3000, 0, true, 3000, Lib.SocketProtocalVersion.ver2, null, false);
            }

            Game_CallBackConfig["auth"] = new CallBackAction(SocketLoginResult);
            Game_CallBackConfig["any"] = new CallBackAction(TableConnetResult);
            Game_CallBackConfig["gamemsg"] = new CallBackAction(DefaultFunction);
            Game_CallBackConfig["tablejoin"] = new CallBackAction(DefaultFunction);
            Game_CallBackConfig["join"] = new CallBackAction(DefaultFunction);
            Game_CallBackConfig["leave"] = new CallBackAction(DefaultFunction);
            Game_CallBackConfig["tableleave"] = new CallBackAction(DefaultFunction);
            Game_CallBackConfig["gameannounce"] = new CallBackAction(DefaultFunction);
            Game_CallBackConfig["togetherjoin"] = new CallBackAction(DefaultFunction);
            Game_CallBackConfig["together"] = new CallBackAction(DefaultFunction);
        }

        /// <summary>
        /// No-op target for message types that need no handling.
        /// </summary>
        private void DefaultFunction(JSON data)
        { }

        /// <summary>
        /// Wraps a raw string by assigning it as the object's serialized form.
        /// </summary>
        private JSON ToJSON(string data)
        {
            JSON json = new JSON();
            json.serialized = data;
            return json;
        }
        /// <summary>
        /// Replaces arkClient with a clone of the given client set to BomberServerUrl, then joins a
        /// table at once.
        /// </summary>
        public void ArkLogin(ArkClient lb)
        {
            Debug.Log("ArkLogin :" + BomberServerUrl, Debug.PrintLevel.all);
            arkClient = new ArkClient();
            arkClient.clone(lb, BomberServerUrl);
            SocketJoin();
        }
        public void SocketJoin()
        {
            Debug.Log("[SocketJoin]", Debug.PrintLevel.all);
            // Fast-joins a table of type "TypeA", passing the three handlers that track connection
            // state and route messages.
            socketClient.tableFastJoin(onSocketConnected, onSocketMsg, onSocketClose, "TypeA");
        }
        public void SocketCmd(string sysname, string cmdname, JSON json = null, bool withcallback = false)
        {
            // With no socket the command is dropped without notice; null json falls back to
            // CmdJSON; with withcallback set the reply goes to SocketCmd_Callback, which closes
            // the socket on error.
            if (socketClient == null)
                return;
            JSON cmdJSON;
            if (json != null)
                cmdJSON = json;
            else
                cmdJSON = CmdJSON;
            if (!withcallback)
                socketClient.sendCmd(cmdname, cmdJSON, sysname);
            else
            {
                Debug.Log("sys :" + sysname + "  cmd :" + cmdname, Debug.PrintLevel.all);
                socketClient.sendCmd(cmdname, cmdJSON, sysname, SocketCmd_Callback);
            }

        }
        public void SocketCmd(string sysname, string cmdname, JSON json = null, ArkSocketClient.CallBackSocketWithError callBackSocketWithError = null)
        {
            if (socketClient == null)
                return;
            JSON cmdJSON;
            if (json != null)
                cmdJSON = json;
            else
                cmdJSON = CmdJSON;
            // A ping always gets SocketCmd_Callback in place of any caller callback, so a failed
            // ping tears down the socket.
            if (cmdname == "ping")
            {
                callBackSocketWithError = SocketCmd_Callback;
            }
            socketClient.sendCmd(cmdname, cmdJSON, sysname, callBackSocketWithError);
        }
        public void SocketCmd_Callback(ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS)
        {
            // Any nonzero error closes and forgets the socket and clears isSocketConnected; until
            // socketClient is set again, both SocketCmd overloads return without sending.
            if (errorCode != 0)
            {
                if (socketClient != null)
                    socketClient.closeSocket();
                socketClient = null;
                isSocketConnected = false;

            }
            else
            {
                Debug.Log("SocketCmd_Callback:" + costTimeMS, Debug.PrintLevel.all);
            }
        }
        private void onSocketConnected(ArkSocketClient client, JSON json)
        {
            // A null client marks a failed connection; the object named Canvas is then hidden.
            if (client == null)
            {
                GameObject.Find("Canvas").SetActive(false);
            }
            else
            {
                isSocketConnected = true;

            }
        }
        private void LoadLobby(string key)
        {
        }

        private void onSocketMsg(ArkSocketClient client, JSON json)
        {
            // The two lookups are independent, so one message with both a matching "ret" and a
            // matching sys plus cmd key runs two callbacks, each given the message's "data" field;
            // e.g. ret "auth" runs SocketLoginResult.
            if (json.fields.ContainsKey("ret") && Game_CallBackConfig.ContainsKey(json.ToString("ret")))
            {
                Game_CallBackConfig[json.ToString("ret")](json.ToJSON("data"));
            }
            if (json.fields.ContainsKey("cmd") && Game_CallBackConfig.ContainsKey(json.ToString("sys") + json.ToString("cmd")))
            {
                Game_CallBackConfig[json.ToString("sys") + json.ToString("cmd")](json.ToJSON("data"));
            }
        }

        private void onSocketClose(ArkSocketClient client)
        {
            Debug.Log("onSocketClose", Debug.PrintLevel.all);
            // The flag from CloseSocket(true) lasts for one close only; this resets it.
            if (!isbtn)
            {
            }
            else
            {
                isbtn = false;
            }
        }
        private void SocketLoginResult(JSON data)
        {
            if (data.ToInt("status") == 0)
            {
            }
        }
        private void TableConnetResult(JSON data)
        {
            if (data.ToInt("status") == 0)
            {

                Debug.Log("TableConnetResult SendIn", Debug.PrintLevel.all);
            }
        }
        public void CloseSocket(bool isbtn = false)
        {
            // Requires socketClient to be set; the isbtn value is kept for onSocketClose to read.
            isSocketConnected = false;
            socketClient.closeSocket();
            socketClient = null;
            this.isbtn = isbtn;
        }
    }

    /// <summary>
    /// One pending command: set fills every field and blocks sending by clearing CanSend, while
    /// clear empties the fields but leaves CanSend as it is.
    /// </summary>
    [System.Serializable]
    public class CmdCell
    {
        public string cmdid;
        public string sysname;
        public JSON data;
        public ArkSocketClient.CallBackSocketWithError callback;
        public bool CanSend = true;
        public CmdCell()
        {

        }
        public void set(string cmdid, JSON data, string sysname, ArkSocketClient.CallBackSocketWithError callback)
        {
            this.cmdid = cmdid;
            this.data = data;
            this.sysname = sysname;
            this.callback = callback;
            CanSend = false;
        }
        public void clear()
        {
            cmdid = string.Empty;
            sysname = string.Empty;
            data = null;
            callback = null;
        }
    }

}
