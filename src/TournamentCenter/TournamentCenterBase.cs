/*
 * Gives tournament components a Send helper that forwards a command to NetCnct.Instance.SendCmd.
 * It goes through a delegate matching that method's signature and reorders the arguments so the
 * callback comes before the level.
 */
using UnityEngine;
using Ark;

namespace TournamentCenter
{
        public class TournamentCenterBase : MonoBehaviour
        {
                /// <summary>
                /// 傳送委派方法
                /// </summary>
                /// <param name="cmdName">CMD名稱</param>
                /// <param name="cmdData">送出JSON</param>
                /// <param name="callback">收回delegate</param>
                /// <param name="lvl">級別</param>
                /// <param name="fDelayTime">延遲時間</param>
                public delegate void PlatformSendCmd(CMD cmdName, JSON cmdData, ArkClient.ArkCallback callback, CmdData.LEVEL lvl = CmdData.LEVEL.NOMRAL, float fDelayTime = 0);

                /// <summary>
                /// Bound in the field initializer, so NetCnct.Instance must exist when this
                /// component is created.
                /// </summary>
                private PlatformSendCmd SendCmd = NetCnct.Instance.SendCmd;

                public void Send(CMD Cmd, JSON jsonData, CmdData.LEVEL lvl, ArkClient.ArkCallback callBackFun = null, float fDelayTime = 0, JSON extraJson = null)
                {
                        SendCmd(Cmd, jsonData, callBackFun, lvl, fDelayTime);
                }
        }
}
