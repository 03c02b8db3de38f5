/*
 * Scales and orders a swirl sprite and a color sprite together; either one is skipped when
 * unassigned.
 */
using UnityEngine;

/// <summary>
/// SwirlHint.cs
/// addObj to Canon Animation Effect
/// </summary>
public class SwirlHint : MonoBehaviour {

    private bool tempHitState;
    private float SWIRL_SIZE = 1f;
    private float PARTICLE_SIZE = 85f;

    public GameObject m_SwirlSprite;
    public GameObject m_colorSprite;


    public float GetSpriteSize()
    {
        // World-space width of the swirl sprite's renderer bounds; needs m_SwirlSprite set.
        return this.m_SwirlSprite.GetComponent<Renderer>().bounds.size.x;
    }

    public void ChangeSize(float _size)
    {
        // Example: _size 0.5 gives scale 1 on both sprites.
        float size = _size * 2; //直径

        if (m_SwirlSprite != null)
            m_SwirlSprite.transform.localScale = new Vector3(size, size, 1);
        if (m_colorSprite != null)
            m_colorSprite.transform.localScale = new Vector3(size, size, 1);

    }



    /// <summary>
    /// Both sprites go on the Fish sorting layer at order _fishLayer*3 + 2, e.g. layer 4 gives 14.
    /// </summary>
    public void SetLayer(int _fishLayer) {
        if (m_SwirlSprite != null)
        {
            m_SwirlSprite.GetComponent<SpriteRenderer>().sortingLayerName = "Fish";
            m_SwirlSprite.GetComponent<SpriteRenderer>().sortingOrder = _fishLayer*3 + 2;
        }
        if (m_colorSprite != null)
        {
            m_colorSprite.GetComponent<SpriteRenderer>().sortingLayerName = "Fish";
            m_colorSprite.GetComponent<SpriteRenderer>().sortingOrder = _fishLayer*3 + 2;
        }
    }
}
