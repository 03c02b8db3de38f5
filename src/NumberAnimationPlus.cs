using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Number animation.
/// How to use :
///  dNumber = Current number
///  dTargetNumber = Animation target number
///
///  1. Set current target number with Animation 
///  SetTargetNumberWithAnumation(double _dCurrentNumber, double _dTargetNumber)
///  
///  2. Set current target number with Animation (Parameter could set the animation time and update fps)
///  SetTargetNumberWithAnumation(double _dTargetNumber, float _AnimationTime, int _UpdateFps)
///  
/// 
/// 
/// 
/// 
/// 
/// </summary>
public class NumberAnimationPlus : MonoBehaviour {
    /// <summary>
    /// If left unassigned, Init looks for a UILabel on the same GameObject and disables this
    /// component when none is found. Until Start runs, the label must already be assigned for
    /// SetNowNumber or a tick to update the text.
    /// </summary>
    public UILabel m_TargetnNumberUI;		// Target UILabel

    public float m_fTotalAnimationTime = 2.0f;		// How many time to update the number (seconds)
    public float m_fUpdateFPS = 5;					// How many FramePerSecond to Update Number

    public bool m_isMoney = false;
    public bool m_isPercen = false;
    public bool m_isInteger = false;
    public int m_iDecimals = 2;
    public bool m_isThousandSeparator = false;

    public AudioClip m_UpdateAudio;
    public AudioClip m_FiniishAudio;

    /// <summary>
    /// Optional icon, repositioned next to the label every time the text is set.
    /// </summary>
    public UISprite m_PrefixSprite;

    double m_dCurrentNumber = 0;			// NumberAnimation's number
    public double dCurrentNumber
    {
        get { return m_dCurrentNumber; }
    }

    double m_dTargetNumber = 0;				// Target number
    double m_dUpdateNumber = 0;				// Update value every time

    GameObject m_UpdateAudioObj = null;
    GameObject m_FinishAudioObj = null;


    int m_iTotalCountTime = 0;
    /// <summary>
    /// m_iNowCountTime counts ticks since the last finish and is reset to 0 on reaching the target.
    /// SetTargetNumberContinue spreads the remaining distance over the ticks still left.
    /// </summary>
    int m_iNowCountTime = 0;

    #region Function Area
    /// <summary>
    /// 初始化數字, Set the current number to target , (No animation)
    /// </summary>
    /// <param name="_dNowNumber">Current number.</param>
    public void SetNowNumber(double _dNowNumber)
    {
        m_dCurrentNumber = _dNowNumber;
        m_dTargetNumber = _dNowNumber;

        SetNumberLabel();
    }

    public bool IsPlaying
    {
        get
        {
            if (m_dCurrentNumber != m_dTargetNumber)
                return true;
            else
                return false;
        }
    }
    /// <summary>
    /// 設定已經跑到那個數字, Just set the current number and do not do any things, When see the current number is not the target number , Use this function to set back
    /// </summary>
    /// <param name="_dCurrentNumber">Current number.</param>
    public void SetCurrentNumber(double _dCurrentNumber)
    {
        // Target, step and tick schedule are left unchanged, so a running count carries on from
        // this value with its old step.
        m_dCurrentNumber = _dCurrentNumber;
    }


    /// <summary>
    /// 改變目標數字(會跑動畫), Change the number with animation , The parameter will use the parameter which initialized before
    /// m_fTotalAnimationTime : How many time to update the number (seconds)
    /// m_fUpdateFPS : How many FramePerSecond to Update Number
    /// </summary>
    /// <param name="_dTargetNumber">Target number.</param>
    public void SetTargetNumberWithAnumation(double _dTargetNumber)
    {
        m_dTargetNumber = _dTargetNumber;

        SetAnimation(true);
    }



    /// <summary>
    /// 改變目標數字(會跑動畫同時會記錄在1秒內跑動的數字 保持跑動), Change the number with animation , The parameter will use the parameter which initialized before
    /// m_fTotalAnimationTime : How many time to update the number (seconds)
    /// m_fUpdateFPS : How many FramePerSecond to Update Number
    /// </summary>
    /// <param name="_dTargetNumber">Target number.</param>
    public void SetTargetNumberContinue(double _dTargetNumber)
    {
        m_dTargetNumber = _dTargetNumber;

        // Example: 2 s at 5 fps gives 10 ticks. After 4 ticks, 6 remain, so going from 40 to 100
        // uses a step of 10 and still ends on the original schedule.
        float fUpdateTime = 1 / m_fUpdateFPS;
        m_iTotalCountTime = (int)(m_fTotalAnimationTime * m_fUpdateFPS);
        int iNowTime = m_iTotalCountTime - m_iNowCountTime;
        m_dUpdateNumber = (m_dTargetNumber - m_dCurrentNumber) / iNowTime;

        // Cancelling first keeps a single repeating tick. Another InvokeRepeating on top would add
        // a second tick loop and speed up the count.
        CancelInvoke("NumberAnimationStart");

        InvokeRepeating("NumberAnimationStart", fUpdateTime, fUpdateTime);
    }



