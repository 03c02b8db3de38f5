using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Drives one symbol animation prefab: its draw order, the reel symbol it covers (hidden
    /// while the prefab shows), the row it traces, and its stop and recovered-bingo clips.
    /// </summary>
    public class G84_AnimSymCtrl : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer m_Sprite;
        [SerializeField] private SpineAnimationCtrl m_SpineCtrl;

        private MeshRenderer m_SpineMesh;
        private UGUI_SymbolEx m_Symbol;
        private int m_SymbolIndex = -1;

        public int GetSymbolIndex
        {
            get { return m_SymbolIndex; }
        }

        public void SetSymbolIndex(int SymbolIndex)
        {
            m_SymbolIndex = SymbolIndex;
        }

        public void SetSymbol(UGUI_SymbolEx Sym)
        {
            m_Symbol = Sym;
        }

        public UGUI_SymbolEx GetSymbol()
        {
            return m_Symbol;
        }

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
                    m_SpineMesh = m_SpineCtrl.GetComponent<MeshRenderer>();
                }
                m_SpineMesh.sortingOrder = DepthValue;
            }
        }

        public void PlayStop()
        {
            PlayAnim("stop", false);
        }

        /// <summary>Replays the bingo clip on a scatter recovered into the special game.</summary>
        public void PlayReocverBingo()
        {
            gameObject.SetActive(true);
            PlayAnim("line", false);
        }

        private void PlayAnim(string AnimName, bool IsLoop)
        {
            if (m_SpineCtrl == null)
            {
                return;
            }
            m_SpineCtrl.m_sAnimationName = AnimName;
            m_SpineCtrl.IsLoop = IsLoop;
            m_SpineCtrl.SetCompleteEvent(null);
            m_SpineCtrl.ResetSpineAnima(-1.0f);
        }
    }
}
