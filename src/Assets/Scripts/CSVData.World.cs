using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>The world, its stages, the daily dungeons and the cut scenes.</summary>
public partial class CSVData
{
	public class WorldData
	{
		public int Id;
		public string Name;
		public string Description;
		public int[] AppearQuest;

		/// <summary>The world's stage rows in their order: row i holds stages 5i+1 to 5i+5.</summary>
		public StageData[] StageDatas { get; private set; }

		internal void SetStages(IEnumerable<StageData> stages)
		{
			StageDatas = stages.Where(s => s.World == Id).OrderBy(s => s.Id).ToArray();
		}
	}

	public class StageData
	{
		public int Id;
		public int World;
		public string AreaName;
		public string BgResource;
		public string[] MidResource;
		public string FocusResource;
		public string BgmResource;
		public float BgmVolume;

		// monster_group ids: one of the minion groups on the first steps, one of the commander groups on the boss step
		// of stages that aren't a multiple of 5 (NormalBattleChampionAppearUnitStage), the boss group on the others
		public int[] AppearMinion;
		public int[] AppearCommander;
		public int AppearBoss;
	}

	public class DungeonData
	{
		public DayOfWeek Day;
		public string Name;
		public string Description;
		public string BgResource;
		public string[] MidResource;
		public string FocusResource;
		public string BgmResource;

		// monster_group ids of one monster each: a boss group every 5th floor, a minion group on the others
		public int[] Minion;
		public int[] Boss;

		// the caution dialog's list of the dungeon's traits: string keys and skill_icon/ sprites, one each
		public string[] PassiveName;
		public string[] PassiveIcon;
		public string[] PassiveDesc;
	}

	public class CutSceneEventData
	{
		public enum EVENT_CONDITION_TYPE
		{
			BATTLE_START,
			PLAYER_PARTY_ELIMINATED,
			WAIT_FOR_TIME,
		}

		public enum CUT_SCENE_END_EVENT_TYPE
		{
			BATTLE_END,
			PLAYER_PARTY_COOLTIME_ZERO,
			PLAYER_FIRST_SKILL_START,
			ENEMY_PARTY_COOLTIME_ZERO,
			OVERLAY_TUTORIAL_PLAYERSKILL,
		}

		public string EventName;
		public EVENT_CONDITION_TYPE ConditionType;

		// WAIT_FOR_TIME: the seconds to wait
		public string ConditionParam;
		public string DialogsDataKey;
		public CUT_SCENE_END_EVENT_TYPE CutsceneEndEventType;
	}

	public class CutSceneEventDialogData
	{
		public enum APPEAR_CHARACTER_IMAGE_POS
		{
			NONE,
			LEFT,
			RIGHT,
			BOTH_LEFT_FOCUSED,
			BOTH_RIGHT_FOCUSED,
		}

		public string DialogsDataKey;
		public string DialogStringKey;

		// sprites: the left portrait first (the only one for LEFT or RIGHT)
		public string[] ImageResourceKeys;
		public APPEAR_CHARACTER_IMAGE_POS ActivatedImageType;
	}

	[Table("world")]
	private Dictionary<int, WorldData> _worldDatas;

	[Table("stage")]
	private List<StageData> _stageDatas;

	[Table("dungeon")]
	private Dictionary<DayOfWeek, DungeonData> _dungeonDatas;

	[Table("cutscene_event")]
	private List<CutSceneEventData> _cutSceneEventDatas;

	[Table("cutscene_dialog")]
	private List<CutSceneEventDialogData> _cutSceneDialogDatas;

	/// <summary>The world, with its stages; null when there is none.</summary>
	public WorldData GetWorldData(int id)
	{
		WorldData world;
		if (!_worldDatas.TryGetValue(id, out world))
			return null;
		if (world.StageDatas == null)
			world.SetStages(_stageDatas);
		return world;
	}

	/// <summary>The dungeon open on that day; null when there is none.</summary>
	public DungeonData GetDungeonData(DayOfWeek day)
	{
		DungeonData dungeon;
		return _dungeonDatas.TryGetValue(day, out dungeon) ? dungeon : null;
	}

	/// <summary>The events of the named cut scene, in their order.</summary>
	public List<CutSceneEventData> GetCutsceneEventDatas(string eventName)
	{
		return _cutSceneEventDatas.FindAll(e => e.EventName == eventName);
	}

	/// <summary>The lines of one event's conversation, in their order.</summary>
	public List<CutSceneEventDialogData> GetCutSceneDialogDatas(string key)
	{
		return _cutSceneDialogDatas.FindAll(d => d.DialogsDataKey == key);
	}
}
