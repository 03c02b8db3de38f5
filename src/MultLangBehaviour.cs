/*
 * Switches which child object is shown for the current language, with m_ObjList indexed by
 * LangType value and entry 0 as the fallback. OnEnable activates the matching entry and
 * deactivates the rest. FindLabel and the label setters then work on UILabels under that same
 * entry, matched by their MultLangID. AutoReference fills empty list slots from direct children
 * whose names carry a language suffix.
 */
using UnityEngine;  
using System.Collections.Generic;

public class MultLangBehaviour : MonoBehaviour
{
    /// <summary>
    /// Index i holds the object for LangType i, e.g. index 3 for JA; null slots are allowed.
    /// </summary>
    public List<GameObject> m_ObjList;

    void OnEnable()
    {
        if (m_ObjList == null || m_ObjList.Count == 0)
            return;

        int multLanguge = (int)MultLang.NowLangType;

        // From here on, the index always lies inside the list and points either at the language's
        // entry or at entry 0.
        if (multLanguge >= m_ObjList.Count || m_ObjList[multLanguge] == null)
            multLanguge = 0; // 如果該物件並不存在於Array內，則以預設語系塞入

        // When the component is disabled, only entry 0 is switched on and the other entries keep
        // their current state.
        if (enabled && multLanguge < m_ObjList.Count) 
        {
            // 關閉掉其他狀態
            for (int i = 0; i < m_ObjList.Count; i++)
            {
                if (m_ObjList[i] == null || i == multLanguge)
                    continue;

                m_ObjList[i].SetActive(false);
            }

            if (m_ObjList[multLanguge] == null) //　 如果該語系沒找到，則以預設語系塞入
            {
                if (m_ObjList[0]!= null)
                    m_ObjList[0].SetActive(true);
            }
            else
            {
                m_ObjList[multLanguge].SetActive(true);
            }
        }
        else
        {
            // 如果該語系沒找到，則以預設語系塞入
            if (m_ObjList[0]!= null)
                m_ObjList[0].SetActive(true);
        }
    }

    public void SetLabelString(string strMultLangID, string strContexts)
    {
        UILabel label = FindLabel(strMultLangID);

        if (label != null)
        {
            label.text = strContexts;
        }
    }

    public void SetLabelStringFormat(string strMultLangID, params string[] strContexts)
    {
        UILabel label = FindLabel(strMultLangID);

        if (label != null)
        {
            try
            {
                // The label's current text serves as the format string, so a second call formats
                // text that is already formatted. A mismatch between placeholders and arguments is
                // logged instead of thrown.
                label.text = string.Format(label.text, strContexts);
            }
            catch (System.Exception e)
            {
                Debug.LogError("<color=red>[SetLabelStringFormat]</color>string format exception,"+e.ToString()) ;
            }
         
        }
    }

    public UILabel FindLabel(string strMultLangID)
    {
        if (m_ObjList == null || m_ObjList.Count == 0 || string.IsNullOrEmpty(strMultLangID))
            return null;

        int multLanguge = (int)MultLang.NowLangType;

        if (multLanguge >= m_ObjList.Count || m_ObjList[multLanguge] == null)
            multLanguge = 0; // 如果該物件並不存在於Array內，則以預設語系塞入

        if (multLanguge < m_ObjList.Count && m_ObjList[multLanguge] != null)
        {
            // Includes inactive children, so labels can be found before their objects are shown.
            UILabel[] uiLabelList = m_ObjList[multLanguge].GetComponentsInChildren<UILabel>(true);

            int nTargetIndex = -1;
            if (uiLabelList != null)
            {
                for (int i = 0; i < uiLabelList.Length; i++)
                {
                    // The loop does not stop on a match, so with duplicate IDs the last label
                    // found wins.
                    if (uiLabelList[i].IsMultLang && uiLabelList[i].MultLangID == strMultLangID)
                    {
                        nTargetIndex = i;
                    }
                }
            }

            if (nTargetIndex != -1 && nTargetIndex < uiLabelList.Length)
            {
                return uiLabelList[nTargetIndex];
            }
        
        }


        return null;
    }

    public void AutoReference()
    {
        // Starts with one null slot per LangType below Max, so slot i lines up with m_ObjList
        // index i.
        List<GameObject> playGoods_UI_Pos = new List<GameObject>();

        Transform[] childTrans = gameObject.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < ((int)(MultLang.LangType.Max)); i++)
        {
            playGoods_UI_Pos.Add(null);
        }

        if (childTrans != null)
        {
            for (int searchIndex = 0; searchIndex < childTrans.Length; searchIndex++)
            {
                // Only direct children are considered; deeper descendants are skipped.
                if (childTrans[searchIndex].parent == transform)
                {
                    int langType = FindLangType(childTrans[searchIndex].gameObject);

                    if (langType == -1)
                        continue;

                    if (langType < playGoods_UI_Pos.Count)
                        playGoods_UI_Pos[langType] = childTrans[searchIndex].gameObject;
                }
            }

            // 把被找到的預設物件塞入Array內
            for (int i = 0; i < playGoods_UI_Pos.Count && i < m_ObjList.Count; i++)
            {
                if (playGoods_UI_Pos[i] != null)
                {
                    if (m_ObjList[i] == null)
                        m_ObjList[i] = playGoods_UI_Pos[i];
                }
            }
        }

    }

    private int FindLangType(GameObject go)
    {
        int findLangType = -1;// 找不到對應ＩＤ

        for (int i = 0; i < ((int)(MultLang.LangType.Max)); i++) 
        {
            // A case-insensitive test in enum order; e.g. "Logo_JA" lowercases to "logo_ja",
            // contains "_ja" and maps to 3. The first matching language wins.
            if (go.name.ToLower().Contains("_" + ((MultLang.LangType)i).ToString().ToLower()))
            {
                findLangType = i;
                break;
            }
        }

        return findLangType;
    }

    public void SetLabelSize(int size, UILabel.Overflow type = UILabel.Overflow.ResizeFreely)
    {
        // Without the include-inactive flag, only labels on active objects are resized.
        UILabel[] labels = transform.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            label.overflowMethod = type;
            label.fontSize = size;
        }
    }

}
