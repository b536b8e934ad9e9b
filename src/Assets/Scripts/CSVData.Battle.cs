using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>Skills, projectiles, talents and the game's property buffs.</summary>
public partial class CSVData
{
	public enum PROJ_MOVE
	{
		DIRECT,
		PARABOLIC,
		ACCEL,
		FIXED,
		HOMING,
	}

	/// <summary>The contents a talent is switched off in.</summary>
	[Flags]
	public enum CONTENT_STYLE
	{
		NONE = 0,
		NORMAL = 1 << 0,
		DUNGEON = 1 << 1,
		LEAGUE = 1 << 2,
	}

	/// <summary>
	/// A skill: its animation and effects, when it may be cast (ConditionEnemyReaching, then ConditionSkillChecker over the targets
	/// that reach), and its units, one a column index: each fires Fireframe key frames after the cast on the targets its condition
	/// picks, with its hit result and/or its projectile. A condition is a target (SKILL.CONDITION_TARGET), a type
	/// (SKILL.CONDITION_TYPE, by name; NONE when empty or unknown) and a detail; a list of them is a chain.
	/// </summary>
	public class SkillData
	{
		public string Id;
		public SKILL.ACTION_TYPE Actiontype;
		public float Cooldown;

		// the cool time runs from the start (else the skill is ready at once)
		public bool Coolingbegin;

		// seconds after the animation before the caster is free again
		public float Delaytime;
		public string AnimationName;
		public string Beginfx;
		public string Endfx;

		// the effects of the animation's "spawn_effect" events, in their order
		public string[] SpineEventfx;
		public string NameString;
		public string DescriptionString;
		public string IconResource;

		public SKILL.CONDITION_TARGET[] ReachingConditionTarget;
		public string[] ReachingConditionType;
		public string[] ReachingConditionDetail;
		public SKILL.CONDITION_TARGET[] CheckerConditionTarget;
		public string[] CheckerConditionType;
		public string[] CheckerConditionDetail;

		public int[] Fireframe;
		public string[] HitresultId;
		public SKILL.CONDITION_TARGET[] HitreultConditionTarget;
		public string[] HitresultConditionType;
		public string[] HitresultConditionDetail;
		public string[] ProjectileId;

		private List<CastConditionBase> _conditionEnemyReaching;
		private List<CastConditionBase> _conditionSkillChecker;

		public List<CastConditionBase> ConditionEnemyReaching
		{
			get
			{
				if (_conditionEnemyReaching == null)
					_conditionEnemyReaching = MakeConditions(ReachingConditionTarget, ReachingConditionType, ReachingConditionDetail);
				return _conditionEnemyReaching;
			}
		}

		public List<CastConditionBase> ConditionSkillChecker
		{
			get
			{
				if (_conditionSkillChecker == null)
					_conditionSkillChecker = MakeConditions(CheckerConditionTarget, CheckerConditionType, CheckerConditionDetail);
				return _conditionSkillChecker;
			}
		}

		private int UnitCount
		{
			get { return Math.Max(LengthOf(Fireframe), Math.Max(LengthOf(HitresultId), LengthOf(ProjectileId))); }
		}

		/// <summary>The skill's units for one caster: new ones each time, so that a caster's talents change only its own.</summary>
		public List<SkillHitresultUnit> CreateSkillUnit(CharacterBase caster)
		{
			var units = new List<SkillHitresultUnit>();
			for (int i = 0; i < UnitCount; i++)
			{
				var applyConditions = new List<CastConditionBase>
				{
					MakeCondition(ItemAt(HitreultConditionTarget, i), ItemAt(HitresultConditionType, i), ItemAt(HitresultConditionDetail, i))
				};
				units.Add(new SkillHitresultUnit(Id, ItemAt(Fireframe, i), ItemAt(HitresultId, i) ?? string.Empty, applyConditions, ItemAt(ProjectileId, i) ?? string.Empty));
			}
			return units;
		}

		private static List<CastConditionBase> MakeConditions(SKILL.CONDITION_TARGET[] targets, string[] types, string[] details)
		{
			var conditions = new List<CastConditionBase>();
			int count = Math.Max(1, Math.Max(LengthOf(targets), Math.Max(LengthOf(types), LengthOf(details))));
			for (int i = 0; i < count; i++)
				conditions.Add(MakeCondition(ItemAt(targets, i), ItemAt(types, i), ItemAt(details, i)));
			return conditions;
		}
	}

	public class ProjectileData
	{
		public string Id;
		public string HitresultID;

		// CharacterBase.AnchorPos names
		public string SpawnAnchor;
		public string TargetAnchor;

