using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;

/// <summary>
/// The progress tables: quests, missions, achievements, dungeon achievements, adventures, tips and recommender rewards.
/// </summary>
public partial class CSVData
{
	#region Quest
	public class QuestData
	{
		public string Name;
		public string IconResource;
		public double FacilityOpenCost;
		public double BasicOutput;
		public double IncreaseOutputOfUpgrade;
		public float ProductionTime;
		public double BasicCostOfUpgrade;
		public double AutomationCostGold;
		public double AutomationCostGem;
	}

	[Table("quest")]
	private Dictionary<int, QuestData> _questDatas;

	public Dictionary<int, QuestData> QuestDatas
	{
		get { return _questDatas; }
	}

	/// <summary>The quest of the id, or null.</summary>
	public QuestData GetQuestData(int id)
	{
		QuestData data;
		return _questDatas.TryGetValue(id, out data) ? data : null;
	}
	#endregion

	#region Mission
	public class MissionData
	{
		public enum CycleType
		{
			NONE,
			DAILY,
			WEEKLY,
		}

		/// <summary>What a mission counts (the server counts it). Beside NONE, the names of the achievement counters they share.</summary>
		public enum MissionType
		{
			NONE,
			ADVENTURE_TRY,
			LEAGUE_TRY,
		}

		public CycleType Cycle;
		public MissionType Type;
		public int Lv;
		public int Goal;
		public int Priority;
		public string RewardName;
	}

	[Table("mission")]
	private Dictionary<int, MissionData> _missionDatas;

	public Dictionary<int, MissionData> MissionDatas
	{
		get { return _missionDatas; }
	}

	/// <summary>The mission of the id, or null.</summary>
	public MissionData GetMissionDataById(int id)
	{
		MissionData data;
		return _missionDatas.TryGetValue(id, out data) ? data : null;
	}
	#endregion

	#region Achievement
	public class AchievementData
	{
		public enum TYPE
		{
			STAGE_WORLD_1,
			STAGE_WORLD_2,

			ACCRUE_REBIRTH,
			ACCRUE_RUNE_STONE,
			ACCRUE_HONOR_COIN,
			ACCRUE_ANCIENT_COIN,

			MAX_HERO_LEVEL,
			MAX_HERO_ENCHANT,
			POSSESS_HERO_ALL,
			POSSESS_HERO_GRADE_5,
			POSSESS_HERO_GRADE_6,
			POSSESS_HERO_EVOLVE,
			POSSESS_ARTIFACT,

			ADVENTURE_TRY,
			ADVENTURE_SUCCESS,
			LEAGUE_TRY,
			LEAGUE_WIN,

			BUY_GOODS_HONOR_SHOP,
			BUY_GOODS_CASH_SHOP,
			BUY_GOODS_SPECIAL_SHOP,

			OPEN_TALENT,
			LEVEL_UP_TALENT,
			ENCHANT_EQUIPMENT,
			COMPOSE_EQUIPMENT,

			USE_INVINCIBLE_POTION,
			USE_SLOW_SCROLL,

			NUM,
		}

		public TYPE Type;
		public int Value;
		public string RewardName;
		public string GoogleAchievementID;
	}

	[Table("achievement")]
	private Dictionary<int, AchievementData> _achievementDatas;

	/// <summary>Per type, the ids of the achievements the player hasn't completed, the next one first; built from the table it was read from.</summary>
	private Dictionary<AchievementData.TYPE, List<int>> _unCompletedAchievements;
	private Dictionary<int, AchievementData> _unCompletedAchievementsSource;

	public Dictionary<int, AchievementData> AchievementDatas
	{
		get { return _achievementDatas; }
	}

	private Dictionary<AchievementData.TYPE, List<int>> UnCompletedAchievements
	{
		get
		{
			if (_unCompletedAchievements == null || _unCompletedAchievementsSource != _achievementDatas)
			{
				_unCompletedAchievementsSource = _achievementDatas;
				_unCompletedAchievements = _achievementDatas
					.OrderBy(pair => pair.Value.Value)
					.ThenBy(pair => pair.Key)
					.GroupBy(pair => pair.Value.Type)
					.ToDictionary(group => group.Key, group => group.Select(pair => pair.Key).ToList());
			}
			return _unCompletedAchievements;
		}
	}

	/// <summary>The achievement of the id, or null.</summary>
	public AchievementData GetAchievementDataById(int id)
	{
		AchievementData data;
		return _achievementDatas.TryGetValue(id, out data) ? data : null;
	}

	public bool IsExistUnCompletedAchievement(AchievementData.TYPE type)
	{
		List<int> ids;
		return UnCompletedAchievements.TryGetValue(type, out ids) && ids.Count > 0;
	}

	/// <summary>The id of the next achievement of the type that the player hasn't completed, or null when none is left.</summary>
	public int? GetUmcompletedAchievementIdByType(AchievementData.TYPE type)
	{
		if (!IsExistUnCompletedAchievement(type))
			return null;
		return UnCompletedAchievements[type][0];
	}

	/// <summary>Marks the next achievement of the type completed.</summary>
	public void RemoveUnCompletedAchievementAtFirstByType(AchievementData.TYPE type)
	{
		if (IsExistUnCompletedAchievement(type))
			UnCompletedAchievements[type].RemoveAt(0);
	}

	/// <summary>A new map, per type, of the achievements that have a game-service (Google Play, Game Center) counterpart, the smallest value first.</summary>
	public Dictionary<AchievementData.TYPE, List<AchievementData>> GetGameServiceAchievement()
	{
		return _achievementDatas
			.Where(pair => !string.IsNullOrEmpty(pair.Value.GoogleAchievementID))
			.OrderBy(pair => pair.Value.Value)
			.ThenBy(pair => pair.Key)
			.GroupBy(pair => pair.Value.Type)
			.ToDictionary(group => group.Key, group => group.Select(pair => pair.Value).ToList());
	}
	#endregion

