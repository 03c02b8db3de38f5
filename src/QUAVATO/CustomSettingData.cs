/*
 * Holds statically shared setting objects for coin particles, the game info panel and platform UI
 * depth, each created with its field defaults.
 */
using System;
using QUAVATO.SlotGameEx;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// 繼承 MonoBehaviour 的 Class，自行加上 [SerializeField] attribute 即可，
    /// 自訂 Class 或 struct 要轉到 Inspector 上面，需加上 [Serializable] attribute。
    /// </summary>
    public class CustomSettingData
    {
        /// <summary>
        /// Public static instances, so a value written anywhere is seen by every reader.
        /// </summary>
        public static CoinParticleSettingData s_CoinParticleSettingData = new CoinParticleSettingData();
        public static GameInfoSettingData s_GameInfoSettingData = new GameInfoSettingData();
        public static PlatformUIDepthSettingData s_PlatformUIDepthSettingData = new PlatformUIDepthSettingData();
    }

    public class CoinParticleSettingData
    {
        public Material m_Mat;
        public float m_fStartSizeMax = 0.4f;
    }

    public class GameInfoSettingData
    {
        public UIAtlas m_InfoUIAltas;
        public int m_iPanelDepth = 3000;
    }

    public class PlatformUIDepthSettingData
    {
        public QUAVATO.SlotGameEx.WinType m_TriggerWinTypeAbove;
        public int m_iDepth = -1;
    }
}
