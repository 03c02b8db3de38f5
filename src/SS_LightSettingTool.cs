/*
 * Sets up line-light sprites under one parent. It gathers the SpriteRenderers, sorts them by their
 * GameObject names read as integers, and then gives the first TotalLineNum of them their normal
 * sprite. It also hands each light's SS_BingoLightCom the normal, highlighted and disabled sprites
 * for the same index.
 */
using System;
using UnityEngine;

public class SS_LightSettingTool : MonoBehaviour
{
    [SerializeField] private GameObject m_GOLgihtParent;
    [SerializeField] private Sprite[] m_vecNormalSpirte;
    [SerializeField] private Sprite[] m_vecDisabledSprite;
    [SerializeField] private Sprite[] m_vecHighlightedSprite;
    [SerializeField] private int TotalLineNum;

    public void SetLightSprite()
    {
        SpriteRenderer[] SRAry = m_GOLgihtParent.GetComponentsInChildren<SpriteRenderer>();
        
        // Every renderer's GameObject name must be an integer, or Int32.Parse throws. Sorting by
        // number puts "10" after "9", which a text sort would not do.
        Array.Sort(SRAry, (SpriteRenderer x, SpriteRenderer y) => {
            int xN = Int32.Parse(x.gameObject.name);
            int yN = Int32.Parse(y.gameObject.name);
            if (xN > yN)
            {
                return 1;
            }
            else if (xN == yN)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        });
        
        // All three sprite arrays and the renderer array need at least TotalLineNum entries, and
        // each renderer needs an SS_BingoLightCom.
        for (int i = 0; i < TotalLineNum; i++)
        {
            SRAry[i].sprite = m_vecNormalSpirte[i];
            SRAry[i].GetComponent<SS_BingoLightCom>().SetSprite(m_vecNormalSpirte[i], m_vecHighlightedSprite[i], m_vecDisabledSprite[i]);
        }             
    }    
}
