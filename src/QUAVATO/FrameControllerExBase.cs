/*
 * Defines the contract that concrete frame controllers implement for showing and stopping win
 * frames and symbol animations. It also holds callback fields for line-finish and four- or
 * five-of-a-kind animations. On Start it registers itself through SlotGDK's Event_FrameCtrlInit,
 * and PlatformShowWinAnim forwards a win amount and a label animation time to SlotGDK's
 * Event_ShowWinAnim.
 */
using UnityEngine;
using QUAVATO;
using System;
using System.Collections.Generic;

namespace QUAVATO
{
public abstract class FrameControllerExBase : MonoBehaviour
{
    // Playing the symbol linear show following frame ani
    public abstract void ShowSymbolAnim(List<short[]> SymbolBingoList, WheelblockCtrlExBase WheelBlockController, bool bIsSpecialSymbol);
    public abstract void StopSymbolAnim(List<short[]> bingoSymbolList, bool bIsSpecialGame);
    public abstract void StopSGSymbolAnim();
    public abstract void AllStop();
    public abstract void InitAndStart(List<QUAVATO.SlotGameEx.BingoArgs> BingoArgsList, WheelblockCtrlExBase WheelBlockCtrl, AwardControllerEx.AwardData AwardData);

    #region __Callback_Event__
    // Callback when a bingoline's show finished
    public Action m_OneBingoLineShowFinish;

    // Event of FourOfKind callback
    public Action<Action> m_PlayFourOfKindAni;

    // Event of FiveOfKind callback
    public Action<Action> m_PlayFiveOfKindAni;

    // Event of to stop NumOfKind
    public Action m_StopNumOfKindAni;
    #endregion

    #region __Accessor__
    /// <summary>
    /// These durations are public but hidden in the inspector, so they are set from code rather
    /// than in the editor.
    /// </summary>
    [HideInInspector]
    public float m_fourOfKindDuration;
    [HideInInspector]
    public float m_fiveOfKindDuration;

    public bool m_isShowLine = true;
    #endregion

    #region __MonoBehaviour_LifeCycle__
    protected void Start()
    {
        // The controller is announced only if a listener is already set on SlotGDK when Start
        // runs.
        if (SlotGDK.Instance.Event_FrameCtrlInit != null)
            SlotGDK.Instance.Event_FrameCtrlInit(this);
    }
    #endregion

    #region __Private_Method__
    // Callback to platform
    protected void PlatformShowWinAnim(double _dTotalWin, float _fWinLabelAniTime)
    {
        if (SlotGDK.Instance.Event_ShowWinAnim != null)
            SlotGDK.Instance.Event_ShowWinAnim(_dTotalWin, _fWinLabelAniTime);
    }
    #endregion
}
}
