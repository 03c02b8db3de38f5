/*
 * Switches the bet add and minus buttons between their normal and pressed looks. Start caches each
 * button's Image and hides every pressed overlay. AddBtnPressed and MinusBtnPressed then show or
 * hide the matching overlay and the shared m_BaseUIPressed, and clear the normal image's alpha
 * while pressed. SetBtnActive shows or hides both buttons together.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia {
    public class BetBtnCtrl : MonoBehaviour {

        [SerializeField]
        private GameObject m_AddBtn;
        [SerializeField]
        private GameObject m_AddBtnPressed;
        [SerializeField]
        private GameObject m_MinusBtn;
        [SerializeField]
        private GameObject m_MinusBtnPressed;
        [SerializeField]
        private GameObject m_BaseUIPressed;

        /// <summary>
        /// Cached in Start; the pressed calls skip the alpha change if they run before Start has
        /// set these.
        /// </summary>
        private Image m_AddBtnImage;
        private Image m_MinusBtnImage;

        private void Start() {
            m_AddBtnImage = m_AddBtn.GetComponent<Image>();
            m_MinusBtnImage = m_MinusBtn.GetComponent<Image>();
            if (m_BaseUIPressed != null) {
                m_BaseUIPressed.SetActive(false);
            }
            if (m_AddBtnPressed != null) {
                m_AddBtnPressed.SetActive(false);
            }
            if (m_MinusBtnPressed != null) {
                m_MinusBtnPressed.SetActive(false);
            }
        }

        public void SetBtnActive(bool active) {
            if (m_AddBtn != null) {
                m_AddBtn.SetActive(active);
            }
            if (m_MinusBtn != null) {
                m_MinusBtn.SetActive(active);
            }
        }

        public void AddBtnPressed(bool active) {
            if (m_AddBtnPressed != null) {
                m_AddBtnPressed.SetActive(active);
            }
            if (m_AddBtnImage != null) {
                Color color = m_AddBtnImage.color;
                // Pressed hides the normal image through alpha instead of deactivating it, so its
                // GameObject stays active while the pressed overlay shows.
                if (active) {
                    color.a = 0;
                }
                else {
                    color.a = 255;
                }
                m_AddBtnImage.color = color;
            }
            // m_BaseUIPressed is shared by both buttons, so releasing either one hides it even if
            // the other is still pressed.
            if (m_BaseUIPressed != null) {
                m_BaseUIPressed.SetActive(active);
            }
        }

        public void MinusBtnPressed(bool active) {
            if (m_MinusBtnPressed != null) {
                m_MinusBtnPressed.SetActive(active);
            }
            if (m_MinusBtnImage != null) {
                Color color = m_MinusBtnImage.color;
                if (active) {
                    color.a = 0;
                }
                else {
                    color.a = 255;
                }
                m_MinusBtnImage.color = color;
            }
            if (m_BaseUIPressed != null) {
                m_BaseUIPressed.SetActive(active);
            }
        }
    }
}
