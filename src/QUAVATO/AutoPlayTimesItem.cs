/*
 * Fills one auto-play menu entry: a positive count shows as a number, and zero or less swaps in
 * the infinite picture. A disabled entry is greyed to half brightness and shows its lock object,
 * and the optional unlock-level label gets the given level.
 */
using UnityEngine;

namespace QUAVATO
{
    public class AutoPlayTimesItem : MonoBehaviour
    {
        public UILabel m_TimesLabel;
        public UILabel m_UnlockLvLabel;
        public GameObject m_LockObj;
        public UISprite m_InfinitePic;

        public void SetTImes(int iTimes, bool bIsEnable, int iUnlockLv)
        {
            if (iTimes > 0) {
                m_TimesLabel.text = iTimes.ToString();

                if (!bIsEnable) {
                    m_TimesLabel.color = new Color(0.5f, 0.5f, 0.5f);
                }
            }
            else {
                m_InfinitePic.gameObject.SetActive(true);
                m_TimesLabel.gameObject.SetActive(false);

                if (!bIsEnable) {
                    m_InfinitePic.color = new Color(0.5f, 0.5f, 0.5f);
                }
            }

            if (m_UnlockLvLabel != null) {
                m_UnlockLvLabel.text = iUnlockLv.ToString();
            }

            if (m_LockObj != null) {
                m_LockObj.SetActive(!bIsEnable);
            }
        }
    }
}
