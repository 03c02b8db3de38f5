/*
 * Wraps one Unity WWW request that can be reused, runs it as a coroutine, optionally saves the
 * response bytes under a folder per FileType, and hands the finished request to a caller-supplied
 * handler. The constructor or SetData stores the request settings, Start launches the DownloadData
 * coroutine, and callers poll IsFinish, IsDone, IsDownloaded and IsDlError, or GetProgress while
 * it runs. Clear disposes the request and resets every setting and flag. The static members do
 * one-shot downloads and build local paths and file URLs under s_sDocumentFolder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Ark;
using JallaNia;

public class Downloader
{
    public delegate bool BoolDataHandlerDelegate();

    /// <summary>
    /// The instance coroutine stores the handler's return value as IsDone; the static DownloadData
    /// discards it.
    /// </summary>
    public delegate bool DataHandlerDelegate(WWW www, string sTag = "", BoolDataHandlerDelegate failfun = null);

    public enum FileType
    {
        Default = 0,
        Config,
        FBPic,
        TWPic,
        AllaVexsZip,
        AllaVexs,
        QQPic,
        AchievementPic,
        BundleZip,
        Bundle,
        ADPic,
        CRMPic,
        WECHATPic,
        ScreenShot
    }

    private FileType m_fileType;
    private string m_sWebSite = string.Empty;
    /// <summary>
    /// Set only while a download is in flight, so a second run on the same instance exits instead
    /// of replacing m_www.
    /// </summary>
    private bool m_bDoing;
    private bool m_bDone;
    private bool m_bFinish;
    /// <summary>
    /// Becomes true once the request has completed, even when it failed, so it does not mean
    /// success.
    /// </summary>
    private bool m_bDownloaded;
    /// <summary>
    /// DownloadData never clears this flag, so after a failure it stays true until Clear is called.
    /// </summary>
    private bool m_bDlError;
    private WWW m_www;
    /// <summary>
    /// Total number of attempts; values of 1 or less make one attempt.
    /// </summary>
    private int m_iTryTime;
    private BoolDataHandlerDelegate m_failfun;
    public DataHandlerDelegate m_datafun;
    public static string s_sDocumentFolder = string.Empty;
    public static string s_sCacheFolder = string.Empty;

    public string WebSite
    {
        get{ return m_sWebSite;}
        set{ m_sWebSite = value;}
    }
    
    public bool IsDone
    {
        get{ return m_bDone;}
    }

    public bool IsDownloaded
    {
        get{ return m_bDownloaded;}
    }

    public bool IsFinish
    {
        get{ return m_bFinish;}
    }

    public BoolDataHandlerDelegate FailFun
    {
        get{ return m_failfun;}        
    }

    public bool IsDlError
    {
        get { return m_bDlError;}
    }
    private string m_sLocalFileName = string.Empty;
    private string m_sTag = string.Empty;

    public Downloader(string sWebSite, DataHandlerDelegate datafun,  FileType vFileType = FileType.Default, string sLocalFileName = "", BoolDataHandlerDelegate failfun = null, string sTag = "", int iTryTime = 1)
    {
        SetData(sWebSite, datafun, vFileType, sLocalFileName, failfun, sTag, iTryTime);
    }
	
	/// <summary>
	/// Disposes any live request, then returns every field to its empty state; m_iTryTime drops to
	/// 0, which still allows one attempt.
	/// </summary>
	public void Clear(){
		if(m_www != null){
			m_www.Dispose();
		}
		m_www = null;	
		m_failfun = null;
		m_datafun = null;	
        m_sWebSite = string.Empty;
        m_fileType = FileType.Default;
        m_sLocalFileName = string.Empty;
        m_bDoing = false;
        m_bDone = false;
        m_bFinish = false;
        m_bDownloaded = false;
        m_bDlError = false;
        m_sTag = string.Empty;
        m_iTryTime = 0;
	}
	
    public void SetData(string sWebSite, DataHandlerDelegate datafun,  FileType vFileType = FileType.Default, string sLocalFileName = "", BoolDataHandlerDelegate failfun = null, string sTag = "", int iTryTime = 1)
    {
        m_sWebSite = sWebSite;
        m_datafun = datafun;
        m_fileType = vFileType;
        m_sLocalFileName = sLocalFileName;
        m_failfun = failfun;
        m_sTag = sTag;
        m_iTryTime = iTryTime;
    }

    /// <summary>
    /// Only checks the flag at launch; DownloadData checks it again after the delay.
    /// </summary>
    public void Start(float iDelayTime = 0)
    {
        if(m_bDoing == false)
            ArkUtility.StartAsync(DownloadData(iDelayTime));
        else
            Debug.LogError("DownloadData Is Doing");
    }

    /// <summary>
    /// Returns -1 before a request exists and again after DownloadData finishes, because m_www is
    /// set back to null there.
    /// </summary>
    public float GetProgress()
    {
        if (m_www == null)
        {
            return -1;
        }
        else
        {
            return m_www.progress;
        }
    }

    /// <summary>
    /// The completion flags are reset first, so a poller never sees the previous run's results
    /// while this run is delayed or downloading.
    /// </summary>
    public IEnumerator DownloadData(float iDelayTime = 0)
    {
        m_bDone = false;
        m_bFinish = false;
        m_bDownloaded = false;
        if (iDelayTime > 0)
        {
            yield return new WaitForSeconds(iDelayTime);
        }

        // m_bDoing is set only after the delay, so when two runs start during the same delay, the
        // later one exits here once the earlier one has begun.
        if (m_bDoing == true) //if is doing, don't download
            yield break;

        m_bDoing = true;
        // The URL is passed through DownloadConfig before use, and the rewritten value replaces
        // WebSite.
        m_sWebSite = DownloadConfig.MonoRef.UpdateDownloadSite(m_sWebSite);

        m_www = new WWW(m_sWebSite);

        //create WWW fail retry
        if(m_iTryTime > 1)
        {
            // With m_iTryTime 3, attempts run at i = 0, 1 and 2; each retry disposes the failed
            // request and builds a new one, and the loop stops at the first attempt with no error.
            for (int i = 0; i < m_iTryTime; ++i ) {
                if (i > 0) { m_www.Dispose(); m_www = new WWW(m_sWebSite); }
                yield return m_www;
                if( m_www.error == null )
                    break;
            }
        }
        else
        {
            yield return m_www;
        }
		
		// Errors in saving or in the handler are caught so that the cleanup below still runs and
		// IsFinish still becomes true.
		try{
            //Download Flag
            m_bDownloaded = true;

			if (m_www.error == null)
			{
				// Bytes are written only when both a non-Default type and a file name are given;
				// the result of the save is not checked.
				if(m_fileType != FileType.Default && string.IsNullOrEmpty(m_sLocalFileName) == false)
				{
					SaveToLocal(m_www.bytes, m_fileType, m_sLocalFileName);
				}
				
                if(m_datafun != null)
                {
                    // IsDone stays false when no handler is set, and the error below is then
                    // logged as well.
                    m_bDone = m_datafun(m_www, m_sTag,  m_failfun);
                }
                
			    if(m_bDone == false)
			    {//if Parse data fail
				    Debug.LogError("Content Error or already init \n" + m_sWebSite);
			    }
			}
			else
			{
                Debug.LogError("Download Error");
                m_bDlError = true;
                // The fail callback and the failure log event run only when a callback was
                // supplied.
                if(m_failfun != null)
                {
                    m_failfun();
                    LogCtrl.Instance.LogResourceDownloadFailEvent(m_sLocalFileName);
                }
            }
        }
        catch (Exception e)
        {
			Debug.LogError(e.ToString());
            LogCtrl.Instance.LogResourceDownloadFailEvent(m_sLocalFileName);
        }
        
        // Cleanup runs on every path that gets past the request, so IsFinish marks the end of the
        // run whether it succeeded or not.
        if (m_www != null)
        {
            m_www.Dispose();
        }

        m_www = null;
        m_bDoing = false;
        m_bFinish = true;
    }

    /// <summary>
    /// One attempt with no retry, no flags and no IsDone; the caller has to yield on this coroutine
    /// itself.
    /// </summary>
    public static IEnumerator DownloadData(string sWebSite, DataHandlerDelegate datafun, FileType vFileType = FileType.Default, string sLocalFileName = "", BoolDataHandlerDelegate failfun = null)
    {
        sWebSite = DownloadConfig.MonoRef.UpdateDownloadSite(sWebSite);
        WWW www = new WWW(sWebSite);

        yield return www;

        if (www.error == null)
        {
            if(vFileType != FileType.Default && string.IsNullOrEmpty(sLocalFileName) == false)
            {
                SaveToLocal(www.bytes, vFileType, sLocalFileName);
            }

            if(datafun != null)
            {
                // The local file name is passed in the tag argument.
                datafun(www, sLocalFileName, failfun);
            }
            else
            {
                Debug.LogError("no data function");
            }
            
        }
        else
        {
            Debug.LogError("www.error: " + www.error + "\n " + sWebSite);
        }
    }
	
	/// <summary>
	/// With document folder "/docs", FileType.Config and "a.txt", this returns
	/// "/docs/Config/a.txt"; with no file name it returns the type's folder, "/docs/Config".
	/// </summary>
	public static string GetLocalPath(FileType vFileType, string sFileName = "")
	{
		if(string.IsNullOrEmpty(sFileName))
		{
			return s_sDocumentFolder + "/" + vFileType.ToString();	
		}
		
		return s_sDocumentFolder + "/" + vFileType.ToString() + "/" + sFileName;	
	}

    #region recode dic
    //static dictionary
    private static Dictionary<string, string> s_RecordURLDic = new Dictionary<string, string>();
    #endregion

    public static string GetLocalURL(string sPath)
    {
        string sURL = string.Empty;
        sURL = "file://" + sPath;
        return sURL;
    }

    public static string GetLocalURL(FileType vFileType, string sFileName)
    {
        string sURL = string.Empty;

        sURL = "file://" + s_sDocumentFolder + "/" + vFileType.ToString() + "/" + sFileName;
        
        
        return sURL;
    }

    /// <summary>
    /// The folder path and the file name are passed to BaseFunc separately; when the file exists
    /// and overwriting is off, it returns false without writing.
    /// </summary>
    public static bool SaveToLocal(byte[] content, FileType vFileType, string sFileName, bool bIsOverWrite = true)
    {
        string sFilePath = GetLocalPath(vFileType);
        string sFileFullPath = GetLocalPath(vFileType, sFileName);

        if(File.Exists(sFileFullPath))
        {
            if(bIsOverWrite)
            {
                return BaseFunc.SaveFileToDevice(content, sFilePath, sFileName);
            }
            else
            {
                return false;
            }
        }
        else
        {
            return BaseFunc.SaveFileToDevice(content, sFilePath, sFileName);
        }
    }

    public static bool DeleteFromLocal(FileType vFileType, string sFileName)
    {
        string sFileFullPath = GetLocalPath(vFileType, sFileName);

        return BaseFunc.DeleteFileRecursiveFromDevice(sFileFullPath);
    }
}
