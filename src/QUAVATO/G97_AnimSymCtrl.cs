/*
 * Sets the sorting order of an optional sprite renderer so an animated symbol's layering can be
 * changed.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G97_AnimSymCtrl : MonoBehaviour
    {
        [SerializeField]
        protected SpriteRenderer m_Sprite;

        public void SetDepth(int DepthValue)
        {
            // Does nothing when no sprite is assigned.
            if (m_Sprite != null)
                m_Sprite.sortingOrder = DepthValue;
        }
    }
}
