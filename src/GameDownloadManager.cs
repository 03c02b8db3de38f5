/*
 * Queues gem-game downloads by name and runs one at a time. Only the head of the list is
 * downloading; progress events for any other asset id are ignored. When the head finishes, it is
 * removed and the next name starts. The one private instance subscribes to the downloader's events
 * in its constructor, so it hears them for the rest of the app's life; UI code listens by setting
 * the two static delegates.
 */
using System.Collections.Generic;

/// <summary>
/// Downloads the content of gem games (game centre) one at a time, like MachineDownloadManager does
/// for machines: later requests wait in line; the entrances follow the progress through the two
/// static delegates.
/// </summary>
public class GameDownloadManager
{
    public delegate void GetDownloadAmountDelegate(float _fAmount, float _fMax, bool _isFinish);
    public delegate void GetDownloadBarDisplayDelegate(bool _isShow);
    public static GetDownloadAmountDelegate OnGetDownloadAmountDelegate = null;
    public static GetDownloadBarDisplayDelegate OnGetDownloadBarDisplayDelegate = null;

    private static readonly GameDownloadManager s_Instance = new GameDownloadManager();
    public static GameDownloadManager Instance { get { return s_Instance; } }

    private readonly List<string> m_DownloadList = new List<string>();

    private GameDownloadManager()
    {
        // One handler serves start, progress and end, telling them apart by the step inside
        // AstData.
        AstDownloader.StartDownloadEvent += AstLoadingHandler;
        AstDownloader.PrgsDownloadEvent += AstLoadingHandler;
        AstDownloader.EndDownloadEvent += AstLoadingHandler;
    }

    /// <summary>A game already waiting or downloading is not added twice.</summary>
    public void AddDownload(string _sGameName)
    {
        // Duplicates are ignored, including the game now downloading, so a repeated tap cannot
        // queue a second download.
        if (m_DownloadList.Contains(_sGameName))
        {
            return;
        }
        m_DownloadList.Add(_sGameName);
        // A count of 1 means the queue was empty, so this name starts at once. Otherwise it waits
        // until earlier entries end.
        if (m_DownloadList.Count == 1)
        {
            AstHandler.Instance.StartDownload(_sGameName);
        }
    }

    private bool AstLoadingHandler(AstData vAstData, float fPrgs)
    {
        // Events for other assets, or any event while the queue is empty, return false and change
        // nothing here.
        if (m_DownloadList.Count == 0 || vAstData.m_sID != m_DownloadList[0])
        {
            return false;
        }
        switch (vAstData.m_step)
        {
            case AstData.Step.Start_DownloadFile:
                if (OnGetDownloadBarDisplayDelegate != null)
                {
                    OnGetDownloadBarDisplayDelegate(true);
                }
                return true;
            case AstData.Step.Prgs_DownloadFile:
                if (OnGetDownloadAmountDelegate != null)
                {
                    // Progress is sent with a maximum of 1, so the bar reads fPrgs as the fraction
                    // of that total.
                    OnGetDownloadAmountDelegate(fPrgs, 1f, false);
                }
                return true;
            case AstData.Step.End_DownloadFile:
                if (OnGetDownloadAmountDelegate != null)
                {
                    OnGetDownloadAmountDelegate(fPrgs, 1f, true);
                }
                // The head is removed only after the finished amount is reported, then the next
                // queued name starts. This handler is what keeps the queue moving.
                m_DownloadList.RemoveAt(0);
                if (m_DownloadList.Count > 0)
                {
                    AstHandler.Instance.StartDownload(m_DownloadList[0]);
                }
                return true;
            default:
                return false;
        }
    }
}
