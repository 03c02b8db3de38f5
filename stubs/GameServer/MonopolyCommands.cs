// Stand-in for the game server (continued): the monopoly board (Monopoly.MonopolyCtrl, the event window's "monopoly" page).
// A board of MonopolySpaces: the start (0), then coin and gem spaces. Each roll spends a dice fragment (a player starts
// with MonopolyFragments), moves the token one to six spaces and pays the space landed on; passing the start finishes a
// round, which pays the round's reward.
//   GET_SPECIAL_EVENT_INFO {event "monopoly"} -> {page "Monopoly", event, activity_left_time (to next Monday), space_list[{type,
//        value, reached}], current_space_index, finish_rounds, current_round_reward {type coin, round, value},
//        future_round_reward, dice_fragment_amount, dice_fragment_per_roll, jackpot_info {jackpot_enable false,
//        jackpot_value 0, jackpot_vip_limit 0}, user_info {coin, gem, ticket}}
//   MONOPOLY_ROLL_DICE {pos} -> the page's fields (after the roll) and roll_point [points], roll_result {type, value, and for
//        gems bag_item {name "Gem", amount}} (the space landed on), get_round_reward [the rounds finished by this roll]; refused with 661 (no fragments left).
//   MONOPOLY_GET_JACKPOT_INFO -> {jackpot_info}
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		const int MonopolySpaces = 20, MonopolyFragments = 3, MonopolyRoundCoin = 10000;
		/// <summary>Each player's token position, finished rounds and fragments left.</summary>
		readonly Dictionary<Player, (int pos, int rounds, int fragments)> m_monopoly = new Dictionary<Player, (int, int, int)>();

		(int pos, int rounds, int fragments) Monopoly(Player p)
		{
			if (!m_monopoly.TryGetValue(p, out var m)) m_monopoly[p] = m = (0, 0, MonopolyFragments);
			return m;
		}

		/// <summary>A space: the start, every fifth a gem space (5 gems), the others coins (1000 times the index).</summary>
		static (string type, int value) MonopolySpace(int i) => i == 0 ? ("start", 0) : i % 5 == 0 ? ("gem", 5) : ("coin", 1000 * i);

		static JsonObject MonopolyRound(int round) => new JsonObject { ["type"] = "coin", ["round"] = round, ["value"] = MonopolyRoundCoin * round, ["is_complete"] = false };

		JsonObject MonopolyPage(Player p)
		{
			var m = Monopoly(p);
			return new JsonObject
			{
				["page"] = "Monopoly", ["event"] = "monopoly", ["activity_left_time"] = ToMonday(), ["current_space_index"] = m.pos,
				["space_list"] = new JsonArray(Enumerable.Range(0, MonopolySpaces).Select(i => (JsonNode)new JsonObject
				{
					["type"] = MonopolySpace(i).type, ["value"] = MonopolySpace(i).value, ["reached"] = false,
				}).ToArray()),
				["finish_rounds"] = m.rounds, ["current_round_reward"] = MonopolyRound(m.rounds + 1), ["future_round_reward"] = MonopolyRound(m.rounds + 2),
				["dice_fragment_amount"] = m.fragments, ["dice_fragment_per_roll"] = 1,
				["jackpot_info"] = new JsonObject { ["jackpot_enable"] = false, ["jackpot_value"] = 0, ["jackpot_vip_limit"] = 0 },
				["user_info"] = new JsonObject { ["coin"] = p.Coin, ["gem"] = p.Gem, ["ticket"] = Feature(p).Ticket },
			};
		}

		void AddMonopolyHandlers()
		{
			var eventPage = CmdHandlers["GET_SPECIAL_EVENT_INFO"];
			CmdHandlers["GET_SPECIAL_EVENT_INFO"] = (p, d) => FeatStr(d, "event") == "monopoly" ? MonopolyPage(p) : eventPage(p, d);
			CmdHandlers["MONOPOLY_GET_JACKPOT_INFO"] = (p, d) => new JsonObject { ["jackpot_info"] = MonopolyPage(p)["jackpot_info"].DeepClone() };
			CmdHandlers["MONOPOLY_ROLL_DICE"] = (p, d) =>
			{
				var m = Monopoly(p);
				if (m.fragments < 1) return new JsonObject { ["status_id"] = 661, ["error"] = "no dice fragment" };
				int roll = m_random.Next(1, 7), to = (m.pos + roll) % MonopolySpaces;
				bool round = m.pos + roll >= MonopolySpaces;
				var space = MonopolySpace(to);
				if (space.type == "coin") p.Coin += space.value;
				else if (space.type == "gem") p.Gem += space.value;
				JsonArray rounds = new JsonArray();
				if (round)
				{
					rounds.Add(MonopolyRound(m.rounds + 1));
					p.Coin += MonopolyRoundCoin * (m.rounds + 1);
				}
				m_monopoly[p] = (to, m.rounds + (round ? 1 : 0), m.fragments - 1);
				JsonObject reply = MonopolyPage(p);
				reply["roll_point"] = new JsonArray(roll);
				reply["roll_result"] = new JsonObject { ["type"] = space.type, ["value"] = space.value };
				if (space.type == "gem") // the award window titles a reward other than coins by its item
					reply["roll_result"]["bag_item"] = new JsonObject { ["name"] = "Gem", ["amount"] = space.value, ["level"] = "C", ["category"] = "Common" };
				reply["get_round_reward"] = rounds;
				if (!round)
				{
					reply.Remove("current_round_reward");
					reply.Remove("future_round_reward");
				}
				return reply;
			};
		}
	}
}
