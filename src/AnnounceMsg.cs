/*
 * Shows server announcements as a tweened banner with one background and one language label chosen
 * from serialized arrays, then hides it after a stay time. Init runs one second after Start, asks
 * AnnounceCtrl for announcements and hooks Root as the receiver, so each arriving item sets the
 * background and text, plays the tweens in and arms a hide timer. Award and special-game events
 * from two separate event sources hide the banner and set flags that make ShowAnnounce skip later
 * announcements until the matching finish event clears them. Clicking hides the banner shortly
 * after and runs the item's action.
 */
using System.Collections;
using UnityEngine;

public class AnnounceMsg : MonoBehaviour
{
#region UITesting for announce message
    /// <summary>
    /// Builds announce data from a JSON object and feeds it through Root, the same path that server
    /// announcements take.
    /// </summary>
    public void UITesting_Show(JSON _data)
    {
        AnnounceCtrl.AnnounceData data = new AnnounceCtrl.AnnounceData()
        {
            m_sSerial = _data.ToString("serial"),
            m_iStayTime = _data.ToInt("stay"),
            m_sContent = _data.ToString("content"),
            m_Action = (AnnounceCtrl.AnnounceData.Action)_data.ToInt("click_type"),
            m_sActionContent = _data.ToString("click_info"),
            m_LangType = LanguageCtrl.Instance._LanguageType
        };

        // An undefined display_type value is not cast, so the data keeps the display type it was
        // created with rather than taking an out-of-range enum value.
        int iDisplay = _data.ToInt("display_type");
        if (System.Enum.IsDefined(typeof(AnnounceCtrl.AnnounceData.DisplayType), iDisplay))
        {
            data.m_DisplayType = (AnnounceCtrl.AnnounceData.DisplayType)iDisplay;
        }

        Root(data);
    }
#endregion

    /// <summary>
    /// Set between a special-game start and end event; while true, ShowAnnounce does nothing.
    /// </summary>
    private bool m_bIsSpecialGame;
    /// <summary>
    /// Set by a large award (win type 4 or more) and cleared when the award finishes; while true,
    /// ShowAnnounce does nothing.
    /// </summary>
    private bool m_bShowAward;

    private AnnounceCtrl m_Ctrl;
    private AnnounceCtrl.AnnounceData m_Data;

    private bool m_isShowing = false;
    
    /// <summary>
    /// The single hide timer in flight; StartCor replaces it, so only the latest timer or click can
    /// hide the banner.
    /// </summary>
    private Coroutine m_AnnounceCor = null;

    [SerializeField] private UIPanel m_Panel;

    [SerializeField] private GameObject m_AnchorForRootGobj;    // FishHunter      
    [SerializeField] private GameObject m_RootGobj;             // FishHunter      

    [SerializeField] private UITweener[] m_UITweenerAry;
    [SerializeField] private UILabel[] m_UILabelAry;
    [SerializeField] private BoxCollider m_BtnCollider;
    [SerializeField] private GameObject[] m_BgType;

    private readonly Vector3 m_LabelOutV3 = new Vector3(0f, 10000f);
    private readonly Vector3 m_LabelInV3 = Vector3.zero;

    private void Start()
    {
        Invoke("Init", 1f);
        // Each handler is subscribed on two event sources, with overloads matching each signature,
        // and OnDestroy must remove the same set.
        ALLAVEX.EffectManager.m_ShowAward += this.ShowAward;
        ALLAVEX.EffectManager.m_ShowAwardFinish += this.ShowAwardFinish;
        SlotGDK.Instance.Event_ShowAwardStart += this.ShowAward;
        SlotGDK.Instance.Event_ShowAwardFinished += this.ShowAwardFinish;
        ALLAVEX.NewAwardProcessCtrl.s_EnterSpecialGame += this.EnterSpecialGame;
        ALLAVEX.NewAwardProcessCtrl.s_SpecialGameFinish += this.SpecialGameFinish;
        SlotGDK.Instance.Event_SpecialGameStarted += this.EnterSpecialGame;
        SlotGDK.Instance.Event_SpecialGameEnded += this.SpecialGameFinish;
    }
    private void OnDestroy()
    {
        // m_Ctrl is null if the object is destroyed before the delayed Init runs, which is why
        // UnRegister checks it.
        UnRegister();
        ALLAVEX.EffectManager.m_ShowAward -= this.ShowAward;
        ALLAVEX.EffectManager.m_ShowAwardFinish -= this.ShowAwardFinish;
        SlotGDK.Instance.Event_ShowAwardStart -= this.ShowAward;
        SlotGDK.Instance.Event_ShowAwardFinished -= this.ShowAwardFinish;
        ALLAVEX.NewAwardProcessCtrl.s_EnterSpecialGame -= this.EnterSpecialGame;
        ALLAVEX.NewAwardProcessCtrl.s_SpecialGameFinish -= this.SpecialGameFinish;
        SlotGDK.Instance.Event_SpecialGameStarted -= this.EnterSpecialGame;
        SlotGDK.Instance.Event_SpecialGameEnded -= this.SpecialGameFinish;
    }

