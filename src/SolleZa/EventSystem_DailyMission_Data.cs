/*
 * Read-only data holders filled from server JSON. Each constructor reads fixed keys once. UserInfo
 * exposes public fields, while the other three classes expose getters over private fields.
 * DailyMissionRewardData also builds an ItemInfo for bag-item rewards.
 */
using UnityEngine;
using Items;
namespace SolleZa
{
    /// <summary>
    /// The -1 defaults are overwritten in the constructor from the coin, ticket and gem keys.
    /// </summary>
    public class UserInfo
    {
        public double m_dUserCoin = -1;
        public double m_dUserTicket = -1;
        public double m_dUserGem = -1;

        public UserInfo(JSON _JsData)
        {
            m_dUserCoin = _JsData.ToDouble("coin");
            m_dUserTicket = _JsData.ToDouble("ticket");
            m_dUserGem = _JsData.ToDouble("gem");
        }
    }
    public class EventMenuData
    {
        // 是否有 new
        private bool m_isNewTag = false;
        // 事件Cmd
        private string m_sCmd = string.Empty;
        // 事件顯示名稱
        private string m_sName = string.Empty;
        /// <summary>
        /// Reads the command, display name and new-tag flag from event_cmd, event_name and new_tag.
        /// </summary>
        public EventMenuData(JSON _JsData)
        {
            m_sCmd = _JsData.ToString("event_cmd");
            m_sName = _JsData.ToString("event_name");
            m_isNewTag = _JsData.ToBoolean("new_tag");
        }

        public string sName
        {
            get { return m_sName;}
        }
        public string sCmd
        {
            get { return m_sCmd;}
        }
        public bool isNewTag
        {
            get { return m_isNewTag; }
        }
    }
    public class DailyMissionRewardData
    {
        public enum Status
        {
            CAN_NOT_COLLECT,
            CAN_COLLECT,
            COLLECTED,
        }
        private Status m_Status = Status.CAN_NOT_COLLECT;
        private int m_iRewardNo = -1;
        private string m_sRewardType = string.Empty;
        private string m_sRewardValue = string.Empty;
        private string m_sTag = string.Empty;
        private ItemInfo m_ItemInfo = null;
        public DailyMissionRewardData(JSON _JsData)
        {
            m_iRewardNo = _JsData.ToInt("reward_no");
            m_sRewardType = _JsData.ToString("type");
            // The status integer is cast directly: 0 is CAN_NOT_COLLECT, 1 is CAN_COLLECT, 2 is
            // COLLECTED. Other values are cast without a check.
            m_Status = (Status)_JsData.ToInt("status");
            m_sRewardValue = _JsData.ToString("value");
            m_sTag = _JsData.ToString("tag");
            // ItemInfo is built only for the "bag_item" type when that key is present; otherwise
            // it stays null.
            if (m_sRewardType == "bag_item" && _JsData.fields.ContainsKey("bag_item"))
            {
                JSON _JsDataBagItem = _JsData.ToJSON("bag_item");
                if (_JsDataBagItem != null)
                {
                    m_ItemInfo = new ItemInfo(_JsDataBagItem.ToString("name"), new ItemInfoDynamic(_JsDataBagItem));
                }
            }
        }

        public int iRewardNo
        {
            get { return m_iRewardNo; }
        }

        public string sRewardType
        {
            get { return m_sRewardType; }
        }

        public Status _Status
        {
            get { return m_Status; }
        }

        public string sRewardValue
        {
            get { return m_sRewardValue; }
        }

        public string sTag
        {
            get { return m_sTag; }
        }
        public ItemInfo ItemInfo
        {
            get { return m_ItemInfo; }
        }
    }

    public class DailyMissionMissoinData
    {
        private bool m_isFinish = false;
        private int m_iMissionNo = -1;
        private string m_sName = string.Empty;
        private double m_dTargetTimes = -1;
        private double m_dCurrentTimes = -1;

        public DailyMissionMissoinData(JSON _JsData)
        {
            m_iMissionNo = _JsData.ToInt("mission_no");
            m_sName = _JsData.ToString("name");
            // The finish flag is taken from the server, not computed from the target and current
            // counts.
            m_isFinish = _JsData.ToBoolean("finish");
            m_dTargetTimes = _JsData.ToDouble("target_times");
            m_dCurrentTimes = _JsData.ToDouble("current_times");
        }

        public int iMissionNo
        {
            get { return m_iMissionNo; }
        }

        public string sName
        {
            get { return m_sName; }
        }

        public bool isFinish
        {
            get { return m_isFinish; }
        }

        public double dTargetTimes
        {
            get { return m_dTargetTimes; }
        }

        public double dCurrentTimes
        {
            get { return m_dCurrentTimes; }
        }
    }
}
