/*
 * Connects a game client to a table server over a raw socket or a WebSocket and runs request/reply
 * commands over that link, using an ArkClient for credentials and for lookups of which server to
 * dial. The fast-join path is a chain of callbacks: tableFastJoin asks ArkClient for connect info,
 * _onConnectInfo parses the address, _onConnectInfo_Fast may remap it and calls tryConnect, the
 * open handler sends auth, and a successful auth triggers tableAny, whose reply goes to the
 * caller's connected callback. Commands sent with a callback are stored in m_cmdCallback under a
 * cmd_sn key and matched when a reply carries the same ret and sn. In raw-socket mode the
 * SocketClient callbacks only enqueue SocketEvent items, which the mainProcess coroutine drains
 * one per frame; in WebSocket mode they are handled at once. The sendProcess and aliveProcess
 * coroutines enforce reply timeouts and send keep-alive commands while connected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Lib;
using UnityEngine;
using System.Net;

namespace Ark
{
    //socket通信
	public class ArkSocketClient
    {
        /// <summary>
        /// Buffer size passed to SocketClient; the constructor always overwrites this initializer
        /// with its argument.
        /// </summary>
        protected int m_bufferSize = 1024;
        /// <summary>
        /// Connect timeout in milliseconds, passed to SocketClient and also used by
        /// _WaitCloseTimeout as the delay before it forces the pending onClose callback.
        /// </summary>
        protected int m_iConnectTimeoutMS = 3000;
		/// <summary>
		/// Milliseconds a request may wait for its reply before sendProcess fails it with errorCode
		/// -1; a value of zero or less turns that check off while connected.
		/// </summary>
		protected int m_timeout = 3000;
        protected int m_connRetry = 3;
        /// <summary>
        /// Keep-alive base period in milliseconds; aliveProcess sends "alive" every 90% of it and
        /// only runs when it is above zero. The constructor's default argument of 0 replaces this
        /// initializer, so keep-alive is off unless a value is passed.
        /// </summary>
        protected int m_alivetimeout = 3000;
        /// <summary>
        /// Set by closeSocket and never cleared in this class, so a closed instance makes
        /// tryConnect report onOpen(null) at once and makes sendMsg(string) drop output.
        /// </summary>
        protected bool m_isClosed = false;
        protected ArkClient m_arkclient = null;
        /// <summary>
        /// The live connection. It is null before tryConnect and after _onClose or closeSocket, and
        /// the loops of all three coroutines end when it becomes null.
        /// </summary>
        protected SocketClient m_socketClient = null;
        /// <summary>
        /// Endpoint actually dialled, which tryConnect may replace with the WSS endpoint.
        /// </summary>
        protected string m_ip;
        /// <summary>
        /// True from tryConnect until _onOpen or _onClose runs; each coroutine spins on it one
        /// frame at a time before entering its main loop.
        /// </summary>
        protected bool m_isWaitOpen = false;
        /// <summary>
        /// Copied from SocketClient in _onClose so that the exit path of mainProcess can report a
        /// connect timeout as onOpen(null) instead of onClose.
        /// </summary>
        protected bool m_bConnectTimeout = false;
        protected int m_port;
        protected bool m_bIsWebSocket = false;
        protected CallBackSocketData m_cbOnMsg = null;
        /// <summary>
        /// Every place that calls the stored open or close callback first copies it and nulls the
        /// field, so each stored onOpen and onClose fires at most once per tryConnect.
        /// </summary>
        protected CallBackSocketEvent m_cbOnOpen = null;
        protected CallBackSocketEvent m_cbOnClose = null;
        /// <summary>
        /// Created only in raw-socket mode. SocketClient callbacks push events here and mainProcess
        /// consumes them; the WebSocket paths never touch it.
        /// </summary>
        protected Queue<SocketEvent> m_eventQueue = null;
        protected bool m_bIsSocketNoDelay = false;

        /// <summary>
        /// The fast-join fields below are set by tableFastJoin and read later by
        /// _onConnectInfo_Fast, _onConnectOpen and _onTableAny as the join proceeds.
        /// </summary>
        protected CallBackSocketData m_cbTableFastJoinConnected = null;
        protected CallBackSocketData m_cbTableFastJoinMsg = null;
        protected CallBackSocketEvent m_cbTableFastJoinClose = null;
        /// <summary>
        /// Also added as "type" to every later getConnectInfo request, not just fast-join ones.
        /// </summary>
        protected string m_table_type = null;
        protected JSON m_exdata = null;
        /// <summary>
        /// Pending requests keyed "cmd_sn". sendCmd adds entries and _onMsg removes them when the
        /// reply arrives; sendProcess only marks timed-out entries as no longer waiting.
        /// </summary>
        protected ConcurrentSortedDictionary<string, RequestData> m_cmdCallback = new ConcurrentSortedDictionary<string, RequestData>();
        /// <summary>
        /// FIFO queues of callbacks for ArkClient lookups. Each reply handler dequeues the oldest
        /// entry, so callbacks are paired with replies purely by order.
        /// </summary>
        protected Queue<CallBackSocketTablesList> m_cbQueueTablesList = new Queue<CallBackSocketTablesList>();
        protected Queue<CallBackSocketConnectInfo> m_cbQueueConnectInfo = new Queue<CallBackSocketConnectInfo>();
        protected Queue<CallBackSocketConnectInfo> m_cbQueueTableInfo = new Queue<CallBackSocketConnectInfo>();
        /// <summary>
        /// ver2 sends the JSON text as is; any other value sends base64 of the UTF-8 JSON text and
        /// strips NUL characters from incoming bodies.
        /// </summary>
        public SocketProtocalVersion m_pVersion = SocketProtocalVersion.ver1;
        /// <summary>
        /// Maps the endpoint the server reports to the endpoint that should be dialled instead;
        /// only the fast-join path consults it.
        /// </summary>
        private Dictionary<IPEndPoint, IPEndPoint> m_dictIPMap;
        /// <summary>
        /// Throws when arkclient is null. It also stores arkclient in the static ARKCLIENT, so the
        /// most recently constructed instance supplies the uid part of every serial number that
        /// getSN produces.
        /// </summary>
        public ArkSocketClient(ArkClient arkclient, int bufferSize = 1024, int timeoutMS = 3000, int aliveTimeoutMS = 0, bool isWebSocket = false, int iConnectTimeoutMS = 3000, SocketProtocalVersion iProtocalVersion = SocketProtocalVersion.ver1,Dictionary<IPEndPoint,IPEndPoint> dictIPMap=null,bool isSocketNoDelay = false)
        {
            if (arkclient == null)
            {
                throw new Exception("arkclient is null");
            }
            ARKCLIENT = m_arkclient = arkclient;
            m_bufferSize = bufferSize;
            m_iConnectTimeoutMS = iConnectTimeoutMS;
            m_timeout = timeoutMS;
            m_alivetimeout = aliveTimeoutMS;
            m_bIsWebSocket = isWebSocket;
            m_pVersion = iProtocalVersion;
            m_dictIPMap = dictIPMap;
            this.m_bIsSocketNoDelay = isSocketNoDelay;
            // Only the raw-socket mode needs the event queue that mainProcess drains.
            if (!m_bIsWebSocket)
            {
                m_eventQueue = new Queue<SocketEvent>();
            }
        }

        /// <summary>
        /// False when no socket exists; otherwise it reports SocketClient's own flag.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (m_socketClient != null)
                {
                   return  m_socketClient.isConnected;
                }
                else
                {
                    return false;
                }
            }
        }

        public string ConnectionIP { get { return m_ip; } }
        protected Dictionary<IPEndPoint, IPEndPoint> DictIPMap { get { return m_dictIPMap; } set { m_dictIPMap = value; } }


        /// <summary>
        /// Starts the full join chain. On success onConnected receives (this, tableAny reply); on
        /// any failure it receives a null client, with the failing JSON when one exists. onMsg and
        /// onClose become the socket's message and close callbacks.
        /// </summary>
        public virtual void tableFastJoin(CallBackSocketData onConnected, CallBackSocketData onMsg, CallBackSocketEvent onClose, string table_type = null, JSON exdata = null)
        {
            this.m_cbTableFastJoinConnected = onConnected;
            this.m_cbTableFastJoinMsg = onMsg;
            this.m_cbTableFastJoinClose = onClose;
            this.m_table_type = table_type;
            this.m_exdata = exdata;
            // ip_country is forwarded to the connect lookup only when exdata carries a non-empty
            // value for it.
            if(m_exdata != null && m_exdata.ToString("ip_country")!=string.Empty)
            {
                this.getConnectInfo(_onConnectInfo_Fast, m_exdata.ToString("ip_country"));
            }
            else
            {
                this.getConnectInfo(_onConnectInfo_Fast);
            }
           
        }

        /// <summary>
        /// Sends "any" under sys "table". type and exdata are added only when given, so the data
        /// object can be empty; when the socket is not connected the callback gets -2 at once.
        /// </summary>
        public virtual void tableAny(CallBackSocketWithError callback, string table_type = null,JSON exdata = null)
        {
            JSON json = new JSON();
            if (table_type != null)
            {
                json["type"] = table_type;
            }
            if(exdata != null)
            {
                json["exdata"] = exdata;
            }
            this.sendCmd("any", json, "table", callback);
        }

        /// <summary>
        /// Same envelope as tableAny but with the command "new".
        /// </summary>
        public virtual void tableNew(CallBackSocketWithError callback, string table_type = null, JSON exdata = null)
        {
            JSON json = new JSON();
            if (table_type != null)
            {
                json["type"] = table_type;
            }
            if (exdata != null)
            {
                json["exdata"] = exdata;
            }
            this.sendCmd("new", json, "table", callback);
        }

        /// <summary>
        /// The id field is always set, even when table_id is null.
        /// </summary>
        public virtual void tableJoin(string table_id, CallBackSocketWithError callback, JSON exdata = null)
        {
            JSON json = new JSON();
            json["id"] = table_id;
            if (exdata != null)
            {
                json["exdata"] = exdata;
            }
            this.sendCmd("join", json, "table", callback);
        }

        /// <summary>
        /// Throws when there is no ArkClient or it has no token. A null callback sends nothing at
        /// all. The answer comes back through _onConnectInfo.
        /// </summary>
        public virtual void getConnectInfo(CallBackSocketConnectInfo  callback,string ip_country = null)
        {
            if (m_arkclient == null || m_arkclient.ArkToken.Length == 0)
            {
                throw new Exception("arkclient is null or not authed");
            }
            if (callback != null)
            {
                // Queued before sending, so the callback is already waiting when the reply handler
                // dequeues.
                this.m_cbQueueConnectInfo.Enqueue(callback);
                JSON json = new JSON();
                if (ip_country != null)
                {
                    json["ip_country"] = ip_country;
                }
                if(m_table_type!=null)
                {
                    json["type"] = m_table_type;
                }
                m_arkclient.SendCmd("table", "connect", json, _onConnectInfo);
            }
        }

        /// <summary>
        /// Turns the connect lookup reply into the callback's arguments: the server status and msg
        /// on a refusal, the host and port plus an optional secure pair on success, the
        /// ResultStatus value on a transport failure, and -1 on any parse exception.
        /// </summary>
        protected virtual void _onConnectInfo(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule connModule, JSON extraLocalData)
        {
            // Dequeue runs outside the try, so an empty queue throws out of this handler instead
            // of reaching the catch.
            CallBackSocketConnectInfo callback = this.m_cbQueueConnectInfo.Dequeue();
            try
            {
                if (status == ArkClient.ResultStatus.OK)
                {
                    int stat = arkData.ToInt("status");
                    if (arkData.ToInt("status") != 0)
                    {
                        callback(this, arkData, stat, null, 0, arkData.ToString("msg"));
                    }
                    else
                    {
                        string url = arkData.ToString("url");
                        // For example, url "hostA:7000" gives host "hostA" and port 7000; a url
                        // with no colon makes index 1 throw, which the catch reports as -1.
                        string[] table_ip_port = url.Split(':');
                        int port = int.Parse(table_ip_port[1]);

                        string surl = table_ip_port[0];
                        int sport = port;
                        // A "surl" such as "hostB:9000" replaces the secure pair; if it splits
                        // into fewer than two parts, the secure pair stays equal to the main host
                        // and port.
                        if (arkData.fields.ContainsKey("surl"))
                        {
                            string scoketurl = arkData.ToString("surl");
                            string[] ss= scoketurl.Split(':');
                            if(ss.Length>=2)
                            {
                                surl = ss[0];
                                sport = int.Parse(ss[1]);
                            }
                        }
                        callback(this, arkData, stat, table_ip_port[0], port,null,surl,sport);
                    }
                }
                else
                {
                    // When the request itself failed, the int value of ResultStatus is passed as
                    // the status.
                    callback(this, arkData, (int)status, null, 0, null);
                }
            }
            catch (System.Exception e)
            {
                ArkDebug.LogError("ArkSocketClient.onConnectInfo:" + e.ToString());
                // Parse errors reach the caller as status -1, with the exception text as msg.
                callback(this, arkData, -1, null, 0, e.ToString());
            }
        }

        /// <summary>
        /// Throws like getConnectInfo. limit and page are sent as given (defaults 10 and 0), and a
        /// null callback sends nothing.
        /// </summary>
        public virtual void getTablesList(CallBackSocketTablesList callback, int limit = 10, int page = 0, string table_type = null)
        {
            if (m_arkclient == null || m_arkclient.ArkToken.Length == 0)
            {
                throw new Exception("arkclient is null or not authed");
            }
            if (callback != null)
            {
                JSON json = new JSON();
                if (table_type != null)
                {
                    json["type"] = table_type;
                }
                json["limit"] = limit;
                json["page"] = page;
                this.m_cbQueueTablesList.Enqueue(callback);
                m_arkclient.SendCmd("table", "tables", json, _onTablesList);
            }
        }

        /// <summary>
        /// Builds a TableInfo array from the "tables" field of the reply; the error and exception
        /// cases mirror _onConnectInfo.
        /// </summary>
        protected virtual void _onTablesList(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule connModule, JSON extraLocalData)
        {
            CallBackSocketTablesList callback = this.m_cbQueueTablesList.Dequeue();
            try
            {
                if (status == ArkClient.ResultStatus.OK)
                {
                    int stat = arkData.ToInt("status");
                    if (stat != 0)
                    {
                        callback(this, arkData, stat, null, arkData.ToString("msg"));
                    }
                    else
                    {
                        List<TableInfo> tables = new List<TableInfo>();
                        // Each entry is a list [url, players, optional surl]. For example,
                        // "hostA:7000/t42" gives ip "hostA", port 7000 and tableID "t42".
                        foreach (object itemObj in (arkData.fields["tables"] as System.Collections.IEnumerable))
                        {
                            List<object> item = (List<object>)itemObj;
                            TableInfo table = new TableInfo();
                            table.url = (string)item[0];
                            // players goes through ToString, so any numeric type produced by the
                            // JSON parser is accepted.
                            table.players = int.Parse(item[1].ToString());
                            string[] table_ip_tableID = table.url.Split(':');
                            string[] port_tableID = table_ip_tableID[1].Split('/');
                            table.ip = table_ip_tableID[0];
                            table.port = int.Parse(port_tableID[0]);
                            // sip and sport are filled only when a third element is present;
                            // otherwise they keep their defaults of null and 0.
                            if (item.Count > 2)
                            {
                                table.surl = (string)item[2];
                                string[] sip_sport = table.surl.Split(':');
                                table.sip = sip_sport[0];
                                table.sport = int.Parse(sip_sport[1]);
                            }
                            table.tableID = port_tableID[1];
                            tables.Add(table);
                        }
                        // On success msg is left at its default of null.
                        callback(this, arkData, stat, tables.ToArray());
                    }
                }
                else
                {
                    callback(this, arkData, (int)status, null, null);
                }
            }
            catch (System.Exception e)
            {
                ArkDebug.LogError("ArkClientSample._onTablesList:" + e.ToString());
                callback(this, arkData, -1, null, e.ToString());
            }
        }

        /// <summary>
        /// Looks up one table by id through ArkClient; it throws and handles a null callback the
        /// same way as getConnectInfo.
        /// </summary>
        public virtual void getTableInfo(CallBackSocketConnectInfo callback, string table_id)
        {
            if (m_arkclient == null || m_arkclient.ArkToken.Length == 0)
            {
                throw new Exception("arkclient is null or not authed");
            }
            if (callback != null)
            {
                JSON json = new JSON();
                json["id"] = table_id;
                this.m_cbQueueTableInfo.Enqueue(callback);
                m_arkclient.SendCmd("table", "table", json, _onTableInfo);
            }
        }

        /// <summary>
        /// Parses "url" like _onConnectInfo but ignores "surl", so the callback's secure host and
        /// port stay at null and 0.
        /// </summary>
        protected virtual void _onTableInfo(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule connModule, JSON extraLocalData)
        {
            CallBackSocketConnectInfo callback = this.m_cbQueueTableInfo.Dequeue();
            try
            {
                if (status == ArkClient.ResultStatus.OK)
                {
                    int stat = arkData.ToInt("status");
                    if (arkData.ToInt("status") != 0)
                    {
                        callback(this, arkData, stat, null, 0, arkData.ToString("msg"));
                    }
                    else
                    {
                        string url = arkData.ToString("url");
                        string[] table_ip_port = url.Split(':');
                        int port = int.Parse(table_ip_port[1]);
                        callback(this, arkData, stat, table_ip_port[0], port);
                    }
                }
                else
                {
                    callback(this, arkData, (int)status, null, 0, null);
                }
            }
            catch (System.Exception e)
            {
                ArkDebug.LogError("ArkSocketClient.onConnectInfo:" + e.ToString());
                callback(this, arkData, -1, null, 0, e.ToString());
            }
        }
        /// <summary>
        /// Callback of the fast-join lookup. A non-zero status ends the join with a null client;
        /// otherwise it dials the reported endpoint, or its mapped replacement, with _onConnectOpen
        /// as the open handler.
        /// </summary>
        protected virtual void _onConnectInfo_Fast(ArkSocketClient client, JSON json, int status, string ip = null, int port = 0, string msg = null, string wssip = null, int wssport = 0)
        {
            try
            {
                if (status != 0)
                {
                    if (m_cbTableFastJoinConnected != null)
                    {
                        if (json != null)
                        {
                            // The failure code is written into the JSON so that the caller, who
                            // gets a null client, can still read it.
                            json["cmd_status"] = status;
                        }
                        m_cbTableFastJoinConnected(null, json);
                    }
                }
                else
                {
                    //联机局部测试管理
                    bool bConvetsLocal = false;
                    IPEndPoint localIP=null;
                    if(m_dictIPMap!=null)
                    {
                        // The key is built from the reported address; IPAddress.Parse throws on a
                        // host name, and the catch then reports the join as failed.
                        IPEndPoint lanIP = new IPEndPoint(IPAddress.Parse(ip),port);
                        if( m_dictIPMap.TryGetValue(lanIP, out localIP))
                        {
                            bConvetsLocal = true;
                        }
                    }

                    if(bConvetsLocal)
                    {
                        // Only the plain endpoint is remapped; the secure pair is passed through
                        // unchanged.
                        tryConnect(localIP.Address.ToString(), localIP.Port, _onConnectOpen, m_cbTableFastJoinMsg, m_cbTableFastJoinClose, wssip, wssport);
                    }
                    else
                    {
                        tryConnect(ip, port, _onConnectOpen, m_cbTableFastJoinMsg, m_cbTableFastJoinClose, wssip, wssport);
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("ArkSocketClient._onConnectInfo_Fast:" + e.ToString());
                // Exceptions end the join with a null client and whatever JSON the lookup
                // returned.
                if (m_cbTableFastJoinConnected != null)
                {
                    m_cbTableFastJoinConnected(null, json);
                }
            }
        }
        /// <summary>
        /// A null client means the connect or the auth failed; otherwise the join moves on to
        /// request any table.
        /// </summary>
        protected virtual void _onConnectOpen(ArkSocketClient client)
        {
            if (client == null)
            {
                if (m_cbTableFastJoinConnected != null)
                {
                    m_cbTableFastJoinConnected(null, null);
                }
            }
            else
            {
                client.tableAny(_onTableAny, this.m_table_type,this.m_exdata);
            }
        }
        /// <summary>
        /// Ends the join: the client goes to the caller only when the command succeeded and
        /// data.status is 0, and every failure also closes the socket.
        /// </summary>
        protected virtual void _onTableAny(ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS)
        {
            try
            {
                if (client == null || errorCode != 0)
                {
                    if (m_cbTableFastJoinConnected != null)
                    {
                        m_cbTableFastJoinConnected(null, json);
                    }
                    // closeSocket sets m_isClosed, so this instance cannot reconnect after a
                    // failed join.
                    this.closeSocket();
                }
                else
                {
                     // The table server's own result sits in data.status, separate from the
                     // transport errorCode.
                     JSON ret_data = json.ToJSON("data");
                    if (ret_data.ToInt("status") != 0)
                    {
                        //error
                        if (m_cbTableFastJoinConnected != null)
                        {
                            m_cbTableFastJoinConnected(null, json);
                        }
                        this.closeSocket();
                    }
                    else
                    {
                        if (m_cbTableFastJoinConnected != null)
                        {
                            m_cbTableFastJoinConnected(this, json);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                ArkDebug.LogError("ArkSocketClient.onConnectInfo:" + e.ToString());
                if (m_cbTableFastJoinConnected != null)
                {
                    m_cbTableFastJoinConnected(null, json);
                }
            }
        }

		/// <summary>
		/// Opens the connection and starts the coroutines. The outcome arrives later through
		/// onOpen: this client after a successful auth, or null on any failure.
		/// </summary>
		public virtual void tryConnect(string ip, int port, CallBackSocketEvent onOpen, CallBackSocketData onMsg, CallBackSocketEvent onClose = null,string wssip = null,int wssport = 0)
        {
            // A second call while a socket exists, or any call after closeSocket, only reports
            // onOpen(null) and leaves the current state alone.
            if (m_socketClient != null || m_isClosed)
            {
                if (onOpen != null)
                {
                    onOpen(null);
                }
                return;
            }
            try
            {
                // Both credentials are needed for the later auth command; the exception lands in
                // the catch below, which reports onOpen(null).
                if (m_arkclient.ArkId == null || m_arkclient.ArkId.Length == 0 ||
                    m_arkclient.ArkToken == null || m_arkclient.ArkToken.Length == 0)
                {
                    throw new Exception("ArkId or ArkToken is empty");
                }

                m_ip = ip;
                m_port = port;
                m_cbOnMsg = onMsg;
                m_cbOnOpen = onOpen;
                m_cbOnClose = onClose;
                // TLS is chosen by whether GameUrl starts with "https", compared
                // case-insensitively, and the same flag is passed to SocketClient.
                bool bGameUrlSSL = m_arkclient.GameUrl.ToLower().StartsWith("https");
                // The secure endpoint is used only in WebSocket mode, with an https GameUrl, and
                // when a wssip was supplied.
                if (m_bIsWebSocket && bGameUrlSSL && wssip!=null)
                {
                    m_ip = wssip;
                    m_port = wssport;
                }

                // Set before SocketClient is created so the coroutines started below wait for
                // _onOpen or _onClose.
                m_isWaitOpen = true;
                ArkDebug.Log("ArkSocketClient tryConnect:" + m_ip + ":" + m_port);
                m_socketClient = new SocketClient(m_ip, m_port, _onOpen, _onMsg, _onClose, m_bufferSize, m_bIsWebSocket, bGameUrlSSL,m_iConnectTimeoutMS,m_pVersion,m_bIsSocketNoDelay);
                // mainProcess only runs in raw-socket mode, since only that mode queues events for
                // it.
                if (!m_bIsWebSocket)
                {
                    ArkUtility.StartAsync(mainProcess());
                }
                ArkUtility.StartAsync(sendProcess());
                if (m_alivetimeout > 0)
                {
                    ArkUtility.StartAsync(aliveProcess());
                }

            }
            catch (System.Exception)
            {
                // The caller learns of the failure first, then the stored callbacks and the socket
                // reference are cleared.
                if (onOpen != null)
                {
                    onOpen(null);
                }
                m_socketClient = null;
                m_cbOnMsg = null;
                m_cbOnOpen = null;
                m_cbOnClose = null;
            }
        }

        /// <summary>
        /// Fallback close notice after closeSocket: after m_iConnectTimeoutMS (for example 3000
        /// gives 3.0 s) it fires onClose if no other path has fired it yet.
        /// </summary>
        protected virtual IEnumerator _WaitCloseTimeout()
        {
            yield return new WaitForSeconds(m_iConnectTimeoutMS / 1000.0f);
            try
            {
                CallBackSocketEvent cb = m_cbOnClose;
                m_cbOnClose = null;
                if (cb != null)
                {
                    cb(this);
                }
            }
            catch (System.Exception e)
            {
                ArkDebug.LogError(e.ToString());
            }
            yield break;
        }

        /// <summary>
        /// Keep-alive loop. It waits for the open to resolve, then sends "alive" until the socket
        /// goes away or closeSocket runs.
        /// </summary>
        protected virtual IEnumerator aliveProcess()
		{
            while (m_isWaitOpen)
            {
                yield return null;
            }

			while (m_socketClient != null && m_socketClient.isConnected && !m_isClosed)
            {
                float alivetimeout = m_alivetimeout;
                // For example, m_alivetimeout 3000 gives a wait of 3000 / 1000 × 0.9 = 2.7 s
                // between sends.
                alivetimeout = (float)(alivetimeout / 1000.0 * 0.9);
				yield return new WaitForSeconds(alivetimeout);
				// "alive" carries no callback, so it creates no entry in m_cmdCallback; sendCmd
				// drops it silently when not connected.
				sendCmd("alive");
			}
			yield break;
		}

        /// <summary>
        /// Reply-timeout watcher. While connected it fails requests that have waited too long;
        /// after the connection ends it fails every request still waiting.
        /// </summary>
        protected virtual IEnumerator sendProcess()
        {
            while (m_isWaitOpen)
            {
                yield return null;
            }
            // One extra frame before the first check.
            yield return null;
            List<string> keys = null;
            while (m_socketClient != null && m_socketClient.isConnected)
            {
                int queueCount = 0;
                try
                {
                    // Any exception while reading the map is ignored, and the count is read again
                    // on the next pass.
                    queueCount = m_cmdCallback.Count;
                }
                catch (System.Exception) { }
                while (queueCount > 0)
                {
                    try
                    {
                        // Iterates over a copy of the keys so _onMsg can remove entries while this
                        // loop yields between keys.
                        keys = new List<string>(m_cmdCallback.Keys);
                    }
                    catch (System.Exception) { }
                    if (keys != null)
                    {
                        foreach (string cmd_key in keys)
                        {
                            RequestData sending_data = null;
                            if (m_cmdCallback.ContainsKey(cmd_key) && m_cmdCallback.TryGetValue(cmd_key, out sending_data))
                            {
                                DateTime now = DateTime.Now;
                                if (sending_data != null && m_timeout > 0 )
                                {
                                    // For example, with m_timeout 3000 a request checked 3200 ms
                                    // after sending gets callback(null, -1, request, 3200).
                                    // Clearing m_isWaiting stops a second firing, and a late reply
                                    // then skips the per-request callback.
                                    if ((now - sending_data.m_time).TotalMilliseconds >= m_timeout && sending_data.m_isWaiting)
                                    {
                                        sending_data.m_isWaiting = false;
                                        sending_data.m_callback(this, null, -1, sending_data.m_json, (now - sending_data.m_time).TotalMilliseconds);
                                    }
                                }
                            }
                            // Checks one key per frame, so a large backlog is spread over many
                            // frames.
                            yield return null;
                        }
                    }
                    try
                    {
                        queueCount = m_cmdCallback.Count;
                    }
                    catch (System.Exception) { }
                }
                yield return null;
            }
            // The connection has ended: every request still waiting fails with -1, whatever
            // m_timeout is.
            keys = null;
            try
            {
                keys = new List<string>(m_cmdCallback.Keys);
            }
            catch (System.Exception) { }
            if (keys != null)
            {
                foreach (string cmd_key in keys)
                {
                    RequestData sending_data = null;
                    if (m_cmdCallback.ContainsKey(cmd_key) && m_cmdCallback.TryGetValue(cmd_key, out sending_data))
                    {
                        DateTime now = DateTime.Now;
                        if (sending_data != null && sending_data.m_isWaiting)
                        {
                            sending_data.m_isWaiting = false;
                            sending_data.m_callback(this, null, -1, sending_data.m_json, (now - sending_data.m_time).TotalMilliseconds);
                        }
                    }
                    yield return null;
                }
            }
            yield return null;
        }

        /// <summary>
        /// Raw-socket event pump. It runs user callbacks from this coroutine, one queued event per
        /// frame, and when the connection ends it reports either a connect timeout or a close.
        /// </summary>
        protected virtual IEnumerator mainProcess()
        {
            while (m_isWaitOpen)
            {
                yield return null;
            }
            ArkDebug.Log("m_isWaitOpen:" + m_isWaitOpen + ", m_socketClient!=null:" + (m_socketClient != null) + ", m_socketClient.isConnected:" + (m_socketClient != null && m_socketClient.isConnected));
            yield return null;
            while (m_socketClient != null && m_socketClient.isConnected)
            {
                int queueCount = 0;
                try
                {
                    queueCount = m_eventQueue.Count;
                }
                catch (System.Exception) { }
                // The inner loop drains the queue without re-checking the socket, so events queued
                // before the close are still handled.
                while (queueCount > 0)
                {
                    SocketEvent eventItem = null;
                    try
                    {
                        eventItem = m_eventQueue.Dequeue();
                    }
                    catch (System.Exception) { }
                    if (eventItem != null)
                    {
                        switch (eventItem.m_type)
                        {
                            // The matched request's callback runs first, and only when the reply
                            // found a request still waiting; then the general onMsg gets the same
                            // parsed JSON.
                            case SocketEventType.msg:
                                try
                                {
                                    CallBackSocketData cbOnMsg = m_cbOnMsg;
                                    RequestData reqData = eventItem.m_reqData;
                                    if (reqData != null)
                                    {
                                        reqData.m_callback(this, eventItem.m_respJson, 0, reqData.m_json, eventItem.m_costTimeMS);
                                    }
                                    if (cbOnMsg != null)
                                    {
                                        cbOnMsg(this, eventItem.m_respJson);
                                    }
                                }
                                catch (System.Exception e)
                                {

                                    ArkDebug.LogError(eventItem.m_data + " " + e.ToString());
                                }
                                break;
                            case SocketEventType.error:
                                // Messages that failed to decode in _onMsg are only logged.
                                ArkDebug.LogError(eventItem.m_data);
                                break;
                            case SocketEventType.open:
                                /*use auth*/
                                yield return new WaitForSeconds(0.1f);
                                // After a 0.1 s pause, a dropped link reports onOpen(null) and
                                // closes; otherwise the credentials go out as an "auth" command
                                // whose reply reaches _callback_onAuth.
                                try
                                {
                                    if (!m_socketClient.isConnected)
                                    {
                                        CallBackSocketEvent tmpOnOpen = m_cbOnOpen;
                                        m_cbOnOpen = null;
                                        if (tmpOnOpen != null)
                                        {
                                            tmpOnOpen(null);
                                        }
                                        this.closeSocket();
                                    }
                                    else
                                    {
                                        JSON json = new JSON();
                                        json["ark_id"] = m_arkclient.ArkId;
                                        json["ark_token"] = m_arkclient.ArkToken;
                                        this.sendCmd("auth", json, null, _callback_onAuth);
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    ArkDebug.LogError(e.ToString());
                                    CallBackSocketEvent tmpOnOpen = m_cbOnOpen;
                                    m_cbOnOpen = null;
                                    if (tmpOnOpen != null)
                                    {
                                        tmpOnOpen(null);
                                    }
                                    this.closeSocket();
                                }
                                break;
                            // A null payload means the auth command itself failed, by timeout or
                            // by not being connected. Otherwise it is the serialized reply, and
                            // only data.status 0 reports onOpen(this).
                            case SocketEventType.auth:
                                try
                                {
                                    if (eventItem.m_data == null)
                                    {
                                        CallBackSocketEvent tmpOnOpen = m_cbOnOpen;
                                        m_cbOnOpen = null;
                                        if (tmpOnOpen != null)
                                        {
                                            tmpOnOpen(null);
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            JSON eventJson = new JSON();
                                            eventJson.serialized = eventItem.m_data;
                                            JSON retData = eventJson.ToJSON("data");
                                            ArkDebug.Log("event open:" + retData.serialized);
                                            if (retData.ToInt("status") != 0)
                                            {
                                                ArkDebug.Log("event open failed:" + retData.ToInt("status"));
                                                CallBackSocketEvent tmpOnOpen = m_cbOnOpen;
                                                m_cbOnOpen = null;
                                                if (tmpOnOpen != null)
                                                {
                                                    tmpOnOpen(null);
                                                }
                                            }
                                            else
                                            {
                                                CallBackSocketEvent tmpOnOpen = m_cbOnOpen;
                                                m_cbOnOpen = null;
                                                if (tmpOnOpen != null)
                                                {
                                                    tmpOnOpen(this);
                                                }
                                            }
                                        }
                                        catch (System.Exception e)
                                        {
                                            ArkDebug.LogError(e.ToString());
                                            CallBackSocketEvent tmpOnOpen = m_cbOnOpen;
                                            m_cbOnOpen = null;
                                            if (tmpOnOpen != null)
                                            {
                                                tmpOnOpen(null);
                                            }
                                        }
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    ArkDebug.LogError(e.ToString());
                                }
                                break;
                            // Close events reached here fire onClose; the exit path below cannot
                            // fire it again because the field is already null.
                            case SocketEventType.close:
                                try
                                {
                                    CallBackSocketEvent cbOnClose = m_cbOnClose;
                                    m_cbOnClose = null;
                                    if (cbOnClose != null)
                                    {
                                        cbOnClose(this);
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    ArkDebug.LogError(e.ToString());
                                }
                                break;
                        }
                    }
                    yield return null;
                    try
                    {
                        queueCount = m_eventQueue.Count;
                    }
                    catch (System.Exception) { }
                }
                yield return null;
            }
            // Pending events are dropped. A connect timeout then counts as a failed open, and
            // anything else counts as a close.
            m_eventQueue.Clear();
            try
            {
                if (m_bConnectTimeout)
                {
                    CallBackSocketEvent tmpOnOpen = m_cbOnOpen;
                    m_cbOnOpen = null;
                    if (tmpOnOpen != null)
                    {
                        tmpOnOpen(null);
                    }
                }
                else
                {
                    CallBackSocketEvent cbOnClose = m_cbOnClose;
                    m_cbOnClose = null;
                    if (cbOnClose != null)
                    {
                        cbOnClose(this);
                    }
                }
            }
            catch (System.Exception e)
            {
                ArkDebug.LogError(e.ToString());
            }
            ArkDebug.Log("ArkSocketClient::mainProcess end");
            yield break;
        }

        /// <summary>
        /// Marks the open as resolved. WebSocket mode runs the auth step at once, with the same
        /// logic as the open event in mainProcess but without the 0.1 s pause; raw mode queues it.
        /// </summary>
        protected virtual void _onOpen()
        {
            m_isWaitOpen = false;
            if (m_bIsWebSocket)
            {
                try
                {
                    if (!m_socketClient.isConnected)
                    {
                        CallBackSocketEvent tmpOnOpen = m_cbOnOpen;
                        m_cbOnOpen = null;
                        if (tmpOnOpen != null)
                        {
                            tmpOnOpen(null);
                        }
                        this.closeSocket();
                    }
                    else
                    {
                        JSON json = new JSON();
                        json["ark_id"] = m_arkclient.ArkId;
                        json["ark_token"] = m_arkclient.ArkToken;
                        this.sendCmd("auth", json, null, _callback_onAuth);
                    }
                }
                catch (System.Exception e)
                {
                    ArkDebug.LogError(e.ToString());
                    CallBackSocketEvent tmpOnOpen = m_cbOnOpen;
                    m_cbOnOpen = null;
                    if (tmpOnOpen != null)
                    {
                        tmpOnOpen(null);
                    }
                    this.closeSocket();
                }
            }
            else
            {
                m_eventQueue.Enqueue(new SocketEvent(SocketEventType.open));
            }
        }

        /// <summary>
        /// Reply handler of the auth command. WebSocket mode resolves onOpen here; raw mode
        /// forwards the result to mainProcess as an auth event.
        /// </summary>
        protected virtual void _callback_onAuth(ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS)
        {
            if (errorCode != 0)
            {
                if (m_bIsWebSocket)
                {
                    ArkDebug.LogError("_callback_onAuth Failed");
                    CallBackSocketEvent tmpOnOpen = m_cbOnOpen;
                    m_cbOnOpen = null;
                    if (tmpOnOpen != null)
                    {
                        tmpOnOpen(null);
                    }
                }
                else
                {
                    // An auth event with no payload tells mainProcess that the auth failed.
                    m_eventQueue.Enqueue(new SocketEvent(SocketEventType.auth));
                }
            }
            else
            {
                if (m_bIsWebSocket)
                {
                    ArkDebug.Log("_callback_onAuth:" + json.serialized);
                    try
                    {
                        JSON retData = json.ToJSON("data");
                        if (retData.ToInt("status") != 0)
                        {
                            ArkDebug.Log("event open failed:" + retData.ToInt("status"));
                            CallBackSocketEvent tmpOnOpen = m_cbOnOpen;
                            m_cbOnOpen = null;
                            if (tmpOnOpen != null)
                            {
                                tmpOnOpen(null);
                            }
                        }
                        else
                        {
                            CallBackSocketEvent tmpOnOpen = m_cbOnOpen;
                            m_cbOnOpen = null;
                            if (tmpOnOpen != null)
                            {
                                tmpOnOpen(this);
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        ArkDebug.LogError(e.ToString());
                        CallBackSocketEvent tmpOnOpen = m_cbOnOpen;
                        m_cbOnOpen = null;
                        if (tmpOnOpen != null)
                        {
                            tmpOnOpen(null);
                        }
                    }
                }
                else
                { 
                    // The serialized reply is carried in the event so mainProcess can check
                    // data.status.
                    m_eventQueue.Enqueue(new SocketEvent(SocketEventType.auth, json.serialized));
                }
            }
        }

		/// <summary>
		/// Incoming message handler. It decodes the body by protocol version, matches any pending
		/// request, and then either invokes callbacks (WebSocket) or queues a msg event (raw).
		/// </summary>
		protected virtual void _onMsg(string body)
        {
            // The timestamp is taken before decoding, so the reported cost does not include the
            // decoding time.
            System.DateTime x = System.DateTime.Now;
            if (m_pVersion == SocketProtocalVersion.ver2)
            {
                body = body.Trim();
            }            
            else
            {
                // v1 bodies have NUL characters removed before trimming; ver2 bodies are only
                // trimmed.
                body = body.Replace("\0", string.Empty).Trim();
            }
           
            if (body.Length > 0)
            {
                try
                {
                    JSON json;
                    if(m_pVersion == SocketProtocalVersion.ver2)
                    {
                        json = ArkSocketClient.string2json(body);
                    }
                    else
                    {
                        json = ArkSocketClient.decode(body);
                    }
                    
                    string ret = json.ToString("ret");
                    string sn = json.ToString("sn");
                    RequestData reqData = null;
                    double costTimeMS = 0;
                    // For example, a reply with ret "auth" and sn 123 looks up "auth_123", which
                    // is the key sendCmd stored when the sent cmd was "auth".
                    if (ret.Length > 0 && sn.Length > 0 && m_cmdCallback.TryGetValue(ret+"_"+sn, out reqData))
                    {
                        bool wasWaiting = reqData.m_isWaiting;
                        reqData.m_isWaiting = false;
                        try
                        {
                            m_cmdCallback.Remove(ret + "_" + sn);
                        }
                        catch (System.Exception) { }
                        costTimeMS = (x - reqData.m_time).TotalMilliseconds;
                        // A reply that arrives after its timeout still removes the entry, but its
                        // per-request callback is not run a second time.
                        if (!wasWaiting)
                        {
                            reqData = null;
                        }

                        // WebSocket mode runs the request callback here; raw mode passes reqData
                        // in the msg event instead.
                        if (m_bIsWebSocket && reqData != null)
                        {
                            reqData.m_callback(this, json, 0, reqData.m_json, costTimeMS);
                        }
                    }
                    // The general message callback sees every decoded message, including replies
                    // to commands such as auth and any.
                    if (m_bIsWebSocket)
                    {
                        try
                        {
                            CallBackSocketData cbOnMsg = m_cbOnMsg;
                            if (cbOnMsg != null)
                            {
                                cbOnMsg(this, json);
                            }
                        }
                        catch (System.Exception e)
                        {
                            ArkDebug.LogError(body + " \n " + e.Message + " \n " + e.StackTrace);
                        }
                    }
                    else
                    {
                        m_eventQueue.Enqueue(new SocketEvent(SocketEventType.msg, body, reqData, json, costTimeMS));
                    }

                }
                catch (System.Exception e)
                {
                    if (m_bIsWebSocket)
                    {
                        ArkDebug.LogError(body + " \n " + e.Message + " \n " + e.StackTrace);
                    }
                    else
                    {
                        // Decode failures become error events, which mainProcess only logs.
                        m_eventQueue.Enqueue(new SocketEvent(SocketEventType.error, e.Message + " \n " + e.StackTrace));
                    }
                }
            }
        }

        /// <summary>
        /// Connection-ended handler. It records whether the end was a connect timeout, drops the
        /// socket reference, and reports the close directly (WebSocket) or through the event queue
        /// (raw).
        /// </summary>
        protected virtual void _onClose()
        {
            m_isWaitOpen = false;
            if (m_socketClient != null)
            {
                m_bConnectTimeout = m_socketClient.isConnectTimeout;
            }
            // Clearing the reference ends the loops of sendProcess, mainProcess and aliveProcess.
            m_socketClient = null;
            if (m_bIsWebSocket)
            {
                try
                {
                    CallBackSocketEvent cbOnClose = m_cbOnClose;
                    m_cbOnClose = null;
                    if (cbOnClose != null)
                    {
                        cbOnClose(this);
                    }
                }
                catch (System.Exception e)
                {
                    ArkDebug.LogError(e.ToString());
                }
            }
            else
            {
                // mainProcess may clear this event on exit; because of the copy-and-null pattern,
                // onClose still fires only once.
                m_eventQueue.Enqueue(new SocketEvent(SocketEventType.close));
            }
        }

        public virtual SocketClient getSocketClient()
        {
            return m_socketClient;
        }

        /// <summary>
        /// Shuts the link down for good: m_isClosed blocks reconnects, and message delivery stops
        /// because m_cbOnMsg is cleared.
        /// </summary>
        public virtual void closeSocket()
        {
            m_isClosed = true;
            m_cbOnMsg = null;
            if (m_socketClient != null)
            {
                m_socketClient.closeSocket();
                m_socketClient = null;
            }

            // A still-pending onClose fires after the connect timeout unless another path fires it
            // first.
            if (m_cbOnClose != null)
            {
                ArkUtility.StartAsync(_WaitCloseTimeout());
            }
        }

        /// <summary>
        /// Sends nothing once closeSocket has run or when there is no socket.
        /// </summary>
        public virtual void sendMsg(string body)
        {
            if (m_socketClient != null && !m_isClosed)
            {
                m_socketClient.SendMessage(body);
            }
        }

        /// <summary>
        /// Encodes by protocol version; the closed check happens in sendMsg(string).
        /// </summary>
        public virtual void sendMsg(JSON json)
        {
            if (m_socketClient != null)
            {
                if (m_pVersion == SocketProtocalVersion.ver2)
                {
                    this.sendMsg(json2string(json));
                }
                else
                {
                    this.sendMsg(encode(json));
                }
                    
            }
        }


        /// <summary>
        /// Wraps a command in an envelope with cmd and optional data, sys and sn. With a callback
        /// the reply, a timeout (-1) or a disconnect (-1) is reported later; if the socket is not
        /// connected, the callback gets -2 at once.
        /// </summary>
        public virtual void sendCmd(string cmd, object data = null, string sysname = null, CallBackSocketWithError callback = null)
        {
            if (m_socketClient != null && m_socketClient.isConnected)
            {
                JSON send_json = new JSON();
                send_json["cmd"] = cmd;
                if (data != null)
                {
                    send_json["data"] = data;
                }
                if (sysname != null)
                {
                    send_json["sys"] = sysname;
                }
                if (callback != null)
                {
                    // A serial number is added only when a reply must be matched.
                    long sn = getSN();
                    send_json["sn"] = sn;
                    string cmd_key = cmd + "_" + sn;
                    RequestData reqData = new RequestData(cmd_key, send_json, callback);
                    // The request is registered before it is sent, so a reply that comes back at
                    // once can find it.
                    m_cmdCallback.Add(cmd_key, reqData);
                    if (m_pVersion == SocketProtocalVersion.ver2)
                    {
                        this.sendMsg(json2string(reqData.m_json));
                    }
                    else
                    {
                        this.sendMsg(encode(reqData.m_json));
                    }
                }
                else
                {
                    if (m_pVersion == SocketProtocalVersion.ver2)
                    {
                        this.sendMsg(json2string(send_json));
                    }
                    else
                    {
                        this.sendMsg(encode(send_json));
                    }
                }
            }
            else
            {
                //SocketClient has been closed
                if (callback != null)
                {
                    // The rebuilt envelope has no sn, because no request was registered.
                    var json = new JSON();
                    json["cmd"] = cmd;
                    if (data != null)
                    {
                        json["data"] = data;
                    }
                    if (sysname != null)
                    {
                        json["sys"] = sysname;
                    }
                    // -2 comes with a null reply and a cost of 0.
                    callback(this, null, -2, json, 0);
                }
            }
        }

        /// <summary>
        /// Answers a server command by echoing its serial number; sn 0 is left out. Nothing is
        /// registered, and nothing is sent after closeSocket.
        /// </summary>
        public virtual void sendRet(string cmd, object data = null, string sysname = null, long sn = 0)
        {
            if (m_socketClient != null)
            {
                JSON send_json = new JSON();
                send_json["cmd"] = cmd;
                if (data != null)
                {
                    send_json["data"] = data;
                }
                if (sysname != null)
                {
                    send_json["sys"] = sysname;
                }
                if (sn != 0)
                {
                    send_json["sn"] = sn;
                }
                if (m_pVersion == SocketProtocalVersion.ver2)
                {
                    this.sendMsg(json2string(send_json));
                }
                else
                {
                    this.sendMsg(encode(send_json));
                }
               
            }
        }

        //protocal v2 public method
        public static JSON string2json(string jsonStr)
        {
            // ver2 framing: the message body is the JSON text itself.
            return new JSON { serialized = jsonStr };
        }

        public static string json2string(JSON json)
        {
            return json.serialized;
        }

        //protocal v1 public method
        public static string base64Encode(string form)
        {
            // v1 framing: base64 of the UTF-8 bytes, so for example "{}" becomes "e30=".
            string result = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(form));
            return result;
        }

        public static string base64Decode(string body)
        {
            // Convert.FromBase64String throws FormatException on bad input; in _onMsg this becomes
            // an error event.
            string form = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(body));
            return form;
        }

        public static JSON decode(string body)
        {
            string json_body = base64Decode(body);
            JSON json = string2json(json_body);
            return json;
        }

        public static string encode(JSON json)
        {
            string json_body = json2string(json);
            string body = base64Encode(json_body);
            return body;
        }

        /// <summary>
        /// DateTime subtraction compares ticks without converting Kind, so the result counts
        /// milliseconds from the Unix epoch on whatever clock the given date uses.
        /// </summary>
        public static long ToUnixTime(DateTime date)
        {
            System.DateTime datetime1970 = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            return System.Convert.ToInt64((date - datetime1970).TotalMilliseconds);
        }

        /// <summary>
        /// Shared by all instances; it cycles through 1 to 1023 and then 0.
        /// </summary>
        protected static long SN_SEED = 0;
        public static long getSN()
        {
            // The sequence part wraps modulo 1024. With time 1000 ms, uid 5 and sequence 3, the
            // result is 1000 × 1048576 + 5 × 1024 + 3 = 1048581123.
            long sn_id = SN_SEED = (SN_SEED + 1) % 1024;
            int uid = 0;
            if (ARKCLIENT != null)
            {
                // A non-numeric ArkId leaves uid at 0.
                int.TryParse(ARKCLIENT.ArkId, out uid);
            }
            long sn = ToUnixTime(System.DateTime.Now) * 1024 * 1024 + uid * 1024 + sn_id;
            return sn;
        }
        /// <summary>
        /// A pending command: its key, the envelope that was sent, its callback and the send time
        /// used for timeouts and cost.
        /// </summary>
        public class RequestData
        {
            public string m_cmd_key;
            /// <summary>
            /// Cleared by a matching reply or by a timeout in sendProcess, whichever comes first.
            /// </summary>
            public bool m_isWaiting;
            public int m_retry;
            public JSON m_json;
            public CallBackSocketWithError m_callback;
            /// <summary>
            /// Set in the constructor, which sendCmd calls just before sending.
            /// </summary>
            public DateTime m_time;
            public RequestData(string cmd_key, JSON json, CallBackSocketWithError callback)
            {
                m_retry = 0;
                m_isWaiting = true;
                m_cmd_key = cmd_key;
                m_json = json;
                m_callback = callback;
                m_time = System.DateTime.Now;
            }
        }
        public enum SocketEventType
        {
            open,
            auth,
            msg,
            close,
            error,
        };
        /// <summary>
        /// A queued raw-socket event. For msg it carries the body, the matched request (null when
        /// none was waiting), the parsed JSON and the cost; for error, the text; for auth, the
        /// serialized reply or null.
        /// </summary>
        public class SocketEvent
        {
            public SocketEventType m_type;
            public string m_data;
            public RequestData m_reqData;
            public JSON m_respJson;
            public double m_costTimeMS;
            public SocketEvent(SocketEventType type, string data = null, RequestData reqData = null,JSON respJson = null, double costTimeMS = 0)
            {
                m_type = type;
                m_data = data;
                m_reqData = reqData;
                m_respJson = respJson;
                m_costTimeMS = costTimeMS;
            }
        }
        public delegate void CallBackSocketData(ArkSocketClient client, JSON json);
        /// <summary>
        /// status is 0 on success; otherwise it is the server's status, the ResultStatus value, or
        /// -1 after an exception.
        /// </summary>
        public delegate void CallBackSocketConnectInfo(ArkSocketClient client, JSON json, int status, string ip = null, int port = 0, string msg = null, string wssip = null, int wssport = 0);
        public delegate void CallBackSocketEvent(ArkSocketClient client);
        public struct TableInfo
        {
            public string url;
            public string ip;
            public int port;
            public string tableID;
            public string table_type;
            public int players;
            public string surl;
            public string sip;
            public int sport;
        };
        /// <summary>
        /// tables is set only when status is 0; msg carries the server or exception text on
        /// failure.
        /// </summary>
        public delegate void CallBackSocketTablesList(ArkSocketClient client, JSON json, int status, TableInfo[] tables = null, string msg = null);
        /// <summary>
        /// errorCode is 0 for a reply, -1 for a timeout or a disconnect while waiting, and -2 when
        /// sending was impossible; json is null in the error cases.
        /// </summary>
        public delegate void CallBackSocketWithError(ArkSocketClient client, JSON json, int errorCode, JSON cmd_json, double costTimeMS);
        /// <summary>
        /// Static and overwritten by each constructor, so getSN, which is static, can include the
        /// uid of the current ArkClient.
        /// </summary>
        protected static ArkClient ARKCLIENT = null;
	}
}
