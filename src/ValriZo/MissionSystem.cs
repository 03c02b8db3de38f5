/*
 * Links the game client's mission messages to UI events. Init registers handlers for three
 * incoming messages, and each handler forwards the JSON to its event only when it has a
 * subscriber. AskReward and GetReward send the matching outgoing requests.
 */
using ValriZo;
using System;

namespace ValriZo
{
    public class MissionSystem : BaseSystem
    {
        private GameSystem m_GameSystem;

        /// <summary>
        /// Public delegate fields. Subscribers such as MissionCardLottery add themselves with +=
        /// and must remove themselves again.
        /// </summary>
        public Action<JSON> Event_MissionUpdate;
        public Action<JSON> Event_MissionReward;
        public Action<JSON> Event_MissionRewardFinish;

        public MissionSystem(GameClient gameClient) : base(gameClient, "mission")
        {
        }
        public override void Init()
        {
            // Init reads the game system from the client, so the client must be able to supply it
            // when Init runs.
            m_GameSystem = m_GameClient.getGameSystem();     // 向gameClient 取 gameSystem

            //接收事件
            Register("mission_update", Mission_Update);
            Register("mission_rewards", Mission_Reward);
            Register("mission_rewards_finish", Mission_RewardFinish);
        }

        // 資料異動
        public void Mission_Update(JSON _data)
        {
            if (Event_MissionUpdate != null)
                Event_MissionUpdate(_data);
        }

        // 任務獎勵
        public void Mission_Reward(JSON _data)
        {
            if (Event_MissionReward != null)
                Event_MissionReward(_data);
        }

        // 領獎
        public void AskReward()
        {
            JSON param = new JSON();
            Send("mission_rewards", param);
        }

        // 領獎
        public void GetReward()
        {
            JSON param = new JSON();
            // Called by MissionCardLottery after it has paid out the reward.
            Send("mission_rewards_finish", param);
        }

        // 領獎完成
        public void Mission_RewardFinish(JSON _data)
        {
            if (Event_MissionRewardFinish != null)
                Event_MissionRewardFinish(_data);
        }
    }
}
