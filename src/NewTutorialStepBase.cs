/*
 * Base component for one tutorial step, holding its editor settings in m_Obj. In Start it
 * registers with the shared NewTutorialMono, and on destroy it removes itself, so the controller
 * can find it by m_ID or m_Name. ForcusObj raises the target's UI panels above the black block and
 * saves their depths. CancleForcusObj puts them back. StepFinish runs once, restoring focus and
 * reporting the step's name to the callback set by SetCallback.
 */
using UnityEngine;
using System;

public class NewTutorialStepBase : MonoBehaviour {

    [Serializable]
    public class TutorialObj {
        [Header("純粹編輯識別用")]
        public string m_Name;
        [Header("識別流程步驟的ID")]
        public string m_ID = string.Empty;
        [Header("此流程的等級限制")]
        public int m_iLvLimit;

        [Header("要提起來的物件")]
        public Transform m_ForcusObj;
        [Header("是否取消原本物件的功能")]
        public bool m_isNeedBlock;

        [Header("要Clone出來的物件")]
        public GameObject m_CloneObj;

        /// <summary>
        /// Original depths saved by ForcusObj, in the same order as m_FindPanelAry, so
        /// CancleForcusObj can restore each panel.
        /// </summary>
        public int[] m_iOriginPanelDepthAry;
    }

    public TutorialObj m_Obj;

    UIPanel[] m_FindPanelAry;
    UIPanel m_ForcusObjPanelTemp;
    UIPanel m_CreatePanel;
    UIButton m_ForcusObjBtnTemp;

    bool m_bStepFinish;

    Action<string> m_FinishCallback;

    //新手導引骨架
    public virtual void Root() {
        ForcusObj();
        CloneCloneObj();
    }


    //測試用
    public void OnClick() {
        Debug.LogError(gameObject.name + " onClick");
        StepFinish();
    }


    public virtual void OnDestroy() {
        if (NewTutorialMono.MonoRef != null) {
            NewTutorialMono.MonoRef.StepBaseRemove(this);
        }
    }

    // Use this for initialization
    public virtual void Start() {
        if (NewTutorialMono.MonoRef != null) {
            NewTutorialMono.MonoRef.StepBaseAdd(this);
        }
    }

    public void SetCallback(Action<string> callback) {
        m_FinishCallback = callback;
    }

    //拉起指定對象 不被遮蔽
    public virtual void ForcusObj(int _iDepth = 4000) {
        if (m_Obj.m_ForcusObj != null) {

            m_ForcusObjPanelTemp = m_Obj.m_ForcusObj.gameObject.GetComponent<UIPanel>();
            if (m_ForcusObjPanelTemp != null) {
                m_ForcusObjPanelTemp.depth = _iDepth;
            }
            else {
                m_CreatePanel = m_Obj.m_ForcusObj.gameObject.AddComponent<UIPanel>();
            }

            m_FindPanelAry = m_Obj.m_ForcusObj.GetComponentsInChildren<UIPanel>(true);
            if (m_FindPanelAry != null && m_FindPanelAry.Length > 0) {
                m_Obj.m_iOriginPanelDepthAry = new int[m_FindPanelAry.Length];

                for (int i = 0; i < m_FindPanelAry.Length; i++) {
                    m_Obj.m_iOriginPanelDepthAry[i] = m_FindPanelAry[i].depth;
                    m_FindPanelAry[i].depth = _iDepth + 1 + i;
                }
            }

            // When blocking is set, the target's UIButton is disabled until CancleForcusObj
            // re-enables it.
            if (m_Obj.m_isNeedBlock) {
                m_ForcusObjBtnTemp = m_Obj.m_ForcusObj.gameObject.GetComponent<UIButton>();
                if (m_ForcusObjBtnTemp != null) {
                    m_ForcusObjBtnTemp.enabled = false;
                }
            }
        }

        // Turning the first panel's object off and on again runs its disable and enable callbacks
        // after the depth change.
        if (m_FindPanelAry != null && m_FindPanelAry.Length > 0) {
            m_FindPanelAry[0].gameObject.SetActive(false);
            m_FindPanelAry[0].gameObject.SetActive(true);
        }
    }

    //Clone指定對象
    public virtual void CloneCloneObj() {
        if (m_Obj.m_CloneObj != null) {

        }
    }

    //取消拉起指定對象 恢復
    public virtual void CancleForcusObj() {

        if (m_FindPanelAry != null && m_FindPanelAry.Length > 0) {
            for (int i = 0; i < m_FindPanelAry.Length; i++) {
                m_FindPanelAry[i].depth = m_Obj.m_iOriginPanelDepthAry[i];
            }
        }

        if (m_CreatePanel != null) {
            Destroy(m_CreatePanel);
        }

        if (m_ForcusObjBtnTemp != null) {
            m_ForcusObjBtnTemp.enabled = true;
        }
    }

    public bool CheckLVLimit {
        get {
            return UserData.Instance.m_iLv >= m_Obj.m_iLvLimit;
        }
    }

    /// <summary>
    /// The flag is never reset, so only the first call restores focus and fires the callback, and
    /// the step stays excluded from GetStep afterwards.
    /// </summary>
    public virtual void StepFinish() {

        if (!m_bStepFinish) {
            CancleForcusObj();
            m_bStepFinish = true;

            if (m_FinishCallback != null) {
                m_FinishCallback(m_Obj.m_Name);
            }
        }
    }

    public virtual bool CheckSetpFinish {
        get {
            return m_bStepFinish;
        }
    }

    /// <summary>
    /// Ends the whole sub-tutorial through the shared controller.
    /// </summary>
    public void FinishAllTutorials() {
        NewTutorialMono.MonoRef.StopSubTutorial();
    }
}
