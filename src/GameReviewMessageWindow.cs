/*
 * Shows the rate-the-game prompt. Start puts it on top with a black block and a sound. The rate
 * button opens the review URL, records that a review was given and closes the prompt. Destruction
 * hands control to whichever machine host flow is active.
 */
using UnityEngine;

public class GameReviewMessageWindow : PopUpMessageBase
{
  public static event VoidEmptyCallBack s_FinishCallback;

  public void Start()
  {
    SortPanelDepth();
    ShowBlackScreenBlock(true);
    StartSound();
  }

  public void RateNowButton()
  {
    string kUrl = GameReviewCtrl.Instance.ReviewWebSiteUrl;
    if (kUrl != null)
    {
      Application.OpenURL(kUrl);
    }
    GameReviewCtrl.Instance.SetHasGameReview(true);
    this.ClickXButton();

    SlotAchievementCalculator.Instance.RemoteAchievement("000701");
  }

  public void AutoClose()
  {
    this.ClickXButton();
  }

  void OnDestroy()
  {
    // Only one branch runs. The static finish callback runs unless the MachineHostEx flag is set;
    // with the flag set, that host advances instead.
    if (null != s_FinishCallback && !MachineHostEx.isMachineHostEx)
    {
      s_FinishCallback();
    }
    else if (MachineHostEx.isMachineHostEx)
    {
      MachineHostEx.Instance.GoNextState();
    }
    else if (null != MachineHostGeneric.Instance && MachineHostGeneric.Instance.IsMachineGeneric())
    {
      MachineHostGeneric.Instance.ContinueProcess();      
    }    
  }

}
