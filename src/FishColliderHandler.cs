using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fish's hit areas: the round checkers in m_ColliderList (the first is the main one), which can
/// be opened, closed and resized, and the one a lock aims at.
/// </summary>
public class FishColliderHandler : MonoBehaviour
{
    [SerializeField] protected List<RadiusChecker> m_ColliderList = new List<RadiusChecker>();
    RadiusChecker m_Targetable;

    public RadiusChecker MainCollider()
    {
        return m_ColliderList.Count > 0 ? m_ColliderList[0] : null;
    }

    /// <summary>The open hit areas.</summary>
    public List<RadiusChecker> GetAllCollider()
    {
        return m_ColliderList.FindAll(c => c != null && c.gameObject.activeSelf);
    }

    public void OpenCollider(int index)
    {
        SetOpen(index, true);
    }

    public void CloseCollider(int index)
    {
        SetOpen(index, false);
    }

    void SetOpen(int index, bool open)
    {
        if (index >= 0 && index < m_ColliderList.Count && m_ColliderList[index] != null)
        {
            m_ColliderList[index].gameObject.SetActive(open);
        }
    }

    public void SetCollierRadius(int index, float radius)
    {
        if (index >= 0 && index < m_ColliderList.Count && m_ColliderList[index] != null)
        {
            m_ColliderList[index].Radius = radius;
        }
    }

    public bool CheckConainsCollider(RadiusChecker checker)
    {
        return checker != null && m_ColliderList.Contains(checker);
    }

    /// <summary>Makes checker the area locks aim at.</summary>
    public void SetContainsCollider(RadiusChecker checker)
    {
        m_Targetable = checker;
    }

    /// <summary>The area locks aim at (the main one unless another was set); false when there is none.</summary>
    public bool TargetableCollider(out RadiusChecker checker)
    {
        checker = CheckConainsCollider(m_Targetable) ? m_Targetable : MainCollider();
        return checker != null;
    }
}

/// <summary>A round hit area of Radius (scaled with its object) around its object's position.</summary>
public class RadiusChecker : MonoBehaviour
{
    public float Radius = 50f;

    /// <summary>Whether pos (x and y) lies inside the area.</summary>
    public bool InRange(Vector3 pos)
    {
        Vector3 centre = transform.position;
        float radius = Radius * Mathf.Abs(transform.lossyScale.x);
        float dx = pos.x - centre.x, dy = pos.y - centre.y;
        return dx * dx + dy * dy <= radius * radius;
    }
}
