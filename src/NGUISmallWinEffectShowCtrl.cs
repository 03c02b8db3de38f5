/*
 * Runs the small-win effect. It shows a randomly chosen title sprite and widens the ribbon to fit
 * it. It then waits for whichever comes first, the SlotGDK text-finish event or its own timer, to
 * call StopEffect. StopEffect unsubscribes from that event and raises Event_WinNumberAnimFinish so
 * the owner can end the award. The subscription and the timer coroutine are also cleared on
 * disable and destroy, so a reused instance does not keep a stale handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NGUISmallWinEffectShowCtrl : QUAVATO.WinEffectBase
{
    [SerializeField]
    private UISprite            m_RibbonSprite;
    [SerializeField]
    private NGUISpriteChange    m_TitleChanger;
    [SerializeField]
    private QUAVATO.PanelRedepthTool      m_RedepthTool;

    private Coroutine           m_StopEffectCor;

    protected override void CustomEnable()
    {
        // Redepth happens only when the platform setting gives a positive depth.
        if (m_RedepthTool != null && QUAVATO.CustomSettingData.s_PlatformUIDepthSettingData.m_iDepth > 0)
        {
            m_RedepthTool.ReDepth(QUAVATO.CustomSettingData.s_PlatformUIDepthSettingData.m_iDepth);
        }
    }
    protected override void CustomDisable()
    {
        if (m_StopEffectCor != null)
        {
            StopCoroutine(m_StopEffectCor);
        }
        SlotGDK.Instance.Event_AssignWinEffectTextFinish -= OnAssignWinTextFinish;
    }
    protected override void CustomDestroy()
    {
        if (m_StopEffectCor != null)
        {
            StopCoroutine(m_StopEffectCor);
        }

        SlotGDK.Instance.Event_AssignWinEffectTextFinish -= OnAssignWinTextFinish;
    }

    public override void PlayEffect(double WinNum, float WinLabelAniTime, float DelayStopEffectDuration, QUAVATO.SlotGameEx.WinType winType, bool IsSpecialMode)
    {
        if (m_TitleChanger != null)
        {
            m_TitleChanger.ChangeSprite(GetGarbageTitle(m_TitleChanger.m_sprites.Count));
            m_TitleChanger.mSprite.MakePixelPerfect();

            if (m_RibbonSprite != null)
            {
                // The ribbon is sized after MakePixelPerfect, so it follows the chosen title's
                // native width plus a 100-unit margin.
                m_RibbonSprite.width = m_TitleChanger.mSprite.width + 100;
                m_RibbonSprite.MonoUpdate();
            }
        }

        SlotGDK.Instance.Event_AssignWinEffectTextFinish += OnAssignWinTextFinish;

        // In special mode the effect stays for the win-label animation time. Otherwise the timer
        // ends it almost at once.
        m_StopEffectCor = StartCoroutine(DoStopEffect(IsSpecialMode ? WinLabelAniTime : 0.001f));
    }
    private int GetGarbageTitle(int SpriteCount)
    {
        // Reseeds Unity's shared random state from a new GUID hash before picking an index.
        UnityEngine.Random.InitState(Guid.NewGuid().GetHashCode());
        return UnityEngine.Random.Range(0, SpriteCount - 1);
    }
    private IEnumerator DoStopEffect(float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);

        StopEffect();
    }
    public override void StopEffect()
    {
        SlotGDK.Instance.Event_AssignWinEffectTextFinish -= OnAssignWinTextFinish;

        if (Event_WinNumberAnimFinish != null)
        {
            Event_WinNumberAnimFinish(this);
        }
    }
    protected void OnAssignWinTextFinish()
    {
        StopEffect();
    }
}
