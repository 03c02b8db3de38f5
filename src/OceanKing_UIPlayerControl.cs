/*
 * Drives the local player's command panel: toggling auto-play, stepping the bet up or down, and
 * opening or closing an animated option menu that also serves as a timed tutorial. Each state
 * change is announced through a static event. Handlers of OnBetChangeEvent return the new bet,
 * which this class stores and formats into two labels. Auto-play presses and bet presses are
 * refused while the weapon system reports a feature weapon in use. The tutorial opens the panel
 * and starts a coroutine that closes it after TutorialAutoCloseInterval seconds; a close or an
 * auto-play press made while the tutorial flag is set stops that coroutine early.
 */
using UnityEngine;
using System.Collections;
using OceanKing;

public class OceanKing_UIPlayerControl : MonoBehaviour {

    public delegate void AutoPlayAction (bool isPlay);
    public static event AutoPlayAction OnAutoPlayEvent;

    public delegate void AutoPlayPressAction (bool isPlay);
    public static event AutoPlayPressAction OnAutoPlayPressEvent;

    /// <summary>
    /// Handlers get the step (+1 or -1) and return the resulting bet; with several subscribers,
    /// only the last handler's return value is kept, as with any multicast delegate.
    /// </summary>
    public delegate int BetChangeAction (int ChangeNumber);
    public static event BetChangeAction OnBetChangeEvent;

    public delegate void OpenOptionMenuAction (bool isOpen);
    public static event OpenOptionMenuAction OnOptionGunMenuOpenEvent;

    private static OceanKing_UIPlayerControl _instance = null;
    public static OceanKing_UIPlayerControl Instance
    {
        get
        {
            // Start sets the instance, so this path lookup only runs when Instance is read before
            // Start has run or after OnDestroy has cleared it.
            if (_instance == null)
            {
                _instance = GameObject.Find("/UI Root/UI Camera/Command").GetComponent<OceanKing_UIPlayerControl>();
            }
            return _instance;
        }
    }

    public UILabel BetLabels;
    public GameObject LargeBetLabel;

    public UISprite AutoImage;
    public GameObject m_light_btn;
    public UILabel m_AutoText;

    public GameObject m_AutoPlay_Display;
    public GameObject m_ArrowObj;
    
    /// <summary>
    /// Starts at 1 and changes only through the value returned by OnBetChangeEvent; SetBetNumber
    /// updates the labels but not this field, so GetBetNumber can differ from what is shown.
    /// </summary>
    private int m_nBetNumber = 1;
    private int m_nPlayerIndex = (int)Define.Seat.LeftBottom;
    private bool m_bTipDisplay;
    private bool m_bAutoPlay;
    private bool isCommandPanelOpen;
    /// <summary>
    /// True from Start onward; only a negative interval in SetTutorialAutoCloseInterval, or
    /// EndTutorial stopping a started tutorial, turns it off.
    /// </summary>
    private bool isTutorial;
    private Coroutine coTutorial;

    [Header("教學模式關閉時間")]
    public float TutorialAutoCloseInterval = 15.0f;

    private Animator m_AutoPlay_Animator;

    public bool IsAutoPlay
    {
        get
        {
            return m_bAutoPlay;
        }
    }

    void Start()
    {
        _instance = this;

        isTutorial = true;
        m_AutoPlay_Animator = m_AutoPlay_Display.GetComponent<Animator>();
        // With isTutorial already true this close calls EndTutorial, but coTutorial is still null,
        // so nothing is stopped and the tutorial stays armed for StartTutorial.
        CommandPanelClose();
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public void OnAutoPlayPress()
    {
        // The click sound plays even when the press is then rejected.
        OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._02_betswitch);

        //特殊武器使用時，禁止打開自動
        if (OceanKing_WeaponSystem.Instance.IsFeatureWeaponUsed())
        {
            return;
        }

        // The flip comes after the feature-weapon check, so a rejected press leaves the auto-play
        // state and visuals unchanged.
        m_bAutoPlay = !m_bAutoPlay;

        if (m_bAutoPlay)
        {
            // Both branches raise the press event with the new state before they update the button
            // visuals.
            if (null != OnAutoPlayPressEvent)
            {
                OnAutoPlayPressEvent(m_bAutoPlay);
            }
            m_light_btn.SetActive(true);
            m_AutoPlay_Animator.SetBool("isOpen", true);
            m_AutoText.applyGradient = true;
            m_AutoText.gradientTop = new Color(1, 1, 1);
            m_AutoText.gradientBottom = new Color(1, 0, 0.764f);
        }
        else
        {
            if (null != OnAutoPlayPressEvent)
            {
                OnAutoPlayPressEvent(m_bAutoPlay);
            }
            m_AutoPlay_Animator.SetBool("isOpen", false);
            m_light_btn.SetActive(false);
            m_AutoText.applyGradient = false;
        }

        // CommandPanelClose below also calls EndTutorial when the flag is set, so a running
        // tutorial is stopped here first.
        if (isTutorial)
        {
            EndTutorial();
        }

        CommandPanelClose();

        // The general auto-play event fires last, after the panel close has already raised
        // OnOptionGunMenuOpenEvent(false).
        if (null != OnAutoPlayEvent)
        {
            OnAutoPlayEvent(m_bAutoPlay);
        }
    }

