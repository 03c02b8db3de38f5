/*
 * Shows one ticket product: its price, VP points and ticket count. It uses either a discounted
 * look, with the original count and the special tag, or a popular or best-value tag. OnBuyClick
 * raises m_OnBuyClickEvent with this component as sender, which lets the owner find which entry
 * was clicked.
 */
using System;
using UnityEngine;

namespace PKTournament
{
    public class ProductUI : MonoBehaviour
    {
        public UILabel m_TicketCntLabel;
        public UILabel m_OriginTicketCntLabel;
        public UILabel m_PriceLabel;
        public UILabel m_VPPoint;
        [SerializeField]
        private GameObject m_SpecialTag;
        [SerializeField]
        private GameObject m_PopularTag;
        [SerializeField]
        private GameObject m_BestTag;
        public EventHandler m_OnBuyClickEvent;

        private bool m_IsHaveSpecialPrice = false;


        public bool HaveSpecialPrice { get { return m_IsHaveSpecialPrice; } }

        public void SetData(double dTicketAmount, double dOriginTicketAmount, double dPrice, ProductTag pTag,
            double dVPPoint, string sCurrencySymbol = "", double dLocalPrice = 0)
        {
            // Only a positive original amount counts as a special price, so both the -1
            // no-discount marker and 0 give the normal display.
            if (dOriginTicketAmount > 0)
            {
                m_IsHaveSpecialPrice = true;
            }
            else
            {
                m_IsHaveSpecialPrice = false;
            }

            // RMB shows dLocalPrice after a yen sign. Any other symbol, including none, shows
            // dPrice after a dollar sign. The # placeholders drop trailing zeros, so 4.50 prints
            // as $ 4.5.
            if (!string.IsNullOrEmpty(sCurrencySymbol) && sCurrencySymbol == "RMB")
                m_PriceLabel.text = dLocalPrice.ToString("¥ ####.##");
            else
                m_PriceLabel.text = dPrice.ToString("$ ####.##");

            m_VPPoint.text = "VP" + dVPPoint;
            // A negative ticket amount shows a dash instead of the localized amount text.
            m_TicketCntLabel.text = (dTicketAmount < 0 ? "-" : string.Format(MultLang.GetText(Txt.PK_BUY_TICKET_AMOUNT), dTicketAmount));
            // When no original-count label is assigned, the label position and the tag objects are
            // left untouched.
            if (m_OriginTicketCntLabel != null)
            {
                float x = m_TicketCntLabel.transform.localPosition.x;
                if (m_IsHaveSpecialPrice)
                {
                    // Keeps x and moves the count label to y -2 when an original count is shown,
                    // or to y 10 when it is not.
                    m_TicketCntLabel.transform.localPosition = new Vector3(x, -2f);
                    m_OriginTicketCntLabel.text = (string.Format(MultLang.GetText(Txt.PK_BUY_TICKET_AMOUNT), dOriginTicketAmount));
                    m_SpecialTag.SetActive(true);
                    m_PopularTag.SetActive(false);
                    m_BestTag.SetActive(false);
                }
                else
                {
                    m_OriginTicketCntLabel.gameObject.SetActive(false);
                    m_TicketCntLabel.transform.localPosition = new Vector3(x, 10f);
                    m_SpecialTag.SetActive(false);
                    switch (pTag)
                    {
                        case ProductTag.BEST_VALUE:
                            m_SpecialTag.SetActive(false);
                            m_PopularTag.SetActive(false);
                            m_BestTag.SetActive(true);
                            break;
                        case ProductTag.MOST_POP:
                            m_SpecialTag.SetActive(false);
                            m_PopularTag.SetActive(true);
                            m_BestTag.SetActive(false);
                            break;
                        case ProductTag.NONE:
                            m_SpecialTag.SetActive(false);
                            m_PopularTag.SetActive(false);
                            m_BestTag.SetActive(false);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Passes itself as sender with null event args; PKBuyTicketWindow matches the sender
        /// against its ProductUI array.
        /// </summary>
        public void OnBuyClick()
        {
            if (m_OnBuyClickEvent != null)
            {
                m_OnBuyClickEvent(this, null);
            }
        }
    }
}
