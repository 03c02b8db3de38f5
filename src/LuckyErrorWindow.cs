/*
 * Shows a birthday error as a string popup with its code, then closes the LuckyDayWindow on the
 * same object along with the profile window. ClickConfirmBtn runs the stored callback once, hides
 * this object and clears the callback.
 */
using System;
using UnityEngine;

public class LuckyErrorWindow : MonoBehaviour
{
    Action OnClickConfirmBtn;


    //------------------------------------------
    public void ShowAndUpdateUI(string _sMsg, int _iId, Action _Callback)
    {
        OnClickConfirmBtn = _Callback;
        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE
                                                , _sMsg + "Error Code: " + _iId
                                                , null
                                                , null);

        this.gameObject.GetComponent<LuckyDayWindow>().ClickCloseAll();
    }

    public void ClickConfirmBtn()
    {
        if (OnClickConfirmBtn != null)
        {
            OnClickConfirmBtn();
        }

        this.gameObject.SetActive(false);
        OnClickConfirmBtn = null;
    }
}
