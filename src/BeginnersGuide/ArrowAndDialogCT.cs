/*
 * Runs one tutorial step that dims the screen, points arrows at a UI element and shows a dialog,
 * then removes all of them when the step finishes. DoAction looks up the focus object by name in
 * the guide controller's dictionary and retries every half second, up to ten times, while it is
 * missing. Once it is found, the step builds the block, then the arrows, then the dialog, and each
 * takes a rising panel depth from m_iDepth. StartBlock also starts an idle timer. If the step has
 * not finished when that timer fires, the step finishes itself and either jumps to
 * m_ExceedIdleNextStep or ends the guide. DoFinish destroys what was created, unfocuses the
 * target, stops the timer and logs a completion event.
 */
using UnityEngine;
using System.Collections;
using System;

namespace BeginnersGuide
{
    [CreateAssetMenu(menuName = "Beginner's Guide/Step/[ET] Arrow and Dialog")]
    public class ArrowAndDialogCT : IBGuideStepConditionTransit
    {
        /// <summary>
        /// Number of extra DoAction attempts allowed while the focus object is missing; with the
        /// 0.5 s wait in FoundFocusWaitToRetry, the step gives up after about five seconds.
        /// </summary>
        private static int FOCUS_OBJECT_FOUND_RETRY_UPPER_LIMIT = 10;

        /// <summary>
        /// Designer-set placement for one arrow: Posistion is an offset from the focus object's
        /// local position when IsFollowFocusObject is set, and otherwise a local position under the
        /// MessageRoot object; RotationDegree becomes the arrow's Z euler angle.
        /// </summary>
        [Serializable]
        public class Arrow
        {
            public Vector3 Posistion;
            public float RotationDegree;
            public bool IsFollowFocusObject;
        }

        /// <summary>
        /// Key into BeginnersGuideController.MonoRef.m_FocusObjDic; an empty value means the step
        /// has no focus target and draws its overlay from a fixed depth of 4000.
        /// </summary>
        public string m_FocusObjectName = string.Empty;
        public System.Collections.Generic.List<Arrow> m_ArrowInfo = new System.Collections.Generic.List<Arrow>();
        public string m_DialogName = string.Empty;

        /// <summary>
        /// The next state while exceeding idle time after this action starts.
        /// If there's no ExceedIdleNextStep (=> null), terminate.
        /// </summary>
        public IBGuideStep m_ExceedIdleNextStep;
        /// <summary>
        /// Seconds after StartBlock before StopBlockingWhenExceedIdle finishes the step on its own.
        /// </summary>
        public float m_fExceedIdleTime = 10.0f;

        /// <summary>
        /// Running panel depth, seeded from the focus panel or set to 4000: the block goes one
        /// below it, and each arrow and then the dialog take the next value up.
        /// </summary>
        private int m_iDepth = 0;

        private BGuideFocusObj m_focusObj = null;

        private Transform m_BlackBlockTrans = null;
        /// <summary>
        /// Holds only the last arrow created; the full set is in m_ArrowTransList.
        /// </summary>
        private Transform m_ArrowTrans = null;
        private System.Collections.Generic.List<Transform> m_ArrowTransList = new System.Collections.Generic.List<Transform>();
        private Transform m_DialogTrans = null;

        /// <summary>
        /// Reset only in OnEnable, so it counts attempts across every DoAction call on this asset.
        /// </summary>
        private int m_FocusObjFoundRetry = 0;
        /// <summary>
        /// Set by DoFinish and by the give-up path; the idle coroutine checks it so that a step
        /// already finished is not finished again.
        /// </summary>
        private bool b_bIsFinish = false;
        private Coroutine BlockingExceedCo = null;

        // Log Event對應到各個step
        private string[] m_strRecordStepName
        {
            // Builds a new array on each access; a step name's index in it fixes that step's pair
            // of log event IDs.
            get
            {
                return new string[]{
                    "StepSB-ReceiveBonus",//0
                    "StepLI-OceanKing2",//1
                    "StepLI-GemCenter",//2
                    "StepLI-TournamentCenter",//3
                    "StepMI-SelectMachine",//4
                    "StepMI-SelectBet",//5
                    "StepMI-PlayButton",//6
                    "StepMI-BigWinAndRecieveMission",//7
                    "StepMI-DailyMissionReward",//8
                    "StepMI-CloseDailyMission",//9
                };
            }
        }

