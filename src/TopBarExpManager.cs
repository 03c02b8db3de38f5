/*
 * Drives a top-bar experience widget by turning experience values into a percentage for an
 * animated number and a fill on a scroll bar, setting the level label, and switching between two
 * fixed layouts. SetExpMax must run before the two-argument SetExp. m_dMin is never assigned, so
 * that overload always measures from 0. m_bHasGiftBag is set only by the two layout methods, and
 * it decides both what a click does and how the level text is built.
 */
using UnityEngine;

public class TopBarExpManager : MonoBehaviour
{
    public ScrollBarManager m_ScrollBar;
    public NumberAnimation m_ExpNumber;

    public UILabel m_LevelNumber;

    public UILabel m_SimpleInfoLabel;
    public UILabel m_DetailInfoLabel;

    public float m_fFps;
    public float m_fTotalTime;

    double m_dMin;
    double m_dMax;
    double m_dTarget;
    double m_dCurrent;

    bool m_isShowDetail = false;

    /// <summary>
    /// Starts true, so until a layout method runs, clicks take the package path and the level shows
    /// as a bare number.
    /// </summary>
    bool m_bHasGiftBag = true;

    [SerializeField]
    UISprite m_BGObj;
    [SerializeField]
    UISprite m_LifeObj;
    [SerializeField]
    GameObject m_ClockObj;
    [SerializeField]
    BoxCollider m_BoxCollider;

    void Awake()
    {
        // Timing is forwarded to both animators only when both values are positive. Otherwise each
        // animator keeps its own settings.
        if (m_fFps > 0 && m_fTotalTime > 0)
        {
            m_ScrollBar.SetFpsAndTotalTime(m_fFps, m_fTotalTime);
            m_ExpNumber.SetFpsAndTotalTime(m_fFps, m_fTotalTime);
        }

        SetShowInfoObj(m_isShowDetail);
    }

    public void SetLevel(int _iLevel)
    {
        string level;
        // The localized prefix, entry 13 of the Comm set, is added only in landscape without the
        // gift bag. For example, level 7 becomes that text followed by " 7".
        if (ScreenCtrl.Instance.IsScreenLandscape && !m_bHasGiftBag)
        {
            int lvID = 13;
            level = MultLang.GetText(MultLangSet.Comm, lvID) + ' ' + _iLevel.ToString();
        }
        else 
        {
            level = _iLevel.ToString();
        }
        MultLang.SetLabel(m_LevelNumber, level);
    }
    public void SetExpMax(double _dMax)
    {
        m_dMax = _dMax;
    }

    public void SetExp(double _dCurrentExp, double _dTargetExp)
    {
        // Refuses to animate until a maximum above the minimum has been stored through SetExpMax.
        if (m_dMax <= 0 || m_dMin >= m_dMax)
        {
            Debug.LogError("EXPBar  Fill  Need  Set  MaxValue");
            return;
        }
        SetExp(m_dMin, _dCurrentExp, _dTargetExp, m_dMax);
    }


    public void SetExp(double _MinExp, double _dCurrentExp, double _dTargetExp, double _dMaxExp)
    {
        //Percentage
        double dCurrentPercent = ((_dCurrentExp - _MinExp) / (_dMaxExp - _MinExp)) * 100;
        double dTargetPercent = ((_dTargetExp - _MinExp) / (_dMaxExp - _MinExp)) * 100;

        m_ExpNumber.SetTargetNumberWithAnumation(dCurrentPercent, dTargetPercent);
        m_ScrollBar.SetFillAmount(_MinExp, _dCurrentExp, _dTargetExp, _dMaxExp);
    }

    public void SetExpContinune(double _MinExp, double _dTargetExp, double _dMaxExp)
    {
        //Percentage
        double dCurrentPercent = m_ExpNumber.dCurrentNumber;
        double dTargetPercent = ((_dTargetExp - _MinExp) / (_dMaxExp - _MinExp)) * 100;

        m_ExpNumber.SetTargetNumberWithAnumation(dTargetPercent);
        m_ScrollBar.SetFillAmountContinue(_MinExp, _dTargetExp, _dMaxExp);
    }

