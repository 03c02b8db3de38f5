/*
 * Confirms a new DALVEREX account whose name is read from LoginHost.s_sIGSAC, then in the LOGIN
 * state starts a login with empty credentials, or in any state other than LOGIN and NONE fetches
 * that account's data for binding. Disabling it raises its finish event and sets the new-account
 * flag.
 */
using UnityEngine;

public class DALVEREXNewAccountMessage : PopUpMessageBase
{
    public UILabel m_TextLabel;

    private LoginHost m_LoginHost;

    public static event VoidEmptyCallBack s_FinishCallback;

    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);

        MultLang.SetLabel(m_TextLabel, LoginHost.s_sIGSAC);
    }

    public void ClickOKButton()
    {
        if (DragonCtrl.State == DragonCtrl.DragonState.LOGIN)
        {
            NetCnct.Instance.DALVEREXLogin(string.Empty, string.Empty);
        }
        else if (DragonCtrl.State != DragonCtrl.DragonState.LOGIN && DragonCtrl.State != DragonCtrl.DragonState.NONE)
        {
            Bind3PCtrl.Instance.m_isDALVEREXNewAccountBind = true;
            Bind3PCtrl.Instance.GetDALVEREXData(LoginHost.s_sIGSAC);
        }
    }

    void OnDisable()
    {
        if (s_FinishCallback != null)
        {
            s_FinishCallback();
        }

        Bind3PCtrl.Instance.m_isDALVEREXNewAccountBind = true;
    }
}
