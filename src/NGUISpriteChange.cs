using System.Collections.Generic;
using UnityEngine;

/// <summary>Switches its UISprite between a list of sprite names by index.</summary>
public class NGUISpriteChange : MonoBehaviour
{
    public List<string> m_sprites = new List<string>();
    private UISprite m_Sprite = null;

    public UISprite mSprite
    {
        get
        {
            if (m_Sprite == null)
            {
                m_Sprite = GetComponent<UISprite>();
            }
            return m_Sprite;
        }
    }

    public int SpriteTotalNum { get { return m_sprites.Count; } }

    /// <summary>Shows sprite number iIndex; an index outside the list changes nothing.</summary>
    public void ChangeSprite(int iIndex)
    {
        if (iIndex < 0 || iIndex >= m_sprites.Count || mSprite == null)
        {
            return;
        }
        mSprite.spriteName = m_sprites[iIndex];
    }
}