    /// <summary>
    /// 改變目標數字(會跑動畫), Change the number with animation , The parameter will use the parameter which initialized before
    /// Param :  _dCurrentNumber , _dTargetNumber
    /// </summary>
    /// <param name="_dTargetNumber">Target number.</param>
    public void SetTargetNumberWithAnumation(double _dCurrentNumber, double _dTargetNumber)
    {
        m_dCurrentNumber = _dCurrentNumber;
        m_dTargetNumber = _dTargetNumber;

        SetAnimation(true);
    }

    /// <summary>
    /// 改變目標數字(會跑動畫), Change the number with animation , Could change m_fTotalAnimationTime and m_fUpdateFPS with parameter
    /// m_fTotalAnimationTime : How many time to update the number (seconds)
    /// m_fUpdateFPS : How many FramePerSecond to Update Number
    /// </summary>
    /// <param name="_dTargetNumber">Target number.</param>
    public void SetTargetNumberWithAnumation(double _dTargetNumber, float _TotalAnimationTime, float _UpdateFps)
    {
        m_dTargetNumber = _dTargetNumber;

        m_fTotalAnimationTime = _TotalAnimationTime;
        m_fUpdateFPS = _UpdateFps;

        SetAnimation(true);
    }

    /// <summary>
    /// Sets the Fps and Total Animation Time
    /// </summary>
    /// <param name="_fFps">_f fps.</param>
    /// <param name="_fTotalTime">_f total time.</param>
    public void SetFpsAndTotalTime(float _fFps, float _fTotalTime)
    {
        m_fUpdateFPS = _fFps;
        m_fTotalAnimationTime = _fTotalTime;
    }

    /// <summary>
    /// Gets the Total Animation Time
    /// </summary>
    /// <returns>The total animation time.</returns>
    public float GetTotalAnimationTime()
    {
        return m_fTotalAnimationTime;
    }

    /// <summary>
    /// Gets the Update Fps
    /// </summary>
    /// <returns>The update fps.</returns>
    public float GetUpdateFps()
    {
        return m_fUpdateFPS;
    }

    /// <summary>
    /// Set Animation On/Off , Can set the Current number to Target Number
    /// </summary>
    /// <param name="_isOn"> true / false </param>
    /// <param name="_isCancelTaarget"> Cancel the target number , set the target number to Current number </param>
    public void SetAnimation(bool _isOn, bool _isCancelTaarget = false)
    {
        if (_isOn)
        {
            // Example: 5 fps and 2 s give a 0.2 s interval and a step of (100 - 0) * 0.2 / 2 = 10,
            // so ten ticks go from 0 to 100. A zero distance gives a zero step, which stops on the
            // first tick.
            float fUpdateTime = 1 / m_fUpdateFPS;
            m_dUpdateNumber = ((m_dTargetNumber - m_dCurrentNumber) * fUpdateTime / m_fTotalAnimationTime);
            // The cast truncates, so 2.5 fps for 1.5 s gives 3, not 3.75.
            m_iTotalCountTime = (int)(m_fUpdateFPS * m_fTotalAnimationTime);

            CancelInvoke("NumberAnimationStart");

            InvokeRepeating("NumberAnimationStart", fUpdateTime, fUpdateTime);
        }
        else
        {
            // Without this the target stays ahead of the shown number, and a later
            // SetAnimation(true) resumes toward it.
            if (_isCancelTaarget)
                m_dTargetNumber = m_dCurrentNumber;

            CancelInvoke("NumberAnimationStart");
        }
    }

    #endregion

    #region === Init Area ===

    void Start()
    {
        Init();
    }

