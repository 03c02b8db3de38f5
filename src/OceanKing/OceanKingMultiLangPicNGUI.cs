/*
 * At Start, sets this object's UISprite atlas to the MultLangAtlas entry indexed by the numeric
 * value of OceanKingGameData.MultLang, and logs the language, the list size and the chosen atlas.
 * With too few entries the atlas is left unchanged, and OnDestroy clears the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using OceanKing;

namespace OceanKing
{
    public class OceanKingMultiLangPicNGUI : MonoBehaviour {

        [Header("MultiLan Affix : En, CHT, CHS")]
        public List<UIAtlas> MultLangAtlas;
        public OC_MultLang m_MultLang;

        void Start()
        {
            m_MultLang = OceanKingGameData.MultLang;
            Debug.LogError("[2HitMultiPic] Multi Language : " + m_MultLang);
            Debug.LogError("[2HitMultiPic] Multi Atlas Count : " + MultLangAtlas.Count);
            if ((int)m_MultLang < MultLangAtlas.Count)
            {
                gameObject.GetComponent<UISprite>().atlas = MultLangAtlas[(int)m_MultLang];
                Debug.LogError("[2HitMultiPic] Multi Atlas Use : " + MultLangAtlas[(int)m_MultLang].name);
            }
        }

        void OnDestroy()
        {
            for (int i = 0; i < MultLangAtlas.Count; ++i)
            {
                MultLangAtlas[i] = null;
            }
            MultLangAtlas.Clear();
            MultLangAtlas = null;
        }
    }
}
