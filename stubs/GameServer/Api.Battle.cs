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
		/// equipment goes to the inventory, its currencies to the balances.</summary>
		JsonObject AngelReward(PlayerState player, Server.Request request)
		{
			string name;
			request.Query.TryGetValue("reward_name", out name);
			var rewardName = "reward_" + name;
			if (!_tables.Rewards.ContainsKey(rewardName)) throw new ApiError(InvalidRequest, "no angel reward " + name);

			var rewards = new JsonArray();
			var equipments = _tables.Rewards[rewardName].Where(e => e.Type == "equipment").ToList();
			foreach (var entry in equipments)
				for (int i = 0; i < entry.Amount; ++i)
				{
					var equipment = new EquipmentState { Id = _players.NextId(), MetadataId = entry.TargetId };
					player.Equipments.Add(equipment);
					rewards.Add(new JsonObject { ["type"] = "equipments", ["id"] = entry.TargetId, ["amount"] = 1, ["item"] = EquipmentJson(equipment) });
				}
			if (equipments.Count == 0)
				foreach (var reward in Give(player, rewardName)) rewards.Add(reward);

			return new JsonObject { ["result"] = new JsonObject { ["rewards"] = rewards }, ["currency"] = CurrencyJson(player) };
		}
	}
}
