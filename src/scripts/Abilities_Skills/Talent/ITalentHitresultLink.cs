using System.Collections.Generic;

/// <summary>
/// A talent that adds a hit result (GetTargetId) to the hit results of a skill: Link hooks it on the skill's units,
/// Apply adds it to the additional hit results of each hit result those units make.
/// </summary>
public interface ITalentHitresultLink : ITalentBase
{
	void Link(Dictionary<string, CharacterSkill> skills);

	string GetTargetId();

	void Apply(HitDataBase data);

	string GetDebugText();
}
