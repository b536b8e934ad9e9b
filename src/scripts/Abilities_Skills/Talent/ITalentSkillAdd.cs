/// <summary>A talent that gives the character a skill.</summary>
public interface ITalentSkillAdd : ITalentBase
{
	void Add(CharacterBase caster);
}
