/*
 * Decides whether a Device or Guest login should be reminded to bind an account.
 * IsNeetToRemindBind classifies the user by pay status and account age, then throttles by the last
 * saved reminder time. IsNeetToRemindBindAfterPay checks only login type, multiplayer state and
 * the server flag. In both, a false ArgsCtrl.m_isRemindBind suppresses the reminder. RemindFinish
 * resumes the lobby work check when the lobby is waiting on the reminder.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Ark;
using DG.Tweening;

/// <summary>
/// 付錢完-提醒綁定相關 ctrl
/// PC 因為會強制登入 所以應該不會有其他類型出現 
/// </summary>
public class RemindBindMessageCtrl
{
  public class RemindBindData
  {
    public bool m_isNeedToRemindBind = false;
    public GuestUserType m_Type = GuestUserType.NONE;
  }

  /// <summary>
  /// 玩家類型
  /// 非付錢 (PC 專用)
  ///   未註冊
  ///     14天之內的 
  ///     14天之外的 
  /// 付錢玩家
  ///   1. 有綁定 (付錢完不顯示) (PC 不會有此類型)
  ///   2. 未綁定 
  ///     七天之內 
  ///     超過七天 
  /// </summary>
  public enum GuestUserType
  {
    NO_PAY_CREATE_ACCOUNT_IN_14DAYS = 0,
    NO_PAY_CREATE_ACCOUNT_OUT_14DAYS = 1,
    PAY_AND_GUEST = 2,
    PAY_CREATE_ACCOUNT_IN_7DAYS = 3,
    PAY_CREATE_ACCOUNT_OUT_7DAYS = 4,
    /// <summary>
    /// NONE is what GetGuestUserType returns when the account creation time is -1.
    /// </summary>
    NONE = 5,
  }

  static public RemindBindData IsNeetToRemindBindAfterPay
  {
    get
    {
      RemindBindData RtnData = new RemindBindData();

      // Any login type other than Device or Guest starts with no reminder.
      if (NetCnct.Instance.m_LoginType != Ark.ArkClient.LoginType.Device &&
          NetCnct.Instance.m_LoginType != Ark.ArkClient.LoginType.Guest)
      {
        RtnData.m_isNeedToRemindBind = false;
      }
      else
      {
        // 根據策略 綁定三方之後不會提示 
        RtnData.m_isNeedToRemindBind = true;
      }

      // A multiplayer game overrides the result to no reminder, whatever the login type.
      if (DragonCtrl.State == DragonCtrl.DragonState.MULTI_PLAYER_GAME)
      {
        RtnData.m_isNeedToRemindBind = false;
      }

      if (ArgsCtrl.Instance.m_isRemindBind == false)
      {
        RtnData.m_isNeedToRemindBind = false;
      }
      return RtnData;
    }
  }

  // 是否需要提示 綁定好處
  static public RemindBindData IsNeetToRemindBind
  {
    get
    {
      RemindBindData RtnData = new RemindBindData();
      // Other login types return at once, keeping type NONE.
      if (NetCnct.Instance.m_LoginType != Ark.ArkClient.LoginType.Device && 
          NetCnct.Instance.m_LoginType != Ark.ArkClient.LoginType.Guest)
      {
        RtnData.m_isNeedToRemindBind = false;
        return RtnData;
      }

      int iOneDaySec = 86400;
      int iThreeDaySec = 259200;
      RtnData.m_Type = GetGuestUserType;
      bool isInTime = false;
      int iTime = 0;

      // Seconds since the Unix epoch, cast to int.
      int iNowUnixTimeStampInSeconds = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
      // The reminder window saves this epoch second when it was last shown.
      int iLastRemindTime = Local.GetInt(SaveType.LAST_TIME_REMIND_BIND);

      // An unpaid account younger than 14 days is reminded only when more than 259200 s have
      // passed since the last reminder. A paid account in its early window needs more than 86400
      // s. Older accounts of either kind are reminded every time. PAY_AND_GUEST and NONE stay
      // false.
      if (RtnData.m_Type == GuestUserType.NO_PAY_CREATE_ACCOUNT_IN_14DAYS)
      {
        iTime = iThreeDaySec;
        if (iNowUnixTimeStampInSeconds - iLastRemindTime > iTime)
          RtnData.m_isNeedToRemindBind = true;
      }
      else if (RtnData.m_Type == GuestUserType.NO_PAY_CREATE_ACCOUNT_OUT_14DAYS)
      {
        RtnData.m_isNeedToRemindBind = true;
      }
      else if (RtnData.m_Type == GuestUserType.PAY_CREATE_ACCOUNT_IN_7DAYS)
      {
        iTime = iOneDaySec;
        if (iNowUnixTimeStampInSeconds - iLastRemindTime > iTime)
          RtnData.m_isNeedToRemindBind = true;
      }
      else if (RtnData.m_Type == GuestUserType.PAY_CREATE_ACCOUNT_OUT_7DAYS)
      {
        RtnData.m_isNeedToRemindBind = true;
      }

      // The server flag overrides every branch above.
      if (ArgsCtrl.Instance.m_isRemindBind == false)
      {
        RtnData.m_isNeedToRemindBind = false;
      }

      return RtnData;
    }
  }
  
  static private void Test(RemindBindData _Data)
  {
    _Data.m_isNeedToRemindBind = true;
  }
 
  /// <summary>
  /// 得到匿名用戶類型
  /// </summary>
  static private GuestUserType GetGuestUserType
  {
    get
    {
      // iOneDaySec holds 604800 seconds here, so a paid account up to seven days old counts as
      // IN_7DAYS.
      int iOneDaySec = 604800;
      int iTwoWeekSec = 1209600;
      GuestUserType RtnType = GuestUserType.NONE;

      UserData Data = UserData.Instance;

      // A VIP level above 1 counts as paying; level 1 or lower counts as unpaid.
      bool isPay = Data.m_iVIPLv > 1 ? true : false; 
      int iCreateAccountTime = Data.m_iCreatAccountTime;

      if (iCreateAccountTime == -1)
      {
        RtnType = GuestUserType.NONE;
        return RtnType;
      }

      int iNowUnixTimeStampInSeconds = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
      
      // Example: an unpaid account created ten days ago gives 864000 s. That is within 1209600, so
      // the result is NO_PAY_CREATE_ACCOUNT_IN_14DAYS.
      int iTimeDiff = iNowUnixTimeStampInSeconds - iCreateAccountTime;
      if (isPay)
      {
        if (iTimeDiff <= iOneDaySec)
        {
          RtnType = GuestUserType.PAY_CREATE_ACCOUNT_IN_7DAYS;
        }
        else
        {
          RtnType = GuestUserType.PAY_CREATE_ACCOUNT_OUT_7DAYS;
        }
      }
      else
      {
        if (iTimeDiff <= iTwoWeekSec)
        {
          RtnType = GuestUserType.NO_PAY_CREATE_ACCOUNT_IN_14DAYS;
        }
        else
        {
          RtnType = GuestUserType.NO_PAY_CREATE_ACCOUNT_OUT_14DAYS;
        }
      }
      return RtnType;
    }
  }

  static public void RemindFinish()
  {
    // The work check restarts only when the lobby exists and sits in REMIND_BIND; otherwise
    // nothing happens.
    if (LobbyHost.MonoRef != null)
    {
      if (LobbyHost.MonoRef.GetLobbyState() == LobbyHost.LobbyState.REMIND_BIND)
      {
        LobbyHost.MonoRef.RemoteCheckWork();
      }
    }
  }
}
