/*
 * At Start, takes the sprite whose list index equals the numeric value of
 * OceanKingGameData.MultLang and puts it on this object's SpriteRenderer; if the list is too
 * short, the current sprite stays. OnDestroy empties and drops the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using OceanKing;

namespace OceanKing
{
    public class OceanKingMultiLangPic : MonoBehaviour {

        public List<Sprite> AsyncMultLangSprites;
        public OC_MultLang m_MultLang;

        void Start()
        {
            m_MultLang = OceanKingGameData.MultLang;
            if ((int)m_MultLang < AsyncMultLangSprites.Count)
            {
                gameObject.GetComponent<SpriteRenderer>().sprite = AsyncMultLangSprites[(int)m_MultLang];
            }
        }

        void OnDestroy()
        {
            for (int i = 0; i < AsyncMultLangSprites.Count; ++i)
            {
                AsyncMultLangSprites[i] = null;
            }
            AsyncMultLangSprites.Clear();
            AsyncMultLangSprites = null;
        }
    }
}
