/*
 * A finish panel that CardResultWindow instantiates for both multi-card and single-card results.
 * StartSet stores the collect action and immediately passes the coin anchor transform to an
 * optional callback. UpdateOtherFinish writes the total prize, and the collect button disables
 * itself before it runs the stored action.
 */
using System;
using UnityEngine;

namespace ScratchLottory
{
    public class CardOtherFinish : MonoBehaviour
    {
        public UILabel m_FinishTotalPrizeLabel;
        public UIWidgetGrid m_FinishWidgetGrid;
        public Transform m_CoinTrans;
        public GameObject m_BtnGobj;
        public TweenScale m_TweenScale;
        private Action m_CollectBtnClickCallBack;

        public void StartSet(Action CollectBtn = null, Action<Transform> CoinTransCallBack = null)
        {
            // A null argument leaves the stored action unchanged; the coin callback runs during
            // this call rather than being stored.
            if (CollectBtn != null) { m_CollectBtnClickCallBack = CollectBtn; }
            if(CoinTransCallBack != null) { CoinTransCallBack(m_CoinTrans); }
        }
        public void UpdateOtherFinish(double dPirze)
        {
            // The "N0" format rounds to a whole number with group separators; for example, 12345.6
            // shows as 12,346 under an en-US culture.
            m_FinishTotalPrizeLabel.text = dPirze.ToString("N0");
            m_FinishWidgetGrid.InitSize();
        }
        public void ClickCollectBtn()
        {
            if (m_BtnGobj != null)
            {
                // Disables the NGUI button before running the action, so the panel does not take a
                // second collect press.
                UIButton UpBtn = m_BtnGobj.GetComponent<UIButton>();
                UpBtn.isEnabled = false;
            }
            else
            {
                Debug.LogError("SL:Other Finish Btn No Reference");
            }
            if (m_CollectBtnClickCallBack != null) { m_CollectBtnClickCallBack(); }
        }
        public void PlayTweenScale()
        {
            if (m_TweenScale != null)
            {
                m_TweenScale.PlayForward();
            }
            else
            {
                Debug.LogError("SL:Other Finish Tween Error!!");
            }
        }
        private void OnDestroy()
        {
            m_CollectBtnClickCallBack = null;
        }
    }
}
