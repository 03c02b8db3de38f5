/*
 * Specializes the table socket client for PK battles, so that its table requests carry a battle
 * id. tableAny sends a "pk" command on the "pktable" system. That command holds the table type,
 * the caller's exdata and that exdata's battle_id copied to the top level. getConnectInfo asks the
 * HTTP client for "pk" connection info, using the battle id held in the inherited m_exdata. The
 * remaining overrides pass their arguments straight to the base class.
 */
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using Lib;
namespace Ark
{
    public class FishPK_ArkSocketClient : ArkSocketClient
    {
        private string m_sBattleID = string.Empty;

        public FishPK_ArkSocketClient(ArkClient arkclient, int bufferSize = 1024, int timeoutMS = 3000, int aliveTimeoutMS = 0, bool isWebSocket = false, int iConnectTimeoutMS = 3000, SocketProtocalVersion iProtocalVersion = SocketProtocalVersion.ver1, Dictionary<IPEndPoint, IPEndPoint> dictIPMap = null, bool isSocketNoDelay = false)
            : base(arkclient, bufferSize, timeoutMS, aliveTimeoutMS, isWebSocket, iConnectTimeoutMS, iProtocalVersion, dictIPMap, isSocketNoDelay)
        {
        }

        public override void tableFastJoin(CallBackSocketData onConnected, CallBackSocketData onMsg, CallBackSocketEvent onClose, string table_type = null, JSON exdata = null)
        {
            base.tableFastJoin(onConnected, onMsg, onClose, table_type, exdata);
        }

        protected override void _onConnectInfo_Fast(ArkSocketClient client, JSON json, int status, string ip = null, int port = 0, string msg = null, string wssip = null, int wssport = 0)
        {
            base._onConnectInfo_Fast(client, json, status, ip, port, msg, wssip, wssport);
        }

        public override void tryConnect(string ip, int port, CallBackSocketEvent onOpen, CallBackSocketData onMsg, CallBackSocketEvent onClose = null, string wssip = null, int wssport = 0)
        {
            base.tryConnect(ip, port, onOpen, onMsg, onClose, wssip, wssport);
        }

        protected override void _onConnectOpen(ArkSocketClient client)
        {
            base._onConnectOpen(client);
        }

        public override void tableAny(CallBackSocketWithError callback, string table_type = null, JSON exdata = null)
        {
            JSON json = new JSON();
            if (table_type != null)
                json["type"] = table_type;
            if(exdata != null)
            {
                json["exdata"] = exdata;
                // battle_id is copied out of exdata to the top level as well, so the request
                // carries it in both places.
                json["battle_id"] = exdata["battle_id"];
            }
            sendCmd("pk", json, "pktable", callback);
        }

        public override void getConnectInfo(CallBackSocketConnectInfo callback, string ip_country = null)
        {
            // Requires a logged-in ArkClient: with no client or an empty token it throws before
            // anything is queued or sent.
            if (m_arkclient == null || m_arkclient.ArkToken.Length == 0) { throw new Exception("arkclient is null or not authed"); }
            if (callback != null)
            {
                // The callback is queued before the request goes out, so it is already waiting
                // when the reply reaches _onConnectInfo. A null callback sends nothing at all.
                m_cbQueueConnectInfo.Enqueue(callback);

                JSON json = new JSON();
                if (ip_country != null)
                {
                    json["ip_country"] = ip_country;
                }
                json["type"] = "pk";
                // Reads battle_id from the inherited m_exdata, so that field must already hold the
                // battle's exdata when this is called.
                json["battle_id"] = m_exdata["battle_id"];
                m_arkclient.SendCmd("pktable", "connect", json, _onConnectInfo);
            }
        }

        protected override void _onClose()
        {
            base._onClose();
        }
    }
}
