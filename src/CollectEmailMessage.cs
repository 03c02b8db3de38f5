/*
 * Email collection popup that puts a localized placeholder in the input and hides the thanks
 * window on start, then shows that window when Submit is clicked.
 */
using UnityEngine;

public class CollectEmailMessage : PopUpMessageBase
{
    public UIInput m_input;
    public GameObject m_ThanksWindow;
    // Use this for initialization
    void Start()
    {
        string vStr = MultLang.GetText(MultLangSet.Comm, Txt.PLEASE_ENTER_YOUR_EMAIL_HERE);
        m_input.defaultText = vStr;
        MultLang.SetLabel(m_input.label, vStr);

        m_ThanksWindow.SetActive(false);
    }
    public void ClickSubmit()
    {
        m_ThanksWindow.SetActive(true);       
    }

    public void ClickClose()
    {
    }
    public void ClickOK()
    {
    }
}