    void OnClick()
    {
        if (m_bHasGiftBag)
        {
            // In the machine state, clicks are ignored unless the game data reports the main game.
            if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE
                && !ALLAVEX.GameData.Instance.isMainGame)
            {
                return;
            }

            // No package is shown if the deal controller is absent, its window is already open, or
            // it has no deal entries.
            if (null == SuperDealCtrl.Instance
                || true == SuperDealCtrl.Instance.m_IsOpenWindow
                || null == SuperDealCtrl.Instance.m_SuperDealInfoAry
                || 0 == SuperDealCtrl.Instance.m_SuperDealInfoAry.Length)
            {
                return;
            }
            SuperDealCtrl.Instance.ShowPackage(string.Empty);
        }
        else if (ScreenCtrl.Instance.IsScreenLandscape)
        {
            // The detail toggle exists only without the gift bag, and only in landscape.
            m_isShowDetail = !m_isShowDetail;
            SetShowInfoObj(m_isShowDetail);
        }
    }

    void SetShowInfoObj(bool _isShowDetail)
    {
        // Only alpha is switched, so both labels stay active. Nothing happens unless both are
        // assigned.
        if (m_SimpleInfoLabel != null && m_DetailInfoLabel != null)
        {
            if (_isShowDetail)
            {
                m_DetailInfoLabel.alpha = 1;
                m_SimpleInfoLabel.alpha = 0;
            }
            else
            {
                m_DetailInfoLabel.alpha = 0;
                m_SimpleInfoLabel.alpha = 1;
            }
        }
    }

    public void SetFuGiftBagActive(bool isActive)
    {
        // The layout is left untouched in the machine state when the vertical-layout check passes.
        // The level is refreshed either way, using whatever m_bHasGiftBag already holds.
        if (!(DragonCtrl.State == DragonCtrl.DragonState.MACHINE
            && ALLAVEX.GameData.Instance.OnCheckNewMainGameHostVerticalLayout(DragonCtrl.s_sNowMachineID)))
        {
            if (isActive)
            {
                GiftSetting();
            }
            else
            {
                OriginalSetting();
            }
        }

        SetLevel(UserData.Instance.m_iLv);
    }

    /// <summary>
    /// Wide layout: the background, life bar, labels and collider are widened to fit the longer
    /// prefixed level text.
    /// </summary>
    private void OriginalSetting()
    {
        m_bHasGiftBag = false;

        m_BGObj.width = 160;
        m_LifeObj.width = 152;
        m_BGObj.transform.localPosition = new Vector3(30f, 0f, 0f);
        m_LifeObj.transform.localPosition = new Vector3(30f, 0f, 0f);

        m_LevelNumber.transform.localPosition = new Vector3(9f, -0.5f, 0f);
        m_LevelNumber.width = 150;

        m_DetailInfoLabel.transform.localPosition = new Vector3(9f, -0.5f, 0f);
        m_DetailInfoLabel.width = 150;
        m_DetailInfoLabel.height = 50;

        m_BoxCollider.size = new Vector3(170, 53, 1);
        m_BoxCollider.center = new Vector3(0, 0, 1);
        m_ClockObj.transform.localPosition = new Vector3(0, 28, 0);
    }

    /// <summary>
    /// Narrow layout: the collider is shrunk and its centre moved left to match the smaller
    /// background.
    /// </summary>
    private void GiftSetting()
    {
        m_bHasGiftBag = true;

        m_BGObj.width = 80;
        m_LifeObj.width = 70;
        m_BGObj.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_LifeObj.transform.localPosition = new Vector3(1f, 0f, 0f);

        m_LevelNumber.transform.localPosition = new Vector3(-22f, -1f, 0f);
        m_LevelNumber.width = 40;

        m_DetailInfoLabel.transform.localPosition = new Vector3(-22f, -1f, 0f);
        m_DetailInfoLabel.width = 40;
        m_DetailInfoLabel.height = 22;

        m_BoxCollider.size = new Vector3(80, 53, 1);
        m_BoxCollider.center = new Vector3(-35, 0, 1);
        m_ClockObj.transform.localPosition = new Vector3(-33, 28, 0);

        // Returns to the simple label, because in this layout a click can no longer toggle it
        // back.
        m_isShowDetail = false;
        SetShowInfoObj(m_isShowDetail);
    }
}
