/*
 * Declares a callback delegate that takes a command string and a data string, plus enumerations
 * for socket connection callbacks, item currencies, credit sources for shots and skills, and three
 * language choices.
 */
using UnityEngine;

namespace ArkSDK
{
    public delegate void ReceiveCallBack(string cmd, string data);
}

namespace ValriZo
{
    #region [ 原始功能 ] 
    /// <summary>
    /// None is -1, so the socket codes start at 0.
    /// </summary>
    public enum GameClientCallBack{
        None = -1,
        SOCKET_OPEN_ERROR = 0,
        SOCKET_OPEN_SUCCESS = 1,
        SOCKET_CLOSE_GAME = 2,
        SOCKET_CLOSE_CLIENT = 3,
        SOCKET_CLOSE_SERVER = 4,
        ECHO_SUCCESS = 5,
        ECHO_TIMEOUT_WARNING = 6,
    }

    public enum ItemType {
        Coin,
        Gem
    }
    public enum CreditType
    {
        None,
        shoot,
        lockShoot,
        SkillElectricGun,
        skDrillHit,
        skFireStormHit,
        skWind,
        blast,
        skMultiBomb,
        luckyCat,
        skSerialDrillHit
    }

    public enum OC_MultLang{
        EN = 0,
        ZH_HANT,
        ZH_HANS
    }

    #endregion
}
