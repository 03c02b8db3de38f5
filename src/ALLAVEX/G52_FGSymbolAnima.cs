using System.Collections;
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// The free game symbol drawn over one board cell of machine 52: hidden, flickering while
    /// the reels may still bring a free game, plain (at once or after a delay), or in its
    /// after-win look.
    /// </summary>
    public class G52_FGSymbolAnima : MonoBehaviour
    {
        [SerializeField] private UISprite m_Sprite;
        [SerializeField] private UISpriteAnimation m_FlickerAnima;
        [SerializeField] private string m_sNormalSprite;
        [SerializeField] private string m_sWinAnimaLostSprite;
        [SerializeField] private float m_fDelayShowTime = 0.5f;

        /// <summary>True while a delayed plain show is waiting.</summary>
        [HideInInspector] public bool m_bDelayReadyToShow;

        public void ShowSprite() { m_Sprite.enabled = true; }
        public void HideSprite() { m_Sprite.enabled = false; }
        public void SetFGNormalSymbolSprite() { m_Sprite.spriteName = m_sNormalSprite; }
        public void SetWinAnimaLostSprite() { m_Sprite.spriteName = m_sWinAnimaLostSprite; }

        public void PlayFGSymbolFlickerAnima()
        {
            ShowSprite();
            if (m_FlickerAnima != null)
            {
                m_FlickerAnima.enabled = true;
            }
        }

        public void StopSymbolAnima()
        {
            StopAllCoroutines();
            m_bDelayReadyToShow = false;
            if (m_FlickerAnima != null)
            {
                m_FlickerAnima.enabled = false;
            }
        }

        public void DelayShowFGNormalSymbol()
        {
            StartCoroutine(DelayShow());
        }

        private IEnumerator DelayShow()
        {
            m_bDelayReadyToShow = true;
            yield return new WaitForSeconds(m_fDelayShowTime);
            m_bDelayReadyToShow = false;
            SetFGNormalSymbolSprite();
            ShowSprite();
        }
    }
}
