/*
 * Collects an account and password for the DALVEREX flow and starts either registration or login
 * with them. Both click handlers subscribe Fin to the finish events of four other pop-ups,
 * validate the input, put the account and password on LoginHost's static fields, and save the
 * account and the encrypted password locally. They then call LoginHost when a host was given and
 * the game is in the LOGIN state, or Bind3PCtrl otherwise. A loading block stays up until one of
 * those pop-ups reports finishing and Fin hides it; OnDisable and OnDestroy remove the
 * subscriptions.
 */
using UnityEngine;

public class DALVEREXLoginMessage : PopUpMessageBase
{
    public UILabel m_ACLabel;
    public UILabel m_PWLabel;
    public UIInput m_ACInputBox;
    public UIInput m_PWInputBox;

    public Transform m_NoEmailBtnRootTf;
    public Transform m_NormalBtnRootTf;

    /// <summary>
    /// Selection state of the two input boxes from the previous CheckInputBox pass, compared with
    /// the current state to detect changes.
    /// </summary>
    private bool m_isLastACSelected = false;
    private bool m_isLastPwSelected = false;
    private bool m_isACSelected = false;
    private bool m_isPWSelected = false;

    private LoginHost m_LoginHost;
    private SettingMessageWindow m_SettingMessageWindow;

    public static event VoidEmptyCallBack s_FinishCallback;

    // Use this for initialization
    void Start()
    {
        SortPanelDepth();
        StartSound();
        ShowBlackScreenBlock(true);
        SetBtnUI();
    }

    /// <summary>
    /// Exactly one of the two button groups is active, chosen by the global m_isShowBindEmailBtn
    /// setting.
    /// </summary>
    private void SetBtnUI()
    {
        var S_isShowBindEmailBtn = ArgsCtrl.Instance.m_isShowBindEmailBtn;

        m_NoEmailBtnRootTf.gameObject.SetActive(!S_isShowBindEmailBtn);
        m_NormalBtnRootTf.gameObject.SetActive(S_isShowBindEmailBtn);
    }

    public void ClickRegister()
    {
        // Subscribed before validation, so Fin stays registered even when the input is rejected;
        // every click adds another subscription.
        PopUpStringMessageWindow.s_FinishCallback += Fin;
        LoginErrorMessgae.s_FinishCallback += Fin;
        LoginUserInfoMessage.s_FinishCallback += Fin;
        DALVEREXNewAccountMessage.s_FinishCallback += Fin;

        string sIn_ac = m_ACInputBox.value;
        string sIn_pw = m_PWInputBox.value;

        // Marks the flow as a new-account registration for Bind3PCtrl; it is set before
        // validation, so it keeps this value even when the input is rejected.
        Bind3PCtrl.Instance.m_isDALVEREXNewAccountBind = true;

        // Input is rejected when either field is empty or holds a character outside the set
        // checked by BaseFunc; one format-error text is shown for every case.
        if (string.IsNullOrEmpty(sIn_ac) || !BaseFunc.IsDigitalOrAlphabetOrValidSymbol(sIn_ac)
                                        || !IsEmailTypeRegister(sIn_ac)
                                        || string.IsNullOrEmpty(sIn_pw)
                                        || !BaseFunc.IsDigitalOrAlphabetOrValidSymbol(sIn_pw))
        {
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                MultLang.GetText(MultLangSet.Comm, Txt.DALVEREX_LOGIN_FORMAT_ERROR), null, null);

            return;
        }


        // Only the encrypted password is written to local storage; the network calls below receive
        // the plain value.
        string sIn_pw_sentSQL = BaseFunc.encryptAES(sIn_pw);
        LoginHost.s_sIGSAC = sIn_ac;
        // The static account and password must be set before the network call, because later
        // pop-ups such as DALVEREXNewAccountMessage read the static account.
        LoginHost.s_sIGSPW = sIn_pw; // NOTE: must set before m_LoginHost.NetCnetDALVEREXLogin

        Local.SetString(SaveType.DALVEREX_AC, sIn_ac);
        Local.SetString(SaveType.DALVEREX_PW, sIn_pw_sentSQL);

        // With a LoginHost and the LOGIN state the account is created and signed in; from any
        // other state the new account is bound to the current session through Bind3PCtrl instead.
        if (m_LoginHost != null && DragonCtrl.State == DragonCtrl.DragonState.LOGIN)
        {
            m_LoginHost.DALVEREXRegisterAndLogin(sIn_ac, sIn_pw);
        }
        else
        {
            Bind3PCtrl.Instance.DALVEREXRegisterAndBind(sIn_ac, sIn_pw);
        }

