/*
 * Drives the bottom bar of the daily bonus panel, covering the collect/skip button text, the award
 * count-up numbers, the dice point labels and a timed reveal of award effects.
 * PlayShowBonusUITextAndEffect hides each configured effect object and starts one coroutine per
 * entry. After that entry's delay, the coroutine shows the object, plays and pauses its sounds and
 * may shake the parent window. SkipResult cancels those pending coroutines and shows the results
 * at once. ResetUI hides the number animations again, and within this class only SkipResult turns
 * them back on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyBonusVer2BottomBar : MonoBehaviour
{
    public enum BtnType
    {
        COLLECT,
        SKIP,
    }

    public MultLangBehaviour        m_CollectAndSkipBtnMultLanLabel;
    public UIButton                 m_CollectAndSkipBtn;
    public UILabel                  m_ShowDiceTotalPointContentUILabel;
    public UILabel                  m_ShowDiceTotalPointContentUILabel2;
    public Transform[]              m_ShowDiceTotalPointGobjAry;
    public MultLangBehaviour        m_VIPBonusTipWindowUILabel;
    public AudioCtrlManager         m_AudioCtrlManager;

    public DailyBonusVer2MessageWindow m_DailyBonusVer2MessageWindow;

    /// <summary>
    /// The slot order is basic award, VIP bonus, login combo bonus, total, which differs from the
    /// parameter order of UpdateBonusUILabeText.
    /// </summary>
    public NumberAnimationCurve[]   m_ShowAwardNumberAnimationCurveAry = new NumberAnimationCurve[4];

    public AwardUIEffectData[]      m_AwardUIEffectDataAry;

    private const int               c_iParticleQuantity = 12;
    private const int               c_iAwardLabelQuantuty = 4;

    [Serializable]
    public class AwardUIEffectData
    {
        public bool                 m_bIsShakeWindow = false;
        public bool                 m_bIsLoop = false;
        public float                m_fShowAwardUIDelayTime;
        public GameObject           m_AwardUIEffectGobj;
        public DailyBonusVer2MessageWindow.AUDIO_SEQUENCE m_PlayAudioSequence = DailyBonusVer2MessageWindow.AUDIO_SEQUENCE.NOT;
        public DailyBonusVer2MessageWindow.AUDIO_SEQUENCE m_PauseAudioSequence = DailyBonusVer2MessageWindow.AUDIO_SEQUENCE.NOT;
    }

    /// <summary>
    /// Needs at least six entries, and only the first six are used. Each value becomes its own line
    /// with a percent sign, so {5,10,15,20,25,30} gives "\n5%\n10%\n15%\n20%\n25%\n30%".
    /// </summary>
    public void UpdateTipWindowMultLang(int[] _iVIPBonusOdds)
    {
        m_VIPBonusTipWindowUILabel.SetLabelString("rate", string.Format("\n{0}\n{1}\n{2}\n{3}\n{4}\n{5}", 
            _iVIPBonusOdds[0] + "%", _iVIPBonusOdds[1] + "%", _iVIPBonusOdds[2] + "%", _iVIPBonusOdds[3] + "%", _iVIPBonusOdds[4] + "%", _iVIPBonusOdds[5] + "%"));
    }

    public void SetCollectAndSkipBtnBlock(bool _bIsEnable,string _sBtnText,bool _isCollect)
    {
        // Labels shorter than three characters get wider letter spacing, so "OK" gets 20 and
        // "Skip" gets 0.
        int fontSpace = (_sBtnText.Length < 3) ? 20 : 0;
        m_CollectAndSkipBtnMultLanLabel.SetLabelString("CollectAndSkip", _sBtnText);
        m_CollectAndSkipBtnMultLanLabel.FindLabel("CollectAndSkip").spacingX = fontSpace;
        BaseFunc.SetButtonEnble(m_CollectAndSkipBtn, _bIsEnable);
    }

    public void UpdateBonusUILabeText(int _iBasicAward, int _iLoginComboBonus, int _iVIPBonus, int _iGetTotalCoin)
    {
        // Each number counts up from 0 to its award value.
        m_ShowAwardNumberAnimationCurveAry[0].Play(0, _iBasicAward);
        m_ShowAwardNumberAnimationCurveAry[1].Play(0, _iVIPBonus);
        m_ShowAwardNumberAnimationCurveAry[2].Play(0, _iLoginComboBonus);
        m_ShowAwardNumberAnimationCurveAry[3].Play(0, _iGetTotalCoin);
    }

    public void PlayShowBonusUITextAndEffect()
    {
        // A missing array is logged, and no effect or sound is started.
        if(m_AwardUIEffectDataAry == null)
        {
            Debug.LogError("m_AwardUIEffectDataAry is null");
            return;
        }

        for (int i = 0; i < m_AwardUIEffectDataAry.Length; i++)
        {
            // Hiding the object first makes every effect reappear only after its own delay, even
            // when the sequence is replayed.
            m_AwardUIEffectDataAry[i].m_AwardUIEffectGobj.SetActive(false);
            StartCoroutine(DelayShowEffect(m_AwardUIEffectDataAry[i].m_fShowAwardUIDelayTime, i));
        }
    }

    /// <summary>
    /// Runs one step of the award reveal for the entry at _iIndex after _fTimer seconds.
    /// StopAllCoroutines in SkipResult cancels it.
    /// </summary>
    IEnumerator DelayShowEffect(float _fTimer,int _iIndex)
    {
        yield return new WaitForSeconds(_fTimer);
        m_AwardUIEffectDataAry[_iIndex].m_AwardUIEffectGobj.SetActive(true);        
        m_AudioCtrlManager.PlaySound((int)m_AwardUIEffectDataAry[_iIndex].m_PlayAudioSequence, true, m_AwardUIEffectDataAry[_iIndex].m_bIsLoop);
        m_AudioCtrlManager.PauseSound((int)m_AwardUIEffectDataAry[_iIndex].m_PauseAudioSequence);
        if (m_AwardUIEffectDataAry[_iIndex].m_bIsShakeWindow)
        {
            m_DailyBonusVer2MessageWindow.ShakeWindow(15f, 0.5f, 0, 0.005f);
        }
    }

    public void SetDiceTotalPointUILabel(string _sContent)
    {
        MultLang.SetLabel(m_ShowDiceTotalPointContentUILabel, _sContent);
        MultLang.SetLabel(m_ShowDiceTotalPointContentUILabel2, _sContent);

    }

    public void CloseDiceTotalPointEffect()
    {
        for (int i = 0; i < m_ShowDiceTotalPointGobjAry.Length; i++)
        {
            m_ShowDiceTotalPointGobjAry[i].gameObject.SetActive(false);
        }
    }

    public void SkipResult()
    {
        // Cancels the DelayShowEffect coroutines still waiting, so their objects and sounds do not
        // fire after the skip. It also stops any other coroutine on this component.
        StopAllCoroutines();
        m_AudioCtrlManager.PlaySound(19, true);

        for (int i = 0; i < m_ShowAwardNumberAnimationCurveAry.Length; i++)
        {
            m_ShowAwardNumberAnimationCurveAry[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < m_AwardUIEffectDataAry.Length; i++)
        {
            // Objects named "dailybglight" and "Dice_TotalInfo" keep their current state, and
            // every other effect object is shown immediately.
            if (m_AwardUIEffectDataAry[i].m_AwardUIEffectGobj.name != "dailybglight" && m_AwardUIEffectDataAry[i].m_AwardUIEffectGobj.name != "Dice_TotalInfo")
            {
                m_AwardUIEffectDataAry[i].m_AwardUIEffectGobj.SetActive(true);
            }
            // Each entry's pause sound is applied whether or not its object was shown. Every
            // shake-flagged entry triggers its own ShakeWindow call in turn.
            m_AudioCtrlManager.PauseSound((int)m_AwardUIEffectDataAry[i].m_PauseAudioSequence);

            if (m_AwardUIEffectDataAry[i].m_bIsShakeWindow)
            {
                m_DailyBonusVer2MessageWindow.ShakeWindow(15f, 0.5f, 0, 0.005f);
            }
        }
    }

    public void ResetUI()
    {
        for (int i = 0; i < m_ShowAwardNumberAnimationCurveAry.Length; i++)
        {
            m_ShowAwardNumberAnimationCurveAry[i].gameObject.SetActive(false);
        }
    }

}
