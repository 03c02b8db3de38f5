/*
 * Turns a click on a machine icon into an event. It copies the icon's entrance, state and both IDs
 * into an EventPackage and raises Sender with the icon as source.
 */
using UnityEngine;
using System;

/// <summary>
/// 機檯按鈕
/// </summary>
public class MachineCustomIcon : MachineIcon
{
    public EventHandler<EventPackage> Sender;

    public class EventPackage : EventArgs
    {
        private MachineData.MachineStateType m_State;
        private MachineData.MachineEntranceType m_Enterance;

        private string m_sID;
        private int m_iID;

        public MachineData.MachineStateType State
        {
            get { return m_State; }
            set { m_State = value; }
        }
        public MachineData.MachineEntranceType Entrance
        {
            get { return m_Enterance; }
            set { m_Enterance = value; }
        }
        public string sID
        {
            get { return m_sID; }
            set { m_sID = value; }
        }
        public int iID
        {
            get { return m_iID; }
            set { m_iID = value; }
        }
    }

    private void Mission(EventPackage e)
    {
        // Invokes a local copy of the delegate, and only when a handler is attached.
        EventHandler<EventPackage> handle = Sender;
        if (Sender != null)
        {
            handle(this, e);
        }
    }

    private void OnClick()
    {
        DoSomething();
    }

    private void DoSomething()
    {
        // A new package is built on every click from the inherited icon fields.
        EventPackage package = new EventPackage();
        package.Entrance = m_Enterance;
        package.State = m_state;
        package.sID = m_sMachineID;
        package.iID = m_iMachineID;
        Mission(package);
    }
}
