/*
 * On wake, fills the format placeholder of the label at the current language index with LGCtrl's
 * league level threshold as a grouped whole number, falling back to the first label when the index
 * is past the list's end.
 */
using System.Collections.Generic;
using UnityEngine;

public class LGUpMasterHintMono : MonoBehaviour
{
	[SerializeField]
	private List<UILabel> m_ThresholdList;

	private void Awake()
	{
		//  語系代碼
		int langIndex = (int)LanguageCtrl.Instance._LanguageType;
		//  語系列索引越界
		if (langIndex < m_ThresholdList.Count)
		{
			string langFormat = m_ThresholdList[langIndex].text;
			m_ThresholdList[langIndex].text = string.Format(langFormat, League.LGCtrl.s_monoRef.LGLevelThreshold.ToString("N0"));
		}
		else
		{
			string langFormat = m_ThresholdList[0].text;
			m_ThresholdList[0].text = string.Format(langFormat, League.LGCtrl.s_monoRef.LGLevelThreshold.ToString("N0"));
		}
	}
}
