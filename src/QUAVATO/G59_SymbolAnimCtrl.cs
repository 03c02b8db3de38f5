/*
 * Sets the draw depth of a wheel-stop symbol animation's sprite.
 */
using UnityEngine;

using QUAVATO;

namespace QUAVATO {
    /// <summary>
    /// 停輪圖騰動畫控制器
    /// </summary>
    public class G59_SymbolAnimCtrl : MonoBehaviour {
        [SerializeField]
        private UISprite m_AnimSprite;

        public void SetDepth(int _depth) {
            m_AnimSprite.depth = _depth;
        }
    }
}
