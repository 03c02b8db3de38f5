/// <summary>
/// The down bar collect button's window (COLLECT_MESSAGE): the page of coupons friends shared from
/// their big wins, shown when it opens. (The Facebook invite rewards page is not held.)
/// </summary>
public class CollectMessageWindow : PopUpMessageBase
{
    public CouponShareListMessageWindow m_CouponShareListMessageWindow;

    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);

        StartSound();
        m_CouponShareListMessageWindow.ShowWindow();
    }

    void OnDisable()
    {
        // The list is asked again the next time the window opens.
        m_CouponShareListMessageWindow.CleanData();
    }
}
