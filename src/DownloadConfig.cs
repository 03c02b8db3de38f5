// Config format (served by the game-server stand-in and by the real config store):
//   GET <config base url>/config/args.sc     (args_cn.sc when the player is in China)
//   a JSON object: every key ArgsCtrl.InitData reads (cmd_time, resend_*, errormsg_times_max, ...),
//   the status keys StatusCtrl reads (maintenance, maintenance_msg, min_version, update_url), and
//     "server_url":        game server (NetCnct.ServerUrl: Ark login and commands), e.g. "http://127.0.0.1:8080"
//     "cn_server_url":     the same for China (defaults to server_url)
//     "social_server_url", "cn_social_server_url": in-game community server (defaults to the server URL)
//     "backup_host_urls":  ["http://..."] (optional)
//     "asset_config":      file name of the bundle catalogue under <config base url>/config/ (default "asset.sc",
//                          format in AstHandler)
//   GET <config base url>/config/flag.sc     the flag config (FlagCtrl.InitFlagData), fetched with the bundle catalogue
// The config base URL is a setting: DownloadConfig.s_sConfigBaseUrl, or else the PlayerPrefs key
// "CONFIG_BASE_URL". There is no built-in address: with neither set, no config is fetched and the
// login waits.
// The region: the proxy the last successful login went through (Local CNCT_PROXY, saved by NetCnct:
// "AWS" global, "SH" China) is taken at start, so LoginHost skips the region ping; a failed login
// clears it (ClearCnctData) and the next start pings again.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Region choice and config download of the Login scene: LoginHost decides global or China
/// (SetIsStableGlobal/SetIsCN) and calls AllConfigStart, which fetches args.sc, fills the server
/// URLs of NetCnct, hands the config to ArgsCtrl and StatusCtrl, then fetches the bundle catalogue
/// for AstHandler and the flag config for FlagCtrl.
/// </summary>
public class DownloadConfig : MonoBehaviour
{
    public const string CONFIG_BASE_URL_KEY = "CONFIG_BASE_URL";
    /// <summary>Set by the start; wins over the PlayerPrefs key.</summary>
    public static string s_sConfigBaseUrl = string.Empty;

    private static DownloadConfig s_monoRef = null;
    public static DownloadConfig MonoRef { get { return s_monoRef; } }

    private bool m_bIsStableGlobal = false;
    private bool m_bIsCN = false;
    private bool m_bIsStarted = false;

    void Awake()
    {
        if (s_monoRef == null)
        {
            s_monoRef = this;
            DontDestroyOnLoad(gameObject);
            string sProxy = Local.GetString(SaveType.CNCT_PROXY);
            m_bIsStableGlobal = sProxy == "AWS";
            m_bIsCN = sProxy == "SH";
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        if (s_monoRef == this)
        {
            s_monoRef = null;
        }
    }

    public bool GetIsStableGlobal() { return m_bIsStableGlobal; }
    public void SetIsStableGlobal(bool bValue) { m_bIsStableGlobal = bValue; }
    public bool GetIsCN() { return m_bIsCN; }
    public void SetIsCN(bool bValue) { m_bIsCN = bValue; }

    public static string GetConfigBaseUrl()
    {
        string sUrl = !string.IsNullOrEmpty(s_sConfigBaseUrl) ? s_sConfigBaseUrl : PlayerPrefs.GetString(CONFIG_BASE_URL_KEY, string.Empty);
        return sUrl.TrimEnd('/');
    }

    /// <summary>Starts the config download once per run.</summary>
    public void AllConfigStart()
    {
        if (m_bIsStarted)
        {
            return;
        }
        string sBase = GetConfigBaseUrl();
        if (string.IsNullOrEmpty(sBase))
        {
            Debug.LogError("DownloadConfig: no config base URL (DownloadConfig.s_sConfigBaseUrl or PlayerPrefs " + CONFIG_BASE_URL_KEY + ")");
            return;
        }
        m_bIsStarted = true;
        string sFile = m_bIsCN ? "args_cn.sc" : "args.sc";
        Downloader dl = new Downloader(sBase + "/config/" + sFile, ArgsDownloaded, Downloader.FileType.Config, sFile, ArgsDownloadFail, string.Empty, 3);
        dl.Start();
    }

    private bool ArgsDownloadFail()
    {
        m_bIsStarted = false;
        ErrorInfo vErrorInfo = new ErrorInfo(ErrorType.CLIENT_PROTECT, (int)ALLAVEX.CLIENT_PROTECT_TYPE.FAIL_DOWNLOAD, null, CMD.DEFAULT);
        PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, vErrorInfo, true);
        return false;
    }

    private bool ArgsDownloaded(WWW www, string sTag = "", Downloader.BoolDataHandlerDelegate failfun = null)
    {
        JSON argsJS = new JSON();
        argsJS.serialized = www.text;

        string sServer = argsJS.ToString("server_url");
        string sCNServer = argsJS.ToString("cn_server_url");
        if (string.IsNullOrEmpty(sCNServer)) sCNServer = sServer;
        string sSocial = argsJS.ToString("social_server_url");
        if (string.IsNullOrEmpty(sSocial)) sSocial = sServer;
        string sCNSocial = argsJS.ToString("cn_social_server_url");
        if (string.IsNullOrEmpty(sCNSocial)) sCNSocial = sSocial;

        NetCnct net = NetCnct.Instance;
        net.GlobalServerUrl = sServer;
        net.CNServerUrl = sCNServer;
        net.GlobalSocialServerUrl = sSocial;
        net.CNSocialServerUrl = sCNSocial;
        net.SocialServerUrl = m_bIsCN ? sCNSocial : sSocial;
        if (argsJS.fields.ContainsKey("backup_host_urls"))
        {
            net.BackupHostUrls = argsJS.ToArray<string>("backup_host_urls");
        }

        ArgsCtrl.Instance.InitData(www.text);
        if (StatusCtrl.MonoRef != null)
        {
            StatusCtrl.MonoRef.InitData(argsJS);
        }

        string sAssetConfig = argsJS.ToString("asset_config");
        if (string.IsNullOrEmpty(sAssetConfig)) sAssetConfig = "asset.sc";
        Downloader dl = new Downloader(GetConfigBaseUrl() + "/config/" + sAssetConfig, AstHandler.Instance.InitData, Downloader.FileType.Config, sAssetConfig, null, string.Empty, 3);
        dl.Start();
        // The flag config (FlagCtrl: the countries keyed by their key, each {no, code, filename, en, zh-hant, zh-hans}; "FA"
        // the unknown one), for the profile's flag list and every flag shown.
        Downloader flags = new Downloader(GetConfigBaseUrl() + "/config/flag.sc", FlagCtrl.Instance.InitFlagData, Downloader.FileType.Config, "flag.sc", null, string.Empty, 3);
        flags.Start();

        // Set last: LoginHost starts the login once a server URL is there.
        net.ServerUrl = m_bIsCN ? sCNServer : sServer;
        return !string.IsNullOrEmpty(sServer);
    }

    /// <summary>Where a download goes; the config names every address, so it stays as it is.</summary>
    public string UpdateDownloadSite(string sWebSite)
    {
        return sWebSite;
    }

    /// <summary>Forgets the region choice, so the next start pings again.</summary>
    public void ClearCnctData()
    {
        m_bIsStableGlobal = false;
        m_bIsCN = false;
        m_bIsStarted = false;
    }
}
