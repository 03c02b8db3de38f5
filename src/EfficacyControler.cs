using UnityEngine;

/// <summary>
/// Performance switches: while a full-screen window covers the lobby, the lobby bars and the machine
/// strip are marked static so NGUI stops rebuilding them; unused assets can be unloaded.
/// </summary>
public static class EfficacyControler
{
    public static void SetLobbyBarPanelStatic(bool bStatic)
    {
        if (TopBarManager.MonoRef != null)
        {
            TopBarManager.MonoRef.SetMainPanelStatic(bStatic);
        }
        if (DownBarManager.MonoRef != null)
        {
            DownBarManager.MonoRef.SetMainPanelStatic(bStatic);
        }
    }

    public static void SetLobbyMachinePanelStatic(bool bStatic)
    {
        if (MachineIconMenuManager.MonoRef != null)
        {
            MachineIconMenuManager.MonoRef.SetMachineMainPanelStatic(bStatic);
        }
    }

    public static void UnloadUnesedAsset()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}
