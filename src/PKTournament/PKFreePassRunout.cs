/*
 * Shows a popup telling the player the free pass has run out, with one variant for en, JA and TH
 * and another for all other languages. InitUI starts a scale tween delayed to the end of the
 * frame. OpenBuyTicketWindow closes this popup first and then opens the buy-coin panel with
 * taco_call set to false.
 */
using System.Collections;
using UnityEngine;

namespace PKTournament
{
    public class PKFreePassRunout : PopUpMessageBase
    {
        public GameObject m_RunOut;
        public GameObject m_RunOut_En;
        public GameObject m_LeftThreeDay;
        public TweenScale m_TweenScale;

        public void InitUI()
        {
            StartCoroutine(DelayTweenScale());
            // Only these three languages use the m_RunOut_En object; every other language uses
            // m_RunOut.
            if (MultLang.NowLangType == MultLang.LangType.en || MultLang.NowLangType == MultLang.LangType.JA || MultLang.NowLangType == MultLang.LangType.TH)
            {
                m_RunOut_En.SetActive(true);
                m_RunOut.SetActive(false);
            }
            else
            {
                m_RunOut_En.SetActive(false);
                m_RunOut.SetActive(true);
            }
        }
        
        void Start()
        {
            SortPanelDepth();
            ShowBlackScreenBlock(true);
            StartSound();
        }

        public void OpenBuyTicketWindow()
        {
            this.ClickXButton();
            JSON json = new JSON();
            json["taco_call"] = false;
            PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE, json, true);
        }

        private IEnumerator DelayTweenScale()
        {
            yield return new WaitForEndOfFrame();
            m_TweenScale.PlayForward();
        }
    }
}
