/*
 * Runs the same one-time localization pass as the list-pair version. Here each label and its text
 * ID sit together in one serializable entry of a reorderable list, so there is no separate length
 * check to fail. Text, position and size all come from MultLang for m_MultLangSet.
 */
using UnityEngine;

namespace ALLAVEX
{
	public class SetLabelMultLang2 : MonoBehaviour
	{
		[System.Serializable]
		public class LanguageObject
		{
			public UIWidget Label;
			public int LanguageID;
		}
		[System.Serializable]
		public class ReorderableListTable : ReorderableList<LanguageObject> {}
		public ReorderableListTable m_TextList = new ReorderableListTable();
		
		public MultLangSet m_MultLangSet = MultLangSet.Default;
		
		private bool m_bHasInit = false;
		private bool m_bDownloadDone = false;
		
		void Start ()
		{
			if (m_TextList == null)
			{
				enabled = false;
				return;
			}
			
			// Text is applied only if the set is ready at Start; this component does not try again
			// later.
			if (MultLang.Instance != null && MultLang.IsMachineTxtReady(m_MultLangSet))
				m_bDownloadDone = true;

			if (enabled && !m_bHasInit && m_bDownloadDone)
			{
				m_bHasInit = true;
				
				int i = 0, count = m_TextList.Count;
				for (i = 0; i < count; ++i)
				{
					// Only null entries are skipped; an entry whose Label is null is still handed
					// to MultLang.
					if (m_TextList[i] != null)
					{
						LanguageObject langObj = m_TextList[i];
						string localized = MultLang.GetText(m_MultLangSet, langObj.LanguageID);
						MultLang.SetLabel(langObj.Label, localized);
						MultLang.SetWidgetPos(langObj.Label, m_MultLangSet, MultLang.WidgetType.Label, langObj.LanguageID);
						MultLang.SetWidgetSize(langObj.Label, m_MultLangSet, MultLang.WidgetType.Label, langObj.LanguageID);
					}
				}
			}
		}
	}
}
