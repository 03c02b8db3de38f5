/*
 * Works like EventData, except the callback also receives a call-tag string before the JSON object
 * and the raw string.
 */
using UnityEngine;

public class FBEventData
{
    public delegate void HandleEventCallbackDelegate(string sCallTag, JSON values, string sValues);
    public HandleEventCallbackDelegate m_func;
    public bool m_bIsJsonParse = true;            //是否對value進行轉換

    public FBEventData(HandleEventCallbackDelegate func, bool bIsJsonParse)
    {
        m_func = func;
        m_bIsJsonParse = bIsJsonParse;
    }
}
