/*
 * Reports an NGUI button's serialized ID to the callback given to SetIntClickEvent, and clears
 * that callback when the object is destroyed.
 */
using UnityEngine;
using System;

public class FH_NGUIButtonEventID : MonoBehaviour
{
    #region variable
    public Action<int> m_SendIDCallback;
    //NGUI 按鈕的 ID
    [SerializeField]
    private int m_iBtnID;
    #endregion

    #region Method
    void OnDestroy()
    {
        m_SendIDCallback = null;
    }

    public void SetIntClickEvent(Action<int> ClickEvent)
    {
        m_SendIDCallback = ClickEvent;
    }

    public void OnClickButton()
    {
        if (m_SendIDCallback != null) m_SendIDCallback(m_iBtnID);
    }

    #endregion
}
