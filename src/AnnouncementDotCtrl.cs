/*
 * Builds a row of page-indicator dots from a prefab under a root transform, centers the row, and
 * highlights one dot per page. CreatDot removes old dots, spawns new ones and records their
 * AnnouncementDot components in m_DotList, which SetPage and Clean then use.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnnouncementDotCtrl : MonoBehaviour 
{
    public Transform    m_RootTf;
    public GameObject   m_PageDotObj;

    public int m_iPageDotSpacing = 45;

    List<AnnouncementDot> m_DotList = new List<AnnouncementDot>();

    /// <summary>
    /// 生成 Dot 
    /// </summary>
    /// <param name="_iCount">幾個 Dot</param>
    public void CreatDot(int _iCount)
    {
        Clean();

        if (m_PageDotObj != null && m_RootTf != null)
        {
            for (int i = 0; i < _iCount; i++)
            {
                GameObject _DotObj = Instantiate(m_PageDotObj) as GameObject;

                _DotObj.transform.parent = m_RootTf;
                _DotObj.transform.localScale = new Vector3(1f, 1f, 1f);
                // Dots sit at spacing × i + 1: with 45, x is 1, 46 and 91.
                _DotObj.transform.localPosition = new Vector3(m_iPageDotSpacing * i + 1, 0f, 0f);

                SetDotData(_DotObj);
            }
            SetPosition(_iCount);
        }
    }
    public void SetDotData(GameObject _DotObj)
    {
        if (_DotObj != null && _DotObj.GetComponent<AnnouncementDot>() != null)
        {
            m_DotList.Add(_DotObj.GetComponent<AnnouncementDot>());
        }
    }
    public void SetPosition(int _iCount)
    {
        // Shifts the root left by half the row's span with integer division: 3 dots at 45 give 45,
        // so the dots end up near -44, 1 and 46.
        int _newXValue = ((_iCount - 1) * m_iPageDotSpacing) / 2;
        m_RootTf.localPosition = new Vector3(-_newXValue, m_RootTf.localPosition.y, 0);
    }

    public void SetPage(int _iIndex)
    {
        // An index at or past the count changes nothing; a negative index deselects every dot.
        if (_iIndex < m_DotList.Count)
        {
            for (int i = 0; i < m_DotList.Count; i++)
            {
                if (i == _iIndex)
                {
                    m_DotList[i].SetSelect(true);
                }
                else
                {
                    m_DotList[i].SetSelect(false);
                }
            }
        }
    }
    public void Clean()
    {
        if (m_DotList != null && m_DotList.Count > 0)
        {
            for (int i = 0; i < m_DotList.Count; i++)
            {
                if (m_DotList[i] != null)
                {
                    Destroy(m_DotList[i].gameObject);
                }
            }
            m_DotList.Clear();
        }
    }
}
