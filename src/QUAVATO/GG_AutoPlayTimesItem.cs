/*
 * Drives one entry of an auto-play count menu. SetTImes fills it from a count, an enabled flag and
 * an unlock level, and OnClick later reports the stored count through Event_OnClick. A count of -1
 * shows the infinite picture in place of the number, and a disabled entry is greyed, shows its
 * lock object and cannot be pressed.
 */
using System;
using QUAVATO.GenericGameDataSet;
using UnityEngine;
using UnityEngine.UI;
namespace QUAVATO
{
    public class GG_AutoPlayTimesItem : MonoBehaviour
    {
        public Action<int> Event_OnClick;
    
        public Text m_TimesLabel;
        public Text m_UnlockLvLabel;
        public GameObject m_LockObj;
        public Image m_InfinitePic;
        public Button m_btn;

        /// <summary>
        /// Stays -1 until SetTImes runs, so a click before that reports -1, the infinite value.
        /// </summary>
        private int m_iTime = -1;
    
        public void SetTImes(int iTimes,bool bIsEnable,int iUnlockLv)
        {
            if (iTimes > 0)
            {
                m_TimesLabel.text = iTimes.ToString();

                if (!bIsEnable)
                {
                    m_TimesLabel.color = new Color(0.5f,0.5f,0.5f);
                }
            }
            else if (iTimes == -1)
            {
                m_InfinitePic.gameObject.SetActive(true);
                m_TimesLabel.gameObject.SetActive(false);
                
                if (!bIsEnable)
                {
                    m_InfinitePic.color = new Color(0.5f,0.5f,0.5f);
                }
            }
            else
            {
                // Zero, or any negative other than -1, logs an error but still falls through, so
                // the unlock label, lock, button and stored count are set anyway.
                Debug.LogError("SetTImes : iTimes == 0 is Error");
            }
            
            if (m_UnlockLvLabel != null)
            {
                m_UnlockLvLabel.text = iUnlockLv.ToString();
            }
        
            if (m_LockObj != null)
            {
                m_LockObj.SetActive(!bIsEnable);
            }

            m_iTime = iTimes;
            m_btn.interactable = bIsEnable;
        }
    
    
        public void OnClick()
        {
            if (Event_OnClick != null)
            {
                Event_OnClick(m_iTime);
            }
        }

        /// <summary>
        /// Dropping the delegate releases every listener when the entry is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            Event_OnClick = null;
        }
    }
}
