/*
 * Polls the server for announcements. SendGetAnnounce sends an ANNOUNCE command with the current
 * language, and the callback turns a new serial into an AnnounceData passed to OnGetAnnounce, then
 * schedules the next request after the server's update frequency. The wait runs as a coroutine on
 * the AnnounceMsg caller stored from the last call that passed one; with no caller, nothing is
 * scheduled. A serial equal to the previous one is dropped. StopAnnounce and StartAnnounce stop
 * and restart the loop.
 */
using System.Collections;
using UnityEngine;


public class AnnounceCtrl
{
    //單例的實體
    private static AnnounceCtrl _Instance = new AnnounceCtrl();

    //發送Net
    private NetCnct m_NetCnct = NetCnct.Instance;

    //存放上一次廣播的訊息，用來判斷是否重複
    private string m_sLastAnnounceSerial = string.Empty;
    //callback動作
    public GetAnnounce OnGetAnnounce = null;
    //Send Update Frequency
    private int m_iUpdateFrequency = 30;

    private Coroutine m_Cor;
    private AnnounceMsg m_Caller;

    //Language
    private LanguageCtrl.LanguageType m_sMultLan = LanguageCtrl.LanguageType.NONE;

    #region API

    public static AnnounceCtrl Instance
    {
        get
        {
            return _Instance;
        }
    }

    /// <summary>
    /// 要求announce
    /// </summary>
    public void SendGetAnnounce(AnnounceMsg _Caller = null)
    {
        if (_Caller != null) m_Caller = _Caller;

        // The language is captured at send time and later stamped on the AnnounceData, so a
        // language change while the request is pending does not affect that announcement.
        m_sMultLan = LanguageCtrl.Instance._LanguageType;

        JSON JS = new JSON();

        JS["lang"] = LanguageCtrl.Instance.GetAnnounceLangCodeForServer(string.Empty);

        m_NetCnct.SendCmd(CMD.ANNOUNCE, JS, this.SeneGetAnnounceCallback,
						  CmdData.LEVEL.IGNORE_BUT_RETRY, 0f);
    }

    #endregion

    #region Callback


    public void SeneGetAnnounceCallback(string sArkType, Ark.ArkClient.ResultStatus status,
                                        JSON cmdData, string sSN, Ark.ArkConnModule www,
                                        JSON extraLocalData)
    {

        // On failure no next request is scheduled, so polling stops until SendGetAnnounce or
        // StartAnnounce is called again.
        if (status != Ark.ArkClient.ResultStatus.SUCCESS)
        {
            // connection fail
            Ark.ArkDebug.LogError("SeneGetAnnounceCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            //已在FSM timeoutDisconnect
            //有可能該情況中Client送出CMD，然而Server收到但是認為該Client已經離開
            //和使用者反應是連線失敗
            //認為這並不是重大問題
            //因此不做特別處理
            return;

        }

        try
        {
            // With no listener the reply is not parsed and no next request is scheduled. A null
            // data object also returns before scheduling.
            if (OnGetAnnounce != null)
            {
                JSON JsonData = (JSON)cmdData["data"];

                if (JsonData == null)
                {
                    Debug.Log("[announce] Data is null!! , return!!", Debug.PrintLevel.all);
                    return;
                }


                //===========================================
                //announce
                if (JsonData.fields.ContainsKey("serial"))
                {
                    string _sSerial = JsonData.ToString("serial");

                    //因為同編號的announce可能有多次會影響使用者，因此需要判斷是否有發生過
                    if (!_sSerial.Equals(m_sLastAnnounceSerial))
                    {
                        AnnounceData oData = new AnnounceData();
                        oData.m_sSerial = _sSerial;
                        oData.m_iStayTime = JsonData.ToInt("stay");
                        oData.m_sContent = JsonData.ToString("content");
                        oData.m_Action = (AnnounceData.Action)JsonData.ToInt("click_type");
                        oData.m_sActionContent = JsonData.ToString("click_info");

                        int _iDisplayType = JsonData.ToInt("display_type");
                        // An unknown display type leaves m_DisplayType at its default of 0, which
                        // is DEFAULT.
                        if (System.Enum.IsDefined(typeof(AnnounceData.DisplayType), _iDisplayType))
                        {
                            oData.m_DisplayType = (AnnounceData.DisplayType)_iDisplayType;
                        }

                        oData.m_LangType = m_sMultLan;

                        // The serial is remembered before the listener runs, so the same
                        // announcement is delivered only once even if the server keeps returning
                        // it.
                        m_sLastAnnounceSerial = _sSerial;
                        //廣播發生
                        if (OnGetAnnounce != null)
                        {
                            OnGetAnnounce(oData);
                        }
                    }
                }

                //設定發送時間間隔
                if (JsonData.fields.ContainsKey("update_frequency"))
                {
                    // The value is in seconds because it ends up in WaitForSeconds. A missing key
                    // gives 60, while the field starts at 30, which StartAnnounce uses if no reply
                    // has arrived yet.
                    m_iUpdateFrequency = JsonData.ToInt("update_frequency");
                }
                else
                {
                    m_iUpdateFrequency = 60;
                }

                InvokeNextAnnounce(m_iUpdateFrequency);
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
    }
    private void InvokeNextAnnounce(int _iDelayTime)
    {
        StartCor(SendNextAnnounce(_iDelayTime));
    }

    private IEnumerator SendNextAnnounce(int _iDelayTime)
    {
        // SendGetAnnounce is called without a caller here, so the stored caller keeps hosting the
        // loop.
        yield return new WaitForSeconds(_iDelayTime);

        SendGetAnnounce();
    }
    #endregion
    #region Control
    private void StartCor(IEnumerator _Cor)
    {
        if (m_Caller == null)
        {
            Debug.LogError("[announce] m_Caller is null ");
            return;
        }
        // Only one wait is pending at a time: any previous coroutine is stopped before the new one
        // starts.
        if (m_Cor != null) m_Caller.StopCoroutine(m_Cor);
        m_Cor = m_Caller.StartAsync(_Cor);
    }

    private void StopCor()
    {
        if (m_Caller == null)
        {
            Debug.LogError("[announce] m_Caller is null ");
            return;
        }

        if (m_Cor != null) m_Caller.StopCoroutine(m_Cor);
    }

    public void StopAnnounce()
    {
        StopCor();
    }

    public void StartAnnounce()
    {
        InvokeNextAnnounce(m_iUpdateFrequency);
    }
    #endregion

    #region 即單位
    //用來描述announce內容的格式
    public class AnnounceData
    {
        public string m_sSerial = string.Empty;

        /// <summary>
        /// This default applies when the field is not assigned; the callback always overwrites it
        /// with the reply's stay value.
        /// </summary>
        public int m_iStayTime = 5;//預設為5秒

        public string m_sContent = string.Empty;

        public Action m_Action;

        public string m_sActionContent = string.Empty;

        public DisplayType m_DisplayType;

        //相應於UI的display type，m_DisplayType的初始值會預設為DEFAULT
        public enum DisplayType
        {
            DEFAULT = 0,
            NEON = 1,
        }

        public enum Action
        {
			NONE = 0,
            PROFILE = 1,//前往Facebook個人頁面
            BUY_MSG = 2,
            URL = 3,
        }

        public LanguageCtrl.LanguageType m_LangType;
    }

    public delegate void GetAnnounce(AnnounceData _Data);


    #endregion

}
