/*
 * Picks a Spine skin name for the current MultLang language and applies it to the target
 * SkeletonAnimation each time the object is enabled. The language maps to its own serialized skin
 * field, falling back to the English skin name when that field is null or empty. The chosen name
 * is stored as the initial skin, then the skeleton is reinitialized so it takes effect.
 */
using UnityEngine;
namespace QUAVATO
{
    public class SetSpineMultiLangSkin : MonoBehaviour
    {
        [SerializeField]
        Spine.Unity.SkeletonAnimation Target = null;
        [SerializeField]
        string Zh_HantSkinName = string.Empty;
        [SerializeField]
        string Zh_HansSkinName = string.Empty;
        [SerializeField]
        string JaSkinName = string.Empty;
        [SerializeField]
        string EnSkinName = string.Empty;
        [SerializeField]
        string VnSkinName = string.Empty;

        private void OnEnable()
        {
            MultLang.LangType nowLang = MultLang.NowLangType;

            // English is the default; a language case replaces it only when its own field is
            // non-empty, e.g. ja with JaSkinName "" keeps EnSkinName.
            string finalSkinName = EnSkinName;
            switch (nowLang)
            {
                case MultLang.LangType.zh_Hant:
                    {
                        if (Zh_HantSkinName != null && Zh_HantSkinName.Length > 0)
                        {
                            finalSkinName = Zh_HantSkinName;
                        }
                    }
                    break;
                case MultLang.LangType.zh_Hans:
                    {
                        if (Zh_HansSkinName != null && Zh_HansSkinName.Length > 0)
                        {
                            finalSkinName = Zh_HansSkinName;
                        }
                    }
                    break;
                case MultLang.LangType.ja:
                    {
                        if (JaSkinName != null && JaSkinName.Length > 0)
                        {
                            finalSkinName = JaSkinName;
                        }
                    }
                    break;
                case MultLang.LangType.vn:
                    {
                        if (VnSkinName != null && VnSkinName.Length > 0)
                        {
                            finalSkinName = VnSkinName;
                        }
                    }
                    break;
                // English and any language not listed here keep the English default set above.
                case MultLang.LangType.en:
                default:
                    {
                        // do noting
                    }
                    break;
            }

            // Set before Initialize, which reads initialSkinName; passing true rebuilds the
            // skeleton even if already initialized.
            Target.initialSkinName = finalSkinName;
            Target.Initialize(true);
        }


    }
}