        // 記錄Log EventID起始值
        private int m_iLogEventStart = 549;

        /// <summary>
        /// Returns twice the step's index, or -1 when the name is not listed; for example,
        /// StepLI-GemCenter at index 2 gives 4, so with the base of 549 its start event is 553 and
        /// its finish event is 554.
        /// </summary>
        private int GetLogEventStartID(string strStepName)
        {
            int iEventID = -1;
            for (int i = 0; i < m_strRecordStepName.Length; i++)
            {
                if (m_strRecordStepName[i] == strStepName)
                {
                    iEventID = 2 * i;
                    break;
                }
                else
                {
                    continue;
                }
            }
            return iEventID;
        }

        /// <summary>
        /// Logs the start event (base + 2 × index); a step not in the list logs nothing.
        /// </summary>
        private void SendLog(string strStepName)
        {
            int iEventID = GetLogEventStartID(strStepName);

            if (iEventID == -1)
            {
                return;
            }
            else
            {
                LogCtrl.Instance.LogPlayerEvent((LogCtrl.EVENT_ID)(m_iLogEventStart + iEventID));
            }
        }

        /// <summary>
        /// Logs the finish event, which is the ID one above the same step's start event.
        /// </summary>
        private void SendDoLog(string strStepName)
        {
            int iEventID = GetLogEventStartID(strStepName);

            if (iEventID == -1)
            {
                return;
            }
            else
            {
                LogCtrl.Instance.LogPlayerEvent((LogCtrl.EVENT_ID)(m_iLogEventStart + iEventID + 1));
            }
        }

        void OnEnable()
        {
            m_FocusObjFoundRetry = 0;
            b_bIsFinish = false;
        }

        protected override ActionReturnCode DoAction()
        {
            ActionReturnCode faultCode = ActionReturnCode.NONE;
            b_bIsFinish = false;

            if (m_FocusObjectName != string.Empty)
            {
                if (IsFocusObjectExist() == false)
                {
                    // child layers are not loaded in time ex:padding slot summoning(SDK setting)--> focus later
                    if (m_FocusObjFoundRetry < FOCUS_OBJECT_FOUND_RETRY_UPPER_LIMIT)
                    {
                        m_FocusObjFoundRetry++;
                        // Returns NONE for now; FoundFocusWaitToRetry calls DoAction again after
                        // half a second, and this repeats until the object appears or the limit is
                        // reached.
                        Ark.ArkUtility.StartAsync(FoundFocusWaitToRetry());
                    }
                    else
                    {
                        // Giving up: the step is marked finished and the idle timer is stopped
                        // before the controller terminates, so the timer cannot later finish the
                        // step or jump away from a terminated guide.
                        faultCode = ActionReturnCode.FOCUS_OBJECT_NOT_FOUND_AND_RETRY;

                        // 確保導新手引導遮罩一定擋在最外層 - 不然有機會導了看不到
                        m_iDepth = 4000;

                        b_bIsFinish = true;

                        if (BlockingExceedCo != null)
                        {
                            Ark.ArkUtility.StopAsyncByCoroutine(BlockingExceedCo);
                            BlockingExceedCo = null;
                        }
                        m_CollectionController.Terminate();
                    }
                }
                else
                {
                    // The start event is logged only when a focus object was found, not on the
                    // no-focus path.
                    SendLog(m_Name);

                    if (m_focusObj != null)
                    {
                        // For Machine Tutorial
                        CanvasRenderer canvasRend = m_focusObj.GetComponent<CanvasRenderer>();
                        // A CanvasRenderer marks a UGUI target; only the PlayButton step of the
                        // MachineIntro guide draws the reshaped block and arrows there, and any
                        // other UGUI step shows just the dialog.
                        if (canvasRend != null)  // MachineIntro State
                        {
                            if (m_CollectionController.m_sName == "MachineIntro" && this.name == "StepMI-PlayButton")
                            {
                                this.StartBlock();
                                // Must follow StartBlock, because it moves and scales the
                                // m_BlackBlockTrans that StartBlock creates.
                                this.ModifyBlockByUGUIForMachineTutorial();
                                this.StartArrows();
                            }
                        }
                        else
                        {
                            // NGUI path: the focus object must carry a UIPanel, whose depth seeds
                            // m_iDepth; for example, a depth of 50 puts the block at 49, two
                            // arrows at 51 and 52, and an added dialog panel at 53.
                            m_focusObj.FocusObj(4010);
                            m_iDepth = m_focusObj.GetComponent<UIPanel>().depth;

                            StartBlock();
                            StartArrows();
                        }
                    }

                    StartDialog();
                }
            }
            else
            {
                // With no focus target, the block sits at 3999 and the arrows and dialog start
                // from 4001.
                m_iDepth = 4000;

                StartBlock();
                StartArrows();
                StartDialog();
            }

            return faultCode;
        }

