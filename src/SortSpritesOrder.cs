using UnityEngine;

/// <summary>
/// Draw order of the sprites under this object. PlusOrderIndex raises them all by a value over the
/// orders they had when first changed, so calling it again replaces the earlier raise, and the
/// sprites keep their order relative to each other.
/// </summary>
public class SortSpritesOrder : MonoBehaviour
{
    private Renderer[] m_Renderers;
    private int[] m_BaseOrders;

    public void PlusOrderIndex(int PlusValue)
    {
        if (m_Renderers == null)
        {
            m_Renderers = GetComponentsInChildren<Renderer>(true);
            m_BaseOrders = new int[m_Renderers.Length];
            for (int i = 0; i < m_Renderers.Length; i++)
            {
                m_BaseOrders[i] = m_Renderers[i].sortingOrder;
            }
        }
        for (int i = 0; i < m_Renderers.Length; i++)
        {
            m_Renderers[i].sortingOrder = m_BaseOrders[i] + PlusValue;
        }
    }
}
