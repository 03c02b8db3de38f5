/*
 * Fires the gift box's "Open" trigger and calls the supplied callback 1.5 seconds later; the
 * pending wait is stopped if the object is destroyed first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyBonusVer2GiftCtrl : MonoBehaviour
{
    private System.Action m_FinishedCallBack;
    [SerializeField]
    private Animator m_GiftBoxAni;
    private Coroutine m_WaitOpenCoroutine;

    public void OpenGift(System.Action _EventCallBack)
    {
        m_GiftBoxAni.SetTrigger("Open");
        // The callback is read when the wait ends, so a second call before then makes both waits
        // invoke the newer callback.
        m_FinishedCallBack = _EventCallBack;
        m_WaitOpenCoroutine =  StartCoroutine(WaitOpenGift());
    }

    IEnumerator WaitOpenGift()
    {
        yield return new WaitForSeconds(1.5f);
        if (m_FinishedCallBack != null)
        {
            m_FinishedCallBack();
        }
    }

    private void OnDestroy()
    {
        if (m_WaitOpenCoroutine != null)
        {
            StopCoroutine(m_WaitOpenCoroutine);
        }
    }
}
