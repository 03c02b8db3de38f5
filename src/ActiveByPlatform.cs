/*
 * Turns scene objects on or off once at startup, depending on whether the app runs on a mobile
 * platform. Awake picks either the web pair or the mobile pair of lists and applies only that
 * pair. The web lists go through SetListActive, while the mobile lists use inline loops with the
 * same null checks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActiveByPlatform : MonoBehaviour
{
    #region 參數設定
    public List<GameObject> m_WebActiveObjList;

    public List<GameObject> m_WebInactiveObjList;

    public List<GameObject> m_MobileActiveObjList;

    public List<GameObject> m_MobileInactiveObjList;
    #endregion

    /// <summary>
    /// Inactive objects are applied after active ones, so an object in both lists of the same
    /// platform ends inactive. Null lists and entries are skipped.
    /// </summary>
    private void Awake()
    {
        // Any non-mobile runtime, not only a browser build, takes the web lists here.
        if (!Application.isMobilePlatform)
        {
            SetListActive(m_WebActiveObjList, true);
            SetListActive(m_WebInactiveObjList, false);
            // Returning here leaves the mobile lists untouched on non-mobile runs.
            return;
        }

        if (m_MobileActiveObjList != null)
        {
            for (int i = 0; i < m_MobileActiveObjList.Count; ++i)
            {
                if (m_MobileActiveObjList[i] != null)
                {
                    m_MobileActiveObjList[i].SetActive(true);
                }
            }
        }

        if (m_MobileInactiveObjList != null)
        {
            for (int i = 0; i < m_MobileInactiveObjList.Count; ++i)
            {
                if (m_MobileInactiveObjList[i] != null)
                {
                    m_MobileInactiveObjList[i].SetActive(false);
                }
            }
        }

    }

    /// <summary>
    /// A null list does nothing, and null entries are skipped, so empty inspector slots never
    /// throw.
    /// </summary>
    private void SetListActive(List<GameObject> objList, bool active)
    {
        if (objList == null)
        {
            return;
        }

        for (int i = 0; i < objList.Count; ++i)
        {
            if (objList[i] != null)
            {
                objList[i].SetActive(active);
            }
        }
    }
}
