/*
 * Shows an item's title and description in a popup that reuses the string message window's OK
 * wiring. The layout depends on how many newlines the description has. A short text goes into the
 * normal message view and scrollbar. A longer one goes into a taller view with its own scrollbar.
 * The base's single message label and two-button row are hidden, so only the OK and X buttons
 * remain.
 */
using UnityEngine;
using Ark;

public class ItemDetailMessageWindow : PopUpStringMessageWindow
{
	public static event VoidEmptyCallBack s_FinishCallback;

    public MultLangBehaviour m_MultLangTitleText;
    public MultLangBehaviour m_MultLangMsgText;
    public MultLangBehaviour m_MultLangMsgMoreLinesText;

    public GameObject m_ScrolBar;
    public GameObject m_MoreLinesScrolBar;
    /// <summary>
    /// The message is counted as having more lines than this when it holds more than 6 '\n'
    /// characters. For example, 7 newlines (8 visible lines) selects the more-lines view, while
    /// exactly 6 stays in the normal view.
    /// </summary>
    private const int iInMidLinesMax = 6;
    #region Init & Ctrl

    // Use this for initialization 
    public void InitUI(string sTitle, string sMsg, GameObject targetObj, string sFunction, bool bIsShowXBtn)
    {
        m_TargetObj = targetObj;
        m_sOKfunction = sFunction;
        m_XButton.SetActive(bIsShowXBtn);

        // The base label is only hidden here, and only when it is assigned. The title and text go
        // through the MultLang views below instead.
        if (m_MsgLabel != null)
        {
            m_MsgLabel.gameObject.SetActive(false);
        }
        m_OKButton.gameObject.SetActive(true);
        if (m_TWOButton != null)
        {
            m_TWOButton.gameObject.SetActive(false);
        }

        m_MultLangTitleText.SetLabelString("Title", sTitle.ToUpper());

        // This counts only '\n', so a message with no line breaks counts 0 and uses the normal
        // layout however long it is.
        int iLines = 0;

        for (int i = 0; i < sMsg.ToCharArray().Length; i++)
        {
            if (sMsg.ToCharArray()[i] == '\n')
            {
                iLines++;
            }
        }
        Debug.LogError("ItemDetailMessageWindow iLines: " + iLines);
        if (iLines > iInMidLinesMax)
        {
            m_ScrolBar.SetActive(false);
            m_MoreLinesScrolBar.SetActive(true);
            m_MultLangMsgText.gameObject.SetActive(false);
            m_MultLangMsgMoreLinesText.gameObject.SetActive(true);

            m_MultLangMsgMoreLinesText.SetLabelString("Msg", sMsg);
        }
        else
        {
            m_ScrolBar.SetActive(true);
            m_MoreLinesScrolBar.SetActive(false);
            m_MultLangMsgText.gameObject.SetActive(true);
            m_MultLangMsgMoreLinesText.gameObject.SetActive(false);

            m_MultLangMsgText.SetLabelString("Msg", sMsg);
        }
    }
    #endregion
}
