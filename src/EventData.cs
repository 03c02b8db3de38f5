/*
 * Pairs an event callback, which receives a JSON object and a raw string, with a parse flag given
 * at construction.
 */
using UnityEngine;

public class EventData
{
    public delegate void HandleEventCallbackDelegate(JSON  values, string sValues);
    public HandleEventCallbackDelegate m_func;
    public bool m_bIsJsonParse = true;            //是否對value進行轉換

    public EventData(HandleEventCallbackDelegate func,bool bIsJsonParse)
    {
        m_func = func;
        m_bIsJsonParse = bIsJsonParse;
    }
}
