/*
 * Wraps NetCnct.Instance.SendCmd in a delegate so commands can be sent through an instance of this
 * class. Send forwards the command, data, callback, level and delay, passing the callback before
 * the level to match the delegate's order.
 */
using Ark;
using UnityEngine;

namespace ScratchLottory
{
    /// <summary>
    /// 拆解DragonCmd 变为分离模块
    /// </summary>
    public class NetBase
    {
        public delegate void PlatformSendCmd(
            CMD cmdName, JSON cmdData, ArkClient.ArkCallback callback, CmdData.LEVEL lvl = CmdData.LEVEL.NOMRAL,
            float fDelayTime = 0);
        /// <summary>
        /// The delegate is bound to the NetCnct instance that exists when this object is created.
        /// </summary>
        PlatformSendCmd SendCmd = new PlatformSendCmd(NetCnct.Instance.SendCmd);

        #region
        public void Send(CMD Cmd,
                           JSON jsonData,
                           CmdData.LEVEL lvl,
                           ArkClient.ArkCallback callBackFun = null,
                           float fDelayTime = 0,
                           JSON extraJson = null
                          )
        {
            SendCmd(Cmd, jsonData, callBackFun, lvl, fDelayTime);
        }	

        #endregion
    }
}
