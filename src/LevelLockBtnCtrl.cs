/*
 * Lock mask for a button. Set compares the player's level and VIP level with the required limits.
 * It shows one of three lock layouts, or leaves the mask hidden when both limits are met.
 * DoTweenLockScale plays the lock tween forward, holds for m_fStayTime seconds, then plays it in
 * reverse, and ignores new taps until the reverse has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 控制等級不夠的遮罩
/// </summary>
public class LevelLockBtnCtrl : MonoBehaviour
{
    /// <summary>
    /// 上鎖時，在文字出來前的Scale時間
    /// </summary>
    public float m_fStayTime = 5f;
    /// <summary>
    /// 需要等級開放
    /// </summary>
    public TweenScale m_LockTween;
    /// <summary>
    /// 需要等級開放
    /// </summary>
    public UILabel m_LockLabel;
    /// <summary>
    /// 需要達到XX等級 (數字)
    /// </summary>
    public UILabel m_LockLevelLabel;
    /// <summary>
    /// 需要達到XX等級 (數字加等級)
    /// </summary>
    public NGUISpriteChange m_LvAndVipLockSymbol;

    /// <summary>
    /// 在消費以後還是會停在鎖著的狀態
    /// </summary>
    public NGUISpriteChange m_VipLockSymbol;

    /// <summary>
    /// 只有圖示的鎖要加的獎章
    /// </summary>
    public NGUISpriteChange m_LockGetSymbol;

    /// <summary>
    /// Set to false while a tween cycle runs, and true again once the reverse has finished.
    /// </summary>
    private bool m_bCanShowLockScale = true;

    void OnDestroy()
    {
        StopAllCoroutines();
    }
    private void Init()
    {
        // Hides everything first so a previous layout never carries over into the next Set.
        gameObject.SetActive(false);
        m_LvAndVipLockSymbol.gameObject.SetActive(false);
        m_VipLockSymbol.gameObject.SetActive(false);
        m_LockGetSymbol.gameObject.SetActive(false);
        m_LockLevelLabel.gameObject.SetActive(false);
    }
    // Tween Lock
    IEnumerator TweenLockScale() 
    {
        m_LockTween.PlayForward();                  // 先正向播放
        yield return new WaitForSeconds(m_fStayTime);     // Delay
        m_LockTween.PlayReverse();                  // 再反向播放
        // Waits for the reverse play to finish before re-enabling taps.
        yield return new WaitForSeconds(m_LockTween.duration);  // 動畫播放完後執行設定可以再點選，否則多點按會動好多次
        m_bCanShowLockScale = true;
    }
    #region Public 
    /// <summary>
    /// 設定等級
    /// </summary>
    public void Set(int iLvLimit, int iVipLvLimit)
    {
        Init();
        // Both limits are unmet: the combined text is shown, and the sprite index is the VIP limit
        // minus one. For example, VIP limit 3 selects index 2.
        if (UserData.Instance.m_iLv < iLvLimit && UserData.Instance.m_iVIPLv < iVipLvLimit)
        {
            m_LockLabel.text = string.Format(MultLang.GetText(Txt.FH_BET_UI_LOCK_VIP_AND_LV_TXT), iLvLimit.ToString());
            m_LockLevelLabel.gameObject.SetActive(false);
            MultLang.SetWidgetSize(m_LockLabel.gameObject, MultLangSet.Comm, MultLang.WidgetType.Label, 401);
            m_LvAndVipLockSymbol.ChangeSprite(iVipLvLimit - 1);
            m_LvAndVipLockSymbol.gameObject.SetActive(true);
            m_LockGetSymbol.ChangeSprite(iVipLvLimit - 1);
            m_LockGetSymbol.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }
        else if (UserData.Instance.m_iVIPLv < iVipLvLimit)
        {
            m_LockLabel.text = MultLang.GetText(Txt.FH_BET_UI_LOCK_VIP_TXT);
            m_LockLevelLabel.gameObject.SetActive(false);
            m_VipLockSymbol.ChangeSprite(iVipLvLimit - 1);
            m_VipLockSymbol.gameObject.SetActive(true);
            m_LockGetSymbol.ChangeSprite(iVipLvLimit - 1);
            m_LockGetSymbol.gameObject.SetActive(true);
            gameObject.SetActive(true);
        } 
        else if (UserData.Instance.m_iLv < iLvLimit)
        {
            m_LockLabel.text = string.Format(MultLang.GetText(Txt.FH_BET_UI_LOCK_LV_TXT), iLvLimit.ToString());
            m_LockLevelLabel.text = iLvLimit.ToString();
            m_LockLevelLabel.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }
        
    }
    public void DoTweenLockScale()
    {
        // Taps during a running cycle are ignored, so the tween never overlaps itself.
        if (!m_bCanShowLockScale)
            return;
        else 
            m_bCanShowLockScale = false;
        
        StartCoroutine(TweenLockScale());
    }
    #endregion
}
