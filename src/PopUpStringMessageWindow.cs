/*
 * Generic message popup. Each InitUI overload sets the message, shows either the single OK button
 * or the YES/NO pair, and stores a target GameObject with method names. Call InitUI before any
 * click. A click sends the stored method to the target with SendMessage, raises the static
 * s_FinishCallback, and then calls the base's ClickXButton. If the window is destroyed before
 * either button sent its method, OnDestroy sends the NO method instead, so a target that gave one
 * always hears back.
 */
using UnityEngine;
using Ark;

public class PopUpStringMessageWindow : PopUpMessageBase
{
	/// <summary>
	/// This event is static, so every window of this class shares the same subscribers. It is
	/// raised after the OK or NO click, whether or not a target method was sent.
	/// </summary>
	public static event VoidEmptyCallBack s_FinishCallback;

	public UILabel m_MsgLabel;

    public GameObject m_XButton;
    public GameObject m_OKButton;
    public GameObject m_TWOButton;

    public UILabel m_OKButtonLabel;
    public UILabel m_YESButtonLabel;
    public UILabel m_NOButtonLabel;

    /// <summary>
    /// These are set by InitUI and read by the click handlers and OnDestroy. Only the two-button
    /// overloads set m_sNOfunction. After a single-button overload it keeps whatever an earlier
    /// call set, or null on a fresh window.
    /// </summary>
    protected GameObject m_TargetObj;
    protected string m_sOKfunction;
    protected string m_sNOfunction;

    /// <summary>
    /// This is set only when a button actually sent its method. It stops OnDestroy from also
    /// sending the NO method.
    /// </summary>
    private bool m_isCallbaacked;

    [SerializeField]
    private UIFont m_TahomaFont;
    #region Init & Ctrl

