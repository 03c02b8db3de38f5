/*
 * Runs a tabbed popup that switches among the friend list, the add-friend search and the member
 * window. A tab index is cast to Page, so 0 is FRIEND, 1 is ADD and 2 is MEMBER. SetPage shows one
 * window and disables the other two. OnDisable clears the friend list data and turns off the
 * friend notice in the bottom bar. The social buttons pass straight to Bind3PCtrl.
 */
using UnityEngine;

public class FriendMessageWindow : PopUpMessageBase
{
    enum Page
    {
        FRIEND,
        ADD,
        MEMBER,
        NONE
    }

    public FriendListWindow m_FriendListWindow;
    public SearchPlayerMessageWindow m_AddFriendWindow;
    public MemberManager m_MemberWindow;
    public TabButtonManager m_TabButtonManager;

    /// <summary>
    /// Starts at NONE so the first ClickTab(0) in Start is not skipped as a repeat.
    /// </summary>
    Page m_Page = Page.NONE;
    // Use this for initialization
    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);

        StartSound();
        m_TabButtonManager.GoIndex(0);
        ClickTab(0);
        // The member tab's position in the button list matches Page.MEMBER, and it is used only
        // when the list has at least three buttons.
        int memberTabIndex = 2;
        if(m_TabButtonManager.m_ObjTabButtonList.Count > memberTabIndex)
        {
            m_MemberWindow.CheckCanUseMemberGroup(m_TabButtonManager.m_ObjTabButtonList[memberTabIndex].transform);
        }
    }

    public void ClickTab(int _iIndex)
    {
        SetPage((Page)_iIndex);
    }

    public void ClickFacebook()
    {
        Bind3PCtrl.Instance.GetFBLogin();
    }

    public void ClickTwitter()
    {
        Bind3PCtrl.Instance.GetTWData();
    }

    public void ClickWeChatBtn()
    {
        Bind3PCtrl.Instance.GetWeChatData();
    }

    void SetPage(Page _Page)
    {
        // Clicking the tab that is already open does nothing.
        if (m_Page == _Page)
        {
            return;
        }
        switch (_Page)
        {
            case Page.FRIEND:
                ShowFriendPage();
                break;
            case Page.ADD:
                ShowAddPage();
                break;
            case Page.MEMBER:
                ShowMemberPage();
                break;
        }
        // An index with no matching case, such as NONE or anything above 2, changes no window but
        // is still recorded as the current page.
        m_Page = _Page;
    }

    void ShowFriendPage()
    {
        m_AddFriendWindow.DisableWindow();
        m_FriendListWindow.ShowWindow();
        m_MemberWindow.DisableWindow();
    }

    void ShowAddPage()
    {
        m_AddFriendWindow.ShowWindow();
        m_FriendListWindow.DisableWindow();
        m_MemberWindow.DisableWindow();
    }

    void ShowMemberPage()
    {
        m_AddFriendWindow.DisableWindow();
        m_FriendListWindow.DisableWindow();
        m_MemberWindow.ShowWindow();
    }

    void OnDisable()
    {
        m_FriendListWindow.DelData();

        DownBarManager.MonoRef.SetFrientNoticeDisplay(false);
    }

}
