/*
 * At start, sets each configured UISprite to the sprite name for the current LanguageCtrl
 * language. It falls back to the English name when that language's entry is null or empty. Each
 * entry can also call MakePixelPerfectButNotScale on its sprite after the name is set.
 */
using UnityEngine;

public class ChangeSpriteNameByMultiLang : MonoBehaviour
{
    [System.Serializable]
    public struct UnitObj
    {
        public UISprite m_Sprite;
        public bool m_isNeedSnap;
        public string m_EN;
        public string m_CHT;
        public string m_CHS;
        public string m_JA;
        public string m_VN;
    }

    public UnitObj[] m_UnitObjAry;

	// Use this for initialization
	void Start ()
    {
	    if( m_UnitObjAry != null )
        {
            for(int i=0; i<m_UnitObjAry.Length; ++i)
            {
                if( m_UnitObjAry[i].m_Sprite != null )
                {
                    // Entries with a null sprite are skipped. This class sets the names only once,
                    // in Start.
                    m_UnitObjAry[i].m_Sprite.spriteName = GetSpriteName( m_UnitObjAry[i] );

                    if( m_UnitObjAry[i].m_isNeedSnap )
                        m_UnitObjAry[i].m_Sprite.MakePixelPerfectButNotScale();
                }
            }
        }
	}

    string GetSpriteName( UnitObj _Obj )
    {
        string sName;

        if ( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S )
            sName = _Obj.m_CHS;
        else if ( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T )
            sName = _Obj.m_CHT;
        else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP )
            sName = _Obj.m_JA;
        else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
            sName = _Obj.m_VN;
        else
            sName = _Obj.m_EN;

        // Example: with language JP and m_JA empty, the result is m_EN. Any language not listed
        // above uses m_EN directly.
        if( string.IsNullOrEmpty( sName ) )
            sName = _Obj.m_EN;

        return sName;
    }
}
