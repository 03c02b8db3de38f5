/*
 * A single purchasable cheer-on pack tile. SetDate fills its labels from a CheerOnPackageUnitData
 * and opens it. A click forwards the data and PurchaseCallback to the window through
 * m_OnClickPurchase and disables the button. On a successful purchase it flies particle clones and
 * then raises m_OnPurchaseFlyTimeFinish; on failure it raises that delegate immediately. Clicks
 * are gated by m_isClose, which Close sets and OpenPurchase clears.
 */
using SolleZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolleZa
{
    public class EventSystem_CheerOnUnitPack : MonoBehaviour
    {
        #region _____Data_____
        public Action<CheerOnPackageUnitData, System.Action<bool>> m_OnClickPurchase = null;
        public Action m_OnPurchaseFlyTimeFinish = null;
        
        private CheerOnPackageUnitData m_Data;
        [SerializeField] private UILabel m_BuffTimeLabel = null;
        [SerializeField] private UILabel m_CoinValueLabel = null;
        [SerializeField] private UILabel m_PriceLabel = null;
        [SerializeField] private UILabel m_VPLabel = null;
        [SerializeField] private UIButton m_PurchaseBtn = null;
        [SerializeField] private Transform m_CollectParticleTempObject = null;
        [SerializeField] private Animator m_TimerAnimator = null;
        [SerializeField] private UILabel m_ScoreRateLabel = null;
        [SerializeField] private QUAVATO.UIWidgetGrid m_CoinGrid = null;
        [SerializeField] private AudioClipCrazyLoop m_AudioClipCrazyLoop = null;
        [SerializeField] private int m_CollectParticlecloneCount = 1;
        private bool m_isClose = false;

        #endregion _____Data_____

        #region _____Action_____
        public void ClickPurchase()
        {
            // The button is disabled right after forwarding to block repeated clicks while the
            // order is pending.
            if (m_OnClickPurchase != null && m_Data != null && m_PurchaseBtn.isEnabled && !m_isClose)
            {
                m_OnClickPurchase(m_Data, PurchaseCallback);
                m_PurchaseBtn.isEnabled = false;
            }
        }
        public void SetDate(CheerOnPackageUnitData _Data)
        {
            m_Data = _Data;
            m_BuffTimeLabel.text = _Data.fCheerOnTime.ToString();
            m_CoinValueLabel.text = _Data.dCoin.ToString("N0");
            // "RMB " is prefixed only for the RMB currency id; every other currency gets "$ ".
            m_PriceLabel.text = (_Data.sCurrencyId == "RMB" ? "RMB " : "$ ") + _Data.dPrice.ToString();
            m_VPLabel.text = _Data.iVpPoint.ToString("N0") + "VP";
            // The label's current text serves as the format string for the score rate.
            m_ScoreRateLabel.text = string.Format(m_ScoreRateLabel.text, _Data.iScoreRate);
            m_CoinGrid.InitSize();
            OpenPurchase();
        }
        public void PurchaseCallback(bool _isSuccess)
        {
            // Unity's overloaded == reports a destroyed component as null; this guards against a
            // result arriving after the tile is gone.
            if (this == null) { return; }
            // 購買成功執行特效
            if (_isSuccess)
            {
                StartCoroutine(PlayBuffEffect());
            }
            else if (m_OnPurchaseFlyTimeFinish != null)
            {
                // A failed purchase still signals the window so it can reopen the buttons.
                m_OnPurchaseFlyTimeFinish();
            }
        }
        public void OpenPurchase()
        {
            // Only a closed pack is reopened. The window closes every pack on a click, so after a
            // purchase this path applies.
            if (m_isClose)
            {
                m_isClose = false;
                m_PurchaseBtn.isEnabled = true;
            }
        }
        public void Close()
        {
            m_isClose = true;
            m_PurchaseBtn.isEnabled = false;
        }
        private IEnumerator PlayBuffEffect()
        {
            // Clones launch 0.2 s apart, followed by a 0.5 s wait. With a count of 1, the finish
            // signal comes about 0.7 s after the start.
            for (int i = 0; i < m_CollectParticlecloneCount; i++)
            {
                BezierCurve _Ani = Instantiate(m_CollectParticleTempObject.gameObject, transform).GetComponent<BezierCurve>();
                _Ani.Play();
                _Ani.OnAnimationFinish = OnBezierCurveAnimationFinish;
                if (SoundCtrl.Instance.SoundSwitch)
                {
                    m_AudioClipCrazyLoop.Play();
                }
                yield return new WaitForSeconds(0.2f);
            }
            yield return new WaitForSeconds(0.5f);
            if ((m_OnPurchaseFlyTimeFinish != null))
            {
                m_OnPurchaseFlyTimeFinish();
            }
        }
        private void OnBezierCurveAnimationFinish(BezierCurve _Ani)
        {
            StartCoroutine(Des(_Ani));
        }
        /// <summary>
        /// Triggers the timer's "hit" animation and destroys the clone one second after its flight
        /// ends.
        /// </summary>
        private IEnumerator Des(BezierCurve _Ani)
        {
            _Ani.OnAnimationFinish = null;
            m_TimerAnimator.SetTrigger("hit");
            yield return new WaitForSeconds(1.0f);
            if (_Ani != null && _Ani.gameObject != null)
            {
                Destroy(_Ani.gameObject);
            }
        }
        #endregion _____Action_____
    }
}
