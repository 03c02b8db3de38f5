/*
 * Assigns one of five inspector atlases, chosen by the current language, to every listed sprite at
 * Start or whenever SetAtlas is called again.
 */
using UnityEngine;

// 這隻程式抓 multLang , lang 是當時語系目前是 default 的，可能會有別的語系漏掉
public class SetPicCustomAtlasMuitLang : MonoBehaviour {

    [SerializeField]
    private UIAtlas m_En_Atlas;

    [SerializeField]
    private UIAtlas m_Zht_Atlas;

    [SerializeField]
    private UIAtlas m_Zhs_Atlas;

    [SerializeField]
    private UIAtlas m_Ja_Atlas;

    [SerializeField]
    private UIAtlas m_Th_Atlas;

    [SerializeField]
    private UISprite[] m_UISpriteAry;

    void Start()
    {
        SetAtlas();
    }

    public void SetAtlas()
    {
        UIAtlas atlas = null;
        switch (MultLang.NowLangType)
        {
            case MultLang.LangType.en:
                atlas = m_En_Atlas;
                break;
            case MultLang.LangType.zh_Hant:
                atlas = m_Zht_Atlas;
                break;
            case MultLang.LangType.zh_Hans:
                atlas = m_Zhs_Atlas;
                break;
            case MultLang.LangType.JA:
                atlas = m_Ja_Atlas;
                break;
            case MultLang.LangType.TH:
                atlas = m_Th_Atlas;
                break;
            // Languages without a case here, such as ID and VN, leave atlas null, and that null is
            // still assigned to the sprites.
            default:
                break;
        }

        for (int i = 0; i < m_UISpriteAry.Length; ++i)
        {
            m_UISpriteAry[i].atlas = atlas;
            // Resizes each sprite to its native pixel size in the newly assigned atlas.
            m_UISpriteAry[i].MakePixelPerfect();
        }
    }
}
