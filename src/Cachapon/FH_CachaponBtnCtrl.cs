/*
 * Forwards a price-button click to a handler assigned from code, passing the index this button was
 * given. On destruction it frees the currency texture, but only when m_bCanDelete marks that
 * texture as belonging to this button.
 */
using UnityEngine;

namespace Cachapon
{
    public class FH_CachaponBtnCtrl : MonoBehaviour
    {
        //Btn
        public UIButton m_Btn;

        //Currency Texutre
        public UITexture m_CurrencyTexture;
        //Table
        public UIWidgetGrid m_WidgetGrid;
        //Draw Display Label
        public UILabel m_DrawLabel;
        //Currency Display Label
        public UILabel m_CurrencyLabel;

        public Collider m_Collider;

        //Can Delete Texture
        public bool m_bCanDelete;

        //Btn Index
        [HideInInspector]
        public int m_iBtnIndex;

        public System.Action <int> OnClickEvent;

        //OnClick Btn
        public void OnClickPriceBtn()
        {
            // m_iBtnIndex is hidden from the inspector, so it keeps its default of 0 unless the
            // owner sets it.
            if (OnClickEvent != null)
                OnClickEvent(m_iBtnIndex);
        }


        //Destroy
        void OnDestroy()
        {
            // Textures not flagged as deletable are left alone when the button is destroyed.
            if(m_bCanDelete)
            {
                if (m_CurrencyTexture != null && m_CurrencyTexture.mainTexture != null)
                    Destroy(m_CurrencyTexture.mainTexture);
            }
        }
    }
}
