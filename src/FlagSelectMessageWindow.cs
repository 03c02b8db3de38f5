/*
 * A popup that lets the user choose a display country from a grid of flags. On Start it builds one
 * button per table entry except key "00", preselects the user's current custom country and scrolls
 * to it. Tab positions are zero-based while FlagCtrl's "no" values are used as one-based, so each
 * lookup adds or subtracts one. Confirming sends the selected key through FlagCtrl, and the reply
 * comes back through the static event, which then refreshes the profile window and closes the
 * popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlagSelectMessageWindow : PopUpMessageBase
{
    public UIGrid m_FlagRoot;
    public UIPanel m_ScrollView;

    public TabButtonManager m_TabButtonManager;
    public GameObject m_FlagPrefab;

    // For default select
    public UILabel m_ChooseCountryLabel;
    public int m_iDefaultCountry;

    IDictionary<string, object> m_FlagDataDic;
    public ProfileMessageWindow m_PersonalInfoMessage;
    string flag = "flag";
    FlagCtrl m_Ctrl = FlagCtrl.Instance;

    void Start()
    {
        SortPanelDepth();

        ShowBlackScreenBlock(true);
        StartSound();

        FlagInit();
    }

    #region Flag Init Method
    void FlagInit()
    {
        m_FlagDataDic = FlagCtrl.Instance.FlagDataDic;

        if (m_FlagDataDic == null)
        {
            Debug.LogError("m_FlagDataDic :: null");
            return;
        }

        // i also advances for the skipped "00" entry, so each button's tab index equals its
        // entry's position in enumeration order.
        int i = 0;
        foreach (string sKey in m_FlagDataDic.Keys)
        {
            if (System.Convert.ToString(sKey) != "00")
            {
                GameObject flag_e = Instantiate(m_FlagPrefab);
                if (flag_e != null)
                {
                    flag_e.transform.parent = m_FlagRoot.gameObject.transform;
                    flag_e.transform.localScale = Vector3.one;
                    flag_e.transform.localPosition = Vector3.zero;
                    flag_e.name = i.ToString();

                    FlagBtn flagBtn = flag_e.GetComponentInChildren<FlagBtn>();
                    // Each button's sprite comes from the entry's file name, including any
                    // override for the user's IP country.
                    flagBtn.m_Flag.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(sKey);
                    m_TabButtonManager.AddObjToTabList(flag_e.gameObject, i);
                }
            }

            i += 1;
        }

        m_FlagRoot.Reposition();
        m_iDefaultCountry = FlagCtrl.Instance.GetIndexByCountryKey(UserData.Instance.m_sCustomCountryKey);

        if (m_iDefaultCountry - 1 < m_FlagDataDic.Count)
        {
            // A country number of 0 or less gives -1, meaning no default; otherwise the number is
            // decremented, so "no" 7 selects tab 6.
            m_TabButtonManager.m_iDefaultSelectIndex = m_iDefaultCountry <= 0 ? -1 : m_iDefaultCountry - 1;
            m_TabButtonManager.Reset();
        }
        // Shows the preselected country's name in the label, using the same zero-based index.
        TabButtonPress(m_iDefaultCountry - 1);
        SetScrollPosition();
    }

    void SetScrollPosition()
    {
        // m_iDefaultCountry is passed without subtracting one, unlike the tab selection.
        float fCurPosition = GetFlagPositionByIndex(m_iDefaultCountry);
        m_ScrollView.gameObject.transform.localPosition = new Vector3(0f, fCurPosition, 0f);
        // Moving the panel and shifting clipOffset by the opposite amount scrolls the content
        // while the visible clip area stays in place.
        m_ScrollView.clipOffset = new Vector2(0f, -fCurPosition);
    }
    #endregion Flag Init Method

    public void ClickOKButton()
    {
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CONFIRM_NATIONAL_FLAG, string.Empty, string.Empty, false);
        ShowLoadingScreenBlock(true);
        // The zero-based selection is converted back to a one-based number to find the country
        // key.
        m_Ctrl.SendSetUserDisplayCountry(FlagCtrl.Instance.GetCountryKeyByIndex(m_TabButtonManager.GetNowSelect() + 1));
    }

    public void TabButtonPress(int _iSelectIndex)
    {
        m_ChooseCountryLabel.text = FlagCtrl.Instance.GetCountryNameByIndex(_iSelectIndex + 1);
    }

    #region Get PosY Of Flag Method
    float GetFlagPositionByIndex(int _iIndex)
    {
        float fCurPosition;
        // Rows hold six flags (integer division). Rows below 5 stay at the top. Rows past Count/6
        // - 2 pin to the bottom, and the rest put the row two below the top. For example, with 120
        // entries, index 60 is row 10, giving 8 cell heights, while index 115 is row 19 (above
        // 18), giving 15.5 cell heights.
        if ((_iIndex / 6) - 2 < 3)
        {
            fCurPosition = 0f;
        }
        else if ((_iIndex / 6) > (m_FlagDataDic.Count / 6) - 2)
        {
            fCurPosition = ((m_FlagDataDic.Count / 6) - 4.5f) * m_FlagRoot.cellHeight;
        }
        else
        {
            fCurPosition = ((_iIndex / 6) - 2) * m_FlagRoot.cellHeight;
        }

        return fCurPosition;
    }
    #endregion Get PosY Of Flag Method

    void UserDisplayCountryCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        // Runs after FlagCtrl has stored the new key. It refreshes the profile, hides the loading
        // block shown by ClickOKButton, then closes.
        JSON data = (JSON)cmdData["data"];
        UpdatePersonalCountryDisplay();
        ShowLoadingScreenBlock(false);
        base.ClickXButton(null);
    }

    void UpdatePersonalCountryDisplay()
    {
        if (m_PersonalInfoMessage != null)
        {
            m_PersonalInfoMessage.UpdateCountryDisplay();
        }
    }

    #region RegisterCallBack
    void OnEnable()
    {
        // Paired with OnDisable, so a closed window stops receiving replies.
        FlagCtrl.s_UserDisplayCountryCallback += UserDisplayCountryCallback;
    }

    void OnDisable()
    {
        FlagCtrl.s_UserDisplayCountryCallback -= UserDisplayCountryCallback;
    }
    #endregion RegisterCallBack
}
