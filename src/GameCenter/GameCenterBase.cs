/*
 * Forwards network commands to NetCnct's SendCmd, taking the level before the optional callback
 * and delay.
 */
using UnityEngine;

namespace GameCenter
{
    public class GameCenterBase : MonoBehaviour
    {
        public delegate void PlatformSendCmd(CMD cmdName, JSON cmdData, Ark.ArkClient.ArkCallback callback, CmdData.LEVEL lvl = CmdData.LEVEL.NOMRAL, float fDelayTime = 0);

        /// <summary>
        /// Bound when the component is constructed, so NetCnct.Instance must exist by then.
        /// </summary>
        PlatformSendCmd SendCmd = NetCnct.Instance.SendCmd;

        public void Send(CMD Cmd, JSON jsonData, CmdData.LEVEL lvl, Ark.ArkClient.ArkCallback callBackFun = null, float fDelayTime = 0, JSON extraJson = null)
        {
            // Arguments are reordered to match the delegate, with the level moved after the
            // callback.
            SendCmd(Cmd, jsonData, callBackFun, lvl, fDelayTime);
        }
    }
}
