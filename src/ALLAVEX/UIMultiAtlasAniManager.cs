/*
 * Groups sprites from several atlases into named lists: each key in m_SpriteNamePrefixs collects
 * every sprite in any atlas whose name starts with that key's prefix. Each entry records the atlas
 * index and the sprite name, and each list is sorted by name. Lookups go by key through
 * GetSpriteData, or from a sprite name back to its key through GetAnimationKey. The lists are
 * built in Awake and only rebuilt when BuildSpriteList is called again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ALLAVEX
{
public class UIMultiAtlasAniManager : MonoBehaviour
{
	public bool IsFixedSpriteSize;
	
	[SerializeField]
    StringDictionary m_SpriteNamePrefixs = new StringDictionary();
    [SerializeField]
	UIAtlas[] m_Atlas;

    Dictionary<string,List<MultiSpriteData>> m_SpriteDataDic = new Dictionary<string, List<MultiSpriteData>>();

    void Awake()
    {
        BuildSpriteList();
    }
    void OnDestroy()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Call this again after changing the prefixes or atlases, because lookups read only the cached
    /// lists.
    /// </summary>
    public void BuildSpriteList()
    {
        m_SpriteDataDic.Clear();

        foreach( KeyValuePair<string,string> each in m_SpriteNamePrefixs )
        {
            List<MultiSpriteData> list = new List<MultiSpriteData>();

            for( int i=0;i<m_Atlas.Length;++i )
            {
                UIAtlas atlas = m_Atlas[i];

                List<UISpriteData> spriteList = atlas.spriteList;
                for( int j=0,max=spriteList.Count;j<max;j++ )
                {
                    UISpriteData sd = spriteList[j];
                    // An empty prefix matches every sprite in every atlas.
                    if( string.IsNullOrEmpty(each.Value) || sd.name.StartsWith( each.Value ))
                    {
                        MultiSpriteData msd = new MultiSpriteData( i, sd.name );
                        list.Add( msd );
                    }
                }

            }
            // Plain string order puts a10 before a2, so names sort by their numeric suffix only
            // when it is zero-padded.
            list.Sort( (MultiSpriteData a,MultiSpriteData b)=> {
                return a.SpriteName.CompareTo( b.SpriteName );
            });
            m_SpriteDataDic.Add( each.Key, list );

        }

    }
    public List<MultiSpriteData> GetSpriteData(string Key)
    {
        if( m_SpriteDataDic.ContainsKey( Key ) )
        {
            // The cached list itself is returned, so changes a caller makes to it persist until
            // the next rebuild.
            return m_SpriteDataDic[Key];
        }
        else
        {
            Debug.LogWarning("[UIMultiAtlasAniManager][GetSpriteData] Key '"+Key+"' is not Exist!");
        }

        return null;
    }
    public string GetAnimationKey(string SpriteName)
    {
        foreach( KeyValuePair<string,string> each in m_SpriteNamePrefixs )
        {
            // Matching uses Contains rather than StartsWith and returns the first key in
            // enumeration order, so an empty prefix matches any name.
            if( SpriteName.Contains( each.Value ) )
            {
                return each.Key;
            }
        }
        return string.Empty;
    }
    public UIAtlas[] GetAtlasList()
    {
        return m_Atlas;
    }
}
}
