/*
 * Shows whether the current total bet qualifies for the jackpot, using three clones (a "V" mark,
 * an "X" mark and a limit notice) that CreatJackpotSill makes once from the assigned prefabs under
 * one root. CheckSill compares each bet with the threshold and acts only on the first check or
 * when the bet crosses the threshold. It then activates one clone, restarts that clone's tween and
 * switches between two looping sounds. When the lobby jackpot controller reports that a jackpot is
 * not allowed, the limit notice is shown in place of the V mark. SetShow does nothing until
 * creation, so CreatJackpotSill should run before CheckSill.
 */
using UnityEngine;

public class JackpotSill : MonoBehaviour
{
    #region Variable

    #region _Public _UIValue
    public Transform m_JackpitSillRoot;
    public GameObject m_JackpotSillV;
    public GameObject m_JackpotSillX;
    public GameObject m_JackpotLimit;
    public AudioCtrlManager m_AudioManager;
    public UITweener m_VTween;
    public UITweener m_XTween;
    public UITweener m_LimitTween;
    public NGUISpriteChange[] m_VipLimitSpriteAry;

    #endregion

    #region _Private

    /// <summary>
    /// The bet threshold defaults to 100. The check uses &gt;=, so a bet of exactly 100 counts as
    /// open.
    /// </summary>
    private double m_dSillTotalBet = 100;


    private UIWidget m_XUI;
    private UIWidget m_YUI;
    private UIWidget m_LimitUI;
    private bool m_isToShowOpen = false;
    private bool m_isFabeOut = false;
    private float m_fAlpha = 0;
    private bool m_isCreated = false;

    /// <summary>
    /// This forces the first CheckSill to act even though m_isOpenNow starts true. Without it, a
    /// first bet above the threshold would look like no change, and nothing would be shown.
    /// </summary>
    private bool m_isFirstTimeCheck = true;
    private bool m_isOpenNow = true;
    #endregion
    #endregion
    #region _Public

