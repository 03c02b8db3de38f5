/*
 * Swaps the sprites of a free-game symbol image. ChangeSprite picks from m_SpriteAry and mirrors
 * the choice onto the light image, while ChangeOddsSybmol picks a per-wheel odds sprite from an
 * inspector-edited table.
 */
namespace QUAVATO
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class G107_FGSymbolEX : MonoBehaviour
    {
        [SerializeField]
        private Image m_Image;
        [SerializeField]
        private Image m_ImageLight;
        [SerializeField]
        private bool m_bNeedNativeSize;
        [SerializeField]
        private Sprite[] m_SpriteAry;

        [Header("OddsSymbolList")]
        public OddsSymbolListTable m_OddsList = new OddsSymbolListTable();

        [NonSerialized]
        public int m_iSpriteIndex;

        /// <summary>
        /// An index at or past the array length, or a missing m_Image, leaves both the sprite and
        /// m_iSpriteIndex unchanged.
        /// </summary>
        public void ChangeSprite(int _index)
        {
            if (_index >= this.m_SpriteAry.Length)
                return;
            if (this.m_Image == null)
                return;
            this.m_iSpriteIndex = _index;
            this.m_Image.sprite = this.m_SpriteAry[_index];
            m_ImageLight.sprite = m_Image.sprite;

            if (this.m_bNeedNativeSize)
            {
                this.m_Image.SetNativeSize();
            }
        }

        public void ChangeOddsSybmol(int _wheelIndex, int _oddsIndex)
        {
            // Changes only the main image. The light image and m_iSpriteIndex keep their previous
            // values.
            m_Image.sprite = m_OddsList[_wheelIndex].m_OddsAry[_oddsIndex];
        }

        [Serializable]
        public class OddsSymbolListTable : ReorderableList<OddsListInfo>
        { }

        [Serializable]
        public class OddsListInfo
        {
            public Sprite[] m_OddsAry;
        }
    }
}
