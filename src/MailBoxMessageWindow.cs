/*
 * Popup that shows the mailbox. On Start it sets up the popup, resets the social message count and
 * opens the message page, which asks MailBoxMessageCtrl to pull mail behind a loading block. While
 * enabled it listens to the ctrl's pull and delete events: a pull fills the grid and hides the
 * loading block, and a delete rebuilds the grid from the ctrl's cached list. NewsPage instead
 * clears the grid and switches to a web view.
 */
using UnityEngine;
using Ark;

public class MailBoxMessageWindow : PopUpMessageBase
{

    private MailBoxMessageCtrl m_Ctrl = MailBoxMessageCtrl.Instance;
    public GameObject m_NewsRoot;
    public GameObject m_MessageRoot;
    public MessageGridListView m_MessageGridListView;
    public GameObject m_NoMessageGameObj;
    public TabButtonManager m_TabButton;

    public delegate void GetSignPrompt();
    /// <summary>
    /// Static, so its subscribers are shared by every window instance, and this class never removes
    /// them.
    /// </summary>
    public static GetSignPrompt OnGetSignPrompt;
    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        ShowLoadingScreenBlock(false);
		StartSound();
     
        // Paired with the false call in OnDisable, so the lobby bar stays static only while this
        // window is up.
        EfficacyControler.SetLobbyBarPanelStatic(true);
        SocialNoticeBroadcastCtrl.Instance.MsgCount =0;
        // OnEnable runs before Start, so the pull event handler is already subscribed when this
        // request goes out.
        MessagePage();
    }

    enum Page
    {
        NONE = -1,
        NEWS = 0,
        MESSAGE,
    };

    private void NewsPage()
    {
        Debug.LogError("NewsPageNewsPageNewsPageNewsPageNewsPageNewsPageNewsPage");
        m_MessageGridListView.RemoveAllListItems();
        // Resetting panel position and clip offset together returns the scroll view to its
        // starting offset.
        m_MessageGridListView.m_Panel.transform.localPosition = Vector3.zero;
        m_MessageGridListView.m_Panel.clipOffset = Vector2.zero;
        NewsWeb newsWebObj = m_NewsRoot.GetComponent<NewsWeb>();
        if (newsWebObj != null)
        {
            newsWebObj.BigWindow = false;
        }

        newsWebObj.OpenWebView(null);



        m_NewsRoot.SetActive(true);
        m_MessageRoot.SetActive(false);
       
    }

    private void MessagePage()
    {
        // Leaves edit mode before loading so the fresh list shows in normal mode.
        m_MessageGridListView.m_isEdit = false;

        m_Ctrl.SenePullMailBox(0);
        // SenePullMailBoxCallback hides this block once a pull succeeds and parses.
        ShowLoadingScreenBlock(true);
        m_NewsRoot.SetActive(false);
        m_MessageRoot.SetActive(true);


        m_MessageGridListView. SetDelBtn();
       
        
    }

    private void SenePullMailBoxCallback(string sArkType,
                                        ArkClient.ResultStatus status,
                                        JSON cmdData,
                                        string sSN,
                                        ArkConnModule www,
                                        JSON extraLocalData)
    {
       
        // Reached only through the ctrl's static event, which fires after m_MessageListDataList
        // has been rebuilt, so the list is not null here.
        m_MessageGridListView.GridViewInit(m_Ctrl.m_MessageListDataList);
        m_NoMessageGameObj.SetActive(m_Ctrl.m_MessageListDataList.Count == 0);
        ShowLoadingScreenBlock(false);
    }

    /// <summary>
    /// Called through OnDelMessageItem after the ctrl removes an entry; clearing first keeps old
    /// rows from staying beside the rebuilt ones.
    /// </summary>
    private void ReBuildMessageItem()
    {
        m_MessageGridListView.RemoveAllListItems();
        m_MessageGridListView.GridViewInit(m_Ctrl.m_MessageListDataList);
        m_NoMessageGameObj.SetActive(m_Ctrl.m_MessageListDataList.Count == 0);
    }

    public void ClickClose()
    {

        // The sign prompt hook runs before ClickXButton closes the popup.
        if (OnGetSignPrompt != null)
        {
            OnGetSignPrompt();
        }

        ClickXButton(null);
    }

    void OnEnable()
    {
        // Subscribing here and removing in OnDisable keeps both events from calling a disabled
        // window.
        MailBoxMessageCtrl.s_SenePullMailBoxCallback += SenePullMailBoxCallback;
        MailBoxMessageCtrl.Instance.OnDelMessageItem += ReBuildMessageItem;
    }

    void OnDisable()
    {
        EfficacyControler.SetLobbyBarPanelStatic(false);
        MailBoxMessageCtrl.s_SenePullMailBoxCallback -= SenePullMailBoxCallback;
        MailBoxMessageCtrl.Instance.OnDelMessageItem -= ReBuildMessageItem;
    }
}
