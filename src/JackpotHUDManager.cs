/*
 * Shows jackpot-winner notices from HUDMainCtrl one at a time, with a pause between them. Start
 * subscribes HUDSwitch to OnJackpotWinnerHUD; non-null data switches the component on and runs
 * CheckHUD. CheckHUD waits out any pop-up message, displays the data and tells the controller its
 * head is done. After m_fHUDSpacingTime CheckHUD runs again, switches off and asks the controller
 * for the next entry, which may switch it straight back on. MonoRef and isEnable let the
 * controller see whether the component exists and is free.
 */
using UnityEngine;

public class JackpotHUDManager : MonoBehaviour
{
    #region DelegateSetting
    public delegate void JackpotHUDTrigger(JackpotWinnerHUDData _Data);
    public static JackpotHUDTrigger s_OnJackpotHUDTrigger;
    #endregion

    private static JackpotHUDManager s_monoRef = null;
    public static JackpotHUDManager MonoRef
    {
        get { return s_monoRef; }
    }

    public Transform m_Root;
    public GameObject m_HUDObj;
    public UIGrid m_RootGrid;
    public AudioCtrlManager m_AudioManager;

    /// <summary>
    /// On from accepting data until a later CheckHUD finds none; while it is on, HUDMainCtrl holds
    /// jackpot entries back.
    /// </summary>
    private bool m_isEnable; 
    private float m_fLatestShowTime;
    /// <summary>
    /// Both stay -1 unless Start finds a positive stay time in ArgsCtrl or the setters below are
    /// called.
    /// </summary>
    public float m_fHUDSpacingTime = -1;
    public float m_fHUDDisappearTime = -1;
    private float m_fRemoteDelayTime = 1;

    private HUDMainCtrl m_Ctrl;

    private JackpotWinnerHUDData m_HUDData;

    public bool isEnable
    {
        get { return m_isEnable; }
    }
    #region InitSettingFunc
    void Awake()
    {
        s_monoRef = this;
        m_Ctrl = HUDMainCtrl.Instance;

        SetPosition();
    }

    // Use this for initialization
    void Start()
    {
        m_Ctrl.OnJackpotWinnerHUD += new HUDMainCtrl.JackpotWinnerHUD( HUDSwitch );

        float fHUDStayTime = ArgsCtrl.Instance.m_fJackpotWinnerHUDStayTime;
        if( fHUDStayTime > 0 )
        {
            m_fHUDSpacingTime = fHUDStayTime;
            m_fHUDDisappearTime = fHUDStayTime;
        }
    }

    void OnDestroy()
    {
        if (m_Ctrl != null)
        {
            // A new delegate built from the same method and target compares equal, so this removes
            // the subscription added in Start.
            m_Ctrl.OnJackpotWinnerHUD -= new HUDMainCtrl.JackpotWinnerHUD(HUDSwitch);
        }

        s_monoRef = null;
    }
    #endregion

    /// <summary>
    /// Null switches off, and anything else switches on and starts a check. A call matching the
    /// current state is ignored, so data offered while already on is not stored.
    /// </summary>
    public void HUDSwitch(JackpotWinnerHUDData _data)
    {
        bool isEnableState = _data != null ? true : false;

        if( m_isEnable == isEnableState )
        {
            return;
        }

        m_isEnable = isEnableState;

        if( m_isEnable )
        {
            m_HUDData = _data;
            CheckHUD();
        }
        else
        {
            CancelInvoke(InvokeFunctionName.CheckHUD.ToString());
        }
    }

    public void SetGridCell(Vector2 _CellV2)
    {
        if( m_RootGrid != null )
        {
            m_RootGrid.cellWidth = _CellV2.x;
            m_RootGrid.cellHeight = _CellV2.y;
            m_RootGrid.Reposition();
        }
    }

    public void Reposition()
    {
        if( m_RootGrid != null )
        {
            m_RootGrid.Reposition();
        }
    }

    public void SetSpacingTime( float _fSpacingTime )
    {
        m_fHUDSpacingTime = _fSpacingTime;
    }

    public void SetDisappearTime( float _fHUDDisappearTime )
    {
        m_fHUDDisappearTime = _fHUDDisappearTime;
    }

    public void CheckNextHUD()
    {
        CancelInvoke("CheckHUD");
        this.CheckHUD();
    }

    #region CarouselHUD
    private void Init()
    {

    }

    private enum InvokeFunctionName
    {
        CheckHUD,
        HUDRemote
    }

    private void SetPosition()
    {
        float rate = BaseFunc.GetResizeRate(1.5f);
        float screenWidth = Screen.width / BaseFunc.GetRootPixelMultiplier() / rate;

        // Gives half the scaled width: a 1920-pixel screen with multiplier and rate both 1 puts x
        // at 960.
        float halfwidth = screenWidth - screenWidth / 2;

        gameObject.transform.localPosition = new Vector3(halfwidth, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
    }

    private void InvokeUpdate()
    {
        if( !PopUpMessageCtrl.IsNowShowMessage() )
        {
            CancelInvoke("InvokeUpdate");
            CheckHUD();
        }
    }

    private void CheckHUD()
    {
        if( PopUpMessageCtrl.IsNowShowMessage() )
        {
            InvokeRepeating("InvokeUpdate", 0.1f, 0.1f);
            return;
        }

        if( !m_isEnable )
        {
            CancelInvoke(InvokeFunctionName.CheckHUD.ToString());
        }
        else
        {
            // No pending data means the last notice has had its spacing time; switching off first
            // lets ShowNextHUD's idle check pass.
            if( m_HUDData == null )
            {
                HUDSwitch(null);

                m_Ctrl.ShowNextHUD();
            }
            else
            {
                DisplayHUD(m_HUDData);
                m_HUDData = null;
            }
        }
    }

    /// <summary>
    /// Builds the prefab under m_Root, or passes the data with its stay time to
    /// s_OnJackpotHUDTrigger when that has a subscriber; both routes drop the controller's head. If
    /// m_Root or m_HUDObj is unset, nothing is shown or dropped, yet the next check is still
    /// scheduled and offers the same head again.
    /// </summary>
    private void DisplayHUD(JackpotWinnerHUDData _Data)
    {
        if(_Data == null)
        {
            return;
        }

        if (s_OnJackpotHUDTrigger == null)
        {
            if (m_Root != null && m_HUDObj != null)
            {
                GameObject hudObj = GameObject.Instantiate(m_HUDObj);
                hudObj.transform.parent = m_Root;
                hudObj.name = "JackpotWinner";
                hudObj.transform.localScale = new Vector3(1, 1, 1);
                hudObj.transform.localPosition = new Vector3(0, -1.0f, 0);

                JackpotHUD ujhud = hudObj.GetComponent<JackpotHUD>();
                ujhud.SetUI(_Data);
                ujhud.SetDestroyTime(m_fHUDDisappearTime);
                m_Ctrl.SuccessToDisplayHUD();

                m_AudioManager.PlaySound(0, true);
            }
        }
        else
        {
            _Data.m_fStayTime = m_fHUDDisappearTime;
            s_OnJackpotHUDTrigger(_Data);
            m_Ctrl.SuccessToDisplayHUD();
        }

        m_fLatestShowTime = Time.time;
        Invoke("CheckHUD", m_fHUDSpacingTime);
    }
    #endregion
}
