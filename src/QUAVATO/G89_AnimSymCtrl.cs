/*
 * Gives every renderer of a symbol animation one sorting order and plays its bingo clip; the
 * sprite, the Spine controller and the little-symbol controller are each optional and skipped when
 * null.
 */
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Drives one symbol's stop or bingo animation prefab: draw order, the bingo clip and the
    /// length of its loop.
    /// </summary>
    public class G89_AnimSymCtrl : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer m_Sprite;
        [SerializeField] private SpineAnimationCtrl m_SpineCtrl;
        //小畫面控制，可允許沒有
        [SerializeField] private LittleSymbolShowCtrl m_LittleSymbolCtrl;

        private MeshRenderer m_SpineMesh;

        public void SetDepth(int DepthValue)
        {
            if (m_Sprite != null)
            {
                m_Sprite.sortingOrder = DepthValue;
            }
            if (m_SpineCtrl != null)
            {
                if (m_SpineMesh == null)
                {
                    // The Spine MeshRenderer is looked up once, on the first call, and then
                    // cached.
                    m_SpineMesh = m_SpineCtrl.GetComponent<MeshRenderer>();
                }
                m_SpineMesh.sortingOrder = DepthValue;
            }
            if (m_LittleSymbolCtrl != null)
            {
                m_LittleSymbolCtrl.ChangeDepth(DepthValue);
            }
        }

        public void PlayBingo(int SymbolID = -1)
        {
            if (m_SpineCtrl != null)
            {
                m_SpineCtrl.m_sAnimationName = "line";
                m_SpineCtrl.IsLoop = false;
                m_SpineCtrl.SetCompleteEvent(null);
                // The clip is set to "line" and made non-looping, and a null completion event is
                // passed, all before ResetSpineAnima is called.
                m_SpineCtrl.ResetSpineAnima(-1.0f);
            }
            if (m_LittleSymbolCtrl != null)
            {
                m_LittleSymbolCtrl.ChangeSymbol(SymbolID);
            }
        }

        //取得Spine道具動畫時間
        public float GetLoopTime()
        {
            // Gives 0 when there is no Spine controller.
            return m_SpineCtrl != null ? m_SpineCtrl.GetAnimationTime() : 0.0f;
        }
    }
}
