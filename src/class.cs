/*
 * 存放 常用的 委派 struct 或 class 等
 */
using UnityEngine;

//回浮點數傳遞 0.0~1.0
public delegate void VoidFloatCallBack(float fValue);
//回整數傳遞
public delegate void VoidIntCallBack(int iValue);
//回字串傳遞
public delegate void VoidStringCallBack(string sValue);
//回 bool 傳遞
public delegate void VoidBoolCallBack(bool bValue);
//回 JSON 傳遞
public delegate void VoidJSONCallBack(JSON jsonValue);
//回 (字串,JSON) 傳遞
public delegate void VoidStringAndJSONCallBack(string sValue,JSON jsonValue);
//回 空委派
public delegate void VoidEmptyCallBack();
//回 (JSON,額外的JSON) 傳入JSON
public delegate void VoidExtraJSONCallBack(JSON jsonValue, JSON jsonExtraValue);

/// <summary>
/// Delegate types with the same signature do not convert to each other. A VoidEmptyCallBack must be
/// wrapped to pass where UFinishRollingCB is expected.
/// </summary>
public delegate void UFinishRollingCB();

public delegate void URollingCB();
