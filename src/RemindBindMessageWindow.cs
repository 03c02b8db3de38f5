/*
 * Shows the bind reminder popup. Start sets layering, the black block, sound and a static lobby
 * bar. InitUI then adjusts the layout for CN players and writes the bind reward into each label.
 * Root records the user type, saves the current time as the last reminder and flags it as shown
 * for this login. On destroy the lobby bar is released, the lobby check resumes through
 * RemindBindMessageCtrl and PurchaseManager moves to its next state.
 */
using UnityEngine;
using System;


public class RemindBindMessageWindow : PopUpMessageBase
{
  /// <summary>
  /// Holds the user type passed to Root and the last tapped button as a BtnInt value.
  /// </summary>
  private LogData m_LogData = new LogData();

  #region member value
  public Transform[] m_DisableCNObjTf = null;
  public Transform m_ChangePositionCNObjTf = null;
  public Transform m_NoEmailBtnRootTf = null;
  public Transform m_NormalBtnRootTf = null;
  #endregion

  public UILabel[] m_BindRewardLabelAry = null;

  public GameObject m_WeChatObj = null;

  [Serializable]
  public class MultLanLabel
  {
    public Transform m_Root = null;
    public UILabel[] m_UILabelAry = null;
  }

  private enum BtnInt
  {
    /// <summary>
    /// CANCLE is 0, the value ClickCancleBtn writes directly.
    /// </summary>
    CANCLE,
    FACEBOOK,
    TWITTER,
    EMAIL,
    WECHAT
  }


  #region  MonoBehaviour Function
  void Start()
  {
    SortPanelDepth();
    //是否需要黑幕
    ShowBlackScreenBlock(true);
    StartSound();
    EfficacyControler.SetLobbyBarPanelStatic(true);
    InitUI();
  }
  #endregion


  #region Init UI Function
  void InitUI()
  {
    // For an IP country of CN, some objects are hidden and one is moved to (80, -190). The WeChat
    // object is then shown for every country.
    if (UserData.Instance.m_sIPCountry == "CN")
    {
      ChangeUIForCN();
    }

    m_WeChatObj.SetActive(true);

    for (int i = 0; i < m_BindRewardLabelAry.Length; i++)
    {
      // Every label gets the same server bind reward, formatted with separators and no decimals.
      m_BindRewardLabelAry[i].text = ArgsCtrl.Instance.m_dBindReward.ToString("N0");
    }
  }

  void SetBtnUI()
  {
    bool bCnt = ArgsCtrl.Instance.m_isShowBindEmailBtn;
    m_NoEmailBtnRootTf.gameObject.SetActive(!bCnt);
    m_NormalBtnRootTf.gameObject.SetActive(bCnt);
  }

  /// <summary>
  /// For 中國 需要修該UI 
  /// </summary>
  void ChangeUIForCN()
  {
    for (int i = 0; i < m_DisableCNObjTf.Length; i++)
    {
      m_DisableCNObjTf[i].gameObject.SetActive(false);
    }
    m_ChangePositionCNObjTf.localPosition = new Vector3(80f, -190f);
  } 
  #endregion


  //全部的都進來
  public void Root(RemindBindMessageCtrl.RemindBindData _Data)
  {
    RecLog(_Data);
    // IsNeetToRemindBind measures its three-day and one-day throttles from this saved time.
    SetLocalRemindBindLastTime();
    SetLocalFlag();
  }

  void RecLog(RemindBindMessageCtrl.RemindBindData _Data)
  {
    m_LogData.m_iType = (int)_Data.m_Type;
  }

  void SetLocalRemindBindLastTime()
  {
    int iNowUnixTimeStampInSeconds = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
    Local.SetInt(SaveType.LAST_TIME_REMIND_BIND, iNowUnixTimeStampInSeconds);
  }

  /// <summary>
  /// 設置此次登入不要再出現
  /// </summary>
  void SetLocalFlag()
  {
    WorkOrderCtrl.Instance.m_isShowRemindBindBefore = true;
  }



  #region From NGIU
  public void ClickCancleBtn()
  {
    m_LogData.m_iClickBtn = 0;
    //因為離線才會進來離線重連之後要再觸發找工單
    ClickCancelButton();
  }

  public void ClickFacebookBtn()
  {
    // The bind buttons only log the choice and start the third-party or email flow. They do not
    // close the popup here.
    m_LogData.m_iClickBtn = (int)BtnInt.FACEBOOK;
    Bind3PCtrl.Instance.GetFBLogin();
  }

  public void ClickTwitterBtn()
  {
    m_LogData.m_iClickBtn = (int)BtnInt.TWITTER;
    Bind3PCtrl.Instance.GetTWData();
  }

  public void ClickWeChatBtn()
  {
    m_LogData.m_iClickBtn = (int)BtnInt.WECHAT;
    Bind3PCtrl.Instance.GetWeChatData();
  }

  public void ClickEmailBtn()
  {
    m_LogData.m_iClickBtn = (int)BtnInt.EMAIL;
    PopUpMessageCtrl.ShowLoginPanelMessage(PopUpMessageCtrl.LoginPanelType.DALVEREX_LOGIN_MESSGAE, null, null, true);
  }
  #endregion

  void SendLog()
  {
  }


  void OnDestroy()
  {
    SendLog();
    // Order on destroy: release the static lobby bar, then let the lobby resume, then advance the
    // purchase flow.
    EfficacyControler.SetLobbyBarPanelStatic(false);
    RemindBindMessageCtrl.RemindFinish();
    PurchaseManager.GoNextState();
  }

  //只用在這邊方便之後除錯用
  private class LogData
  {
    public int m_iType = -1;
    public int m_iClickBtn = -1;
  }
}