        // Shown only after a request was sent; Fin hides it when one of the subscribed pop-ups
        // finishes.
        ShowLoadingScreenBlock(true);
    }

    public void ClickLogin()
    {
        PopUpStringMessageWindow.s_FinishCallback += Fin;
        LoginErrorMessgae.s_FinishCallback += Fin;
        LoginUserInfoMessage.s_FinishCallback += Fin;
        DALVEREXNewAccountMessage.s_FinishCallback += Fin;

        string sIn_ac = m_ACInputBox.value;
        string sIn_pw = m_PWInputBox.value;

        // Cleared so that Bind3PCtrl treats the following data request as an existing-account
        // login, not a registration.
        Bind3PCtrl.Instance.m_isDALVEREXNewAccountBind = false;

        if (string.IsNullOrEmpty(sIn_ac) || !BaseFunc.IsDigitalOrAlphabetOrValidSymbol(sIn_ac)
                                        || !IsEmailTypeLogin(sIn_ac)
                                        || string.IsNullOrEmpty(sIn_pw)
                                        || !BaseFunc.IsDigitalOrAlphabetOrValidSymbol(sIn_pw))
        {
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                MultLang.GetText(MultLangSet.Comm, Txt.DALVEREX_LOGIN_FORMAT_ERROR), null, null);

            return;
        }

        string sIn_pw_sentSQL = BaseFunc.encryptAES(sIn_pw);
        LoginHost.s_sIGSAC = sIn_ac;
        LoginHost.s_sIGSPW = sIn_pw; // NOTE: must set before m_LoginHost.NetCnetDALVEREXLogin

        Local.SetString(SaveType.DALVEREX_AC, sIn_ac);
        Local.SetString(SaveType.DALVEREX_PW, sIn_pw_sentSQL);

        // Same dispatch as registration: LoginHost logs in during the LOGIN state; otherwise
        // Bind3PCtrl fetches the account's data for binding, using only the account name.
        if (m_LoginHost != null && DragonCtrl.State == DragonCtrl.DragonState.LOGIN)
        {
            m_LoginHost.NetCnetDALVEREXLogin(sIn_ac, sIn_pw);
        }
        else
        {
            Bind3PCtrl.Instance.GetDALVEREXData(sIn_ac);
        }

        ShowLoadingScreenBlock(true);
    }

    /// <summary>
    /// Moves focus to the password box.
    /// </summary>
    public void ACSubmin()
    {
        m_PWInputBox.isSelected = true;
    }

    /// <summary>
    /// Stores only the login host; when both arguments are null it returns early and keeps any
    /// earlier host, so requests are then routed through Bind3PCtrl unless a host was set before.
    /// </summary>
    public void Init(LoginHost _LoginHost, SettingMessageWindow _SettingMessageWindow)
    {
        if (_LoginHost == null && _SettingMessageWindow == null)
        {
            return;
        }

        m_LoginHost = _LoginHost;
    }

    /// <summary>
    /// Edge detector over the boxes' selection: ACSelected and PWSelected run only when a box's
    /// selection differs from the previous pass, and the last-seen state is updated afterwards so
    /// each change fires once.
    /// </summary>
    private void CheckInputBox()
    {
        m_isACSelected = m_ACInputBox.isSelected;
        m_isPWSelected = m_PWInputBox.isSelected;

        if (m_isACSelected != m_isLastACSelected)
        {
            ACSelected(m_isACSelected);
        }

        if (m_isPWSelected != m_isLastPwSelected)
        {
            PWSelected(m_isPWSelected);
        }

        m_isLastACSelected = m_isACSelected;
        m_isLastPwSelected = m_isPWSelected;
    }

    private void ACSelected(bool _isSelected)
    {
        if (_isSelected)
        {
        }
    }

    private void PWSelected(bool _isSelected)
    {
        if (_isSelected)
        {
        }
    }

    private bool IsEmailTypeRegister(string strIn)
    {
        return true;
    }

    private bool IsEmailTypeLogin(string strIn)
    {
        return true;
    }

    /// <summary>
    /// Handler for the four pop-up finish events; hides the loading block raised by the click
    /// handlers.
    /// </summary>
    public void Fin()
    {
        ShowLoadingScreenBlock(false);
    }

    void OnDisable()
    {
        // Removing Fin here and in OnDestroy keeps the static events from calling back into a
        // disabled or destroyed pop-up.
        CancelInvoke("CheckInputBox");

        PopUpStringMessageWindow.s_FinishCallback -= Fin;
        LoginErrorMessgae.s_FinishCallback -= Fin;
        LoginUserInfoMessage.s_FinishCallback -= Fin;
        DALVEREXNewAccountMessage.s_FinishCallback -= Fin;
    }

    void OnDestroy()
    {
        CancelInvoke("CheckInputBox");

        PopUpStringMessageWindow.s_FinishCallback -= Fin;
        LoginErrorMessgae.s_FinishCallback -= Fin;
        LoginUserInfoMessage.s_FinishCallback -= Fin;
        DALVEREXNewAccountMessage.s_FinishCallback -= Fin;
    }
}
