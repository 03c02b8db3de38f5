/*
 * Keeps a sprite animation stopped on its first frame each time the object is enabled, and starts
 * it only when Play is called.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G92_WildAppearCtrl : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer m_Sprite = null;

        [SerializeField]
        private UGUI_Sprite_Animation m_Anim = null;

        private void OnEnable()
        {
            m_Anim.enabled = false;
            m_Sprite.sprite = m_Anim.mSpriteNames[0];
        }

        public void Play()
        {
            m_Anim.enabled = true;
        }
    }
}
