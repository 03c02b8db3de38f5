/*
 * Puts every assigned renderer on the "effect_front" sorting layer when the object starts, and
 * SetSortLayer can be called again later.
 */
using UnityEngine;

public class TronadoSortLayer : MonoBehaviour
{
    public Renderer[] m_TronadoSortLayer;

    // Start is called before the first frame update
    void Start()
    {
        if (m_TronadoSortLayer.Length > 0)
        {
            SetSortLayer();
        } 
    }

    public void SetSortLayer()
    {
        for (int i = 0; i < m_TronadoSortLayer.Length; i++)
        {
            m_TronadoSortLayer[i].sortingLayerName = "effect_front";
        }
    }
}
