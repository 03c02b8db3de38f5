/*
 * Loads the localized strings for the current game language and applies them to NGUI labels. Awake
 * publishes the component through the static Instance. Start picks the TextAsset whose array index
 * equals the numeric value of OceanKingGameData.MultLang and parses it into a JSON object. A
 * coroutine then translates each listed label. GetMultLangStr and SyncMultLang work only after
 * Start, since every lookup goes through the parsed JSON.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OceanKing;

namespace OceanKing
{
    public class OceanKingMultLang : MonoBehaviour {

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null before the first Awake and after
        /// this component is destroyed.
        /// </summary>
        private static OceanKingMultLang _Instance;
        public TextAsset[] m_MultLangTextAssetAry;
        private OC_MultLang m_MultLang;
        public bool Test;
        public string NowUseTextFileName;
        public TextAsset m_MultLangText;
        /// <summary>
        /// Labels translated by the AsyncMultLang coroutine; each label's current text is used as
        /// the lookup key.
        /// </summary>
        public List<UILabel> AsyncMultLangLabels;
        private JSON m_MultLangJson;
        public OC_MultLang TestMultLang;

        public static OceanKingMultLang Instance
        {
            get
            {
                return _Instance;
            }
        }
        public OC_MultLang GetMultLang
        {
            get
            {
                return m_MultLang;
            }
        }

        void Awake()
        {
            _Instance = this;
        }

        void Start()
        {
            m_MultLang = OceanKingGameData.MultLang;
            int nIdx = (int)m_MultLang;
            // An index past the array end or an empty slot leaves m_MultLangText as assigned in
            // the Inspector, and that file is parsed instead.
            if (nIdx < m_MultLangTextAssetAry.Length && m_MultLangTextAssetAry[nIdx] != null)
            {
                m_MultLangText = m_MultLangTextAssetAry[nIdx];
            }
            LoadTextToJson();
            if (AsyncMultLangLabels != null && AsyncMultLangLabels.Count > 0)
            {
                StartCoroutine("AsyncMultLang");
            }
        }

        void OnDestroy()
        {
            m_MultLangText = null;
            AsyncMultLangLabels.Clear();
            AsyncMultLangLabels = null;
            m_MultLangJson = null;
            _Instance = null;
        }

        private void LoadTextToJson()
        {
            if (m_MultLangText == null)
            {
                Debug.LogError("[OceanKingMultLang].LoadTextToJson m_MultLangText == null");
                m_MultLangJson = null;
                return;
            }

            if (m_MultLangJson == null)
            {
                m_MultLangJson = new JSON();
            }

            if (m_MultLangText != null && m_MultLangJson != null)
            {
                m_MultLangJson.serialized = m_MultLangText.text;
                if (m_MultLangJson == null)
                {
                    Debug.LogError("[OceanKingMultLang].LoadTextToJson m_MultLangJson == null");
                    return;
                }

                Debug.Log("[OceanKingMultLang].LoadTextToJson m_MultLangJson( " + m_MultLangJson.ToString() + " )", Debug.PrintLevel.all);
            }
        }

        public string GetString(string context)
        {
            // Precondition: LoadTextToJson must already have built m_MultLangJson, which happens
            // in Start.
            string result = m_MultLangJson.ToString(context);

            return result;
        }

        public void SyncMultLang(UILabel label)
        {
            // The label's existing text is the key and is overwritten with the translation, so a
            // second call on the same label looks up the translated text instead. An empty result
            // leaves both text and spacing unchanged.
            string Str = GetString(label.text);
            if (!string.IsNullOrEmpty(Str))
            {
                // English gets horizontal spacing 1, every other language 3.
                if (m_MultLang == OC_MultLang.English)
                {
                    label.spacingX = 1;
                }
                else
                {
                    label.spacingX = 3;
                }
                label.text = Str;
            }
        }

        public string GetMultLangStr(string key)
        {
            string resultStr = GetString(key);
            if (!string.IsNullOrEmpty(resultStr))
            {
                return resultStr;
            }

            return string.Empty;
        }

        private IEnumerator AsyncMultLang()
        {
            if (m_MultLangJson == null || AsyncMultLangLabels == null || AsyncMultLangLabels.Count == 0)
            {
                StopCoroutine("AsyncMultLang");
                yield break;
            }

            for (int i = 0; i < AsyncMultLangLabels.Count; ++i)
            {
                if (AsyncMultLangLabels[i] != null)
                {
                    SyncMultLang(AsyncMultLangLabels[i]);
                }
                // Waits for the end of the frame after each label, so ten labels are translated
                // over ten frames.
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
