/*
 * Localizes sprites in one of two ways. The first goes through the tagged MultLanPicManager, which
 * returns the atlas of m_AtlasGroup for the current language. The second picks from m_AtlasList,
 * indexed by LangType value, with entry 0 as the fallback. After the atlas is set, each sprite
 * whose ID in m_PicIDList is above 0 can take CoordX/CoordY and ScaleX/ScaleY from the picture
 * table of m_MultLangSet, when that table is loaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetPicMultLang : MonoBehaviour
{
    public MultLangSet m_MultLangSet = MultLangSet.Default;

    /// <summary>
    /// Indexed by LangType value and read only when isUseBundle is false.
    /// </summary>
    public List<UIAtlas> m_AtlasList;
    public List<UISprite> m_PicList;
    /// <summary>
    /// Parallel to m_PicList; an ID of 0 or a missing ID skips the table layout for that sprite.
    /// </summary>
    public List<int> m_PicIDList;

    [Header("=============================")]
    public bool isUseBundle = true;
    public UIAtlas m_MultLanAtlas = null;
    public MultLanPicManager.AtlasGroup m_AtlasGroup;

    public bool m_isNeedMackPerfectPerfect = true;

    void Start()
    {
        if (isUseBundle)
        {
            GetAtlas();
            SetUISprite();
        }
        else
        {
            SetPic();
        }
    }

    /// <summary>
    /// Always takes the manager path, even when isUseBundle is false.
    /// </summary>
    public void ResetAtlas()
    {
        GetAtlas();
        SetUISprite();
    }

    void GetAtlas()
    {
        // Needs a scene object tagged "MultLanPicManager"; without one, m_MultLanAtlas keeps its
        // previous value.
        GameObject m_MultLanPicManager = GameObject.FindGameObjectWithTag("MultLanPicManager");
        if (m_MultLanPicManager != null)
        {
            MultLanPicManager _MultLanPicManager = m_MultLanPicManager.GetComponent<MultLanPicManager>();
            if (_MultLanPicManager != null)
            {
                m_MultLanAtlas = _MultLanPicManager.GetUIAtlas(m_AtlasGroup);
            }
        }
    }

    void SetUISprite()
    {
        // With no atlas, the sprites keep their current atlas and layout.
        if (m_MultLanAtlas == null)
            return;

        for (int i = 0; i < m_PicList.Count; i++)
        {
            if (m_PicList[i] != null)
            {
                m_PicList[i].atlas = m_MultLanAtlas;

                if (MultLang.IsMachinePicReady(m_MultLangSet))
                {
                    if (m_PicIDList != null && i < m_PicIDList.Count && m_PicIDList[i] > 0)
                    {
                        //PosX, PosY
                        MultLang.SetWidgetPos(m_PicList[i], m_MultLangSet, MultLang.WidgetType.Picture, m_PicIDList[i]);

                        //ScaleX, ScaleY
                        MultLang.SetWidgetSize(m_PicList[i], m_MultLangSet, MultLang.WidgetType.Picture, m_PicIDList[i]);
                    }
                }

                if (m_isNeedMackPerfectPerfect)
                {
                    // Runs after the table position and scale have been applied.
                    m_PicList[i].MakePixelPerfectButNotScale();
                }
            }
        }
    }

    public void SetPic()
    {
        if (m_AtlasList == null || m_AtlasList.Count == 0 || !enabled)
            return;

        int multLanguge = (int)MultLang.NowLangType;
        // Only a language index past the end of the list is redirected to entry 0; an in-range
        // index whose atlas entry is null assigns null.
        if (multLanguge >= m_AtlasList.Count && m_AtlasList.Count > 0 && m_AtlasList.Count > 0)
            multLanguge = 0; // 如果該物件並不存在於Array內，則以預設語系塞入

        int i = 0;

        if (m_PicList != null)
        {
            for (i = 0; i < m_PicList.Count; i++)
            {
                if (m_PicList[i] != null)
                {
                    m_PicList[i].atlas = m_AtlasList[multLanguge];
                    //!Bugfix :修正neural語系的時候，圖片的spritename被清空，無法顯示對應spritename的圖
                    m_PicList[i].spriteName = m_PicList[i].spriteName;
                    if (m_isNeedMackPerfectPerfect)
                    {
                        // Here sizing runs before the table layout, so the table's position and
                        // scale are applied last.
                        m_PicList[i].MakePixelPerfectButNotScale();
                    }
                    else
                    {
                        m_PicList[i].MakePixelPerfect();
                    }

                    if (MultLang.IsMachinePicReady(m_MultLangSet))
                    {
                        if (m_PicIDList != null && i < m_PicIDList.Count && m_PicIDList[i] > 0)
                        {
                            //PosX, PosY
                            MultLang.SetWidgetPos(m_PicList[i], m_MultLangSet, MultLang.WidgetType.Picture, m_PicIDList[i]);

                            //ScaleX, ScaleY
                            MultLang.SetWidgetSize(m_PicList[i], m_MultLangSet, MultLang.WidgetType.Picture, m_PicIDList[i]);
                        }
                    }

                }
                else
                {
                    Debug.LogError("m_PicList[" + i.ToString() + "] != null");
                }
            }
        }
    }
}
