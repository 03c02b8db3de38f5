/*
 * Drives the message tab. Root creates the MailBoxPageCtrl once, shares it with the grid view,
 * rewires its callbacks, leaves edit mode and pulls mail from index 0 with the loader shown. A
 * finished pull and a local delete both clear the grid and rebuild every row from the controller's
 * list, but only the pull hides the loader. Close detaches the handlers and keeps the controller.
 */
using UnityEngine;

public class MessagePageWindow : MonoBehaviour
{
    [SerializeField] private Transform m_Loading;

    public MessageGridListView m_MessageGridListView;
    public GameObject m_MessageRoot;

    private MailBoxPageCtrl m_Ctrl;

    public void Root()
    {
        Init();
        UnregisterEvent();
        RegisterEvent();
        // Edit mode is reset before SetDelBtn so that the button reads EDIT on each open.
        m_MessageGridListView.m_isEdit = false;
        m_Ctrl.SendPullMailBox(0);

        m_MessageGridListView.SetDelBtn();
        m_Loading.gameObject.SetActive(true);
    }

    public void Close()
    {
        UnregisterEvent();
    }

    private void Init()
    {
        if (m_Ctrl == null)
        {
            m_Ctrl = new MailBoxPageCtrl();
        }

        m_MessageGridListView.SetCtrl(m_Ctrl);

        UnregisterEvent();
        RegisterEvent();
    }

    private void RegisterEvent()
    {
        if (m_Ctrl != null)
        {
            m_Ctrl.OnSendPullMailBoxCallback += SendPullMailBoxCallback;
            m_Ctrl.OnDelMessageItem += ReBuildMessageItem;
        }
    }

    private void UnregisterEvent()
    {
        if (m_Ctrl != null)
        {
            m_Ctrl.OnSendPullMailBoxCallback -= SendPullMailBoxCallback;
            m_Ctrl.OnDelMessageItem -= ReBuildMessageItem;
        }
    }

    private void SendPullMailBoxCallback()
    {
        m_MessageGridListView.RemoveAllListItems();
        m_MessageGridListView.GridViewInit(m_Ctrl.m_MessageListDataList);

        m_Loading.gameObject.SetActive(false);
    }

    private void ReBuildMessageItem()
    {
        m_MessageGridListView.RemoveAllListItems();
        m_MessageGridListView.GridViewInit(m_Ctrl.m_MessageListDataList);
    }
}
