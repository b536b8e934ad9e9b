/// <summary>Something that changes for a while how a character's SkillController picks its skills (SetSkillControllerTweaker).</summary>
public interface ISkillControllerTweaker
{
}
