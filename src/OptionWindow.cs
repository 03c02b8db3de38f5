/*
 * Popup with two buttons that only close it, and a close button that cancels the pending purchase
 * through BuyCtrl before closing.
 */
using UnityEngine;

public class OptionWindow : PopUpMessageBase 
{
    private JSON m_payData;

    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
    }

    public void ClickBtn1()
    {
        ClickXButton(null);
    }

    public void ClickBtn2()
    {
        ClickXButton(null);
    }

    public void SetData(JSON jsonData)
    {
        m_payData = jsonData;
    }

    public void ClickClose()
    {
        DoCancel();

        ClickXButton(null);
    }

    /// <summary>
    /// Does nothing when no BuyCtrl instance exists.
    /// </summary>
    public void DoCancel()
    {
        if (BuyCtrl.Instance != null)
        {
            BuyCtrl.Instance.DoCancelBuy();
        }
    }
}
