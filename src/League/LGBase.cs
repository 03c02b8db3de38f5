/*
 * Component whose Send forwards a command, its JSON data, callback, level and delay to
 * NetCnct.Instance.SendCmd through a delegate, reordering the arguments to match.
 */
using UnityEngine;
using Ark;
using DG.Tweening;

namespace League
{
    public class LGBase : MonoBehaviour
    {
        public void Send(CMD Cmd, JSON jsonData, CmdData.LEVEL lvl, ArkClient.ArkCallback callBackFun = null, float fDelayTime = 0, JSON extraJson = null)
        {
            SendCmd(Cmd, jsonData, callBackFun, lvl, fDelayTime);
        }
        public delegate void PlatformSendCmd(CMD cmdName, JSON cmdData, ArkClient.ArkCallback callback, CmdData.LEVEL lvl = CmdData.LEVEL.NOMRAL, float fDelayTime = 0);

        /// <summary>
        /// Bound when the component is created, so NetCnct.Instance must already exist at that
        /// moment.
        /// </summary>
        PlatformSendCmd SendCmd = new PlatformSendCmd(NetCnct.Instance.SendCmd);
    }
}
