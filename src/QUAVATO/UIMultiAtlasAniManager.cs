/*
 * Groups sprites from several atlases into named frame lists sorted by sprite name, for use as
 * animations. Each serialized key/prefix pair yields one list, built in Awake and rebuilt on
 * demand. Each entry records the sprite name and the index of its atlas in the serialized array,
 * which GetAtlasList exposes for resolving it. Lookups map a key to its list, or a sprite name
 * back to a key.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QUAVATO
{
    /// <summary>
    /// Merge 多张Altas 的精灵产生动画
    /// 缺点:
    /// 1. 因为要产生 sprite 列表，会有效能影响
    /// </summary>
    public class UIMultiAtlasAniManager : MonoBehaviour
    {
        public bool IsFixedSpriteSize = false;
        [SerializeField]
        private UIAtlas[] m_Atlas;
        [SerializeField]
        private StringDictionary m_SpriteNamePrefixs = new StringDictionary();

        private Dictionary<string, List<MultiSpriteData>> m_SpriteDataDic = new Dictionary<string, List<MultiSpriteData>>();

        void Awake()
        {
            BuildSpriteList();
        }

        void OnDestroy()
        {
            //假如 加入 StopCoroutine flag，当第二次打开界面但还未关闭之前再次使用动画播放，将会导致没有动画
            StopAllCoroutines();
        }

        /// <summary>
        /// Clearing first lets this run again. Prefix changes made after Awake reach the lookups
        /// only after a rebuild.
        /// </summary>
        public void BuildSpriteList()
        {
            m_SpriteDataDic.Clear();
            //初始化 精灵集合
            foreach (KeyValuePair<string, string> pair in m_SpriteNamePrefixs)
            {
                List<MultiSpriteData> aniDataList = new List<MultiSpriteData>();

                for (int atlasIdx = 0; atlasIdx < m_Atlas.Length; atlasIdx++)
                {
                    var atlas = m_Atlas[atlasIdx];
                    var spriteList = atlas.spriteList;

                    for (int i = 0, imax = spriteList.Count; i < imax; ++i)
                    {
                        UISpriteData sprite = spriteList[i];

                        //图集名称没有设置或者有符合前缀
                        if (string.IsNullOrEmpty(pair.Value) || sprite.name.StartsWith(pair.Value))
                        {
                            MultiSpriteData data = new MultiSpriteData(atlasIdx, sprite.name);
                            aniDataList.Add(data);
                        }
                    }
                }
                // Sorting compares strings, not numbers, so "walk_10" comes before "walk_2".
                // Sprites with equal names from different atlases both stay in the list.
                aniDataList.Sort((MultiSpriteData a, MultiSpriteData b) =>
                {
                    return a.SpriteName.CompareTo(b.SpriteName);
                });

                m_SpriteDataDic.Add(pair.Key, aniDataList);
            }
        }

        public List<MultiSpriteData> GetSpriteData(string Key)
        {
            if (m_SpriteDataDic.ContainsKey(Key))
            {
                // Returns the cached list itself, so changes made by a caller alter what later
                // callers see.
                return m_SpriteDataDic[Key];
            }
            return null;
        }

        public string GetAnimationKey(string SpriteName)
        {
            foreach (KeyValuePair<string, string> pair in m_SpriteNamePrefixs)
            {
                // Matches anywhere in the name, unlike the prefix test used when building, and the
                // first matching pair wins. An empty prefix matches every name.
                if (SpriteName.Contains(pair.Value))
                {
                    return pair.Key;
                }
            }
            return string.Empty;
        }

        public bool CheckAnimationKey(string Key)
        {
            if (m_SpriteDataDic.ContainsKey(Key))
            {
                return true;
            }
            return false;
        }

        public UIAtlas[] GetAtlasList()
        {
            return m_Atlas;
        }
    }
}
