/*
 * Level-up board that plays a language-specific appear clip on every enable and forwards two
 * animation events. AnimeEnd hides the board before notifying its listener.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G110_JpLevelUpBoardCtrl : MonoBehaviour
    {
        public System.Action Event_PlayLevelUpAnime;
        public System.Action Event_AnimeEnd;

        [SerializeField]
        private Animator m_Target;

        private void OnEnable()
        {
            switch (MultLang.NowLangType)
            {
                // Both Chinese variants share one clip, and any unlisted language falls through to
                // the English clip.
                case MultLang.LangType.zh_Hant:
                case MultLang.LangType.zh_Hans:
                    m_Target.Play("Appear_zh_Hant");
                    break;
                case MultLang.LangType.ja:
                    m_Target.Play("Appear_ja");
                    break;
                default:
                case MultLang.LangType.en:
                    m_Target.Play("Appear_en");
                    break;
            }
        }

        public void LevelUpTiming()
        {
            if (Event_PlayLevelUpAnime != null) Event_PlayLevelUpAnime.Invoke();
        }

        public void AnimeEnd()
        {
            gameObject.SetActive(false);
            if (Event_AnimeEnd != null) Event_AnimeEnd.Invoke();
        }
    }
}
