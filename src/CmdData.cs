/// <summary>
/// Holds one command's payload, callback, serial string, priority level, timeout, delay and local
/// extra data. The constructor resets both timers, so timing starts when the object is created.
/// </summary>
public class CmdData {
    //cmd priority
    public enum LEVEL {
        IGNORE = 0,
        IGNORE_BUT_RETRY = 1,
        NOMRAL = 2,
        HIGH = 3,
    }

    public CMD m_CmdName = CMD.DEFAULT;

    public JSON m_cmdData;

    public Ark.ArkClient.ArkCallback m_callback;

    public string m_sSN = string.Empty;

    public float m_fTimeout = 5.0f;

    public int m_iResendTimes;

    public float m_fDelayTime;

    public JSON m_extraLocalData;

    public Timer m_timer = new Timer();
    //單次的 timeout
    public Timer m_SingleTimer = new Timer();

    public LEVEL m_Level = LEVEL.NOMRAL;

    /// <summary>
    /// The fTimeout argument replaces the 5.0f default. m_iResendTimes is not set here and stays 0.
    /// </summary>
    public CmdData(CMD cmdName, JSON cmdData, Ark.ArkClient.ArkCallback callback, string sSN, LEVEL lvl, float fTimeout, float fDelayTime, JSON extraLocalData) {
        m_CmdName = cmdName;
        m_cmdData = cmdData;
        m_callback = callback;
        m_sSN = sSN;
        m_fTimeout = fTimeout;
        m_fDelayTime = fDelayTime;
        m_extraLocalData = extraLocalData;
        m_Level = lvl;
        m_timer.Reset();
        m_SingleTimer.Reset();
    }
}
