/*
 * Copies this object's UISprite size, atlas, sprite name and depth, plus its NGUISpriteChange
 * sprite list, onto every NGUISpriteChange under each root in SymbolRootAry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    [RequireComponent(typeof(NGUISpriteChange))]
    public class SettingTool : MonoBehaviour {
        public GameObject[] SymbolRootAry;

        public virtual void UpdateSettingToNUGISprietChange()
        {
            UISprite PrefabSpr = GetComponent<UISprite>();
            NGUISpriteChange PrefabSnpireChange = GetComponent<NGUISpriteChange>();

            foreach (var RootObj in SymbolRootAry)
            {
                // Inactive children are not included, and each one found must also carry a
                // UISprite.
                NGUISpriteChange[] SymbolSprChanges = RootObj.GetComponentsInChildren<NGUISpriteChange>();

                for (int i = 0; i < SymbolSprChanges.Length; i++)
                {
                    UISprite Spr = SymbolSprChanges[i].GetComponent<UISprite>();
                    // MakePixelPerfect runs first so that the explicit width and height set after
                    // it are the final size.
                    Spr.MakePixelPerfect();
                    Spr.width = PrefabSpr.width;
                    Spr.height = PrefabSpr.height;
                    Spr.atlas = PrefabSpr.atlas;
                    Spr.spriteName = PrefabSpr.spriteName;
                    Spr.depth = PrefabSpr.depth;
                    // Each target gets its own copy of the list rather than a shared reference.
                    SymbolSprChanges[i].m_sprites = new List<string>(PrefabSnpireChange.m_sprites);
                }
            }
        }
    }
}
