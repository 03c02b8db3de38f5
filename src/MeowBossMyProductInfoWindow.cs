/*
 * Shows one of the player's own products: its sn, coin reward and password are formatted into the
 * label templates, and a countdown runs to the removal time. Copy passes the item to
 * OnClickCopyBtn. Remove first opens a confirm window, and only its confirm calls
 * OnClickRemoveBtn. When the countdown ends, both buttons are disabled until the next
 * ShowAndUpdateUI enables them again.
 */
using System;
using UnityEngine;

public class MeowBossMyProductInfoWindow : MonoBehaviour
{
    [SerializeField] private MultLangBehaviour m_SnMultlang;
    [SerializeField] private MultLangBehaviour m_CoinMultlang;
    [SerializeField] private MultLangBehaviour m_PwMultlang;
    [SerializeField] private MultLangBehaviour m_RemoveTimeMultlang;
    [SerializeField] private MeowBossRemoveProductConfirmWindow m_RemoveConfirmWindow;
    [SerializeField] private CountDownTimer m_CountDownTimer;
    [SerializeField] private UIButton M_CopyBtn;
    [SerializeField] private UIButton M_RemoveBtn;

    private UILabel m_SnLabel;
    private UILabel m_CoinLabel;
    private UILabel m_PwLabel;
    private UILabel m_RemoveTimeLabel;
    private MeowBossCtrl.ItemData m_Data = null;

    public Action<MeowBossCtrl.ItemData> OnClickCopyBtn;
    public Action<MeowBossCtrl.ItemData> OnClickRemoveBtn;

    /// <summary>
    /// The labels' first texts, kept as format templates, because UpdateUI overwrites those labels
    /// with formatted values.
    /// </summary>
    private string m_sOriginSnText = string.Empty;
    private string m_sOriginCoinText = string.Empty;
    private string m_sOriginPwText = string.Empty;
    private string m_sOriginRemoveTimeText = string.Empty;

    /// <summary>
    /// Seconds left until removal; reset to -1 whenever the window closes.
    /// </summary>
    private double m_dLeftTime = -1;

    public void ShowAndUpdateUI(MeowBossCtrl.ItemData _Data, double _dLeftTime)
    {
        m_Data = _Data;
        m_dLeftTime = _dLeftTime;
        CheckOriginText();
        UpdateUI();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Each template is captured only while still empty, so later shows reuse it rather than
    /// formatting text that is already formatted and has no placeholders left.
    /// </summary>
    private void CheckOriginText()
    {
        if (string.IsNullOrEmpty(m_sOriginSnText) == true)
        {
            m_sOriginSnText = m_SnMultlang.FindLabel("text").text;
        }

        if (string.IsNullOrEmpty(m_sOriginCoinText) == true)
        {
            m_sOriginCoinText = m_CoinMultlang.FindLabel("text").text;
        }

        if (string.IsNullOrEmpty(m_sOriginPwText) == true)
        {
            m_sOriginPwText = m_PwMultlang.FindLabel("text").text;
        }

        if (string.IsNullOrEmpty(m_sOriginRemoveTimeText) == true)
        {
            m_sOriginRemoveTimeText = m_RemoveTimeMultlang.FindLabel("text").text;
        }
    }

    private void UpdateUI()
    {
        BaseFunc.SetButtonEnble(M_CopyBtn, true);
        BaseFunc.SetButtonEnble(M_RemoveBtn, true);

        // The timer writes straight into the removal-time label and uses the saved template as its
        // format.
        m_CountDownTimer.m_TimerLabel = m_RemoveTimeMultlang.FindLabel("text");

        m_SnMultlang.FindLabel("text").text = string.Format(m_sOriginSnText, m_Data.m_BasicData.m_sSn);
        m_CoinMultlang.FindLabel("text").text = string.Format(m_sOriginCoinText, m_Data.m_BasicData.m_dCoinReward.ToString("N0"));
        m_PwMultlang.FindLabel("text").text = string.Format(m_sOriginPwText, m_Data.m_BasicData.m_sPw);
        m_CountDownTimer.m_StringFormat = m_sOriginRemoveTimeText;
        m_CountDownTimer.SetCountDownTime(m_dLeftTime, ConudownFin);
        m_CountDownTimer.StartCounting();
    }

    public void ConudownFin()
    {
        BaseFunc.SetButtonEnble(M_CopyBtn, false);
        BaseFunc.SetButtonEnble(M_RemoveBtn, false);
    }

    public void ClickCopyBtn()
    {
        if (OnClickCopyBtn != null)
        {
            OnClickCopyBtn(m_Data);
        }
    }

    /// <summary>
    /// Removal waits for the confirm window, which calls ClickRemoveItemConfirmBtn only on confirm.
    /// </summary>
    public void ClickRemoveBtn()
    {
        m_RemoveConfirmWindow.ShowAndUpdateUI(m_Data, ClickRemoveItemConfirmBtn);
    }

    private void ClickRemoveItemConfirmBtn()
    {
        if (OnClickRemoveBtn != null)
        {
            OnClickRemoveBtn(m_Data);
        }
    }

    /// <summary>
    /// The main window calls this after a remove reply; it stops the timer and clears the time, the
    /// same as the X button does.
    /// </summary>
    public void CloseWindow()
    {
        m_CountDownTimer.StopCounting();
        m_dLeftTime = -1;
        gameObject.SetActive(false);
    }

    public void ClickXBtn()
    {
        m_CountDownTimer.StopCounting();
        m_dLeftTime = -1;
        gameObject.SetActive(false);
    }
}
