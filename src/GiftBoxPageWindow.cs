/*
 * Drives the gift-box tab. Root creates a GiftBoxPageCtrl on first use, rewires its two callbacks,
 * asks it for the gift list and shows the loading marker. The pull callback either fills the grid
 * view from the controller's GiftDataList or pops an error. Collecting runs the other way: a list
 * item calls CollectItem, the controller sends the request, and CollectGiftCallback hands the
 * result to the grid view. Close only detaches the handlers and keeps the controller for the next
 * Root.
 */
using UnityEngine;

public class GiftBoxPageWindow : MonoBehaviour
{
    [SerializeField]
    private Transform m_Loading;

    [SerializeField]
    private GiftBoxGridListView m_ListView;

    private GiftBoxPageCtrl m_Ctrl;

    public void Root()
    {
        Init();

        SendPullGiftBox();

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
            m_Ctrl = new GiftBoxPageCtrl();
        }

        // Removing before adding keeps each handler attached once when Root runs again on the same
        // controller, so a single reply isn't handled twice.
        UnregisterEvent();
        RegisterEvent();
    }

    //Pull Gift Box
    private void SendPullGiftBox()
    {
        m_Ctrl.SendGetGiftInfo();
    }

    private void RegisterEvent()
    {
        if (m_Ctrl != null)
        {
            m_Ctrl.OnPullGiftBoxCallback += PullGiftBoxCallback;
            m_Ctrl.OnCollectGiftCallback += CollectGiftCallback;
        }
    }

    private void UnregisterEvent()
    {
        if (m_Ctrl != null)
        {
            m_Ctrl.OnPullGiftBoxCallback -= PullGiftBoxCallback;
            m_Ctrl.OnCollectGiftCallback -= CollectGiftCallback;
        }
    }

    private void PullGiftBoxCallback(bool _isSuccess)
    {
        if (_isSuccess)
        {
            m_ListView.GridViewInit(m_Ctrl.GiftDataList);
        }
        else
        {
            Debug.LogError("[GiftBox] pull gift box is fail ");
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                "[GiftBox] Error!! pull gift box is fail !!",
                null, null, false, true);
        }
        // Runs on success and failure alike, so the loader shown in Root is hidden after any pull
        // reply.
        m_Loading.gameObject.SetActive(false);
    }

    private void CollectGiftCallback(GiftBoxPageCtrl.CollectGiftData _CollectData)
    {
        if (_CollectData != null)
        {
            m_ListView.CollectGiftItem(_CollectData);
        }
        else
        {
            Debug.LogError("[GiftBox] collect gift box is fail ");
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                "[GiftBox] Error!! collect gift box is fail !!",
                null, null, false, true);
        }
    }

    public void CollectItem(GiftBoxPageCtrl.GiftBoxData _Data)
    {
        m_Ctrl.SendCollectGift(_Data.sGiftID);
    }
}
