/*
 * Keeps a texture and a sprite dictionary on a component and drops both references when it is
 * destroyed.
 */
using System;
using UnityEngine;

[Serializable]
public class SpritesBundle : MonoBehaviour
{
    public Texture MainTexture;
    public SpriteDictionary SpriteDic = new SpriteDictionary();
    public void OnDestroy()
    {
        SpriteDic = null;
        MainTexture = null;
    }
}

public class ShunGokuSatsu: MonoBehaviour
{
    
}