		// a sprite under projectiles/
		public string ProjectileResource;
		public PROJ_MOVE Movetype;
		public bool IsPentrate;

		// seconds
		public float Lifetime;
		public string Durationfx;
		public float Speed;

		// degrees above the horizontal (PARABOLIC, HOMING)
		public float Angle;

		// times ConstantValue.GravirtyForce (PARABOLIC)
		public float GravityScale;

		public SKILL.CONDITION_TARGET CastConTarget;
		public string CastConType;
		public string CastConDetail;
		public SKILL.CONDITION_TARGET RangeConTarget;
		public string RangeConType;
		public string RangeConDetail;

		private CastConditionBase _castCon;
		private CastConditionBase _rangeCon;

		/// <summary>Whom the projectile's hit result applies to.</summary>
		public CastConditionBase CastCon
		{
			get
			{
				if (_castCon == null)
					_castCon = MakeCondition(CastConTarget, CastConType, CastConDetail);
				return _castCon;
			}
		}

		/// <summary>Whom the projectile hits on its way.</summary>
		public CastConditionBase RangeCon
		{
			get
			{
				if (_rangeCon == null)
					_rangeCon = MakeCondition(RangeConTarget, RangeConType, RangeConDetail);
				return _rangeCon;
			}
		}

		/// <summary>The vertical acceleration of a thrown projectile (negative: downwards).</summary>
		public float ParabolicGravity()
		{
			return ConstantValue.GravirtyForce.y * GravityScale;
		}
	}

	/// <summary>One change a talent makes: to the skill Source, about Target (a skill, hit result or projectile), of the value ChangeValueType.</summary>
	public class TalentUnit
	{
		public TalentUnit(string source, string target, string changeValueType, double baseValue, double valuePerLevel)
		{
			Source = source;
			Target = target;
			ChangeValueType = changeValueType;
			BaseValue = baseValue;
			ValuePerLevel = valuePerLevel;
		}

		public string Source { get; private set; }
		public string Target { get; private set; }

		// factor, prob, duration_time, cast_condition_detail or force (HitDataBase.ApplyHitresultModifier); empty when no value changes
		public string ChangeValueType { get; private set; }
		public double BaseValue { get; private set; }
		public double ValuePerLevel { get; private set; }

		/// <summary>The value at the talent's level: BaseValue at level 1 (and before it is opened), ValuePerLevel more each level.</summary>
		public double GetIncreasedValue(int level)
		{
			return BaseValue + ValuePerLevel * Math.Max(0, level - 1);
		}
	}

	/// <summary>
	/// A talent of one hero category (CharacterGroup), offered from the enchant level AvilableHeroLevel. Its changes are the
	/// units, one a column index (ModifyType with UnitSource, UnitTarget, UnitChangeValueType, UnitBaseValue, UnitValuePerLevel).
	/// A level up costs PlainCost × PlainCostRate^level of CostType; every fifth level is a hurdle: HurdleCost × HurdleCostRate^(level / 5)
	/// of CostTypePerLv5.
	/// </summary>
	public class CSVTalent
	{
		public int Id;
		public string CharacterGroup;
		public int AvilableHeroLevel;
		public CONTENT_STYLE[] RestrictContents;
		public int MaxLevel;
		public string StrTitle;
		public string StrDescription;
		public string IconResource;

		public COST_TYPE OpenCostType;
		public double OpenCostAmount;
		public COST_TYPE CostType;
		public double PlainCost;
		public double PlainCostRate;
		public COST_TYPE CostTypePerLv5;
		public double HurdleCost;
		public double HurdleCostRate;

		public TalentHolder.TALENT_TYPE[] ModifyType;
		public string[] UnitSource;
		public string[] UnitTarget;
		public string[] UnitChangeValueType;
		public double[] UnitBaseValue;
		public double[] UnitValuePerLevel;

		private List<TalentUnit> _talentUnits;

		public List<TalentUnit> TalentUnits
		{
			get
			{
				if (_talentUnits == null)
				{
					_talentUnits = new List<TalentUnit>();
					for (int i = 0; i < LengthOf(ModifyType); i++)
					{
						_talentUnits.Add(new TalentUnit(ItemAt(UnitSource, i) ?? string.Empty, ItemAt(UnitTarget, i) ?? string.Empty,
							ItemAt(UnitChangeValueType, i) ?? string.Empty, ItemAt(UnitBaseValue, i), ItemAt(UnitValuePerLevel, i)));
					}
				}
				return _talentUnits;
			}
		}

		public double GetTalentPlainCost(int level)
		{
			return PlainCost * Math.Pow(PlainCostRate, level);
		}

