/*
 * Shows either a user's profile or a notice about changing the connected account type, filled from
 * a JSON reply by InitUI. The Yes button tells Bind3PCtrl to handle the pending binding and the X
 * button tells it not to, both then closing the pop-up. Destroying it raises its finish event.
 */
using System;
using UnityEngine;

public class LoginUserInfoMessage : PopUpMessageBase
{
    public GameObject m_UserInfoObj;
    public UILabel m_UserCoinsLabel;
    public UILabel m_UserNameLabel;
    public UILabel m_UserIDLabel;
    public UILabel m_UserLvLabel;

    public GameObject m_NoticeObj;
    public UILabel m_NoticeContentLabel;

    public static event VoidEmptyCallBack s_FinishCallback;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        StartSound();
    }

    void OnDestroy()
    {
        // Raised on destroy rather than on disable, so listeners such as the login pop-up's Fin
        // run once the pop-up is gone.
        if (s_FinishCallback != null)
        {
            s_FinishCallback();
        }
    }

    public void InitUI(JSON json)
    {
        try
        {
            // A "nickname" field selects the profile view; without it the notice view is shown.
            if (json.fields.ContainsKey("nickname"))
            {
                m_UserInfoObj.SetActive(true);

                if (m_UserNameLabel != null && json.fields.ContainsKey("nickname"))
                {
                    // Each label is filled only when it is assigned and its field exists, as
                    // localized caption, colon and value.
                    m_UserNameLabel.text = MultLang.GetText(Txt.NAME) + ": " + json.ToString("nickname");
                }

                if (m_UserIDLabel != null && json.fields.ContainsKey("user_id"))
                {
                    m_UserIDLabel.text = MultLang.GetText(Txt.FRIEND_CODE) + ": " + json.ToString("user_id");
                }

                if (m_UserLvLabel != null && json.fields.ContainsKey("game_level"))
                {
                    m_UserLvLabel.text = MultLang.GetText(Txt.LEVEL) + ": " + json.ToString("game_level");
                }

                if (m_UserCoinsLabel != null && json.fields.ContainsKey("coin"))
                {
                    m_UserCoinsLabel.text = MultLang.GetText(Txt.COIN) + ": " + json.ToString("coin");
                }
            }
            else
            {
                m_NoticeObj.SetActive(true);
                string sMessage = MultLang.GetText(MultLangSet.Comm, Txt.CHANGE_CONNECT_TIP);
                // The tip text takes the new type as {0} and the original type as {1}.
                sMessage = string.Format(sMessage, json.ToString("new_type"), json.ToString("ori_type"));
                MultLang.SetLabel(m_NoticeContentLabel, sMessage);
            }
        }
        catch (Exception e)
        {
            // Any exception is logged and not rethrown, so the pop-up stays open with whatever was
            // filled before it.
            Debug.LogError(e.ToString());
        }
    }

    public void OnYesBtnClick()
    {
        Debug.Log("OnChangeUserInfoBtnClick");
        Bind3PCtrl.Instance.Handle();
        ClickXButton(null);
    }

    public void OnClickXButton()
    {
        Debug.Log("OnClickXButton");
        Bind3PCtrl.Instance.NotToHandle();
        ClickXButton(null);
    }
}
