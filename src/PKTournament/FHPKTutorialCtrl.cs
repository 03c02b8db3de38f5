/*
 * Runs the PK tournament tutorial as a sequence of step panels indexed by m_tutorialStage, showing
 * at most one at a time. Stages fall into groups, each with its own saved flag in Local: 0 how to
 * play, 1 to 4 free-pass lobby, 5 and 6 battle, 7 to 9 free-pass tips, 10 to 12 next free ticket.
 * NextStep and GoToStep set the stage and call ShowTutorialStep, which shows the panel if
 * ShowCheck allows it; otherwise it hides everything and may redirect stage 0 to a free-pass step.
 * Step panels report closing through FHPKTutorialStep's static event, and CloseTutorialStep uses
 * it to save choices and move on.
 */
using UnityEngine;


namespace PKTournament
{
    public class FHPKTutorialCtrl : MonoBehaviour
    {
        public FHPKTutorialStep[] m_TutorialStep;

        /// <summary>
        /// Assigned in Start and cleared in OnDestroy, so it is null before this object's Start has
        /// run.
        /// </summary>
        public static FHPKTutorialCtrl Instance = null;

        [HideInInspector]
        public int iFreePassRoomID;

        [HideInInspector]
        public int iLeftTimeRoomID = -1;

        [HideInInspector]
        public int iGetFreeTicketInterval = -1;

        [HideInInspector]
        public int iGetFreeTicketLeftTime = -1;

        [HideInInspector]
        public int iFreePassMaxLimit = -1;

        /// <summary>
        /// Read as seconds since the Unix epoch by the free-pass tip; a negative value blocks steps
        /// 10 to 12.
        /// </summary>
        [HideInInspector]
        public double dFinalDate = -1;

        [HideInInspector]
        public int iSpinTime;

        [SerializeField]
        private UILabel m_T5TextLabel; // 第五個階段的文字

        UIPanel m_UIPanel;

        private int m_tutorialStage;

        /// <summary>
        /// One-shot override: when set, the next ShowTutorialStep shows its step whatever ShowCheck
        /// says, then clears it.
        /// </summary>
        public bool isClickShow;

        /// <summary>
        /// 訂閱事件
        /// </summary>
        private void RegisterDelegateEvent()
        {
            FHPKTutorialStep.OnCloseTutorialEvent += CloseTutorialStep;
        }

