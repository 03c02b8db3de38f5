/*
 * Runs the PK tutorial as a set of panels, where the panel at array index n is the step whose
 * PK_TUTORIAL_STEP value is n. NextStep and GoToStep set the stage and call ShowTutorialStep. That
 * method asks ShowCheck whether the stage may appear, based on the server switch and saved Local
 * flags; if not, it hides every panel and may redirect to a free-pass step. Each panel's close
 * raises PKTutorialStep's static event, which CloseTutorialStep handles to save the player's
 * choice and pick what follows. Start subscribes to that event and OnDestroy unsubscribes.
 */
using UnityEngine;

namespace PKTournament
{
	public class PKTutorialCtrl : MonoBehaviour
    {
        /// <summary>
        /// Element order must match PK_TUTORIAL_STEP, since the stage number is used directly as
        /// the index.
        /// </summary>
        public PKTutorialStep[] m_TutorialStep;

        /// <summary>
        /// Added to a STEP1 value to choose one of the countdown tip panels; -1 means no room and
        /// is clamped to 0 where it is used.
        /// </summary>
        [HideInInspector]
        public int iLeftTimeRoomID = -1;
        [HideInInspector]
        public int iGetFreeTicketInterval = -1;//單位:秒
        /// <summary>
        /// A value above 0 is what allows the redirects to the free-pass countdown and next-get
        /// steps.
        /// </summary>
        [HideInInspector]
        public int iGetFreeTicketLeftTime = -1;//單位:秒
        /// <summary>
        /// When it is 0 or more, the room tip shown is PK_FREE_PASS_ROOM_TIP plus this value, so 2
        /// selects the panel two places after it; -1 disables that redirect.
        /// </summary>
        [HideInInspector]
        public int iFreePassRoomID;
        [HideInInspector]
        public int iFreePassMaxLimit = -1; //免費門票集滿上限
        /// <summary>
        /// ShowCheck refuses the NEXT_GET steps while this is negative, and the free-pass tip reads
        /// it as Unix epoch seconds.
        /// </summary>
        [HideInInspector]
        public double dFinalDate = -1; // 門票到期日

        [SerializeField]
        private UILabel m_T5TextLabel;
        [HideInInspector]
        public int iSpinTime;

        private UIPanel m_UIPanel;
        /// <summary>
        /// The step currently requested, which is also the index into m_TutorialStep.
        /// </summary>
        private int m_tutorialStage;
        /// <summary>
        /// When true, ShowTutorialStep shows the stage even if ShowCheck refuses it, then clears
        /// the flag. Free-pass tips also read it to skip their minimum display time.
        /// </summary>
        public bool isClickShow = false;

        public static PKTutorialCtrl Instance = null;
        /// <summary>
        /// 註冊deleagte事件
        /// </summary>
        void RegisterDelegateEvent()
        {
            PKTutorialStep.OnCloseTutorialEvent += CloseTutorialStep;

        }
        /// <summary>
        /// 註銷 static delegate 事件如scene change 時清除  
        /// </summary>
        void UnRegisterStaticDelegateEvent()
        {
            PKTutorialStep.OnCloseTutorialEvent -= CloseTutorialStep;

        }

        void Start()
        {
            RegisterDelegateEvent();
            Instance = this;
            m_UIPanel = this.gameObject.GetComponent<UIPanel>();

            // All panels start hidden at stage 0, and nothing appears until NextStep or GoToStep
            // is called.
            CloseAllTutorial();
            m_tutorialStage = 0;

            // Resets both room IDs to -1, so the room-tip redirect stays off until other code
            // supplies a room.
            iFreePassRoomID = -1;
            iLeftTimeRoomID = -1;
            iSpinTime = 30;
        }
        void Update()
        {

        }


