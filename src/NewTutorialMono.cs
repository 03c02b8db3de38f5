/*
 * Runs two tutorial flows from one shared instance. The main flow picks the registered step whose
 * ID equals the name of the Step value at m_iNowStep, roots it, and on finish bumps the index and
 * roots the next match. The sub-tutorial is server-driven: SendCmdTutorial requests data,
 * TutorialCallback stores it and starts a coroutine that walks six fixed named sub-steps. For each
 * sub-step the coroutine highlights every registered step with that name and shows a black block,
 * a skip button and an arrow. StepCallback moves it on, and StopSubTutorial tears everything down.
 * Step components add and remove themselves through StepBaseAdd/StepBaseRemove.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewTutorialMono : MonoBehaviour {

    /// <summary>
    /// Value names must equal the m_Obj.m_ID of step components, because GetStep compares against
    /// the enum name; m_iNowStep 1 looks for the ID "ocean_king_2_root".
    /// </summary>
    public enum Step {
        special_bonus   = 0,
        ocean_king_2_root = 1,

    }

    /// <summary>
    /// Only the first instance to run Awake is stored; later instances leave it unchanged.
    /// </summary>
    static NewTutorialMono s_MonoRef = null;
    static public NewTutorialMono MonoRef {
        get {
            return s_MonoRef;
        }
    }

    public int m_iNowStep;
    NewTutorialStepBase m_NowStep;
    public List<NewTutorialStepBase> m_TutorialStepList;
    public TextAsset[] m_TutorialScripts;
    public List<TutorialDefine.TutorialData> m_TutorialDataList;
    NewTutorialStepBase[] m_NowSubSteps;
    Coroutine m_SubTutorialCoroutine;
    string m_strNowStepType;
    /// <summary>
    /// True from the moment the sub-tutorial coroutine sets the index to 0 until StopSubTutorial
    /// resets it to -1.
    /// </summary>
    public bool IsTutorialProcess {
        get {
            return (m_iNowSubStep != -1) ? true : false;
        }
    }

    [SerializeField] int m_iTutorialPanelDepth = 4000;

    /// <summary>
    /// -1 means no sub-tutorial is running; StepCallback ignores calls and the coroutine loop exits
    /// while it holds -1.
    /// </summary>
    int m_iNowSubStep = -1;
    /// <summary>
    /// Measures the time since a sub-step was last found and shown; the coroutine gives up after 5
    /// seconds without one.
    /// </summary>
    Timer m_TutorialTimer = new Timer();

    Transform m_BlackBlockTrans;
    Transform m_ArrowTrans;
    Transform m_SkipTrans;

    void Awake() {
        if (s_MonoRef == null) {
            s_MonoRef = this;
        }
    }

    /// <summary>
    /// Clears the shared reference whichever instance is destroyed.
    /// </summary>
    void OnDestroy() {
        s_MonoRef = null;
    }

    /// <summary>
    /// Does nothing without a current step. Otherwise it finishes that step (restoring its focus
    /// and firing its callback), advances the index and roots the next matching step, if any.
    /// </summary>
    void StepFinishAndNext(){
        if (m_NowStep != null) {
            m_NowStep.StepFinish();
            m_iNowStep++;
            m_NowStep = null;
            NextStep();
        }
    }

    void NextStep(){
        m_NowStep = GetStep();
        if (m_NowStep != null) {
            m_NowStep.Root();
        }
    }

    void StartTutorial(){
        m_NowStep = GetStep();
        if (m_NowStep != null) {
            m_NowStep.Root();
        }
    }

    /// <summary>
    /// Returns the first non-null registered step matching the current ID that meets its level
    /// limit and is not yet finished, or null. Since finished steps are skipped, a step can only be
    /// returned until its StepFinish runs.
    /// </summary>
    NewTutorialStepBase GetStep() {

        if (m_TutorialStepList == null || m_TutorialStepList.Count <= 0) {
            return null;
        }

        for (int i = 0; i < m_TutorialStepList.Count; i++) {
            if (m_TutorialStepList[i] != null) {
                // An index with no named Step value converts to its digits, for example "2", and
                // then only matches a step with that ID.
                if (m_TutorialStepList[i].m_Obj.m_ID == ((Step)m_iNowStep).ToString()
                    && m_TutorialStepList[i].CheckLVLimit && !m_TutorialStepList[i].CheckSetpFinish) {
                    return m_TutorialStepList[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Goes through MonoRef rather than this, so every step registers with the shared instance; the
    /// Contains check keeps each component in the list once.
    /// </summary>
    public void StepBaseAdd(NewTutorialStepBase _TutorialStepBase) {
        if (MonoRef != null && !MonoRef.m_TutorialStepList.Contains(_TutorialStepBase)) {
            MonoRef.m_TutorialStepList.Add(_TutorialStepBase);
        }
    }

    public void StepBaseRemove(NewTutorialStepBase _TutorialStepBase) {
        if (MonoRef != null && MonoRef.m_TutorialStepList.Contains(_TutorialStepBase)) {
            MonoRef.m_TutorialStepList.Remove(_TutorialStepBase);
        }
    }

    /// <summary>
    /// The reply arrives in TutorialCallback; earlier data is cleared first so a failed reply
    /// leaves no stale list.
    /// </summary>
    public void SendCmdTutorial() {
        if (m_TutorialDataList != null) {
            m_TutorialDataList.Clear();
        }

        NetCnct.Instance.SendCmd(CMD.TUTORIAL, null, TutorialCallback, CmdData.LEVEL.IGNORE_BUT_RETRY, 0f);
    }

    /// <summary>
    /// Every failure path here (non-success status, non-zero status id, missing or empty data) ends
    /// in StopSubTutorial, which also resets state and lets the lobby host resume its checks.
    /// </summary>
    public void TutorialCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData) {
        if (status != Ark.ArkClient.ResultStatus.SUCCESS) {
            StopSubTutorial();
            return;
        }

        JSON statusJson = arkData.ToJSON("status"); //取得status
        int statusID = 0;
        // statusID is assigned inside the condition; a reply without a status object counts as
        // success.
        if (statusJson != null && ((statusID = statusJson.ToInt("id")) != 0)) {
            StopSubTutorial();
            return;
        }

        JSON[] jsondatas = arkData.ToArray<JSON>("data");
        if (jsondatas == null || jsondatas.Length == 0) {
            StopSubTutorial();
            return;
        }

        m_TutorialDataList = new List<TutorialDefine.TutorialData>();

        for (int i = 0; i < jsondatas.Length; ++i) {
            m_TutorialDataList.Add(new TutorialDefine.TutorialData(jsondatas[i].ToString("type"), jsondatas[i].ToArray<JSON>("content")));
        }

        // Only the first entry's type drives the sub-tutorial. m_NowSubSteps is cleared so the
        // coroutine looks up its first named step, and any running coroutine is stopped before a
        // new one starts.
        if (m_TutorialDataList != null && m_TutorialDataList.Count > 0) {
            m_NowSubSteps = null;

            m_strNowStepType = m_TutorialDataList[0].TutorialName;

            if (m_SubTutorialCoroutine != null) {
                StopCoroutine(m_SubTutorialCoroutine);
            }

            m_SubTutorialCoroutine = StartCoroutine(SubTutorialCorutine());
        }
        else {
            StopSubTutorial();
        }
    }

    /// <summary>
    /// Linear search by type name; returns null when the list is missing, the name is empty or
    /// nothing matches.
    /// </summary>
    TutorialDefine.TutorialData GetTutorialData(string strType) {
        if (m_TutorialDataList != null && !string.IsNullOrEmpty(strType)) {
            for (int i = 0; i < m_TutorialDataList.Count; i++) {
                if (m_TutorialDataList[i].TutorialName == strType) {
                    return m_TutorialDataList[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Collects every registered step whose m_Name matches, so several components sharing a name
    /// are highlighted together; returns null rather than an empty array when there are none.
    /// </summary>
    NewTutorialStepBase[] GetStepByName(string strName) {

        if (m_TutorialStepList == null || m_TutorialStepList.Count <= 0) {
            return null;
        }

        List<NewTutorialStepBase> newList = new List<NewTutorialStepBase>();

        for (int i = 0; i < m_TutorialStepList.Count; i++) {
            if (m_TutorialStepList[i] != null) {
                if (m_TutorialStepList[i].m_Obj.m_Name == strName) {
                    newList.Add(m_TutorialStepList[i]);
                }
            }
        }

        if (newList != null && newList.Count > 0) {
            return newList.ToArray();
        }

        return null;
    }

    /// <summary>
    /// The four local arrays are parallel and all indexed by m_iNowSubStep, so an entry added to
    /// one needs a matching entry in each.
    /// </summary>
    IEnumerator SubTutorialCorutine() {

        string[] strSteps = {   "GOT_FREE_ITEM_MSG",
                                "ItemMsgBtn",
                                "UserSelfInfoBox",
                                "ProfileBagBtn",
                                "BagItem",
                                "ItemInfoMsgUseBtn"
                            };

        string[] strStepsAction = { "open_popup",
                                    "btn_click",
                                    "btn_click",
                                    "btn_click",
                                    "btn_click",
                                    "btn_click",
                                  };

        // A zero position makes SetArrow hide an existing arrow, used for the popup step that has
        // no button to point at.
        Vector3[] v3ArrowPos = {Vector3.zero,
                                new Vector3(-86, -300 , 0),
                                new Vector3(235, -110 , 0),
                                new Vector3(165, -65 , 0),
                                new Vector3(-345, 155 , 0),
                                new Vector3(315, -275 , 0)
                               };

        // Direction vectors are mapped to a z rotation in SetArrow: up 0, down 180, right -90.
        Vector3[] v3ArrowRotate = { Vector3.zero,
                                    Vector3.up,
                                    Vector3.down,
                                    Vector3.right,
                                    Vector3.right,
                                    Vector3.up
                                  };

        m_iNowSubStep = 0;

        int iTotalStep = strSteps.Length;

        m_TutorialTimer.Reset();

        TutorialDefine.TutorialData stepData = GetTutorialData(m_strNowStepType);

        while (m_iNowSubStep < iTotalStep && m_iNowSubStep != -1) {

            // The popup step opens only for the "using_bag" type, with the content array and
            // StepCallback passed on; the index advances on this same tick either way.
            if (m_iNowSubStep < strStepsAction.Length && strStepsAction[m_iNowSubStep] == "open_popup") {

                if (m_strNowStepType == "using_bag" && stepData != null) {
                    NewTutorialCtrl.Instance.PopupItemBagRewardMsg(stepData.m_jsonDataAry, StepCallback);
                }
                m_iNowSubStep++;
            }

            else if (m_NowSubSteps == null && m_iNowSubStep < strSteps.Length) {
                m_NowSubSteps = GetStepByName(strSteps[m_iNowSubStep]);

                if (m_NowSubSteps != null) {
                    StartBlock();
                    SetSkip();
                    for (int i = 0; i < m_NowSubSteps.Length; i++) {
                        m_NowSubSteps[i].SetCallback(StepCallback);
                        m_NowSubSteps[i].ForcusObj();
                    }
                    // The arrow's position and rotation come from the same index as the step name,
                    // e.g. index 1 "ItemMsgBtn" uses (-86, -300) pointing up.
                    SetArrow(v3ArrowPos[m_iNowSubStep], v3ArrowRotate[m_iNowSubStep]);
                    m_TutorialTimer.Reset();
                }
                else if (m_TutorialTimer.IsAbove(5f, true)){
                    StopSubTutorial();
                }
            }

            yield return new WaitForSeconds(0.5f);
        }

        // Normal completion of all six sub-steps goes through the same teardown as a failure or
        // skip.
        StopSubTutorial();
    }

    /// <summary>
    /// The name argument is not used. The callback restores the shown steps' focus and hides the
    /// arrow. Clearing m_NowSubSteps and advancing the index makes the coroutine fetch the next
    /// name on its next poll.
    /// </summary>
    void StepCallback(string strCallbackStepName) {

        if (m_iNowSubStep == -1) {
            return;
        }

        if (m_NowSubSteps != null) {
            for (int i = 0; i < m_NowSubSteps.Length; i++) {
                m_NowSubSteps[i].CancleForcusObj();
            }
        }

        SetArrowActive(false);

        m_NowSubSteps = null;
        m_iNowSubStep++;
    }

    /// <summary>
    /// The index is set to -1 first, so any callback arriving during teardown is ignored. The
    /// overlays are then destroyed and the coroutine stopped. The host for the current lobby state
    /// is told to resume its checks, and any highlighted steps are restored.
    /// </summary>
    public void StopSubTutorial() {

        m_iNowSubStep = -1;
        m_strNowStepType = string.Empty;

        if (m_BlackBlockTrans != null) {
            Destroy(m_BlackBlockTrans.gameObject);
        }
        m_BlackBlockTrans = null;

        if (m_ArrowTrans != null) {
            Destroy(m_ArrowTrans.gameObject);
        }
        m_ArrowTrans = null;


        if (m_SkipTrans != null) {
            Destroy(m_SkipTrans.gameObject);
        }
        m_SkipTrans = null;

        if (m_SubTutorialCoroutine != null) {
            StopCoroutine(m_SubTutorialCoroutine);
            m_SubTutorialCoroutine = null;
        }

        if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY) {
            if (LobbyHost.MonoRef != null) {
                LobbyHost.MonoRef.RemoteCheckWork();
            }
        }
        else if (DragonCtrl.State == DragonCtrl.DragonState.RICH_LOBBY) {
            if (RichLobbyHost.MonoRef != null) {
                RichLobbyHost.MonoRef.RemoteCheckWork();
            }
        }



        if (m_NowSubSteps != null) {
            for (int i = 0; i < m_NowSubSteps.Length; i++) {
                m_NowSubSteps[i].CancleForcusObj();
            }
        }

        m_NowSubSteps = null;

    }

    /// <summary>
    /// Reuses an existing block, else loads it from Resources and parents it under the object
    /// tagged MessageRoot. Depth 4000 equals the default focus depth, and focused child panels are
    /// raised to 4001 and above.
    /// </summary>
    void StartBlock() {

        if (m_BlackBlockTrans != null) {
            m_BlackBlockTrans.gameObject.SetActive(true);
        }
        else {
            GameObject prefab = Resources.Load("BlackScreenBlock") as GameObject;
            GameObject msgRoot = GameObject.FindWithTag("MessageRoot") as GameObject;

            if (prefab != null && msgRoot != null) {
                m_BlackBlockTrans = (Instantiate(prefab, msgRoot.transform) as GameObject).transform;
                m_BlackBlockTrans.localPosition = Vector3.zero;
                m_BlackBlockTrans.localScale = Vector3.one;

                m_BlackBlockTrans.GetComponent<UIPanel>().depth = 4000;
            }
        }
    }

    void SetArrowActive(bool active) {
        if (m_ArrowTrans != null) {
            m_ArrowTrans.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Creates the arrow on first use under MessageRoot, the same way as the block.
    /// </summary>
    void SetArrow(Vector3 posV3, Vector3 rotate) {

        if (posV3 == Vector3.zero && m_ArrowTrans != null) {
            m_ArrowTrans.gameObject.SetActive(false);
            return;
        }

        if (m_ArrowTrans != null) {
            m_ArrowTrans.gameObject.SetActive(true);
        }
        else {
            GameObject prefab = Resources.Load("ArrowPanel") as GameObject;
            GameObject msgRoot = GameObject.FindWithTag("MessageRoot") as GameObject;

            if (prefab != null && msgRoot != null) {
                m_ArrowTrans = (Instantiate(prefab, msgRoot.transform) as GameObject).transform;
            }
        }

        if (m_ArrowTrans != null) {
            m_ArrowTrans.localPosition = posV3;
            m_ArrowTrans.localScale = Vector3.one;
            // Requires m_NowSubSteps to be set and its last entry's focus object to carry a
            // UIPanel (ForcusObj adds one when missing); the arrow draws one above that panel.
            // Rotation vectors other than the four matched keep the current angles.
            m_ArrowTrans.GetComponent<UIPanel>().depth = m_NowSubSteps[m_NowSubSteps.Length - 1].m_Obj.m_ForcusObj.GetComponent<UIPanel>().depth + 1;

            if (rotate == Vector3.up) {
                m_ArrowTrans.eulerAngles = new Vector3(0, 0, 0);
            }
            else if (rotate == Vector3.down) {
                m_ArrowTrans.eulerAngles = new Vector3(0, 0, 180);
            }
            else if (rotate == Vector3.left) {
                m_ArrowTrans.eulerAngles = new Vector3(0, 0, 90);
            }
            else if (rotate == Vector3.right) {
                m_ArrowTrans.eulerAngles = new Vector3(0, 0, -90);
            }
        }
    }

    /// <summary>
    /// The skip button is created once and reused, drawn at depth 4001 above the 4000 block and
    /// anchored to the bottom-right corner.
    /// </summary>
    void SetSkip() {

        if (m_SkipTrans == null) {
            GameObject prefab = Resources.Load("SkipTutorial") as GameObject;
            GameObject msgRoot = GameObject.FindWithTag("MessageRoot") as GameObject;

            if (prefab != null && msgRoot != null) {
                m_SkipTrans = (Instantiate(prefab, msgRoot.transform) as GameObject).transform;
            }
        }

        m_SkipTrans.localPosition = Vector3.zero;
        m_SkipTrans.localScale = Vector3.one;
        m_SkipTrans.GetComponent<UIPanel>().depth = 4001;
        m_SkipTrans.GetComponent<UIAnchor>().side = UIAnchor.Side.BottomRight;
    }

}
