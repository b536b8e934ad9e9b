/// <summary>A talent that changes a skill.</summary>
public interface ITalentSkillMod : ITalentBase
{
	void Mod();
}
