using System.Collections.Generic;

/// <summary>A talent that changes a value of a skill's hit results: Mod hooks it on the skill's units, Apply changes each hit result those units make.</summary>
public interface ITalentHitresultMod : ITalentBase
{
	void Mod(Dictionary<string, CharacterSkill> skills);

	void Apply(HitDataBase data);

	string GetDebugText();
}
