/*
 * Gives PK tournament components a Send method that forwards a command to NetCnct.Instance.SendCmd
 * through a delegate.
 */
using Ark;
using UnityEngine;

namespace PKTournament
{
    public class PKTourBase : MonoBehaviour
    {
        public delegate void PlatformSendCmd(CMD cmdName, JSON cmdData, ArkClient.ArkCallback callback, CmdData.LEVEL lvl = CmdData.LEVEL.NOMRAL, float fDelayTime = 0f);

        /// <summary>
        /// Bound in a field initializer, so NetCnct.Instance must already exist when this component
        /// is constructed.
        /// </summary>
        private PlatformSendCmd SendCmd = NetCnct.Instance.SendCmd;

        public void Send(
            CMD Cmd, JSON jsonData, CmdData.LEVEL lvl,
            ArkClient.ArkCallback callBackFun = null, float fDelayTime = 0, JSON extraJson = null)
        {
            SendCmd(Cmd, jsonData, callBackFun, lvl, fDelayTime);
        }
    }
}
