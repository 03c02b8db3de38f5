/*
 * Fills one reward view with an item sprite, an optional bet label and an optional amount badge,
 * and reports whether the item could be shown. SetItemData returns false and leaves the labels
 * untouched when DropItemManager is missing or has no sprite for the name. ActivityMissionManager
 * then hides the view and does not open the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia {
    public class ActivityMissionRewardItem : MonoBehaviour {
        [SerializeField]
        private Image m_ItemImage = null;
        [SerializeField]
        private Text m_betText = null;
        [SerializeField]
        private Text m_AmountText = null;
        [SerializeField]
        private RectTransform m_AmountBgRT = null;
        public bool SetItemData(string _sName, string _sbetText, string _sAmountText) {
            if (DropItemManager.Instance != null) {
                Sprite _Sprite = DropItemManager.Instance.GetItemSprite(_sName);
                if (_Sprite != null) {
                    m_ItemImage.sprite = _Sprite;
                }
                else {
                    return false;
                }
            }
            else {
                return false;
            }
            // Null or empty text hides a label rather than showing it blank.
            if (m_betText != null) {
                if (!string.IsNullOrEmpty(_sbetText)) {
                    m_betText.text = _sbetText;
                    if (!m_betText.gameObject.activeSelf) {
                        m_betText.gameObject.SetActive(true);
                    }
                }
                else {
                    m_betText.gameObject.SetActive(false);
                }
            }
            if (m_AmountText != null) {
                if (!string.IsNullOrEmpty(_sAmountText)) {
                    m_AmountText.text = "x" + _sAmountText;
                    // Badge width grows with the text length plus one for the leading x: an amount
                    // of "120" gives (3 + 1) * 7.5 + 5 = 35 wide and 22 high.
                    m_AmountBgRT.sizeDelta = new Vector2((_sAmountText.Length + 1)*7.5f + 5, 22.0f);
                    if (!m_AmountText.gameObject.activeSelf) {
                        m_AmountText.gameObject.SetActive(true);
                    }
                }
                else {
                    m_AmountText.gameObject.SetActive(false);
                }
            }
            return true;
        }
    }
}
