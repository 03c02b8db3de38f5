/*
 * Shows the end-of-round reward. SetUI stores the result, counts three numbers up from zero, and
 * starts a looping tick sound. ClickCollect stops the tick, disables the button, snaps every
 * number to its final value, and reports the total through OnCollectBtnClick. The tick loop runs
 * while m_isPlayCountAudio is true, and either the total counter's finish callback or ClickCollect
 * clears it.
 */
using System;
using System.Collections;
using UnityEngine;

public class LittleMarioGameResultWindow : MonoBehaviour
{
    /// <summary>Indexes of this window's sounds in m_AudioCtrlManager.</summary>
    private enum AudioType
    {
        CrazyCountEnd,
    }

    /// <summary>
    /// Receives the collected total, which is the win plus the friend bonus.
    /// </summary>
    public Action<double> OnCollectBtnClick;

    #region Variables
    [SerializeField]
    private UILabel m_TotalRewardLabel = null;
    [SerializeField]
    private UILabel m_WinLabel = null;
    [SerializeField]
    private UILabel m_BonusLabel = null;
    [SerializeField]
    private UILabel m_FriendValueLabel = null;

    [SerializeField]
    private NumberAnimationCurve m_TotalRewardAnimation = null;
    [SerializeField]
    private NumberAnimationCurve m_WinAnimation = null;
    [SerializeField]
    private NumberAnimationCurve m_FriendBonusAnimation = null;

    [SerializeField]
    private AudioClipCrazyLoop m_AudioClipCrazyLoop = null;
    [SerializeField]
    private AudioCtrlManager m_AudioCtrlManager = null;

    [SerializeField]
    private UIButton m_CollectBtn = null;

    private LittleMarioGameCtrlV2.ResultData m_Data;
    private bool m_isPlayCountAudio = false;
    #endregion Variables

    #region Funcions
    public void SetUI(LittleMarioGameCtrlV2.ResultData _Data)
    {
        m_Data = _Data;

        // Only the total counter has a finish callback, so the end sound and the tick stop follow
        // the total rather than the win or bonus counter. Example: a win of 1000 and a friend
        // bonus of 250 count up to 1250.
        m_TotalRewardAnimation.OnFinaction = PlayCountFinishSound;
        m_TotalRewardAnimation.Play(0d, _Data.dWinCoin + _Data.dExtraCoinByFriends);
        m_WinAnimation.Play(0d, _Data.dWinCoin);
        m_FriendBonusAnimation.Play(0d, _Data.dExtraCoinByFriends);
        m_FriendValueLabel.text = _Data.iFriendCount.ToString("N0");
        m_isPlayCountAudio = true;
        StartCoroutine(PlayCountAudio());
    }

    private void PlayCountFinishSound()
    {
        m_AudioCtrlManager.PlaySound((int)AudioType.CrazyCountEnd, true);
        m_isPlayCountAudio = false;
    }

    private IEnumerator PlayCountAudio()
    {
        WaitForEndOfFrame _Wait = new WaitForEndOfFrame();
        // Ticks every second frame while the flag is set. With the global sound switch off, the
        // loop keeps running silently until the flag clears.
        while (m_isPlayCountAudio)
        {
            if (SoundCtrl.Instance.SoundSwitch)
            {
                m_AudioClipCrazyLoop.Play();
            }
            //跳兩次
            yield return _Wait;
            yield return _Wait;
        }
    }

    /// <summary>
    /// Disabling the button stops repeat clicks. Because the numbers are snapped before the
    /// callback, the labels already show final values when the total is reported.
    /// </summary>
    public void ClickCollect()
    {
        m_isPlayCountAudio = false;
        m_CollectBtn.enabled = false;

        m_TotalRewardAnimation.SetNumber(m_Data.dWinCoin + m_Data.dExtraCoinByFriends);
        m_WinAnimation.SetNumber(m_Data.dWinCoin);
        m_FriendBonusAnimation.SetNumber(m_Data.dExtraCoinByFriends);
        if (OnCollectBtnClick != null)
        {
            OnCollectBtnClick(m_Data.dWinCoin + m_Data.dExtraCoinByFriends);
        }
    }

    private void SetStringToLabel(UILabel _Label, string _sText)
    {
        if (_Label != null)
        {
            _Label.text = _sText;
        }
    }
    #endregion Functions
}
