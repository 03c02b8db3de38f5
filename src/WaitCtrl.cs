/*
 * Tracks two waits, and either one keeps the cover up. The general wait started by StartWait is
 * timed in Update and has a limit. The create-machine wait has no limit and ends only through
 * CancelWaitForCreateMachine. The cover drops only once both waits have ended. The first instance
 * becomes MonoRef, and any later duplicate switches itself off.
 */
using System;
using ALLAVEX;
using UnityEngine;

/// <summary>
/// The "please wait" guard of the Login scene (kept across scenes). StartWait shows the wait cover
/// and blocks input until CancelWait; a wait that lasts longer than its type's limit ends with the
/// client-protect error of that type. The limits come from args.sc (InitData).
/// </summary>
public class WaitCtrl : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake, and cleared when that instance is destroyed.
    /// </summary>
    private static WaitCtrl s_monoRef = null;
    public static WaitCtrl MonoRef { get { return s_monoRef; } }

    /// <summary>How long a special purchase may wait for its reply (args.sc "wait_time_buy_special").</summary>
    public static float WaitTimeBuySpecial = 30f;

    /// <summary>The cover shown while waiting (set in the scene; may be empty).</summary>
    public GameObject m_WaitObj = null;

    /// <summary>
    /// Default limits in seconds, used until InitData replaces them.
    /// </summary>
    private float m_fWaitTimeNormal = 30f;
    private float m_fWaitTimeDownload = 300f;
    private float m_fWaitTimeLogin = 60f;

    private bool m_bIsWaiting = false;
    private CLIENT_PROTECT_TYPE m_WaitType = CLIENT_PROTECT_TYPE.DEFAULT;
    private Action m_TimeoutCallback = null;
    private float m_fWaitedTime = 0f;
    /// <summary>
    /// Set only by a WAIT_CREATE_GAME StartWait and cleared only by CancelWaitForCreateMachine.
    /// Because of this, CancelWait alone does not drop the cover during that wait.
    /// </summary>
    private bool m_bIsWaitingCreateMachine = false;

    public bool IsWaiting { get { return m_bIsWaiting || m_bIsWaitingCreateMachine; } }

    void Awake()
    {
        if (s_monoRef == null)
        {
            s_monoRef = this;
            DontDestroyOnLoad(gameObject);
            ShowCover(false);
        }
        else
        {
            // A later duplicate deactivates itself and leaves MonoRef pointing at the first
            // instance.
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
        // Only keys that are present are read. Missing keys leave the current values in place.
        if (argsJS.fields.ContainsKey("wait_time_normal")) m_fWaitTimeNormal = argsJS.ToFloat("wait_time_normal");
        if (argsJS.fields.ContainsKey("wait_time_download")) m_fWaitTimeDownload = argsJS.ToFloat("wait_time_download");
        if (argsJS.fields.ContainsKey("wait_time_login")) m_fWaitTimeLogin = argsJS.ToFloat("wait_time_login");
        // This limit is static, so it is shared by every instance.
        if (argsJS.fields.ContainsKey("wait_time_buy_special")) WaitTimeBuySpecial = argsJS.ToFloat("wait_time_buy_special");
    }

    public void StartWait(CLIENT_PROTECT_TYPE type, Action timeoutCallback = null)
    {
        // A new StartWait replaces any running wait: the type, the callback and the timer all
        // start fresh.
        m_bIsWaiting = true;
        m_WaitType = type;
        m_TimeoutCallback = timeoutCallback;
        m_fWaitedTime = 0f;
        // WAIT_CREATE_GAME also runs the general timer under the normal limit, because GetLimit
        // falls to its default case. When that limit runs out, the cover still stays up until
        // CancelWaitForCreateMachine is called.
        if (type == CLIENT_PROTECT_TYPE.WAIT_CREATE_GAME)
        {
            m_bIsWaitingCreateMachine = true;
        }
        ShowCover(true);
    }

    public void CancelWait()
    {
        m_bIsWaiting = false;
        m_TimeoutCallback = null;
        // The cover stays up if the create-machine wait is still on.
        ShowCover(m_bIsWaitingCreateMachine);
    }

    public void CancelWaitForCreateMachine()
    {
        m_bIsWaitingCreateMachine = false;
        ShowCover(m_bIsWaiting);
    }

    private float GetLimit(CLIENT_PROTECT_TYPE type)
    {
        switch (type)
        {
            case CLIENT_PROTECT_TYPE.WAIT_DOWNLOAD:
            case CLIENT_PROTECT_TYPE.WAIT_UNZIP:
            case CLIENT_PROTECT_TYPE.WAIT_DOWNLOAD_AND_UNZIP:
                return m_fWaitTimeDownload;
            case CLIENT_PROTECT_TYPE.WAIT_LOGIN_THIRDPARTY:
                return m_fWaitTimeLogin;
            case CLIENT_PROTECT_TYPE.WAIT_BUY_SPECIAL:
                return WaitTimeBuySpecial;
            default:
                return m_fWaitTimeNormal;
        }
    }

    void Update()
    {
        if (!m_bIsWaiting)
        {
            return;
        }
        // Unscaled time keeps the timeout running even when the time scale is 0.
        m_fWaitedTime += Time.unscaledDeltaTime;
        // For example, a WAIT_LOGIN_THIRDPARTY wait with the default of 60 ends on the first frame
        // after 60 seconds have passed.
        if (m_fWaitedTime > GetLimit(m_WaitType))
        {
            // The callback and the type are saved here because CancelWait clears
            // m_TimeoutCallback.
            Action callback = m_TimeoutCallback;
            CLIENT_PROTECT_TYPE type = m_WaitType;
            CancelWait();
            // The error code is the wait type's integer value.
            ErrorInfo vErrorInfo = new ErrorInfo(ErrorType.CLIENT_PROTECT, (int)type, null, CMD.DEFAULT);
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, vErrorInfo, true);
            // The callback runs after the wait has ended and the error pop-up has been shown, so
            // it can safely start a new wait.
            if (callback != null)
            {
                callback();
            }
        }
    }

    private void ShowCover(bool bShow)
    {
        if (m_WaitObj != null)
        {
            m_WaitObj.SetActive(bShow);
        }
    }
}
