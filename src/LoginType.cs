using UnityEngine;

/// <summary>
/// 登入顯示類型(用按鈕狀態來分顯示類型，保留可能之後GameCenter會使用特殊顯示需求)
/// </summary>
public enum LoginType
{
    /// <summary>
    /// 預設(失敗狀態)
    /// </summary>
    Default = -1,
    /// <summary>
    /// 訪客登入
    /// </summary>
    GuestLogin = 1 << 0,
    /// <summary>
    /// 粉絲登入
    /// </summary>
    FacebookLogin = 1 << 1,
    /// <summary>
    /// 使用FBID登入
    /// </summary>
    FBIDLogin = 1 << 2,
    /// <summary>
    /// 使用IGSID登入
    /// </summary>
    IGSIDLogin = 1 << 3,
    /// <summary>
    /// 使用TWITTERID登入
    /// </summary>
    TWITTERIDLogin = 1 << 4,
    /// <summary>
    /// FACEBOOKLogin && FBIDLogin
    /// </summary>
    FB = GuestLogin + FacebookLogin + FBIDLogin - 1,
    /// <summary>
    /// FACEBOOKLogin && FBIDLogin && TWITTERIDLogin
    /// </summary>
    FB_or_TW = GuestLogin + FacebookLogin + FBIDLogin + TWITTERIDLogin - 1,

    /// <summary>
    /// FACEBOOKLogin && FBIDLogin && IGSIDLogin
    /// </summary>
    FB_or_DALVEREX = GuestLogin + FacebookLogin + FBIDLogin + IGSIDLogin - 1,
    /// <summary>
    /// IGSIDLogin && TWITTERIDLogin
    /// </summary>
    DALVEREX_or_TW = GuestLogin + IGSIDLogin + TWITTERIDLogin - 1,
    /// <summary>
    /// FACEBOOKLogin && FBIDLogin && IGSIDLogin && TWITTERIDLogin
    /// </summary>
    ThridParty = GuestLogin + FacebookLogin + TWITTERIDLogin + FBIDLogin+ IGSIDLogin - 1,
    /// <summary>
    /// 訪客/粉絲/IDLogin
    /// </summary>
    MAX = GuestLogin + FacebookLogin + FBIDLogin + IGSIDLogin + TWITTERIDLogin
}
