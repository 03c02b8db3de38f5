/*
 * Popup asking whether to download a machine: collecting queues the download by name, shows the
 * download bar on every icon with that name and destroys the popup.
 */
using UnityEngine;

public class MachineDownloadMessageWindow : PopUpMessageBase
{
    private string m_sMachineName;

    public string _sMachineName
    {
        get { return m_sMachineName; }
        set { m_sMachineName = value; }
    }

    void Start()
    {
        ShowBlackScreenBlock();
        SortPanelDepth();

		// When GetNetwork returns 2 the download starts at once, so _sMachineName must be set
		// before Start runs.
		if (Ark.ArkLog.GetNetwork() == 2) {
			ClickCollectButton ();
		}
    }

    public void ClickCollectButton()
    {
        MachineDownloadManager.Instance.AddDownload(_sMachineName);

        MachineIcon[] _aryMachineIcon = MachineIconMenuManager.MonoRef.m_MachineIconBuilder.m_MachineIconAry;
        for (int i = 0; i < _aryMachineIcon.Length; ++i)
        {
            if (_aryMachineIcon[i].m_sMachineName == _sMachineName)
            {
                _aryMachineIcon[i].SetDownloadBarVisible(true);
            }
        }

        PopUpMessageCtrl.DestroyPopUpMessageMult(gameObject);
    }

    public void ClickCancelButton()
    {
        PopUpMessageCtrl.DestroyPopUpMessageMult(gameObject);
    }

}
