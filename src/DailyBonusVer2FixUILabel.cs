/*
 * On start, sets the font size of each listed label whose entry's language matches the current
 * language, and leaves the other labels at their authored size.
 */
using UnityEngine;

public class DailyBonusVer2FixUILabel : MonoBehaviour 
{
	[System.Serializable]
	public class FixUILabelSettings
	{
		public int m_iFontSize;
		public UILabel m_FixUILabel;
		public LanguageCtrl.LanguageType m_LanguageType;
	}
		
	public FixUILabelSettings[] m_FixUILabelSettings;



	void Start ()
	{
		for (int i = 0; i < m_FixUILabelSettings.Length; i++)
		{
			if (LanguageCtrl.Instance._LanguageType == m_FixUILabelSettings[i].m_LanguageType)
			{
				m_FixUILabelSettings[i].m_FixUILabel.fontSize = m_FixUILabelSettings[i].m_iFontSize;
			}
		}
	}
}
