/*
 * Wraps an optional bag item taken from a mission-collection JSON record and exposes it with
 * fallback values. The constructor builds the item only when a "bag_item" key is present.
 * Otherwise the item stays null, and the amount and title accessors return 0 and an empty string.
 */
namespace SolleZa
{
    public class ActivityMissionCollectionInfo
    {
        Items.ItemInfo m_ItemInfo = null;

        public ActivityMissionCollectionInfo(JSON _JsData)
        {
            if (_JsData.fields.ContainsKey("bag_item"))
            {
                var _JsonItem = _JsData.ToJSON("bag_item");
                Items.ItemInfoDynamic ItemInfoDynamic = new Items.ItemInfoDynamic(_JsonItem);
                // The item is keyed by the bag item's own "name" field, and its dynamic part is
                // parsed from that same object.
                m_ItemInfo = new Items.ItemInfo(_JsonItem.ToString("name"), ItemInfoDynamic);
            }
        }

        public Items.ItemInfo GetItemInfo
        {
            get
            {
                return m_ItemInfo;
            }
        }

        public int GetValue
        {
            get
            {
                if (m_ItemInfo != null)
                {
                    return m_ItemInfo.m_DynamicData.Amount;
                }
                return 0;
            }
        }

        public string GetTitle
        {
            get
            {
                if (m_ItemInfo != null)
                {
                    return m_ItemInfo.m_StaticData.Title;
                }
                return string.Empty;
            }
        }
    }
}
