using UnityEngine;


/// <summary>
/// 彈跳視窗開啟的回調
/// </summary>
/// <param name="vIsOn">是否開啟</param>
public delegate void PopupStatusCallback(bool vIsOn, JSON vPopupStatus = null);
