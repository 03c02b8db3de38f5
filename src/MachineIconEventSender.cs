using System;
using UnityEngine;

/// <summary>
/// Put on a machine icon by MachineIconMenuManager: reports a tap (OnClick) or a press (OnPress)
/// of the icon with the machine it stands for (m_iID = the machine's sort id).
/// </summary>
public class MachineIconEventSender : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnPress,
    }

    public class OnTriggerArgs : EventArgs
    {
        public MachineData _MachineData;
    }

    public Trigger trigger = Trigger.OnClick;
    public int m_iID = 0;
    public event EventHandler OnTriggerEvent;

    private void Send()
    {
        if (OnTriggerEvent == null)
        {
            return;
        }
        OnTriggerArgs args = new OnTriggerArgs();
        args._MachineData = MachineCtrl.Instance.m_MachineDataList.Find(data => data.m_iSortID == m_iID);
        if (args._MachineData == null)
        {
            Debug.LogError("MachineIconEventSender: no machine " + m_iID);
            return;
        }
        OnTriggerEvent(this, args);
    }

    // NGUI's messages.
    void OnClick()
    {
        if (trigger == Trigger.OnClick)
        {
            Send();
        }
    }

    void OnPress(bool bIsPressed)
    {
        if (trigger == Trigger.OnPress && bIsPressed)
        {
            Send();
        }
    }
}
