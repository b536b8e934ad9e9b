// Stand-in for the game's server: the battle's calls.
//
//   GET  angel-reward?reward_name=N                              -> result{rewards[]}, currency{}   the angel's reward:
//                                                                   reward.csv row "reward_" + N (currencies or equipment)
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Api
	{
		partial void AddBattleHandlers()
		{
			_handlers.Add("GET angel-reward", AngelReward);
		}

		/// <summary>The reward the angel carried (UIAngelMove's CSVData.ANGEL_REWARD_TYPE, lower-cased): its reward row's
		/// equipment goes to the inventory, its currencies to the balances (Give).</summary>
		JsonObject AngelReward(PlayerState player, Server.Request request)
		{
			string name;
			request.Query.TryGetValue("reward_name", out name);
			var rewardName = "reward_" + name;
			if (!_tables.Rewards.ContainsKey(rewardName)) throw new ApiError(InvalidRequest, "no angel reward " + name);

			var rewards = new JsonArray(Give(player, rewardName, "battle").ToArray());
			return new JsonObject { ["result"] = new JsonObject { ["rewards"] = rewards }, ["currency"] = CurrencyJson(player) };
		}
	}
}
