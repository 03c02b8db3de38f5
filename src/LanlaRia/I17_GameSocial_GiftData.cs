/*
 * Gift kinds, and a value struct describing one gift: its name, currency, price, priority and
 * display seconds.
 */
namespace LanlaRia
{
    public enum GiftType
    {
        Thump,
        rose,
        flower,
        mum,
        clover,
        SweetHeart,
        None,
    }

    public struct GiftItemInfo
    {
        public GiftType giftType;
        public string item_name;
        public string currency;
        public int price;
        public int priority;
        public int display_sec;
    }
}
