using UnityEngine;

namespace QUAVATO
{
    /// <summary>One picture in each language, indexed by MultLang.LangType; the first stands in for a missing one.</summary>
    public class SetMultLangWithImage : MonoBehaviour
    {
        [SerializeField] private Sprite[] m_LangSprites;

        public Sprite GetMutLangSprite()
        {
            int _index = (int)MultLang.NowLangType;
            return _index >= 0 && _index < m_LangSprites.Length && m_LangSprites[_index] != null ? m_LangSprites[_index] : m_LangSprites[0];
        }
    }
}
