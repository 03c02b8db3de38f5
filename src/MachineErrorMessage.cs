/*
 * Error popup that builds a numeric error code, logs it and shows it. On OK, or on destruction
 * without OK, it leaves through the top bar's back button, or reloads into the lobby when there is
 * no top bar.
 */
using UnityEngine;

public class MachineErrorMessage : PopUpMessageBase
{
    public UILabel m_ErrCode;
    private bool m_isClickOKBefore;

    void Start()
    {
        SortPanelDepth();
    }

    public void InitUI(ErrorInfo data)
    {
        string _sTempCode = string.Empty;

        if (data.m_ErrorType == ErrorType.CMD_ERROR || data.m_ErrorType == ErrorType.CMD_NET_ERROR)
        {
            if (data.m_CMDType == CMD.DEFAULT)
            {
                // The code joins the error type, a three-digit command number (999 for DEFAULT)
                // and a three-digit error code; type 2, command 12 and code 5 give 2012005.
                _sTempCode = string.Format("{0}{1:000}{2:000}", (int)data.m_ErrorType, 999, data.m_iErrorCode);
            }
            else
            {
                _sTempCode = string.Format("{0}{1:000}{2:000}", (int)data.m_ErrorType, (int)data.m_CMDType, data.m_iErrorCode);
            }
        }
        else
        {
            _sTempCode = string.Format("{0}{1:000}", (int)data.m_ErrorType, data.m_iErrorCode);
        }

        // 加入錯誤代碼紀錄到AddLog
        LogCtrl.Instance.AddErrorLog(System.Convert.ToInt32(_sTempCode), string.Empty, string.Empty);
        LogCtrl.Instance.SendDisplayErrorLogToParner(_sTempCode);

        m_ErrCode.text = _sTempCode;
    }

    public void ClickOK()
    {
        m_isClickOKBefore = true;
        if (TopBarMainRoot.MonoRef != null)
        {
            TopBarMainRoot.MonoRef.ClickBackButton();
        }
        else
        {
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Lobby);
        }
    }

    private void OnDestroy()
    {
        // Destroying the popup without pressing OK still runs the same navigation, once.
        if (!m_isClickOKBefore)
        {
            ClickOK();
        }

    }
}
