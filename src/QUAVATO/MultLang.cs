/*
 * Holds the current UI language as one process-wide static value and maps a language code string
 * onto it. Codes are matched exactly and case-sensitively. Both underscore and hyphen spellings
 * are accepted for the two Chinese variants, and any unrecognized code, null included, falls back
 * to English.
 */
using System.Collections.Generic;

namespace QUAVATO
{
    public static class MultLang
    {
        private static Dictionary<string, int> dez;

        public enum LangType
        {
            en,
            zh_Hant,
            ja,
            es,
            zh_Hans,
            th,
            id,
            vn,
            /// <summary>
            /// Marks the end of the list; SetNowLang never selects it.
            /// </summary>
            Max
        }
        /// <summary>
        /// English until SetNowLang is called.
        /// </summary>
        private static LangType m_Type = LangType.en;

        public static LangType NowLangType
        {
            get { return m_Type; }
        }

        public static void SetNowLang(string _lang)
        {
            switch (_lang)
            {
                case "en":
                    m_Type = LangType.en;
                    break;

                case "zh_Hant":
                case "zh-Hant":
                    m_Type = LangType.zh_Hant;
                    break;

                case "ja":
                    m_Type = LangType.ja;
                    break;

                case "es":
                    m_Type = LangType.es;
                    break;

                case "zh_Hans":
                case "zh-Hans":
                    m_Type = LangType.zh_Hans;
                    break;

                case "th":
                    m_Type = LangType.th; 
                    break;

                case "id":
                    m_Type = LangType.id;
                    break;

                case "vn":
                    m_Type = LangType.vn;
                    break;

                default:
                    m_Type = LangType.en;
                    break;
            }
        }



    }
}