    /// <summary>
    /// Forces auto-play off with no feature-weapon check and without raising OnAutoPlayPressEvent.
    /// </summary>
    public void UnLockAutoPlay( )
    {
        m_bAutoPlay = false;
        m_light_btn.SetActive(false);
        m_AutoText.applyGradient = false;
        m_AutoPlay_Animator.SetBool("isOpen", false);
        
        if (null != OnAutoPlayEvent)
        {
            OnAutoPlayEvent(m_bAutoPlay);
        }
    }

    /// <summary>
    /// Tells listeners auto-play is off but leaves m_bAutoPlay and the visuals as they are, so
    /// IsAutoPlay can still be true; SetToRecordAutoPlay later re-broadcasts the stored state.
    /// </summary>
    public void SetOffAutoPlay( )
    {
        if (null != OnAutoPlayEvent)
        {
            OnAutoPlayEvent(false);
        }
    }

    /// <summary>
    /// Reapplies the button light, text gradient and animator from the stored flag and broadcasts
    /// it again.
    /// </summary>
    public void SetToRecordAutoPlay()
    {
        if (m_bAutoPlay)
        {
            m_light_btn.SetActive(true);
            m_AutoText.applyGradient = true;
            m_AutoText.gradientTop = new Color(1, 1, 1);
            m_AutoText.gradientBottom = new Color(1, 0, 0.764f);
            m_AutoPlay_Animator.SetBool("isOpen", true);
        }
        else
        {
            m_light_btn.SetActive(false);
            m_AutoText.applyGradient = false;
            m_AutoPlay_Animator.SetBool("isOpen", false);
        }
        
        if (null != OnAutoPlayEvent)
        {
            OnAutoPlayEvent(m_bAutoPlay);
        }
    }

    private void OnBetPress(int _Change)
    {
        //特殊武器使用時，禁止切換火砲
        if (OceanKing_WeaponSystem.Instance.IsFeatureWeaponUsed())
        {
            return;
        }

        // With no subscriber, the bet stays as it was and the labels simply show the current value
        // again.
        if (null != OnBetChangeEvent)
        {
            m_nBetNumber = OnBetChangeEvent(_Change);
        }

        ChangeBetNumber(m_nBetNumber);
        // Restarts the fade tweens on the large bet label so each change flashes it.
        TweenAlphaAll();

        m_bTipDisplay = true;
    }

    public void OnBetAddPress()
    {
        OnBetPress(1);
    }

    public void OnBetLowerPress()
    {
        OnBetPress(-1);
    }

    public void OnTipFinish()
    {
        if (m_bTipDisplay)
        {
            m_bTipDisplay = false;
        }
    }

    public void SetTutorialAutoCloseInterval( float _interval )
    {        
        // Before the tutorial setting is applied, the auto image and auto text colors are reset to
        // opaque white.
        AutoImage.color = new Color( 1, 1, 1, 1);
        m_AutoText.color = new Color( 1, 1, 1, 1);

        // A negative interval turns the tutorial off; zero or more keeps it on and becomes the
        // auto-close delay.
        if (_interval < 0)
        {
            isTutorial = false;
        }
        else
        {
            isTutorial = true;
            TutorialAutoCloseInterval = _interval;
        }
    }

