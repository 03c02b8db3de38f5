/*
 * Tracks one batch of asset downloads. TriggerCommonAstDownload resets all state and records each
 * requested name that AstHandler does not report as done. It then starts some or all of them,
 * depending on DragonCtrl.DlMode. While the component is enabled, handlers on AstDownloader's
 * static events update each asset's status and rate, re-raise them through this component's own
 * events, and in OneByOne or NumInOnce mode start the next waiting asset whenever one finishes.
 * The progress getters only read the two dictionaries.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BundleDownloader : MonoBehaviour
{
    public event AstDelegate BundleDownloadStartEvent;
    public event AstDelegate BundleDownloadPrgsEvent;
    public event AstDelegate BundleDownloadEndEvent;

    /// <summary>
    /// Number of names queued by the last trigger, which excludes assets already done.
    /// </summary>
    private int m_iShouldDownloadCount;
    public int iShouldDownloadCount{ get { return m_iShouldDownloadCount; } }
    /// <summary>
    /// Recomputed from the status dictionary by IsAllCommonAstDownload.
    /// </summary>
    private int m_iCompletedDownloadCount;
    public int iCompletedDownloadCount{ get { return m_iCompletedDownloadCount; } }
    public enum DownloadStatus
    {
        None,
        Begin,
        End
    }
	
	/// <summary>
	/// Holds every name in the current batch; each status moves None, then Begin, then End.
	/// </summary>
	Dictionary<string, DownloadStatus> m_AstDownloadStatusDic = new Dictionary<string, DownloadStatus>();
    public Dictionary<string, DownloadStatus> AstDownloadStatusDic { get { return m_AstDownloadStatusDic; } }
    /// <summary>
    /// Gets an entry only when a download is started, so names still at None have no rate entry.
    /// </summary>
    Dictionary<string, float> m_AstDownloadingRateDic = new Dictionary<string, float>();
    public Dictionary<string, float> AstDownloadingRateDic{ get { return m_AstDownloadingRateDic; } }

    /// <summary>
    /// Subscribing only while enabled means a disabled downloader misses events, and its status
    /// never reaches End for those assets.
    /// </summary>
    void OnEnable()
    {
        AstDownloader.StartDownloadEvent += AstDownloadStart;
        AstDownloader.PrgsDownloadEvent += AstDownloadPrgs;
        AstDownloader.EndDownloadEvent += AstDownloadEnd;
    }

    void OnDisable()
    {
        AstDownloader.StartDownloadEvent -= AstDownloadStart;
        AstDownloader.PrgsDownloadEvent -= AstDownloadPrgs;
        AstDownloader.EndDownloadEvent -= AstDownloadEnd;
    }

    /// <summary>
    /// Returns false only when no listed asset needs downloading; it returns true even if only some
    /// were started.
    /// </summary>
    public bool TriggerCommonAstDownload(List<string> sShouldAstKeyList)
    {
        bool bIsNeedToDownload = false;
        m_iShouldDownloadCount = 0;
        m_iCompletedDownloadCount = 0;

        m_AstDownloadStatusDic.Clear();
        m_AstDownloadingRateDic.Clear();

        for (int index = 0; index < sShouldAstKeyList.Count; index++)
        {
            // Replace strips every "_high" occurrence, so "hero_high" becomes "hero". If the list
            // holds both "hero" and "hero_high", Dictionary.Add throws on the duplicate key.
            string sAstName = sShouldAstKeyList[index].Replace("_high", string.Empty);
            if (!AstHandler.Instance.GetIsDone(sAstName))
            {
                m_AstDownloadStatusDic.Add(sAstName, DownloadStatus.None);
            }
        }


        m_iShouldDownloadCount = m_AstDownloadStatusDic.Count;
        List<string> sAstNameList = new List<string> (m_AstDownloadStatusDic.Keys);

        int downloadingNum = 0;

        for(int i = 0;i < sAstNameList.Count;i++)
        {
            if (m_AstDownloadStatusDic[sAstNameList[i]] != DownloadStatus.None)
            {
                continue;
            }

            AstHandler.Instance.StartDownload(sAstNameList[i], 0, DownloadFail);
            m_AstDownloadStatusDic[sAstNameList[i]] = DownloadStatus.Begin;
            m_AstDownloadingRateDic[sAstNameList[i]] = 0;

            downloadingNum++;


            // Mode decides how many downloads start now. For example, NumInOnce with a limit of 3
            // and 5 queued names starts 3 and leaves 2 at None for AstDownloadEnd to start.
            if (DragonCtrl.DlMode == DragonCtrl.DownloadMode.AllInOnce)
            {
                continue;
            }
            else if (DragonCtrl.DlMode == DragonCtrl.DownloadMode.OneByOne)
            {
                return true;
            }
            else if (DragonCtrl.DlMode == DragonCtrl.DownloadMode.NumInOnce)
            {
                if (downloadingNum >= ArgsCtrl.Instance.m_iDownloadBundleNumAtOnce)
                {
                    return true;
                }
            }
        }

        // Only reached when the loop finishes, which means every queued name was started or
        // nothing was queued.
        if (m_iShouldDownloadCount == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Counts End entries. An empty batch counts as complete because 0 equals 0.
    /// </summary>
    public bool IsAllCommonAstDownload()
    {
        m_iCompletedDownloadCount = 0;

        List<string> sAstNameList = new List<string> (m_AstDownloadStatusDic.Keys);

        for (int index = 0; index < sAstNameList.Count; index++)
        {
            if (m_AstDownloadStatusDic[sAstNameList[index]] == DownloadStatus.End)
            {
                m_iCompletedDownloadCount++;
            }
        }


        return m_iCompletedDownloadCount == m_AstDownloadStatusDic.Count;
    }

    /// <summary>
    /// Averages over all names: Begin adds its rate, End adds 1, None adds 0. With 4 names, one
    /// End, one Begin at 0.5 and two None, the result is 1.5 / 4 = 0.375.
    /// </summary>
    public float GetTotalPrgs()
    {
        float fPrgs = 0;
        if (m_AstDownloadStatusDic.Count == 0)
        {
            return 0;
        }
        List<string> sAstNameList = new List<string> (m_AstDownloadStatusDic.Keys);

        for (int index = 0; index < sAstNameList.Count; index++)
        {
            switch (m_AstDownloadStatusDic[sAstNameList[index]])
            {
                case DownloadStatus.Begin:
                    fPrgs += m_AstDownloadingRateDic[sAstNameList[index]];
                    break;
                case DownloadStatus.End:
                    fPrgs += 1;
                    break;
            }
        }


        return fPrgs / sAstNameList.Count;
    }

    /// <summary>
    /// Returns 0 for names outside the batch or not yet started.
    /// </summary>
    public float GetPrgs(string sAstName)
    {
        if (m_AstDownloadingRateDic.ContainsKey(sAstName))
        {
            return m_AstDownloadingRateDic[sAstName];
        }
        return 0;
    }

    /// <summary>
    /// Walks only the started names, so waiting ones are ignored. If none were started, the loop
    /// leaves bAllOver true and the method returns 1.
    /// </summary>
    public float GetFastPrgs()
    {
        bool bAllOver = true;
        float fFastPrgs = 0;

        List<string> sAstNameList = new List<string> (m_AstDownloadingRateDic.Keys);
        for (int i = 0; i < sAstNameList.Count; i++)
        {
            // The highest rate among in-flight downloads is reported as the fastest.
            if (m_AstDownloadStatusDic[sAstNameList[i]] == DownloadStatus.Begin)
            {
                if (m_AstDownloadingRateDic[sAstNameList[i]] > fFastPrgs)
                {
                    fFastPrgs = m_AstDownloadingRateDic[sAstNameList[i]];
                }
            }

            if (m_AstDownloadStatusDic[sAstNameList[i]] != DownloadStatus.End)
            {
                bAllOver = false;
            }
        }
        if (bAllOver)
        {
            return 1;
        }
        return fFastPrgs;
    }

    /// <summary>
    /// Passed to AstHandler.StartDownload as the failure callback; it shows an error popup.
    /// </summary>
    bool DownloadFail()
    {
        ErrorInfo vErrorInfo = new ErrorInfo(ErrorType.CLIENT_PROTECT, 9, null, CMD.DEFAULT);

        PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE,
            vErrorInfo, true);

        return true;
    }

    /// <summary>
    /// Ignores start events for names this batch has not started, and forwards progress 0 whatever
    /// fPrgs is.
    /// </summary>
    bool AstDownloadStart(AstData vAstData, float fPrgs)
    {
        if (!m_AstDownloadingRateDic.ContainsKey(vAstData.m_sID))
        {
            return false;
        }

        if (BundleDownloadStartEvent != null)
        {
            BundleDownloadStartEvent(vAstData, 0.0f);
        }
        return true;
    }

    /// <summary>
    /// Stores the reported rate so GetTotalPrgs and GetFastPrgs see it.
    /// </summary>
    bool AstDownloadPrgs(AstData vAstData, float fPrgs)
    {
        if (!m_AstDownloadingRateDic.ContainsKey(vAstData.m_sID))
        {
            return false;
        }
        m_AstDownloadingRateDic[vAstData.m_sID] = fPrgs;
        if (BundleDownloadPrgsEvent != null)
        {
            BundleDownloadPrgsEvent(vAstData, fPrgs);
        }
        return true;
    }

    /// <summary>
    /// Ignores events for names not started in this batch, then pins the finished asset at End with
    /// rate 1.
    /// </summary>
    bool AstDownloadEnd(AstData vAstData, float fPrgs)
    {
        if (!m_AstDownloadStatusDic.ContainsKey(vAstData.m_sID) || !m_AstDownloadingRateDic.ContainsKey(vAstData.m_sID))
        {
            return false;
        }
        m_AstDownloadStatusDic[vAstData.m_sID] = DownloadStatus.End;
        m_AstDownloadingRateDic[vAstData.m_sID] = 1.0f;

        m_iCompletedDownloadCount++;

        // Raises the end event only when every name in the batch is End; otherwise it reports
        // progress with the incoming fPrgs.
        if (IsAllCommonAstDownload())
        {
            if (BundleDownloadEndEvent != null)
            {
                BundleDownloadEndEvent(vAstData, 1.0f);
            }
            return true;
        }
        else
        {
            if (BundleDownloadPrgsEvent != null)
            {
                BundleDownloadPrgsEvent(vAstData, fPrgs);
            }
            // Starts the first None name in key order, one per completion, so the number in flight
            // stays at its starting count. Add is used because None names have no rate entry yet.
            if (DragonCtrl.DlMode == DragonCtrl.DownloadMode.NumInOnce || DragonCtrl.DlMode == DragonCtrl.DownloadMode.OneByOne)
            {
                List<string> sAstNameList = new List<string> (m_AstDownloadStatusDic.Keys);
                for (int index = 0; index < sAstNameList.Count; index++)
                {
                    if (m_AstDownloadStatusDic[sAstNameList[index]] == DownloadStatus.None)
                    {
                        AstHandler.Instance.StartDownload(sAstNameList[index], 0, DownloadFail);
                        m_AstDownloadStatusDic[sAstNameList[index]] = DownloadStatus.Begin;
                        m_AstDownloadingRateDic.Add(sAstNameList[index], 0);
                        break;
                    }
                }
            }
        }
        return true;

    }
}
