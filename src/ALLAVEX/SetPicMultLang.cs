/*
 * Switches a set of sprites to the atlas for the current language, using the language type's
 * numeric value as an index into m_AtlasList. If that index has no atlas, the first atlas is used
 * instead. Each sprite is re-resolved on its new atlas and resized to native pixels. When picture
 * layout data is ready, that sprite's ID may then override its position and size.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ALLAVEX
{
	public class SetPicMultLang : MonoBehaviour
	{
		public List<UIAtlas> m_AtlasList;
		public List<UISprite> m_PicList;
		public List<int> m_PicIDList;
		public MultLangSet m_MultLangSet = MultLangSet.Default;
		
		void Awake()
		{
			// Awake runs Init before any Start, and Init is public so it can be called again after
			// the language changes.
			Init();
		}
		
		public void Init()
		{
			int nLangType = (int)MultLang.GetUsingLangType();
			// With three atlases, language type 1 uses atlas 1, while type 5 fails this test and
			// falls through to the first-atlas branch.
			if( this.enabled && nLangType < m_AtlasList.Count )
			{
				int i = 0;
				
				if( m_PicList != null)
				{
					for( i = 0 ; i < m_PicList.Count; ++i )
					{
						if( m_PicList[i] != null )
						{
							m_PicList[i].atlas = m_AtlasList[ nLangType ];
							
							//強制更新
							m_PicList[i].spriteName = m_PicList[i].spriteName;
							// Native sizing happens before the layout override below, so when an
							// override applies it sets the final size.
							m_PicList[i].MakePixelPerfect();
							
							// An override applies only if the picture data is ready and the sprite
							// has a matching positive ID; sprites beyond the end of m_PicIDList
							// keep their native size.
							if( MultLang.IsMachinePicReady( m_MultLangSet ) 
									&& m_PicIDList != null && i < m_PicIDList.Count && m_PicIDList[i] > 0 )
							{
								MultLang.SetWidgetPos( m_PicList[i], m_MultLangSet, MultLang.WidgetType.Picture, m_PicIDList[i] );						
								
								MultLang.SetWidgetSize( m_PicList[i], m_MultLangSet, MultLang.WidgetType.Picture, m_PicIDList[i] );							
							}		
						}
						else
						{
							Debug.LogWarning("m_PicList["+i+"] != null");	
						}
					}
				}
				
			}
			else if( this.enabled && m_AtlasList.Count > 0 && m_AtlasList.Count > 0 )
			{
				// Fallback for a language index with no atlas: every sprite uses atlas 0.
				int i = 0;
				
				if( m_PicList != null)
				{
					for( i = 0 ; i < m_PicList.Count; ++i )
					{
						if( m_PicList[i] != null )
						{
							m_PicList[i].atlas = m_AtlasList[ 0 ];

							//強制更新
							m_PicList[i].spriteName = m_PicList[i].spriteName;
							m_PicList[i].MakePixelPerfect();
							
							if( MultLang.IsMachinePicReady( m_MultLangSet ) 
							    && m_PicIDList != null && i < m_PicIDList.Count && m_PicIDList[i] > 0 )
							{
								MultLang.SetWidgetPos( m_PicList[i], m_MultLangSet, MultLang.WidgetType.Picture, m_PicIDList[i] );						
								
								MultLang.SetWidgetSize( m_PicList[i], m_MultLangSet, MultLang.WidgetType.Picture, m_PicIDList[i] );							
							}		
						}
						else
						{
							Debug.LogError("m_PicList["+i+"] != null");	
						}
					}
				}
			}
		}
	}
}