    // Use this for initialization 
    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);

        // For Thai, all four labels switch to the Tahoma font, but only if that font is assigned
        // in the inspector.
        if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.TH && m_TahomaFont != null) //TaiLanguage
        {
            m_MsgLabel.bitmapFont = m_TahomaFont;
            m_OKButtonLabel.bitmapFont = m_TahomaFont;
            m_NOButtonLabel.bitmapFont = m_TahomaFont;
            m_YESButtonLabel.bitmapFont = m_TahomaFont;
        }
    }
    /// <summary>
    /// Single OK button with a plain string message. The OK label keeps whatever text it already
    /// has.
    /// </summary>
    public void InitUI(string sMsg, GameObject targetObj, string sFunction, bool bIsShowXBtn)
    {
        Debug.Log("InitUI: " + sMsg + ", sFunction: " + sFunction + ", bIsShowXBtn: " + bIsShowXBtn, Debug.PrintLevel.all);

        m_TargetObj = targetObj;
        m_sOKfunction = sFunction;
        m_XButton.SetActive(bIsShowXBtn);

        m_MsgLabel.gameObject.SetActive(true);
        m_OKButton.gameObject.SetActive(true);
        m_TWOButton.gameObject.SetActive(false);

        MultLang.SetLabel(m_MsgLabel, sMsg);
    }

    /// <summary>
    /// Same as the plain single-button form, but the OK label text comes from the Comm text set by
    /// key.
    /// </summary>
    public void InitUI(string sMsg, Txt vButtonTxt, GameObject targetObj, string sFunction, bool bIsShowXBtn)
    {
        Debug.Log("InitUI: " + sMsg + ", vButtonTxt: " + vButtonTxt + ", sFunction: " + sFunction + ", bIsShowXBtn: " + bIsShowXBtn, Debug.PrintLevel.all);

        m_TargetObj = targetObj;
        m_sOKfunction = sFunction;
        m_XButton.SetActive(bIsShowXBtn);

        m_MsgLabel.gameObject.SetActive(true);
        m_OKButton.gameObject.SetActive(true);
        m_TWOButton.gameObject.SetActive(false);

        MultLang.SetLabel(m_MsgLabel, sMsg);
        MultLang.SetLabel(m_OKButtonLabel, MultLangSet.Comm, vButtonTxt);
    }

    public void InitUI(Txt vContentTxt, Txt vButtonTxt, GameObject targetObj, string sFunction, bool bIsShowXBtn)
    {
        Debug.Log("InitUI: " + vContentTxt + ", vButtonTxt: " + vButtonTxt + ", sFunction: " + sFunction + ", bIsShowXBtn: " + bIsShowXBtn, Debug.PrintLevel.all);

        m_TargetObj = targetObj;
        m_sOKfunction = sFunction;
        m_XButton.SetActive(bIsShowXBtn);

        m_MsgLabel.gameObject.SetActive(true);
        m_OKButton.gameObject.SetActive(true);
        m_TWOButton.gameObject.SetActive(false);

        MultLang.SetLabel(m_MsgLabel, MultLangSet.Comm, vContentTxt);
        MultLang.SetLabel(m_OKButtonLabel, MultLangSet.Comm, vButtonTxt);
    }

    /// <summary>
    /// Two-button form from text keys. The YES method is stored as m_sOKfunction, so the YES button
    /// goes through ClickOKButton and the NO button through ClickNOButton.
    /// </summary>
    public void InitUI(Txt vContentTxt, Txt vYESButtonTxt, Txt vNOButtonTxt, GameObject targetObj, string sYESFunction, string sNOFunction, bool bIsShowXBtn)
    {
        Debug.Log("InitUI: " + vContentTxt + ", vYESButtonTxt: " + vYESButtonTxt + ", vNOButtonTxt: " + vNOButtonTxt + ", sYESFunction: " + sYESFunction + ", sNOFunction: " + sNOFunction + ", bIsShowXBtn: " + bIsShowXBtn, Debug.PrintLevel.all);

        m_TargetObj = targetObj;
        m_sOKfunction = sYESFunction;
        m_sNOfunction = sNOFunction;
        m_XButton.SetActive(bIsShowXBtn);

        m_MsgLabel.gameObject.SetActive(true);
        m_OKButton.gameObject.SetActive(false);
        m_TWOButton.gameObject.SetActive(true);

        MultLang.SetLabel(m_MsgLabel, MultLangSet.Comm, vContentTxt);
        MultLang.SetLabel(m_YESButtonLabel, MultLangSet.Comm, vYESButtonTxt);
        MultLang.SetLabel(m_NOButtonLabel, MultLangSet.Comm, vNOButtonTxt);
    }

    /// <summary>
    /// Two-button form that writes the strings straight to the labels, bypassing MultLang, so they
    /// show exactly as passed.
    /// </summary>
    public void InitUI(string _sMsg, string _sYESButtonText, string _sNOButtonText, GameObject targetObj, string sYESFunction, string sNOFunction, bool bIsShowXBtn)
    {
        m_TargetObj = targetObj;
        m_sOKfunction = sYESFunction;
        m_sNOfunction = sNOFunction;
        m_XButton.SetActive(bIsShowXBtn);

        m_MsgLabel.gameObject.SetActive(true);
        m_OKButton.gameObject.SetActive(false);
        m_TWOButton.gameObject.SetActive(true);

        m_MsgLabel.text  = _sMsg;
        m_YESButtonLabel.text = _sYESButtonText;
        m_NOButtonLabel.text = _sNOButtonText;
    }

    public void ClickOKButton()
    {
        // If the target or the OK method is null, nothing is sent and m_isCallbaacked stays false.
        // For example, with OK null and NO set, clicking OK still leads OnDestroy to send the NO
        // method.
        if (m_TargetObj != null
            &&
            m_sOKfunction != null)
        {
            m_isCallbaacked = true;
            
            m_TargetObj.SendMessage(m_sOKfunction);
        }

        if (s_FinishCallback != null)
        {
            s_FinishCallback();
        }

        // Closing always follows the callbacks, so the target receives its message before the
        // window goes away.
        ClickXButton();
    }

    public void ClickNOButton()
    {
        if (m_TargetObj != null
            &&
            m_sNOfunction != null)
        {
            m_isCallbaacked = true;
            
            m_TargetObj.SendMessage(m_sNOfunction);
        }

        if (s_FinishCallback != null)
        {
            s_FinishCallback();
        }

        ClickXButton();
    }

    /// <summary>
    /// Run by OnDestroy: a window that goes without a button's callback sends the NO method.
    /// </summary>
    void OnDestory()
    {
        // This sends nothing if a button already sent a method, or if there is no target or no NO
        // method.
        if (!m_isCallbaacked &&
            m_TargetObj != null
            &&
            m_sNOfunction != null)
        {
            m_TargetObj.SendMessage(m_sNOfunction);
        }
    }

    /// <summary>
    /// This is Unity's destroy hook; it only forwards to OnDestory.
    /// </summary>
    void OnDestroy()
    {
        OnDestory();
    }
    #endregion
}
