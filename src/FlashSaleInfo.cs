/*
 * Holds one sale's data as EventArgs: its event kind, enable flag, remaining time and counts,
 * promo type, and the product, roulette and JSON payloads. All of these are public fields that
 * other code fills in.
 */
using UnityEngine;
using ValriZo;
using Ark;
using JallaNia;
using System;

public class FlashSaleInfo : EventArgs
{

    #region enum
    public enum PromoType
    {
        NONE,
        NORMAL,
        PROMO_PRICE,
        PROMO_RATE,
        PROMO_COIN,
        PROMO_MERGE
    }

    public bool m_isGetData = false;
    public bool enable = false;
    public string ad_pic_url = "http://www.game-cdn.example/img/init1.png";
    public float left_time = 0;
    public int left_number = 0;
    public int total_number = 0;
    public PromoType m_PromoType = PromoType.NONE;

    public JSON m_JSON = new JSON();
    public ProductInfo[] product_content = null;
    public ProductInfo.EventKind m_EventType = ProductInfo.EventKind.None;

    public RouletteData m_RouletteInfo = null;
    public GetProductData m_ProductInfo = null;
    #endregion


    public FlashSaleInfo( ProductInfo.EventKind eventType )
    {
        m_EventType = eventType;
    }
    ~FlashSaleInfo()
    {
    }

    #region public
    public override string ToString()
    {
        // The product count is appended only when product_content is set, so an info with no
        // products still formats without a null access.
        if ( product_content != null )
            return string.Format( "[FlashSaleInfo]: " + ad_pic_url + ", m_EventType: " + m_EventType.ToString() + ", Num: " + product_content.Length);
        else
            return string.Format( "[FlashSaleInfo]: " + ad_pic_url + ", m_EventType: " + m_EventType.ToString());
    }
    #endregion


}
