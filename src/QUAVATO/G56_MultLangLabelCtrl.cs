/*
 * Holds one UILabel per supported language and returns the one matching MultLang.NowLangType, so
 * callers write into the label laid out for the current language. A field left unassigned comes
 * back as null.
 */
using QUAVATO;
using UnityEngine;

namespace QUAVATO
{
    public class G56_MultLangLabelCtrl : MonoBehaviour
    {
        public UILabel m_En;
        public UILabel m_Zh_Hant;
        public UILabel m_Zh_Hans;
        public UILabel m_Es;
        public UILabel m_Ja;
        public UILabel m_Th;


        public UILabel GetMultLabel()
        {
            UILabel _targetLabel = null;
            switch (MultLang.NowLangType)
            {
                case MultLang.LangType.en:
                    _targetLabel = m_En;
                break;

                case MultLang.LangType.zh_Hant:
                    _targetLabel = m_Zh_Hant;
                break;

                case MultLang.LangType.zh_Hans:
                    _targetLabel = m_Zh_Hans;
                break;

                case MultLang.LangType.es:
                    _targetLabel = m_Es;
                break;

                case MultLang.LangType.ja:
                    _targetLabel = m_Ja;
                break;

                case MultLang.LangType.th:
                    _targetLabel = m_Th;
                break;

                // Any language without a case here falls back to the English label.
                default:
                    _targetLabel = m_En;
                break;
            }

            return _targetLabel;
        }

    	void Start()
        {
        }

    	void Update()
        {
        }
    }
}