        /// <summary>
        /// Undoes DoAction and logs the finish event; the arrow list is cleared so the next run
        /// starts empty.
        /// </summary>
        protected override void DoFinish()
        {
            SendDoLog(m_Name);

            if (m_BlackBlockTrans != null)
            {
                GameObject.Destroy(m_BlackBlockTrans.gameObject);
            }

            if (m_ArrowTrans != null)
            {
                GameObject.Destroy(m_ArrowTrans.gameObject);
            }

            for (int i = 0; i < m_ArrowTransList.Count; ++i)
            {
                // m_ArrowTrans is also in this list and has already been destroyed above, so it is
                // skipped here.
                if (m_ArrowTransList[i] != null && m_ArrowTransList[i] != m_ArrowTrans)
                {
                    GameObject.Destroy(m_ArrowTransList[i].gameObject);
                }
            }
            m_ArrowTransList.Clear();

            if (m_DialogTrans != null)
            {
                GameObject.Destroy(m_DialogTrans.gameObject);
            }

            if (m_focusObj != null)
            {
                m_focusObj.UnFocusObj();
            }

            b_bIsFinish = true;

            if (BlockingExceedCo != null)
            {
                Ark.ArkUtility.StopAsyncByCoroutine(BlockingExceedCo);
                BlockingExceedCo = null;
            }
        }

        private IEnumerator FoundFocusWaitToRetry()
        {
            yield return new WaitForSeconds(0.5f);
            DoAction();
            yield break;
        }

        private bool IsFocusObjectExist()
        {
            // TryGetValue also stores the result in m_focusObj for StartArrows and DoFinish; a key
            // whose value is null counts as missing.
            bool bFind = BeginnersGuideController.MonoRef.m_FocusObjDic.TryGetValue(m_FocusObjectName, out m_focusObj);

            if (!bFind || m_focusObj == null)
            {
                Debug.Log("[Beginner's Guide] State : Focus Object \"" + m_FocusObjectName + "\" does not found.", Debug.PrintLevel.all);
                return false;
            }
            else
            {
                return true;
            }   
        }

        /// <summary>
        /// Reactivates an existing block; otherwise it instantiates BlackScreenBlock under the
        /// MessageRoot-tagged object with a 75% alpha tint, and creates nothing if either the
        /// prefab or the root is missing.
        /// </summary>
        private void StartBlock()
        {
            if (m_BlackBlockTrans != null)
            {
                m_BlackBlockTrans.gameObject.SetActive(true);
            }
            else
            {
                var tempBlackBlockPrefab = Resources.Load("BlackScreenBlock");

                GameObject go_Nitification = GameObject.FindWithTag("MessageRoot");

                if (tempBlackBlockPrefab != null && go_Nitification != null)
                {
                    m_BlackBlockTrans = (GameObject.Instantiate(tempBlackBlockPrefab, go_Nitification.transform) as GameObject).transform;
                    m_BlackBlockTrans.localPosition = Vector3.zero;
                    m_BlackBlockTrans.localScale = Vector3.one;
                    m_BlackBlockTrans.GetComponent<UIPanel>().depth = m_iDepth - 1;
                    m_BlackBlockTrans.GetComponentInChildren<UISprite>().color = new Color(1f, 1f, 1f, 0.75f);
                }

            }

            // The idle timer restarts on every call, so each call to StartBlock resets the time
            // left before the step finishes itself.
            if (BlockingExceedCo != null)
            {
                Ark.ArkUtility.StopAsyncByCoroutine(BlockingExceedCo);
                BlockingExceedCo = null;
            }

            BlockingExceedCo = Ark.ArkUtility.StartAsyncAndReturn(StopBlockingWhenExceedIdle());
        }

