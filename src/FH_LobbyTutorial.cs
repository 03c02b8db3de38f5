/*
 * Controls the lobby tutorial board: a button that refuses clicks until SetData has read the
 * tutorial list, the board's open and close tweens, and the two buttons that start tutorial
 * scenes. SetData records whether tutorials T000001 and T000002 are finished, shows their finished
 * or pending markers and turns on the red notice dot when any listed tutorial is unfinished.
 * Opening scales and moves the board in over 0.3 seconds; closing shrinks it toward the notice dot
 * and runs m_CloseEvent once.
 */
using UnityEngine;
using DG.Tweening;

public class FH_LobbyTutorial : MonoBehaviour
{
    /// <summary>
    /// Invoked and cleared on the next board close, so each assignment fires at most once.
    /// </summary>
    public System.Action m_CloseEvent;

    public GameObject m_NoticeRedPoint;
    public GameObject m_TutorialBoard;
    public GameObject m_Masking;

    [Header("Tutorial I")]
    public GameObject m_FinishObj;
    public GameObject m_NotYetObj;

    [Header("Tutorial II")]
    public GameObject m_FinishObjII;
    public GameObject m_NotYetObjII;

    [SerializeField]
    private GameObject m_ToolTutorialMask;
    [SerializeField]
    private GameObject m_CancelBtnGobj;
    private int TutorialSum;
    private bool IsFinishT1;
    private bool IsFinishT2;
    [SerializeField]
    private UISprite m_IconSprite;

    //btn can click
    private bool m_bCanClickBtn = false;

    /// <summary>
    /// True from open until close; exposed read-only through TutorialBoardActive.
    /// </summary>
    private bool m_bBoardActive = false;
    public bool TutorialBoardActive
    {
        get
        {
            return m_bBoardActive;
        }
    }

    #region Set Datas
    /// <summary>
    /// Entries with unknown ids still count toward the unfinished total, so three entries with one
    /// unfinished unknown id light the dot even when both known tutorials are done. The dot is only
    /// ever switched on here, never off.
    /// </summary>
    public void SetData(JSON Data)
    {
        JSON[] tutorialAry = Data.ToArray<JSON>("tutorial_list");
        TutorialSum = tutorialAry.Length;

        int iUnfinishNum = 0;
        for (int i = 0; i < tutorialAry.Length; ++i)
        {
            string tutorialID = tutorialAry[i].ToString("tutorial_id");
            bool isFinish = tutorialAry[i].ToBoolean("finish");

            if (isFinish == false)
            {
                ++iUnfinishNum;
            }

            switch (tutorialID)
            {
                case "T000001":
                    SetT1(isFinish);
                    break;
                case "T000002":
                    SetT2(isFinish);
                    break;
                default:
                    break;
            }
        }

        if (m_IconSprite != null)
        {
            // The icon is tinted white at the same moment clicks become allowed.
            m_IconSprite.color = new Color(1, 1, 1);
        }

        m_bCanClickBtn = true;

        if (iUnfinishNum > 0)
        {
            m_NoticeRedPoint.SetActive(true);
        }
    }

    private void SetT1(bool IsFinish)
    {
        m_FinishObj.SetActive(IsFinish);
        m_NotYetObj.SetActive(!IsFinish);
        IsFinishT1 = IsFinish;
    }
    private void SetT2(bool IsFinish)
    {
        m_FinishObjII.SetActive(IsFinish);
        m_NotYetObjII.SetActive(!IsFinish);
        IsFinishT2 = IsFinish;
    }
    #endregion
    #region Gui Methods
    public void ShowNotice()
    {
        OnClickTutorialBtn();
    }

    public void OnClickTutorialBtn()
    {
        if(!m_bCanClickBtn)
        {
            OSDebug.LogError("I haven't check utorial list, don't touch me");
            return;
        }

        //play sound
        if (PrefabSingleton<CommSound>.Instance != null)
        {
            PrefabSingleton<CommSound>.Instance.PlaySound(CommSound.SOUND_ID.WINDOW_OPEN);
        }

        // In Japanese with the first tutorial unfinished, the cancel button is hidden and the tool
        // mask shown; nothing in this class restores them on close.
        if (MultLang.NowLangType == MultLang.LangType.JA && !IsFinishT1)
        {
            if (m_CancelBtnGobj != null)
            {
                m_CancelBtnGobj.SetActive(false);
            }

            if (m_ToolTutorialMask != null)
            {
                m_ToolTutorialMask.SetActive(true);
            }
        }

        m_bBoardActive = true;
        m_Masking.SetActive(true);
        m_TutorialBoard.SetActive(true);

        // Both tweens run 0.3 seconds from wherever the board was left, which after a close is
        // shrunk at the dot's position.
        m_TutorialBoard.transform.DOScale(Vector3.one, 0.3f);
        m_TutorialBoard.transform.DOLocalMove(Vector3.zero, 0.3f);
    }

    public void OnClickTutorialFirstBtn()
    {
        // Both start buttons store the tutorial type and the tutorial room in the shared data,
        // drop preloaded bundles, log finished or unfinished, then load the init scene.
        if (DragonCtrl.sFishHunterData == null)
        {
            DragonCtrl.sFishHunterData = new FishHunterData();
        }
        DragonCtrl.sFishHunterData.sTutorialType = "TutorialShoot";
        DragonCtrl.sFishHunterData.sChooseRoom = FishHunterRoomInfo.RoomType.tutorial.ToString();
        FishHunterLobbyMain.Instance.m_RoomMenu.m_PreloadAssetBundleManager.DestroyPreload();

        //Log
        if (IsFinishT1)
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_TUTORIAL_FINISH_1);
        }
        else
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_TUTORIAL_UNDONE_1);
        }

        LoadSceneManager.Instance.LoadScene("FishHunter_Init");
    }
    public void OnClickTutorialSecondBtn()
    {
        // Same steps as the first button, with the skill tutorial type and the second tutorial's
        // log events.
        if (DragonCtrl.sFishHunterData == null)
        {
            DragonCtrl.sFishHunterData = new FishHunterData();
        }
        DragonCtrl.sFishHunterData.sTutorialType = "TutorialSkill";
        DragonCtrl.sFishHunterData.sChooseRoom = FishHunterRoomInfo.RoomType.tutorial.ToString();
        FishHunterLobbyMain.Instance.m_RoomMenu.m_PreloadAssetBundleManager.DestroyPreload();

        //Log
        if (IsFinishT2)
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_TUTORIAL_FINISH_2);
        }
        else
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_TUTORIAL_UNDONE_2);
        }

        LoadSceneManager.Instance.LoadScene("FishHunter_Init");
    }

    public void OnClickExitBoardBtn()
    {
        //play sound
        if (PrefabSingleton<CommSound>.Instance != null)
        {
            PrefabSingleton<CommSound>.Instance.PlaySound(CommSound.SOUND_ID.WINDOW_CLOSE);
        }

        m_Masking.SetActive(false);
        m_TutorialBoard.transform.DOScale(Vector3.zero, 0.3f);
        // Moves in world space toward the dot, while opening moves in local space back to zero.
        m_TutorialBoard.transform.DOMove(m_NoticeRedPoint.transform.position, 0.3f);
        if (m_CloseEvent != null)
        {
            m_CloseEvent();
            m_CloseEvent = null;
        }
        m_bBoardActive = false;
    }
    #endregion

    #region Unity Methods
    /// <summary>
    /// Drops any pending close handler so it can't run after destruction.
    /// </summary>
    void OnDestroy()
    {
        if (m_CloseEvent != null)
        {
            m_CloseEvent = null;
        }
    }
    #endregion
}
