/*
 * Moves a flash sale button between a shown anchor and a hidden anchor when BuyCtrl reports that
 * the sale is or is not available. It also ignores clicks while the flash sale page reports that
 * it is showing. Start subscribes to both sources and sets the first position; OnDestroy
 * unsubscribes.
 */
using UnityEngine;

public class FishHunterFlashSaleButton : MonoBehaviour
{
    public Transform m_ShowBtnTrans;
    public Transform m_HideBtnTrans;
    public Transform m_ButtonTrans;

    /// <summary>
    /// Starts false, so a first call to hide does not move the button.
    /// </summary>
    private bool m_bIsShowingBtn;
    private bool m_bIsBtnEnabled = true;

    void Start ()
    {
        FishHunterFlashSalePage.s_ShowCallback += SetButtonEnable;
        BuyCtrl.Instance.RegisterFHFlashSale(ShowOrHideButton);
        if(BuyCtrl.Instance.IsFHFlashSaleAvailable())
        {
            ShowOrHideButton(true);
        }
        else
        {
            ShowOrHideButton(false);
        }
    }

    void OnDestroy()
    {
        FishHunterFlashSalePage.s_ShowCallback -= SetButtonEnable;
        BuyCtrl.Instance.UnregisterFHFlashSale(ShowOrHideButton);
    }

    public void OnClickButton()
    {
        if (m_bIsBtnEnabled && BuyCtrl.Instance.IsFHFlashSaleAvailable())
        {
            BuyCtrl.Instance.FHFlashSalePopUp();
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_FIRSTPURCHASE_OPEN, string.Empty, string.Empty, false);
        }
    }

    void ShowOrHideButton(bool _isOn)
    {
        if(_isOn)
        {
            // The button moves only when its shown or hidden state actually changes.
            if (!m_bIsShowingBtn)
            {
                m_ButtonTrans.position = m_ShowBtnTrans.position;
                m_bIsShowingBtn = true;
            }
        }
        else
        {
            if (m_bIsShowingBtn)
            {
                m_ButtonTrans.position = m_HideBtnTrans.position;
                m_bIsShowingBtn = false;
            }
        }
    }

    void SetButtonEnable(bool _bEnable)
    {
        // The value is inverted: a page that is showing (true) disables clicks.
        m_bIsBtnEnabled = !_bEnable;
    }
}
