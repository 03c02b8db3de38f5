using UnityEngine;

/// <summary>
/// Light chaser (the roulette's bulbs): while not all on, it lights m_Objs one after another every
/// m_fInterval seconds; AllActive(true) lights them all and stops the chase, AllActive(false)
/// starts the chase again.
/// </summary>
public class AutoActive : MonoBehaviour
{
    public GameObject[] m_Objs;
    public float m_fInterval = 0.1f;

    private bool m_bIsAllActive = false;
    private int m_iIndex = 0;
    private float m_fTime = 0f;

    public void AllActive(bool _bIsAll)
    {
        m_bIsAllActive = _bIsAll;
        m_fTime = 0f;
        if (m_Objs == null)
            return;
        for (int i = 0; i < m_Objs.Length; i++)
            if (m_Objs[i] != null)
                m_Objs[i].SetActive(_bIsAll || i == m_iIndex);
    }

    void Update()
    {
        if (m_bIsAllActive || m_Objs == null || m_Objs.Length == 0)
            return;
        m_fTime += Time.deltaTime;
        if (m_fTime < m_fInterval)
            return;
        m_fTime = 0f;
        m_iIndex = (m_iIndex + 1) % m_Objs.Length;
        for (int i = 0; i < m_Objs.Length; i++)
            if (m_Objs[i] != null)
                m_Objs[i].SetActive(i == m_iIndex);
    }
}
