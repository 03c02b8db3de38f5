/*
 * Shows a popup with a friend's name, passed through CnBanWords, in one label and the localized
 * OTHER_SIDE_FRIEND_FULL text in the other.
 */
using UnityEngine;

public class PopUpFriendFullMessageWindow : PopUpMessageBase
{
    public UILabel m_NameLabel;
    public UILabel m_BlaBlaText;

    #region Init & Ctrl

    // Use this for initialization 
    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
    }

    public void InitUI(string _sName)
    {
        string Temp = "Your friend" + "\n" + CnBanWords.Instance.GetCNModifyWords(_sName);
        MultLang.SetLabel(m_NameLabel, Temp);
        string tempMensaje = string.Empty;
        tempMensaje = MultLang.GetText(Txt.OTHER_SIDE_FRIEND_FULL);
        // The name label already shows the friend, so the exact prefix "Your friend {0} " is cut
        // from the localized text. A translation without that exact prefix is shown unchanged.
        tempMensaje = tempMensaje.Replace("Your friend {0} ", string.Empty);
        MultLang.SetLabel(m_BlaBlaText, tempMensaje);
    }
    #endregion
}
