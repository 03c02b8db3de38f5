using UnityEngine;

/// <summary>
/// Draw order of a fish's sprites. Each render priority owns a band of SpaceSize orders; inside the
/// band every newly sorted fish takes the next basis (in RoundStep steps), so newer fish draw over
/// older ones of the same priority. The sprites keep their order relative to each other.
/// </summary>
public class SpriteLayerHandler : MonoBehaviour
{
    public const int SpaceSize = 500;
    public const int RoundStep = 20;
    /// <summary>Priority of the top band (flying fish).</summary>
    public const int TopPriority = 100;

    static int s_Round;

    Renderer[] m_Renderers;
    int[] m_OrderOffsets;
    int m_SortBasis;
    int m_Priority;
    public Vector3 MainScale { get; private set; }

    void Awake()
    {
        Collect();
        MainScale = transform.localScale;
    }

    void Collect()
    {
        if (m_Renderers != null)
        {
            return;
        }
        m_Renderers = GetComponentsInChildren<Renderer>(true);
        m_OrderOffsets = new int[m_Renderers.Length];
        for (int i = 0; i < m_Renderers.Length; i++)
        {
            m_OrderOffsets[i] = m_Renderers[i].sortingOrder;
        }
    }

    public static int GetSpaceBase(int priority)
    {
        return priority * SpaceSize;
    }

    public int GetSortBasis()
    {
        return m_SortBasis;
    }

    public int GetBaseSortingOrder()
    {
        return m_SortBasis + GetSpaceBase(m_Priority);
    }

    /// <summary>Puts the sprites on layer in priority's band, at the next basis of the band.</summary>
    public void SetSpriteSort(string layer, int priority)
    {
        m_Priority = priority;
        m_SortBasis = s_Round;
        s_Round = (s_Round + RoundStep) % (SpaceSize - RoundStep);
        SetSpriteSortLayerName(layer);
        SetSortOrderBase(GetBaseSortingOrder());
    }

    public void MoveToSpaceTop()
    {
        m_Priority = TopPriority;
        SetSortOrderBase(GetBaseSortingOrder());
    }

    public void SetSpriteSortLayerName(string layer)
    {
        Collect();
        foreach (Renderer renderer in m_Renderers)
        {
            renderer.sortingLayerName = layer;
        }
    }

    public void SetSortOrderBase(int order)
    {
        Collect();
        for (int i = 0; i < m_Renderers.Length; i++)
        {
            m_Renderers[i].sortingOrder = order + m_OrderOffsets[i];
        }
    }

    /// <summary>Scales the sprites to value times their original size (0 hides them).</summary>
    public void SetScaleValue(float value)
    {
        transform.localScale = MainScale * value;
    }

    /// <summary>Whether any of the sprites is drawn.</summary>
    public bool IsVisible()
    {
        Collect();
        if (!gameObject.activeInHierarchy)
        {
            return false;
        }
        foreach (Renderer renderer in m_Renderers)
        {
            if (renderer.enabled && renderer.gameObject.activeInHierarchy)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>The box around all the sprites.</summary>
    public Bounds GetBounds()
    {
        Collect();
        if (m_Renderers.Length == 0)
        {
            return new Bounds(transform.position, Vector3.zero);
        }
        Vector3 min = m_Renderers[0].bounds.min, max = m_Renderers[0].bounds.max;
        foreach (Renderer renderer in m_Renderers)
        {
            Vector3 a = renderer.bounds.min, b = renderer.bounds.max;
            min = new Vector3(Mathf.Min(min.x, a.x), Mathf.Min(min.y, a.y), Mathf.Min(min.z, a.z));
            max = new Vector3(Mathf.Max(max.x, b.x), Mathf.Max(max.y, b.y), Mathf.Max(max.z, b.z));
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }
}
