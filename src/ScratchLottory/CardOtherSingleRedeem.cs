/*
 * Forwards a click on the single-card redeem panel to the action given to StartSet, which
 * CardRedeemWindow sets to DrawCardBtn; the action is cleared on destroy.
 */
using System;
using UnityEngine;

namespace ScratchLottory
{
    public class CardOtherSingleRedeem : MonoBehaviour
    {
        private Action m_ClickSingleRedeemBtnCallBack;

        public void StartSet(Action SingleRedeemBtn = null)
        {
            if(SingleRedeemBtn != null) { m_ClickSingleRedeemBtnCallBack = SingleRedeemBtn; }
        }

        public void ClickSingleRedeemBtn()
        {
            if(m_ClickSingleRedeemBtnCallBack != null) { m_ClickSingleRedeemBtnCallBack(); }
        }

        private void OnDestroy()
        {
            m_ClickSingleRedeemBtnCallBack = null;
        }
    }
}
