/*
 * Every status method resets the bar and then shows both extra-ball buttons, setting only which of
 * them can be pressed; ResetAllBtn hides them again, and SetGaming shows or hides the gaming
 * amount separately.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// G96 down bar: the generic bar plus the extra-ball buy and collect buttons and the gaming
    /// amount (win already spent on extra balls).
    /// </summary>
    public class G96_DownBarCtrl : GG_DownBarCtrlBase
    {
        public Button ExtraBuyButton;
        public Button CollectButton;

        [SerializeField] private GameObject m_GamingRoot;
        [SerializeField] private Text m_GamingLabel;

        public override void ResetAllBtn()
        {
            base.ResetAllBtn();
            ExtraBuyButton.gameObject.SetActive(false);
            CollectButton.gameObject.SetActive(false);
        }

        //可加購也可收分
        public void ExtraBuyStatus()
        {
            ShowBuyCollect(true, true);
        }

        //顯示加購及收分但不能按
        public void ExtraBuyDontTouchStatus()
        {
            ShowBuyCollect(false, false);
        }

        //只能收分
        public void OnlyCollectStatus()
        {
            ShowBuyCollect(false, true);
        }

        public void SetGaming(double _gaming, bool _isShow)
        {
            m_GamingRoot.SetActive(_isShow);
            // N0 gives a whole number with group separators, so 1234567 reads 1,234,567 under an
            // English culture; the text is updated even while the root is hidden.
            m_GamingLabel.text = _gaming.ToString("N0");
        }

        private void ShowBuyCollect(bool _canBuy, bool _canCollect)
        {
            // Resetting first clears the base bar's buttons, so each status call replaces whatever
            // the bar showed before.
            ResetAllBtn();
            ExtraBuyButton.gameObject.SetActive(true);
            ExtraBuyButton.interactable = _canBuy;
            CollectButton.gameObject.SetActive(true);
            CollectButton.interactable = _canCollect;
        }
    }
}
