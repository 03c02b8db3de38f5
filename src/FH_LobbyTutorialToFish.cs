/*
 * Shows a tutorial prompt whose confirm button invokes a callback set through StartInit and whose
 * cancel button moves the beginners' guide to its next step. Both buttons log an event, update a
 * local counter and close the popup through ClickXButton.
 */
using UnityEngine;
using System;
using Ark;

public class FH_LobbyTutorialToFish : PopUpMessageBase
{
    private Action EnterFishLobby;
   
	// Use this for initialization
	void Start ()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.GUIDE_OK_WINDOW_SHOW, string.Empty, string.Empty, false);
    }

    public void StartInit(Action TutorailEvent)
    {
        EnterFishLobby = TutorailEvent;
    }
    public void ClickBtn()
    {
        Record_Num();

        // Without StartInit the callback is null, and confirm only records and closes.
        if (EnterFishLobby != null)
        {
            EnterFishLobby();
        }

        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.GUIDE_OK_WINDOW_ACTION, string.Empty, string.Empty, false);
        ClickXButton(null);
    }

    public void ClickCanCelBtn()
    {
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.GUIDE_OK_WINDOW_SKIP, string.Empty, string.Empty, false);

        if (BeginnersGuide.BeginnersGuideController.MonoRef != null)
            BeginnersGuide.BeginnersGuideController.MonoRef.Transit("StepOK-OpenWindow", 1, null);
        Record_Num();
        ClickXButton(null);
    }

    /// <summary>
    /// The first call stores 1 and later calls add one. When the result reaches 5 the counter is
    /// not written and FH_ENTER_FROM_LOBBY is set to 1 instead, so a stored 4 stays 4 on every
    /// later call.
    /// </summary>
    void Record_Num()
    {
        if (!Local.HasKey(SaveType.FH_ENTER_WINDOWN_TOTAL_SHOW_NUM))
        {
            Local.SetInt(SaveType.FH_ENTER_WINDOWN_TOTAL_SHOW_NUM, 1);
        }
        else
        {
            int ShowNum = Local.GetInt(SaveType.FH_ENTER_WINDOWN_TOTAL_SHOW_NUM);
            ShowNum++;
            if(ShowNum >= 5)
            {
                if(!Local.HasKey(SaveType.FH_ENTER_FROM_LOBBY))
                {
                    Local.SetInt(SaveType.FH_ENTER_FROM_LOBBY, 1);
                }
                else if(Local.HasKey(SaveType.FH_ENTER_FROM_LOBBY) && Local.GetInt(SaveType.FH_ENTER_FROM_LOBBY) != 1)
                {
                    Local.SetInt(SaveType.FH_ENTER_FROM_LOBBY, 1);
                }
            }
            else
            {
                Local.SetInt(SaveType.FH_ENTER_WINDOWN_TOTAL_SHOW_NUM, ShowNum);
            }
        }
    }
}
