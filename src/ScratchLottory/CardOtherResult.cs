/*
 * A running-total panel for multi-card results. CardResultWindow calls UpdateOtherResult after
 * each row and supplies ResultBtn as the button's action.
 */
using System;
using UnityEngine;

namespace ScratchLottory
{
    public class CardOtherResult : MonoBehaviour
    {
        public UILabel m_TotalPrizeLabel;
        public UIWidgetGrid m_WidgetGrid;
        public GameObject m_BtnGobj;
        private Action m_ResultBtnClickCallBack;
        public void StartSet(Action ResultBtn = null)
        {
            if (ResultBtn != null) { m_ResultBtnClickCallBack = ResultBtn; }
        }

        public void UpdateOtherResult(double _dPrize)
        {
            m_TotalPrizeLabel.text = _dPrize.ToString("N0");
            m_WidgetGrid.InitSize();
        }

        public void ClickResultBtn()
        {
            // The button hides itself before the action runs, so it can only be pressed once.
            m_BtnGobj.SetActive(false);
            if (m_ResultBtnClickCallBack != null) { m_ResultBtnClickCallBack(); }
        }

        private void OnDestroy()
        {
            m_ResultBtnClickCallBack = null;
        }
    }
}
