using UnityEngine;

/// <summary>
/// The server status gate of the Login scene: DownloadConfig hands it the downloaded args.sc. The
/// gate opens (IsDone) only when the server is not under maintenance and this client's version is
/// not below "min_version"; otherwise it stays shut and tells the player (maintenance message, or
/// the update link m_sUpdateURL).
/// args.sc keys: "maintenance" (bool), "maintenance_msg", "min_version", "update_url".
/// </summary>
public class StatusCtrl : MonoBehaviour
{
    private static StatusCtrl s_monoRef = null;
    public static StatusCtrl MonoRef { get { return s_monoRef; } }

    public string m_sUpdateURL = string.Empty;

    private bool m_bIsDone = false;
    public bool IsDone { get { return m_bIsDone; } }

    void Awake()
    {
        if (s_monoRef == null)
        {
            s_monoRef = this;
            DontDestroyOnLoad(gameObject);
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

    public void InitData(JSON argsJS)
    {
        m_sUpdateURL = argsJS.ToString("update_url");
        if (argsJS.ToBoolean("maintenance"))
        {
            m_bIsDone = false;
            string sMsg = argsJS.ToString("maintenance_msg");
            Debug.LogError("StatusCtrl: server under maintenance " + sMsg);
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, sMsg);
            return;
        }
        string sMinVersion = argsJS.ToString("min_version");
        if (!string.IsNullOrEmpty(sMinVersion) && BaseFunc.CompareVersion(DeviceInfo.GameRealVersion(), sMinVersion) > 0)
        {
            m_bIsDone = false;
            Debug.LogError("StatusCtrl: version " + DeviceInfo.GameRealVersion() + " is below " + sMinVersion + ", update at " + m_sUpdateURL);
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(Txt.UPDATE_APP));
            return;
        }
        m_bIsDone = true;
    }
}
