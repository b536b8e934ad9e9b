// Stand-in for the game's server: the players' state. Each player is kept by uuid and found by the access token of its
// last sign-in; the state is written to a JSON file after each change (when a file is given) and read back at start,
// so a player signing in again after a restart finds what it had.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameServer
{
	public sealed class HeroState
	{
		public int Id { get; set; }
		public int MetadataId { get; set; }
		public int EnchantLevel { get; set; }
		public double SoulStone { get; set; }
		public bool IsHired { get; set; }
	}

	public sealed class EquipmentOptionState
	{
		public int MetadataId { get; set; }
		public double Value { get; set; }
		public bool IsLock { get; set; }
	}

	public sealed class EquipmentState
	{
		public int Id { get; set; }
		public int MetadataId { get; set; }
		public int EnchantLevel { get; set; }
		/// <summary>The hero wearing it; 0 when none does.</summary>
		public int HeroId { get; set; }
		public List<EquipmentOptionState> Options { get; set; } = new List<EquipmentOptionState>();
	}

	/// <summary>A stack of materials (string metadata ids) or consumables (numeric ones, as text here).</summary>
	public sealed class ItemStackState
	{
		public int Id { get; set; }
		public string MetadataId { get; set; }
		public int Count { get; set; }
	}

	public sealed class ArtifactState
	{
		public int Id { get; set; }
		public int MetadataId { get; set; }
		public int Level { get; set; }
		public List<int> Options { get; set; } = new List<int>();
	}

	public sealed class TalentState
	{
		public int Id { get; set; }
		public int Level { get; set; }
		public bool IsSelected { get; set; }
	}

	public sealed class AdventureState
	{
		public int Id { get; set; }
		public int MetadataId { get; set; }
		/// <summary>In one of the adventure tab's slots.</summary>
		public bool Visible { get; set; }
		/// <summary>Heroes are out on it.</summary>
		public bool IsStart { get; set; }
		public int ExecutionCount { get; set; }
		public double SuccessRate { get; set; }
		public DateTime? StartDate { get; set; }
		public List<int> HeroIds { get; set; } = new List<int>();
	}

	public sealed class SpecialShopItemState
	{
		public int Id { get; set; }
		public bool IsBuy { get; set; }
	}

	public sealed partial class PlayerState
	{
		public long Id { get; set; }
		public string Uuid { get; set; }
		public string Device { get; set; }
		public string AccessToken { get; set; }
		public DateTime CreatedTime { get; set; }
		/// <summary>When the player was last seen (sign-up, then each properties upload), UTC.</summary>
		public DateTime LastTime { get; set; }

		public string Nickname { get; set; }
		public int LinkedPlatform { get; set; }
		public bool FirstShare { get; set; }
		public bool IsConsumer { get; set; }
		public bool IsGuildMember { get; set; }

		/// <summary>The balance of each currency (money.csv, lower-cased COST_TYPE).</summary>
		public Dictionary<string, double> Currencies { get; set; } = new Dictionary<string, double>();
		public int MaxTicketDungeon { get; set; }
		public int LeagueMaxTicket { get; set; }
		public DateTime DungeonTicketUpdatedTime { get; set; }
		public DateTime LeagueTicketUpdatedTime { get; set; }
		public int DungeonEnter { get; set; }
		public int DungeonStep { get; set; }
		public int ArtifactSlot { get; set; }
		public int InventorySlot { get; set; }

		// the stage battle, as the client last reported it
		public int World { get; set; }
		public int Stage { get; set; }
		public int AccrueStage { get; set; }
		public int AccrueRebirth { get; set; }
		/// <summary>The highest stage of world 1 cleared.</summary>
		public int HighestStage { get; set; }
		/// <summary>The highest boss stage of world 1 whose reward was given.</summary>
		public int RewardedStage { get; set; }

		// what the properties upload (my-properties) keeps
		public List<int> Quest { get; set; } = new List<int>();
		public List<int> QuestLevel { get; set; } = new List<int>();
		public List<bool> QuestAuto { get; set; } = new List<bool>();
		public List<string> QuestStartTime { get; set; } = new List<string>();
		public List<string> SkillCooltimes { get; set; } = new List<string>();
		public List<int> HeroPartyStage { get; set; } = new List<int>();
		public List<int> HeroLevelStage { get; set; } = new List<int>();
		public List<int> HeroPartyDungeon { get; set; } = new List<int>();
		public Dictionary<string, double> BuffRemainTimes { get; set; } = new Dictionary<string, double>();
		/// <summary>Seconds of play reported in all.</summary>
		public double PlayTime { get; set; }

		public List<HeroState> Heroes { get; set; } = new List<HeroState>();
		public List<EquipmentState> Equipments { get; set; } = new List<EquipmentState>();
		public List<ItemStackState> Materials { get; set; } = new List<ItemStackState>();
		public List<ItemStackState> Consumables { get; set; } = new List<ItemStackState>();
		public List<ArtifactState> Artifacts { get; set; } = new List<ArtifactState>();
		public List<TalentState> Talents { get; set; } = new List<TalentState>();
		public List<AdventureState> Adventures { get; set; } = new List<AdventureState>();

		/// <summary>The artifact metadata ids on show to buy.</summary>
		public List<int> ArtifactWindow { get; set; } = new List<int>();
		/// <summary>Cash shop item id -> times bought.</summary>
		public Dictionary<int, int> ShopPurchases { get; set; } = new Dictionary<int, int>();
		/// <summary>The day (local, yyyy-MM-dd) the special shop's list was drawn, and the list.</summary>
		public string SpecialShopDay { get; set; }
		public List<SpecialShopItemState> SpecialShop { get; set; } = new List<SpecialShopItemState>();

		/// <summary>The achievement ids whose reward was taken.</summary>
		public List<int> CompletedAchievements { get; set; } = new List<int>();
		/// <summary>The achievement counters the server keeps itself (accrued currencies, ...), by lower-cased type.</summary>
		public Dictionary<string, double> AchievementCounters { get; set; } = new Dictionary<string, double>();
		/// <summary>Mission id -> progress.</summary>
		public Dictionary<string, int> Missions { get; set; } = new Dictionary<string, int>();

		public double GetCurrency(string type)
		{
			double value;
			return Currencies.TryGetValue(type, out value) ? value : 0;
		}
	}

	public sealed class Players
	{
		sealed class Saved
		{
			public int NextId { get; set; } = 1;
			public long NextPlayerId { get; set; } = 1;
			public List<PlayerState> Players { get; set; } = new List<PlayerState>();
		}

		static readonly JsonSerializerOptions Options = new JsonSerializerOptions
		{
			PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
			DictionaryKeyPolicy = null,
			WriteIndented = true,
			DefaultIgnoreCondition = JsonIgnoreCondition.Never,
		};

		readonly string _stateFile;
		Saved _saved = new Saved();
		string _lastWritten;

		/// <param name="stateFile">The JSON file the state is kept in; null keeps it in memory only.</param>
		public Players(string stateFile)
		{
			_stateFile = stateFile;
			if (_stateFile != null && File.Exists(_stateFile))
			{
				_lastWritten = File.ReadAllText(_stateFile);
				_saved = JsonSerializer.Deserialize<Saved>(_lastWritten, Options) ?? new Saved();
			}
		}

		public IReadOnlyList<PlayerState> All
		{
			get { return _saved.Players; }
		}

		public PlayerState FindByUuid(string uuid)
		{
			return string.IsNullOrEmpty(uuid) ? null : _saved.Players.FirstOrDefault(p => p.Uuid == uuid);
		}

		public PlayerState FindByToken(string token)
		{
			return string.IsNullOrEmpty(token) ? null : _saved.Players.FirstOrDefault(p => p.AccessToken == token);
		}

		/// <summary>A new player with a new uuid and id (the caller fills in the rest).</summary>
		public PlayerState Add(string device)
		{
			var player = new PlayerState
			{
				Id = _saved.NextPlayerId++,
				Uuid = Guid.NewGuid().ToString(),
				Device = device,
				CreatedTime = Now(),
				LastTime = Now(),
			};
			_saved.Players.Add(player);
			return player;
		}

		/// <summary>Forgets the player.</summary>
		public void Remove(PlayerState player)
		{
			_saved.Players.Remove(player);
		}

		/// <summary>A new id for a hero, an equipment, an item stack, an artifact or an adventure.</summary>
		public int NextId()
		{
			return _saved.NextId++;
		}

		/// <summary>A new access token for the player; the one before stops working.</summary>
		public string NewToken(PlayerState player)
		{
			player.AccessToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			return player.AccessToken;
		}

		/// <summary>Writes the state to the file when it changed (nothing without a file).</summary>
		public void Save()
		{
			if (_stateFile == null) return;
			var json = JsonSerializer.Serialize(_saved, Options);
			if (json == _lastWritten) return;

			var folder = Path.GetDirectoryName(Path.GetFullPath(_stateFile));
			Directory.CreateDirectory(folder);
			var temp = _stateFile + ".tmp";
			File.WriteAllText(temp, json);
			File.Move(temp, _stateFile, true);
			_lastWritten = json;
		}

		/// <summary>The server's clock: UTC to the second.</summary>
		public static DateTime Now()
		{
			var now = DateTime.UtcNow;
			return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, DateTimeKind.Utc);
		}
	}
}
