/*
 * Drives the gold/silver guessing widgets of the Little Mario game. It has two panels, the guess
 * buttons and the player's chosen coin, and each is shown or hidden together with its own tween
 * array. On Start the button sprites are renamed for the current language, and an endless idle
 * loop begins that moves emphasis between the gold and silver buttons once a second. Callers then
 * set the picked coin with SetPlayerChooseSymbol and finish with either the win effect or the lose
 * effect. Language suffixes are read from LanguageCtrl each time a name is built, so a later
 * language change only affects names built after it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// class LittleMarioGameGoldSilverUI.
/// 小瑪莉中金銀幣的UI
/// </summary>
public class LittleMarioGameGoldSilverUI : MonoBehaviour
{
    #region Variables
    [SerializeField]
    private Transform m_GuessBtnMainTf = null;
    [SerializeField]
    private Transform m_PlayerChooseTf = null;
    [SerializeField]
    private UISprite m_PlayerChooseBg = null;
    [SerializeField]
    private UISprite m_PlayerChoose = null;
    [SerializeField]
    private UISprite m_PlayerChooseSymbol = null;
    [SerializeField]
    private Animator m_PlayerChooseAnimator = null;
    [SerializeField]
    private Transform m_PlayerChooseWinTf = null;
    [SerializeField]
    private Transform m_PlayerLoseBlackTf = null;
    [SerializeField]
    private UISprite m_PlayerChooseBgLight = null;
    [SerializeField]
    private UITweener m_PlayerLoseTweenAnimation = null;

    /// <summary>
    /// The two panels play their tweens in opposite directions: this array plays in reverse when
    /// its panel is shown, while m_PlayerChooseMainTfTweenAry plays forward.
    /// </summary>
    [SerializeField]
    private UITweener[] m_GuessBtnMainTfTweenAry = null;
    [SerializeField]
    private UITweener[] m_PlayerChooseMainTfTweenAry = null;

    [SerializeField]
    private UISprite m_SilverBtnSprite = null;
    [SerializeField]
    private UISprite m_SilverLightBtnSprite = null;
    [SerializeField]
    private UISprite m_SilverBtnDarkTf = null;
    [SerializeField]
    private UISprite m_GoldenBtnSprite = null;
    [SerializeField]
    private UISprite m_GoldenLightBtnSprite = null;
    [SerializeField]
    private UISprite m_GoldenBtnDarkTf = null;
    [SerializeField]
    private Transform m_SilverBtnMainTf = null;
    [SerializeField]
    private Transform m_GoldenBtnMainTf = null;

    private readonly string sBtnSilver = "Btn_Silver";
    private readonly string sBtnGolden = "Btn_Golden";
    #endregion Variables

    #region Funcions
    /// <summary>
    /// Sets the panel's active state first, then runs every tween in the array: in reverse when
    /// showing and forward when hiding. An empty array only toggles the object.
    /// </summary>
    public void SetGuessBtnMainTfEnable(bool _isEnable)
    {
        m_GuessBtnMainTf.gameObject.SetActive(_isEnable);
        for (int i = 0; i < m_GuessBtnMainTfTweenAry.Length; ++i)
        {
            if (_isEnable)
            {
                m_GuessBtnMainTfTweenAry[i].PlayReverse();
            }
            else
            {
                m_GuessBtnMainTfTweenAry[i].PlayForward();
            }
        }
    }

    /// <summary>
    /// Follows the same pattern as SetGuessBtnMainTfEnable, with the tween directions swapped:
    /// forward when showing and reverse when hiding.
    /// </summary>
    public void SetPlayerChooseTfEnable(bool _isEnable)
    {
        m_PlayerChooseTf.gameObject.SetActive(_isEnable);
        for (int i = 0; i < m_PlayerChooseMainTfTweenAry.Length; ++i)
        {
            if (_isEnable)
            {
                m_PlayerChooseMainTfTweenAry[i].PlayForward();
            }
            else
            {
                m_PlayerChooseMainTfTweenAry[i].PlayReverse();
            }
        }
    }

    /// <summary>
    /// Start runs once per component, so the sprites are renamed and the idle loop is started only
    /// once. A coroutine stopped by deactivating the object is not restarted here.
    /// </summary>
    private void Start()
    {
        ChangeGuessBtnMultlang();
    }

    /// <summary>
    /// 改成對應的版本圖
    /// </summary>
    private void ChangeGuessBtnMultlang()
    {
        // With Japanese selected this gives "Btn_Silver_JA", "Btn_Silver_Light_JA",
        // "Btn_Golden_JA" and "Btn_Golden_Light_JA".
        m_SilverBtnSprite.spriteName = sBtnSilver + GetMultLang;
        m_SilverLightBtnSprite.spriteName = sBtnSilver + "_Light" + GetMultLang;
        m_GoldenBtnSprite.spriteName = sBtnGolden + GetMultLang;
        m_GoldenLightBtnSprite.spriteName = sBtnGolden + "_Light" + GetMultLang;

        StartCoroutine(GuessBtnIdleStateAnimation());
    }

    /// <summary>
    /// 選擇按鈕Idle狀態動畫
    /// </summary>
    private IEnumerator GuessBtnIdleStateAnimation()
    {
        Vector3 _V3Big = new Vector3(1.05f, 1.05f, 1.05f);
        // The loop never exits on its own. Gold is highlighted for one second, then silver for one
        // second. The highlighted button is 5% larger, has its light sprite on and its dark
        // overlay off; the other button has the reverse.
        while (true)
        {
            m_SilverBtnMainTf.localScale = Vector3.one;
            m_GoldenBtnMainTf.localScale = _V3Big;
            m_GoldenLightBtnSprite.enabled = true;
            m_SilverLightBtnSprite.enabled = false;
            m_SilverBtnDarkTf.enabled = true;
            m_GoldenBtnDarkTf.enabled = false;
            yield return new WaitForSeconds(1f);

            m_SilverBtnMainTf.localScale = _V3Big;
            m_GoldenBtnMainTf.localScale = Vector3.one;
            m_GoldenLightBtnSprite.enabled = false;
            m_SilverLightBtnSprite.enabled = true;
            m_SilverBtnDarkTf.enabled = false;
            m_GoldenBtnDarkTf.enabled = true;
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// A _iType of 1 selects gold. Any other value, including 2, 0 or out-of-range numbers, gives
    /// silver. Example: _iType 2 under traditional Chinese gives background
    /// "GoldenMario(N)_BtnB_b", symbol "Btn_Silver_CHT" and choice "Btn_Silver(YouChoice)_CHT".
    /// </summary>
    public void SetPlayerChooseSymbol(int _iType)
    {
        //1 金幣 2 銀幣
        string _sTextBg = "GoldenMario(N)_BtnB_";
        _sTextBg += (_iType == 1) ? "a" : "b";

        string _sTextBtn = "Btn_";
        _sTextBtn += (_iType == 1) ? "Golden" : "Silver";
        _sTextBtn += GetMultLang;

        string _sTextPlayerChoose = "Btn_";
        _sTextPlayerChoose += (_iType == 1) ? "Golden" : "Silver";
        _sTextPlayerChoose += "(YouChoice)";
        _sTextPlayerChoose += GetMultLang;

        // The background and its light overlay share one sprite name, and that name has no
        // language suffix.
        m_PlayerChooseBg.spriteName = _sTextBg;
        m_PlayerChooseBgLight.spriteName = _sTextBg;
        m_PlayerChooseSymbol.spriteName = _sTextBtn;
        m_PlayerChoose.spriteName = _sTextPlayerChoose;
    }

    /// <summary>
    /// Activates the win root and the animator before playing, then starts two states together:
    /// layer 0 plays the appear state and layer 1 the star loop, for example "Win_Appear_en" and
    /// "WinStarLoop_en".
    /// </summary>
    public void PlayPlayerChooseWinAnimation()
    {
        m_PlayerChooseWinTf.gameObject.SetActive(true);
        m_PlayerChooseAnimator.enabled = true;
        m_PlayerChooseAnimator.Play("Win_Appear" + GetAnimatorMultLang, 0);
        m_PlayerChooseAnimator.Play("WinStarLoop" + GetAnimatorMultLang, 1);
    }

    /// <summary>
    /// Only activates the black overlay and enables the lose tweener; it does not reset the tweener
    /// or play it explicitly.
    /// </summary>
    public void PlayPlayerChooseLoseAnimation()
    {
        m_PlayerLoseBlackTf.gameObject.SetActive(true);
        m_PlayerLoseTweenAnimation.enabled = true;
    }

    /// <summary>
    /// Suffix for Animator state names. Simplified and traditional Chinese both map to "_zh_Hant",
    /// and any language not checked falls back to "_en".
    /// </summary>
    public string GetAnimatorMultLang
    {
        get
        {
            string _sMultLang;
            if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S ||
                LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
            {
                _sMultLang = "_zh_Hant";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP)
            {
                _sMultLang = "_ja";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
            {
                _sMultLang = "_vn";
            }
            else
            {
                _sMultLang = "_en";
            }
            return _sMultLang;
        }
    }

    /// <summary>
    /// Suffix for sprite names, in upper case, with a separate value for each Chinese variant.
    /// Unlisted languages fall back to "_EN".
    /// </summary>
    public string GetMultLang
    {
        get
        {
            string _sMultLang;
            if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S)
            {
                _sMultLang = "_CHS";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
            {
                _sMultLang = "_CHT";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP)
            {
                _sMultLang = "_JA";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
            {
                _sMultLang = "_VN";
            }
            else
            {
                _sMultLang = "_EN";
            }
            return _sMultLang;
        }
    }
    #endregion Functions
}
