/*
 * Parses one activity-mission entry from server JSON into fields, most of them read-only. The
 * constructor reads the status, preferring the battle-pass status when that key exists. It also
 * reads the progress counts, the two collected flags and the basic and battle-pass reward lists,
 * and each reward entry becomes a nested RewardData. An optional action_info block fills the
 * action fields by action kind. Only the fields that match sAction get server values; the rest
 * keep their empty or -1 defaults. EventSystemCommonClass.OnMissionAction reads these fields to
 * route the player.
 */
using System.Collections.Generic;

namespace SolleZa
{
    public class ActivityMissionItemData
    {
        /// <summary>
        /// The values match the integers in status or battle_pass_status. The constructor casts the
        /// integer directly, so an unlisted number gives an unnamed Status value instead of an
        /// error.
        /// </summary>
        public enum Status
        {
            CAN_NOT_COLLECT = 0,
            CAN_COLLECT = 1,
            COLLECTED = 2,
            LOCK_COLLECTED = 3
        }

        /// <summary>
        /// One reward entry holds a type string, a numeric value and a collected flag. When the
        /// entry has a bag_item object it also holds an item built from it; otherwise ItemInfo
        /// stays null.
        /// </summary>
        public class RewardData
        {
            private Items.ItemInfo m_ItemInfo = null;
            private string m_sRewardType = string.Empty;
            private double m_dValue=-1;
            private bool m_isCollected = false;

            public RewardData(JSON _JsData)
            {
                m_sRewardType = _JsData.ToString("type");
                m_dValue = _JsData.ToDouble("value");
                m_isCollected = _JsData.ToBoolean("collected");
                if (_JsData.fields.ContainsKey("bag_item"))
                {
                    var _JsonItem = _JsData.ToJSON("bag_item");
                    Items.ItemInfoDynamic ItemInfoDynamic = new Items.ItemInfoDynamic(_JsonItem);
                    m_ItemInfo = new Items.ItemInfo(_JsonItem.ToString("name"), ItemInfoDynamic);
                }
            }


            public string sRewardType
            {
                get
                {
                    return this.m_sRewardType;
                }
            }

            public double dValue
            {
                get
                {
                    return this.m_dValue;
                }
            }

            public Items.ItemInfo ItemInfo
            {
                get
                {
                    return this.m_ItemInfo;
                }
            }

            public bool isCollected
            {
                get
                {
                    return this.m_isCollected;
                }
            }
        }

        /// <summary>
        /// Public, and the constructor never sets it, so it stays false until a caller assigns it.
        /// </summary>
        public bool m_isBattlePassActive = false;
        private string m_sMisstionID = string.Empty;

        private string m_sMissionName = string.Empty;
        /// <summary>
        /// Progress counters. -1 is only a starting value; the constructor overwrites both from
        /// target_times and current_times.
        /// </summary>
        private double m_dCurrentTimes = -1;
        private double m_dTargetTimes = -1;
        private Status m_Status = Status.CAN_NOT_COLLECT;
        private string m_sAction = string.Empty;
        private string m_sGameID = string.Empty;
        private string m_sGameName = string.Empty;

        /// <summary>
        /// Read only for "slot" actions; for any other action it stays -1.
        /// </summary>
        private int m_iBetID = -1;
        private string m_sType = string.Empty;
        private string m_sPage = string.Empty;
        private List<RewardData> m_RewardList = null;

        /// <summary>
        /// Stays an empty list, not null, when the JSON has no battle_pass_reward_list key.
        /// </summary>
        private List<RewardData> m_BattlePassRewardList = null;
        private bool m_isBasicRewardCollected = false;
        private bool m_isBattlePassRewardCollected = false;

