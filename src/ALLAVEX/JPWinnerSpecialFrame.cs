/*
 * Picks the frame sprite for a jackpot winner box from the panel type and the current language. A
 * panel type that matches an entry in the special list uses that entry's sprites, and an empty or
 * unmatched type uses the normal sprites. In both cases the language enum value indexes the array,
 * falling back to element 0 when the array is shorter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ALLAVEX
{
    //用於JP牌面贏家的特殊框，依面板類型及語系切換圖片
    public class JPWinnerSpecialFrame : MonoBehaviour
    {
        [Serializable]
        public class SpecialFrameItem
        {
            public string m_IconType = string.Empty;

            public Sprite[] m_SpriteArys;

        }

        [SerializeField]
        private Image m_FrameImage;

        [SerializeField]
        private Sprite[] m_NormalFrameObjs;

        [SerializeField]
        private List<SpecialFrameItem> m_SpeicialIconList;

        /// <summary>
        /// 更換貴賓廳黑框
        /// </summary>
        /// <param name="strPanelType"></param>
        public void SetFrameActive(string strPanelType)
        {
            if (m_FrameImage != null)
            {
                int iLangIndex = (int)MultLang.NowLangType;

                var searchData = default(SpecialFrameItem);
                if (strPanelType.Length > 0)
                {
                    searchData = m_SpeicialIconList.Find(o => o.m_IconType == strPanelType);
                }

                //將圖換成特殊用的
                if (searchData != null)
                {
                    // A matched entry with no sprites leaves the current sprite unchanged instead
                    // of falling back to the normal frames.
                    if (searchData.m_SpriteArys.Length == 0)
                        return;
                    // Example: language index 3 with two sprites gives element 0; language index 1
                    // gives element 1.
                    m_FrameImage.sprite = (iLangIndex < searchData.m_SpriteArys.Length) ? searchData.m_SpriteArys[iLangIndex] : searchData.m_SpriteArys[0];
                }
                else //將圖換成一般的
                {
                    if (m_NormalFrameObjs == null || m_NormalFrameObjs.Length == 0)
                        return;

                    m_FrameImage.sprite = (iLangIndex < m_NormalFrameObjs.Length) ? m_NormalFrameObjs[iLangIndex] : m_NormalFrameObjs[0];
                }
            }

        }
    }
}
