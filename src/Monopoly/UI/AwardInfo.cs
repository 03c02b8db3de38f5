/*
 * Holds one reward parsed from a server JSON object: its task kind, award kind, required round
 * count, completion flag, numeric value and optional bag item. JsonToPassStartAwardInfoParser
 * fills the fields from whichever keys are present. Every property is read-only, so the parser is
 * the only way to set them from outside.
 */
using Items;
using UnityEngine;

namespace Monopoly.UI
{
    public class AwardInfo
    {        
        public enum TaskType { NONE, PASS_START, ALL_LAND, IN_SPACE }
        public enum AwardType { NONE, COIN, GEM, TICKET, ITEM, CHANCE ,SALE , MOVE_AGAIN , JACKPOT};

        private TaskType m_TaskType;
        private AwardType m_AwardType;
        private int m_iTargetTimes;
        /// <summary>
        /// Stays -1 when the parsed data has no "value" key.
        /// </summary>
        private double m_dValue = -1;
        private ItemInfo m_ItemInfo;
        private bool m_bIsComplete;

        public TaskType taskType { get { return m_TaskType; } }
        public AwardType awardType { get { return m_AwardType; } }
        public int targetTimes { get { return m_iTargetTimes; } }
        public ItemInfo itemInfo { get { return m_ItemInfo; } }
        public bool isComplete { get { return m_bIsComplete; } }
        public double value { get { return m_dValue; } }

        public void JsonToPassStartAwardInfoParser(JSON _jsonData, TaskType _TaskType)
        {
            m_TaskType = _TaskType;

            // Without a "type" key the award type keeps its previous value, which is NONE on a new
            // instance.
            if (_jsonData.fields.ContainsKey("type"))
            {
                m_AwardType = ServerTpyeToClientAwardType(_jsonData.ToString("type"));
            }

            if (_jsonData.fields.ContainsKey("round"))
            {
                m_iTargetTimes = _jsonData.ToInt("round");
            }
            else
            {
                // Defaults to one round when "round" is missing.
                m_iTargetTimes = 1;
            }

            // Without "is_complete" the flag keeps its previous value, false on a new instance.
            if (_jsonData.fields.ContainsKey("is_complete"))
            {
                m_bIsComplete = _jsonData.ToBoolean("is_complete");
            }

            if (_jsonData.fields.ContainsKey("value"))
            {
                m_dValue = _jsonData.ToDouble("value");
            }

            if (_jsonData.fields.ContainsKey("bag_item"))
            {
                JSON _itemJsonData = _jsonData.ToJSON("bag_item");
                ItemInfoDynamic _itemDynamicData = new ItemInfoDynamic(_itemJsonData);
                // The item is built from the "bag_item" object's "name" plus dynamic data parsed
                // from the same object.
                m_ItemInfo = new ItemInfo(_itemJsonData.ToString("name"), _itemDynamicData);
            }
        }

        /// <summary>
        /// Maps "pass_start" and "all_land" to task types; any other string gives NONE.
        /// </summary>
        private TaskType ServerTpyeToClientTaskType(string _serverType)
        {
            switch (_serverType)
            {
                case "pass_start":
                    return TaskType.PASS_START;

                case "all_land":
                    return TaskType.ALL_LAND;

                default:
                    return TaskType.NONE;
            }
        }

        /// <summary>
        /// "bag_item" maps to ITEM and "monopoly_sale" to SALE. Unknown strings map to NONE, for
        /// which the award views draw no icon.
        /// </summary>
        private AwardType ServerTpyeToClientAwardType(string _serverType)
        {
            switch (_serverType)
            {
                case "coin":
                    return AwardType.COIN;

                case "gem":
                    return AwardType.GEM;

                case "ticket":
                    return AwardType.TICKET;

                case "bag_item":
                    return AwardType.ITEM;

                case "jackpot":
                    return AwardType.JACKPOT;

                case "chance":
                    return AwardType.CHANCE;

                case "move_again":
                    return AwardType.MOVE_AGAIN;

                case "monopoly_sale":
                    return AwardType.SALE;

                default:
                    return AwardType.NONE;
            }
        }
    }

    
}
