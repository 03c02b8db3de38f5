/*
 * Forwards piggy bank button clicks to PiggyBankCtrl's shared instance, plays the save and unlock
 * sounds through the assigned AudioCtrlManager, and shows or hides a hand hint.
 */
using UnityEngine;
using DG.Tweening;

public class PiggyBankBtn : MonoBehaviour
{
    public AudioCtrlManager m_AudioCtrlManager = null;
    public GameObject m_PiggyHand = null;

    public void PlaySaveSound()
    {
        m_AudioCtrlManager.PlaySound("piggybank_savecoin");
    }

    public void PlayBreakSound()
    {
        m_AudioCtrlManager.PlaySound("piggybank_unlock");
    }

    public void OnClick()
    {
        PiggyBankCtrl.s_monoRef.onClickPiggyBank();
    }

    public void CanGetReward(bool _val)
    {
        if (m_PiggyHand == null)
        {
            return;
        }
        // SetActive is called only when the hint's state differs from the requested one; with no
        // hint assigned the call does nothing.
        if (_val && !m_PiggyHand.activeInHierarchy)
        {
            m_PiggyHand.SetActive(true);
        }
        else if (!_val && m_PiggyHand.activeInHierarchy)
        {
            m_PiggyHand.SetActive(false);
        }
    }
}
