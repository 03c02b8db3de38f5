/*
 * Drives an error popup: InitUI picks a localized message and a button set from an ErrorInfo's
 * type and code, builds a numeric error code string, logs it and shows it. The button handlers
 * then run the static finish event, reconnect by reloading a scene, or just close the popup. A
 * per-instance click flag lets only the first button press act. Static fields record whether a
 * popup is open and how many have opened.
 */
using UnityEngine;
using System;
using Ark;
using JallaNia;

/// <summary>
/// 錯誤訊息.
/// </summary>
public class ErrorMessage : PopUpMessageBase
{
    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it reflects the most recent popup when more than
    /// one exists.
    /// </summary>
    private static bool s_bIsShow = false;
    public static bool IsShow
    {
        get { return s_bIsShow; }
    }

    /// <summary>
    /// Counts every popup started since the last ResetShowCount.
    /// </summary>
    private static int s_iShowCount = 0;
    public static int GetShowCount(){ return s_iShowCount; }
    public static void ResetShowCount() { s_iShowCount = 0 ; }

    /// <summary>
    /// Static, so every subscriber runs on whichever popup's button is pressed first.
    /// </summary>
    public static event VoidEmptyCallBack s_FinishCallback = null;

    public UILabel m_ErrLabel;
    public UILabel m_ErrCodeLabel;
    public UILabel m_ErrMsgLabel;
    public GameObject m_BtnReconnectLabel;
    public GameObject m_BtnOkLabel;
    /// <summary>
    /// Makes every button handler act only once per popup, so the event and scene loads cannot fire
    /// twice.
    /// </summary>
    private bool m_bClicked;
    /// <summary>
    /// Stays -1 unless InitUI stores 100 or a code from 550 to 554; those codes make the reconnect
    /// handlers close the popup rather than return to login in most scenes.
    /// </summary>
    private int m_iErrorCode = -1;

    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        StartSound();
        s_bIsShow = true;

