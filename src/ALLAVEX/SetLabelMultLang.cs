/*
 * Fills UI widgets with localized text once, in Start. Labels and text IDs are paired by index
 * from two parallel lists, and MultLang supplies the text, position and size for each ID. Nothing
 * is applied if the list lengths differ or if the text set for m_MultLangSet is not ready when
 * Start runs, and this component makes no later attempt.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ALLAVEX
{
	public class SetLabelMultLang : MonoBehaviour
	{
		public List<UIWidget> m_TextLabelList;
		public List<int> m_TextIDList;
		public MultLangSet m_MultLangSet = MultLangSet.Default;
		
		private bool m_bHasInit = false;
		private bool m_bDownloadDone = false;
		
		void Start(){
			if( m_TextLabelList != null && m_TextIDList != null)
			{
				if( m_TextLabelList.Count != m_TextIDList.Count )
				{
					Debug.LogError("Error: m_TextLabelList.Count() != m_TextIDList.Count()");
					// Disabling here also skips the apply step below, because that step checks
					// this.enabled.
					this.enabled = false;
				}
			}
			
	
			if( MultLang.Instance != null )
			{	
				if( MultLang.IsMachineTxtReady( m_MultLangSet ) )
				{
					m_bDownloadDone = true;
				}
			}

			if( this.enabled && !m_bHasInit && m_bDownloadDone )
			{
				m_bHasInit = true;
								
				int i = 0;
				
				if( m_TextLabelList != null && m_TextIDList != null)
				{
					// The loop is bounded by both counts, so a mismatch could only reach here when
					// one list is null.
					for( i = 0 ; i < m_TextLabelList.Count && i < m_TextIDList.Count; ++i )
					{
						if( m_TextLabelList[i] != null )
						{
							string _text = MultLang.GetText( m_MultLangSet, m_TextIDList[i] );
							
							MultLang.SetLabel( m_TextLabelList[i], _text );
							
							MultLang.SetWidgetPos( m_TextLabelList[i], m_MultLangSet, MultLang.WidgetType.Label, m_TextIDList[i] );
							
							MultLang.SetWidgetSize( m_TextLabelList[i], m_MultLangSet, MultLang.WidgetType.Label, m_TextIDList[i] );
		
						}
						else
						{
							// A null label only triggers a warning when its ID is positive; with
							// an ID of zero or below it is skipped silently.
							if( m_TextIDList[i] > 0)
								Debug.LogWarning("m_TextLabelList["+i+"] == null");	
						}
					}
				}
				
			}


		}

	}
}
