/*
 * Popup that lets a beginner pick slot games or the fish game, or confirm a skip; these are
 * recorded as 0, 1 or -1. When there are newbie coins to display, a coin panel replaces the
 * chooser first. Otherwise GoNextAction runs at once: it fires the stored callback a single time
 * with the recorded code, then calls ClickXButton. Sprite names are a base name plus a language
 * suffix. The help panel hides itself ten seconds after it is opened.
 */
using UnityEngine;
using System;
using System.Text;

/// <summary>
/// Beginners guide 2選1視窗
/// </summary>
public class BeginnersGuide2Choose1Message : PopUpMessageBase
{
    /// <summary> 跳過確認視窗 </summary>
    [SerializeField]
    private Transform m_ConfirmSkipWindowTf;

    /// <summary> 標題Label圖示 </summary>
    [SerializeField]
    private UISprite m_TitleSp;
    /// <summary> 標題Label圖示 </summary>
    [SerializeField]
    private UISprite m_SlotGameSp;
    [SerializeField]
    private UISprite m_OceanKingSp;

    /// <summary> 遊戲說明 </summary>
    [SerializeField]
    private Transform m_InstructionObj;

    [SerializeField]
    private Transform m_NewbieCoinObj;
    [SerializeField]
    private Transform m_2Choose1Obj;

    [SerializeField]
    private MultLangBehaviour m_NewbieCoinMultL;

    /// <summary> Callback </summary>
    private Action<int> m_Callback = null;
    /// <summary>
    /// Stays 999 until CallbackAction sets it, so calling GoNextAction before any choice passes 999
    /// to the callback.
    /// </summary>
    private int m_iChooiseAction = 999;

    private void Start()
    {
        SetUI();
    }
    public void SetCallback(Action<int> _Callback)
    {
        m_Callback = _Callback;
    }

    /// <summary>
    /// 設定UI
    /// </summary>
    private void SetUI()
    {
        StringBuilder strB = new StringBuilder();
        string strMultLang = GetMultLang; // 取得多國語系字串
        // Only the title sprite gets a _VN suffix; GetMultLang itself maps Vietnamese to _EN.
        if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
        {
            strMultLang = "_VN";
        }

        //標題
        m_TitleSp.spriteName = strB.Append("W1").Append(strMultLang).ToString();

        // Re-reading the suffix drops the Vietnamese override for the other two sprites, e.g.
        // Title_SlotGames_EN; resetting Length reuses the builder, without it each name would be
        // appended to the previous one.
        strMultLang = GetMultLang;
        strB.Length = 0;
        m_SlotGameSp.spriteName = strB.Append("Title_SlotGames").Append(strMultLang).ToString();

        strB.Length = 0;
        m_OceanKingSp.spriteName = strB.Append("Title_OceanKing2").Append(strMultLang).ToString();

        // Start in the chooser view; only CallbackAction shows the coin panel.
        m_2Choose1Obj.gameObject.SetActive(true);
        m_NewbieCoinObj.gameObject.SetActive(false);
    }


    /// <summary>
    /// 點擊老虎機
    /// </summary>
    public void ClickSlot()
    {
        CallbackAction(0);
        // The event is logged after CallbackAction, so the callback and ClickXButton may already
        // have run.
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.BEGINNER_GUIDE_2CHOOSE1_CLICK_SLOT, string.Empty, string.Empty, true);
    }

    /// <summary>
    /// 點擊海王捕魚
    /// </summary>
    public void ClickOceanKing()
    {
        CallbackAction(1);
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.BEGINNER_GUIDE_2CHOOSE1_CLICK_FISH, string.Empty, string.Empty, true);
    }

    /// <summary>
    /// 顯示跳過確認視窗
    /// </summary>
    public void ClickSkip()
    {
        // Only shows the confirmation; nothing is recorded until ClickConfirmSkip.
        m_ConfirmSkipWindowTf.gameObject.SetActive(true);
    }

    /// <summary>
    /// 取消跳過
    /// </summary>
    public void CancleSkip()
    {
        m_ConfirmSkipWindowTf.gameObject.SetActive(false);
    }

    /// <summary>
    /// 確認跳過
    /// </summary>
    public void ClickConfirmSkip()
    {
        CallbackAction(-1);
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.BEGINNER_GUIDE_2CHOOSE1_CLICK_SKIP, string.Empty, string.Empty, true);
    }

    /// <summary>
    /// Stores the code, then either shows the coin panel and hides the chooser and skip
    /// confirmation, leaving GoNextAction to a later call, or goes on at once when the amount is
    /// zero or less. "N0" gives group separators and no decimals, e.g. 12345 shows as 12,345 under
    /// an English culture.
    /// </summary>
    private void CallbackAction(int _iAction)
    {
        m_iChooiseAction = _iAction;

        if (UserData.Instance.m_dDisplayNewbieCoin > 0)
        {
            m_NewbieCoinMultL.SetLabelString("Coin", UserData.Instance.m_dDisplayNewbieCoin.ToString("N0"));

            m_NewbieCoinObj.gameObject.SetActive(true);
            m_2Choose1Obj.gameObject.SetActive(false);
            m_ConfirmSkipWindowTf.gameObject.SetActive(false);
        }
        else
        {
            GoNextAction();
        }
    }

    /// <summary>
    /// The callback is cleared after use, so later calls skip it; ClickXButton is called with null
    /// either way.
    /// </summary>
    public void GoNextAction()
    {
        /* 執行Callback */
        if (m_Callback != null)
        {
            m_Callback(m_iChooiseAction);
            m_Callback = null;
        }
        ClickXButton(null);
    }

    /// <summary>
    /// 取得多國語系字串
    /// </summary>
    public string GetMultLang
    {
        // Simplified Chinese maps to _CHS, traditional to _CHT and Japanese to _JA; every other
        // language maps to _EN.
        get
        {
            string strMultLang;
            if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S)
            {
                strMultLang = "_CHS";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
            {
                strMultLang = "_CHT";
            }
            else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP)
            {
                strMultLang = "_JA";
            }
            else
            {
                strMultLang = "_EN";
            }
            return strMultLang;
        }
    }

    /// <summary>
    /// 按下說明
    /// </summary>
    public void OnHelpClick()
    {
        // Acts only when the panel exists and is hidden, so clicks while it is open neither log
        // again nor restart the timer.
        if (m_InstructionObj != null && !m_InstructionObj.gameObject.activeSelf)
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.BEGINNER_GUIDE_2CHOOSE1_CLICK_HELP, string.Empty, string.Empty, true);

            m_InstructionObj.gameObject.SetActive(true);
            // Cancelling first keeps at most one hide pending, so the panel hides ten seconds
            // after the latest opening.
            CancelInvoke("InstructionObjInvisable");
            Invoke("InstructionObjInvisable", 10);
        }
    }

    /// <summary>
    /// 說明點擊關閉
    /// </summary>
    public void OnInstructionObjClick()
    {
        // Does not cancel the pending hide; the next OnHelpClick cancels and restarts it.
        m_InstructionObj.gameObject.SetActive(false);
    }

    /// <summary>
    /// 說明消失
    /// </summary>
    private void InstructionObjInvisable()
    {
        m_InstructionObj.gameObject.SetActive(false);
    }
}
