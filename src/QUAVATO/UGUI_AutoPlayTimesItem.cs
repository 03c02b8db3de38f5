/*
 * Shows one choice in the auto-play count list and passes its click to the handler with the id it
 * was given. SetTImes must run before OnClick, because OnClick uses the id that SetTImes stores.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class UGUI_AutoPlayTimesItem : MonoBehaviour
    {
        public Text m_TimesLabel;
        public Text m_UnlockLvLabel;
        public GameObject m_LockObj;
        public Image m_InfinitePic;
        public Button m_btn;
        public UGUI_AutoSpinHandler m_AutoSpinHandler;

        int m_ID;

        public void SetTImes(int iTimes, bool bIsEnable, int iUnlockLv, int id)
        {
            // A count of zero or less shows the infinite image instead of a number. A disabled
            // entry is greyed at half brightness on whichever of the two is shown.
            if (iTimes > 0)
            {
                m_TimesLabel.text = iTimes.ToString();
                if (!bIsEnable)
                {
                    m_TimesLabel.color = new Color(0.5f, 0.5f, 0.5f);
                }
            }
            else
            {
                m_InfinitePic.gameObject.SetActive(true);
                m_TimesLabel.gameObject.SetActive(false);
                if (!bIsEnable)
                {
                    m_InfinitePic.color = new Color(0.5f, 0.5f, 0.5f);
                }
            }
            // The unlock label and lock object are optional and skipped when unassigned. The lock
            // shows only for disabled entries.
            if (m_UnlockLvLabel != null)
            {
                m_UnlockLvLabel.text = iUnlockLv.ToString();
            }
            if (m_LockObj != null)
            {
                m_LockObj.SetActive(!bIsEnable);
            }

            // The id is passed back unchanged to OnClickTimes. Disabled entries also have their
            // button set non-interactable.
            m_ID = id;
            m_btn.interactable = bIsEnable;
        }

        public void OnClick()
        {
            if (m_AutoSpinHandler != null)
            {
                m_AutoSpinHandler.OnClickTimes(m_ID);
            }
        }
    }
}
