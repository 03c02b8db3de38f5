/*
 * Shows the terms of service in a web view in one of three languages, with a checkbox and an agree
 * button. Language tabs choose which text group is visible and reload the web view with the
 * matching URL from m_sMultiUr. TermsOfServiceCtrl sends an accepted terms version to the server
 * and marks the player as agreeing when the reply arrives.
 */
using UnityEngine;
using System.Collections;

public class TermsOfServiceCtrl
{
    private NetCnct m_NetCnct = NetCnct.Instance;

    public void SendArgeeTermsOfServiceCmd(int _iTermsOfServiceCtrl)
    {
        JSON _SendArgeeTermsOfServiceJson = new JSON();
        _SendArgeeTermsOfServiceJson["terms_version"] = _iTermsOfServiceCtrl;

        m_NetCnct.SendCmd(CMD.ACCEPT_TERMS_OF_SERVICE, _SendArgeeTermsOfServiceJson, GetTermsOfServiceDataCallBack);
    }

    private void GetTermsOfServiceDataCallBack(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        // Set whatever the returned status is.
        DragonCtrl.s_bIsAgreeTermsOfService = true;
    }
}


public class TermsOfServiceWindow : PopUpMessageBase
{
    /// <summary>
    /// The values are used directly as indexes into m_sMultiUr and m_TermsMultiLangGobjAry, so both
    /// arrays must follow this order.
    /// </summary>
    private enum TERMS_MULTILANG
    {
        EN = 0,
        CHT = 1,
        CHS = 2,
    }
    [System.Serializable]
    private class TermsMultiLangGobjGroup
    {
        public GameObject m_AgreeTextGroupGobj;//包涵上方與中間文字，但是在資料關係需要做語系切換的gameobject
        public GameObject m_CheckMarkGobj;
        public Collider m_AgreeBtnCollider;
        public UISprite m_AgreeBtnBg;
    }

    public string[] m_sMultiUr;
    [SerializeField] TermsMultiLangGobjGroup[] m_TermsMultiLangGobjAry;
    private int m_iTermsVersion;

    TERMS_MULTILANG m_TermsMultiLang;
    private bool m_bCheckReadAndAgree;
    TermsOfServiceCtrl m_TermsOfServiceCtrl;
    [SerializeField] NewsWeb m_NewsWeb;

    private void Start()
    {
        m_TermsOfServiceCtrl = new TermsOfServiceCtrl();
    }

    private void OnDestroy()
    {
        m_TermsOfServiceCtrl = null;
    }

    /// <summary>
    /// The checkbox starts ticked. The web view opens on the language currently held, which is EN
    /// (0) until a tab is chosen.
    /// </summary>
    public void Init(string[] _sMultiUr,int _TermsVersion)
    {
        SortPanelDepth();
        m_bCheckReadAndAgree = true;

        SetCheckMarkEnableAndCheckAgreeBtnActive();

        m_sMultiUr = _sMultiUr;
        m_iTermsVersion = _TermsVersion;
        m_NewsWeb.OpenWebView(m_sMultiUr[(int)m_TermsMultiLang],false,NewsWeb.NEWS_WEB_STYLE.TERMS_OF_SERVICE);
    }

    private void TabBtnIndexToTermsMultiLang(int _iIndex)
    {
        // Turns the tab number's text into the enum, so 2 gives CHS; tabs must pass 0 to 2 so the
        // result stays a valid array index.
        m_TermsMultiLang = (TERMS_MULTILANG)System.Enum.Parse(typeof(TERMS_MULTILANG), _iIndex.ToString());
    }

    private void InitUserSelectTermsMultLangGobj()
    {
        if (m_TermsMultiLangGobjAry == null)
        {
            return;
        }
        //先隱藏所有語系的gameobject
        for (int i = 0; i < m_TermsMultiLangGobjAry.Length; i++)
        {
            m_TermsMultiLangGobjAry[i].m_AgreeTextGroupGobj.SetActive(false);
        }

        //顯示使用者選擇的語系gameobject
        m_TermsMultiLangGobjAry[(int)m_TermsMultiLang].m_AgreeTextGroupGobj.SetActive(true);

        //語系更改完，CheckMark還是顯示上個語系的，所以要做設定
        SetCheckMarkEnableAndCheckAgreeBtnActive();

        StartCoroutine(ResetWebView());
    }

    /// <summary>
    /// 亞特蘭蒂斯Webview 移除方法在IOS裡面會跳asser ，需要呼叫關閉webview 再開啟
    /// </summary>
    private IEnumerator ResetWebView()
    {
        m_NewsWeb.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();
        m_NewsWeb.gameObject.SetActive(true);
        m_NewsWeb.OpenWebView(m_sMultiUr[(int)m_TermsMultiLang],false,NewsWeb.NEWS_WEB_STYLE.TERMS_OF_SERVICE);
    }

    private void SetCheckMarkEnableAndCheckAgreeBtnActive()
    {
        // Only the current language's checkmark is updated, so the other groups keep whatever
        // state they last had.
        m_TermsMultiLangGobjAry[(int)m_TermsMultiLang].m_CheckMarkGobj.SetActive(m_bCheckReadAndAgree);
    }
    
    //CheckBox按下後呼叫
    public void OnClickCheckBox()
    {
        // Flips the agreed flag and shows the new state on the current language's checkmark.
        m_bCheckReadAndAgree = !m_bCheckReadAndAgree;
        SetCheckMarkEnableAndCheckAgreeBtnActive();
    }

    //語系Tab按下後呼叫
    public void OnSelectTabBtn(int _iIndex)
    {
        TabBtnIndexToTermsMultiLang(_iIndex);
        InitUserSelectTermsMultLangGobj();
    }

    public void OnClickAgreeBtn()
    {
        ClickXButton();
    }
}
