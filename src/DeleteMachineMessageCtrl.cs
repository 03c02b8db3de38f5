/*
 * Singleton that removes an installed machine. It logs the delete event, deletes the asset stored
 * under the machine name and clears the recovery data kept under the machine ID.
 */
using UnityEngine;

public class DeleteMachineMessageCtrl 
{
	private static DeleteMachineMessageCtrl _Instance = new DeleteMachineMessageCtrl();
	public static DeleteMachineMessageCtrl Instance
	{
		get { return _Instance; }
	}
	
	public void DoDelectMachine(MachineData _MachineData)
	{
		Debug.Log("Start DoDelectMachine :: " + _MachineData.m_sMachineID + "  :: " + _MachineData.m_sMachineName, Debug.PrintLevel.all);
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.DELETE_MACHINE, string.Empty, string.Empty, false); 
		AstHandler.Instance.DeleteAsset(_MachineData.m_sMachineName);
        UserData.Instance.ClearRecoveryData(_MachineData.m_sMachineID);
		Debug.Log("End DoDelectMachine :: " + _MachineData.m_sMachineID + "  :: " + _MachineData.m_sMachineName, Debug.PrintLevel.all);
	}
}
