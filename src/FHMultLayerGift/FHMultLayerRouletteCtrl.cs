/*
 * Drives a prize-wheel panel: it fills in the VP, price and prize labels, spins toward a chosen
 * segment, and plays the stop and win effects. Awake links the pointer to the wheel and registers
 * ResultEffect as the wheel's result callback. A caller supplies data and the audio manager
 * through InitWheelData (or FakeFunction), then calls Spin with a target segment and a finish
 * callback, and the spin starts one coroutine step later. When the wheel reports its result,
 * ResultEffect plays the stop animation and sound. PlayResultOver then lights the target's award
 * effect and invokes the stored finish callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FHMultLayerGift
{
    public class FHMultLayerRouletteCtrl:MonoBehaviour
    {
        [SerializeField]
        private FortuneWheel.Wheel m_Wheel;
        [SerializeField]
        private FortuneWheel.Pointer m_Pointer;
        [SerializeField]
        private bool m_bWheelOffset;
        [SerializeField]
        private Animator m_WheelEffectAnimator;
        [SerializeField]
        private GameObject m_CircleParticle;
        [SerializeField]
        private UISprite m_WheelBg;
        [SerializeField]
        private UISprite m_PointerBg;
        [SerializeField]
        private UILabel m_VPLabel;
        [SerializeField]
        private UILabel m_PriceLabel;
        [SerializeField]
        private UIButton m_SpinBtn;
        [SerializeField]
        private UIButton m_CollectBtn;
        [SerializeField]
        private UILabel[] m_AwardLebelAry;
        [SerializeField]
        private GameObject[] m_AwardEffect;
        /// <summary>
        /// Index into m_AwardLebelAry of the label that SetBgColor tints along with the
        /// backgrounds; it is ignored when it is at or past the array length.
        /// </summary>
        [SerializeField]
        private int m_iBigPrizeIndex;

        /// <summary>
        /// Set by InitWheelData or FakeFunction; ResultEffect uses it without a null check, so one
        /// of them must run before a spin finishes.
        /// </summary>
        private AudioCtrlManager m_AudioCtrlManager;
        VoidEmptyCallBack m_FinishCallBack;
        [Space(10)]
        public int m_iTargetSegment;
        public bool m_bIsRollback;
        enum State
        {
            INIT,
            IDLE,
            SPIN
        }
        /// <summary>
        /// Starts as INIT, the enum default; SpinWheel moves it to SPIN, and only InitWheelData
        /// moves it back to IDLE, resetting the effect animator as it does so.
        /// </summary>
        State m_State;

        Action m_FirstDisplay;

        /// <summary>
        /// Shows each label's own index as its text, zeroes the wheel rotation and hands the audio
        /// manager to the pointer, without loading any prize data.
        /// </summary>
        public void FakeFunction(AudioCtrlManager _audioCtrl)
        {
            for (int fI = 0; fI < m_AwardLebelAry.Length; fI++)
            {
                m_AwardLebelAry[fI].text = fI.ToString();
            }
            m_Wheel.transform.localRotation = Quaternion.Euler(Vector3.zero);
            m_AudioCtrlManager = _audioCtrl;
            m_Pointer.SetAudioManager(m_AudioCtrlManager);
        }
        void Awake()
        {
            m_Pointer.Initial(m_Wheel);
            m_Wheel.RegisterResultCallbackFunction(ResultEffect);
        }
        void OnDestroy()
        {
            StopAllCoroutines();
        }

        public void SetEvent(Action _DisplayEvent)
        {
            m_FirstDisplay = _DisplayEvent;
        }

        public void InitWheelData(FHMultLayerGiftWindow.WheelData WheelData, AudioCtrlManager _audioCtrl)
        {
            m_AudioCtrlManager = _audioCtrl;
            m_Pointer.SetAudioManager(m_AudioCtrlManager);
            // N0 formats with group separators and no decimals, so 1234567 shows as VP 1,234,567
            // under a comma-grouping culture.
            m_VPLabel.text = string.Format("VP {0:N0}", WheelData.m_ProductInfo.m_iTotalVP);

            // Only the exact local currency name RMB shows the local price; any other name, or an
            // empty one, falls back to the base currency name and price.
            if (!string.IsNullOrEmpty(WheelData.m_ProductInfo.m_sLocalCurrencyName)
                    && WheelData.m_ProductInfo.m_sLocalCurrencyName == "RMB")
            {
                m_PriceLabel.text = string.Format(WheelData.m_ProductInfo.m_sLocalCurrencyName + " " + WheelData.m_ProductInfo.m_dLocalPrice);
            }
            else
            {
                m_PriceLabel.text = string.Format(WheelData.m_ProductInfo.m_sCurrencyName + " " + WheelData.m_ProductInfo.m_dPrice);
            }

            // Walks the prize array, not the labels: prizes past the label or effect count are
            // skipped, and labels past the prize count keep their old text.
            for (int i = 0; i < WheelData.m_dPrize.Length; i++)
            {
                if (i < m_AwardLebelAry.Length)
                {
                    m_AwardLebelAry[i].text = BaseFunc.TransformCoinUnit(WheelData.m_dPrize[i]);
                }
                if (i < m_AwardEffect.Length && m_AwardEffect[i].activeSelf)
                {
                    m_AwardEffect[i].gameObject.SetActive(false);
                }
            }
            SwitchBtnType(true);

            // Only a wheel left in SPIN has its animator returned to Idle; layer -1 plays the
            // first state named Idle on any layer, from its start.
            if (m_State == State.SPIN)
            {
                if (m_WheelEffectAnimator != null)
                {
                    m_WheelEffectAnimator.Play("Idle", -1, 0.0f);
                }
                m_State = State.IDLE;
            }
            if (m_CircleParticle.activeSelf)
            {
                m_CircleParticle.SetActive(false);
            }
        }

        public void ShowLevelEffect(int iStatus)
        {
            // Status 0 to 3 picks one of four effect clips on animator layer 1, and any other
            // value, including a negative one, plays Idle on that layer. Normalized time 0
            // restarts the clip even if it is already playing.
            switch (iStatus)
            {
                case 0:
                    if (m_WheelEffectAnimator != null)
                    {
                        m_WheelEffectAnimator.Play("MultGift_Effect01", 1, 0.0f);
                    }
                    break;
                case 1:
                    if (m_WheelEffectAnimator != null)
                    {
                        m_WheelEffectAnimator.Play("MultGift_Effect02", 1, 0.0f);
                    }
                    break;
                case 2:
                    if (m_WheelEffectAnimator != null)
                    {
                        m_WheelEffectAnimator.Play("MultGift_Effect03", 1, 0.0f);
                    }
                    break;
                case 3:
                    if (m_WheelEffectAnimator != null)
                    {
                        m_WheelEffectAnimator.Play("MultGift_Effect04", 1, 0.0f);
                    }
                    break;
                default:
                    if (m_WheelEffectAnimator != null)
                    {
                        m_WheelEffectAnimator.Play("Idle", 1, 0.0f);
                    }
                    break;
            }

        }

        /// <summary>
        /// Stores the target, callback and rollback flag in fields before starting the coroutine,
        /// because SpinWheel and PlayResultOver read them later rather than taking parameters.
        /// </summary>
        public void Spin(int _target, VoidEmptyCallBack finishCallback, bool _isRollback)
        {
            m_FinishCallBack = finishCallback;
            m_iTargetSegment = _target;
            m_bIsRollback = _isRollback;
            StartCoroutine(SpinWheel());
        }

        public void ResetAll()
        {
            // Zeroes the rotation before the pointer and wheel reset, and applies the wheel offset
            // last when m_bWheelOffset is set.
            m_Wheel.transform.localRotation = Quaternion.Euler(Vector3.zero);
            m_Pointer.ResetFlag();
            m_Wheel.ResetWheel();
            if (m_bWheelOffset)
            {
                m_Wheel.ActiveOffset();
            }
        }
        public void SetSpinButton(bool _bActive)
        {
            if (m_SpinBtn.isEnabled != _bActive)
            {
                m_SpinBtn.isEnabled = _bActive;
            }
        }
        public void SetCollectButton(bool _bActive)
        {
            if (m_CollectBtn.isEnabled != _bActive)
            {
                m_CollectBtn.isEnabled = _bActive;
            }
        }
        public void SetBgColor(bool bShow)
        {
            if (bShow)
            {
                m_WheelBg.color = Color.white;
                m_PointerBg.color = Color.white;
                // The bounds check stops a big-prize index past the label array from throwing;
                // both backgrounds get the same tint either way.
                if (m_iBigPrizeIndex < m_AwardLebelAry.Length)
                {
                    m_AwardLebelAry[m_iBigPrizeIndex].color = Color.white;
                }
            }
            else
            {
                m_WheelBg.color = Color.gray;
                m_PointerBg.color = Color.gray;
                if (m_iBigPrizeIndex < m_AwardLebelAry.Length)
                {
                    m_AwardLebelAry[m_iBigPrizeIndex].color = Color.gray;
                }
            }
        }
        IEnumerator SpinWheel()
        {
            // Waiting zero seconds defers the spin to a later frame instead of starting it inside
            // the Spin call.
            yield return new WaitForSeconds(0);
            m_State = State.SPIN;
            m_Wheel.Spin(m_iTargetSegment, m_bIsRollback);
        }
        public void SwitchBtnType(bool bSpin)
        {
            // Keeps the two buttons mutually exclusive: spin is visible when bSpin is true and
            // collect otherwise, and each is touched only if its state differs.
            if (m_SpinBtn.gameObject.activeSelf != bSpin)
            {
                m_SpinBtn.gameObject.SetActive(bSpin);
            }
            if (m_CollectBtn.gameObject.activeSelf == bSpin)
            {
                m_CollectBtn.gameObject.SetActive(!bSpin);
            }
        }
        void ResultEffect()
        {
            if (m_WheelEffectAnimator != null)
            {
                m_WheelEffectAnimator.Play("MultGift_Wheel_Effect_In", -1, 0.0f);
            }
            m_AudioCtrlManager.PlaySound("WheelStop", true, false);
        }
        public void PlayResultOver()
        {
            // The range check skips the award effect when the target is negative or past
            // m_AwardEffect, but the particle and the finish callback still run.
            if (m_iTargetSegment > -1 && m_iTargetSegment < m_AwardEffect.Length && !m_AwardEffect[m_iTargetSegment].activeSelf)
            {
                m_AwardEffect[m_iTargetSegment].SetActive(true);
            }
            if (!m_CircleParticle.activeSelf)
            {
                m_CircleParticle.SetActive(true);
            }

            // The finish callback stays stored after it runs, so a second PlayResultOver without a
            // new Spin invokes it again.
            if (m_FinishCallBack != null)
            {
                m_FinishCallBack();
            }
        }

        /// <summary>
        /// Runs the action stored by SetEvent, if any; nothing happens before SetEvent has been
        /// called.
        /// </summary>
        public void FirstDisplay()
        {
            if (m_FirstDisplay != null)
            {
                m_FirstDisplay();
            }
        }
    }
}
