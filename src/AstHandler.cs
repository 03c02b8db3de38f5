/*
 * Keeps a catalogue of downloadable bundles parsed from JSON text, tracks each bundle's download
 * step, and downloads a bundle's files one after another with progress events. InitData fills
 * m_AstDic and the lobby and fish key lists, and marks as downloaded the bundles whose files are
 * already on disk and match their MD5. StartDownload looks an id up, reports unknown ids through
 * m_OnAstDownloadError and failfun, and runs the Download coroutine, which raises AstDownloader's
 * start, progress and end events. m_DownloadingDic keeps a bundle from being downloaded twice at
 * once. ClearDownloadData stops the coroutines and rewinds unfinished bundles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>Told of each step of a bundle download; fPrgs is 0..1.</summary>
public delegate bool AstDelegate(AstData vAstData, float fPrgs);

/// <summary>
/// One entry of the bundle catalogue: an asset id, its kind, its files (URL and local name), its
/// size and where its download stands.
/// </summary>
public class AstData
{
    /// <summary>
    /// Steps are compared by their order (a step at or after End_DownloadFile means downloaded), so
    /// any new value has to keep this sequence.
    /// </summary>
    public enum Step
    {
        Default = 0,
        Start_DownloadFile,
        Prgs_DownloadFile,
        End_DownloadFile,
        Start_UnzipFile,
        Prgs_UnzipFile,
        End_UnzipFile,
    }

    public enum Type
    {
        Default = 0,
        Common_Lobby,
        Common_Fish,
        Common_Language,
        Machine,
    }

    public class FileData
    {
        public string m_sFileName = string.Empty;
        public string m_sURL = string.Empty;
        public string m_sMD5 = string.Empty;
    }

    public string m_sID = string.Empty;
    public Type m_Type = Type.Default;
    /// <summary>The language code of a Common_Language bundle ("en", "zh-Hant", ...).</summary>
    public string m_sLanguage = string.Empty;
    public float m_fKBSize = 0;
    public List<FileData> m_FileList = new List<FileData>();
    public Step m_step = Step.Default;

    public Step GetStep()
    {
        return m_step;
    }

    public void SetStep(Step step)
    {
        m_step = step;
    }
}

/// <summary>The download events of every bundle; the loading pages listen to them.</summary>
public static class AstDownloader
{
    public static event AstDelegate StartDownloadEvent;
    public static event AstDelegate PrgsDownloadEvent;
    public static event AstDelegate EndDownloadEvent;

    /// <summary>
    /// Only the three download steps have events; Default and the unzip steps raise nothing. The
    /// bool each listener returns is ignored.
    /// </summary>
    public static void Raise(AstData vAstData, float fPrgs)
    {
        AstDelegate handler = null;
        switch (vAstData.m_step)
        {
            case AstData.Step.Start_DownloadFile: handler = StartDownloadEvent; break;
            case AstData.Step.Prgs_DownloadFile: handler = PrgsDownloadEvent; break;
            case AstData.Step.End_DownloadFile: handler = EndDownloadEvent; break;
        }
        if (handler != null)
        {
            handler(vAstData, fPrgs);
        }
    }
}

/// <summary>
/// The bundle catalogue and its downloads. DownloadConfig hands it the catalogue file (asset.sc),
/// a JSON object:
///   {"bundle_url": base URL of the bundle files,
///    "oceanking_url": ..., "oceanking_rookie_url": ... (AssetBundleManager sources of the fish rooms),
///    "assets": [{"id": "bundle_roulette", "type": "Common_Lobby" | "Common_Fish" | "Common_Language" | "Machine",
///                "lang": "en" (language bundles), "kb": 120,
///                "files": [{"name": "bundle_roulette.unity3d", "md5": "..."}]}]}
/// A file's URL is bundle_url + "/" + name. Downloads are kept under Downloader's Bundle folder; a
/// file already there counts as downloaded. An id the catalogue does not hold is reported as missing.
/// </summary>
public class AstHandler : MonoBehaviour
{
    private static AstHandler s_Instance = null;
    /// <summary>
    /// Created on first access as a game object kept across scene loads, so any caller gets an
    /// instance even when no scene holds one.
    /// </summary>
    public static AstHandler Instance
    {
        get
        {
            if (s_Instance == null)
            {
                GameObject go = new GameObject("AstHandler");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<AstHandler>();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Keyed by catalogue id; a repeated id in the catalogue replaces the earlier entry.
    /// </summary>
    public Dictionary<string, AstData> m_AstDic = new Dictionary<string, AstData>();
    public List<string> m_sCommonBundleKeyListForLobby = new List<string>();
    public List<string> m_sCommonBundleKeyListForFish = new List<string>();
    /// <summary>Told when a bundle fails to download (false) .</summary>
    public Action<AstData, bool> m_OnAstDownloadError;

    private bool m_bIsInited = false;
    public bool IsInited { get { return m_bIsInited; } }

    private string m_sOceanKingAssetUrl = string.Empty;
    private string m_sOceanKingRookieAssetUrl = string.Empty;
    public string GetOceanKingAssetUrl { get { return m_sOceanKingAssetUrl; } }
    public string GetOceanKingRookieAssetUrl { get { return m_sOceanKingRookieAssetUrl; } }

    private Dictionary<string, Downloader> m_DownloadingDic = new Dictionary<string, Downloader>();

    /// <summary>The language bundles of the game's current language.</summary>
    public List<string> GetCommonBundleKeyListForLanguage
    {
        get
        {
            string sLang = LanguageCtrl.Instance.GetDeviceLangCode();
            List<string> result = new List<string>();
            foreach (AstData data in m_AstDic.Values)
            {
                // Worked out again on every read. A language bundle with no lang counts for every
                // language; for device code "en", every Common_Language entry whose lang is "en"
                // or empty is listed.
                if (data.m_Type == AstData.Type.Common_Language && (string.IsNullOrEmpty(data.m_sLanguage) || data.m_sLanguage == sLang))
                {
                    result.Add(data.m_sID);
                }
            }
            return result;
        }
    }

    void OnDestroy()
    {
        if (s_Instance == this)
        {
            s_Instance = null;
        }
    }

    /// <summary>Reads the catalogue (a Downloader data handler).</summary>
    public bool InitData(WWW www, string sTag = "", Downloader.BoolDataHandlerDelegate failfun = null)
    {
        // The tag and the failure handler are not used; only the response text is parsed.
        return InitData(www.text);
    }

    public bool InitData(string sText)
    {
        try
        {
            JSON json = new JSON();
            json.serialized = sText;
            // Trailing slashes are trimmed so each file URL has exactly one separator: "base/" and
            // name "x" give "base/x".
            string sBundleUrl = json.ToString("bundle_url").TrimEnd('/');
            m_sOceanKingAssetUrl = json.ToString("oceanking_url");
            m_sOceanKingRookieAssetUrl = json.ToString("oceanking_rookie_url");
            // Everything is cleared before parsing. If parsing throws partway, the entries read so
            // far stay, and m_bIsInited keeps its earlier value.
            m_AstDic.Clear();
            m_sCommonBundleKeyListForLobby.Clear();
            m_sCommonBundleKeyListForFish.Clear();
            foreach (JSON item in json.ToArray<JSON>("assets"))
            {
                AstData data = new AstData();
                data.m_sID = item.ToString("id");
                data.m_sLanguage = item.ToString("lang");
                data.m_fKBSize = item.ToFloat("kb");
                string sType = item.ToString("type");
                // A type string that names no Type value gives Default, which puts the bundle in
                // neither key list.
                data.m_Type = Enum.IsDefined(typeof(AstData.Type), sType) ? (AstData.Type)Enum.Parse(typeof(AstData.Type), sType) : AstData.Type.Default;
                foreach (JSON file in item.ToArray<JSON>("files"))
                {
                    AstData.FileData fd = new AstData.FileData();
                    fd.m_sFileName = file.ToString("name");
                    fd.m_sMD5 = file.ToString("md5");
                    fd.m_sURL = sBundleUrl + "/" + fd.m_sFileName;
                    data.m_FileList.Add(fd);
                }
                // Each entry is checked on disk, and each present file is hashed when the
                // catalogue gives an MD5, so parsing reads every downloaded file.
                if (GetBundleAssetFileExists(data))
                {
                    data.SetStep(AstData.Step.End_DownloadFile);
                }
                m_AstDic[data.m_sID] = data;
                if (data.m_Type == AstData.Type.Common_Lobby)
                {
                    m_sCommonBundleKeyListForLobby.Add(data.m_sID);
                }
                else if (data.m_Type == AstData.Type.Common_Fish)
                {
                    m_sCommonBundleKeyListForFish.Add(data.m_sID);
                }
            }
            m_bIsInited = true;
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("AstHandler InitData: " + e.ToString());
            return false;
        }
    }

    /// <summary>Machine bundles go to the game folder, where LoadSceneManager loads a machine's scene from.</summary>
    private static Downloader.FileType Folder(AstData data)
    {
        return data.m_Type == AstData.Type.Machine ? Downloader.FileType.AllaVexs : Downloader.FileType.Bundle;
    }

    private AstData GetData(string sID)
    {
        AstData data;
        // "_high" is removed from the id and that form is looked up first, so "reel_high" finds
        // the "reel" entry. The exact id is tried only when that lookup fails.
        if (sID != null && m_AstDic.TryGetValue(sID.Replace("_high", string.Empty), out data))
        {
            return data;
        }
        if (sID != null && m_AstDic.TryGetValue(sID, out data))
        {
            return data;
        }
        return null;
    }

    public AstData.Step GetStep(string sID)
    {
        AstData data = GetData(sID);
        return data == null ? AstData.Step.Default : data.GetStep();
    }

    /// <summary>Downloaded (or further).</summary>
    public bool GetIsDone(string sID)
    {
        // True for End_DownloadFile and for the unzip steps that follow it.
        return GetStep(sID) >= AstData.Step.End_DownloadFile;
    }

    public bool GetBundleAssetFileExists(string sID)
    {
        AstData data = GetData(sID);
        return data != null && GetBundleAssetFileExists(data);
    }

    private bool GetBundleAssetFileExists(AstData data)
    {
        // A bundle with no files never counts as present.
        if (data.m_FileList.Count == 0)
        {
            return false;
        }
        foreach (AstData.FileData fd in data.m_FileList)
        {
            string sPath = Downloader.GetLocalPath(Folder(data), fd.m_sFileName);
            if (!File.Exists(sPath))
            {
                return false;
            }
            // The hash is compared as exact text, so the catalogue's MD5 must be written in the
            // same letter case that BaseFunc_Crypt returns.
            if (!string.IsNullOrEmpty(fd.m_sMD5) && BaseFunc_Crypt.GetMD5HashFromFile(sPath) != fd.m_sMD5)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>Deletes the bundle's local files, so it is downloaded again.</summary>
    public void DeleteAsset(string sID)
    {
        AstData data = GetData(sID);
        if (data == null)
        {
            return;
        }
        foreach (AstData.FileData fd in data.m_FileList)
        {
            Downloader.DeleteFromLocal(Folder(data), fd.m_sFileName);
        }
        // Rewinding to Default lets StartDownload fetch the bundle again.
        data.SetStep(AstData.Step.Default);
    }

    /// <summary>Stops following the running downloads and puts unfinished ones back to the start.</summary>
    public void ClearDownloadData()
    {
        // Only this handler's watching stops: the Downloader objects are dropped from the
        // dictionary, and nothing here cancels them.
        StopAllCoroutines();
        m_DownloadingDic.Clear();
        foreach (AstData data in m_AstDic.Values)
        {
            // Finished bundles keep their step, so they are not downloaded again.
            if (data.GetStep() < AstData.Step.End_DownloadFile)
            {
                data.SetStep(AstData.Step.Default);
            }
        }
    }

    public void StartDownload(string sID, float fDelay = 0, Downloader.BoolDataHandlerDelegate failfun = null)
    {
        AstData data = GetData(sID);
        if (data == null)
        {
            Debug.LogError("AstHandler: bundle missing from the catalogue: " + sID);
            // There is no catalogue entry to report, so a new AstData that carries only the id is
            // passed to the listener.
            AstData missing = new AstData();
            missing.m_sID = sID;
            if (m_OnAstDownloadError != null)
            {
                m_OnAstDownloadError(missing, false);
            }
            if (failfun != null)
            {
                failfun();
            }
            return;
        }
        // When the bundle is already downloaded or already being downloaded, the call does
        // nothing, and failfun is not called.
        if (data.GetStep() >= AstData.Step.End_DownloadFile || m_DownloadingDic.ContainsKey(data.m_sID))
        {
            return;
        }
        StartCoroutine(Download(data, fDelay, failfun));
    }

    private IEnumerator Download(AstData data, float fDelay, Downloader.BoolDataHandlerDelegate failfun)
    {
        if (fDelay > 0)
        {
            yield return new WaitForSeconds(fDelay);
        }
        data.SetStep(AstData.Step.Start_DownloadFile);
        AstDownloader.Raise(data, 0);
        for (int i = 0; i < data.m_FileList.Count; i++)
        {
            AstData.FileData fd = data.m_FileList[i];
            // The data handler accepts anything; success is read afterwards from IsDlError and
            // IsDone.
            Downloader dl = new Downloader(fd.m_sURL, (www, sTag, fail) => true, Folder(data), fd.m_sFileName);
            // Set for each file under the bundle id, so the entry always holds the Downloader of
            // the file in progress.
            m_DownloadingDic[data.m_sID] = dl;
            dl.Start();
            while (!dl.IsFinish)
            {
                data.SetStep(AstData.Step.Prgs_DownloadFile);
                // Progress covers all files: each finished file counts 1 and the current file adds
                // its own fraction, with a negative value counted as 0. Example: the 2nd of 4
                // files at 0.5 gives (1 + 0.5) / 4 = 0.375.
                float fPrgs = (i + Mathf.Max(0, dl.GetProgress())) / data.m_FileList.Count;
                AstDownloader.Raise(data, fPrgs);
                yield return null;
            }
            m_DownloadingDic.Remove(data.m_sID);
            // One failed file ends the whole bundle. The bundle goes back to Default, so a later
            // StartDownload begins again from the first file, and no end event is raised.
            if (dl.IsDlError || !dl.IsDone)
            {
                Debug.LogError("AstHandler: download failed: " + fd.m_sURL);
                data.SetStep(AstData.Step.Default);
                if (m_OnAstDownloadError != null)
                {
                    m_OnAstDownloadError(data, false);
                }
                if (failfun != null)
                {
                    failfun();
                }
                yield break;
            }
        }
        // The end event is raised with progress 1 only after every file has finished.
        data.SetStep(AstData.Step.End_DownloadFile);
        AstDownloader.Raise(data, 1);
    }
}
