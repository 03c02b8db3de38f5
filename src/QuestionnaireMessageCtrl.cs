/*
 * Fetches survey data from the server, queues it and shows the surveys one at a time. The
 * GET_QUESTIONNAIRE reply fills the queue, and PassQuestionnaire takes out the next entry. Surveys
 * with a picture URL first download the image, and a window opens only in a lobby state. Each
 * survey window calls PassQuestionnaire again when it is disabled, so the chain continues until
 * the queue is empty. Finish then drops the queue and raises OnQuestionnaireSwitch(false).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class QuestionnaireMessageCtrl {

    /// <summary>
    /// Created once, when the class is first used, and read through _Instance.
    /// </summary>
    private static QuestionnaireMessageCtrl m_Instance = new QuestionnaireMessageCtrl();

    public QuestionnaireSwitch OnQuestionnaireSwitch;

    private NetCnct m_NetCnct = NetCnct.Instance;

    public Queue<QuestionnaireData> m_QuestionnaireDataQueue;

    public static QuestionnaireMessageCtrl _Instance {
        get {
            return m_Instance;
        }
    }

    public void SendGetQuestionnaire() {
        JSON sendJson = new JSON();
        m_NetCnct.SendCmd(CMD.GET_QUESTIONNAIRE, sendJson, GetQuestionnaireCallBack, CmdData.LEVEL.IGNORE_BUT_RETRY, 0f);
    }

    /// <summary>
    /// A failed request is logged and nothing else changes. A missing data object or an empty
    /// questionnaire_data array ends the sequence through Finish. Otherwise the queue is rebuilt
    /// from scratch, dropping any earlier entries, and the first survey is started. A parsing
    /// exception also ends in Finish.
    /// </summary>
    public void GetQuestionnaireCallBack(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData) {

        if (status != Ark.ArkClient.ResultStatus.SUCCESS) {
            Ark.ArkDebug.LogError("GetGetQuestionnaireCallBack callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }

        try {
            JSON jsonData = (JSON)cmdData["data"];

            if (jsonData == null) {
                Finish();
                return;
            }

            JSON[] jsonDataAry = jsonData.ToArray<JSON>("questionnaire_data");

            if (jsonDataAry == null || jsonDataAry.Length == 0) {
                Finish();
                return;
            }
            m_QuestionnaireDataQueue = null;
            m_QuestionnaireDataQueue = new Queue<QuestionnaireData>();
            for (int i = 0 ; i < jsonDataAry.Length ; i++) {
                m_QuestionnaireDataQueue.Enqueue(ResolveJSONData(jsonDataAry[i]));
            }

            if (m_QuestionnaireDataQueue.Count > 0) {
                PassQuestionnaire();
            }

        } catch (System.Exception e) {
            Debug.LogError(e.ToString());
            Finish();
        }

    }

    /// <summary>
    /// The text field is sent only when it is non-empty, so a plain button answer carries just
    /// question_id and button.
    /// </summary>
    public void SendSubmitQuestionnaire(SubmitData _SubmitData) {
        JSON sendJson = new JSON();

        sendJson["question_id"] = _SubmitData.m_sQuestionnaireID;
        sendJson["button"] = _SubmitData.m_iBtnID;

        if (!string.IsNullOrEmpty(_SubmitData.m_sText)) {
            sendJson["text"] = _SubmitData.m_sText;
        }

        m_NetCnct.SendCmd(CMD.SUBMIT_QUESTIONNAIRE, sendJson, GetSubmitQuestionnaireCallBack, CmdData.LEVEL.IGNORE_BUT_RETRY, 0f);
    }

    /// <summary>
    /// The reply is not read, on success or failure.
    /// </summary>
    public void GetSubmitQuestionnaireCallBack(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData) {
        if (status != Ark.ArkClient.ResultStatus.SUCCESS) {
            return;
        }
    }

    /// <summary>
    /// Each btn entry becomes a BtnData from btn_id and btn_msg; if btn is missing or empty,
    /// m_BtnDataAry stays null. inputbox_tip is read only for INPUTBOX surveys.
    /// </summary>
    private QuestionnaireData ResolveJSONData(JSON _JSON) {
        QuestionnaireData data = new QuestionnaireData();

        data.m_Type = PaserQuertionnaireTypeFormString(_JSON.ToString("type").ToUpper());

        if (data.m_Type == QuestionnaireData.QuestionnaireType.INPUTBOX) {
            data.m_sInputBoxTip = _JSON.ToString("inputbox_tip");
        }

        data.m_sQuestionnaireID = _JSON.ToString("question_id");
        data.m_sPicUrl = _JSON.ToString("pic_url");

        JSON[] btnJSONAry = _JSON.ToArray<JSON>("btn");

        if (btnJSONAry != null && btnJSONAry.Length > 0) {
            data.m_BtnDataAry = new QuestionnaireData.BtnData[btnJSONAry.Length];
            for (int i = 0 ; i < btnJSONAry.Length ; i++) {
                data.m_BtnDataAry[i] = new QuestionnaireData.BtnData();
                data.m_BtnDataAry[i].m_iBtnID = btnJSONAry[i].ToInt("btn_id");
                data.m_BtnDataAry[i].m_sText = btnJSONAry[i].ToString("btn_msg");
            }
        }

        return data;
    }

    /// <summary>
    /// Returns true when a survey was taken from the queue and started, and false, after calling
    /// Finish, when the queue was empty.
    /// </summary>
    public bool PassQuestionnaire() {
        bool isLastQuestionnaire = ShowNextQuestionnaire();

        if (!isLastQuestionnaire) {
            Finish();
        }

        return isLastQuestionnaire;
    }

    /// <summary>
    /// A failed download skips that survey and moves to the next one instead of showing it without
    /// a picture.
    /// </summary>
    private IEnumerator DownloadPic(QuestionnaireData _Data) {
        WWW www = new WWW(_Data.m_sPicUrl);
        yield return www;
        if (www.error == null) {
            _Data.m_Texture2D = www.texture;
            DownloadPicFin(_Data);
        } else {
            PassQuestionnaire();
        }
    }

    /// <summary>
    /// The entry is dequeued before its window or download starts, so the same entry is not
    /// returned again.
    /// </summary>
    private bool ShowNextQuestionnaire() {
        QuestionnaireData data = GetNextQuestionnaire;

        if (data != null) {
            if (string.IsNullOrEmpty(data.m_sPicUrl)) {
                PopUpMessage(data);
            } else {
                Ark.ArkUtility.StartAsync(DownloadPic(data));
            }
            return true;
        }
        return false;
    }

    private void DownloadPicFin(QuestionnaireData _Data) {
        PopUpMessage(_Data);
    }

    private QuestionnaireData GetNextQuestionnaire {
        get {
            if (m_QuestionnaireDataQueue == null || m_QuestionnaireDataQueue.Count == 0) {
                return null;
            }

            return m_QuestionnaireDataQueue.Dequeue();
        }
    }

    /// <summary>
    /// Compares against the enum name, so with the caller's ToUpper a type of inputbox becomes
    /// INPUTBOX; any other value gives NONE.
    /// </summary>
    private QuestionnaireData.QuestionnaireType PaserQuertionnaireTypeFormString(string _sString) {
        if (_sString == QuestionnaireData.QuestionnaireType.INPUTBOX.ToString()) {
            return QuestionnaireData.QuestionnaireType.INPUTBOX;
        }
        return QuestionnaireData.QuestionnaireType.NONE;
    }

    /// <summary>
    /// Surveys are shown only in the lobbies; one reached elsewhere is dropped from the queue
    /// without a window, and the next is tried.
    /// </summary>
    private void PopUpMessage(QuestionnaireData _Data) {
        if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY || DragonCtrl.State == DragonCtrl.DragonState.RICH_LOBBY) {
            PopUpMessageCtrl.ShowQuestionnaireMessage(PopUpMessageCtrl.SocialPanelMessageType.QUESTIONNAIRE_MESSAGE, _Data, true);
        } else {
            PassQuestionnaire();
        }
    }

    /// <summary>
    /// Nulling the queue makes GetNextQuestionnaire return null until a new reply arrives.
    /// </summary>
    private void Finish() {
        m_QuestionnaireDataQueue = null;
        if (OnQuestionnaireSwitch != null) {
            OnQuestionnaireSwitch(false);
        }
    }

    public class QuestionnaireData {
        public string m_sQuestionnaireID = string.Empty;

        public QuestionnaireType m_Type;

        public string m_sPicUrl = string.Empty;
        public UnityEngine.Texture2D m_Texture2D;

        public string m_sInputBoxTip = string.Empty;

        public BtnData[] m_BtnDataAry;

        public int m_NextInterval = -1;

        public enum QuestionnaireType {
            NONE = 0,
            INPUTBOX,
        }

        public class BtnData {
            public int m_iBtnID;
            public string m_sText = string.Empty;
        }
    }

    public class SubmitData {
        public string m_sQuestionnaireID = string.Empty;
        public string m_sText = string.Empty;
        public int m_iBtnID = -1;
    }

    public delegate void QuestionnaireSwitch(bool _isOn);
}