        private void UnRegisterStaticDelegateEvent()
        {
            FHPKTutorialStep.OnCloseTutorialEvent -= CloseTutorialStep;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        void Start()
        {
            RegisterDelegateEvent();

            Instance = this;

            m_UIPanel = gameObject.GetComponent<UIPanel>();

            // All panels start hidden; nothing shows until NextStep or GoToStep is called.
            CloseAllTutorial();

            m_tutorialStage = 0;

            this.iFreePassRoomID = -1;

            this.iLeftTimeRoomID = -1;

            this.iSpinTime = 30;
        }

        /// <summary>
        /// 成員銷毀
        /// </summary>
        void OnDestroy()
        {
            UnRegisterStaticDelegateEvent();

            Instance = null;
        }

        /// <summary>
        /// 關閉所有步驟
        /// </summary>
        public void CloseAllTutorial()
        {
            // Hides panels only; the stage counter is left as it is.
            for (int l_i = 0; l_i < m_TutorialStep.Length; l_i++)
            {
                m_TutorialStep[l_i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 下一個步驟
        /// </summary>
        public void NextStep()
        {
            // There is no upper bound: a stage past the array's end leaves every panel hidden.
            m_tutorialStage++;
            ShowTutorialStep();
        }

        /// <summary>
        /// 跳過某個步驟
        /// </summary>
        /// <param name="_step"></param>
        public void GoToStep(int _step)
        {
            m_tutorialStage = _step;
            ShowTutorialStep();
        }

        /// <summary>
        /// 顯示該步驟
        /// </summary>
        private void ShowTutorialStep()
        {
            // ShowCheck runs before isClickShow is tested, so its side effects (clearing the lobby
            // tag, logging, saving flags) happen even when the step is forced.
            if (ShowCheck(m_tutorialStage) == true || isClickShow == true)
            {
                for (int l_i = 0; l_i < m_TutorialStep.Length; l_i++)
                {
                    if (l_i == m_tutorialStage)
                    {
                        m_TutorialStep[l_i].gameObject.SetActive(true);
                    }
                    else
                    {
                        m_TutorialStep[l_i].gameObject.SetActive(false);
                    }
                }

                isClickShow = false;
            }
            else
            {
                for (int l_i = 0; l_i < m_TutorialStep.Length; l_i++)
                {
                    m_TutorialStep[l_i].gameObject.SetActive(false);
                }

                // When a step is blocked, step 0 falls through to the free-pass tips: the
                // left-time tip at iLeftTimeRoomID + 7, the room tip at iFreePassRoomID + 1, or
                // the next-get tip at iLeftTimeRoomID + 10. With iLeftTimeRoomID = 0, or -1 (no
                // room), these are steps 7 and 10.
                if (m_tutorialStage == 0 && Local.GetInt(SaveType.FH_PK_FREE_PASS_SHOW_TIP) == 1)
                {
                    // Every redirect target is at least 1, and the redirect branches need stage 0,
                    // so the nested ShowTutorialStep call that GoToStep makes cannot redirect
                    // again.
                    if (iGetFreeTicketLeftTime > 0 || iLeftTimeRoomID >= 0)
                    {
                        GoToStep(Mathf.Max(iLeftTimeRoomID, 0) + 7);
                        return;
                    }
                }

                if (m_tutorialStage == 0 && iFreePassRoomID >= 0)
                {
                    GoToStep(iFreePassRoomID + 1);
                }
                else if (m_tutorialStage == 0 && iGetFreeTicketLeftTime > 0 && UserData.Instance.m_iVIPLv == 1 && Local.GetInt(SaveType.FH_PK_FREE_PASS_NEXT_GET_SHOW) != 1)
                {
                    GoToStep(Mathf.Max(iLeftTimeRoomID, 0) + 10);
                }
            }
        }

        /// <summary>
        ///  顯示條件
        /// </summary>
        /// <param name="_step"></param>
        private bool ShowCheck(int _step)
        {
            // With the server switch off, every step fails the check; only isClickShow can still
            // show one.
            if (UserData.Instance.m_bIsFHPKTutorialOpenFromServer == false)
            {
                return false;
            }
            else if (_step == 0)
            {
                if (FHPKTourCtrl.Instance.GetLobbyToPKLobbyTag() == false)
                {
                    return false;
                }

                // The lobby tag is consumed on the first check, so a second stage-0 check in the
                // same visit fails.
                FHPKTourCtrl.Instance.SetLobbyToPKLobbyTag(false);

                // A missing key shows the step; a saved 1 shows it, and any other saved value
                // hides it.
                if (Local.HasKey(SaveType.FH_PK_HOW_TO_PLAY_TUTORIAL_SHOW) == false)
                {
                    return true;
                }
                else
                {
                    bool isShow = (Local.GetInt(SaveType.FH_PK_HOW_TO_PLAY_TUTORIAL_SHOW) == 1) ? true : false;

                    return isShow;
                }
            }
            else if (_step == 1 || _step == 2 || _step == 3)
            {
                if (Local.HasKey(SaveType.FH_PK_FREE_PASS_LOBBY_TUTORIAL_SHOW) == false)
                {
                    // Until a choice has been saved, the free-pass lobby steps need a free-pass
                    // room.
                    if (iFreePassRoomID < 0)
                    {
                        return false;
                    }

                    return true;
                }
                else
                {
                    bool isShow = (Local.GetInt(SaveType.FH_PK_FREE_PASS_LOBBY_TUTORIAL_SHOW) == 1) ? true : false;

                    return isShow;
                }
            }
            else if (_step == 4)
            {
                if (Local.HasKey(SaveType.FH_PK_FREE_PASS_LOBBY_TUTORIAL_SHOW) == false)
                {
                    if (iFreePassRoomID < 0)
                    {
                        return false;
                    }

                    return true;
                }
                else
                {
                    bool isShow = (Local.GetInt(SaveType.FH_PK_FREE_PASS_LOBBY_TUTORIAL_SHOW) == 1) ? true : false;

                    return isShow;
                }
            }
            else if (_step == 5 || _step == 6)
            {
                if (Local.HasKey(SaveType.FH_PK_BATTLE_TUTORIAL_SHOW) == false)
                {
                    return true;
                }
                else
                {
                    bool isShow = (Local.GetInt(SaveType.FH_PK_BATTLE_TUTORIAL_SHOW) == 1) ? true : false;

                    return isShow;
                }
            }
            else if (_step == 7 || _step == 8 || _step == 9)
            {
                // Tips need the flag saved as 1; a missing key hides them.
                if (Local.HasKey(SaveType.FH_PK_FREE_PASS_SHOW_TIP) == false)
                {
                    return false;
                }

                bool isShow = (Local.GetInt(SaveType.FH_PK_FREE_PASS_SHOW_TIP) == 1) ? true : false;

                // Logs the finished event on every check of these steps, whether they show or not.
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.PK_TUTORIAL_FINISHED);

                return isShow;
            }
            else if (_step == 10 || _step == 11 || _step == 12)
            {
                // Marks the next-get tip as seen as soon as it is checked, before it is known
                // whether it shows.
                Local.SetInt(SaveType.FH_PK_FREE_PASS_NEXT_GET_SHOW, 1);

                if (Instance.dFinalDate < 0)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// 關閉該步驟
        /// </summary>
        /// <param name="_retData"></param>
        public void CloseTutorialStep(JSON _retData)
        {
            if (m_tutorialStage == 0)
            {
                // Only the how-to-play panel writes IsShowNextTime, so closing stage 0 saves 1 to
                // keep showing it or 0 to hide it next time.
                bool isShowNextTime = _retData.ToBoolean("IsShowNextTime");
                int isShowNextTimeNumber = isShowNextTime ? 1 : 0;

                Local.SetInt(SaveType.FH_PK_HOW_TO_PLAY_TUTORIAL_SHOW, isShowNextTimeNumber);

                if (Local.HasKey(SaveType.FH_PK_FREE_PASS_SHOW_TIP) && Local.GetInt(SaveType.FH_PK_FREE_PASS_SHOW_TIP) == 1)
                {
                    if (iGetFreeTicketLeftTime > 0 || iLeftTimeRoomID >= 0)
                    {
                        GoToStep(Mathf.Max(iLeftTimeRoomID, 0) + 7);
                        return;
                    }
                }

                // Unlike ShowTutorialStep, this path skips the VIP-level and next-get checks.
                if (iFreePassRoomID >= 0)
                {
                    GoToStep(iFreePassRoomID + 1);
                }
                else if (iGetFreeTicketLeftTime > 0)
                {
                    GoToStep(Mathf.Max(iLeftTimeRoomID, 0) + 10);
                }
            }
            else if (m_tutorialStage == 5)
            {
                // Closing stage 5 moves straight to stage 6.
                NextStep();
            }
            else if (m_tutorialStage == 6)
            {
                // Closing stage 6 turns the battle tutorial off for later visits; other stages
                // save nothing here.
                Local.SetInt(SaveType.FH_PK_BATTLE_TUTORIAL_SHOW, 0);
            }
        }

        /// <summary>
        /// 中途關閉步驟
        /// </summary>
        public void AbortTutorialStep()
        {
            CloseAllTutorial();
        }

        /// <summary>
        /// 完成步驟
        /// </summary>
        public void FinishFreePassTutorial()
        {
            // Saving 0 stops the free-pass lobby steps 1 to 4 from passing ShowCheck from now on.
            Local.SetInt(SaveType.FH_PK_FREE_PASS_LOBBY_TUTORIAL_SHOW, 0);
        }
    }
}