    void Init()
    {
        if (m_TargetnNumberUI == null)
        {
            m_TargetnNumberUI = this.GetComponent<UILabel>();
            if (m_TargetnNumberUI == null)
            {
                Debug.LogError("GameObject :: " + this.gameObject.name + " __ NumberAnimationStart Can't find UILabel");
                this.enabled = false;
                return;
            }
        }

        if (m_UpdateAudio != null)
        {
            // Each clip gets its own child AudioSource, so the update sound and the finish sound
            // can be started and stopped independently.
            m_UpdateAudioObj = new GameObject("AudioSource");
            m_UpdateAudioObj.transform.parent = this.transform;
            m_UpdateAudioObj.name = "NumberUpdateAudio";
            AudioSource m_UpdateAudioSource = m_UpdateAudioObj.AddComponent<AudioSource>();
            m_UpdateAudioSource.GetComponent<AudioSource>().clip = m_UpdateAudio;
        }


        if (m_FiniishAudio != null)
        {
            m_FinishAudioObj = new GameObject("AudioSource");
            m_FinishAudioObj.transform.parent = this.transform;
            m_FinishAudioObj.name = "NumberFinishAudio";
            AudioSource m_FiniishAudioSource = m_FinishAudioObj.AddComponent<AudioSource>();
            m_FiniishAudioSource.GetComponent<AudioSource>().clip = m_FiniishAudio;
        }

        SetNumberLabel();
    }
    #endregion

    #region === Number Update Function == 

    void SetNumberLabel()
    {
        string strText = string.Empty;

        // These give the same four formats as NumberAnimation. Inside this branch at least one
        // flag is set, so exactly one inner assignment runs, e.g. 1234.56 gives "1,235", "1235" or
        // "1,234.56" under en-US.
        if (m_isInteger || m_isThousandSeparator)
        {
            if (m_isInteger && m_isThousandSeparator)
            {
                strText = m_dCurrentNumber.ToString("N0");
            }
            else
            {
                if (m_isInteger && (!m_isThousandSeparator))
                {
                    strText = m_dCurrentNumber.ToString("0");
                }
                if (m_isThousandSeparator && (!m_isInteger))
                {
                    strText = m_dCurrentNumber.ToString("N" + m_iDecimals);
                }
            }
        }
        else
        {
            strText = m_dCurrentNumber.ToString("F" + m_iDecimals);
        }



        string strNowNumber = strText;


        if (m_isPercen)
            strNowNumber += " %";

        // The money sign goes on after the percent sign, so both flags give "$ 12.50 %".
        if (m_isMoney)
            strNowNumber = "$ " + strNowNumber;

        m_TargetnNumberUI.text = strNowNumber;

        if (m_PrefixSprite != null)
        {
            // The value is recomputed on every update because the label width changes with the
            // digit count. Example: a label 100 wide, an icon 20 wide, spacingX 2 and 5 characters
            // give -110 - 30 + 10 = -130.
            BaseFunc.ResetWidgetPosition(UIWidget.Pivot.Center, (-m_TargetnNumberUI.width * 1.1f - m_PrefixSprite.width * 1.5f + m_TargetnNumberUI.spacingX * m_TargetnNumberUI.text.Length), m_TargetnNumberUI, m_PrefixSprite);
        }
    }


    void NumberAnimationStart()
    {
        bool bIsStop = false;
        m_dCurrentNumber += m_dUpdateNumber;
        m_iNowCountTime++;

        // Counting up stops once the number reaches or passes the target, and counting down once
        // it reaches or falls below it. Snapping removes overshoot from the last step. No finish
        // event is raised in this class.
        if ((m_dCurrentNumber >= m_dTargetNumber && m_dUpdateNumber >= 0) || (m_dCurrentNumber <= m_dTargetNumber && m_dUpdateNumber <= 0))
        {
            bIsStop = true;

            m_dCurrentNumber = m_dTargetNumber;
            CancelInvoke("NumberAnimationStart");
            m_iNowCountTime = 0;
        }

        PlayAudio(bIsStop);

        // Runs on every tick, including the finishing one, so the label and icon end on the exact
        // target.
        SetNumberLabel();
    }
    #endregion

    void PlayAudio(bool _isFinish)
    {
        if (_isFinish)
        {
            if (m_FinishAudioObj != null)
            {
                if (!m_FinishAudioObj.GetComponent<AudioSource>().isPlaying)
                    m_FinishAudioObj.GetComponent<AudioSource>().Play();

                if (m_UpdateAudioObj != null)
                    m_UpdateAudioObj.GetComponent<AudioSource>().Stop();
            }
        }
        else
        {
            if (m_UpdateAudioObj != null)
            {
                // Here the update clip is not set to loop, so one call plays it once.
                if (!m_UpdateAudioObj.GetComponent<AudioSource>().isPlaying)
                    m_UpdateAudioObj.GetComponent<AudioSource>().Play();

                if (m_FinishAudioObj != null)
                    m_FinishAudioObj.GetComponent<AudioSource>().Stop();
            }
        }
    }
}
