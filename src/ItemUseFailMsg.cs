/*
 * Popup with a message and a goto button. InitUI shows either a caller-supplied text label or the
 * fixed localized text. SetGotoMachineData stores a machine name and ID, and ClickGoto later
 * copies them into DragonCtrl before loading the machine scene. CloseGotoBtn hides the goto button
 * and moves OK to x = 0.
 */
using UnityEngine;

public class ItemUseFailMsg : PopUpMessageBase
{
    [SerializeField]
    private Transform m_GotoBtn = null;
    [SerializeField]
    private Transform m_OKBtn = null;

    private string m_strMachineName;
    private string m_strMachineID;

    protected GameObject m_TargetObj;
    protected string m_sOKfunction;

    // Transform ref.
    public UILabel m_MsgLabel;
    public Transform m_MultLangTrans;

    private void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
    }

    public void InitUI(string sMsg, GameObject targetObj, string sFunction, bool bIsShowXBtn)
    {
        // The target object and function name are only stored here. Exactly one of the two text
        // objects is left active after this call.
        m_TargetObj = targetObj;
        m_sOKfunction = sFunction;

        if (string.IsNullOrEmpty(sMsg))//sMsg為null 或者空白會去尋找mult lang
        {
            m_MultLangTrans.gameObject.SetActive(true);
            m_MsgLabel.gameObject.SetActive(false);
        }
        else
        {
            m_MsgLabel.gameObject.SetActive(true);
            MultLang.SetLabel(m_MsgLabel, sMsg);
            m_MultLangTrans.gameObject.SetActive(false);
        }
    }

    #region Input Handle
    public void ClickGoto()
    {
        // SetGotoMachineData must run first, because a null ID reaches the Contains call below.
        DragonCtrl.s_sNowMachineID = m_strMachineID;
        DragonCtrl.s_sNowMachineName = m_strMachineName;

        // An ID containing "_high", such as "m3_high", selects RICH_LOBBY. Any other ID selects
        // LOBBY.
        if (DragonCtrl.s_sNowMachineID.Contains("_high"))
            DragonCtrl.State = DragonCtrl.DragonState.RICH_LOBBY;
        else
            DragonCtrl.State = DragonCtrl.DragonState.LOBBY;

        LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Machine, true, DragonCtrl.s_sNowMachineID);
    }

    public void SetGotoMachineData(string strMachineName, string strMachineID)
    {
        m_strMachineName = strMachineName;
        m_strMachineID = strMachineID;
    }

    public void CloseGotoBtn()
    {
        m_GotoBtn.gameObject.SetActive(false);

        // The two-argument Vector3 keeps the button's y and sets x and z to 0 in its parent.
        m_OKBtn.localPosition = new Vector3(0f, m_OKBtn.localPosition.y);
    }

    #endregion
}
