/*
 * Queues machine downloads so that only one runs at a time, through a single static instance
 * listening to AstDownloader's start, progress and end events. AddDownload appends a name that is
 * not yet queued, marks the matching lobby icons as waiting, and starts the download when nothing
 * is running. The head of m_DownloadList is the download in progress. Progress goes out through
 * the two static delegates, and the end event resets the icons, logs the download and starts the
 * next name.
 */
using System.Collections.Generic;
using UnityEngine;

public class MachineDownloadManager
{
	public delegate void GetDownloadAmountDelegate(float _fAmount, float _fMax, bool _isFinsih);
	public delegate void GetDownloadBarDisplayDelegate(bool _isShow);
	public static GetDownloadAmountDelegate OnGetDownloadAmountDelegate = null;
	public static GetDownloadBarDisplayDelegate OnGetDownloadBarDisplayDelegate = null;

	float m_fDownloadAmount;
	string m_MachineID;
    string m_MachineName;
    int m_iDownloadCount;
    /// <summary>
    /// Queue of machine names; index 0 is being downloaded and the rest wait in order.
    /// </summary>
    List<string> m_DownloadList = new List<string>();
    /// <summary>
    /// True between a start and an end event; AddDownload starts a download only while this is
    /// false.
    /// </summary>
    bool m_isDownloadNow;

	static MachineDownloadManager m_instance = new MachineDownloadManager();
	public static MachineDownloadManager Instance
	{
		get
		{
			return MachineDownloadManager.m_instance;
		}
	}

	private MachineDownloadManager()
    {
		// One handler takes all three events and tells them apart by the asset data's step.
		AstDownloader.StartDownloadEvent += new AstDelegate(AstLoadingHandler);
		AstDownloader.PrgsDownloadEvent += new AstDelegate(AstLoadingHandler);
		AstDownloader.EndDownloadEvent += new AstDelegate(AstLoadingHandler);
    }

    public void Init()
    {
        Reset();
    }

    public void Reset()
    {
        m_DownloadList.Clear();
        m_isDownloadNow = false;
    }
	public void AddDownload(string _sMachineName)
	{
        Debug.Log("AddDownload " + _sMachineName);
        // A name that is already queued or in progress is dropped, so it is never added twice.
        for (int iLoop = 0; iLoop < m_DownloadList.Count; iLoop++)
        {
            Debug.Log(" m_DownloadList[" + iLoop + "]:  " + m_DownloadList[iLoop]);
            if (_sMachineName == m_DownloadList[iLoop])
            {
                return;
            }
        }
		m_DownloadList.Add(_sMachineName);
		MachineIcon[] iconAry = MachineIconMenuManager.MonoRef.m_MachineIconBuilder.m_MachineIconAry;
		for (int i = 0; i < iconAry.Length; i++)
		{
			if(iconAry[i].m_sMachineName == _sMachineName)
			{
				iconAry[i].m_MachineData.m_MachineState = MachineData.MachineStateType.WAIT_FOR_DOWNLOAD;
				iconAry[i].m_state = MachineData.MachineStateType.WAIT_FOR_DOWNLOAD;
			}
		}
        Debug.Log("m_isDownloadNow " + m_isDownloadNow);
        // With A downloading and B added, the list is [A, B] and B waits; at A's end, DownloadNext
        // removes A and starts B.
        if (!m_isDownloadNow)
        {
            Download(_sMachineName);
        }
	}

    void Download(string _sMachineName)
    {
        Debug.Log("Download " + _sMachineName);
        m_isDownloadNow = true;
        AddMachineDownloadEvent(_sMachineName, true);
        AstHandler.Instance.StartDownload(_sMachineName);
    }

    void AddMachineDownloadEvent(string _sMachineName, bool _isAdd)
    {
        if(MachineIconMenuManager.MonoRef == null)
        {
            return;
        }
        // Records the current name so the end event resets and logs the same machine.
        m_MachineName = _sMachineName;
        MachineIcon[] iconAry = MachineIconMenuManager.MonoRef.m_MachineIconBuilder.m_MachineIconAry;
        for (int i = 0; i < iconAry.Length; i++)
        {
            if (iconAry[i].m_sMachineName == _sMachineName)
            {
                iconAry[i].SetDownloadEvent(_isAdd);
                // Adding hooks the icon's download event and marks it DOWNLOADING; removing only
                // unhooks it.
                if (_isAdd)
                {
                    iconAry[i].m_state = MachineData.MachineStateType.DOWNLOADING;
                    iconAry[i].m_MachineData.m_MachineState = MachineData.MachineStateType.DOWNLOADING;
                }
            }
        }
    }

    void DownloadNext()
    {
        if(m_DownloadList.Count > 0)
        {
            // Removes the finished head, then starts the new head if one remains; an empty list
            // leaves the manager idle.
            m_DownloadList.RemoveAt(0);
        }
        if(m_DownloadList.Count > 0)
        {
            Debug.Log("m_DownloadList[0] :: " + m_DownloadList[0]);
            Download(m_DownloadList[0]);
        }
    }

    bool AstLoadingHandler(AstData vAstData, float fPrgs)
    {
        // Assets whose ID contains bundle_ return false and touch neither the queue nor the
        // progress bar.
        if (vAstData.m_sID.Contains("bundle_"))
        {
            return false;
        }

        switch (vAstData.m_step)
        {
            case AstData.Step.Start_DownloadFile:

                m_isDownloadNow = true;
                if (OnGetDownloadBarDisplayDelegate != null)
                {
                    OnGetDownloadBarDisplayDelegate(true);
                }
                return true;

            //下載中
            case AstData.Step.Prgs_DownloadFile:
                if (OnGetDownloadAmountDelegate != null)
                {
                    // Progress is sent with a maximum of 1, so listeners read fPrgs on a scale of
                    // one.
                    OnGetDownloadAmountDelegate(fPrgs, 1f, false);
                }
                return true;

            //完成
            case AstData.Step.End_DownloadFile:
                m_isDownloadNow = false;
                if (OnGetDownloadAmountDelegate != null)
                {
                    OnGetDownloadAmountDelegate(fPrgs, 1f, true);
                }
                AddMachineDownloadEvent(m_MachineName, false);
                LogCtrl.Instance.LogPlayerGameEvent(m_MachineName, LogCtrl.GAME_EVENT.DOWNLOAD);
                DownloadNext();
                return true;
            default:
                Debug.LogError("ERROR");
                return false;
        }
    }

	~MachineDownloadManager()
	{
		// Removing freshly created delegates works because removal matches on target and method.
		AstDownloader.StartDownloadEvent -= new AstDelegate(AstLoadingHandler);
		AstDownloader.PrgsDownloadEvent -= new AstDelegate(AstLoadingHandler);
		AstDownloader.EndDownloadEvent -= new AstDelegate(AstLoadingHandler);
    }

}
