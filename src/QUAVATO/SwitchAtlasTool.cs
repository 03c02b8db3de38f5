using UnityEngine;

namespace QUAVATO
{
    /// <summary>Puts every UISprite under it (hidden ones too) on another atlas, keeping the sprite names.</summary>
    public class SwitchAtlasTool : MonoBehaviour
    {
        public void SwitchAtlas(UIAtlas Atlas)
        {
            if (Atlas == null)
            {
                return;
            }
            foreach (UISprite _Sprite in GetComponentsInChildren<UISprite>(true))
            {
                _Sprite.atlas = Atlas;
            }
        }
    }
}
