/*
 * Holds inspector references to a flash sale layout's coin, VIP point, price, countdown,
 * buy-count, button, promo, discount and clock transforms; it has no behaviour of its own.
 */
using UnityEngine;

public class FlashSaleLayoutSetting : MonoBehaviour
{
    public Transform[] CoinLabels;
    public Transform[] CoinSprites;

    public Transform[] VipPointLabels;
    public Transform[] VipPointSprites;

    public Transform[] PriceLabels;

    public Transform CountDownTimeLabel;

    public Transform CanBuyNumLabel;
    public Transform CanBuyNumPrefixLabel;

    public Transform[] BuyItemButtons;

    // Promo
    public Transform[] PromoRateLabels;
    public Transform[] PromoPriceLabels;
    public Transform[] PromoPriceXXs;

    // Discount
    public Transform[] DicPriceLabels;

    public Transform Clock;
}
