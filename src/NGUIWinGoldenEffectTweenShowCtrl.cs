/*
 * Golden variant of the tween effect that also shows a frame object while the effect plays and
 * hides it when the end animation is triggered.
 */
using UnityEngine;
using QUAVATO;
using SlotGameEx = QUAVATO.SlotGameEx;

public class NGUIWinGoldenEffectTweenShowCtrl : NGUIWinEffectTweenShowCtrl
{
    [SerializeField]
    GameObject m_FrameObj;

    public override void PlayEffect(double dWinNum, float fWinLabelAniTime, float fDelayStopEffectDuration, SlotGameEx.WinType winType, bool bIsSpecialMode)
    {
        // Unlike the base, this always resets the delayed stop, 0.4 s before the given duration.
        CustomResetDelayStop(fDelayStopEffectDuration - 0.4f);
        m_FrameObj.SetActive(true);
        ShowWinLabel(dWinNum, fWinLabelAniTime);
    }

    protected override void CustomPrepareDisableShow()
    {
        m_FrameObj.SetActive(false);
        if (m_Animator != null)
        {
            m_Animator.SetTrigger("End");
        }
    }
}
