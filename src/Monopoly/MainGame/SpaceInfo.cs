/*
 * Holds one board square's data as parsed from a server JSON object. JsonToSpaceInfoParser reads
 * each key only when it is present, so missing keys keep their defaults (type NONE, value -1,
 * limit 0) or values from an earlier parse of the same instance. ServerTpyeToClientType maps the
 * server type string to a display type and may read the "value" and "bag_item" keys to refine it.
 * Space reads the result to choose its sprites, item and VIP lock.
 */
using UnityEngine;

namespace Monopoly.MainGame
{
    public class SpaceInfo
    {
        // 格子的類型
        public enum DisplayType
        {
            NONE,
            START,
            MOVE_FORWARD,
            MOVE_BACKWARD,
            ROLL_AGAIN,
            COIN,
            GEM,
            TICKET,
            ITEM,
            ITEM_FRAGMENT,
            ORB,
            CHANCE,
            JACKPOT
        }

        // --- Display type ---
        private DisplayType m_DisplayType;
        public DisplayType type { get { return m_DisplayType; } }

        // --- Value ---
        private double m_dValue = -1f;
        public double value { get { return m_dValue; } }

        // --- If already land on ---
        private bool m_bIsAlreadyLandOn;
        public bool IsAlreadyLandOn { get { return m_bIsAlreadyLandOn; } }

        // ---  Item in the space ---
        private Items.ItemInfo m_ItemInfo;
        public Items.ItemInfo itemInfo { get { return m_ItemInfo; } }

        // --- Vip limit ---
        private int m_iVipLimit;
        /// <summary>
        /// The only settable property, so the limit can change after parsing.
        /// </summary>
        public int vipLimit
        {
            set { m_iVipLimit = value; }
            get { return m_iVipLimit; }
        }

        /// <summary>
        /// 把 Server 給的JSon格式給解出來放到SpaceInfo裏
        /// </summary>
        /// <param name="_jsonData"> 一個格子的JSON </param>
        public void JsonToSpaceInfoParser(JSON _jsonData)
        {
            // Parse display type
            if (_jsonData.fields.ContainsKey("type"))
            {
                string _servertype = _jsonData.ToString("type");
                // The whole object is passed along so the mapping can inspect sibling keys such as
                // "value" and "bag_item".
                m_DisplayType = ServerTpyeToClientType(_servertype, _jsonData);
            }

            // Parse reach
            if (_jsonData.fields.ContainsKey("reached"))
                m_bIsAlreadyLandOn = _jsonData.ToBoolean("reached");

            // Parse value
            if (_jsonData.fields.ContainsKey("value"))
                m_dValue = _jsonData.ToDouble("value");

            // Parse limit
            if (_jsonData.fields.ContainsKey("vipLimit"))
                m_iVipLimit = _jsonData.ToInt("vipLimit");

            // Parse item
            if (_jsonData.fields.ContainsKey("bag_item"))
            {
                // The item is built whenever "bag_item" exists, whatever the type; its name comes
                // from the nested "name" key.
                JSON _json = _jsonData.ToJSON("bag_item");

                // create ItemInfoDynamic
                Items.ItemInfoDynamic _itemDynamic = new Items.ItemInfoDynamic(_json);

                // create ItemInfo
                m_ItemInfo = new Items.ItemInfo(_json.ToString("name"), _itemDynamic);
            }
        }

        /// <summary>
        /// 把server的類型轉成client地圖顯示的類型
        /// </summary>
        /// <param name="_serverType"> server 傳來的 type 數值 </param>
        /// <param name="_jsonData"> Server傳來的資料 </param>
        /// <returns> enum DisplayType </returns>
        private DisplayType ServerTpyeToClientType(string _serverType, JSON _jsonData = null)
        {
            // Comparisons are exact and case-sensitive; unknown strings fall through to NONE at
            // the end.
            switch (_serverType)
            {
                case "start":
                    return DisplayType.START;

                // 往前或往後
                case "move_again":
                    // The JSON parameter defaults to null, so callers must pass it for
                    // "move_again" and "bag_item".
                    if (!_jsonData.fields.ContainsKey("value"))
                    {
                        Debug.LogError("[Monopoly] Cannot parse Display Type : move_again does not have value.");
                        return DisplayType.NONE;
                    }

                    // Only the sign matters: -2 gives MOVE_BACKWARD, while 3 and 0 both give
                    // MOVE_FORWARD.
                    int _direction = _jsonData.ToInt("value");
                    return _direction < 0 ? DisplayType.MOVE_BACKWARD : DisplayType.MOVE_FORWARD;

                // 可再骰一次骰子
                case "roll_again":
                    return DisplayType.ROLL_AGAIN;

                // 機會卡
                case "chance":
                    return DisplayType.CHANCE;

                // 數值: 金幣
                case "coin":
                    return DisplayType.COIN;

                case "gem":
                    return DisplayType.GEM;

                case "ticket":
                    return DisplayType.TICKET;

                // 道具 或 道具碎片
                case "bag_item":
                    if (!_jsonData.fields.ContainsKey("bag_item"))
                    {
                        Debug.LogError("[Monopoly] Cannot parse Display Type : bag_item does not have bag_item info.");
                        return DisplayType.NONE;
                    }

                    JSON _json = _jsonData.ToJSON("bag_item");
                    string _category = _json.ToString("category");

                    // Categories other than these two map to a whole item.
                    if (_category == "SpecialCoin")
                        return DisplayType.ORB;
                    else if (_category == "Fragment")
                        return DisplayType.ITEM_FRAGMENT;

                    return DisplayType.ITEM;

                // 空的
                case "empty":
                    return DisplayType.NONE;

                // JP
                case "jackpot":
                    return DisplayType.JACKPOT;
            }

            return DisplayType.NONE;
        }
    }
}
