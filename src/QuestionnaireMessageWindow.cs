/*
 * Window for one survey. Root stores the data and builds the UI: it hides the input box unless the
 * survey is INPUTBOX, swaps in a downloaded picture and creates one button per answer. Pressing
 * any answer or the X builds a SubmitData from the button ID and the last text captured by
 * WriteInputBox, sends it through QuestionnaireMessageCtrl and closes the window. While the window
 * is open, the lobby bar panel is set static.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestionnaireMessageWindow : PopUpMessageBase {

    /// <summary>
    /// Button ID sent for the X button and for a window that closes without an answer.
    /// </summary>
    private const int X_BUTTON_INDEX = 0;
    public UITexture m_BackgroundTexture;

    public Transform m_Background;
    public Transform m_BtnRoot;
    public GameObject m_BtnPrefab;

    public UIInput m_InputBox;

    private QuestionnaireMessageCtrl.QuestionnaireData m_Data;

    private bool m_isSubmitQuestionnaire = false;

    private List<ButtonEventSender> m_ButtonEventSenderList;

    private string m_sText = string.Empty;

    private void Start() {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        EfficacyControler.SetLobbyBarPanelStatic(true);

        WorkOrderCtrl.Instance.m_isShowQuestionnaieeBefore = true;
    }

    /// <summary>
    /// A call is ignored once data is stored. A null argument stores nothing, so a later call can
    /// still build the window.
    /// </summary>
    public void Root(QuestionnaireMessageCtrl.QuestionnaireData _Data) {
        if (m_Data != null) {
            return;
        }
        m_Data = _Data;
        if (m_Data == null) {
            return;
        }
        InitUI();
    }

    private void InitUI() {
        SetLabel();
        SetBackgroundTexture();
        SetUI();
        SetBtn();
    }
    
    private void SetUI() {
        if (m_Data.m_Type != QuestionnaireMessageCtrl.QuestionnaireData.QuestionnaireType.INPUTBOX) {
            m_InputBox.gameObject.SetActive(false);
        }
    }

    private void SetLabel() {
        if (!string.IsNullOrEmpty(m_Data.m_sInputBoxTip)) {
            m_InputBox.defaultText = m_Data.m_sInputBoxTip;
            MultLang.SetLabel(m_InputBox.label, m_Data.m_sInputBoxTip);
        }
    }

    private void SetBackgroundTexture() {
        if (m_Data.m_Texture2D != null) {
            m_Background.gameObject.SetActive(false);
            m_BackgroundTexture.mainTexture = m_Data.m_Texture2D;
        }
    }

    private void Submit(QuestionnaireMessageCtrl.SubmitData _Data) {

        QuestionnaireMessageCtrl._Instance.SendSubmitQuestionnaire(_Data);
        CloseMessage();
    }

    /// <summary>
    /// The flag is set before sending so that OnDisable does not submit a second answer.
    /// </summary>
    private void WriteAnswer(int _iEventID) {
        m_isSubmitQuestionnaire = true;
        QuestionnaireMessageCtrl.SubmitData data = new QuestionnaireMessageCtrl.SubmitData();
        data.m_sQuestionnaireID = m_Data.m_sQuestionnaireID;
        data.m_iBtnID = _iEventID;

        data.m_sText = m_sText;

        Submit(data);
    }

    /// <summary>
    /// Each button is parented under m_BtnRoot with its scale reset to one, because setting
    /// transform.parent keeps the world scale. The answer's ID goes into the sender's int value,
    /// and RegisterEvent wires its int delegate to TriggerBtn.
    /// </summary>
    private void SetBtn() {

        QuestionnaireMessageCtrl.QuestionnaireData.BtnData[] arData = m_Data.m_BtnDataAry;

        m_ButtonEventSenderList = null;

        if (arData == null) {
            return;
        }

        for (int i = 0 ; i < arData.Length ; i++) {
            GameObject btnObj = Instantiate(m_BtnPrefab);
            btnObj.transform.parent = m_BtnRoot;
            btnObj.transform.localScale = Vector3.one;

            UILabel label = btnObj.GetComponentInChildren<UILabel>();
            if (label != null) {
                MultLang.SetLabel(label, arData[i].m_sText);
            } else {
                Debug.LogError("UILabel is null");
            }

            ButtonEventSender btnEventSender = btnObj.GetComponent<ButtonEventSender>();
            if (btnEventSender == null) {
                btnEventSender = btnObj.AddComponent<ButtonEventSender>();
            }
            btnEventSender.m_iInt = arData[i].m_iBtnID;
            RegisterEvent(btnEventSender);
        }

        

    }

    private void BtnGridRePosition() {
        UIGrid grid = m_BtnRoot.GetComponent<UIGrid>();
        if (grid != null) {
            grid.Reposition();
        }
    }

    /// <summary>
    /// Assigning replaces any earlier int handler on the sender; the list keeps the senders for
    /// DeRegisterEvent.
    /// </summary>
    private void RegisterEvent(ButtonEventSender _BtnEventSender) {
        _BtnEventSender.OnTriggerInt = TriggerBtn;
        if (m_ButtonEventSenderList == null) {
            m_ButtonEventSenderList = new List<ButtonEventSender>();
        }
        m_ButtonEventSenderList.Add(_BtnEventSender);
    }

    private void DeRegisterEvent() {
        if (m_ButtonEventSenderList == null || m_ButtonEventSenderList.Count == 0) {
            return;
        }
        for (int i = 0 ; i < m_ButtonEventSenderList.Count ; i++) {
            m_ButtonEventSenderList[i].OnTriggerInt = null;
        }
    }

    public void ClickXBtn() {
        WriteAnswer(X_BUTTON_INDEX);
    }

    public void TriggerBtn(int _iEventID) {
        WriteAnswer(_iEventID);
    }

    /// <summary>
    /// Only this copies the input box text into m_sText. If it never runs, the answer is sent with
    /// empty text and no text field.
    /// </summary>
    public void WriteInputBox() {
        m_sText = m_InputBox.value;
    }

    /// <summary>
    /// Goes through the base ClickXButton, which closes the pop-up and plays the close sound.
    /// </summary>
    private void CloseMessage() {
        ClickXButton();
    }

    /// <summary>
    /// Closing by any route sends an X answer for given data if none was given, then moves to the next survey;
    /// handlers are cleared so a late press cannot answer again.
    /// </summary>
    private void OnDisable() {
        EfficacyControler.SetLobbyBarPanelStatic(false);
        DeRegisterEvent();

        if (!m_isSubmitQuestionnaire && m_Data != null) {
            WriteAnswer(X_BUTTON_INDEX);
        }

        QuestionnaireMessageCtrl._Instance.PassQuestionnaire();
    }
}
