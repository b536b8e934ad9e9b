using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The guild tables: marks, positions, artifacts and their options, levels; and the words a name may not hold.
/// </summary>
public partial class CSVData
{
	#region Mark
	public class GuildMarkData
	{
		public enum MarkType
		{
			ICON,
			BACKGROUND,
		}

		public MarkType PartType;
		public string Icon;

		/// <summary>A background's icon colours, "#RRGGBB": the first is the default icon colour, the last the default shadow colour.</summary>
		public string[] ColorCode;
	}

	[Table("guild_mark")]
	private Dictionary<int, GuildMarkData> _guildMarkDatas;

	public List<KeyValuePair<int, GuildMarkData>> GetAllGuildMarkDataByType(GuildMarkData.MarkType type)
	{
		return _guildMarkDatas.Where(pair => pair.Value.PartType == type).OrderBy(pair => pair.Key).ToList();
	}

	/// <summary>The mark part of the id, or null.</summary>
	public GuildMarkData GetGuildMarkDataById(int id)
	{
		GuildMarkData data;
		return _guildMarkDatas.TryGetValue(id, out data) ? data : null;
	}
	#endregion

	#region Position
	public class GuildPositionData
	{
		public enum PositionType
		{
			MASTER,
			SUBMASTER,
			GENERAL,
		}

		public string Name;
	}

	[Table("guild_position")]
	private Dictionary<GuildPositionData.PositionType, GuildPositionData> _guildPositionDatas;

	/// <summary>The shown name of the position.</summary>
	public string GetGuildPositionName(GuildPositionData.PositionType position)
	{
		GuildPositionData data;
		return _guildPositionDatas.TryGetValue(position, out data) ? data.Name.ToLocalized(position.ToString()) : position.ToString();
	}
	#endregion

	#region Artifact
	public class GuildArtifactData
	{
		public string Name;
		public string Icon;
		public int MaxLevel;

		/// <summary>The guild level that opens it; below 0 while it isn't released.</summary>
		public int OpenLevel;

		/// <summary>The guild points that open it (level 1).</summary>
		public double Cost;

		/// <summary>What the cost is multiplied by at each level.</summary>
		private double _costIncreaseRate;

		/// <summary>The guild points that bring it to the level.</summary>
		public double GetCost(int level)
		{
			return Math.Floor(Cost * Math.Pow(_costIncreaseRate, Math.Max(level - 1, 0)));
		}
	}

	public class GuildArtifactOptionData
	{
		public enum GuildArtifactOptionType
		{
			hp,
			atk,
		}

		/// <summary>The guild artifact that has the option.</summary>
		public int Artifact;
		public GuildArtifactOptionType Type;
		public float Base;
		public float IncreasePerLevel;
	}

	[Table("guild_artifact")]
	private Dictionary<int, GuildArtifactData> _guildArtifactDatas;

	[Table("guild_artifact_option")]
	private Dictionary<int, GuildArtifactOptionData> _guildArtifactOptionDatas;

	public Dictionary<int, GuildArtifactData> GuildArtifactDatas
	{
		get { return _guildArtifactDatas; }
	}

	/// <summary>The guild artifact of the id, or null.</summary>
	public GuildArtifactData GetGuildArtifactMetaDataById(int id)
	{
		GuildArtifactData data;
		return _guildArtifactDatas.TryGetValue(id, out data) ? data : null;
	}

	/// <summary>The options of the guild artifact, keyed by the option id.</summary>
	public List<KeyValuePair<int, GuildArtifactOptionData>> GetGuildArtifactOptionsById(int id)
	{
		return _guildArtifactOptionDatas.Where(pair => pair.Value.Artifact == id).OrderBy(pair => pair.Key).ToList();
	}

	/// <summary>The guild artifact option of the id, or null.</summary>
	public GuildArtifactOptionData GetGuildArtifactOptionMetaDataById(int id)
	{
		GuildArtifactOptionData data;
		return _guildArtifactOptionDatas.TryGetValue(id, out data) ? data : null;
	}
	#endregion

	#region Level
	private class GuildExpData
	{
		/// <summary>The exp from the level before to this one.</summary>
		public int OffsetExp;

		/// <summary>The exp from level 1 to this one.</summary>
		public double AccrueExp;
	}

	[Table("guild_exp")]
	private Dictionary<int, GuildExpData> _guildExpDatas;

	/// <summary>The level's row; the last level's past the table, null below it.</summary>
	private GuildExpData GetGuildExpData(int level)
	{
		GuildExpData data;
		if (_guildExpDatas.TryGetValue(level, out data))
			return data;
		if (_guildExpDatas.Count == 0 || level < _guildExpDatas.Keys.Min())
			return null;
		return _guildExpDatas[_guildExpDatas.Keys.Max()];
	}

	/// <summary>The exp a guild has gathered on reaching the level.</summary>
	public double GetGuildAccrueExpByLevel(int level)
	{
		var data = GetGuildExpData(level);
		return data == null ? 0 : data.AccrueExp;
	}

	/// <summary>The exp from the level before to the level.</summary>
	public int GetGuildOffestExpByLevel(int level)
	{
		var data = GetGuildExpData(level);
		return data == null ? 0 : data.OffsetExp;
	}
	#endregion

	#region Forbidden word
	private class ForbiddenWordData
	{
		public string Word;
	}

	[Table("forbidden_word")]
	private List<ForbiddenWordData> _forbiddenWordDatas;

	/// <summary>True when the text holds a forbidden word, case aside.</summary>
	public bool IsForbiddenWord(string text)
	{
		if (string.IsNullOrEmpty(text))
			return false;
		return _forbiddenWordDatas.Any(data => !string.IsNullOrEmpty(data.Word) && text.IndexOf(data.Word, StringComparison.OrdinalIgnoreCase) >= 0);
	}
	#endregion
}