    public void SetUIPosition(int _PlayerIndex)
    {
        m_ArrowObj.SetActive(true);

        // Left seats use x -273.6 and right seats 268.3; top seats use camera rotation 0 and
        // bottom seats 180. For any other index, only the arrow is shown.
        switch (_PlayerIndex)
        {
            case (int)Define.Seat.LeftTop:
                transform.localPosition = new Vector3(-273.6f, -407f, 0f);
                OceanKing_GameCamera.Instance.SetPlayerCamera(new Vector3(0, 0, 0));
                break;


            case (int)Define.Seat.RightTop:
                transform.localPosition = new Vector3(268.3f, -407, 0f);
                OceanKing_GameCamera.Instance.SetPlayerCamera(new Vector3(0, 0, 0f));
                break;


            case (int)Define.Seat.RightBottom:
                transform.localPosition = new Vector3(268.3f, -407, 0f);
                OceanKing_GameCamera.Instance.SetPlayerCamera(new Vector3(0, 0, 180f));
                break;


            case (int)Define.Seat.LeftBottom:
                transform.localPosition = new Vector3(-273.6f, -407f, 0f);
                OceanKing_GameCamera.Instance.SetPlayerCamera(new Vector3(0, 0, 180f));
                break;
        }

    }

    public void SetBetNumber(int _BetNumber)
    {
        ChangeBetNumber(_BetNumber);
    }

    private void TweenAlphaAll()
    {
        // Every TweenAlphaPlus under the large label is rewound and played forward again.
        TweenAlphaPlus[] tlAy = LargeBetLabel.GetComponentsInChildren<TweenAlphaPlus>();

        for (int i = 0; i < tlAy.Length; i++)
        {
            tlAy[i].ResetToBeginning();
            tlAy[i].PlayForward();
        }
    }

    public void GetBetNumberLabel(int _SeatID)
    {
        // Replaces the small label that ChangeBetNumber writes to with the one that
        // PlayerInfoManager gives for that seat.
        BetLabels = PlayerInfoManager.Instance.GetBetLabel(_SeatID);
    }

    public int GetBetNumber()
    {
        return m_nBetNumber;
    }
    // ==========Option Menu===============

    public void PopUpToggle( )
    {
        if( isCommandPanelOpen )
        {   
            CommandPanelClose( );
        }
        else
        {
            CommandPanelOpen( );
        }
    }

    public void CommandPanelOpen( )
    {
        isCommandPanelOpen = true;
        GetComponent<Animator>().SetBool( "isOpen" , true );
        if( null != OnOptionGunMenuOpenEvent )
        {
            OnOptionGunMenuOpenEvent( true );
        }
    }

    public void CommandPanelClose( )
    {
        isCommandPanelOpen = false;
        GetComponent<Animator>().SetBool( "isOpen" , false );
        // Every close, including the timed one, ends the tutorial if it is still flagged.
        if( isTutorial )
        {
            EndTutorial( );
        }
        if( null != OnOptionGunMenuOpenEvent )
        {
            OnOptionGunMenuOpenEvent( false );
        }
    }
    
    public void StartTutorial( )
    {
        if (isTutorial)
        {
            CommandPanelOpen( );
            // The handle is kept so that EndTutorial can stop the timer when the player acts
            // first.
            coTutorial = StartCoroutine( CloseOptionMenuAuto( ));
        }
    }

    private IEnumerator CloseOptionMenuAuto( )
    {
        yield return new WaitForSeconds( TutorialAutoCloseInterval );
        // This close runs EndTutorial, which clears isTutorial, so later StartTutorial calls do
        // nothing.
        CommandPanelClose( );
    }
 
    private void EndTutorial( )
    {
        // If the tutorial was never started, coTutorial is null and isTutorial stays true.
        if(null != coTutorial)
        {
            StopCoroutine( coTutorial );
            isTutorial = false;
        }
    }

    private void ChangeBetNumber(int betNumber)
    {
        string bet_number_text;

        // Integer division truncates: 2,500,000 shows as "2M" and 15,500 as "15K". The K form
        // starts at 10,000, so 9,999 shows as "9999".
        if (betNumber >= 1000000)
        {
            bet_number_text = (betNumber / 1000000).ToString() + "M";
        }
        else if (betNumber >= 10000 && betNumber < 1000000)
        {
            bet_number_text = (betNumber / 1000).ToString() + "K";
        }
        else
        {
            bet_number_text = betNumber.ToString();
        }

        BetLabels.text = bet_number_text;
        // The large display writes to the first UILabel found under LargeBetLabel.
        LargeBetLabel.GetComponentInChildren<UILabel>().text = bet_number_text;
    }
}