        void OnDestroy()
        {
            UnRegisterStaticDelegateEvent();
            Instance = null;
        }
        #region external
        /// <summary>
        /// Only deactivates the panels; the stage number is kept, so NextStep continues from it.
        /// </summary>
        public void CloseAllTutorial()
        {
            for (int i = 0; i < m_TutorialStep.Length; i++)
            {
                m_TutorialStep[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Moves to the next enum value, so steps meant to run in sequence must be adjacent in both
        /// PK_TUTORIAL_STEP and the array.
        /// </summary>
        public void NextStep()
        {
            m_tutorialStage++;
            ShowTutorialStep();
        }
        /// <summary>
        /// go to external request step 
        /// </summary>
        /// <param name="_step"></param>
        public void GoToStep(int _step)
        {
            // There is no range check: an out-of-range step hides every panel, because no index
            // matches and ShowCheck refuses unknown steps.
            m_tutorialStage = _step;
            ShowTutorialStep();
        }
        /// <summary>
        /// 去檢查需不需要開啟新手導引  
        /// </summary>
        void ShowTutorialStep()
        {
            // If the stage is refused and not forced by a click, hide everything. From HOW_TO_PLAY
            // it may then jump to a free-pass step; GoToStep re-enters this method, so the return
            // after each redirect ends the outer call.
            if (!ShowCheck(m_tutorialStage) && !isClickShow)
            {

                for (int i = 0; i < m_TutorialStep.Length; i++)
                {
                    m_TutorialStep[i].gameObject.SetActive(false);
                }

                if (m_tutorialStage == (int)PK_TUTORIAL_STEP.PK_HOW_TO_PLAY) // 要播放練習戰  又能免費玩 要播放 免費玩倒數時間
                {
                    // The countdown tip group comes first when there is time left or a room ID,
                    // and the saved show-tip flag is 1.
                    if ((iGetFreeTicketLeftTime > 0 || iLeftTimeRoomID >= 0)  
                        && Local.GetInt(SaveType.PK_FREE_PASS_SHOW_TIP) == 1)
                    {
                        // With iLeftTimeRoomID 0 this is STEP1, 1 is STEP2, 2 is STEP3. With -1 it
                        // also uses STEP1.
                        GoToStep(Mathf.Max(iLeftTimeRoomID, 0) + (int)PK_TUTORIAL_STEP.PK_FREE_PASS_SHOW_TIP_STEP1);
                        return;
                    }
                }

                if (m_tutorialStage == (int)PK_TUTORIAL_STEP.PK_HOW_TO_PLAY &&
                    iFreePassRoomID >= 0) //玩票池 插 免費玩
                {
                    GoToStep(iFreePassRoomID + (int)PK_TUTORIAL_STEP.PK_FREE_PASS_ROOM_TIP);
                }
                else if (m_tutorialStage == (int)PK_TUTORIAL_STEP.PK_HOW_TO_PLAY &&
                    iGetFreeTicketLeftTime > 0 && UserData.Instance.m_iVIPLv == 1 &&
                    Local.GetInt(SaveType.PK_FREE_PASS_NEXT_GET_SHOW) != 1) //練習池 插 免費玩 倒數
                {
                    // This applies only at VIP level 1 and while the next-get flag is not 1.
                    // ShowCheck sets that flag for this group, so this branch redirects here only
                    // once.
                    GoToStep(Mathf.Max(iLeftTimeRoomID, 0) + (int)PK_TUTORIAL_STEP.PK_FREE_PASS_NEXT_GET_STEP1);
                }
                return;
            }

            // Allowed: activate only the panel whose index equals the stage.
            for (int i = 0; i < m_TutorialStep.Length; i++)
            {

                if (i == m_tutorialStage)
                {
                    
                    m_TutorialStep[i].gameObject.SetActive(true);
                }
                else
                {
                    m_TutorialStep[i].gameObject.SetActive(false);
                }
            }

            // Uses up the one-time override, so the next request is checked normally.
            isClickShow = false;
        }

        /// <summary>
        /// Some branches also write state (they clear the lobby tag, mark next-get as shown, or log
        /// an event), so each call has side effects.
        /// </summary>
        bool ShowCheck(int _step)
        {
            
           

             // With the server switch off, every step is refused unless isClickShow forces it.
             if (!UserData.Instance.m_bIsPKTutorialOpenFromServer)
              {
              
                return false;
              }
              

            if (_step == (int)PK_TUTORIAL_STEP.PK_HOW_TO_PLAY)
            {
                // HOW_TO_PLAY is shown only when arriving from the main lobby, and the tag is
                // cleared at once, so this check uses it up.
                if(!PKTourCtrl.Instance.GetLobbyToPKLobbyTag())
                {

                    return false;
                }
                PKTourCtrl.Instance.SetLobbyToPKLobbyTag(false);

                // A missing key counts as show. A stored 1 comes from CloseTutorialStep when
                // IsShowNextTime was true; a stored 0 falls through to the final false.
                if (!Local.HasKey(SaveType.PK_HOW_TO_PLAY_TUTORIAL_SHOW))
                {
                  
                    return true;
                }
                if (Local.GetInt(SaveType.PK_HOW_TO_PLAY_TUTORIAL_SHOW) == 1)
                {
                 
                    return true;
                }
            }
            else if (_step == (int)PK_TUTORIAL_STEP.PK_FREE_PASS_ROOM_TIP ||
                _step == (int)PK_TUTORIAL_STEP.PK_FREE_PASS_JOIN_TIP ||
                _step == (int)PK_TUTORIAL_STEP.PK_FREE_PASS_LEFT_TIME)
            {
                // With no saved key, the step shows only if a free-pass room exists.
                // FinishFreePassTutorial stores 0, which keeps these steps hidden from then on.
                if (!Local.HasKey(SaveType.PK_FREE_PASS_LOBBY_TUTORIAL_SHOW))
                {
                    //玩票池插免費玩 提示
                    if (iFreePassRoomID < 0)//沒有票池
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    if (Local.GetInt(SaveType.PK_FREE_PASS_LOBBY_TUTORIAL_SHOW) == 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }


            }
            else if (_step == (int)PK_TUTORIAL_STEP.PK_FREE_PASS_NEXT_GET)
            {
                // Follows the same rule as the room-tip group above and reads the same saved flag.
                if (!Local.HasKey(SaveType.PK_FREE_PASS_LOBBY_TUTORIAL_SHOW))
                {
                    //玩票池插免費玩 提示
                    if (iFreePassRoomID < 0)//沒有票池
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    if (Local.GetInt(SaveType.PK_FREE_PASS_LOBBY_TUTORIAL_SHOW) == 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }


            }
            else if (_step == (int)PK_TUTORIAL_STEP.PK_BATTLE_SPIN || _step == (int)PK_TUTORIAL_STEP.PK_BATTLE_ARROW)
            {
                // Battle steps keep showing until closing PK_BATTLE_ARROW stores 0.
                if (!Local.HasKey(SaveType.PK_BATTLE_TUTORIAL_SHOW))
                {
                    return true;
                }
                else
                {
                    if (Local.GetInt(SaveType.PK_BATTLE_TUTORIAL_SHOW) == 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else if (_step == (int)PK_TUTORIAL_STEP.PK_FREE_PASS_SHOW_TIP_STEP1 || _step == (int)PK_TUTORIAL_STEP.PK_FREE_PASS_SHOW_TIP_STEP2 ||
                     _step == (int)PK_TUTORIAL_STEP.PK_FREE_PASS_SHOW_TIP_STEP3)
            {
                // Unlike the other groups, a missing key here means hide. Either stored value logs
                // PK_TUTORIAL_FINISHED.
                if (!Local.HasKey(SaveType.PK_FREE_PASS_SHOW_TIP))
                {
                    return false;
                }
                else
                {
                    if (Local.GetInt(SaveType.PK_FREE_PASS_SHOW_TIP) == 1)
                    {
                        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.PK_TUTORIAL_FINISHED);

                        return true;
                    }
                    else
                    {
                        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.PK_TUTORIAL_FINISHED);

                        return false;
                    }
                }

            }
            else if (_step == (int)PK_TUTORIAL_STEP.PK_FREE_PASS_NEXT_GET_STEP1 ||
                     _step == (int)PK_TUTORIAL_STEP.PK_FREE_PASS_NEXT_GET_STEP2 ||
                     _step == (int)PK_TUTORIAL_STEP.PK_FREE_PASS_NEXT_GET_STEP3)
            {
                // Marks next-get as seen on every check, before the expiry test; only a
                // non-negative dFinalDate lets the step show.
                Local.SetInt(SaveType.PK_FREE_PASS_NEXT_GET_SHOW, 1);

                if (Instance.dFinalDate < 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }


            }
            // Any other step number, including out-of-range ones, is refused.
            return false;
        }

        /// <summary>
        /// The stage still holds the step that just closed, so the follow-up is chosen from it.
        /// Only the HOW_TO_PLAY branch reads _retData.
        /// </summary>
        public void CloseTutorialStep(JSON _retData)
        {

            if (m_tutorialStage == (int)PK_TUTORIAL_STEP.PK_HOW_TO_PLAY)
            {
                bool IsShowNextTime = _retData.ToBoolean("IsShowNextTime");
                int iCount = IsShowNextTime ? 1 : 0;
                // Stores 1 for show again or 0 for hide, which ShowCheck reads back for
                // HOW_TO_PLAY.
                Local.SetInt(SaveType.PK_HOW_TO_PLAY_TUTORIAL_SHOW, iCount);


                // Redirects in the same order as ShowTutorialStep (countdown tips, then room tip,
                // then next-get), but without the VIP and already-shown checks.
                if (Local.HasKey(SaveType.PK_FREE_PASS_SHOW_TIP) &&
                    Local.GetInt(SaveType.PK_FREE_PASS_SHOW_TIP) == 1)
                {
                	if(iGetFreeTicketLeftTime > 0 || iLeftTimeRoomID >= 0){
                		GoToStep(Mathf.Max(iLeftTimeRoomID, 0) + (int)PK_TUTORIAL_STEP.PK_FREE_PASS_SHOW_TIP_STEP1);
                		return;
					}
                }

                if (iFreePassRoomID >= 0)
                {
                    GoToStep(iFreePassRoomID + (int)PK_TUTORIAL_STEP.PK_FREE_PASS_ROOM_TIP);
                }
                else if (iGetFreeTicketLeftTime > 0)
                {
                    GoToStep(Mathf.Max(iLeftTimeRoomID, 0) + (int)PK_TUTORIAL_STEP.PK_FREE_PASS_NEXT_GET_STEP1);
                }


            }
            else if (m_tutorialStage == (int)PK_TUTORIAL_STEP.PK_BATTLE_SPIN)
            {

                // Closing the spin step chains directly into the next step number.
                NextStep();


            }
            else if (m_tutorialStage == (int)PK_TUTORIAL_STEP.PK_BATTLE_ARROW)
            {


                // Storing 0 makes ShowCheck refuse both battle steps from now on; the stage is not
                // advanced.
                Local.SetInt(SaveType.PK_BATTLE_TUTORIAL_SHOW, 0);


            }

        }

        /// <summary>
        /// Hides the panels without storing any choice or changing the stage.
        /// </summary>
        public void AbortTutorialStep()
        {

            CloseAllTutorial();

        }
        /// <summary>
        /// Storing 0 makes ShowCheck refuse the room-tip and next-get groups.
        /// </summary>
        public void FinishFreePassTutorial()
        {
            Local.SetInt(SaveType.PK_FREE_PASS_LOBBY_TUTORIAL_SHOW, 0);
        }
        #endregion
    }
}
