/*
 * Drives the cheer-on popup. It owns an EventSystem_CheerOnMessageCtrl and, in Awake, wires that
 * controller's delegates and each pack's delegates to its own handlers. SetInitData starts the
 * event countdown and requests the sale data; the data callback sets the team sprite, buff
 * countdown, rate text and packs. A pack click blocks the screen, closes every pack and sends the
 * order. The purchase result is cached, and the product data is handed to PurchaseManager, whose
 * end event reports success back to the pack. When the pack's effect finishes, the buff countdown
 * is adjusted, and either the data is refetched after a VIP change or the buttons are reopened.
 * OnDestroy removes every handler.
 */
using SolleZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolleZa
{
    public class EventSystem_CheerOnMessageWindow : PopUpMessageBase
    {
        #region _____Data_____
        private double m_dEventEndTime = -1;
        private EventSystem_CheerOnMessageCtrl m_Ctrl;
        private System.Action<bool> m_OnPurchaseCallback;
        /// <summary>
        /// Awake forces this to false. ClickPackPurchase sends an order only while it is false.
        /// </summary>
        [SerializeField] private bool m_isTestData = false;
        [SerializeField] private string m_sTestData = "";
        /// <summary>
        /// Shows the remaining buff time. m_EventCountDownTimer shows the time until the event
        /// ends, and its CountDownTime is read as the remaining event time.
        /// </summary>
        [SerializeField] private CountDownTimer m_CountDownTimer = null;
        [SerializeField] private CountDownTimer m_EventCountDownTimer = null;
        [SerializeField] private NGUISpriteChange m_TeamSpriteChange = null;
        // Max 相關
        [SerializeField] private UILabel m_CheerOnMaxLabel = null;
        [SerializeField] private TweenScale m_CheerOnMaxTS = null;
        // 剩餘時間Grid
        [SerializeField] private UIWidgetGrid m_TimeGrid = null;
        // 倍率顯示文字
        [SerializeField] private MultLangBehaviour m_RateText = null;
        /// <summary>
        /// RegisterAction iterates this without null checks, so it must be assigned. Packs are
        /// filled only when its length equals the controller's pack array length, which is three.
        /// </summary>
        public EventSystem_CheerOnUnitPack[] m_PackAry = null;

        /// <summary>
        /// (是否成功)
        /// </summary>
        private bool m_isPurschaseSuccess = false;
        /// <summary>
        /// Team, total buff time and the timestamp below are cached from OnPurchaseCallback until
        /// the pack's fly effect finishes.
        /// </summary>
        private int m_iTeam = -1;
        private double m_dTotalBuffTime = -1;
        private bool m_isVipLevelUpNeedToRefresh = false;
        private System.Action m_BuyPackExtraCallback = null;
        /// <summary>
        /// Time.time when the purchase result arrived; used to deduct the effect's duration from
        /// the buff time.
        /// </summary>
        private float m_PurchaseCallbackTime;
        #endregion _____Data_____
        #region _____Action_____
        /// <summary>
        /// Called after the window is created; Awake must already have built m_Ctrl. The extra
        /// callback runs after every pack effect finishes.
        /// </summary>
        public void SetInitData(double _dEventEndTime, Action _BuyPackExtraCallback)
        {
            m_dEventEndTime = _dEventEndTime;
            SetEventCountDownTime(_dEventEndTime);
            m_BuyPackExtraCallback = _BuyPackExtraCallback;
            SendGetCheerData();
        }
        #endregion _____Action_____
        #region _____Unity API_____
        void Awake()
        {
            Init();
            // Reset after Init, so any serialized test value never reaches a purchase.
            m_isTestData = false;
        }
        void OnDestroy()
        {
            UnregisterAction();
        }
        #endregion _____Unity API_____

        private void Init()
        {
            m_Ctrl = new EventSystem_CheerOnMessageCtrl();

            // Uses plain assignment, so any delegates set on the controller or packs earlier are
            // replaced.
            RegisterAction();
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.SHOW_CHEER_ON_PAGE, string.Empty, string.Empty);
        }
        private void RegisterAction()
        {
            m_Ctrl.m_OnGetCheerData = OnGetCheerOnData;
            m_Ctrl.m_OnPurchaseFinishCallback = OnPurchaseCallback;

            for (int i = 0; i < m_PackAry.Length; i++)
            {
                m_PackAry[i].m_OnClickPurchase = ClickPackPurchase;
                m_PackAry[i].m_OnPurchaseFlyTimeFinish = OnPurchaseFlyTimeEffectFinish;
            }
        }
        private void UnregisterAction()
        {
            m_Ctrl.m_OnGetCheerData = null;
            m_Ctrl.m_OnPurchaseFinishCallback = null;
            for (int i = 0; i < m_PackAry.Length; i++)
            {
                if (m_PackAry[i] != null)
                {
                    m_PackAry[i].m_OnClickPurchase = null;
                    m_PackAry[i].m_OnPurchaseFlyTimeFinish = null;
                }
            }
            // Static purchase events are removed here, so a destroyed window is not called back.
            // m_Ctrl is then cleared.
            m_EventCountDownTimer.CleanCallback(OnEventCountDownFinish);
            GetProductMessage.s_GetProductFinishCallback -= GetProductFinish;
            PurchaseManager.PurchaseEndEvent -= PurchaseAllFinish;
            m_Ctrl = null;
        }

        private void SendGetCheerData()
        {
            ShowLoadingScreenBlock(true);
            m_Ctrl.SendGetCheerData();
        }
        private void SetCountDownTime(double _dTime)
        {
            // A negative time means no countdown data, and the timer is left as it is.
            if (_dTime < 0)
            {
                return;
            }
            m_CountDownTimer.CleanCallback();
            // When the buff reaches within 10 of the remaining event time, MAX is shown instead of
            // a countdown. Example: event 3600 left and buff 3595 shows MAX; buff 3000 counts down
            // from 3000.
            if (_dTime >= m_EventCountDownTimer.CountDownTime - 10)
            {
                if (m_CountDownTimer != null)
                {
                    m_CheerOnMaxLabel.text = "MAX";
                    m_CountDownTimer.m_TimerLabel.gameObject.SetActive(false);
                    m_CheerOnMaxTS.ResetToBeginning(true);
                    m_CheerOnMaxTS.PlayForward();
                }
            }
            else
            {
                m_CheerOnMaxLabel.text = string.Empty;
                m_CountDownTimer.m_TimerLabel.gameObject.SetActive(true);
                m_CountDownTimer.SetCountDownTime(_dTime);
                m_CountDownTimer.StartCounting();
            }
        }
        private void SetEventCountDownTime(double _dTime)
        {
            m_EventCountDownTimer.CleanCallback(OnEventCountDownFinish);
            m_EventCountDownTimer.SetCountDownTime(_dTime, OnEventCountDownFinish);
            m_EventCountDownTimer.StartCounting();
        }
        private void SetTeam(int _iTeam)
        {
            if (_iTeam >= 0)
            {
                m_TeamSpriteChange.ChangeSprite(_iTeam);
            }
        }
        private void SetRateText(float _fScoreRate)
        {
            // Uses the label's current text as the format string and fills its placeholder with
            // the rate.
            string _sText = string.Format(m_RateText.FindLabel("RateText").text, _fScoreRate.ToString());
            m_RateText.SetLabelString("RateText", _sText);
        }
        /// <summary>
        /// Invoked by a pack with that pack's result callback. Every pack is closed at once so only
        /// one purchase runs, and the callback is held until PurchaseAllFinish.
        /// </summary>
        public void ClickPackPurchase(CheerOnPackageUnitData _PurchaseData, System.Action<bool> _Callback)
        {
            ShowLoadingScreenBlock(true);
            ClosePurchaseBtn();
            m_OnPurchaseCallback = _Callback;
            if (!m_isTestData)
            {
                m_Ctrl.SendBuyCheerProduct(_PurchaseData);
            }
        }
        private IEnumerator TestClickPackPurchase(CheerOnPackageUnitData _PurchaseData)
        {
            yield return new WaitForSeconds(1.5f);
            m_Ctrl.TestSendBuyCheerProduct(_PurchaseData);
        }
        /// <summary>
        /// Registered in SetEventCountDownTime; closes every pack when the event time runs out.
        /// </summary>
        public void OnEventCountDownFinish()
        {
            ClosePurchaseBtn();
        }
        #region _____CallBackAction_____
        public void OnGetCheerOnData(bool _isSuccess)
        {
            // Cleared on every fetch so a refresh after a VIP change does not trigger another
            // refresh.
            m_isVipLevelUpNeedToRefresh = false;
            if (_isSuccess)
            {
                ShowLoadingScreenBlock(false);
                SetTeam(m_Ctrl.m_iMyGroup);
                SetCountDownTime(m_Ctrl.m_dCheerOnCountdownTime);
                SetRateText(m_Ctrl.m_fScoreRate);
                // Example: three entries in the controller and three packs fill all of them; any
                // other count leaves the packs unchanged.
                if (m_Ctrl.m_CheerOnPackageUnitDataAry.Length == m_PackAry.Length)
                {
                    for (int i = 0; i < m_PackAry.Length; i++)
                    {
                        m_PackAry[i].SetDate(m_Ctrl.m_CheerOnPackageUnitDataAry[i]);
                    }
                }
            }
            else
            {
                // A failed fetch shows an error popup and closes the window.
                Debug.Log("OnDataCheerData Error");
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, "OnGetCheerData Error");
                ClickXButton();
            }
        }
        /// <summary>
        /// 購買成功
        /// </summary>
        /// <param name="_isSuccess">是否成功</param>
        /// <param name="_iTeam">隊伍</param>
        /// <param name="_dTotalBuffTime">總Buff時間</param>
        public void OnPurchaseCallback(bool _isSuccess, int _iTeam, double _dTotalBuffTime)
        {
            ShowLoadingScreenBlock(false);
            m_isPurschaseSuccess = _isSuccess;
            m_iTeam = _iTeam;
            m_dTotalBuffTime = _dTotalBuffTime;
            // Stored so OnPurchaseFlyTimeEffectFinish can subtract the time the effect took.
            m_PurchaseCallbackTime = Time.time;
            SetTeam(m_iTeam);
            GetProductData _GetProductData = BuyCtrl.Instance.ObtainProductData;

            // 重點：先要檢查取得的 productData 是否存在
            // 在 narrowband 購買時，會先去接Event_S2C，有可能會比較慢收到
            // 如果發現不存在則接受 proudctData 的 Callback 再來執行前送功能
            // 部分解決支付成功但因為產商基礎Data沒收到，所以商品數量沒更新，或是獎勵沒發出來
            GetProductMessage.s_GetProductFinishCallback -= GetProductFinish;
            // Removing before adding keeps exactly one subscription if purchases repeat.
            GetProductMessage.s_GetProductFinishCallback += GetProductFinish;
            // Removed again inside PurchaseAllFinish, so it fires for one purchase only.
            PurchaseManager.PurchaseEndEvent += PurchaseAllFinish;
            _GetProductData = BuyCtrl.Instance.ObtainProductData;
            // With product data available, PurchaseManager completes the purchase. Otherwise the
            // sale data is refetched after one second.
            if (_GetProductData != null)
            {
                PurchaseManager.PurchaseSuccess(_GetProductData);
            }
            else
            {
                StartCoroutine(RefreshDataCor());
            }
        }
        private void GetProductFinish(bool bVIPUp)
        {
            // A refresh is needed when the VIP level from the last fetch differs from the one
            // returned by the purchase, or when PurchaseManager reports a VIP rise.
            m_isVipLevelUpNeedToRefresh = (m_Ctrl.m_iOriginalVipLevel != m_Ctrl.m_iBuyAfterVipLevel) || bVIPUp;

        }
        private void PurchaseAllFinish(object o, System.EventArgs e)
        {
            PurchaseManager.PurchaseEndEvent -= PurchaseAllFinish;

            if (m_OnPurchaseCallback != null)
            {
                m_OnPurchaseCallback(m_isPurschaseSuccess);
                // Cleared so the pack's callback runs only once per purchase.
                m_OnPurchaseCallback = null;
            }
        }
        /// <summary>
        /// Called by a pack when its effect finishes, or immediately on a failed purchase.
        /// </summary>
        public void OnPurchaseFlyTimeEffectFinish()
        {
            // Example: a total of 600 and an effect that ended 2.5 seconds after the result leave
            // 597.5.
            m_dTotalBuffTime -= Time.time - m_PurchaseCallbackTime;
            m_PurchaseCallbackTime = 0;
            SetCountDownTime(m_dTotalBuffTime);
            if (m_isVipLevelUpNeedToRefresh)
            {
                // A refetch reloads the packs; SetDate reopens each one.
                StartCoroutine(RefreshDataCor());
            }
            else
            {
                StartCoroutine(OpenPurchaseCor());
            }
            if (m_BuyPackExtraCallback != null)
            {
                m_BuyPackExtraCallback();
            }
        }
        private IEnumerator RefreshDataCor()
        {
            yield return new WaitForSeconds(1f);
            SendGetCheerData();
        }
        private IEnumerator OpenPurchaseCor()
        {
            yield return new WaitForSeconds(1f);
            // Buttons reopen only while event time remains, so packs closed at event end stay
            // closed.
            if (m_EventCountDownTimer.CountDownTime > 0)
            {
                OpenPurchaseBtn();
            }
        }
        #endregion _____CallBackAction_____
        private void OpenPurchaseBtn()
        {
            for (int i = 0; i < m_PackAry.Length; i++)
            {
                m_PackAry[i].OpenPurchase();
            }
        }
        private void ClosePurchaseBtn()
        {
            for (int i = 0; i < m_PackAry.Length; i++)
            {
                m_PackAry[i].Close();
            }
        }
    }
}
