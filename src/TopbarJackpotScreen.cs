/*
 * Runs the top bar's jackpot area, which switches between a static title, a rotating carousel of
 * past jackpot winners, and the current machine's jackpot amount. Root chooses the mode.
 * ShowCarousel then repeats itself through Invoke: every 3 s for winners, every 0.05 s for the
 * jackpot amount. Cancelling the ShowCarousel invoke is therefore how each mode change stops the
 * loop. ChangeToFaFaFaTitle sets a freeze flag that makes Root ignore calls until
 * ChangeToWinnerList or ChangeToJackpot clears it. A static reference set in Awake lets the nested
 * JackpotCoin and outside callers reach the live instance.
 */
using UnityEngine;

public class TopbarJackpotScreen : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; null while no instance exists.
    /// </summary>
    private static TopbarJackpotScreen s_monoRef = null;

    public static TopbarJackpotScreen MonoRef
    {
        get
        {
            return s_monoRef;
        }
    }

    public enum ScreenType
    {
        NONE = 0,
        WINNER,
        JACKPOT,
    };

    /// <summary>
    /// A field initializer, so it holds whatever JackpotNumberCount.MonoRef was when this component
    /// was constructed.
    /// </summary>
    private JackpotNumberCount m_JPCoinDataCenter = JackpotNumberCount.MonoRef;

    [SerializeField]
    private UILabel m_FaFaFaSlotsTitle;

    /// <summary>
    /// The mode Root last chose; ShowCarousel dispatches on it.
    /// </summary>
    private ScreenType m_ScreenType;
    /// <summary>
    /// Starts at -1, so the first winner step increments it to entry 0.
    /// </summary>
    private int m_iShowIndex = -1;
    /// <summary>
    /// Flips on every ShowWinner step. A true step advances to the next winner and slides the
    /// winner row in; a false step slides the title back.
    /// </summary>
    private bool m_isShowTitleNow = true;

    [SerializeField]
    private GameObject m_JackpotWinnerHistoryCarouselObj;
    [SerializeField]
    private Transform m_JackpotWinnerHistoryWindowRoot;

    [SerializeField]
    private JackpotWinnerHistory m_JackpotWinnerHistory;

    [SerializeField]
    private TweenAnimation m_WinnerTitleTween;
    [SerializeField]
    private TweenAnimation m_WinnerTween;

    [SerializeField]
    private JPWinnerHistoryData[] m_JPWinnerHistoryDataAry;

    [SerializeField]
    private GameObject m_JackpotWinnerHistoryWindowObj;

    [SerializeField]
    private GameObject m_JackpotCarouselRootObj;

    [SerializeField]
    private JackpotCoin m_JackpotCoin;
    [SerializeField]
    private TweenAnimation m_JPTitleTween;
    [SerializeField]
    private TweenAnimation m_JPCoinTween;

    [SerializeField]
    private JackpotEffect m_JackpotEffect;

    public JackpotSill m_JackpotSill;

    private bool m_isFreezeNow = false;
    private bool m_isRunning = false;

    [System.Serializable]
    public class JackpotWinnerHistory
    {
        public UILabel m_NickNameLabel;
        public UILabel m_CoinLabel;
        public UserFBPic m_FBPic;

        /// <summary>
        /// A null entry leaves the previous winner on screen. The coin label uses N0 in the current
        /// culture, so 1234567.8 with comma grouping shows as 1,234,568.
        /// </summary>
        public void SetUI(JPWinnerHistoryData _Data)
        {
            if (_Data == null)
            {
                return;
            }

            MultLang.SetLabel(m_NickNameLabel, _Data.sName);
            MultLang.SetLabel(m_CoinLabel, _Data.m_dJPCoin.ToString("N0"));

            m_FBPic.SetDefaultPictureVisible(true);
            m_FBPic.SetUserPictureVisible(false);

            // The default picture stays in place; a user picture is requested only for non-guest
            // winners.
            if (_Data.m_ThirdPartyType != ThirdPartyType.GUEST)
            {
                m_FBPic.SetUserPic(_Data.m_sThirdPartyID, _Data.m_ThirdPartyType, _Data.m_sThirdPartyPicUrl);
            }
        }
    }

    [System.Serializable]
    public class JackpotCoin
    {
        public NumberAnimationCurve m_CoinLabelAnimation;
        public UISprite m_JPCoinSprite;

        /// <summary>
        /// MINI returns without touching the display. The amount and sprite are greyed out unless
        /// the sill is open and the lobby controller allows jackpots. When both hold, the sprite is
        /// white and the label pale yellow (1, 1, 0.6).
        /// </summary>
        public void SetUI(JackpotType _Type, double _dJPCoin, bool _isAnimation = true)
        {
            switch (_Type)
            {
                case JackpotType.MINI:
                    return;
            }

            bool isOpen = TopbarJackpotScreen.MonoRef.IsJackpotSillEnabled() && LobbyMachineJackpotCtrl.Instance.isCanJackpot;
            m_CoinLabelAnimation.SetNumber(_dJPCoin);

            if (!isOpen)
            {
                m_JPCoinSprite.color = Color.gray;
                m_CoinLabelAnimation.m_ActionLabel.color = Color.gray;
            }
            else
            {
                m_JPCoinSprite.color = Color.white;
                m_CoinLabelAnimation.m_ActionLabel.color = new Color(1f, 1f, 0.6f);
            }
        }
    }

    [System.Serializable]
    public class TweenAnimation
    {
        public TweenPosition m_TweenPosition;

        /// <summary>
        /// Resets the tween each time, so repeated calls replay from _fromV3 rather than from the
        /// current position.
        /// </summary>
        public void SetTweenPosition(Vector3 _fromV3, Vector3 _toV3)
        {
            m_TweenPosition.from = _fromV3;
            m_TweenPosition.to = _toV3;
            m_TweenPosition.ResetToBeginning();
            m_TweenPosition.Play();
        }
    }

    [System.Serializable]
    public class JackpotEffect
    {
        [SerializeField]
        private Transform m_EffectCreateRoot;

        private GameObject m_EffectObj = null;
        private TopbarJackpotEffectBase m_EffectBase = null;

        [SerializeField]
        private string MUST_HIT_PREFAB_NAME = "TopBarJpMustFireEffect";
        [SerializeField]
        private string LIGHTNING_PREFAB_NAME = "TopBarJpLightningEffect";

        /// <summary>
        /// Only one effect is ever created. After a clone succeeds, later calls do nothing even if
        /// the type changes. An empty type or a missing resource creates nothing, so the next call
        /// tries again.
        /// </summary>
        public void SetEffectType(JackpotNumberCount.JackPotCoin _JpData)
        {
            if (m_EffectObj != null)
            {
                return;
            }

            string sType = string.Empty;
            sType = GetJackpotType(_JpData);

            if (m_EffectObj == null)
            {
                CloneEffect(sType);
            }
        }

        /// <summary>
        /// RICH_LOBBY takes precedence over MUST_HIT; any other case returns an empty string, which
        /// CloneEffect matches to no prefab.
        /// </summary>
        private string GetJackpotType(JackpotNumberCount.JackPotCoin _JpData)
        {
            string _sType = string.Empty;

            if (DragonCtrl.MachineState == DragonCtrl.DragonState.RICH_LOBBY)
            {
                _sType = LIGHTNING_PREFAB_NAME;
            }
            else if (_JpData.m_Event == JackpotEvent.MUST_HIT)
            {
                _sType = MUST_HIT_PREFAB_NAME;
            }

            return _sType;
        }

        private void CloneEffect(string _sType)
        {
            GameObject _loadObj = null;

            if(_sType.Equals(MUST_HIT_PREFAB_NAME))
            {
                _loadObj = BundleCtrl.Instance.GetResObject(MUST_HIT_PREFAB_NAME) as GameObject;
            }
            else if(_sType.Equals(LIGHTNING_PREFAB_NAME))
            {
                _loadObj = BundleCtrl.Instance.GetResObject(LIGHTNING_PREFAB_NAME) as GameObject;
            }

            if (_loadObj != null)
            {
                m_EffectObj = GameObject.Instantiate(_loadObj, m_EffectCreateRoot);
                // In portrait the effect is offset and squashed to fit the narrower top bar.
                m_EffectObj.transform.localPosition = ScreenCtrl.Instance.IsScreenLandscape ? Vector3.zero : new Vector3(-26.5f, 5f, 0f);
                m_EffectObj.transform.localScale = ScreenCtrl.Instance.IsScreenLandscape ? Vector3.one : new Vector3(0.7f, 0.59f, 1f);
                m_EffectBase = m_EffectObj.GetComponent<TopbarJackpotEffectBase>();
                m_EffectBase.Init();
            }
        }

        public void CheckEffect()
        {
            if (m_EffectBase != null)
            {
                m_EffectBase.UpdateEffect();
            }
        }
    }

    private void Awake()
    {
        s_monoRef = this;
    }

    /// <summary>
    /// Both carousels start hidden. The title is shown everywhere except in GAME_CENTER_MACHINE.
    /// </summary>
    void Start()
    {
        m_JackpotWinnerHistoryCarouselObj.SetActive(false);
        m_JackpotCarouselRootObj.SetActive(false);

        if (DragonCtrl.State != DragonCtrl.DragonState.GAME_CENTER_MACHINE)
        {
            m_FaFaFaSlotsTitle.enabled = true;
        }
        else
        {
            m_FaFaFaSlotsTitle.enabled = false;
        }
    }

    void OnDestroy()
    {
        s_monoRef = null;
    }

    /// <summary>
    /// Ignored while frozen. The pending carousel step is cancelled first, so two loops never run
    /// at once. Turning off, or being in a game center, game center machine or scratch lottery
    /// lobby, restores the title rule from Start and hides both carousels.
    /// </summary>
    public void Root(bool _isOn, ScreenType _Type)
    {
        if (m_isFreezeNow)
        {
            return;
        }

		CancleAllInvoke();

		if (_isOn == false || DragonCtrl.State == DragonCtrl.DragonState.GAME_CENTER || DragonCtrl.State == DragonCtrl.DragonState.GAME_CENTER_MACHINE || DragonCtrl.State == DragonCtrl.DragonState.SCRATCHLOTTERYLOBBY)
		{
            if (DragonCtrl.State != DragonCtrl.DragonState.GAME_CENTER_MACHINE)
            {
                m_FaFaFaSlotsTitle.enabled = true;
            }
            else
            {
                m_FaFaFaSlotsTitle.enabled = false;
            }

            if (m_JackpotWinnerHistoryCarouselObj.activeInHierarchy)
            {
                m_JackpotWinnerHistoryCarouselObj.SetActive(false);
            }

            if (m_JackpotCarouselRootObj.activeInHierarchy)
            {
                m_JackpotCarouselRootObj.SetActive(false);
            }

			return;
		}

        // With _isOn true and ScreenType.NONE, no case matches, so m_ScreenType keeps its earlier
        // value and ShowCarousel continues that mode.
        switch (_Type)
        {
            case ScreenType.WINNER:
                m_JackpotWinnerHistoryCarouselObj.SetActive(true);
                m_JackpotCarouselRootObj.SetActive(false);
                m_ScreenType = ScreenType.WINNER;
                break;

            case ScreenType.JACKPOT:
                m_JackpotWinnerHistoryCarouselObj.SetActive(false);
                m_JackpotCarouselRootObj.SetActive(true);
                m_ScreenType = ScreenType.JACKPOT;
                break;
        }

		ShowCarousel();
    }

    private void ShowCarousel()
    {
        switch (m_ScreenType)
        {
            case ScreenType.WINNER:
                ShowWinner();
                break;

            case ScreenType.JACKPOT:
                ShowJackpotNew();
                break;
        }
    }

    /// <summary>
    /// Without history data, this returns without rescheduling, so the winner carousel stops. Two
    /// steps in landscape: first the index goes from -1 to 0, entry 0 is filled, the title slides
    /// from 0 up to 60 and the winner row from -75 to 0. Then the title returns from -58 to 0 and
    /// the winner row leaves from 0 up to 78.
    /// </summary>
    private void ShowWinner()
    {
        if (m_JPWinnerHistoryDataAry == null || m_JPWinnerHistoryDataAry.Length <= 0)
        {
            return;
        }

        if (m_isShowTitleNow)
        {
            m_iShowIndex++;

            // After the last winner, the list is reloaded from the lobby controller and the
            // carousel restarts at entry 0.
            if (m_iShowIndex >= m_JPWinnerHistoryDataAry.Length)
            {
                InitWinner();
                m_iShowIndex = 0;
            }

            m_JackpotWinnerHistory.SetUI(m_JPWinnerHistoryDataAry[m_iShowIndex]);

            Vector3 _StartPos_Title = ScreenCtrl.Instance.IsScreenLandscape ? new Vector3(0f, 60, 0f) : new Vector3(0f, 42, 0f);
            m_WinnerTitleTween.SetTweenPosition(Vector3.zero, _StartPos_Title);

            Vector3 _EndPos_Win = ScreenCtrl.Instance.IsScreenLandscape ? new Vector3(0f, -75, 0f) : new Vector3(0f, -42, 0f);
            m_WinnerTween.SetTweenPosition(_EndPos_Win, Vector3.zero);
        }
        else
        {
            Vector3 _EndPos_Title = ScreenCtrl.Instance.IsScreenLandscape ? new Vector3(0f, -58, 0f) : new Vector3(0f, -42, 0f);
            m_WinnerTitleTween.SetTweenPosition(_EndPos_Title, Vector3.zero);

            Vector3 _StartPos_Win = ScreenCtrl.Instance.IsScreenLandscape ? new Vector3(0f, 78, 0f) : new Vector3(0f, 42, 0f);
            m_WinnerTween.SetTweenPosition(Vector3.zero, _StartPos_Win);
        }

        m_isShowTitleNow = !m_isShowTitleNow;

        m_FaFaFaSlotsTitle.enabled = false;

        CancelInvoke("ShowCarousel");
        Invoke("ShowCarousel", 3f);
    }

    /// <summary>
    /// With no machine ID or no jackpot data, this switches to WINNER mode. In LOBBY it uses the
    /// machine's JACKPOT entry; in other states it uses the top bar's HRC_LAYER_A entry.
    /// </summary>
    private void ShowJackpotNew()
    {
        string _sMachineID = DragonCtrl.s_sNowMachineID;

        if (string.IsNullOrEmpty(_sMachineID) || _sMachineID == string.Empty)
        {
            Root(true, ScreenType.WINNER);
            return;
        }

        JackpotNumberCount.JackPotCoin _JpCoinData = (DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY)
            ? m_JPCoinDataCenter.GetJackPotCoinByMachineID(_sMachineID, JackpotType.JACKPOT)
            : m_JPCoinDataCenter.GetTopbarJackPotCoin(JackpotType.HRC_LAYER_A);

        if (_JpCoinData == null)
        {
            Root(true, ScreenType.WINNER);
            return;
        }

        double _dJackPotCoin = -1;

        _dJackPotCoin = _JpCoinData.m_dNow;

        // With no positive amount, one winner step is shown while m_ScreenType stays JACKPOT, so
        // the next step checks the amount again. The 0.05 s retry keeps the loop alive when
        // ShowWinner returned early without scheduling.
        if (_dJackPotCoin <= 0d)
        {
            ShowWinner();

            if (IsInvoking("ShowCarousel") == false)
            {
                Invoke("ShowCarousel", 0.05f);
            }
            return;
        }

        if (_JpCoinData.m_Event == JackpotEvent.MUST_HIT || DragonCtrl.MachineState == DragonCtrl.DragonState.RICH_LOBBY)
        {
            m_JackpotEffect.SetEffectType(_JpCoinData);
            m_JackpotEffect.CheckEffect();
        }

        m_FaFaFaSlotsTitle.enabled = false;

        m_JackpotCoin.SetUI(JackpotType.JACKPOT, _dJackPotCoin);

        // Repeats every 0.05 s so the label follows the live jackpot value.
        CancelInvoke("ShowCarousel");
        Invoke("ShowCarousel", 0.05f);
    }

    private void CheckEffect(JackpotNumberCount.JackPotCoin _JpData)
    {
        bool _isMustHit = _JpData.m_dMustHitBy > 0d;

        if (_isMustHit)
        {
            
        }
    }

    private void CancleAllInvoke()
    {
        CancelInvoke("ShowCarousel");
    }

    /// <summary>
    /// Reloads winner data before opening the history window, then sets the window's panel depth
    /// one above the top bar's final depth so it draws on top.
    /// </summary>
    public void Click()
    {
		InitWinner();
		GameObject _WinnerHistoryWindowObj = OpenWinnerHistory();
		_WinnerHistoryWindowObj.GetComponent<JackpotWinnerHistoryWindow>().SetPanelDepthStartWith(TopBarMainRoot.MonoRef.GetPanelFinelDepth + 1);
	}

	private GameObject OpenWinnerHistory()
	{
		GameObject _JackpotWinnerHistoryWindowObj = GameObject.Instantiate(m_JackpotWinnerHistoryWindowObj, m_JackpotWinnerHistoryWindowRoot);

		Transform tf = _JackpotWinnerHistoryWindowObj.transform;
		tf.localPosition = Vector3.zero;

        // Portrait applies the shared 1920x1080 scale factor evenly on all three axes.
        tf.localScale =
            ScreenCtrl.Instance.IsScreenLandscape ?
            Vector3.one :
            new Vector3(BaseFunc.s_f1920x1080ScaleSize, BaseFunc.s_f1920x1080ScaleSize, BaseFunc.s_f1920x1080ScaleSize);

		return _JackpotWinnerHistoryWindowObj;
	}

    private void SetJackpotLabel(JackpotType _Type, double _dCoin, float _fFreezeTime)
    {
        m_iShowIndex = 0;
        m_isShowTitleNow = false;

        if (_fFreezeTime <= 0f)
        {
            switch (m_ScreenType)
            {
                case ScreenType.WINNER:
                    break;

                case ScreenType.JACKPOT:
                    break;
            }
        }
    }

    public void CheckJackpotSill(int _iTotalBat)
    {
        m_JackpotSill.CheckSill(_iTotalBat);
    }

    public bool IsJackpotSillEnabled()
    {
        return m_JackpotSill.IsOpenNow;
    }

    /// <summary>
    /// With no history from the lobby controller, this turns the carousel off through Root instead
    /// of keeping the old list.
    /// </summary>
    private void InitWinner()
    {
        JPWinnerHistoryData[] _JPWinnerHistoryDataAry = LobbyMachineJackpotCtrl.Instance.GetWinnerHistoryData;

        if (_JPWinnerHistoryDataAry != null && _JPWinnerHistoryDataAry.Length > 0)
        {
            SetWinnerData(_JPWinnerHistoryDataAry, true);
        }
        else
        {
            Root(false, ScreenType.NONE);
            return;
        }
    }

    /// <summary>
    /// A call that is not forced and passes an empty array keeps the previous list. Only the array
    /// is copied, so the caller can reuse its own array while the entries stay shared. m_iShowIndex
    /// is not reset, so a shorter list wraps to 0 on the next advancing step.
    /// </summary>
    public void SetWinnerData(JPWinnerHistoryData[] _JPWinnerHistoryDataAry, bool _isForcibly = false, bool _Start = false)
    {
        if (_isForcibly != true)
        {
            if (_JPWinnerHistoryDataAry != null && _JPWinnerHistoryDataAry.Length <= 0)
            {
                return;
            }
        }

        m_JPWinnerHistoryDataAry = null;
        m_JPWinnerHistoryDataAry = new JPWinnerHistoryData[_JPWinnerHistoryDataAry.Length];

        for (int i = 0; i < _JPWinnerHistoryDataAry.Length; i++)
        {
            m_JPWinnerHistoryDataAry[i] = _JPWinnerHistoryDataAry[i];
        }

        // Starts showing at once only when _Start is true and no ShowWinner invoke is pending.
        if (IsInvoking("ShowWinner") == false && _Start)
        {
            ShowWinner();
        }
    }

    /// <summary>
    /// Sets the freeze flag, which makes Root return early until ChangeToWinnerList or
    /// ChangeToJackpot clears it.
    /// </summary>
    public void ChangeToFaFaFaTitle()
    {
        if (m_isFreezeNow)
        {
            return;
        }

        CancelInvoke("ShowCarousel");

        m_isFreezeNow = true;
        m_JackpotWinnerHistoryCarouselObj.SetActive(false);
        m_JackpotCarouselRootObj.SetActive(false);
        m_FaFaFaSlotsTitle.enabled = true;
    }

    /// <summary>
    /// m_ScreenType is not changed here, so the loop that resumes after 3 s follows whatever mode
    /// Root last set.
    /// </summary>
    public void ChangeToWinnerList()
    {
        if (m_isFreezeNow == false)
        {
            return;
        }

        m_isFreezeNow = false;
        m_JackpotWinnerHistoryCarouselObj.SetActive(true);
        m_FaFaFaSlotsTitle.enabled = false;

        CancelInvoke("ShowCarousel");
        Invoke("ShowCarousel", 3f);
    }

    /// <summary>
    /// Resumes after 0.05 s; like ChangeToWinnerList, this keeps the mode Root last set.
    /// </summary>
    public void ChangeToJackpot()
    {
        if (m_isFreezeNow == false)
        {
            return;
        }

        m_isFreezeNow = false;
        m_JackpotCarouselRootObj.SetActive(true);
        m_FaFaFaSlotsTitle.enabled = false;

        CancelInvoke("ShowCarousel");
        Invoke("ShowCarousel", 0.05f);
    }

    /// <summary>
    /// Shows the given amount and pauses the carousel for 25 s. This does not check the freeze
    /// flag. Because m_isShowTitleNow is false, a winner step after the pause slides the title back
    /// first.
    /// </summary>
    public void FreezeJackpot(JackpotType _Type, double _dCoin)
    {
        m_isShowTitleNow = false;

        CancleAllInvoke();

        m_JackpotCoin.SetUI(_Type, _dCoin, false);

        Invoke("ShowCarousel", 25f);
    }
}
