/*
 * Birthday popup that drives LuckyDayCtrl. Init points the controller's delegates at this window's
 * methods, shows a loading block and asks for the pending coin reward, which SetCoinReward then
 * displays. Sending a valid date blocks input until BirthDayCallBack plays a coin animation and
 * closes this window and the profile window. An error reply goes to LuckyErrorWindow on the same
 * object, and OnDestroy clears the delegates.
 */
using System;
using UnityEngine;


public class LuckyDayWindow : PopUpMessageBaseData
{

    LuckyDayCtrl m_Ctrl;
    public DayScrollCtrl m_DayScrollCtrl;
    [SerializeField]
    LuckyErrorWindow m_StringMsgWindow;
    public Transform m_CoinTf;
    public UIButton m_SendLuckyDayBtn;
    public UILabel m_CoinLabel;
    public UIWidgetGrid m_CoinWidget;
    string m_sCoin;

    private void Start()
    {
        Init();
    }



    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        SortPanelDepth();
        m_Ctrl = LuckyDayCtrl.Instance;
        RegisterAction();
        // SetCoinReward hides this block again once the reward reply arrives.
        ShowLoadingScreenBlock(true);
        m_Ctrl.OnSendCoinReward();
    }
    /// <summary>
    /// 退出
    /// </summary>
    private void OnDestroy()
    {
        UnregisterAction();

        // On close, a lobby that is not idle is asked to run its remote check.
        if (LobbyHost.MonoRef != null && LobbyHost.MonoRef.GetLobbyState() != LobbyHost.LobbyState.IDLE)
        {
            LobbyHost.MonoRef.RemoteCheckWork();
        }
    }

    // 註冊事件
    void RegisterAction()
    {
        m_Ctrl.SendBirthDay = SendBirthDay;
        m_Ctrl.GetStatus = GetBirthStatus;
        m_Ctrl.ShowErrorStringMsg = OnShowStringMsg;
        m_Ctrl.BirthDayCallBack = BirthDayCallBack;
        m_Ctrl.SendCoinReward = SetCoinReward;
    }
    // 取消註冊
    void UnregisterAction()
    {
        m_Ctrl.SendBirthDay = null;
        m_Ctrl.GetStatus = null;
        m_Ctrl.ShowErrorStringMsg = null;
        m_Ctrl.BirthDayCallBack = null;
        m_Ctrl.SendCoinReward = null;
    }

    // 顯示錯誤訊息
    private void OnShowStringMsg(string _sMsg, int _iId)
    {
        // Looks up LuckyErrorWindow on this same GameObject, and that class looks up this one the
        // same way, so both must sit on one object.
        GetComponent<LuckyErrorWindow>().ShowAndUpdateUI(_sMsg, _iId, null);
    }

    /// <summary>
    /// 傳送日期
    /// </summary>
    public void SendBirthDay()
    {
        if (m_DayScrollCtrl.CheckDay())
        {
            // The loading block and disabled button keep the date from being sent twice; the
            // window closes on success, so the button is not re-enabled here.
            ShowLoadingScreenBlock(true);
            BaseFunc.SetButtonEnble(m_SendLuckyDayBtn, false);
            m_Ctrl.SendPlayerBirth(m_DayScrollCtrl.m_sBirthDate);
        }
    }

    /// <summary>
    /// 日期傳送完成
    /// </summary>
    public void BirthDayCallBack()
    {
        ShowLoadingScreenBlock(false);
        PlayCoinFly();
        ClickXButton();

        if (ProfileMessageWindow.MonoRef != null)
        {
            ProfileMessageWindow.MonoRef.ClickXButton();
        }
    }

    /// <summary>
    /// 試圖從後台取得生日數據
    /// </summary>
    public void GetBirthStatus()
    {
        m_Ctrl.GetBirthStatus();
    }

    /// <summary>
    /// 關閉
    /// </summary>
    public void ClickClose()
    {
        ClickXButton();
    }


    /// <summary>
    /// 關閉自己跟個人訊息
    /// </summary>
    public void ClickCloseAll()
    {
        ClickXButton();

        if (ProfileMessageWindow.MonoRef != null)
        {
            ProfileMessageWindow.MonoRef.ClickXButton();
        }
    }

    /// <summary>
    /// 設定領取獎金
    /// </summary>
    /// <param name="coin"></param>
    private void SetCoinReward(double coin)
    {
        // Formats with group separators, for example 1234567 becomes 1,234,567 under a culture
        // that groups with commas.
        m_CoinLabel.text = string.Format("{0:0,0}", coin);
        m_CoinWidget.InitSize();
        ShowLoadingScreenBlock(false);
    }

    private void PlayCoinFly()
    {
        Vector3 v3 = m_CoinTf.position;
        Vector2 StartPoint = new Vector2(v3.x, v3.y);
        Vector2 MidPoint = new Vector2(v3.x, v3.y + 0.03f);
        Vector2 EndPoint = new Vector2(MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.x,
                                        MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.y);
        // Random.Range with int bounds excludes the upper one, so 4 to 6 coins fly; the mid point
        // sits 0.03 units above the start.
        CoinFly.Begin(UnityEngine.Random.Range(4, 7),
            StartPoint, MidPoint, EndPoint, null, true);
    }
}