    #region Enter Special Game and Finish
    private void EnterSpecialGame()
    {
        DisableAnnounce();
        m_bIsSpecialGame = true;
    }

    // DALVEREX callback
    private void EnterSpecialGame(JSON _DataJson = null)
    {
        DisableAnnounce();
        m_bIsSpecialGame = true;
    }

    private void SpecialGameFinish()
    {
        if (m_bIsSpecialGame)
        {
            m_bIsSpecialGame = false;
        }
    }

    // DALVEREX callback
    private void SpecialGameFinish(JSON _DataJson = null)
    {
        if (m_bIsSpecialGame)
        {
            m_bIsSpecialGame = false;
        }
    }
    #endregion

    #region Show Award
    private void ShowAward(int _iWinType)
    {
        // For example, a win type of 3 leaves the banner alone, while 5 hides it and blocks new
        // ones until the award finishes.
        if (_iWinType >= 4)
        {
            DisableAnnounce();
            m_bShowAward = true;
        }
    }

    // 兩個版本有callback要帶此參數
    private void ShowAwardFinish(bool _bIsWin)
    {
        ShowAwardFinish();
    }

    private void ShowAwardFinish()
    {
        if (m_bShowAward)
        {
            m_bShowAward = false;
        }
    }
    #endregion

    private void Init()
    {
        m_Ctrl = AnnounceCtrl.Instance;
        m_Ctrl.SendGetAnnounce(this);

        SetBtnEnable(m_isShowing);
        m_Panel.depth = 2990;

        if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_LOBBY)
        {
            FishHunterLobbySetAnnouce();
        }
        
