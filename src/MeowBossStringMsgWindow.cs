using System;
using UnityEngine;

/// <summary>
/// One-button message window; the confirm callback is used once and then dropped.
/// </summary>
public class MeowBossStringMsgWindow : MonoBehaviour
{

    [Tooltip("訊息label")]
    [SerializeField]
    private UILabel m_MsgLabel;

    private Action OnClickConfirmBtn = null;

    // 顯示並刷新介面
    public void ShowAndUpdateUI(string _sMsg, Action _Callback)
    {
        OnClickConfirmBtn = _Callback;
        UpdateUI(_sMsg);
        gameObject.SetActive(true);
    }

    // 刷新介面
    private void UpdateUI(string _sMsg)
    {
        m_MsgLabel.text = _sMsg;
    }

    public void ClickConfirmBtn()
    {
        Action callback = OnClickConfirmBtn;
        // Hidden and cleared before invoking, so a callback that reopens this window keeps its new callback
        // and stays shown.
        gameObject.SetActive(false);
        OnClickConfirmBtn = null;
        if (callback != null)
        {
            callback.Invoke();
        }
    }
}
