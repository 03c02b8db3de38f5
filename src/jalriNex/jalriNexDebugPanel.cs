/*
 * Debug pop-up that sets up the social socket by hand: Init clones NetCnct's ArkClient into
 * LobbyClient and initializes it, and EnterGame asks LobbyClient's PlayTogetherSystem to connect.
 * SetData ignores its data.
 */
using UnityEngine;
using LanlaRia;
using TorvoVel;

namespace jalriNex
{
    /// <summary>
    /// 內網Debug使用。
    /// </summary>
    public class jalriNexDebugPanel : PopUpMessageBaseData
    {

        public override void SetData(JSON jsonData)
        {
        }
        /// <summary>
        /// 連social socket。
        /// </summary>
        public void Init()
        {
            // Without an ArkClient, Init does nothing.
            if (NetCnct.Instance.ArkClient != null)
            {
                LobbyClient.Instance.ArkClone(NetCnct.Instance.ArkClient, string.Empty);
                LobbyClient.Instance.Init();
            }
        }
        /// <summary>
        /// 進多人遊戲。
        /// </summary>
        public void EnterGame()
        {
            LobbyClient.Instance.LobbySystems.PlayTogetherSystem.SocketConnect();
        }
    }
}
