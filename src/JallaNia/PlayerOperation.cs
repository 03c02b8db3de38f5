/*
 * Sets up a per-seat money and diamond button panel: init hides the left and right money and
 * diamond buttons when the seat ID is 1 or 2, and leaves them as placed in the scene for any other
 * seat.
 */
using UnityEngine;

namespace JallaNia
{
    public class PlayerOperation : MonoBehaviour
    {
        [SerializeField]
        RectTransform m_LeftMoneyBG;
        [SerializeField]
        RectTransform m_LeftDiamonBG;
        [SerializeField]
        RectTransform m_RightMoneyBG;
        [SerializeField]
        RectTransform m_RightDiamonBG;

        [SerializeField]
        GameObject m_RightMoneyBtn;
        [SerializeField]
        GameObject m_LeftMoneyBtn;

        [SerializeField]
        GameObject m_RightDiamonBtn;
        [SerializeField]
        GameObject m_LeftDiamonBtn;

        public void init(int _SeatID)
        {
            // Only seats 1 and 2 take the hiding path; every other seat ID returns without
            // changing anything.
            if (_SeatID == 1 || _SeatID == 2)
            {
                OnRight();
            }
        }
        /// <summary>
        /// Deactivates the buttons on both sides, not just the right-hand ones.
        /// </summary>
        void OnRight()
        {         
            m_LeftDiamonBtn.SetActive(false);
            m_LeftMoneyBtn.SetActive(false);
            m_RightDiamonBtn.SetActive(false);
            m_RightMoneyBtn.SetActive(false);
        }

        public void MoneyBtnOnClick()
        {
            PopWindow_Global _Global = PopWindow_Global.Instance;
        }

        public void DiamonBtnOnClick()
        {
            PopWindow_Global _Global = PopWindow_Global.Instance;
        }
    }
}
