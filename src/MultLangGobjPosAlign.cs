/*
 * Moves each configured GameObject to a local position chosen for the current language. Start
 * applies it once, and InitPos can be called again to reapply it after the language changes.
 */
using UnityEngine;

public class MultLangGobjPosAlign : MonoBehaviour {

	public MultLangGobj[] m_MultLangGobjAry;

	private LanguageCtrl.LanguageType m_LocalLanguageType = LanguageCtrl.Instance._LanguageType;

	void Start() {
		InitPos ();
	}

	public void InitPos() {
		m_LocalLanguageType = LanguageCtrl.Instance._LanguageType;

		for (int i = 0; i < m_MultLangGobjAry.Length; i++) {
			for (int j = 0; j < m_MultLangGobjAry[i].m_MultLangSettings.Length; j++) {
				// The first setting matching the language wins. If none matches, the object keeps
				// its current position.
				if (m_LocalLanguageType == m_MultLangGobjAry [i].m_MultLangSettings [j].m_LanguageType) {
					m_MultLangGobjAry [i].m_AlignGobj.transform.localPosition = m_MultLangGobjAry [i].m_MultLangSettings [j].m_AlignPos;
					break;
				}
			}
		}
	}

	#region Class

	[System.Serializable]
	public class LangSettings {
		public Vector3 m_AlignPos;
		public LanguageCtrl.LanguageType m_LanguageType;
	}

	[System.Serializable]
	public class MultLangGobj {
		public GameObject							m_AlignGobj;
		public LangSettings[]						m_MultLangSettings;
	}

	#endregion
}
