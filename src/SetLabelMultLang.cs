/*
 * Applies localized text, position and scale to a set of labels once, at Start. Each label is
 * paired by index with a text ID, and the text, CoordX/CoordY and ScaleX/ScaleY of that ID are
 * read from the text table of m_MultLangSet. If that table is not loaded when Start runs, nothing
 * is applied.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SetLabelMultLang : MonoBehaviour {

    public MultLangSet m_MultLangSet = MultLangSet.Default;

    /// <summary>
    /// Must have the same count as m_TextIDList; otherwise Start disables the component.
    /// </summary>
    public List<UILabel> m_TextLabelList;
    public List<int> m_TextIDList;

    bool m_bHasInit = false;
    bool m_bDownloadDone = false;
    IDictionary m_TextWordDic = null;

    private string m_string = string.Empty;

    public GameObject _FindRoot;
    public List<string> _LabelContents;

    void Start()
    {
        if (m_TextLabelList != null && m_TextIDList != null && m_TextLabelList.Count != m_TextIDList.Count)
        {
            enabled = false;
        }

        // Readiness is checked only here, so text loaded after Start does not reach these labels.
        if (MultLang.Instance != null && MultLang.IsMachineTxtReady(m_MultLangSet))
        {
            m_bDownloadDone = true;
        }
        

        if (enabled && !m_bHasInit && m_bDownloadDone)
        {
            m_bHasInit = true;

            int i = 0;

            if (m_TextLabelList != null && m_TextIDList != null)
            {
                for (i = 0; i < m_TextLabelList.Count && i < m_TextIDList.Count; i++)
                {
                    // Null labels and ID 0 are skipped.
                    if (m_TextLabelList[i] != null && m_TextIDList[i] != 0)
                    {
                        string labelText = MultLang.GetText(m_MultLangSet, m_TextIDList[i]);
                        MultLang.SetLabel(m_TextLabelList[i], labelText);

                        //PosX, PosY
                        MultLang.SetWidgetPos(m_TextLabelList[i], m_MultLangSet, MultLang.WidgetType.Label, m_TextIDList[i]);

                        //ScaleX, ScaleY
                        bool bNeedToNewSize = MultLang.SetWidgetSize(m_TextLabelList[i], m_MultLangSet, MultLang.WidgetType.Label, m_TextIDList[i]);
                        if (!bNeedToNewSize)
                        {
                            // When the table has no scale for this ID, the label's current x and y
                            // scale are written back.
                            MultLang.SetWidgetSize(
                                m_TextLabelList[i].gameObject, 
                                new Vector2(
                                    m_TextLabelList[i].transform.localScale.x,
                                    m_TextLabelList[i].transform.localScale.y)
                            );
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Collects every UILabel under _FindRoot, including inactive ones, and records each new
    /// label's text in _LabelContents. m_TextIDList is not extended, so IDs must be added to keep
    /// the counts equal, or Start disables the component.
    /// </summary>
    public void Find()
    {
       
        if (_FindRoot != null)
        {
            UILabel[] l = _FindRoot.GetComponentsInChildren<UILabel>(true);

            for (int i = 0; i < l.Length; i++)
            {
                if (!m_TextLabelList.Contains(l[i]))
                {
                    m_TextLabelList.Add(l[i]);
                    _LabelContents.Add(l[i].text);

                }
            }
        }
    }

  
}
