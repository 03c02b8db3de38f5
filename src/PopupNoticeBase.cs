/*
 * A notice that closes itself: a coroutine fades the object in, holds it, fades it out and
 * destroys it, and a click can cut this short.
 */
using UnityEngine;
using System.Collections;

public class PopupNoticeBase : MonoBehaviour {
    [SerializeField]
    protected float m_fFadeInDurationTime = 0.3f;//淡入秒數

    [SerializeField]
    protected float m_fShowDurationTime = 6f;//顯示秒數

    [SerializeField]
    protected float m_fFadeOutDurationTime = 0.5f;//淡出秒數

    public Transform m_UIRoot;

    private Coroutine m_Cor;

    /// <summary>
    /// Any running schedule is stopped first, so only one timeline drives the notice.
    /// </summary>
    protected void StartShowAndSetSchedule(float _fFadeInDurationTime = 0.1f, float _fShowDurationTime = 6f, float _fFadeOutDurationTime = 0.5f) {
        if (m_Cor != null) {
            StopCoroutine(m_Cor);
        }
        m_Cor = StartCoroutine(StartShowAndSetScheduleCor(_fFadeInDurationTime, _fShowDurationTime, _fFadeOutDurationTime));
    }

    /// <summary>
    /// The fade-in is not awaited, so its time overlaps the show time. With the defaults 0.1, 6 and
    /// 0.5, the object is destroyed about 6.5 seconds after the call.
    /// </summary>
    private IEnumerator StartShowAndSetScheduleCor(float _fFadeInDurationTime, float _fShowDurationTime, float _fFadeOutDurationTime) {
        FadeIn(_fFadeInDurationTime);
        yield return new WaitForSeconds(_fShowDurationTime);
        FadeOut(_fFadeOutDurationTime);
        yield return new WaitForSeconds(_fFadeOutDurationTime);
        Close();
    }

    protected void FadeIn(float _fDurationTime) {
        TweenAlpha tweenAlpha = TweenAlpha.Begin(gameObject, _fDurationTime , 1f);
    }

    protected void FadeOut(float _fDurationTime) {
        TweenAlpha tweenAlpha = TweenAlpha.Begin(gameObject, _fDurationTime , 0f);
    }

    public void ClickToClose() {
        if (m_Cor != null) {
            StopCoroutine(m_Cor);
        }
        Close();
    }

    protected void Close() {
        if (gameObject != null) {
            Destroy(gameObject);
        }
    }
    
}
