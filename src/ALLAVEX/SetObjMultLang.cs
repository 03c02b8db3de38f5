/*
 * Applies MultLang position and size overrides, keyed by ID, to GameObjects paired by index from
 * two lists, once in Start. No text is written. The gating matches the label version: equal list
 * lengths, and text data for m_MultLangSet ready at Start. The start, the end and each gate flag
 * are logged at PrintLevel.all.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ALLAVEX
{
	public class SetObjMultLang : MonoBehaviour
	{
		public List<GameObject> m_TextLabelList;
		public List<int> m_TextIDList;
		public MultLangSet m_MultLangSet = MultLangSet.Default;
		
		private bool m_bHasInit = false;
		private bool m_bDownloadDone = false;
		
		void Start(){
			Debug.Log("SetObjMultLang Start - Begin", Debug.PrintLevel.all);
			if( m_TextLabelList != null && m_TextIDList != null)
			{
				if( m_TextLabelList.Count != m_TextIDList.Count )
				{
					Debug.LogError("Error: m_TextLabelList.Count() != m_TextIDList.Count()");
					// Disabling here also stops the apply step below, which requires this.enabled.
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
			
			// These three values are exactly the conditions tested next, so the log shows why the
			// apply step ran or was skipped.
			Debug.Log("this.enabled: " + this.enabled, Debug.PrintLevel.all);
			Debug.Log("m_bHasInit: " + m_bHasInit, Debug.PrintLevel.all);
			Debug.Log("m_bDownloadDone: " + m_bDownloadDone, Debug.PrintLevel.all);

			if( this.enabled && !m_bHasInit && m_bDownloadDone )
			{
				m_bHasInit = true;
				
				int i = 0;
				
				if( m_TextLabelList != null && m_TextIDList != null)
				{
					for( i = 0 ; i < m_TextLabelList.Count && i < m_TextIDList.Count; ++i )
					{
						if( m_TextLabelList[i] != null )
						{						
							// WidgetType.Label is passed for every object, so layout entries are
							// looked up as label data for the given ID.
							MultLang.SetWidgetPos( m_TextLabelList[i], m_MultLangSet, MultLang.WidgetType.Label, m_TextIDList[i] );
							
							MultLang.SetWidgetSize( m_TextLabelList[i], m_MultLangSet, MultLang.WidgetType.Label, m_TextIDList[i] );
						}
						else
						{
							// A null object with an ID of zero or below is skipped without a
							// warning.
							if( m_TextIDList[i] > 0)
								Debug.LogWarning("m_TextLabelList["+i+"] == null");	
						}
					}
				}
				
			}
			Debug.Log("SetObjMultLang Start - End", Debug.PrintLevel.all);
		}
		
		void Update(){
		}
	}
}
