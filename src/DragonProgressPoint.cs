using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stop points on the machine strip's scroll bar: SetupPoint(n) lays n markers (copies of
/// m_PointPrefab) evenly along the bar's background, one per page of numberOfSteps machines.
/// </summary>
public class DragonProgressPoint : MonoBehaviour
{
    public int numberOfSteps = 1;
    public GameObject m_PointPrefab;
    public UIWidget m_Background;

    private readonly List<GameObject> m_PointList = new List<GameObject>();

    public void SetupPoint(int _iPointCount)
    {
        for (int i = 0; i < m_PointList.Count; i++)
            if (m_PointList[i] != null)
                Destroy(m_PointList[i]);
        m_PointList.Clear();
        if (m_PointPrefab == null || _iPointCount <= 0)
            return;
        float fWidth = m_Background != null ? m_Background.width : 0f;
        for (int i = 0; i < _iPointCount; i++)
        {
            GameObject point = Instantiate(m_PointPrefab) as GameObject;
            point.transform.parent = m_Background != null ? m_Background.transform : transform;
            point.transform.localScale = Vector3.one;
            float x = _iPointCount == 1 ? 0f : -fWidth * 0.5f + fWidth * i / (_iPointCount - 1);
            point.transform.localPosition = new Vector3(x, 0f, 0f);
            point.SetActive(true);
            m_PointList.Add(point);
        }
    }
}
