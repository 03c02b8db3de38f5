/*
 * Holds a shared list of machine data through one static instance.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 機檯按鈕總控, 與資訊流
/// </summary>
public class MachineCtrl
{
    public List<MachineData> m_MachineDataList = new List<MachineData>();
    public static MachineCtrl Instance = new MachineCtrl();
}
