using System.Collections.Generic;

/// <summary>A talent that takes a skill out of one of the character's skill sets.</summary>
public interface ITalentSkillRemove : ITalentBase
{
	void Delete(ref Dictionary<string, CharacterSkill> skills);
}
