/*
 * Confirmation popup for removing a machine, and InitData must supply the machine before the
 * delete button is clicked. A confirmed delete runs the shared controller and logs the
 * confirmation. It then notifies a SendMessage target with the machine ID, invokes the
 * OnClickDelBtn delegate and closes.
 */
using UnityEngine;

public class DeleteMachineMessageWindow : PopUpMessageBase
{
    private MachineData m_MachineData;
    private GameObject  m_CallbackObj;
    private string      m_strCallbackFunc;

    public delegate void    ClickDelBtn();
    public ClickDelBtn      OnClickDelBtn;

    DeleteMachineMessageCtrl    m_Ctrl = DeleteMachineMessageCtrl.Instance;

    void Start()
    {
        SortPanelDepth();
        StartSound();
        ShowBlackScreenBlock(true);
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.ENTER_THE_REMOVE_GAME_SCREEN, string.Empty, string.Empty, false);
    }

    public void InitData(MachineData _MachineData)
    {
        m_MachineData = _MachineData;
    }
    
    public void SetCallbackTarget(GameObject go, string strFunc)
    {
        m_CallbackObj     = go;
        m_strCallbackFunc = strFunc;
    }

    public void ClickDeleteButton()
    {
        m_Ctrl.DoDelectMachine(m_MachineData);
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CONFIRM_AND_REMOVE_GAME, string.Empty, string.Empty, false); 

        // Both the target and the method name are needed, and the receiver gets the machine ID
        // string as its argument.
        if(m_CallbackObj != null && string.IsNullOrEmpty(m_strCallbackFunc) == false)
        {
            m_CallbackObj.SendMessage(m_strCallbackFunc, m_MachineData.m_sMachineID);
        }

        if(OnClickDelBtn != null)
        {
            OnClickDelBtn();
        }

        ClickXButton();
    }

    public void ClickXButton()
    {
        // The delegate is cleared before closing, so a callback set for this window can't run
        // after it closes.
        OnClickDelBtn = null;
        base.ClickXButton(null);
    }
}
