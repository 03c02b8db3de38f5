/*
 * Runs one fortune-wheel spin from the outside. Awake links the Wheel and Pointer and registers
 * two Wheel callbacks. InitWheelData fills each slice's multiplier and colour and shows the
 * Dragon, the Scroll or neither decoration. Spin stores the target, fires the effect animator and,
 * 1.5 seconds later, starts the Wheel. The Wheel calls PreWinEffect when its last slow-down begins
 * and ResultEffect when it stops, which runs the caller's finish callback; ResetAll puts wheel,
 * lights and animator back for the next spin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace FortuneWheel 
{
    public class FortuneWheelCtrl : MonoBehaviour 
    {
        public Wheel m_Wheel;
        public Pointer m_Pointer;
        public Dragon m_Dragon;
        public Scroll m_Scroll;
        public Animator m_WheelEffectAnimator;
        public NGUISpriteChange[] m_WheelFrameColorChange;
        [HideInInspector]
        public AudioCtrlManager m_AudioCtrlManager;
        private VoidEmptyCallBack m_FinishCallBack;
        [Space(10f)]
        public int m_iTargetSegment;
        public bool m_bIsRollback;
        public enum TemplateType
        {
            Scroll,
            Dragon,
            None
        }
        #region Initialization
        void Awake()
        {
            m_Wheel.Initial(this);
            // The Pointer reads the Wheel on every physics step, so it must be linked here before
            // any spin starts.
            m_Pointer.Initial(m_Wheel);
            // Each Register call replaces the Wheel's single delegate rather than adding another
            // handler.
            m_Wheel.RegisterDecelSecondCallbackFunction(PreWinEffect);
            m_Wheel.RegisterResultCallbackFunction(ResultEffect);
        }
        public void InitWheelData(List<RouletteArgs> _dataList, TemplateType _type, AudioCtrlManager _audioCtrl)
        {
            m_AudioCtrlManager = _audioCtrl;
            m_Pointer.SetAudioManager(m_AudioCtrlManager);
            m_Wheel.SetSegamentsData(_dataList);
            if (_type != TemplateType.None)
            {
                for (int i = 0; i < m_WheelFrameColorChange.Length; i++)
                {
                    // The enum value is used as the sprite index, so Scroll selects 0 and Dragon
                    // selects 1.
                    m_WheelFrameColorChange[i].ChangeSprite((int)_type);
                }
            }
            if(_type == TemplateType.Dragon)
            {
                m_Dragon.gameObject.SetActive(true);
                m_Scroll.gameObject.SetActive(false);
            }
            else if(_type == TemplateType.Scroll)
            {
                m_Dragon.gameObject.SetActive(false);
                m_Scroll.gameObject.SetActive(true);
            }
            else 
            {
                m_Dragon.gameObject.SetActive(false);
                m_Scroll.gameObject.SetActive(false);
            }
        }
        #endregion
        #region Spin Wheel
        /// <summary>
        /// _type defaults to Scroll, and the decoration is switched again here, so it can differ
        /// from the one chosen in InitWheelData.
        /// </summary>
        public void Spin(int _target, VoidEmptyCallBack finishCallback, bool _isRollback, TemplateType _type = TemplateType.Scroll)
        {
            m_FinishCallBack = finishCallback;
            if (_type == TemplateType.Dragon)
            {
                m_Dragon.gameObject.SetActive(true);
                m_Scroll.gameObject.SetActive(false);
                m_Dragon.Fire();
            }
            else if (_type == TemplateType.Scroll)
            {
                m_Dragon.gameObject.SetActive(false);
                m_Scroll.gameObject.SetActive(true);
            }
            else
            {
                m_Dragon.gameObject.SetActive(false);
                m_Scroll.gameObject.SetActive(false);
            }
            m_WheelEffectAnimator.SetTrigger("Spin");
            m_iTargetSegment = _target;
            m_bIsRollback = _isRollback;
            // SpinWheel waits before calling the Wheel, so the wheel starts turning 1.5 seconds
            // after the "Spin" trigger.
            StartCoroutine(SpinWheel());
        }
        public void ResetAll()
        {
            m_WheelEffectAnimator.SetTrigger("Reset");
            // ResetWheel clears the Wheel's result-shown flag; if it is skipped, the next spin
            // never reaches ResultEffect or the finish callback.
            m_Wheel.ResetWheel();
            m_Wheel.SegmentAllLight(true);
        }
        IEnumerator SpinWheel()
        {
            yield return new WaitForSeconds(1.5f);
            // A negative target makes the Wheel keep the target segment from its previous spin.
            m_Wheel.Spin(m_iTargetSegment, m_bIsRollback);
        }
        void PreWinEffect()
        {
            m_WheelEffectAnimator.SetTrigger("PreWin");
        }
        void ResultEffect()
        {
            m_WheelEffectAnimator.SetTrigger("Result");
            // The callback stored by Spin is invoked with no null check, so Spin must be given a
            // non-null finishCallback.
            m_FinishCallBack();
        }
        #endregion
    }
}