        /// <summary>
        /// Reshapes the block into a horizontal band for the machine tutorial: Y scale 0.39 on
        /// pad-scaled screens and 0.325 otherwise.
        /// </summary>
        private void ModifyBlockByUGUIForMachineTutorial()
        {
            m_BlackBlockTrans.localPosition = new Vector3(0f, 15.8f, 0f);

            if (BaseFunc.IsPadScale == true)
            {
                m_BlackBlockTrans.localScale = new Vector3(1f, 0.39f, 1f);
            }
            else
            {
                m_BlackBlockTrans.localScale = new Vector3(1f, 0.325f, 1f);
            }
        }


        /// <summary>
        /// After m_fExceedIdleTime seconds, an unfinished step finishes itself and either jumps by
        /// name to m_ExceedIdleNextStep or terminates the guide when none is set.
        /// </summary>
        private IEnumerator StopBlockingWhenExceedIdle()
        {
            yield return new WaitForSeconds(m_fExceedIdleTime);
            if (b_bIsFinish == false)  // 還沒結束就超時才做
            {
                this.DoFinish();

                if (m_ExceedIdleNextStep != null)
                {
                    m_CollectionController.JumpToState(m_ExceedIdleNextStep.m_Name);
                }
                else
                {
                    m_CollectionController.Terminate();
                }
            }
            yield break;
        }

        /// <summary>
        /// Instantiates one ArrowPanel per m_ArrowInfo entry; for a following arrow, a focus
        /// localPosition of (100,0,0) plus a Posistion of (0,80,0) gives (100,80,0).
        /// </summary>
        private void StartArrows()
        {
            for (int i = 0; i < m_ArrowInfo.Count; ++i)
            {
                Arrow tempArrow = m_ArrowInfo[i];
                var tempArrowPrefab = Resources.Load("ArrowPanel");

                GameObject go_Nitification = GameObject.FindWithTag("MessageRoot");

                if (tempArrowPrefab != null && go_Nitification != null)
                {
                    m_ArrowTrans = (GameObject.Instantiate(tempArrowPrefab, go_Nitification.transform) as GameObject).transform;
                    m_ArrowTransList.Add(m_ArrowTrans);

                    m_ArrowTrans.localPosition = tempArrow.IsFollowFocusObject ? (m_focusObj.transform.localPosition + tempArrow.Posistion) : tempArrow.Posistion;
                    m_ArrowTrans.localScale = Vector3.one;

                    ++m_iDepth;
                    m_ArrowTrans.GetComponent<UIPanel>().depth = m_iDepth;
                    // eulerAngles sets world rotation, so the arrow's angle does not depend on the
                    // parent's rotation.
                    m_ArrowTrans.eulerAngles = new Vector3(0f, 0f, tempArrow.RotationDegree);
                }
            }
        }

        /// <summary>
        /// Loads the prefab named m_DialogName from Resources and centres it under MessageRoot; if
        /// either the prefab or the root is missing, no dialog is shown.
        /// </summary>
        private void StartDialog()
        {
            var tempDlgPrefab = Resources.Load(m_DialogName);
            GameObject go_Nitification = GameObject.FindWithTag("MessageRoot");

            if (tempDlgPrefab != null && go_Nitification != null)
            {
                m_DialogTrans = (GameObject.Instantiate(tempDlgPrefab, go_Nitification.transform) as GameObject).transform;

                m_DialogTrans.localPosition = Vector3.zero;
                m_DialogTrans.localScale = Vector3.one;

                ++m_iDepth;

                // BeginnersGuide Tutorial Dialog的UIPanel可能不存在，一律補一個
                if (m_DialogTrans.gameObject.GetComponent<UIPanel>() == null)
                {
                    // Only an added panel receives m_iDepth; a dialog that already has a UIPanel
                    // keeps the depth set in its prefab.
                    UIPanel currentDialogUIPanel = m_DialogTrans.gameObject.AddComponent<UIPanel>();
                    currentDialogUIPanel.depth = m_iDepth;
                }

                if (m_DialogTrans.gameObject.GetComponent<BeginnersGuideDialogTextModify>() != null)
                {
                    // Passes the step's string_name array from m_data to the dialog's text script.
                    string[] lang1Text = m_data.ToArray<string>("string_name");
                    BeginnersGuideDialogTextModify modifyScript = m_DialogTrans.gameObject.GetComponent<BeginnersGuideDialogTextModify>();
                    modifyScript.SetText(lang1Text);
                }
            }
        }
    }
}