    // 是否開放中
    public bool IsOpenNow
    {
        get { return m_isOpenNow; }
    }
    // 條件下注值
    public double SillTotalBet
    {
        get { return m_dSillTotalBet; }
        set { m_dSillTotalBet = value; }
    }
    public void CreatJackpotSill()
    {
        if (m_isCreated) { return; }
        // The clone replaces the prefab reference, so every later call works on the clone. The
        // m_isCreated guard keeps this from cloning a clone.
        m_JackpotSillV = Instantiate(m_JackpotSillV);
        Transform transV = m_JackpotSillV.transform;
        transV.parent = m_JackpitSillRoot;        
        // Landscape keeps scale 1. Portrait shrinks all three axes uniformly by the shared screen
        // scale factor.
        transV.localScale = ScreenCtrl.Instance.IsScreenLandscape ? Vector3.one : new Vector3(BaseFunc.s_f1920x1080ScaleSize, BaseFunc.s_f1920x1080ScaleSize, BaseFunc.s_f1920x1080ScaleSize);
        transV.localPosition = Vector3.zero;
        m_YUI = transV.GetComponent<UIWidget>();
        m_VTween = transV.GetComponent<UITweener>();

        m_JackpotSillX = Instantiate(m_JackpotSillX);
        Transform transX = m_JackpotSillX.transform;
        transX.parent = m_JackpitSillRoot;
        transX.localScale = ScreenCtrl.Instance.IsScreenLandscape ? Vector3.one : new Vector3(BaseFunc.s_f1920x1080ScaleSize, BaseFunc.s_f1920x1080ScaleSize, BaseFunc.s_f1920x1080ScaleSize);
        transX.localPosition = Vector3.zero;
        m_XUI = transX.GetComponent<UIWidget>();
        m_XTween = transX.GetComponent<UITweener>();
		
		m_JackpotLimit = Instantiate(m_JackpotLimit);
        Transform transLimit = m_JackpotLimit.transform;
        transLimit.parent = m_JackpitSillRoot;
        transLimit.localScale = ScreenCtrl.Instance.IsScreenLandscape ? Vector3.one : new Vector3(BaseFunc.s_f1920x1080ScaleSize, BaseFunc.s_f1920x1080ScaleSize, BaseFunc.s_f1920x1080ScaleSize);
        transLimit.localPosition = Vector3.zero;
        m_LimitUI = transLimit.GetComponent<UIWidget>();
        m_LimitTween = transLimit.GetComponent<UITweener>();
        m_VipLimitSpriteAry = transLimit.GetComponentsInChildren<NGUISpriteChange>();
        if (m_VipLimitSpriteAry != null && m_VipLimitSpriteAry.Length > 0)
        {
            for (int i = 0; i < m_VipLimitSpriteAry.Length; i++)
            {
                // Every sprite switcher under the limit notice gets the VIP limit minus one as its
                // sprite index, so a limit of 3 selects index 2.
                m_VipLimitSpriteAry[i].ChangeSprite(LobbyMachineJackpotCtrl.Instance.iVipLimit - 1);
            }
        }
        m_isCreated = true;
        // The clones start fully transparent.
        SetAlphaToZero();
        enabled = false;
    }
    private void SetAlphaToZero()
    {
        if (!m_isCreated) { return; }
        m_isFabeOut = false;
        m_fAlpha = 0;
        m_YUI.alpha = 0;
        m_XUI.alpha = 0;
        m_LimitUI.alpha = 0;
    }
    public void CheckSill(double _dTotalBet)
    {
        // Example with a threshold of 100: bet 150 after a closed state opens the indicator. A
        // second bet of 150 changes nothing, so no tween or sound restarts.
        if (_dTotalBet >= m_dSillTotalBet)
        {
            if (!m_isOpenNow || m_isFirstTimeCheck)
            {
                m_isOpenNow = true;
                if (LobbyMachineJackpotCtrl.Instance.isCanJackpot)
                {
                    SetShow(true);
                    // When open, sound 0 plays and sound 1 stops. The limit and closed paths
                    // reverse this.
                    m_AudioManager.PlaySound(0, true);
                    m_AudioManager.PlaySound(1, false);
                }
                else
                {
                    // The limit path skips SetShow, which is where the first-check flag is
                    // normally cleared, so it clears the flag here.
                    m_isFirstTimeCheck = false;
                    ShowLimit();
                    m_AudioManager.PlaySound(1, true);
                    m_AudioManager.PlaySound(0, false);
                }
                
            }
        }
        else
        {
            if (m_isOpenNow || m_isFirstTimeCheck)
            {
                m_isOpenNow = false;
                SetShow(false);
                m_AudioManager.PlaySound(1, true);
                m_AudioManager.PlaySound(0, false); 
            }
        }
    }

    private void SetShow(bool _isOpen)
    {
        if (!m_isCreated) { return; }
        m_isFirstTimeCheck = false;
        // Cancels any pending InvokeEnabled call so it cannot fire after the state has changed.
        CancelInvoke("InvokeEnabled");
        m_fAlpha = 0f;
        m_isToShowOpen = _isOpen;
        SetAlphaToZero();
        if (_isOpen)
        {
            ShowV();
        }
        else
        {
            ShowX();
        }
    }

    private void ShowV()
    {
        // Each Show method deactivates the other two clones, so exactly one indicator is active.
        // ResetToBeginning then replays the tween from its start even if it was mid-play.
        m_LimitTween.gameObject.SetActive(false);
        m_XTween.gameObject.SetActive(false);
        m_VTween.gameObject.SetActive(true);
        m_VTween.ResetToBeginning(true);
        m_VTween.PlayForward();
    }

    private void ShowX()
    {
        m_VTween.gameObject.SetActive(false);
        m_LimitTween.gameObject.SetActive(false);
        m_XTween.gameObject.SetActive(true);
        m_XTween.ResetToBeginning(true);
        m_XTween.PlayForward();
    }
    private void ShowLimit()
    {
        m_VTween.gameObject.SetActive(false);
        m_XTween.gameObject.SetActive(false);
        m_LimitTween.gameObject.SetActive(true);
        m_LimitTween.ResetToBeginning(true);
        m_LimitTween.PlayForward();
    }
    /// <summary>
    /// Runs by name through Unity's Invoke and turns this component back on.
    /// </summary>
    void InvokeEnabled()
    {
        enabled = true;
    }
    #endregion
}
