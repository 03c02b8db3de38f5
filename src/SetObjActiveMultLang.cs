/*
 * Shows only the object for the current language, with m_ObjList indexed by LangType value: all
 * entries are hidden first, then the matching one is shown. An out-of-range language or a disabled
 * component shows entry 0 instead, while a null entry within range leaves everything hidden.
 */
using UnityEngine;  
using System.Collections.Generic;

public class SetObjActiveMultLang : MonoBehaviour
{
    public List<GameObject> m_ObjList;

    void OnEnable()
    {
        if (m_ObjList == null || m_ObjList.Count == 0)
            return;

        int multLanguge = (int)MultLang.NowLangType;

        if (enabled && multLanguge < m_ObjList.Count) 
        {
            // 關閉掉其他狀態
            for (int i = 0; i < m_ObjList.Count; i++)
            {
                if (m_ObjList[i] != null)
                    m_ObjList[i].SetActive(false);
            }

            if (m_ObjList[multLanguge] != null) //　 如果該語系沒找到，則以預設語系塞入
            {
                m_ObjList[multLanguge].SetActive(true);
            }
        }
        else
        {
            // 關閉掉其他狀態
            for (int i = 0; i < m_ObjList.Count; i++)
            {
                if (m_ObjList[i] != null)
                    m_ObjList[i].SetActive(false);
            }

            // 如果該語系沒找到，則以預設語系塞入
            if (m_ObjList[0] != null)
                m_ObjList[0].SetActive(true);
        }
    }
}
