/*
 * How-to-play panel with a "don't show again" checkbox whose choice is returned to
 * FHPKTutorialCtrl with the close event.
 */
using UnityEngine;

namespace PKTournament
{
    public class FHPKTutorialStepHowToPlay : FHPKTutorialStep
    {
        public GameObject m_CheckBoxGO;

        public MultLangBehaviour m_NextGetFreeTicketTime;

        private bool m_bIsShowNextTime;

        public override void Start()
        {
            m_CheckBoxGO.SetActive(false);
            // Starts unchecked, meaning show next time.
            m_bIsShowNextTime = true;
            m_NextGetFreeTicketTime.SetLabelStringFormat("next_get_time", "24");

            base.Start();
        }

        /// <summary>
        /// 點擊按鈕決定是否還會顯示
        /// </summary>
        public void ToggleNotDisplay()
        {
            // The checkbox object's active state is the visible tick; m_bIsShowNextTime is always
            // its opposite.
            if(m_CheckBoxGO.activeSelf)
            {
                m_CheckBoxGO.SetActive(false);
                m_bIsShowNextTime = true;
            }
            else
            {
                m_CheckBoxGO.SetActive(true);
                m_bIsShowNextTime = false;
            }
        }

        /// <summary>
        /// 關閉步驟
        /// </summary>
        public override void CloseTutorial()
        {
            // Written before base.CloseTutorial raises the event, so the controller reads this
            // choice under the key IsShowNextTime.
            m_ret_data["IsShowNextTime"] = m_bIsShowNextTime;

            base.CloseTutorial();
        }
    }
}