		public double GetTalentHurdleCost(int hurdle)
		{
			return HurdleCost * Math.Pow(HurdleCostRate, hurdle);
		}
	}

	/// <summary>
	/// A timed buff of the whole game (ads, shop items, potions). Value is a multiplier (2 = double gold, 1.5 = +50 %). A skill buff applies
	/// the hit results of the skill SkillId to its targets (all friends or all enemies); the others become the hit result
	/// HitResultIDPrefix + id (HitResultParser) on the party.
	/// </summary>
	public class GamePropertyBuffData
	{
		public const string HitResultIDPrefix = "property_buff_";

		public enum TYPE
		{
			UNDEFINED,
			GOLD,
			HERO_ATTACK_POWER,
			HERO_ATTACK_SPEED,
			HERO_MOVE_SPEED,
			INVINCIBLE_POTION,
			SLOW_SCROLL,
		}

		/// <summary>OVERLAP: every such buff counts and runs down; MAX: only the strongest of the type counts and runs down.</summary>
		public enum APPLY_TYPE
		{
			OVERLAP,
			MAX,
		}

		/// <summary>ALWAYS: the time runs while the game is closed too; Time: only while it is played.</summary>
		public enum ELAPSED_TYPE
		{
			ALWAYS,
			Time,
		}

		public int Id;
		public TYPE Type;
		public float Value;
		public APPLY_TYPE ApplyType;
		public ELAPSED_TYPE ElapsedType;
		public bool IsSkillBuff;
		public string SkillId;
	}

	[Table("skill")]
	private Dictionary<string, SkillData> _skillDatas;

	[Table("projectile")]
	private Dictionary<string, ProjectileData> _projectileDatas;

	[Table("talent")]
	private Dictionary<int, CSVTalent> _talentDatas;

	[Table("game_property_buff")]
	private Dictionary<int, GamePropertyBuffData> _gamePropertyBuffDatas;

	public Dictionary<string, SkillData> SkillDatas
	{
		get { return _skillDatas; }
	}

	public Dictionary<string, ProjectileData> ProjectileDatas
	{
		get { return _projectileDatas; }
	}

	public Dictionary<int, GamePropertyBuffData> GamePropertyBuffDatas
	{
		get { return _gamePropertyBuffDatas; }
	}

	/// <summary>The skill; null when there is none.</summary>
	public SkillData GetSkillData(string id)
	{
		SkillData skill;
		return !string.IsNullOrEmpty(id) && _skillDatas.TryGetValue(id, out skill) ? skill : null;
	}

	/// <summary>The projectile; null when there is none (a unit without a projectile).</summary>
	public ProjectileData GetProjectileData(string id)
	{
		ProjectileData projectile;
		return !string.IsNullOrEmpty(id) && _projectileDatas.TryGetValue(id, out projectile) ? projectile : null;
	}

	/// <summary>The talent; null when there is none.</summary>
	public CSVTalent GetTalentData(int id)
	{
		CSVTalent talent;
		return _talentDatas.TryGetValue(id, out talent) ? talent : null;
	}

	/// <summary>The ids of the hero category's talents, in order.</summary>
	public List<int> GetTalentIds(string category)
	{
		return _talentDatas.Values.Where(t => t.CharacterGroup == category).Select(t => t.Id).OrderBy(id => id).ToList();
	}

	/// <summary>The hero category's talent ids by the enchant level that offers them, lowest first; null when the category has none.</summary>
	public SortedDictionary<int, List<int>> GetSortedTalentDatasByGroup(string category)
	{
		var groups = new SortedDictionary<int, List<int>>();
		foreach (var id in GetTalentIds(category))
		{
			int threshold = _talentDatas[id].AvilableHeroLevel;
			if (!groups.ContainsKey(threshold))
				groups[threshold] = new List<int>();
			groups[threshold].Add(id);
		}
		return groups.Count > 0 ? groups : null;
	}

	/// <summary>The property buff; null when there is none.</summary>
	public GamePropertyBuffData GetPropertyBuffDataByID(int id)
	{
		GamePropertyBuffData buff;
		return _gamePropertyBuffDatas.TryGetValue(id, out buff) ? buff : null;
	}

	private static CastConditionBase MakeCondition(SKILL.CONDITION_TARGET target, string type, string detail)
	{
		return CastConditionBase.ConditionMaker(target, type.Parse(SKILL.CONDITION_TYPE.NONE), detail ?? string.Empty);
	}

	private static int LengthOf(Array items)
	{
		return items == null ? 0 : items.Length;
	}

	private static T ItemAt<T>(T[] items, int index)
	{
		return items != null && index < items.Length ? items[index] : default(T);
	}
}