        public ActivityMissionItemData(JSON _JsData)
        {
            if (m_RewardList != null)
            {
                m_RewardList.Clear();
            }
            m_RewardList = new List<RewardData>();


            if (m_BattlePassRewardList != null)
            {
                m_BattlePassRewardList.Clear();
            }
            m_BattlePassRewardList = new List<RewardData>();


            // When both keys exist, battle_pass_status wins and status is ignored. For example,
            // {status:1, battle_pass_status:2} gives COLLECTED.
            if (_JsData.fields.ContainsKey("battle_pass_status"))
            {
                m_Status = ((Status)_JsData.ToInt("battle_pass_status"));
            }
            else
            {
                m_Status = ((Status)_JsData.ToInt("status"));
            }

            m_sMisstionID = _JsData.ToString("id");
            m_sMissionName = _JsData.ToString("name");

            m_dTargetTimes = _JsData.ToDouble("target_times");
            m_dCurrentTimes = _JsData.ToDouble("current_times");

            // These mission-level flags are stored apart from each reward entry's own isCollected.
            this.m_isBasicRewardCollected = _JsData.ToBoolean("basic_reward_collected");
            this.m_isBattlePassRewardCollected = _JsData.ToBoolean("battle_pass_reward_collected");

            RewardData _RewardDataObj = null;
            // Rewards are kept in JSON order, one new RewardData for each array element.
            var _JsDataArray = _JsData.ToArray<JSON>("reward_list");
            for (int i = 0; i < _JsDataArray.Length; ++i)
            {
                _RewardDataObj = new RewardData(_JsDataArray[i]);
                m_RewardList.Add(_RewardDataObj);
                _RewardDataObj = null;
            }

            // The battle-pass list is optional. Without the key the list stays empty.
            if (_JsData.fields.ContainsKey("battle_pass_reward_list"))
            {
                _JsDataArray = _JsData.ToArray<JSON>("battle_pass_reward_list");
                for (int i = 0; i < _JsDataArray.Length; ++i)
                {
                    _RewardDataObj = new RewardData(_JsDataArray[i]);
                    m_BattlePassRewardList.Add(_RewardDataObj);
                    _RewardDataObj = null;
                }
            }

            if (_JsData.fields.ContainsKey("action_info"))
            {
                JSON _ActionInfo = _JsData.ToJSON("action_info");
                m_sAction = _ActionInfo.ToString("action");
                JSON _ActionData = _ActionInfo.ToJSON("action_data");
                // Several action kinds share fields. "lobby", "fish" and "store" all store
                // action_data.type in m_sType, "backpack" stores page in m_sPage, and "slot"
                // stores game id, game name and bet id. For example, a "backpack" action sets only
                // m_sPage, so m_sGameID stays empty and m_iBetID stays -1.
                switch (m_sAction)
                {
                    case "slot":
                        m_sGameID = _ActionData.ToString("game_id");
                        m_sGameName = _ActionData.ToString("game_name");
                        m_iBetID = _ActionData.ToInt("bet_id");
                        break;
                    case "lobby":
                        m_sType = _ActionData.ToString("type");
                        break;
                    case "backpack":
                        m_sPage = _ActionData.ToString("page");
                        break;
                    case "fish":
                        m_sType = _ActionData.ToString("type");
                        break;
                    case "store":
                        m_sType = _ActionData.ToString("type");
                        break;
                    // Any other action string is kept in m_sAction but fills no extra field.
                    default:
                        break;
                }
            }
        }

        public string sMissionID
        {
            get
            {
                return this.m_sMisstionID;
            }
        }

        /// <summary>
        /// The setter lets the status change after construction; nothing here re-reads it from
        /// JSON.
        /// </summary>
        public Status _Status
        {
            get
            {
                return this.m_Status;
            }
            set
            {
                m_Status = value;
            }
        }

        public string sMisstionName
        {
            get
            {
                return this.m_sMissionName;
            }
        }

        public double dCurrentTimes
        {
            get
            {
                return this.m_dCurrentTimes;
            }
        }

        public double dTargetTimes
        {
            get
            {
                return this.m_dTargetTimes;
            }
        }

        public List<RewardData> RewardItemList
        {
            get
            {
                return this.m_RewardList;
            }
        }

        public List<RewardData> BattlePassRewardList
        {
            get
            {
                return m_BattlePassRewardList;
            }
        }

        /// <summary>
        /// These setters change the mission-level collected flags after parsing, independently of
        /// each reward's isCollected.
        /// </summary>
        public bool IsBasicRewardCollected
        {
            get
            {
                return m_isBasicRewardCollected;
            }
            set
            {
                m_isBasicRewardCollected = value;
            }
        }

        public bool IsBattlePassRewardCollected
        {
            get
            {
                return m_isBattlePassRewardCollected;
            }
            set
            {
                m_isBattlePassRewardCollected = value;
            }
        }



        public string sAction
        {
            get
            {
                return m_sAction;
            }
        }

        public string sGameID
        {
            get
            {
                return m_sGameID;
            }
        }

        public string sGameName
        {
            get
            {
                return m_sGameName;
            }
        }

        public int iBetID
        {
            get
            {
                return m_iBetID;
            }
        }

        public string sType
        {
            get
            {
                return m_sType;
            }
        }

        public string sPage
        {
            get
            {
                return m_sPage;
            }
        }
    }
}
