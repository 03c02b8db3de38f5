/*
 * Gives arena components a Send helper that forwards a command, its JSON data, level, callback and
 * delay to the connection's SendCmd, reordering the arguments to fit the delegate's signature.
 */
using UnityEngine;

namespace Arena
{
    public class ArenaBase : MonoBehaviour
    {
        /// <summary>
        /// Binds to NetCnct.Instance when the component is created, so that instance must already
        /// exist.
        /// </summary>
        PlatformSendCmd SendCmd = new PlatformSendCmd(NetCnct.Instance.SendCmd);
        public void Send(CMD Cmd, JSON jsonData, CmdData.LEVEL lvl, Ark.ArkClient.ArkCallback callBackFun = null, float fDelayTime = 0f, JSON extraJson = null)
        {
            SendCmd(Cmd, jsonData, callBackFun, lvl, fDelayTime);
        }

        public delegate void PlatformSendCmd(CMD cmdName, JSON cmdData, Ark.ArkClient.ArkCallback callback, CmdData.LEVEL lvl = CmdData.LEVEL.NOMRAL, float fDelayTime = 0f);
    }
}
