/*
 * Holds the look of one collection slot. It switches between the normal and dark sprites by alpha
 * and turns its pre-close particle and change animator on or off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO {
    public class G59_SymbolCollectionObj : MonoBehaviour {
        [SerializeField]
        private GameObject m_PreCloseParticle;

        [SerializeField]
        private Animator m_ChangeAnim;

        [SerializeField]
        private UISprite m_NormalSymbol;

        [SerializeField]
        private UISprite m_DarkSymbol;

        [SerializeField]
        private GameObject m_BurstParticle;

        public void ResetItem() {
            m_PreCloseParticle.SetActive(false);
            m_BurstParticle.SetActive(false);
            m_ChangeAnim.enabled = false;
            m_DarkSymbol.alpha = 0.01f;
            m_NormalSymbol.alpha = 1;
        }

        public void PlayChangeAnim() {
            m_PreCloseParticle.SetActive(false);
            m_DarkSymbol.alpha = 0.01f;
            m_NormalSymbol.alpha = 1;
            // The animator is enabled only here, where it starts the SymbolBurstChange state;
            // ResetItem and SetSymbolDark disable it again.
            m_ChangeAnim.enabled = true;
            m_ChangeAnim.Play("SymbolBurstChange");
        }

        public void SetSymbolDark() {
            m_PreCloseParticle.SetActive(false);
            m_ChangeAnim.enabled = false;
            m_DarkSymbol.alpha = 1;
            m_NormalSymbol.alpha = 0.01f;
        }

        public void PreClose() {
            // Only turns the particle on; PlayChangeAnim, SetSymbolDark and ResetItem turn it off.
            m_PreCloseParticle.SetActive(true);
        }
    }
}
