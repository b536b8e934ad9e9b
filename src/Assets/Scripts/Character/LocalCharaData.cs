using UnityEngine;

/// <summary>
/// A character that only the client knows: a monster of a monster group (monster_group table), or a character of the intro battle.
/// </summary>
public class LocalCharaData : CharacterDataBase
{
	public LocalCharaData(int tableId) : base(tableId)
	{
	}

	/// <summary>Where it stands in its group: x from the group's front line, y across the field.</summary>
	public Vector2 SpawnPosition { get; set; }
}
