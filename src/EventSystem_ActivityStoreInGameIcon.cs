/*
 * Positions an in-game icon when it is enabled, and handles its click, which opens an event window
 * named by m_OnClickOpenUiName. Placement depends on screen orientation, the pad-scale flag and
 * MachineHostEx.isMachineHostEx, and picks one of six serialized vectors. When the top bar reports
 * the event button disabled and ArgsCtrl allows the notice, a click toggles a tip instead of
 * opening anything. A two-second coroutine then hides the tip again. CoinFlyCallback only fires
 * the got-item animator's Play trigger.
 */
using UnityEngine;

public class EventSystem_ActivityStoreInGameIcon : MonoBehaviour
{
    public Vector3  m_ForPortrait;

    public Vector3  m_ForUGUILanscape;

    public Vector3 m_ForNGUILanscape;

    public Vector3 m_ForPadPortrait;

    public Vector3 m_ForPadUGUILanscape;

    public Vector3 m_ForPadNGUILanscape;

    public Transform GotItemTransform;
    public Transform m_CannotOpenTipRoot;
    public Animator m_GotItemAnimator;
    public string m_OnClickOpenUiName;

    /// <summary>
    /// Handle of the running auto-hide coroutine, kept so that a second click which hides the tip
    /// early can stop it.
    /// </summary>
    private Coroutine m_CannotOpenTipCorutine;

    public void CoinFlyCallback()
    {
        if (m_GotItemAnimator != null)
        {
            m_GotItemAnimator.SetTrigger("Play");
        }
    }

    void OnEnable()
    {
        // Portrait places the icon through a UIAnchor on the bottom edge, using only x and y of
        // the chosen vector as the relative offset, so z is ignored.
        if (ScreenCtrl.Instance != null && ScreenCtrl.Instance.IsScreenPortrait == true)
        {
            UIAnchor anchor = this.gameObject.AddComponent<UIAnchor>();

            anchor.side = UIAnchor.Side.Bottom;

            if (BaseFunc.IsPadScale == true)
            {
                anchor.relativeOffset = new Vector2(m_ForPadPortrait.x, m_ForPadPortrait.y);
            }
            else
            {
                anchor.relativeOffset = new Vector2(m_ForPortrait.x, m_ForPortrait.y);
            }
        }
        else
        {
            // Landscape sets localPosition directly from the full vector, choosing the UGUI or
            // NGUI variant by MachineHostEx.isMachineHostEx.
            if (BaseFunc.IsPadScale == true)
            {
                if (MachineHostEx.isMachineHostEx == true)
                {
                 this.transform.localPosition = m_ForPadUGUILanscape;
                }
                else
                {
                 this.transform.localPosition = m_ForPadNGUILanscape;
                }

            }
            else
            {
                if (MachineHostEx.isMachineHostEx == true)
                {
                    this.transform.localPosition = m_ForUGUILanscape;
                }
                else
                {
                    this.transform.localPosition = m_ForNGUILanscape;
                }

            }
        }
        // Runs after either branch, so scale is reset to one on every enable.
        transform.localScale = Vector3.one;
    }

    // 按下按钮打开活动商城
    public void OnClick()
    {
        // Low-end devices get no response at all: neither the tip nor the window.
        if (ArgsCtrl.Instance.IsLowEndDevice)
        {
            return;
        }

        if (TopBarMainRoot.MonoRef != null
            && !TopBarMainRoot.MonoRef.CheckButtonEnable(TopBarMainRoot.Button.EVENT_BUTTON)
            && ArgsCtrl.Instance.m_InGameCannotOpenInfo)
        {
            if (m_CannotOpenTipRoot != null)
            {
                // A click while the tip is showing hides it and cancels the pending auto-hide;
                // otherwise it shows the tip and starts a fresh two-second timer.
                if (m_CannotOpenTipRoot.gameObject.activeSelf == true)
                {
                    m_CannotOpenTipRoot.gameObject.SetActive(false);
                    if (m_CannotOpenTipCorutine != null)
                    {
                        StopCoroutine(m_CannotOpenTipCorutine);
                    }
                }
                else
                {
                    m_CannotOpenTipRoot.gameObject.SetActive(true);
                    m_CannotOpenTipCorutine = StartCoroutine(CannotOpenTipCorutine());
                }
            }
            // Returns whenever the button is blocked, even if m_CannotOpenTipRoot is null, so the
            // window never opens in that state.
            return;
        }
        if (!string.IsNullOrEmpty(m_OnClickOpenUiName))
        {
            PopUpMessageCtrl.OpenEventWindow(m_OnClickOpenUiName);
        }
    }

    private System.Collections.IEnumerator CannotOpenTipCorutine()
    {
        yield return new WaitForSeconds(2f);
        CloseCannotOpenTip();
    }

    private void CloseCannotOpenTip()
    {
        m_CannotOpenTipRoot.gameObject.SetActive(false);
    }
}
