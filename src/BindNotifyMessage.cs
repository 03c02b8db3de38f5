/*
 * Popup that sorts its panel depth, shows the black screen block and plays its sound on start; OK
 * closes it, and its destruction raises s_FinishCallback.
 */
using UnityEngine;

public class BindNotifyMessage : PopUpMessageBase
{
    public static event VoidEmptyCallBack s_FinishCallback;

    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        StartSound();       
    }

    public void OnOKBtnClick()
    {
        ClickXButton(null);             
    }

    void OnDestroy()
    {
        if (s_FinishCallback != null)
        {
            s_FinishCallback();
        }
    }
}
