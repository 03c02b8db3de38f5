using UnityEngine;

namespace QUAVATO
{
    /// <summary>Tints a group of sprites with one colour.</summary>
    public class CanvasGroupColor : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer[] m_Sprites;

        public void ChangeColor(Color TintColor)
        {
            for (int i = 0; i < m_Sprites.Length; i++)
            {
                m_Sprites[i].color = TintColor;
            }
        }
    }
}
