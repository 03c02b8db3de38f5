// Stand-in for the game server (continued): the friends window's member tab (MemberManager), the recommend program. Each
// player is a leader: his leader code is his invite code (InviteCode, as /ark/bind gives it; looked up ignoring case). A
// player binds one other player's code once; his member reward (RecommendCoins) is then his to collect once, and
// collecting it credits his leader the same coins too, an entry of the leader's reward list. No VIP limit
// (reward_vip_limit is never sent).
//   GET_RECOMMEND_INFO -> {leader_data {enable true, code (his own), new_reward (entries in his reward list since he last
//        asked it)}, member_data}; member_data: {enable true, code (the bound leader's, "" for none), enable_reward true,
//        collected}
//   GET_LEADER_USER_INFO {code} -> {leader_user_info {user_id, nickname, third_party_info {type, id, pic_url ""}}} of
//        that code's player
//   BIND_LEADER {code} -> binds that code's player as the asker's leader: {member_data}
//   COLLECT_MEMBER_REWARD -> credits the asker and his leader RecommendCoins each: {reward {type "coin", value},
//        user_info}
//   GET_LEADER_REWARD_LIST -> {reward_list: the asker's entries, oldest first: nickname (the member's), coin}
//   Refusals (the status ids ErrorMessage shows for them): 550 already bound, 551 no player has that code, 552 no leader
//   bound yet, 553 already collected, 554 the asker's own code.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		public const double RecommendCoins = 20000;
		readonly Dictionary<Player, Player> m_leaders = new Dictionary<Player, Player>(); // member -> his leader
		readonly HashSet<Player> m_memberRewardsCollected = new HashSet<Player>();
		readonly List<(Player Leader, Player Member)> m_leaderRewards = new List<(Player, Player)>();
		readonly Dictionary<Player, int> m_leaderRewardsSeen = new Dictionary<Player, int>(); // leader -> entries he was shown

		void AddRecommendHandlers()
		{
			CmdHandlers["GET_RECOMMEND_INFO"] = (p, d) => new JsonObject
			{
				["leader_data"] = new JsonObject
				{
					["enable"] = true, ["code"] = InviteCode(p),
					["new_reward"] = m_leaderRewards.Count(r => r.Leader == p) > m_leaderRewardsSeen.GetValueOrDefault(p),
				},
				["member_data"] = MemberData(p),
			};
			CmdHandlers["GET_LEADER_USER_INFO"] = (p, d) =>
			{
				JsonObject refused = LeaderByCode(p, d, out Player leader);
				if (refused != null) return refused;
				JsonObject third = ThirdParty(leader);
				third["pic_url"] = string.Empty;
				return new JsonObject { ["leader_user_info"] = new JsonObject { ["user_id"] = leader.ArkId, ["nickname"] = leader.Nickname, ["third_party_info"] = third } };
			};
			CmdHandlers["BIND_LEADER"] = (p, d) =>
			{
				if (m_leaders.ContainsKey(p)) return new JsonObject { ["status_id"] = 550, ["error"] = "already bound" };
				JsonObject refused = LeaderByCode(p, d, out Player leader);
				if (refused != null) return refused;
				m_leaders[p] = leader;
				return new JsonObject { ["member_data"] = MemberData(p) };
			};
			CmdHandlers["COLLECT_MEMBER_REWARD"] = (p, d) =>
			{
				if (!m_leaders.TryGetValue(p, out Player leader)) return new JsonObject { ["status_id"] = 552, ["error"] = "no leader" };
				if (!m_memberRewardsCollected.Add(p)) return new JsonObject { ["status_id"] = 553, ["error"] = "already collected" };
				p.Coin += RecommendCoins;
				leader.Coin += RecommendCoins;
				m_leaderRewards.Add((leader, p));
				return new JsonObject { ["reward"] = new JsonObject { ["type"] = "coin", ["value"] = RecommendCoins }, ["user_info"] = UserStatus(p) };
			};
			CmdHandlers["GET_LEADER_REWARD_LIST"] = (p, d) =>
			{
				var rewards = m_leaderRewards.Where(r => r.Leader == p).ToList();
				m_leaderRewardsSeen[p] = rewards.Count;
				return new JsonObject
				{
					["reward_list"] = new JsonArray(rewards.Select(r => (JsonNode)new JsonObject { ["nickname"] = r.Member.Nickname, ["coin"] = RecommendCoins }).ToArray()),
				};
			};
		}

		JsonObject MemberData(Player p)
		{
			return new JsonObject
			{
				["enable"] = true, ["code"] = m_leaders.TryGetValue(p, out Player leader) ? InviteCode(leader) : string.Empty,
				["enable_reward"] = true, ["collected"] = m_memberRewardsCollected.Contains(p),
			};
		}

		/// <summary>The player whose leader code the request's code is; a refusal (551, 554) for none or the asker's own.</summary>
		JsonObject LeaderByCode(Player p, JsonObject data, out Player leader)
		{
			string code = ((string)data["code"] ?? string.Empty).Trim().ToUpperInvariant();
			leader = m_byArkId.Values.FirstOrDefault(u => InviteCode(u) == code);
			if (leader == null) return new JsonObject { ["status_id"] = 551, ["error"] = "no such code" };
			if (leader == p) return new JsonObject { ["status_id"] = 554, ["error"] = "own code" };
			return null;
		}
	}
}
