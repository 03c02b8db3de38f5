/*
 * A thin wrapper that forwards commands to NetCnct.Instance.SendCmd through a delegate captured
 * when the instance is created. Send reorders its arguments to match the delegate and does not
 * pass extraJson on.
 */
using UnityEngine;
using Ark;

namespace SolleZa
{
    public class NetBase
    {
        PlatformSendCmd SendCmd = new PlatformSendCmd(NetCnct.Instance.SendCmd);

        public void Send(CMD Cmd, JSON jsonData, CmdData.LEVEL lvl, ArkClient.ArkCallback callBackFun = null, float fDelayTime = 0, JSON extraJson = null)
        {
            this.SendCmd(Cmd, jsonData, callBackFun, lvl, fDelayTime);
        }

        public delegate void PlatformSendCmd(CMD cmdName, JSON cmdData, ArkClient.ArkCallback callback, CmdData.LEVEL lvl = CmdData.LEVEL.NOMRAL, float fDelayTime = 0f);
    }
}
