/*
 * Plays the tweened NGUI win effect. Enabling it subscribes OnAssignWinText to SlotGDK, redepths
 * the panel and turns on the particles, while PlayEffect schedules the delayed stop and starts the
 * win label. CustomPrepareDisableShow fires the animator's End trigger, and disabling resets that
 * trigger so a reused instance starts clean.
 */
using UnityEngine;
using QUAVATO;
using SlotGameEx = QUAVATO.SlotGameEx;

public class NGUIWinEffectTweenShowCtrl : WinEffectBase
{
    [SerializeField]
    GameObject m_ParticleGroup;
    [SerializeField]
    protected Animator m_Animator;
    [SerializeField]
    private QUAVATO.PanelRedepthTool m_RedepthTool;
    protected override void CustomEnable()
    {
        SlotGDK.Instance.Event_AssignWinEffectText += OnAssignWinText;
        if (CustomSettingData.s_PlatformUIDepthSettingData.m_iDepth > 0)
        {
            m_RedepthTool.ReDepth(CustomSettingData.s_PlatformUIDepthSettingData.m_iDepth);
        }
        
        SetActiveParticle(true);
    }
    protected override void CustomDisable()
    {
        SlotGDK.Instance.Event_AssignWinEffectText -= OnAssignWinText;

        if (m_Animator != null)
        {
            m_Animator.ResetTrigger("End");
        }
    }
    protected override void CustomDestroy()
    {
        SlotGDK.Instance.Event_AssignWinEffectText -= OnAssignWinText;
    }
    protected override void CustomPrepareDisableShow()
    {
        Debug.Log(gameObject.name + " CustomShowEffect", Debug.PrintLevel.all);
        if (m_Animator != null)
        {
            m_Animator.SetTrigger("End");
        }
    }
    public override void PlayEffect(double dWinNum,float fWinLabelAniTime,float fDelayStopEffectDuration, SlotGameEx.WinType winType,bool bIsSpecialMode)
    {
        if (m_WaitForDelayStop == null && fDelayStopEffectDuration > 0)
        {
            // Schedules a stop only when none is pending and a positive duration was given, and
            // does so half a second early: a 2.0 s duration passes 1.5.
            CustomResetDelayStop(fDelayStopEffectDuration - 0.5f);
        }
        
        ShowWinLabel(dWinNum, fWinLabelAniTime);
    }

    protected void SetActiveParticle(bool IsActive)
    {
        m_ParticleGroup.SetActive(IsActive);
    }
}
