/*
 * Assigns one named UIAtlas to every non-null sprite in m_ActionSpriteAry whenever the component
 * is enabled or ReSetAtlas is called. The atlas is looked up in BundleCtrl first, then in
 * Resources under the bare name, then under "Atlas/". If all three lookups fail, the sprites keep
 * their current atlas. Setting AtlasName alone does not reassign anything, so call ReSetAtlas
 * afterwards.
 */
using UnityEngine;

public class UISpriteLoadAtlas : MonoBehaviour
{
    public UISprite[] m_ActionSpriteAry = null;
    public string m_AtlasName = string.Empty;
	public string AtlasName
    {
        get
        {
            return m_AtlasName;
        }

        set
        {
			m_AtlasName = value;
        }
    }

	public void ReSetAtlas()
	{
		SetAtlas();
	}

	void OnEnable()
	{
		SetAtlas();
	}

	void SetAtlas()
	{
		if (m_ActionSpriteAry != null && m_ActionSpriteAry.Length > 0 && !string.IsNullOrEmpty(m_AtlasName))
		{
            UIAtlas atlas = null;
            try
            {
                atlas = BundleCtrl.Instance.GetUIAtlas(m_AtlasName);
            }
            catch
            { 
				// An exception from the bundle lookup is only logged, and the Resources fallbacks
				// below still run.
				Debug.LogError("!!!!!!!!! Error " + m_AtlasName);
            }

			if (atlas == null)
			{
                atlas = Resources.Load(m_AtlasName, typeof(UIAtlas)) as UIAtlas;
			}
			if(atlas == null)
			{
                atlas = Resources.Load("Atlas/" + m_AtlasName, typeof(UIAtlas)) as UIAtlas;
			}

            if (atlas == null)
                return;

            for (int i = 0; i < m_ActionSpriteAry.Length; ++i)
			{
				if(m_ActionSpriteAry[i] != null)
				{
                    m_ActionSpriteAry[i].atlas = atlas;
				}
			}
		}
	}
}
