using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// One symbol on a reel of the older framework: its face (type and sprite index) and the
    /// sprite that shows it, named from the sprite index (e.g. "MG_Symbol_013").
    /// </summary>
    public class Symbol : MonoBehaviour
    {
        public enum Types
        {
            Normal,
            Scatter,
            Blank,
        }

        /// <summary>A face: its type and its index in the machine's symbol table.</summary>
        public class Infomation
        {
            public Types Type;
            public int SpriteIndex;

            public Infomation(Types Type, int SpriteIndex)
            {
                this.Type = Type;
                this.SpriteIndex = SpriteIndex;
            }
        }

        [SerializeField] private string m_SpriteNameFormat = "MG_Symbol_{0:000}";

        public Infomation Info { get; private set; } = new Infomation(Types.Normal, 0);

        public void ChangeSymbol(Infomation NewInfo)
        {
            Info = NewInfo;
            UISprite _sprite = GetComponent<UISprite>();
            if (_sprite != null)
            {
                _sprite.spriteName = string.Format(m_SpriteNameFormat, NewInfo.SpriteIndex);
            }
        }
    }
}
