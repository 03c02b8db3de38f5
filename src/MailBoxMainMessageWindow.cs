/*
 * Hosts the mailbox popup with a gift-box tab and a message tab. Start sets up the popup, lights
 * each red dot from SocialNoticeBroadcastCtrl's counts and picks the opening tab through
 * m_TabButton. Showing a tab activates its window and runs its Root, closes the other one, and
 * zeroes that tab's count so its dot goes out. The lobby bar is held static from Start and
 * released in OnDisable.
 */
using UnityEngine;

public class MailBoxMainMessageWindow : PopUpMessageBase
{
    private enum Page
    {
        NONE = -1,
        GIFT_BOX,
        MESSAGE
    }

    [SerializeField] private MessagePageWindow m_MessagePageWindow;
    [SerializeField] private GiftBoxPageWindow m_GiftBoxPageWindow;

    [SerializeField]
    private RedDotNotification m_MessageNoticeSp;
    [SerializeField]
    private RedDotNotification m_GiftNoticeSp;

    public TabButtonManager m_TabButton;

    private Page m_PageType = Page.NONE;

    private void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        StartSound();
        EfficacyControler.SetLobbyBarPanelStatic(true);

        SetMessageNotice();
        SetGiftNotice();

        int iGiftCount = SocialNoticeBroadcastCtrl.Instance.GiftCount;
        int iMsgCount = SocialNoticeBroadcastCtrl.Instance.MsgCount;
        // The message tab opens first only when there are messages and no gifts. For example, 3
        // messages and 1 gift still opens the gift box, and so do 0 and 0.
        if (iMsgCount > 0 && iGiftCount == 0)
        {
            // Index 1 matches Page.MESSAGE and the MESSAGE branch of TabButtonClick.
            m_TabButton.GoIndex(1);
        }
        else
        {
            m_TabButton.GoIndex((int)Page.GIFT_BOX);
        }
    }

    private void SetGiftNotice()
    {
        m_GiftNoticeSp.SetActive(SocialNoticeBroadcastCtrl.Instance.GiftCount > 0);
    }

    private void SetMessageNotice()
    {
        m_MessageNoticeSp.SetActive(SocialNoticeBroadcastCtrl.Instance.MsgCount > 0);
    }

    private void SetPage()
    {
        if (m_PageType == Page.GIFT_BOX)
        {
            GiftBoxPage();
            SocialNoticeBroadcastCtrl.Instance.GiftCount = 0;
            SetGiftNotice();
        }
        else if (m_PageType == Page.MESSAGE)
        {
            MessagePage();
            SocialNoticeBroadcastCtrl.Instance.MsgCount = 0;
            SetMessageNotice();
        }
    }

    public void TabButtonClick(int _iSelectIndex)
    {
        PrefabSingleton<CommSound>.Instance.PlaySound(CommSound.SOUND_ID.PAGE_DOWN);
        // Any index other than 0 or 1 keeps the previous page type. While that type is still NONE,
        // SetPage shows nothing.
        if (_iSelectIndex == 0)
        {
            m_PageType = Page.GIFT_BOX;
        }
        else if (_iSelectIndex == 1)
        {
            m_PageType = Page.MESSAGE;
        }
        SetPage();
    }

    private void GiftBoxPage()
    {
        m_GiftBoxPageWindow.gameObject.SetActive(true);
        m_MessagePageWindow.gameObject.SetActive(false);
        m_GiftBoxPageWindow.Root();
        m_MessagePageWindow.Close();
    }

    private void MessagePage()
    {
        m_GiftBoxPageWindow.gameObject.SetActive(false);
        m_MessagePageWindow.gameObject.SetActive(true);
        m_MessagePageWindow.Root();
        m_GiftBoxPageWindow.Close();
    }

    public void ClickClose()
    {
        base.ClickXButton(null);
    }

    private void OnDisable()
    {
        EfficacyControler.SetLobbyBarPanelStatic(false);
    }
}
