/*
 * Shows a login error and, on OK, first raises its finish event, then in the LOGIN state clears
 * the saved login type, reloads the login scene and closes; in other states it only closes.
 */
using UnityEngine;

public class LoginErrorMessgae : PopUpMessageBase
{
    public static event VoidEmptyCallBack s_FinishCallback;

    // Use this for initialization
    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
    }

    public void ClickOKButton()
    {
        if (s_FinishCallback != null)
        {
            s_FinishCallback();
        }

        if (DragonCtrl.State == DragonCtrl.DragonState.LOGIN)
        {
            Local.DeleteKey(SaveType.LOGIN_TYPE);

            LoadSceneManager.Instance
                .LoadScene(SceneState.Login, SceneState.Login, true, string.Empty);
            ClickXButton(null);
        }
        else if (DragonCtrl.State != DragonCtrl.DragonState.LOGIN || DragonCtrl.State != DragonCtrl.DragonState.NONE)
        {
            ClickXButton(null);
        }
    }
}
