using UnityEngine;

/// <summary>
/// Device-status monitor kept alive across scenes. Once the lobby or a machine calls StartRecord
/// it writes a status line (server time, scene, frame rate, managed memory) at most every
/// m_fMinInterval seconds; SendDeviceStatusThisSec writes one at once (scene switches). The server
/// time comes from the login reply (ResetTimeStamp) plus the seconds played since.
/// </summary>
public class MonitorSys : MonoBehaviour
{
    private static MonitorSys s_monoRef = null;
    public static MonitorSys MonoRef { get { return s_monoRef; } }

    public float m_fMinInterval = 3f;

    private long m_lServerTimeStamp = 0;
    private float m_fTimeStampAt = 0f;
    private float m_fLastRecordTime = float.MinValue;
    private bool m_bIsRecording = false;
    private int m_iFramesSinceRecord = 0;

    void Awake()
    {
        if (s_monoRef != null && s_monoRef != this)
        {
            Destroy(gameObject);
            return;
        }
        s_monoRef = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (s_monoRef == this)
            s_monoRef = null;
    }

    void Update()
    {
        m_iFramesSinceRecord++;
        if (m_bIsRecording && Time.realtimeSinceStartup - m_fLastRecordTime >= m_fMinInterval)
            Record();
    }

    public void ResetTimeStamp(long lServerTimeStamp)
    {
        m_lServerTimeStamp = lServerTimeStamp;
        m_fTimeStampAt = Time.realtimeSinceStartup;
    }

    /// <summary>Starts the periodic record; the first line comes no sooner than the interval after the last one.</summary>
    public void StartRecord()
    {
        m_bIsRecording = true;
    }

    public void SendDeviceStatusThisSec()
    {
        Record();
    }

    private void Record()
    {
        float fNow = Time.realtimeSinceStartup;
        float fSpan = fNow - m_fLastRecordTime;
        int iFps = (fSpan > 0f && m_fLastRecordTime != float.MinValue) ? Mathf.RoundToInt(m_iFramesSinceRecord / fSpan) : 0;
        long lTime = m_lServerTimeStamp + (long)(fNow - m_fTimeStampAt);
        Debug.Log("[MonitorSys] time=" + lTime + " scene=" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name
            + " fps=" + iFps + " mem=" + System.GC.GetTotalMemory(false));
        m_fLastRecordTime = fNow;
        m_iFramesSinceRecord = 0;
    }
}