        Register();
    }

    private void Register()
    {
        // Plain assignment, so this replaces any receiver already set on the controller.
        m_Ctrl.OnGetAnnounce = Root;
    }

    private void UnRegister()
    {
        if (m_Ctrl != null)
        {
            m_Ctrl.OnGetAnnounce = null;
        }
    }

    /// <summary>
    /// Background and text are set even when ShowAnnounce is blocked. The hide timer still starts,
    /// so a blocked announcement never appears later.
    /// </summary>
    private void Root(AnnounceCtrl.AnnounceData _Data)
    {
        m_Data = _Data;
        if (m_Data == null)
        {
            Debug.LogError("[announce] announce data is null , should not be happen.");
            return;
        }
        
        SetBackground();
        SetLabel(_Data.m_sContent);

        ShowAnnounce();
        // An item that arrives while another is showing cancels the old timer. For example, if A
        // stays 10s and B arrives at 4s, the banner hides 10s after B, at 14s.
        StartCor(InvokeDisable(m_Data.m_iStayTime));
    }

    private void SetBackground()
    {
        // The background index must match the DisplayType value; every other background is turned
        // off.
        for (int i = 0; i < m_BgType.Length; i++)
        {
            if (i == (int)m_Data.m_DisplayType)
            {
                m_BgType[i].SetActive(true);
            }
            else
            {
                m_BgType[i].SetActive(false);
            }
        }
    }

    private void ShowAnnounce()
    {
        if (m_bShowAward || m_bIsSpecialGame) return;

        m_isShowing = true;
        PlayTween(m_isShowing);

        // arena 只有玩家開始遊戲後清掉 , 否則無法關閉
        if (DragonCtrl.State != DragonCtrl.DragonState.ARENA_LOBBY)
        {
            SetBtnEnable(m_isShowing);
        }
    }

    private void DisableAnnounce()
    {
        m_isShowing = false;
        PlayTween(m_isShowing);
        SetBtnEnable(m_isShowing);
    }

    private void SetLabel(string _sText)
    {
        // ID and VN are rewritten to ENGLISH on the stored data, and the text goes to the label at
        // that enum index.
        if(m_Data.m_LangType == LanguageCtrl.LanguageType.ID || m_Data.m_LangType == LanguageCtrl.LanguageType.VN) {
            m_Data.m_LangType = LanguageCtrl.LanguageType.ENGLISH;
        }

        m_UILabelAry[(int)m_Data.m_LangType].text = _sText;
    }

    private void SetMultiLanActive()
    {
        for (int i = 0; i < m_UILabelAry.Length; i++)
        {
            if (i == (int)m_Data.m_LangType)
            {
                m_UILabelAry[i].transform.localPosition = m_LabelInV3;
            }
            else
            {
                m_UILabelAry[i].transform.localPosition = m_LabelOutV3;
            }
        }
    }

    private void PlayTween(bool _isIn)
    {
        for (int i = 0; i < m_UITweenerAry.Length; i++)
        {
            if (_isIn)
                m_UITweenerAry[i].PlayForward();
            else
                m_UITweenerAry[i].PlayReverse();
        }
    }

    private IEnumerator InvokeDisable(float _fInvokeTime)
    {
        yield return new WaitForSeconds(_fInvokeTime);
        DisableAnnounce();
    }

    private void SetBtnEnable(bool _isEnable)
    {
        m_BtnCollider.enabled = _isEnable;
    }

    private void FishHunterLobbySetAnnouce()
    {
        if (m_AnchorForRootGobj != null && m_RootGobj != null)
        {
            m_RootGobj.transform.localPosition = m_AnchorForRootGobj.transform.localPosition;
        }
    }

    #region click announce
    public void Click()
    {
        // The hide timer starts before any checks, so every click hides the banner after 0.1s,
        // even when no action runs.
        StartCor(InvokeDisable(.1f));

        if (m_Data == null) return;
        if (!IsCanAnnounce) return;

        if (PopUpMessageCtrl.IsNowShowMessage()) return;
        switch (m_Data.m_Action)
        {
            case AnnounceCtrl.AnnounceData.Action.NONE:
                break;
            case AnnounceCtrl.AnnounceData.Action.PROFILE:
                FriendData friendData = new FriendData();
                friendData.m_sFriendCode = m_Data.m_sActionContent;
                PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, friendData, false);
                break;
            case AnnounceCtrl.AnnounceData.Action.BUY_MSG:
                // Only the exact content "coin" opens the coin purchase; other BUY_MSG contents do
                // nothing.
                if (m_Data.m_sActionContent.Equals("coin"))
                {
                    if (TopBarMainRoot.MonoRef != null)
                    {
                        TopBarMainRoot.MonoRef.ClickCoinButton(false, "coin");
                    }
                }
                break;
            case AnnounceCtrl.AnnounceData.Action.URL:
                OpenUrl(m_Data.m_sActionContent);
                break;
        }
    }

    private bool IsCanAnnounce
    {
        get
        {
            bool isBrickBreaker = DragonCtrl.State == DragonCtrl.DragonState.MACHINE &&
                     (DragonCtrl.State == DragonCtrl.DragonState.ARENA_LOBBY || DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY);
            return !isBrickBreaker;
        }
    }

    private void OpenUrl(string _sUrl)
    {
        AndroidStub.MonoRef.ShowWebView(_sUrl, gameObject.name, "setWebviewCallback", string.Empty, true);
    }
    #endregion
    
    /// <summary>
    /// Stops the previous tracked coroutine before starting the new one, which keeps a single
    /// pending hide.
    /// </summary>
    private void StartCor(IEnumerator _Cor)
    {
        if (m_AnnounceCor != null)
        {
            StopCoroutine(m_AnnounceCor);
        }
        m_AnnounceCor = StartCoroutine(_Cor);
    }
    
    /// <summary>
    /// Runs a caller's coroutine on this component without tracking it, so StartCor does not cancel
    /// it.
    /// </summary>
    public Coroutine StartAsync(IEnumerator corutineFunction)
    {
        return StartCoroutine(corutineFunction);
    }

    public void StopAsync(IEnumerator corutineFunction)
    {
        StopCoroutine(corutineFunction);
    }
}
