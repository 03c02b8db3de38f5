using System.Collections.Generic;
using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// The fish game's texts and flags in the game's language (LanguageCtrl). The static texts come
    /// from m_StaticStringTable, a JSON object {key: {"EN": ..., "CHT": ..., "CHS": ..., "JP": ...}};
    /// a key without text for the language falls back to English, then to the key itself. Flags are
    /// the sprites of m_FlagSprites named by country code.
    /// </summary>
    public class LanguageManager : MonoBehaviour
    {
        /// <summary>The order of the fish pop-up's button texts.</summary>
        public enum Language
        {
            CHT = 0,
            CHS = 1,
            English = 2,
        }

        public static LanguageManager Instance { get; private set; }

        public TextAsset m_StaticStringTable = null;
        public Sprite[] m_FlagSprites = new Sprite[0];

        private JSON m_Table = null;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>"CHT", "CHS", "JP" or "EN".</summary>
        public string GetLanguage()
        {
            switch (LanguageCtrl.Instance._LanguageType)
            {
                case LanguageCtrl.LanguageType.CHINESE_T: return "CHT";
                case LanguageCtrl.LanguageType.CHINESE_S: return "CHS";
                case LanguageCtrl.LanguageType.JP: return "JP";
                default: return "EN";
            }
        }

        /// <summary>Like GetLanguage, with the other languages the game has ("TH", "ID", "VN").</summary>
        public string GetLanguageMulti()
        {
            switch (LanguageCtrl.Instance._LanguageType)
            {
                case LanguageCtrl.LanguageType.TH: return "TH";
                case LanguageCtrl.LanguageType.ID: return "ID";
                case LanguageCtrl.LanguageType.VN: return "VN";
                default: return GetLanguage();
            }
        }

        public string GetStaticString(string sKey)
        {
            if (m_Table == null)
            {
                m_Table = new JSON();
                if (m_StaticStringTable != null)
                {
                    m_Table.serialized = m_StaticStringTable.text;
                }
            }
            if (string.IsNullOrEmpty(sKey) || !m_Table.fields.ContainsKey(sKey))
            {
                return sKey;
            }
            JSON texts = m_Table.ToJSON(sKey);
            string sText = texts.ToString(GetLanguageMulti());
            if (string.IsNullOrEmpty(sText))
            {
                sText = texts.ToString("EN");
            }
            return string.IsNullOrEmpty(sText) ? sKey : sText;
        }

        public Sprite GetFlagStrite(string sCountry)
        {
            foreach (Sprite flag in m_FlagSprites)
            {
                if (flag != null && string.Equals(flag.name, sCountry, System.StringComparison.OrdinalIgnoreCase))
                {
                    return flag;
                }
            }
            return null;
        }
    }
}
