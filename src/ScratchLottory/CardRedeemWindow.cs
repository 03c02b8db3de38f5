/*
 * Manages the redeem side panel. StartSet puts the purchase count into a localized label.
 * CreateOtherWindow loads the single-card redeem prefab from the bundle, falling back to
 * Resources, and places it under the given root. It then wires the panel's click to DrawCardBtn,
 * which forwards to SLCardGameCtrl.
 */
using System;
using UnityEngine;

namespace ScratchLottory
{
    public class CardRedeemWindow : MonoBehaviour
    {
        #region 右方視窗
        [Header("右方文字多國語言")]
        public MultLangBehaviour m_RightDownLabelFormat;        
        #endregion
        #region 開始
        public void StartSet(int iBuyCardNum , JSON Json)
        {
            // Fills the buy_num placeholder in the localized format with the count as text.
            m_RightDownLabelFormat.SetLabelStringFormat("buy_num", iBuyCardNum.ToString());           
        }
        #endregion
        #region 複卡介面
        private CardOtherSingleRedeem m_OtherSingleRedeem;
        public void CreateOtherWindow(Transform OtherRoot , String strOtherSingleRedeem)
        {
            GameObject BRPrefab = null;
            BRPrefab = BundleCtrl.Instance.GetResObject(strOtherSingleRedeem) as GameObject;
            if (BRPrefab == null) { BRPrefab = Resources.Load(strOtherSingleRedeem) as GameObject; }
            // When loading fails, this logs, shows an error popup and leaves m_OtherSingleRedeem
            // null, which SwitchSingleRedeem checks for.
            if (BRPrefab != null)
            {
                BRPrefab = Instantiate(BRPrefab, OtherRoot);
                BRPrefab.transform.localPosition = Vector3.zero;
                BRPrefab.transform.localScale = Vector3.one;
                m_OtherSingleRedeem = BRPrefab.GetComponent<CardOtherSingleRedeem>();
                m_OtherSingleRedeem.StartSet(DrawCardBtn);
            }
            else
            {
                Debug.LogError("SL:Load CardInfo Fail!");
                PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(ErrorType.CLIENT_PROTECT, 3, null, CMD.BUY_SL_CARD), true);
            }
        }

        public void SwitchSingleRedeem(bool bActive)
        {
            if(m_OtherSingleRedeem != null)
            {
                m_OtherSingleRedeem.gameObject.SetActive(bActive);
            }
        }
        #endregion
        #region 複卡動作
        public void DrawCardBtn()
        {
            SLCardGameCtrl.MonoRef.ClickReward();
        }
        #endregion
    }
}
