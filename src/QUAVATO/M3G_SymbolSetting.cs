/*
 * Holds an inspector-filled table of symbol definitions, published as a static instance from
 * Awake, and looks entries up by ID.
 */
using UnityEngine;
using QUAVATO.GenericGameDataSet;

namespace QUAVATO
{
    public class M3G_SymbolSetting : MonoBehaviour
    {
        private static M3G_SymbolSetting m_Instance = null;
        /// <summary>
        /// Null until some instance has run Awake.
        /// </summary>
        public static M3G_SymbolSetting Instance { get { return m_Instance; } }

        [System.Serializable]
        public class SymbolSettingInfo
        {
            public M3G_SymbolType SymbolType;
            public int SymbolID;
            public int SymbolDepth;
            public Sprite SymbolSprite;

            public SymbolSettingInfo Clone()
            {
                // Shallow copy; the Sprite reference is shared.
                return new SymbolSettingInfo { SymbolType = SymbolType, SymbolID = SymbolID, SymbolDepth = SymbolDepth, SymbolSprite = SymbolSprite };
            }
        }

        [SerializeField] private SymbolSettingInfo[] m_ItemAry;

        /// <summary>
        /// Returns the first entry with a matching ID, or null. It returns the stored object
        /// itself, so a caller's changes alter the table.
        /// </summary>
        public SymbolSettingInfo CreateSymbolInfoByID(int _id)
        {
            SymbolSettingInfo tmpInfo = System.Array.Find(m_ItemAry, (info) => {
                return info.SymbolID == _id;
            });

            SymbolSettingInfo returnInfo = null;
            if (tmpInfo != null)
            {
                returnInfo = tmpInfo;
            }

            return returnInfo;
        }

        private void Awake()
        {
            m_Instance = this;
        }
    }
}
