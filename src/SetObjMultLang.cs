/*
 * Moves and rescales each listed GameObject once, at Start, from the CoordX/CoordY and
 * ScaleX/ScaleY fields that the label table for m_MultLangSet holds under the paired ID. The two
 * lists pair up by index. It never sets text, and it only acts if that set's text table is already
 * loaded when Start runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SetObjMultLang : MonoBehaviour
{

    public MultLangSet m_MultLangSet = MultLangSet.Default;

    public List<GameObject> m_TextLabelList;
    public List<int> m_TextIDList;

    bool m_bHasInit = false;
    bool m_bDownloadDone = false;
    IDictionary m_TextWordDic = null;

    private string m_string = string.Empty;

    /// <summary>
    /// Applies only position and scale from the label data and never sets any text. This happens
    /// once, at Start.
    /// </summary>
    void Start()
    {
        Debug.Log("SetObjMultLang Start - Begin", Debug.PrintLevel.all);
        // Lists of different length disable the component, and the enabled check below then skips
        // all placement.
        if (m_TextLabelList != null && m_TextIDList != null && m_TextLabelList.Count != m_TextIDList.Count)
        {
            Debug.LogError("Error: m_TextLabelList.Count() != m_TextIDList.Count()");
            enabled = false;
        }
        if (MultLang.Instance != null && MultLang.IsMachineTxtReady(m_MultLangSet))
        {
            m_bDownloadDone = true;
        }
        Debug.Log("this.enabled: " + this.enabled, Debug.PrintLevel.all);
        Debug.Log("m_bHasInit: " + m_bHasInit, Debug.PrintLevel.all);
        Debug.Log("m_bDownloadDone: " + m_bDownloadDone, Debug.PrintLevel.all);
        if (this.enabled && !m_bHasInit && m_bDownloadDone)
        {  
            m_bHasInit = true;

            int i = 0;

            if (m_TextLabelList != null && m_TextIDList != null)
            {
                // Bounded by both counts, so a list that is too long cannot index past the shorter
                // one.
                for (i = 0; i < m_TextLabelList.Count && i < m_TextIDList.Count; i++)
                {
                    // A missing coordinate or scale entry leaves that transform value as it is.
                    if (m_TextLabelList[i] != null)
                    {
                        //PosX, PosY
                        MultLang.SetWidgetPos(m_TextLabelList[i], m_MultLangSet, MultLang.WidgetType.Label, m_TextIDList[i]);

                        //ScaleX, ScaleY
                        MultLang.SetWidgetSize(m_TextLabelList[i], m_MultLangSet, MultLang.WidgetType.Label, m_TextIDList[i]);
                    }
                    else
                    {
                        // A null object with an ID of 0 or less is skipped without logging.
                        if (m_TextIDList[i] > 0)
                        {
                            Debug.LogError(string.Format("m_TextLabelList[{0}] == null", i));
                        }
                    }
                }
            }
        }
        Debug.Log("SetObjMultLang Start - End", Debug.PrintLevel.all);
    }

    void Update()
    {
    }

    
}
