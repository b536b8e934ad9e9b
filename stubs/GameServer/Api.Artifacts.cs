// Stand-in for the game's server: the artifact calls of the artifact tab, its buy window and the destroy dialog.
//
//   GET  artifacts/show-window/refresh                    -> gem                       a new window, free every 30 minutes
//   GET  artifacts/show-window/refresh-by-gem             -> gem                       a new window for gems
//   GET  artifacts/buy?artifact_metadata_id=              -> artifact_id, ancient_coin one on show, into a free slot
//   POST artifacts/sell {artifact_id}                     -> artifact_id, ancient_coin, gem   pays part of its coins back
//   GET  artifacts/{id}/upgrade                           -> level, ancient_coin
//   GET  artifacts/increase-max-slot?cost=                -> gem, artifact_slot
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class PlayerState
	{
		/// <summary>When the artifact window was last refreshed for free (UTC); null before the first time.</summary>
		public DateTime? ArtifactWindowRefreshedTime { get; set; }
	}

	public sealed partial class Api
	{
		public const int AlreadyMaxSlot = 9;
		public const int ArtifactAlreadyMaxLevel = 15;
		public const int NotEnoughArtifactRefreshTimeInterval = 42;

		// the server's rules, as the client's ConstantValue has them: the free refresh's interval, the gem refresh's price
		// (ArtifactRefreshCost) and the most artifact slots (ArtifactSlotMaxLimit)
		static readonly TimeSpan ArtifactFreeRefreshInterval = TimeSpan.FromMinutes(30);
		const int ArtifactRefreshGemCost = 50;
		const int ArtifactSlotMaxLimit = 20;

		partial void AddArtifactHandlers()
		{
			_handlers.Add("GET artifacts/show-window/refresh", ArtifactShowWindowRefresh);
			_handlers.Add("GET artifacts/show-window/refresh-by-gem", ArtifactShowWindowRefreshByGem);
			_handlers.Add("GET artifacts/buy", ArtifactBuy);
			_handlers.Add("POST artifacts/sell", ArtifactSell);
			_handlers.Add("GET artifacts/{}/upgrade", ArtifactUpgrade);
			_handlers.Add("GET artifacts/increase-max-slot", ArtifactMaxSlotIncrease);
		}

		/// <summary>GET artifacts/show-window/refresh: a new window, once every ArtifactFreeRefreshInterval.</summary>
		JsonObject ArtifactShowWindowRefresh(PlayerState player, Server.Request request)
		{
			var now = Players.Now();
			if (player.ArtifactWindowRefreshedTime.HasValue && now < player.ArtifactWindowRefreshedTime.Value + ArtifactFreeRefreshInterval)
				throw new ApiError(NotEnoughArtifactRefreshTimeInterval, "the free refresh comes back at " + Time(player.ArtifactWindowRefreshedTime.Value + ArtifactFreeRefreshInterval));
			player.ArtifactWindowRefreshedTime = now;
			DrawArtifactWindow(player);
			return new JsonObject { ["gem"] = player.GetCurrency("gem") };
		}

		/// <summary>GET artifacts/show-window/refresh-by-gem: a new window for ArtifactRefreshGemCost gems.</summary>
		JsonObject ArtifactShowWindowRefreshByGem(PlayerState player, Server.Request request)
		{
			Charge(player, "gem", ArtifactRefreshGemCost);
			DrawArtifactWindow(player);
			return new JsonObject { ["gem"] = player.GetCurrency("gem") };
		}

		/// <summary>The window drawn anew from the artifacts the player doesn't own: those not on show first, then, if too
		/// few, those on show.</summary>
		void DrawArtifactWindow(PlayerState player)
		{
			var owned = new HashSet<int>(player.Artifacts.Select(a => a.MetadataId));
			var window = Draw(_tables.Artifacts.Where(id => !owned.Contains(id) && !player.ArtifactWindow.Contains(id)).ToList(), ArtifactWindowSize);
			window.AddRange(Draw(player.ArtifactWindow.Where(id => !owned.Contains(id)).ToList(), ArtifactWindowSize - window.Count));
			player.ArtifactWindow = window;
		}

		/// <summary>GET artifacts/buy?artifact_metadata_id=N: the artifact on show, at level 1 with its options, into a free
		/// slot, for its price in ancient coins.</summary>
		JsonObject ArtifactBuy(PlayerState player, Server.Request request)
		{
			var metadataId = QueryInt(request, "artifact_metadata_id");
			if (!player.ArtifactWindow.Contains(metadataId) || player.Artifacts.Any(a => a.MetadataId == metadataId))
				throw new ApiError(InvalidRequest, "artifact " + metadataId + " is not on show");
			if (player.Artifacts.Count >= player.ArtifactSlot) throw new ApiError(NotEnoughInventory, "no free artifact slot");
			var row = _tables.ArtifactRows[metadataId];
			Charge(player, "ancient_coin", row.Cost);
			var artifact = new ArtifactState { Id = _players.NextId(), MetadataId = metadataId, Level = 1, Options = row.Options.ToList() };
			player.Artifacts.Add(artifact);
			return new JsonObject { ["artifact_id"] = artifact.Id, ["ancient_coin"] = player.GetCurrency("ancient_coin") };
		}

		/// <summary>POST artifacts/sell {artifact_id}: the artifact goes; the ancient coins paid for its levels come back
		/// in part (constant artifact_destroy_payback_ancient_coin).</summary>
		JsonObject ArtifactSell(PlayerState player, Server.Request request)
		{
			var artifact = OwnedArtifact(player, (int)GetNumber(Body(request), "artifact_id"));
			var row = _tables.ArtifactRows[artifact.MetadataId];
			double paid = 0;
			for (int level = 0; level < artifact.Level; ++level) paid += UpgradeCost(row, level);
			player.Artifacts.Remove(artifact);
			player.Currencies["ancient_coin"] = player.GetCurrency("ancient_coin") + Math.Floor(paid * _tables.ConstantDouble("artifact_destroy_payback_ancient_coin"));
			return new JsonObject { ["artifact_id"] = artifact.Id, ["ancient_coin"] = player.GetCurrency("ancient_coin"), ["gem"] = player.GetCurrency("gem") };
		}

		/// <summary>GET artifacts/{id}/upgrade: the next level, for ancient coins, up to the table's MaxLevel.</summary>
		JsonObject ArtifactUpgrade(PlayerState player, Server.Request request)
		{
			var artifact = OwnedArtifact(player, ArgInt(request, 0));
			var row = _tables.ArtifactRows[artifact.MetadataId];
			if (artifact.Level >= row.MaxLevel) throw new ApiError(ArtifactAlreadyMaxLevel, "artifact " + artifact.Id + " is at its max level");
			Charge(player, "ancient_coin", UpgradeCost(row, artifact.Level));
			artifact.Level++;
			return new JsonObject { ["level"] = artifact.Level, ["ancient_coin"] = player.GetCurrency("ancient_coin") };
		}

		/// <summary>GET artifacts/increase-max-slot?cost=N: one more slot for gems; the price grows with each slot added
		/// (constants artifact_max_slot_increase_base_cost, artifact_slot_increase_cost_increase_value); the cost asked
		/// must be that price.</summary>
		JsonObject ArtifactMaxSlotIncrease(PlayerState player, Server.Request request)
		{
			if (player.ArtifactSlot >= ArtifactSlotMaxLimit) throw new ApiError(AlreadyMaxSlot, "the artifact slots are at their most");
			var price = _tables.ConstantInt("artifact_max_slot_increase_base_cost")
				+ (player.ArtifactSlot - _tables.ConstantInt("artifact_start_slot")) * _tables.ConstantInt("artifact_slot_increase_cost_increase_value");
			if (QueryInt(request, "cost") != price) throw new ApiError(InvalidRequest, "the next artifact slot costs " + price + " gems");
			Charge(player, "gem", price);
			player.ArtifactSlot++;
			return new JsonObject { ["gem"] = player.GetCurrency("gem"), ["artifact_slot"] = player.ArtifactSlot };
		}

		/// <summary>The ancient coins that upgrading from the level costs (level 0: buying it).</summary>
		static double UpgradeCost(Tables.Artifact row, int level)
		{
			return Math.Floor(row.Cost * Math.Pow(row.UpgradeCostIncreaseRate, level));
		}

		static ArtifactState OwnedArtifact(PlayerState player, int id)
		{
			var artifact = player.Artifacts.FirstOrDefault(a => a.Id == id);
			if (artifact == null) throw new ApiError(InvalidRequest, "the player has no artifact " + id);
			return artifact;
		}
	}
}
