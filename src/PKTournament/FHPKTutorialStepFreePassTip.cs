/*
 * Free-pass tip panel that ignores close requests for a short time after it is shown, unless the
 * tip was opened on demand, and that shows the free-pass end date for some steps.
 */
using UnityEngine;

namespace PKTournament
{
    public class FHPKTutorialStepFreePassTip : FHPKTutorialStep
    {

        public MultLangBehaviour m_MultLangBehaviour;

        public int m_iStep;

        private Timer m_CloseTimer;

        public override void Start()
        {
            m_CloseTimer = new Timer();
            m_CloseTimer.Reset();

            ShowMultLang();

            base.Start();
        }

        /// <summary>
        /// Shows the panel and restarts the close timer; the timer is created here too because this
        /// can run before Start on an inactive panel.
        /// </summary>
        public void ActiveStepTip()
        {
            if (m_CloseTimer == null)
                m_CloseTimer = new Timer();
            m_CloseTimer.Reset();
            gameObject.SetActive(true);
        }

        public override void CloseTutorial()
        {
            // Outside a forced showing, close requests are ignored until the timer is above 3
            // since its last Reset. A successful close then saves the tip flag as 0, so the tip
            // isn't shown automatically again. A forced showing closes at once and leaves the flag
            // alone.
            if (FHPKTutorialCtrl.Instance.isClickShow == false)
            {
                if (m_CloseTimer.IsAbove(3) == true)
                {
                    base.CloseTutorial();

                    Local.SetInt(SaveType.FH_PK_FREE_PASS_SHOW_TIP, 0);
                }
            }
            else
            {
                base.CloseTutorial();
            }
            
        }

        /// <summary>
        /// 按下購買按鈕
        /// </summary>
        public void OnClickBuyButton()
        {
            if (TopBarMainRoot.MonoRef != null)
            {
                TopBarMainRoot.MonoRef.ClickCoinButton(false, "coin");
            }

            // The buy click still goes through the same close gate, so the panel may stay open.
            CloseTutorial();
        }

        private void ShowMultLang()
        {
            if (m_iStep == 11 || m_iStep == 12 || m_iStep == 13)
            {
                if (m_MultLangBehaviour != null && FHPKTutorialCtrl.Instance != null)
                {
                    // dFinalDate counts seconds from the Unix epoch, so 86400 formats as "Jan 2,
                    // 1970" under an English culture.
                    System.DateTime l_StartTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
                    l_StartTime = l_StartTime.AddSeconds(FHPKTutorialCtrl.Instance.dFinalDate);
                    m_MultLangBehaviour.SetLabelStringFormat("pkpass_final_date", l_StartTime.ToString("MMM d, yyyy"));
                }
            }
        }
    }
}