	#region Dungeon achievement
	public class DungeonAchievementData
	{
		public string StrName;
		public string StrDescription;

		/// <summary>"step" (the floor reached today) or "enter" (today's entries).</summary>
		public string Type;
		public int Value;
		public string RewardName;
	}

	[Table("dungeon_achievement")]
	private Dictionary<int, DungeonAchievementData> _dungeonAchievementDatas;

	public Dictionary<int, DungeonAchievementData> DungeonAchievementDatas
	{
		get { return _dungeonAchievementDatas; }
	}

	/// <summary>The dungeon achievement at the index in id order; its Value is null when the index is out of range.</summary>
	public KeyValuePair<int, DungeonAchievementData> GetDungeonAchievementDataByIndex(int index)
	{
		return _dungeonAchievementDatas.OrderBy(pair => pair.Key).ElementAtOrDefault(index);
	}

	public KeyValuePair<int, DungeonAchievementData>[] GetAllDungeonAchievementData()
	{
		return _dungeonAchievementDatas.OrderBy(pair => pair.Key).ToArray();
	}
	#endregion

	#region Adventure
	public class AdventureData
	{
		public enum BONUS
		{
			AREA,
			RACE,
			CLASS,
			GENDER,
		}

		public string Name;
		public int Level;
		public string ImageResource;

		/// <summary>The hero enchant level at which the success rate is the maximum.</summary>
		public int SuitableDifficulty;

		/// <summary>Minutes.</summary>
		public int RunDuration;
		public int DispatchNumber;
		public float MaximumSuccessRate;
		public float ShortfallPenalty;

		public AbilityDataBase.CLASS TraitClass;
		public float TraitClassBonus;
		public AbilityDataBase.RACE TraitGroup;
		public float TraitGroupBonus;
		public AbilityDataBase.AREA TraitArea;
		public float TraitAreaBonus;
		public AbilityDataBase.GENDER TraitSex;
		public float TraitSexBonus;

		public string MainRewardName;
		public string RewardDescription;
		public int RewardAmount;
		public string IconRewardResource;

		public bool HasAnyBonus()
		{
			return TraitClassBonus > 0 || TraitGroupBonus > 0 || TraitAreaBonus > 0 || TraitSexBonus > 0;
		}
	}

	[Table("adventure")]
	private Dictionary<int, AdventureData> _adventureDatas;

	/// <summary>The adventure of the id, or null.</summary>
	public AdventureData GetAdventureData(int id)
	{
		AdventureData data;
		return _adventureDatas.TryGetValue(id, out data) ? data : null;
	}
	#endregion

	#region Tip
	public class TipData
	{
		public enum LinkType
		{
			NONE,
			OPEN_URL_STORE_IK,
			OPTION_COUPON,
			SHOP_GACHA,
			SHOP_GEM,
		}

		/// <summary>The players it is shown to.</summary>
		public TipManager.PlayerCondition Condition;
		public LinkType OpenPopup;

		/// <summary>The id of a tip the server sent; 0 for a tip of the table.</summary>
		public int ServerId;

		/// <summary>When a server tip stops being shown.</summary>
		public DateTime EndTime;

		/// <summary>A string key for a tip of the table, the text itself for a server tip.</summary>
		private string _text;

		public string Text
		{
			get { return ServerId == 0 ? _text.ToLocalized(_text) : _text; }
		}

		/// <summary>A tip the server sent ({id, text, condition, open_popup, end_date}); null for a tip withdrawn (one without text).</summary>
		public static TipData DeSerializeServerTip(JSONValue tip)
		{
			if (tip == null || tip.Type != JSONValueType.Object || !tip.Obj.ContainsKey("text"))
				return null;

			var json = tip.Obj;
			var data = new TipData();
			data.ServerId = (int)json.GetNumber("id");
			data._text = json.GetString("text");
			data.Condition = json.ContainsKey("condition") ? (TipManager.PlayerCondition)(int)json.GetNumber("condition") : TipManager.PlayerCondition.NONE;
			data.OpenPopup = json.ContainsKey("open_popup") ? json.GetString("open_popup").Parse<LinkType>() : LinkType.NONE;
			data.EndTime = json.ContainsKey("end_date") ? ServerTime.ConvertLocalTime(json.GetString("end_date")) : DateTime.MaxValue;
			return data;
		}
	}

	[Table("tip")]
	private Dictionary<int, TipData> _tipDatas;

	/// <summary>The tip of the table of the id, or null.</summary>
	public TipData GetTipData(int id)
	{
		TipData data;
		return _tipDatas.TryGetValue(id, out data) ? data : null;
	}

	/// <summary>The ids of the tips of the table shown to a player of the condition.</summary>
	public List<int> GetIdsByPlayerCondition(TipManager.PlayerCondition condition)
	{
		return _tipDatas.Where(pair => condition.IsMatch(pair.Value.Condition)).Select(pair => pair.Key).ToList();
	}
	#endregion

	#region Recommender reward
	public class RecommenderRewardData
	{
		public string ImageResource;
		public int Amount;
	}

	/// <summary>Keyed by the count of recommended players that earns the reward.</summary>
	[Table("recommender_reward")]
	private Dictionary<int, RecommenderRewardData> _recommenderRewardDatas;

	public Dictionary<int, RecommenderRewardData> RecommenderRewardDatas
	{
		get { return _recommenderRewardDatas; }
	}
	#endregion
}
