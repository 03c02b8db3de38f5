using System;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// One feature wild: it appears over reel x, row y, then changes; the animator's events call
    /// OnAppearAnimEnd and OnChangeAnimEnd. ChangeSymbolBeWild turns the reel symbol under it
    /// into the feature wild (symbol 4).
    /// </summary>
    public class G84_FeatureWildCtrl : MonoBehaviour
    {
        private const short c_FeatureWildID = 4;

        public Action Event_AppearComplete;
        public Action<G84_FeatureWildCtrl> Event_ChangeComplete;

        [SerializeField] private UGUI_WheelBlockControllerEx m_WheelCtrl;
        [SerializeField] private Animator m_Anim;
        [SerializeField] private Image m_SymbolImage;
        [SerializeField] private Sprite[] m_SymbolSprites;

        private int m_WheelIndex;
        private int m_RowIndex;

        public void ShowAppear(int x, int y, int SpriteIndex)
        {
            m_WheelIndex = x;
            m_RowIndex = y;
            transform.position = m_WheelCtrl.GetSymbolByVisibleSortedIndex(x, y).transform.position;
            if (SpriteIndex >= 0 && SpriteIndex < m_SymbolSprites.Length)
            {
                m_SymbolImage.sprite = m_SymbolSprites[SpriteIndex];
            }
            gameObject.SetActive(true);
            m_Anim.Play("Appear", 0, 0f);
        }

        /// <summary>Animation event: the wild is in place, the change follows.</summary>
        public void OnAppearAnimEnd()
        {
            if (Event_AppearComplete != null)
            {
                Event_AppearComplete();
            }
            m_Anim.Play("Change", 0, 0f);
        }

        /// <summary>Animation event: the change has played.</summary>
        public void OnChangeAnimEnd()
        {
            if (Event_ChangeComplete != null)
            {
                Event_ChangeComplete(this);
            }
        }

        public void ChangeSymbolBeWild()
        {
            m_WheelCtrl.GetSymbolByVisibleSortedIndex(m_WheelIndex, m_RowIndex).ChangeSymbol(m_WheelCtrl.GetSymbolInfo(c_FeatureWildID));
        }
    }
}
