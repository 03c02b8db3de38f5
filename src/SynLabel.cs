/*
 * Every frame, copies the first label's text and font style into every other label in the list,
 * writing a label only when its value differs.
 */
using UnityEngine;
using System.Collections.Generic;

public class SynLabel : MonoBehaviour 
{
	public List<UILabel> m_LabelList;

	private void Update()
	{
		if (m_LabelList == null || m_LabelList.Count == 0)
		{
			return;
		}

		string sourceText = m_LabelList[0].text;
        for (int i = 1; i < m_LabelList.Count; ++i)
		{
			if (m_LabelList[i].text != sourceText)
			{
				m_LabelList[i].text = sourceText;
			}
		}


        FontStyle style = m_LabelList[0].fontStyle;
        for (int i = 1; i < m_LabelList.Count; ++i)
        {
            if (m_LabelList[i].fontStyle != style)
            {
                m_LabelList[i].fontStyle = style;
            }
        }
	}

}