        s_iShowCount++;
    }

    void OnDestroy()
    {
        s_bIsShow = false;
    }

    /// <summary>
    /// 錯誤種類
    /// </summary>
    public void InitUI(ErrorInfo data)
    {
        // With no data the code label is blanked and the message label keeps whatever it already
        // had.
        if (data == null)
        {
            Debug.LogError("ErrorInfo null");
            m_ErrCodeLabel.text = string.Empty;
            return;
        }
        try
        {
            // By default only the reconnect button is shown; code 100 on LOGIN_ERROR and codes
            // 550–554 switch to the OK button.
            m_BtnReconnectLabel.SetActive(true);
            m_BtnOkLabel.SetActive(false);
            if(data.m_ErrorType == ErrorType.CLIENT_PROTECT || data.m_ErrorType == ErrorType.NET_FAIL || data.m_ErrorType == ErrorType.CMD_ERROR || data.m_ErrorType== ErrorType.LOGIN_ERROR)
            {
                // Code 10 is tested first, so it gives the suspension text for CMD_ERROR and
                // LOGIN_ERROR before any other rule is checked.
                if ((data.m_ErrorType == ErrorType.CMD_ERROR ||data.m_ErrorType == ErrorType.LOGIN_ERROR) && data.m_iErrorCode == 10)
                {
                    m_ErrLabel.text = MultLang.GetText(Txt.ACCOUNT_HAS_BEEN_SUSPENDED);
                }
                else if (data.m_ErrorType == ErrorType.LOGIN_ERROR && data.m_iErrorCode == 100)
                {
                    // Besides the OK button, code 100 is stored so that a reconnect click outside
                    // the login scene closes the popup instead of reloading.
                    m_BtnReconnectLabel.SetActive(false);
                    m_BtnOkLabel.SetActive(true);
                    m_iErrorCode = 100;
                    m_ErrLabel.text = MultLang.GetText(Txt.LOGIN_FAIL_MESSAGE);
                }
                else if (data.m_ErrorType == ErrorType.CMD_ERROR && data.m_iErrorCode == 14)
                {
                    m_ErrLabel.text = MultLang.GetText(Txt.UPDATE_APP);
                }
                else if (data.m_ErrorType == ErrorType.CMD_ERROR && data.m_iErrorCode == 16)
                {
                    m_ErrLabel.text = MultLang.GetText(Txt.FORCE_LOGOUT_MESSAGE);
                }
                else if (data.m_iErrorCode >= 550 && data.m_iErrorCode <= 554 )
                {
                    // This range applies to all four error types in the outer test, but codes
                    // already matched above for CMD_ERROR or LOGIN_ERROR never reach it.
                    m_BtnReconnectLabel.SetActive(false);
                    m_BtnOkLabel.SetActive(true);
                    m_iErrorCode = data.m_iErrorCode;
                    string sText = MultLang.GetText(Txt.ERROR_UNEXPECTED);
                    if(data.m_iErrorCode == 550)
                    {
                        sText = MultLang.GetText(Txt.RECOMMEND_BIND_FAILED);
                    }
                    else if( data.m_iErrorCode == 551)
                    {
                        sText = MultLang.GetText(Txt.RECOMMEND_BIND_CODE_ERROR);
                    }
                    else if (data.m_iErrorCode == 552)
                    {
                        sText = MultLang.GetText(Txt.RECOMMEND_REWARD_UNAVAILABE);
                    }
                    else if( data.m_iErrorCode == 553 )
                    {
                        sText = MultLang.GetText(Txt.ALREADY_COLLECTED);
                    }
                    else if (data.m_iErrorCode == 554)
                    {
                        // Codes 551 and 554 both show RECOMMEND_BIND_CODE_ERROR.
                        sText = MultLang.GetText(Txt.RECOMMEND_BIND_CODE_ERROR);
                    }

                    m_ErrLabel.text = sText;
                }
                else
                {
                    // Any other code of these four types gets the generic unexpected-error text.
                    m_ErrLabel.text = MultLang.GetText(Txt.ERROR_UNEXPECTED);
                }
            }
            else if(data.m_ErrorType == ErrorType.TOKEN_INVALID_ERROR)
            {
                m_ErrLabel.text = MultLang.GetText(Txt.ERROR_TOKEN_INVALID);
            }
            else if(data.m_ErrorType == ErrorType.ACCOUNT_ALREADY_IN_GAME)
            {
                // Codes other than 20 and 28 fall back to the same text as 20.
                if (data.m_iErrorCode == 20)
                {
                    m_ErrLabel.text = MultLang.GetText(Txt.ERROR_ACCOUNT_ALREADY_IN_GAME);
                }
                else if( data.m_iErrorCode == 28)
                {
                    m_ErrLabel.text = MultLang.GetText(Txt.ERROR_ACCOUNT_ALREADY_IN_OCEAN_KING);
                }
                else
                {
                    m_ErrLabel.text = MultLang.GetText(Txt.ERROR_ACCOUNT_ALREADY_IN_GAME);
                }
            }
            else
            {
                // Every remaining type, including CMD_NET_ERROR, shows the network-failure text.
                m_ErrLabel.text = MultLang.GetText(Txt.ERROR_NETWORK_FAIL);
            }
            // The code is the error type's integer followed by fields padded to three digits; the
            // command field appears only for the two command error types.
            string sCode = string.Empty;
            if (data.m_ErrorType == ErrorType.CMD_ERROR || data.m_ErrorType== ErrorType.CMD_NET_ERROR)
            {
                if (data.m_CMDType == CMD.DEFAULT)
                {
                    // With CMD.DEFAULT the command field is replaced by 999; for example, if the
                    // type's value were 3 and the code 14, this gives "3999014".
                    sCode = string.Format("{0}{1:000}{2:000}", (int)data.m_ErrorType, 999, data.m_iErrorCode);
                }
                else
                {
                    sCode = string.Format("{0}{1:000}{2:000}", (int)data.m_ErrorType, (int)data.m_CMDType, data.m_iErrorCode);
                }
            }
            else
            {
                // If the type's value were 2 and the code 7, this gives "2007".
                sCode = string.Format("{0}{1:000}", (int)data.m_ErrorType, data.m_iErrorCode);
            }

            // The string is converted back to an int for the log, so it has to stay all digits.
            LogCtrl.Instance.AddErrorLog(Convert.ToInt32(sCode), string.Empty, string.Empty);
            LogCtrl.Instance.SendDisplayErrorLogToParner(sCode);
            // For code 10, the user's ID, when known, is shown on its own line above the error
            // code.
            if (data.m_iErrorCode == 10 && string.IsNullOrEmpty(UserData.Instance.m_sArkID) == false)
            {
                m_ErrCodeLabel.text = "\n" + UserData.Instance.m_sArkID + "\n" + sCode;
            }
            else
            {
                m_ErrCodeLabel.text = sCode;
            }

            m_ErrMsgLabel.text = string.Empty;
            // Runs only when the text was set without an exception; an exception leaves the input
            // settings unchanged.
            GameEnableTouch();
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            m_ErrMsgLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// 改善 error提示出現時沒有touches
    /// </summary>
    public void GameEnableTouch()
    {
        // Turns mouse and touch input back on for every UICamera in the scene, so the popup's
        // buttons can be pressed.
        UICamera[] uis = FindObjectsOfType<UICamera>();
        for (int i = 0; i < uis.Length; i++)
        {
            uis[i].useMouse = true;
            uis[i].useTouch = true;
        }
    }

    /// <summary>
    /// From the login scene this loads the Loading scene; in the FishHunter scenes, when the lobby
    /// exists, it asks the lobby to go to login; otherwise it reloads Login, except that error code
    /// 100 just closes the popup.
    /// </summary>
    public void OnConnectClick()
    {
        Debug.Log("OnGetClick " + m_bClicked, Debug.PrintLevel.all);

        if (m_bClicked)
        {
            return;
        }

        m_bClicked = true;
        if (s_FinishCallback != null)
        {
            s_FinishCallback();
        }

        // On CN, the global server URL is chosen before reconnecting.
        if (DownloadConfig.MonoRef.GetIsCN() == true )
        {
            NetCnct.Instance.ClientChioseServerUrl = NetCnct.Instance.GlobalServerUrl;
        }
        if (LoadSceneManager.Instance.NowState == SceneState.Login)
        {
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Login);
        }
        else////in game
        {
            if (GameLogic_Lobby.Instance != null)
            {
                if (LoadSceneManager.Instance.NowState == SceneState.FishHunter || LoadSceneManager.Instance.NowState == SceneState.FishHunterLobby)
                {
                    Debug.LogError("ErrorMessage GotoLogin LoadSceneManager.Instance.NowState: " + LoadSceneManager.Instance.NowState);
                    GameLogic_Lobby.Instance.GotoLogin();
                }
                else
                {
                    if(m_iErrorCode == 100)
                    {
                        ClickXButton(null);
                        return;
                    }
                    else
                    {
                        LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login);
                    }
                }
            }
            else
            {
                if(m_iErrorCode == 100)
                {
                    ClickXButton(null);
                    return;
                }
                else
                {
                    LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login);
                }
            }
        }

        ClickXButton(null);
    }

    /// <summary>
    /// Same routing as OnConnectClick; on CN it picks the CN server URL instead of the global one.
    /// </summary>
    public void OnConnect2Click()
    {
        Debug.Log("OnGetClick " + m_bClicked, Debug.PrintLevel.all);

        if (m_bClicked)
        {
            return;
        }

        m_bClicked = true;
        if (s_FinishCallback != null)
        {
            s_FinishCallback();
        }

        if (DownloadConfig.MonoRef.GetIsCN() == true)
        {
            NetCnct.Instance.ClientChioseServerUrl = NetCnct.Instance.CNServerUrl;
        }
        if (LoadSceneManager.Instance.NowState == SceneState.Login)
        {
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Login);
        }
        else////in game
        {
            if (GameLogic_Lobby.Instance != null)
            {
                if (LoadSceneManager.Instance.NowState == SceneState.FishHunter || LoadSceneManager.Instance.NowState == SceneState.FishHunterLobby)
                {
                    Debug.LogError("ErrorMessage GotoLogin LoadSceneManager.Instance.NowState: " + LoadSceneManager.Instance.NowState);
                    GameLogic_Lobby.Instance.GotoLogin();
                }
                else
                {
                    if(m_iErrorCode == 100)
                    {
                        ClickXButton(null);
                        return;
                    }
                    else
                    {
                        LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login);
                    }
                }
            }
            else
            {
                if(m_iErrorCode == 100)
                {
                    ClickXButton(null);
                    return;
                }
                else
                {
                    LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login);
                }
            }
        }

        ClickXButton(null);
    }

    /// <summary>
    /// Closes the popup and runs the finish event without changing scenes.
    /// </summary>
    public void OnClickXButton()
    {
        Debug.Log("OnClickXButton", Debug.PrintLevel.all);

        if (m_bClicked)
        {
            return;
        }

        m_bClicked = true;
        if (s_FinishCallback != null)
        {
            s_FinishCallback();
        }

        ClickXButton(null);
    }
}
